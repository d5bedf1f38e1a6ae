/*
 * Notification that a survival method was removed; its text is rebuilt on each read from the
 * control-removed key and the method's localized name.
 */
using System;
using UnityEngine;

public class NotificationEvent_SurvivalMethodRemoved : NotificationMessage
{
	private SurvivalMethods method;

	public NotificationEvent_SurvivalMethodRemoved(SurvivalMethods method)
	{
		this.method = method;
	}

	public override NotificationType Type
	{
		get { return NotificationType.SurvivalMethodRemoved; }
	}

	public override string Text
	{
		get {
			return DalnoNor.Framework.Localization.LocalizationManager.Get().GetFormatted("NOTIFICATION_EVENT_CONTROL_REMOVED", method.ToLocString()); 
		}
	}
}
