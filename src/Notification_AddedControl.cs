/*
 * Notification that a crop control was added; its text is formatted on each read from the
 * added-control key and the control's name.
 */
using System;

public class Notification_AddedControl : NotificationMessage
{
	private CropControlInfo control;


	public Notification_AddedControl(CropControlInfo control)
	{
		this.control = control;
	}

	public override NotificationType Type
	{
		get { return NotificationType.AddedControl; }
	}

	public override string Text
	{
		get { return DalnoNor.Framework.Localization.LocalizationManager.Get().GetFormatted("NOTIFICATION_ADDEDCONTROL", control.ControlName); }
	}
}
