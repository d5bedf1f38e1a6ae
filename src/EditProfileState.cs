/*
 * Game state whose data binding context is an EditProfileStateContext created with the state.
 */
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;


public class EditProfileState : GameStateBase
{
    EditProfileStateContext bindingContext = new EditProfileStateContext();
    public override Context Context => bindingContext;
}
