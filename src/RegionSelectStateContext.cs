/*
 * Bindable state for region selection: the selected level, that level's regions, and win flags.
 * ShowWinDialog only records the win, and RegionSelectState shows the dialog on its next OnEnter.
 * Choosing a region hands it to the game manager to start.
 */
using UnityEngine;
using Slash.Unity.DataBind.Core.Data;
using DalnoNor.Framework.Localization;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.Core.Utils;
using DG.Tweening;
using SimpleJSON;

public class RegionSelectStateContext : Context
{
    private readonly Property<LevelInfoContext> selectedLevelProperty = new Property<LevelInfoContext>();
    Collection<RegionInfoContext> regions = new Collection<RegionInfoContext>();

    #region Win Status (after milestone is reached)
    /// <summary>
    /// Public fields rather than bound properties; RegionSelectState reads and resets them
    /// directly.
    /// </summary>
    public bool bShowWinDialog = false;
    public RegionInfoContext WinRegion = null;
    public bool UnlockedNewRegion = false;
	#endregion

	public LevelInfoContext SelectedLevel { get { return this.selectedLevelProperty.Value; } }

    public Collection<RegionInfoContext> Regions { get { return this.regions; } }

	public void SelectLevel(LevelInfoContext level)
	{
		// Choosing the already selected level returns early, skipping UpdateState and the region
		// refresh.
		if (level == this.selectedLevelProperty.Value)
			return;

		level.UpdateState();

		this.selectedLevelProperty.Value = level;

		// Set replaces the collection's contents with the new level's regions. This runs after
		// UpdateState and after the level becomes selected.
		this.regions.Set(level.Regions);
	}
    
	public void OnRegionSelect(RegionInfoContext region)
	{
		GameManager.Instance.StartRegion(region);
	}

    public void ShowWinDialog(RegionInfoContext region, bool unlockedNewRegion)
    {
        this.bShowWinDialog = true;
        this.WinRegion = region;
        this.UnlockedNewRegion = unlockedNewRegion;
    }

}
