// Stand-in for UnityEngine's MonoBehaviour (the Unity engine is not here): plain C#, headless.
using System.Collections;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (routine == null) return null;
			if (gameObjectRef == null || !gameObjectRef.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutine.Start(this, routine);
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopAllCoroutines() { Coroutine.StopAll(this); }
	}
}
