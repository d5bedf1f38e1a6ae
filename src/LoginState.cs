/*
 * Startup login state that, on Android only, tries a silent Google sign-in through the state
 * machine. It yields each frame until the returned promise is no longer Pending. The success flag
 * is captured by the Then callback, and only a success moves the game to TitleState. After a
 * failure, and on other platforms, the state stays active.
 */
using DalnoNor.Framework;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoginState : GameStateBase
{
    private LoginStateContext bindingContext = new LoginStateContext();

    public override Slash.Unity.DataBind.Core.Data.Context Context
    {
        get
        {
            return this.bindingContext;
        }
    }

    public override IEnumerator OnEnter(string prevState)
    {
        if(Application.platform == RuntimePlatform.Android)
        {
            Debug.Log("Silent login...");
            bool success = false;
            var promise = GameStateMachine.Instance.LoginState.GoogleSilentLogin();
            promise.Then(obj => {
                Debug.Log("Silent login success...");
                success = true;
            })
            .Catch(ex => {
                Debug.Log("Silent login failed...");
            })
            .Done();

            while (promise.CurrentState == SimplePromise.SimplePromiseState.Pending)
            {
                yield return null;
            }

            if (success)
            {
                GameStateMachine.Instance.TransitionTo("TitleState");
            }
        }
    }
}
