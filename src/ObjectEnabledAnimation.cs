/*
 * Plays tween animations on the attached SimpleTweenAnimator when the object is enabled or
 * disabled. Either asset may be left empty to skip that animation.
 */
using UnityEngine;
using DalnoNor.Framework.SimpleTweens;

[RequireComponent(typeof(SimpleTweenAnimator))]
public class ObjectEnabledAnimation : MonoBehaviour
{
	public SimpleTweenAsset EnableAnimation;
	public SimpleTweenAsset DisableAnimation;

	SimpleTweenAnimator animator;

	void Awake()
	{
		animator = GetComponent<SimpleTweenAnimator>();
	}

	void OnEnable()
	{
		if (EnableAnimation != null)
			animator.PlayAnimation(EnableAnimation.Animations);
	}

	void OnDisable()
	{
		if (DisableAnimation != null)
			animator.PlayAnimation(DisableAnimation.Animations);
	}
}
