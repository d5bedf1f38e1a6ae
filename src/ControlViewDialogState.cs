/*
 * Dialog state for viewing one control. It owns its binding context, turns the fullscreen blur on
 * while active and returns to whichever state it was entered from.
 */
using System.Collections;
using Slash.Unity.DataBind.Core.Data;

public class ControlViewDialogState : GameStateBase {
	private ControlViewDialogStateContext bindingContext;
	private string prevState;

	public ControlViewDialogState() {
		this.bindingContext = new ControlViewDialogStateContext(this);
	}

    public override Context Context {
        get {
			return this.bindingContext;
        }
    }

	public override IEnumerator OnEnter(string prevState) {
		this.prevState = prevState;
		SettingsContext.Instance.EnableFullscreenBlur = true;
		yield break;
	}

	public override IEnumerator OnExit(string nextState) {
		SettingsContext.Instance.EnableFullscreenBlur = false;
		yield break;
	}

	/// <summary>
	/// prevState is set only in OnEnter.
	/// </summary>
	public void GotoPrevState() {
		GameStateMachine.Instance.TransitionTo(prevState);
	}
}
