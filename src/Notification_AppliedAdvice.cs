/*
 * Notification that advice was applied, reported under the AppliedControls type, with text from a
 * key that takes no arguments.
 */
using System;

public class Notification_AppliedAdvice : NotificationMessage
{
	public Notification_AppliedAdvice()
	{
	}

	public override NotificationType Type
	{
		get { return NotificationType.AppliedControls; }
	}

	public override string Text
	{
		get { return DalnoNor.Framework.Localization.LocalizationManager.Get().GetFormatted("NOTIFICATION_APPLIEDADVICE"); }
	}
}
