/*
 * Holds the farm-select screen's bound actions plus two fields that FarmSelectState reads on
 * entry: HasFailed makes that entry show the region-failed dialog, and NextWorld is switched to
 * once the camera tween ends. FarmSelectState clears both after use.
 */
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.UI.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class FarmSelectStateContext : Context
{
    public bool HasFailed;
    public WorldMap NextWorld;

    public void PrevFarm()
    {
        WorldsManager.Instance.GotoPrevWorld();
    }
	
    public void NextFarm()
    {
        WorldsManager.Instance.GotoNextWorld();
    }

    public void SelectFarm()
    {
        // FarmIntroState clears ShowIntro when it is entered, so only the first selection after
        // the flag is set goes through the intro.
        if (GameStateMachine.Instance.CurrentCrop.ShowIntro) {            
            GameStateMachine.Instance.TransitionTo("FarmIntroState");
        } else {
            if (Camera.main != null) {
                var cameraController = Camera.main.GetComponent<CameraController>();
                cameraController.TweenToAngleView();
            }

            GameStateMachine.Instance.TransitionTo("MainGameState");
        }
    }

    public void EndStage()
    {
        GameStateMachine.Instance.TransitionTo("EndTurnState");
    }

    public void EndCycle()
    {
        GameStateMachine.Instance.TransitionTo("EndCycleState");
    }

    public void BackToRegionSelect()
    {
        GameStateMachine.Instance.Tutorial.QuitTutorial();
        GameStateMachine.Instance.TransitionTo("RegionSelectState");
        WorldsManager.Instance.DestroyAllWorlds();
    }
}
