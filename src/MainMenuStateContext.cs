/*
 * Main menu actions bound to the UI. Play and edit-profile switch game states, and the achievement
 * and leaderboard buttons open the social API's own screens. CheckAuth asks the server to verify
 * the session and shows progress and the outcome in the bound Status text.
 */
using DalnoNor.Framework;
using DalnoNor.Framework.Localization;
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuStateContext : Context
{
    private readonly Property<string> statusProperty = new Property<string>();

    public string Status
    {
        get
        {
            return this.statusProperty.Value;
        }

        set
        {
            this.statusProperty.Value = value;
        }
    }

    public void Play()
    {
        GameStateMachine.Instance.TransitionTo("LevelSelectState");
    }

    public void EditProfile()
    {
        GameStateMachine.Instance.TransitionTo("EditProfileState");
    }

    public void ShowAchievements()
    {
        SocialContext.Instance.API.ShowAchievementsUI();
    }

    public void ShowLeaderboard()
    {
        SocialContext.Instance.API.ShowLeaderboardUI();
    }

    public void CheckAuth()
    {
        this.Status = "Checking server auth...";

        // The second callback handles rejection, so a failed check writes the error into Status.
        ServerAPI.Instance.CheckAuth()
            .Then(obj => 
            {
                this.Status = "Auth is ok";
            }, err => 
            {
                this.Status = "Could not auth " + err;
            });
    }
}
