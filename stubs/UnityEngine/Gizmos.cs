// Stand-in for UnityEngine's Gizmos (the Unity engine is not here): plain C#, headless. Draws nothing.
namespace UnityEngine {
	public static class Gizmos {
		public static Color color { get; set; } = Color.white;
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
