/*
 * Base event that holds only a type, fixed at construction.
 */
using UnityEngine;

public class GameEvent
{
	public GameEvent(GameEventType evtType) 
	{
		eventType = evtType;
	}

	public GameEventType EventType {
		get {
			return this.eventType;
		}
	}

	GameEventType eventType;
}
