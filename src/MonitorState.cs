/*
 * Game state for monitoring the field. On entry it tweens the camera to a top view and subscribes
 * to tile clicks from the current world's simulation. Each click while this state is active starts
 * an area exploration. On exit it unsubscribes, closes the control selector and returns the camera
 * to the angled view, except for the listed next states.
 */
using System.Collections;
using UnityEngine;

public class MonitorState : GameStateBase
{
	private MonitorStateContext bindingContext;
	public override Slash.Unity.DataBind.Core.Data.Context Context { get { return bindingContext; } }

	public MonitorState()
	{
		bindingContext = new MonitorStateContext(this);
	}

	public override IEnumerator OnEnter(string prevState)
	{
		if (Camera.main != null) {
			CameraController camController = Camera.main.GetComponent<CameraController>();
			camController.TweenToTopView();
		}

		WorldsManager.Instance.CurrentWorld.Simulation.TileClicked.AddListener(TileClicked);

		yield break;
	}

	public override IEnumerator OnExit(string nextState)
	{
		// Leaving monitoring
		if (WorldsManager.Instance.CurrentWorld != null)
			WorldsManager.Instance.CurrentWorld.Simulation.TileClicked.RemoveListener(TileClicked);

		// The control selector stays open only when moving on to the control selection dialog.
		if (nextState != "ControlSelectionDialogState")
			GameStateMachine.Instance.ControlSelector.CloseAll();

		// unless a problem was found or a control is being selected, tween back to camera angle
		if (nextState != "FoundProblemState" && nextState != "ControlSelectionDialogState" && Camera.main != null) {
			CameraController camController = Camera.main.GetComponent<CameraController>();
			camController.TweenToAngleView();
		}

		yield break;
	}

	void TileClicked(Vector2i pos)
	{
		// Clicks that arrive while another state is active are ignored.
		if (GameStateMachine.Instance.StateName != "MonitorState")
			return;

		// ExploreArea returns an enumerator, so it is run through the shared coroutine helper.
		CoroutineHelper.Instance.StartCoroutine(WorldsManager.Instance.CurrentWorld.Simulation.ExploreArea(pos));
	}
}
