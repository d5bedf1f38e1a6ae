/*
 * Base FSM state exposing a bindable Context, null unless overridden, plus its owner.
 */
using DalnoNor.Framework;
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;

public class GameStateBase : FSMState<GameStateMachine>
{
	public virtual Context Context
	{
		get
		{
			return null;
		}
	}

	public GameStateMachine StateMachine
	{
		get
		{
			return context;
		}
	}
}
