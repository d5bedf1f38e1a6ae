// Stand-in for UnityEngine's Time (the Unity engine is not here): plain C#, headless. Fed by StandIn.Frames.
namespace UnityEngine {
	public static class Time {
		static double scaledTime;

		public static float time { get { return (float)scaledTime; } }
		public static float deltaTime { get; private set; } = StandIn.Frames.TimeStep;
		public static float unscaledDeltaTime { get; private set; } = StandIn.Frames.TimeStep;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get { return StandIn.Frames.FrameCount; } }

		internal static void Advance(float step) {
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			scaledTime += deltaTime;
		}

		internal static void ResetTime() {
			scaledTime = 0;
			timeScale = 1f;
			deltaTime = unscaledDeltaTime = StandIn.Frames.TimeStep;
		}
	}
}
