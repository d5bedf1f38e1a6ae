/*
 * Notification with fixed text: by default the string is a localization key resolved once at
 * construction, otherwise it is shown as given.
 */
using System;
using UnityEngine;
using DalnoNor.Framework.Localization;

public class NotificationEvent_Generic : NotificationMessage
{
	string text;

	public NotificationEvent_Generic(string text, bool localized = true)
	{
		if (localized)
			this.text = LocalizationManager.Get().GetString(text);
		else
			this.text = text;
	}

	public override NotificationType Type
	{
		get { return NotificationType.Generic; }
	}

	public override string Text
	{
		get { return text; }
	}
}
