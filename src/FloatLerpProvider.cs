/*
 * Animates a published float toward a bound target over time using an AnimationCurve. Each target
 * change in UpdateValue restarts the lerp from the current value. While lerping, Update evaluates
 * the curve at the elapsed seconds every frame and publishes the blended value. BeginChange fires
 * when a lerp starts from rest, and EndChange fires after the final frame of a lerp.
 */
using UnityEngine;

using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.Core.Utils;
using UnityEngine.Events;

using ByteSheep.Events;

[AddComponentMenu("DalnoNor/Checks/[DB] FloatLerp Provider")]
public class FloatLerpProvider : DataProvider
{
	public AnimationCurve LerpCurve;
	public DataBinding TargetBinding;
	public bool ResetOnEnable;
	public QuickEvent BeginChange = new QuickEvent();
	public QuickEvent EndChange = new QuickEvent();

	float startLerpTime;
	float startValue;
	float targetValue;
	float currentValue;
	bool isLerping = true;

	#region Properties
	public override object Value {
		get {
			return currentValue;
		}
	}
	#endregion

	#region Methods
	protected void Awake()
	{
		this.AddBinding(this.TargetBinding);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (ResetOnEnable)
		{
			currentValue = 0;
			startValue = currentValue;
			OnValueChanged(currentValue);
		}
	}

	protected override void UpdateValue()
	{
		startValue = currentValue;
		targetValue = TargetBinding.GetValue<float>();
		if (!isLerping) {
			BeginChange.Invoke ();
		}
		isLerping = true;
		startLerpTime = Time.time;
	}

	private void Update()
	{
		if (!isLerping) {
			return;
		}
		float elapsed = Time.time - startLerpTime;
		// The last key's time is the duration in seconds, and the curve value at the elapsed time
		// is the lerp weight; for example, with keys (0,0) and (2,1), the lerp ends two seconds
		// after the change.
		float duration = LerpCurve.keys[LerpCurve.length - 1].time;
		float normalized = elapsed / duration;
		if (normalized >= 1) {
			isLerping = false;
			currentValue = Mathf.Lerp (startValue, targetValue, LerpCurve.Evaluate (duration));
		}
		else {
			currentValue = Mathf.Lerp (startValue, targetValue, LerpCurve.Evaluate (elapsed));
		}
		OnValueChanged(currentValue);
		// EndChange comes after the final value is shown, so its listeners read that value.
		if (normalized >= 1) {
			EndChange.Invoke ();
		}
	}
	#endregion
}
