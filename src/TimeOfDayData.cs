using UnityEngine;
using System;

public class TimeOfDayData : ScriptableObject {
	public KeyFrame[] KeyFrames;

	[System.Serializable]
	public class KeyFrame {
		public float Time;
		public float Brightness;
		public float SunIntensity = 1f;
		public float AmbientIntensity = 1f;
		public Color AmbientTint = Color.white;
		public Color SunColor = Color.white;
	}

	/// <summary>
	/// Expects KeyFrames sorted by ascending Time with at least two entries. It picks the last
	/// frame whose Time is at or below time, and the frame after it, wrapping to the first; a time
	/// before the first frame falls between the last frame and the first.
	/// </summary>
	public void GetKeyFrames(float time, out KeyFrame left, out KeyFrame right)
	{
		left = KeyFrames[KeyFrames.Length - 1];
		right = KeyFrames[0];

		for (int i = 0; i < KeyFrames.Length; i++) {
			KeyFrame frameA = KeyFrames[i];
			// The modulo pairs the last frame with the first one, so the cycle wraps around.
			KeyFrame frameB = KeyFrames[(i+1) % KeyFrames.Length];

			if (time >= frameA.Time)
			{
				left = frameA;
				right = frameB;
			} else {
				// Frames are assumed to be sorted, so the first frame later than time ends the
				// search.
				break;
			}
		}
	}

}
