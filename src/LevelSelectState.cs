/*
 * Game state for level selection. On entry it brings in the menu background and music, tears down
 * any loaded farm worlds, and refreshes every level's progress through its binding context. If the
 * context was flagged to show a level-complete dialog, it shows the dialog for the stored level.
 * It then clears both the flag and the level, so the dialog appears only once per completion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelSelectState : GameStateBase
{

    private LevelSelectStateContext bindingContext = new LevelSelectStateContext();

    public override Slash.Unity.DataBind.Core.Data.Context Context
    {
        get
        {
            return this.bindingContext;
        }
    }

    public override IEnumerator OnEnter(string prevState)
    {
        GameManager.Instance.BackgroundFarm.TweenIn();
        GameSoundsData.Instance.MenusMusic.PlayAsMusic();

        WorldsManager.Instance.DestroyAllWorlds();

        this.bindingContext.RefreshData();

        if (this.bindingContext.bShowLevelCompleteDialog)
        {
            GameStateMachine.Instance.LevelCompleteDialog.Level = this.bindingContext.CompletedLevel;
            GameStateMachine.Instance.LevelCompleteDialog.Show();

            this.bindingContext.bShowLevelCompleteDialog = false;
            this.bindingContext.CompletedLevel = null;
        }

        yield break;
    }

}
