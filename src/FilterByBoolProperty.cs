/*
 * Filter that passes an object when its named bool property equals expectedValue, reading a
 * Context's value by path and any other object's public property by reflection.
 */
using System;
using System.Reflection;
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;

public class FilterByBoolProperty : FilterComponentBase
{
	[SerializeField] private String propertyName;

	[SerializeField] private bool expectedValue = true;

	public override bool Check(object obj)
    {
        object value = GetPropertyValue(obj);
		// A null or non-bool value logs an error and fails the filter.
		if (value is bool)
        {
			return (bool) value == this.expectedValue;
		}
        else
        {
			Debug.LogError("Property is not bool type");
			return false;
		}
	}
	
	object GetPropertyValue(object obj)
    {
		if (obj is Context)
        {
            Context context = obj as Context;
			return context.GetValue(this.propertyName);
		}

        var type = obj.GetType();
		var pi = type.GetProperty(this.propertyName);
		return pi.GetValue(obj, null);
	}
}
