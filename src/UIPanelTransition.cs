/*
 * Plays tween assets on Target's SimpleTweenAnimator as the in and out steps of the base
 * transition, invoking InAnimComplete or OutAnimComplete once each finishes. A null animation
 * asset ends that step at once without raising its event.
 */
using System.Collections;
using DalnoNor.Framework.SimpleTweens;
using ByteSheep.Events;
using UnityEngine;

public class UIPanelTransition : UITransition
{
    private SimpleTweenAnimator animator;

    public SimpleTweenAsset InAnimation;

    public SimpleTweenAsset OutAnimation;

    public QuickEvent InAnimComplete;

    public QuickEvent OutAnimComplete;

    protected override void Awake()
    {
        base.Awake();

        // The animator is looked up on Target, not on this object.
        this.animator = this.Target.GetComponent<SimpleTweenAnimator>();
        if (this.animator == null)
        {
            Debug.LogError("Target requires a SimpleTweenAnimator", this);
        }
    }

    protected override IEnumerator TransitionIn()
    {
        if (this.InAnimation != null)
        {
            yield return this.animator.PlayAnimationEnum(this.InAnimation.Animations);

            this.InAnimComplete.Invoke();
        }
    }

    protected override IEnumerator TransitionOut()
    {
        if (this.OutAnimation != null)
        {
            yield return this.animator.PlayAnimationEnum(this.OutAnimation.Animations);

            this.OutAnimComplete.Invoke();
        }
    }
}
