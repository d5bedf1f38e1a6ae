/*
 * Wraps one crop control as a bindable list item whose text is the control's name.
 */
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;

public class ControlItemContext : Slash.Unity.DataBind.Core.Data.Context
{
	CropControlInfo control;
	public CropControlInfo Control { get { return control; } }
	public string Text { get { return control.ControlName; } }

	public ControlItemContext(CropControlInfo control)
	{
		this.control = control;
	}

}
