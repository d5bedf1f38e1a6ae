/*
 * Notification for lacking funds, with fixed English text. It can merge, and merging only raises
 * the update event.
 */
using System;
using UnityEngine;

public class Notification_NotEnoughMoney : NotificationMessage
{
	public Notification_NotEnoughMoney()
	{
	}

	public override NotificationType Type
	{
		get { return NotificationType.NotEnoughMoney; }
	}

	public override string Text
	{
		get { return "Not enough money"; }
	}

	public override bool CanMerge
	{
		get { return true; }
	}

	public override void Merge(NotificationMessage other)
	{
		OnUpdated();
	}
}
