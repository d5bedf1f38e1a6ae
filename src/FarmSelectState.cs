using System.Collections;
using System.Collections.Generic;
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.UI.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FarmSelectState : GameStateBase
{
    private FarmSelectStateContext bindingContext = new FarmSelectStateContext();

    public override Context Context
    {
        get { return this.bindingContext; }
    }

    /// <summary>
    /// Entry order matters: notifications first, then the failure dialog, which ends entry early,
    /// then the camera tween and pending world switch.
    /// </summary>
    public override IEnumerator OnEnter(string prevState)
    {
        GameSoundsData.Instance.GameMusic.PlayAsMusic();

        if (WorldsManager.Instance.CurrentCrop != null)
        {	
            //Show imperative notifications
            WorldsManager.Instance.CurrentCrop.FlushNotificationQueue();
		}

        // A failed region shows its dialog and returns, skipping the turn check and camera tween;
        // the flag and the pending world are reset so the next entry runs normally.
        if (this.bindingContext.HasFailed)
        {
            GameStateMachine.Instance.RegionFailedDialog.Region = GameStateMachine.Instance.CurrentRegion;
            GameStateMachine.Instance.RegionFailedDialog.Show();
            this.bindingContext.HasFailed = false;
            this.bindingContext.NextWorld = null;
            yield break;
        }

        // CheckTurnComplete runs before the tween so any turn change is applied before the camera
        // moves.
        WorldsManager.Instance.CheckTurnComplete();
        WorldsManager.Instance.TweenToWorld(WorldsManager.Instance.CurrentWorld);

       
        //Block input
        while (WorldsManager.Instance.IsTransitioning)
        {
            yield return null;
        }

        //Slightly cheap hack to load the next world after the camera has
        //tweened offscreen.
        if (this.bindingContext.NextWorld != null)
        {
            // Cleared after switching so a later entry does not switch again.
            WorldsManager.Instance.SwitchWorld(this.bindingContext.NextWorld);
            this.bindingContext.NextWorld = null;
        }
    }
}
