// Stand-in for UnityEngine's Input and KeyCode (the Unity engine is not here): plain C#, headless.
// Keys are fed with Input.QueueKeyDown; a queued key is down during the next frame.
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode {
		None = 0, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
	}

	public static class Input {
		static readonly List<KeyCode> queued = new List<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

		public static bool multiTouchEnabled { get; set; } = true;

		public static void QueueKeyDown(KeyCode key) { lock (queued) queued.Add(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		internal static void NextFrame() {
			down.Clear();
			lock (queued) {
				foreach (KeyCode k in queued) down.Add(k);
				queued.Clear();
			}
		}
		internal static void Clear() {
			down.Clear();
			lock (queued) queued.Clear();
		}
	}
}
