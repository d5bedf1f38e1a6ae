/*
 * Game state whose only role is to provide a SettingsMenuStateContext as its binding context.
 */
using UnityEngine;
using Slash.Unity.DataBind.Core.Data;

public class SettingsMenuState : GameStateBase
{
	SettingsMenuStateContext bindingContext = new SettingsMenuStateContext();

	public override Context Context
	{
		get { 
			return this.bindingContext;
		}
	}
}
