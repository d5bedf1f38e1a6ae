/*
 * Lazily created singleton component on its own GameObject; Unity's null check also treats a
 * destroyed instance as missing, so it is recreated.
 */
using UnityEngine;

public class CoroutineHelper: MonoBehaviour
{

	private static CoroutineHelper instance;

	public static CoroutineHelper Instance {
		get {
			if (instance == null) {
				CreateInstance();
			}
			return instance;
		}
	}

	private static void CreateInstance()
	{
		var go = new GameObject("CoroutineWorker");
		instance = go.AddComponent<CoroutineHelper>();
	}
}
