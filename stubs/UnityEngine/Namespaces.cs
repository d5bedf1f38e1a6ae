// Stand-in for UnityEngine.Networking and UnityEngine.SceneManagement (the Unity engine is not here): plain C#, headless.
// The game only imports these namespaces; nothing in them is called.
namespace UnityEngine.Networking {
	public sealed class UnityWebRequest { }
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager { }
}
