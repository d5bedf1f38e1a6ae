/*
 * Intro screen state for the current crop; entering it clears the crop's ShowIntro flag, so
 * FarmSelectStateContext.SelectFarm skips the intro on later selections and goes straight to
 * MainGameState.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Slash.Unity.DataBind.Core.Data;


public class FarmIntroState : GameStateBase
{
    private FarmIntroStateContext bindingContext;

    public FarmIntroState()
    {
        this.bindingContext = new FarmIntroStateContext(this);
    }

    public override Context Context
    {
        get { return this.bindingContext; }
    }

    public override IEnumerator OnEnter(string prevState)
    {
        GameStateMachine.Instance.CurrentCrop.ShowIntro = false;
        yield break;
    }
}
