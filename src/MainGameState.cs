/*
 * Game state for the active farm view. On entry it subscribes to the current world's tile clicks
 * and posts an entered-farm notification when arriving from farm selection or the farm intro. It
 * then waits about a second for the farm to fade in, and reveals the harvest if the crop is fully
 * grown. Clicking a tile while the crop is still growing moves to MonitorState. On exit it
 * unsubscribes, and it closes the control selectors unless the next state is
 * ControlSelectionDialogState.
 */
using System.Collections;
using UnityEngine;

public class MainGameState : GameStateBase
{
    private MainGameStateContext bindingContext = new MainGameStateContext();

    public override Slash.Unity.DataBind.Core.Data.Context Context
    {
        get
        {
            return this.bindingContext;
        }
    }

    public override IEnumerator OnEnter(string prevState)
    {
        WorldsManager.Instance.CurrentWorld.Simulation.TileClicked.AddListener(TileClicked);

        if (prevState == "FarmSelectState" || prevState == "FarmIntroState")
        {
            // Builds the key from the numeric stage; for example, stage 2 looks up
            // "GROWTH_STAGE_2", and the localized name is placed into the formatted event text.
            string growthStageString = DalnoNor.Framework.Localization.LocalizationManager.Get().GetString("GROWTH_STAGE_" + WorldsManager.Instance.CurrentWorld.Crop.GrowthStage);
            string message = DalnoNor.Framework.Localization.LocalizationManager.Get().GetFormatted("EVENT_ENTER_FARM_STAGE", growthStageString);

            NotificationEvent_Generic enterEvent = new NotificationEvent_Generic(message, false);
            WorldsManager.Instance.CurrentWorld.Crop.AddEventNotification(enterEvent);

            GameManager.Instance.OnEnteredFarm();
        }

        // Wait for the farm to fade in before revealing harvest UI
        float delay = 1.0f;
        // Counts down by each frame's delta time, so the wait follows real frame timing; at 60
        // frames per second it lasts about 60 frames.
        while (delay > 0)
        {
            delay -= Time.deltaTime;
            yield return null;
        }

        if (WorldsManager.Instance.CurrentWorld.Simulation.Crop.GrowthStage == (int)CropFarm.Stages.Grown)
        {
            WorldsManager.Instance.CurrentWorld.Simulation.Crop.HarvestReveal();
        }

        yield break;
    }

    public override IEnumerator OnExit(string nextState)
    {
        // The null checks let the state exit even when no current world or simulation exists.
        if(WorldsManager.Instance.CurrentWorld != null && WorldsManager.Instance.CurrentWorld.Simulation != null)
        {
            WorldsManager.Instance.CurrentWorld.Simulation.TileClicked.RemoveListener(TileClicked);
        }

        if(nextState != "ControlSelectionDialogState")
        {
            GameStateMachine.Instance.ControlSelector.CloseAll();
        }

        yield break;
    }

    private void TileClicked(Vector2i pos)
    {
        // Do nothing if crop is currently harvested
        if (GameStateMachine.Instance.CurrentCrop != null)
        {
            if (GameStateMachine.Instance.CurrentCrop.GrowthStage < (int)CropFarm.Stages.Grown)
            {
                GameStateMachine.Instance.TransitionTo("MonitorState");
            }
        }
    }
}
