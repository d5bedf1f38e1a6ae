using System;
using System.Collections;
using UnityEngine;

/*
    This is the UI screen that we'll bind the TestState context to.
    It has no Context, because it will use whatever context it's given.
    When starting the game, you'll see that the text visible on this screen
    says "Hello world", which is the default value.

*/
public class TestScreen : GameScreen
{
    private CanvasGroup canvasGroup;

    public float TweenFadeTime = .2f;

    private void Awake()
    {
    }

    /// <summary>
    /// Fades the screen in from alpha 0 to 1 over TweenFadeTime seconds.
    /// </summary>
    public override IEnumerator InternalOpen(ScreenManager sm)
    {
        base.InternalOpen(sm).MoveNext();
        return TweenAlpha(0f, 1f, TweenFadeTime, delegate
        {
        });
    }

    public override IEnumerator InternalClose()
    {
        return TweenAlpha(1f, 0f, TweenFadeTime, delegate
        {
        });
    }

    /// <summary>
    /// The object needs a CanvasGroup, which is looked up on every frame. A tweenTime of 0 or less
    /// skips the loop, leaves alpha unchanged and runs the callback at once.
    /// </summary>
    IEnumerator TweenAlpha(float startAlpha, float endAlpha, float tweenTime, Action callback)
    {

        var timeAccum = 0f;

        while (timeAccum < tweenTime)
        {


            timeAccum += Time.deltaTime;
            // Clamping makes the last frame land exactly on endAlpha rather than overshooting it.
            if (timeAccum > tweenTime)
                timeAccum = tweenTime;

            GetComponent<CanvasGroup>().alpha = Mathf.Lerp(startAlpha, endAlpha, timeAccum / tweenTime);

            yield return null;
        }

        callback.Invoke();
    }


}
