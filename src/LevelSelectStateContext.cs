/*
 * Binding context for the level list. RefreshData rebuilds the list from GameManager's levels and
 * recomputes each level's state as it is added. OnItemSelect hands the chosen level to the
 * region-select state and then transitions there.
 */
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;

public class LevelSelectStateContext : Context
{
    /// <summary>
    /// Read and then reset by LevelSelectState.OnEnter.
    /// </summary>
    public bool bShowLevelCompleteDialog = false;
    public LevelInfoContext CompletedLevel = null;

    private Collection<LevelInfoContext> levels = new Collection<LevelInfoContext>();

    public Collection<LevelInfoContext> Levels
    {
        get
        {
            return this.levels;
        }
    }

    public void RefreshData()
    {
        this.levels.Clear();

        foreach (LevelInfoContext level in GameManager.Instance.Levels)
        {
            level.UpdateState();
            this.levels.Add(level);
        }
    }

    public void OnItemSelect(LevelInfoContext level)
    {
        GameStateMachine.Instance.RegionSelectState.SelectLevel(level);
        GameStateMachine.Instance.TransitionTo("RegionSelectState");
    }
}
