using UnityEngine;
using DalnoNor.Framework.SimpleTweens;

public class SimpleTweenTestScript : MonoBehaviour {

	public SimpleTweenAnimator animator;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void PlayAnim1()
	{
		// The names must match the animations set on the animator.
		animator.PlayAnimationByName("Main");
	}

	public void PlayAnim2()
	{
		animator.PlayAnimationByName("Main2");
	}
}
