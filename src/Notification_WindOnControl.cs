/*
 * Notification that wind hit a crop control, formatting the wind-on-control key with the control's
 * name on each read.
 */
using System;

public class Notification_WindOnControl : NotificationMessage
{
	private CropControlInfo control;


	public Notification_WindOnControl(CropControlInfo control)
	{
		this.control = control;
	}

	public override NotificationType Type
	{
		get { return NotificationType.WindOnControl; }
	}

	public override string Text
	{
		get { return DalnoNor.Framework.Localization.LocalizationManager.Get().GetFormatted("NOTIFICATION_WIND_ON_CONTROL", control.ControlName); }
	}
}
