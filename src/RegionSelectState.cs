/*
 * Game state for the region selection screen, backed by a RegionSelectStateContext. On entry it
 * brings in the farm background and menu music and destroys all worlds. If ShowWinDialog flagged a
 * win, it passes that region and unlock flag to the shared RegionPassedDialog and shows it.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Slash.Unity.DataBind.Core.Data;
using DalnoNor.Framework.Localization;

public class RegionSelectState : GameStateBase
{
	RegionSelectStateContext bindingContext = new RegionSelectStateContext();

	public override Context Context
	{
		get { 
			return this.bindingContext;
		}
	}

	public RegionSelectState()
	{
	}

	public override IEnumerator OnEnter(string prevState)
	{
		GameManager.Instance.BackgroundFarm.TweenIn();
		GameSoundsData.Instance.MenusMusic.PlayAsMusic();

		// Clear all words
		WorldsManager.Instance.DestroyAllWorlds();

		if (bindingContext.bShowWinDialog)
		{
			// Region and IsUnlocked are set before Show because Show and the later Close read
			// them.
			GameStateMachine.Instance.RegionPassedDialog.Region = bindingContext.WinRegion;
			GameStateMachine.Instance.RegionPassedDialog.IsUnlocked = bindingContext.UnlockedNewRegion;
			GameStateMachine.Instance.RegionPassedDialog.Show();

			// Resetting the flags makes the dialog appear once per win rather than on every
			// re-entry.
			bindingContext.bShowWinDialog = false;
			bindingContext.WinRegion = null;
			bindingContext.UnlockedNewRegion = false;
		}

		return base.OnEnter(prevState);
	}

}
