/*
 * Notification that a crop control was applied. It reports the AddedControl type but formats its
 * own control-applied key with the control's name.
 */
using System;
using UnityEngine;

public class Notification_ControlApplied : NotificationMessage
{
	private CropControlInfo control;


	public Notification_ControlApplied(CropControlInfo control)
	{
		this.control = control;
	}

	public override NotificationType Type
	{
		get { return NotificationType.AddedControl; }
	}

	public override string Text
	{
		get { return DalnoNor.Framework.Localization.LocalizationManager.Get().GetFormatted("NOTIFICATION_CONTROLAPPLIED", control.ControlName); }
	}
}
