// Stand-in for UnityEngine's art assets Texture, Texture2D, Sprite and AudioClip (the Unity engine is not here):
// plain C#, headless. Blank placeholders that only record their name.
namespace UnityEngine {
	public class Texture : Object {
		internal Texture() { name = ""; }
	}

	public class Texture2D : Texture {
		internal Texture2D() { }
	}

	public sealed class Sprite : Object {
		internal Sprite() { name = ""; }
	}

	public sealed class AudioClip : Object {
		internal AudioClip() { name = ""; }
	}
}
