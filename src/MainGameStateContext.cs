/*
 * Binding context for the main game view, holding the user's name and email as data-bind
 * properties.
 */
using DalnoNor.Framework.Localization;
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;

public class MainGameStateContext : Context
{
    private readonly Property<string> emailProperty = new Property<string>();
    private readonly Property<string> userNameProperty = new Property<string>();

    public string UserName
    {
        get
        {
            return this.userNameProperty.Value;
        }

        set
        {
            this.userNameProperty.Value = value;
        }
    }

    public string Email
    {
        get
        {
            return this.emailProperty.Value;
        }

        set
        {
            this.emailProperty.Value = value;
        }
    }


    public void OnOpen()
    {
        DalnoNor.SocialAPI.ISocial social = SocialContext.Instance.API;

        if (social.IsSignedIn())
        {

        }
    }
}
