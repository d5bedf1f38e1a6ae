// Stand-in for UnityEngine's Camera (the Unity engine is not here): plain C#, headless. Renders nothing.
namespace UnityEngine {
	public sealed class Camera : Behaviour {
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float aspect = 16f / 9f;
		public bool orthographic;
		public float orthographicSize = 5f;

		// The first enabled camera, active in the scene, tagged "MainCamera".
		public static Camera main {
			get {
				foreach (Behaviour b in StandIn.Frames.Behaviours())
					if (b is Camera c && c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}
	}
}
