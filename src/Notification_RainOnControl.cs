/*
 * Notification that rain hit a crop control, formatting the rain-on-control key with the control's
 * name on each read.
 */
using System;

public class Notification_RainOnControl : NotificationMessage
{
	private CropControlInfo control;


	public Notification_RainOnControl(CropControlInfo control)
	{
		this.control = control;
	}

	public override NotificationType Type
	{
		get { return NotificationType.RainOnControl; }
	}

	public override string Text
	{
		get { return DalnoNor.Framework.Localization.LocalizationManager.Get().GetFormatted("NOTIFICATION_RAIN_ON_CONTROL", control.ControlName); }
	}
}
