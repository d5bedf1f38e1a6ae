/*
 * Game state whose enter and exit do nothing; it only exposes an ApplyAdviceStateContext, whose
 * ShowContinue flag the advice worker toggles.
 */
using System.Collections;
using UnityEngine;
using Slash.Unity.DataBind.Core.Data;

public class ApplyAdviceState : GameStateBase
{
    private ApplyAdviceStateContext bindingContext = new ApplyAdviceStateContext();
    
    public override Context Context
    {
        get
        {
            return this.bindingContext;
        }
    }

    override public IEnumerator OnEnter(string prevState)
    {
        yield break;
    }
    
    override public IEnumerator OnExit(string nextState)
    {
        yield break;
    }
}
