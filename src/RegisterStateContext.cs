/*
 * Bindable registration form. Register sends Email and Password to the server API and moves to the
 * login state once the promise succeeds. On failure it puts the error message into Status and the
 * debug log instead. Back returns to the main menu without contacting the server.
 */
using UnityEngine;
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.Core.Utils;
using TMPro;
using DalnoNor.Framework.Localization;

public class RegisterStateContext : Context
{
	private readonly Property<string> statusProperty = new Property<string>();
	private readonly Property<string> emailProperty = new Property<string>();
	private readonly Property<string> passwordProperty = new Property<string>();

	public string Status
	{
		get { return this.statusProperty.Value; }  
		set { this.statusProperty.Value = value; }  
	}

	public string Email
	{
		get { return this.emailProperty.Value; }  
		set { this.emailProperty.Value = value; }  
	}

	public string Password
	{
		get { return this.passwordProperty.Value; }  
		set { this.passwordProperty.Value = value; }  
	}

	public void Register()
	{
		// Email and Password are sent as they stand, with no check for empty values.
		ServerAPI.Instance.Register(Email, Password)
		.Then((result) => {
			GameStateMachine.Instance.TransitionTo("LoginState");
		})
		.Catch(ex => {
			// Status is a bound property, so this is how the failure reaches the form.
			Status = "Register failed: " + ex.Message;
			Debug.Log("Error: " + ex.Message);
		}).Done();
	}

	public void Back()
	{
		GameStateMachine.Instance.TransitionTo("MainMenuState");
	}
}
