/*
 * Bound actions for the intro screen: Close tweens the main camera to its angle view when a main
 * camera exists, then transitions to MainGameState, the same path SelectFarm takes without an
 * intro.
 */
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.UI.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class FarmIntroStateContext : Context
{
    public FarmIntroStateContext(FarmIntroState state)
    {
    }
	
    public void Close()
    {
        if (Camera.main != null)
        {
            var cameraController = Camera.main.GetComponent<CameraController>();
            cameraController.TweenToAngleView();
        }

        GameStateMachine.Instance.TransitionTo("MainGameState");
    }
}
