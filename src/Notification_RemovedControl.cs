/*
 * Notification that a crop control was removed, formatting the removed-control key with the
 * control's name on each read.
 */
using System;

public class Notification_RemovedControl : NotificationMessage
{
	private CropControlInfo control;


	public Notification_RemovedControl(CropControlInfo control)
	{
		this.control = control;
	}

	public override NotificationType Type
	{
		get { return NotificationType.RemovedControl; }
	}

	public override string Text
	{
		get { return DalnoNor.Framework.Localization.LocalizationManager.Get().GetFormatted("NOTIFICATION_REMOVEDCONTROL", control.ControlName); }
	}
}
