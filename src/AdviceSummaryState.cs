/*
 * Game state for the advice summary screen. Entering it turns on the fullscreen blur, rebuilds the
 * bound list of pending controls and tweens the main camera to its angle view. Leaving it turns
 * the blur off.
 */
using System.Collections;
using UnityEngine;

public class AdviceSummaryState : GameStateBase
{
    private AdviceSummaryStateContext bindingContext;

    public AdviceSummaryState()
    {
        this.bindingContext = new AdviceSummaryStateContext(this);
    }

    public override Slash.Unity.DataBind.Core.Data.Context Context
    {
        get { return this.bindingContext; }
    }

    override public IEnumerator OnEnter(string prevState)
    {
        SettingsContext.Instance.EnableFullscreenBlur = true;
        this.bindingContext.UpdateNewControlsList();

        // Camera.main is null when no camera is tagged MainCamera, and then the tween is skipped.
        if (Camera.main != null)
        {
            var cc = Camera.main.GetComponent<CameraController>();
            cc.TweenToAngleView();
        }

        yield break;

    }
    
    override public IEnumerator OnExit(string nextState)
    {
        SettingsContext.Instance.EnableFullscreenBlur = false;
        yield break;
    }
}
