using UnityEngine;

/// <summary>
/// The main camera: it looks at a focus point from a distance, at a fixed yaw and at a pitch that
/// is either the angled play view or the overhead view used for picking tiles. Tweens advance in
/// Update by frame time; IsTweening is true until the current one ends.
/// </summary>
public class CameraController : MonoBehaviour
{
	public float Yaw = 45.0f;
	public float AngleViewPitch = 40.0f;
	public float TopViewPitch = 90.0f;
	public float ViewTweenDuration = 0.5f;

	public Vector3 Focus = Vector3.zero;
	public float Distance = 110.0f;

	private float pitch;

	private bool isTweening;
	private float tweenTime;
	private float tweenDuration;
	private Vector3 fromFocus, toFocus;
	private float fromDistance, toDistance;
	private float fromPitch, toPitch;

	public bool IsTweening
	{
		get { return this.isTweening; }
	}

	void Awake()
	{
		this.pitch = AngleViewPitch;
		this.toFocus = Focus;
		this.toDistance = Distance;
		this.toPitch = this.pitch;
		Apply();
	}

	/// <summary>
	/// Moves the focus to target at the given distance, keeping the current view's pitch.
	/// </summary>
	public void TweenTo(Vector3 target, float distance, float duration)
	{
		Begin(target, distance, this.toPitch, duration);
	}

	public void TweenToTopView()
	{
		Begin(this.toFocus, this.toDistance, TopViewPitch, ViewTweenDuration);
	}

	public void TweenToAngleView()
	{
		Begin(this.toFocus, this.toDistance, AngleViewPitch, ViewTweenDuration);
	}

	private void Begin(Vector3 focus, float distance, float pitch, float duration)
	{
		this.fromFocus = Focus;
		this.fromDistance = Distance;
		this.fromPitch = this.pitch;
		this.toFocus = focus;
		this.toDistance = distance;
		this.toPitch = pitch;
		this.tweenTime = 0.0f;
		this.tweenDuration = duration;
		this.isTweening = true;
	}

	void Update()
	{
		if (!this.isTweening)
		{
			return;
		}

		this.tweenTime += Time.deltaTime;
		float t = this.tweenDuration > 0.0f ? Mathf.Clamp01(this.tweenTime / this.tweenDuration) : 1.0f;
		// Ease in and out.
		float s = t * t * (3.0f - 2.0f * t);

		Focus = Vector3.Lerp(this.fromFocus, this.toFocus, s);
		Distance = Mathf.Lerp(this.fromDistance, this.toDistance, s);
		this.pitch = Mathf.Lerp(this.fromPitch, this.toPitch, s);
		Apply();

		if (t >= 1.0f)
		{
			this.isTweening = false;
		}
	}

	private void Apply()
	{
		Quaternion rotation = Quaternion.Euler(this.pitch, Yaw, 0.0f);
		transform.rotation = rotation;
		transform.position = Focus - rotation * Vector3.forward * Distance;
	}
}
