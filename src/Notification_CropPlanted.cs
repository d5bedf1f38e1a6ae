/*
 * Notification that a crop was planted, formatting the crop-planted key with the crop tile info's
 * name each time the text is read.
 */
using System;

public class Notification_CropPlanted : NotificationMessage
{
	private CropTileInfo cropType;

	public Notification_CropPlanted(CropTileInfo cropType)
	{
		this.cropType = cropType;
	}

	public override NotificationType Type
	{
		get { return NotificationType.CropPlanted; }
	}

	public override string Text
	{
		get { return DalnoNor.Framework.Localization.LocalizationManager.Get().GetFormatted("NOTIFICATION_CROPPLANTED", cropType.Name); }
	}
}
