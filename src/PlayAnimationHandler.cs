/*
 * Plays the animation named by animationName on the assigned tween animator whenever Trigger is
 * called.
 */
using DalnoNor;
using UnityEngine;

public class PlayAnimationHandler : MonoBehaviour
{
	[SerializeField]
	private DalnoNor.Framework.SimpleTweens.SimpleTweenAnimator Animator;

	[SerializeField]
	private string animationName;

	public void Trigger()
	{
		Animator.PlayAnimationByName( animationName );
	}
}
