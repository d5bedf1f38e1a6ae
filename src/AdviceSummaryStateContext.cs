/*
 * Binds the advice summary screen. UpdateNewControlsList collects the current crop's pending
 * controls into NewControls, Cancel returns to MainGameState, and Apply starts ApplyWorker. The
 * worker enters ApplyAdviceState and removes controls that the new ones cancel. It waits on the
 * red-list dialog if needed, rolls the weather, runs the simulation's advice step and any weather
 * effects, then shows Continue.
 */
using Slash.Unity.DataBind.Core.Data;
using System;
using System.Collections;
using UnityEngine;
using DalnoNor.Framework.Localization;

public class AdviceSummaryStateContext : Slash.Unity.DataBind.Core.Data.Context
{
    /// <summary>
    /// The collection is cleared and refilled in place, never replaced, so views bound to
    /// NewControls keep their binding.
    /// </summary>
    private readonly Collection<ControlInstance> newControls = new Collection<ControlInstance>();
    
    public AdviceSummaryStateContext(AdviceSummaryState state)
    {
    }

    public Collection<ControlInstance> NewControls
    {
        get { return this.newControls; }
    }

    public void UpdateNewControlsList()
    {
        // A control is listed if it isn't applied yet, or if it is applied but needs a refill;
        // applied controls that need nothing are left out.
        newControls.Clear();
        var currCrop = WorldsManager.Instance.CurrentCrop;
        foreach (var control in currCrop.Controls)
        {
            if (!control.IsApplied || control.NeedsRefill)
            {
                newControls.Add(control);
            }
        }
    }

    public void Cancel()
    {
        GameStateMachine.Instance.TransitionTo("MainGameState");
    }

    public void Apply()
    {
        CoroutineHelper.Instance.StartCoroutine(ApplyWorker());
    }

    /// <summary>
    /// Continue stays hidden from the start until the last wait, so it is offered only after every
    /// step below has run.
    /// </summary>
    IEnumerator ApplyWorker()
    {
        // Don't show continue for while
        GameStateMachine.Instance.ApplyAdviceState.ShowContinue = false;

        // Transition in
        yield return CoroutineHelper.Instance.StartCoroutine(
            GameStateMachine.Instance.TransitionToYield("ApplyAdviceState"));
        
        bool hasRedListControl = false;
        // Cancelled controls are looked up on each new control's own crop; one that isn't there
        // gives null and is skipped. Each removal also posts a notification to the current crop.
        foreach(var c in this.newControls)
        {
            // Apply/remove controls
            foreach (var cancelControl in c.Info.CancelControls)
            {
                var foundCancel = c.Crop.GetControlInstance(cancelControl);
                if (foundCancel != null)
                {
                    // Show a notification event
                    string evtStr = LocalizationManager.Get().GetFormatted("NOTIFICATION_EVENT_CANCEL_CONTROL", foundCancel.Name);
                    WorldsManager.Instance.CurrentCrop.AddEventNotification(new NotificationEvent_Generic(evtStr, false));

                    c.Crop.RemoveControl(foundCancel);
                }
            }

            if (c.Info.IsRedList)
            {
                hasRedListControl = true;
            }
        }

        if (hasRedListControl)
        {
            GameStateMachine.Instance.RedListDialog.Show();
            // The dialog is polled every 0.3 seconds, and the rest of the sequence waits until it
            // is closed.
            while (GameStateMachine.Instance.RedListDialog.IsOpen)
                yield return new WaitForSeconds(0.3f);
        }

        var crop = WorldsManager.Instance.CurrentCrop;
        crop.ClearSelectedControls();

        yield return new WaitForSeconds(.22f); //wait till disappear

        // Randomize if raining, since this can be before the weather effect moment
        crop.ActiveWeather = null;
		// Example: with a weather chance of 0.3, a roll of 0.25 makes it rain, while a roll of 0.5
		// leaves ActiveWeather null because the line above already cleared it.
		if (GameStateMachine.Instance.CurrentRegion.RegionInfo.AllowWeather)
		{
	        var chance = GameStateMachine.Instance.CurrentRegion.CurrentWeather.Chance;
	        var randChance = UnityEngine.Random.value;
	        if (randChance <= chance)
	        {
	            // Raining
	            crop.ActiveWeather = GameStateMachine.Instance.CurrentRegion.CurrentWeather;
	        }
		}

        yield return WorldsManager.Instance.CurrentWorld.Simulation.ApplyAdvice();
        
        // Play raining
		if ((GameStateMachine.Instance.CurrentRegion.RegionInfo.AllowWeather) && (crop.ActiveWeather != null))
        {
            WorldsManager.Instance.CurrentWorld.Weather.PlayWeatherEffect(GameStateMachine.Instance.CurrentRegion.CurrentWeather);            
            // The pauses of 0.7 and 1.5 seconds around the effects happen only when the weather's
            // Rain is above zero.
            if (crop.ActiveWeather.Rain > 0.0f)
                yield return new WaitForSeconds(.7f);
            yield return WorldsManager.Instance.CurrentWorld.Simulation.ApplyWeatherEffects();
            if (crop.ActiveWeather.Rain > 0.0f)
                yield return new WaitForSeconds(1.5f);
            WorldsManager.Instance.CurrentWorld.Weather.ClearWeatherEffect();
        }

        yield return new WaitForSeconds(.5f);
        GameStateMachine.Instance.ApplyAdviceState.ShowContinue = true;
    }
}
