/*
 * Abstract base for notifications: subclasses supply the type and text, and may change the display
 * time, in-game logging and merging. Merge raises UpdatedEvent so that bound views reread the
 * text.
 */
using System;

public abstract class NotificationMessage
{
	public enum NotificationType
	{
		AddedControl = 1,
		RemovedControl = 2,
		AppliedControls = 3,
		CropPlanted = 4,
		Monitor = 5,
		RainOnControl = 6,
		WindOnControl = 7,
		NotEnoughMoney = 8,
		SurvivalMethodRemoved = 9,
		Generic = 10,
	}

	public delegate void NotificationUpdatedHandler();
	public NotificationUpdatedHandler UpdatedEvent;

	public abstract NotificationType Type { get; }
	public abstract string Text { get; }

	protected NotificationMessage()
	{
	}

	protected void OnUpdated()
	{
		// The call is skipped when nothing is subscribed.
		if (UpdatedEvent != null) {
			UpdatedEvent();
		}
	}

	public virtual float DisplayDuration {
		get { return 5.0f; }
	}

	public virtual bool LogInGame {
		get { return true; }
	}

	public virtual bool CanMerge {
		get { return false; }
	}

	public virtual void Merge(NotificationMessage other)
	{
		OnUpdated();
	}
}
