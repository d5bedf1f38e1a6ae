// Stand-in for UnityEngine's art assets Texture, Texture2D, Sprite and AudioClip (the Unity engine is not here):
// plain C#, headless. Blank placeholders that only record their name.
namespace UnityEngine {
	public class Texture : Object {
		public int width, height;
		internal Texture() { name = ""; }
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		internal Texture2D() { }
	}

	public sealed class Sprite : Object {
		public Texture2D texture;
		internal Sprite() { name = ""; }
	}

	public sealed class AudioClip : Object {
		public float length;
		internal AudioClip() { name = ""; }
	}
}
