using Slash.Unity.DataBind.Core.Data;
using UnityEngine;

public class ApplyAdviceStateContext : Context
{
    private readonly Property<bool> showContinueProperty = new Property<bool>();
    
    public ApplyAdviceStateContext()
    {
    }

    public bool ShowContinue
    {
        get
        {
            return showContinueProperty.Value;
        }
        set
        {
            showContinueProperty.Value = value;
        }
    }

    public void Continue()
    {
        // The button is hidden before the transition starts.
        ShowContinue = false;

        // Growth stages below 6 continue with the next farm; stage 6 or later harvests the crop,
        // which goes on to post-harvest.
        if (WorldsManager.Instance.CurrentWorld.Simulation.GrowthStage < 6)
        {
            // Automatically transition to the next farm in this region that isn't completed
            GameStateMachine.Instance.FarmSelectState.NextWorld = WorldsManager.Instance.GetNextPendingWorld();
            GameStateMachine.Instance.TransitionTo("FarmSelectState");
        }
        else
        {
            WorldsManager.Instance.CurrentCrop.HarvestCrop();
        }
    }
}
