/*
 * Game state for registration whose only behaviour is to expose a RegisterStateContext as its
 * binding context.
 */
using UnityEngine;
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.Core.Utils;
using TMPro;

public class RegisterState : GameStateBase
{
    RegisterStateContext bindingContext = new RegisterStateContext();

	public override Context Context
	{
		get {
			return this.bindingContext;
		}
	}
}
