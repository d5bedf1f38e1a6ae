/*
 * Data-binding wrapper for one notification. It copies the message text into a bindable property,
 * copies it again whenever the message raises UpdatedEvent, and keeps the time at which the row
 * should be removed.
 */
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Utils;
using UnityEngine;

public class NotificationMessageContext : Context
{
	private readonly Property<string> textProperty = new Property<string>();

	NotificationMessage message;

	public bool UpdateAlpha;

	float destroyTime;

	public NotificationMessageContext(NotificationMessage msg)
	{
		this.message = msg;
		UpdateText();

		// Subscribed after the first copy of the text; Destroy unsubscribes.
		message.UpdatedEvent += UpdateText;

		ResetDestroyTime();
	}

	public string Text
	{
		get {
			return textProperty.Value;
		}
		set {
			textProperty.Value = value;
		}
	}

	public float DestroyTime
	{
		get { return destroyTime; }
	}
		
	public NotificationMessage Data
	{
		get { return message; }
	}

	void UpdateText()
	{
		Text = message.Text;
	}

	public void Destroy()
	{
		message.UpdatedEvent -= UpdateText;
		// Destroy removes nothing itself; it unhooks the event and sets the removal time to now.
		destroyTime = Time.time;
	}

	public void ResetDestroyTime()
	{
		// Example: a message with the default 5 seconds, shown at time 12, gets removal time 17;
		// UpdateAlpha flags the change for whoever reads it.
		destroyTime = Time.time + message.DisplayDuration;
		UpdateAlpha = true;
	}
}
