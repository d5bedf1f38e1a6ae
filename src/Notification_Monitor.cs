/*
 * Notification of how many tiles were monitored and at what cost; repeated ones merge into one by
 * adding both values.
 */
using System;

public class Notification_Monitor : NotificationMessage
{
	private int count;
	private float cost;

	public Notification_Monitor(int count, float cost)
	{
		this.count = count;
		this.cost = cost;
	}

	public override NotificationType Type
	{
		get { return NotificationType.Monitor; }
	}
		
	public override string Text
	{
		get { return DalnoNor.Framework.Localization.LocalizationManager.Get().GetFormatted("NOTIFICATION_MONITOR", count, cost); }
	}

	public override bool CanMerge
	{
		get { return true; }
	}

	public override void Merge(NotificationMessage other)
	{
		// Callers must pass a Notification_Monitor.
		Notification_Monitor otherMon = other as Notification_Monitor;
		count += otherMon.count;
		cost += otherMon.cost;

		// Example: 80 plus 40 tiles is capped at 100; at 2 per tile, a summed cost of 250 drops to
		// 200.
		if (count > 100)
			count = 100;

		float maxCost = count * GameStateMachine.Instance.CurrentCrop.CropTypeInfo.MonitorCostPerTile;
		if (cost > maxCost)
			cost = maxCost;

		OnUpdated();
	}
}
