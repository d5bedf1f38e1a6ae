/*
 * Moves the object between an out point and an in point along an animation curve over
 * tweenDuration seconds. Start places it at the out point. TweenIn and TweenOut activate it and
 * tween from its current position, so calling one mid-tween restarts from wherever it is. When a
 * tween out finishes, the object is deactivated.
 */
using UnityEngine;

public class BackgroundMenuFarm : MonoBehaviour
{
    [SerializeField]
    Transform TweenInPoint;
    [SerializeField]
    Transform TweenOutPoint;
    [SerializeField]
    AnimationCurve TweenCurve;
    [SerializeField]
    float tweenDuration = 3f;

    bool isTweening = false;
    Vector3 tweenStart;
    Vector3 tweenTarget;
    float tweenStartTime;
    bool tweeningIn;

    void Start()
    {
        transform.position = TweenOutPoint.position;
    }

    public void TweenIn()
    {
        gameObject.SetActive(true);

        tweenStart = transform.position;
        tweenTarget = TweenInPoint.position;
        tweenStartTime = Time.time;
        isTweening = true;
        tweeningIn = true;
    }

    public void TweenOut()
    {
        gameObject.SetActive(true);

        tweenStart = transform.position;
        tweenTarget = TweenOutPoint.position;
        tweenStartTime = Time.time;
        isTweening = true;
        tweeningIn = false;
    }

    void OnTweenComplete()
    {
        if (tweeningIn)
        {
        }
        else
        {
            // Just hide it, we could destroy instead
            gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (isTweening)
        {
            var alpha = Mathf.Clamp01((Time.time - tweenStartTime) / tweenDuration);
            // Once the clamped progress reaches 1 the tween completes, but the position is still
            // set below, so the last frame lands on the curve's end value.
            if (alpha == 1.0f)
            {
                isTweening = false;
                OnTweenComplete();
            }
            alpha = TweenCurve.Evaluate(alpha);
            transform.position = Vector3.Lerp(tweenStart, tweenTarget, alpha);

        }
    }
}
