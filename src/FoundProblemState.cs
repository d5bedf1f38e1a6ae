/*
 * Modal state that lists found problems. Entering it marks the context open and turns on
 * full-screen blur; exiting undoes both and may show a hint for the first listed problem. The
 * state it was entered from is kept so that Close can return there.
 */
using System.Collections;
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;

public class FoundProblemState : GameStateBase
{
    private FoundProblemStateContext foundProblemStateContext;

    private string prevState;

    public FoundProblemState()
    {
        this.foundProblemStateContext = new FoundProblemStateContext(this);
    }

    public override Context Context
    {
        get { return this.foundProblemStateContext; }
    }

    public string PrevStateName
    {
        get { return this.prevState; }
    }

    public override IEnumerator OnEnter(string prevState)
    {
        this.foundProblemStateContext.IsOpen = true;
        // Re-entering from itself keeps the earlier prevState, so Close does not return into this
        // same state.
        if (prevState != "FoundProblemState")
        {
            this.prevState = prevState;
        }

        
        SettingsContext.Instance.EnableFullscreenBlur = true;

        yield break;
    }

    public override IEnumerator OnExit(string nextState)
    {
        this.foundProblemStateContext.IsOpen = false;
        SettingsContext.Instance.EnableFullscreenBlur = false;
        // Only the first problem's hint is shown: PreventionHint at growth stage 0 and
        // GrowthStageHint at any later stage.
        if (GameManager.Instance.CanShowHints && this.foundProblemStateContext.FoundProblems.Count > 0)
        {
            string txt;
            if (GameStateMachine.Instance.CurrentCrop.GrowthStage == 0)
            {
                txt = this.foundProblemStateContext.FoundProblems[0].PreventionHint;
            }
            else
            {
                txt = this.foundProblemStateContext.FoundProblems[0].GrowthStageHint;
            }
            GameStateMachine.Instance.ShowHint(txt);
        }
        yield break;
    }
}
