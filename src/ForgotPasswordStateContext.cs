/*
 * Backs the password-reset form: Email and IsLoading are bound properties, and Submit sends the
 * email to the server and reports the outcome in a one-button dialog.
 */
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.UI.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using DalnoNor.Framework.Localization;

public class ForgotPasswordStateContext : Context
{
    private readonly Property<string> emailProperty = new Property<string>();
    private readonly Property<bool> isLoadingProperty = new Property<bool>();

    public string Email
    {
        get { return this.emailProperty.Value; }
        set { this.emailProperty.Value = value; }
    }

    public bool IsLoading
    {
        get { return this.isLoadingProperty.Value; }
        set { this.isLoadingProperty.Value = value; }
    }

    public void Submit()
    {
        // IsLoading stays true until the request settles; the success and failure callbacks both
        // clear it before showing their dialog.
        this.IsLoading = true;
        ServerAPI.Instance.ForgotPassword(this.Email).Then((result) => {
            this.IsLoading = false;
            this.OnComplete();
        }).Catch((ex) => {
            this.IsLoading = false;
            this.OnError();
        }).Done();
    }

    void OnComplete()
    {
        GameStateMachine.Instance.GenericDialogState.Clear()
            .SetContent("An reset code has been sent to your email", string.Empty)
            .AddButton("OK", null, false)
            .Show();
    }

    /// <summary>
    /// Every failure shows the same generic text, and the exception itself is not shown.
    /// </summary>
    void OnError()
    {
        GameStateMachine.Instance.GenericDialogState.Clear()
            .SetContent("An error occured", string.Empty)
            .AddButton("OK", null, false)
            .Show();
    }

}
