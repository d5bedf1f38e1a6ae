/*
 * Game state for the control selection dialog: entering turns on the full-screen blur and records
 * the state it came from, exiting turns the blur off, and GotoPrevState returns to the recorded
 * state.
 */
using System.Collections;
using Slash.Unity.DataBind.Core.Data;
using System.Collections.Generic;
using DalnoNor.Framework.Localization;
using Slash.Unity.DataBind.Core.Presentation;

public class ControlSelectionDialogState : GameStateBase
{
	ControlSelectionDialogStateContext bindingContext;

	public ControlSelectionDialogState() : base()
	{
		bindingContext = new ControlSelectionDialogStateContext(this);
	}

	public override Context Context
	{
		get
		{
			return bindingContext;
		}
	}

	public override IEnumerator OnEnter(string prevState)
	{
		this.prevState = prevState;

		SettingsContext.Instance.EnableFullscreenBlur = true;

		yield break;
	}

	public override IEnumerator OnExit(string nextState)
	{
		SettingsContext.Instance.EnableFullscreenBlur = false;
		yield break;
	}

	string prevState;
	public void GotoPrevState()
	{
		GameStateMachine.Instance.TransitionTo(prevState);
	}
}
