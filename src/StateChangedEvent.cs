/*
 * GameEvent of type StateChanged that also carries the state it concerns.
 */
using UnityEngine;

public class StateChangedEvent : GameEvent
{
	public StateChangedEvent(GameStateBase gameState) : base(GameEventType.StateChanged)
	{
		this.gameState = gameState;
	}

	public GameStateBase GameState {
		get {
			return this.gameState;
		}
	}

	private GameStateBase gameState;
}
