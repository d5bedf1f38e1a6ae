/*
 * Raises one of two inspector-assigned UnityEvents whenever the base setter reports a new bound
 * bool: OnSet for true and OnUnset for false. Listeners are wired in the inspector rather than in
 * code.
 */
using System;
using UnityEngine;

using UnityEngine.UI;

using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Foundation.Setters;
using UnityEngine.Events;

[AddComponentMenu("Data Bind/Foundation/Setters/[DB] BoolEventTrigger")]
public class BoolEventTrigger : SingleSetter<bool> {
	public TriggerEvent OnSet;
	public TriggerEvent OnUnset;

	[Serializable]
	public class TriggerEvent : UnityEvent { }
	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnValueChanged(bool newValue)
	{
		if (newValue)
		{
			OnSet.Invoke();
		}
		else
		{
			OnUnset.Invoke();
		}
	}
}
