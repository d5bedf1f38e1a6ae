/*
 * Singleton created on first access, together with its own GameObject, that passes each added
 * event straight to the NewEvent subscribers.
 */
using UnityEngine;

public class GameEventManager : MonoBehaviour
{
    public delegate void NewEventHandler(GameEvent gameEvent);

    public event NewEventHandler NewEvent;

    private static GameEventManager instance;

    public static GameEventManager Instance
    {
        get {
            if (instance == null)
            {
                var gameObject = new GameObject("GameEventManager");
                instance = gameObject.AddComponent<GameEventManager>();
            }
            return instance;
        }
    }

    public void AddEvent(GameEvent gameEvent)
    {
        // With no subscribers the event is dropped; the check keeps a null delegate from being
        // invoked.
        if (NewEvent != null)
        {
            this.NewEvent(gameEvent);
        }
    }
}
