/*
 * Component whose Trigger moves the game state machine to one of two state names set in the
 * inspector. The choice depends on whether the social service reports the player as authenticated.
 */
using UnityEngine;
using Slash.Unity.DataBind.Core.Data;
using UnityEngine.EventSystems;

public class AuthenticationTransitionComp : MonoBehaviour
{
    public string AuthenticatedStateName;
    public string NonAuthenticatedStateName;
    
    public void Trigger()
    {
        var gsm = GameStateMachine.Instance;
        var isAuthenticated = gsm.Social.IsAuthenticated;
        
        // Transition to selected state
        if (isAuthenticated)
        {
            GameStateMachine.Instance.TransitionTo(this.AuthenticatedStateName);
        }
        else
        {
            GameStateMachine.Instance.TransitionTo(this.NonAuthenticatedStateName);
        }
    }
}
