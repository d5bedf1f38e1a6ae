/*
 * Bindable open flag for the settings menu. Open and Close set and clear IsOpen, giving bindings
 * methods to call instead of writing the property directly.
 */
using UnityEngine;
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.Core.Utils;

public class SettingsMenuStateContext : Context
{
	private readonly Property<bool> isOpenProperty = new Property<bool>();
	public bool IsOpen 
	{ 
		get { return this.isOpenProperty.Value; }
		set { this.isOpenProperty.Value = value; }
	}

	public void Open ()
	{
		this.IsOpen = true;
	}

	public void Close ()
	{
		this.IsOpen = false;
	}
}
