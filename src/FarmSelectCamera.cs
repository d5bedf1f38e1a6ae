/*
 * Turns flick gestures into world navigation, handling flicks only while the component is enabled.
 */
using UnityEngine;
using TouchScript.Gestures;
using System;

public class FarmSelectCamera : MonoBehaviour
{
	[SerializeField]
	private FlickGesture flickGesture;

	void OnEnable()
	{
		this.flickGesture.Flicked += FlickGesture_Flicked;
	}

	void OnDisable()
	{
		this.flickGesture.Flicked -= FlickGesture_Flicked;
	}

	void FlickGesture_Flicked (object sender, EventArgs e)
	{
		// A rightward flick (positive x) goes to the previous world; a zero or leftward flick goes
		// to the next one.
		if (this.flickGesture.ScreenFlickVector.x > 0) {
			WorldsManager.Instance.GotoPrevWorld();
		} else {
			WorldsManager.Instance.GotoNextWorld();
		}
	}

}
