/*
 * Plays an entry animation for a notification row each time it is enabled. Over Duration seconds,
 * the layout height grows in the first half and the canvas group fades in during the second half.
 * Disabling collapses and hides it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationItemAnimation : MonoBehaviour {

	public float Duration = 1.0f;

	LayoutElement layoutElement;
	CanvasGroup canvas;
	RectTransform rt;

	float startTime;
	bool animating;
	float startHeight;

	void Awake()
	{
		canvas = GetComponent<CanvasGroup>();
		rt = GetComponent<RectTransform>();
		layoutElement = GetComponent<LayoutElement>();

		// The designed height is read before ResetAnim sets it to zero.
		startHeight = layoutElement.preferredHeight;

		ResetAnim ();
	}

	void ResetAnim()
	{
		layoutElement.preferredHeight = 0;
		canvas.alpha = 0;
	}

	void OnEnable()
	{
		startTime = Time.time;
		animating = true;
	}

	void OnDisable()
	{
		ResetAnim();
	}

	void Update()
	{
		if (!animating)
			return;

		// Example with Duration 1: at 0.25 s the height is half and the alpha is 0; at 0.75 s the
		// height is full and the alpha is 0.5.
		float t = (Time.time - startTime) / Duration;
		if (t > 1.0f) {
			t = 1.0f;
			animating = false;
		}

		// first, grow height
		float ht = Mathf.Clamp01(t * 2.0f);
		layoutElement.preferredHeight = ht * startHeight;

		// second part is fade in
		float at = (t - 0.5f) * 2.0f;
		canvas.alpha = Mathf.Clamp01(at);
	}
}
