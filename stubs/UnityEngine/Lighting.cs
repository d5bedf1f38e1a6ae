// Stand-in for UnityEngine's Light, Projector and RenderSettings (the Unity engine is not here): plain C#, headless.
namespace UnityEngine {
	public sealed class Light : Behaviour {
		public Color color = Color.white;
		public float intensity = 1f;
	}

	public sealed class Projector : Behaviour {
		public float nearClipPlane = 0.1f;
		public float farClipPlane = 100f;
		public float orthographicSize = 10f;
	}

	public static class RenderSettings {
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static float ambientIntensity = 1f;
	}
}
