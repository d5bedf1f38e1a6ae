/*
 * Pause state that has no bound data context and only switches the fullscreen blur setting: on
 * when the state is entered and off again when it is left.
 */
using System.Collections;
using UnityEngine;

public class PauseMenuState : GameStateBase
{


    public override Slash.Unity.DataBind.Core.Data.Context Context
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// Both handlers finish in one step, so the state machine can move on at once.
    /// </summary>
    public override IEnumerator OnEnter(string prevState)
    {
        SettingsContext.Instance.EnableFullscreenBlur = true;
        yield break;
    }

    public override IEnumerator OnExit(string nextState)
    {
        SettingsContext.Instance.EnableFullscreenBlur = false;
        yield break;
    }
}
