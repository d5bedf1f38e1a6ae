/*
 * Plays one SimpleTweenAsset on a SimpleTweenAnimator and fires OnComplete when it finishes. Awake
 * finds the animator and CanvasGroup on Target, or on this object when Target is unset, logs an
 * error for each one missing, and can start playback at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DalnoNor.Framework.SimpleTweens
{
    public class SimpleTweenTrigger : MonoBehaviour
    {
        public bool TriggerOnAwake;
        public GameObject Target;
        public SimpleTweenAsset Animation;
        public ByteSheep.Events.QuickEvent OnComplete;

        SimpleTweenAnimator animator;
        CanvasGroup canvasGroup;

        void Awake()
        {
            GameObject target = (Target == null) ? gameObject : Target;
            animator = target.GetComponent<SimpleTweenAnimator>();

            if (animator == null)
            {
                Debug.LogError("Trigger target requires canvas simpleTweenAnimator", target);
            }
        
            canvasGroup = target.GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                Debug.LogError("Trigger target requires canvas group", target);
            }

            // Runs after the lookups, since Trigger uses the animator found above.
            if (TriggerOnAwake)
            {
                Trigger();
            }
        }

        public void Trigger()
        {
            Debug.Log("Trigger anim: " + Animation.name +" " + TriggerOnAwake);
            StartCoroutine(TriggerAnim());
        }
        
        /// <summary>
        /// Waits on PlayAnimationEnum, whose flag is shared on the animator, so another play
        /// finishing there can also release this wait.
        /// </summary>
        IEnumerator TriggerAnim()
        {
            yield return animator.PlayAnimationEnum(Animation.Animations);
            OnComplete.Invoke();
        }
    }
}
