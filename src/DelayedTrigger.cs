/*
 * Invokes OnComplete DelayTime seconds after Trigger, or at once through Skip, which first stops
 * any pending delay. TriggerOnEnable starts the delay on enable, and disabling cancels a pending
 * delay.
 */
using UnityEngine;
using System.Collections;
using ByteSheep.Events;

public class DelayedTrigger : MonoBehaviour
{
    public float DelayTime = 0.3f;
    public bool TriggerOnEnable;
    public QuickEvent OnComplete;

    Coroutine triggerRoutine;

    public void Trigger()
    {
        triggerRoutine = StartCoroutine( TriggerInternal() );
    }

    public void Skip()
    {
        if( triggerRoutine != null )
        {
            StopCoroutine( triggerRoutine );
            triggerRoutine = null;
        }
        // Runs even when no delay is pending, so Skip always fires OnComplete.
        Done();
    }

    IEnumerator TriggerInternal()
    {
        yield return new WaitForSeconds( DelayTime );

        Done();
    }

    void Done()
    {
        if( OnComplete != null )
        {
            OnComplete.Invoke();
        }
    }

    void OnEnable()
    {
        if( TriggerOnEnable )
        {
            Trigger();
        }
    }

    void OnDisable()
    {
        if( triggerRoutine != null )
        {
            StopCoroutine( triggerRoutine );
            triggerRoutine = null;
        }
    }
}
