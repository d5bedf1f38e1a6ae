/*
 * Password-reset state whose only job is to expose its binding context to views.
 */
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.UI.Unity;


public class ForgotPasswordState : GameStateBase
{
    private ForgotPasswordStateContext bindingContext = new ForgotPasswordStateContext();

    public override Context Context
    {
        get { return this.bindingContext; }
    }
}
