// Stand-in for the Unity player's frame loop (the Unity engine is not here): plain C#, headless.
// The Player (and tests) drive frames through UnityEngine.StandIn.Frames.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn {
	public static class Frames {
		public static float TimeStep = 1f / 30f;
		public static int FrameCount { get; private set; }
		public static bool QuitRequested { get; internal set; }
		public static int ExitCode { get; internal set; }

		internal enum Phase { Outside, Update, Coroutines, LateUpdate, FixedUpdate, EndOfFrame }
		internal static Phase CurrentPhase = Phase.Outside;

		static readonly List<GameObject> sceneObjects = new List<GameObject>();
		static readonly List<Behaviour> behaviours = new List<Behaviour>();

		internal static void Register(GameObject go) { sceneObjects.Add(go); }
		internal static void Unregister(GameObject go) { sceneObjects.Remove(go); }
		internal static void Register(Behaviour b) { if (!b.gameObjectRef.isAsset) behaviours.Add(b); }
		internal static void Unregister(Behaviour b) { behaviours.Remove(b); }
		internal static IEnumerable<GameObject> SceneObjects() { return sceneObjects.ToArray(); }
		internal static IEnumerable<Behaviour> Behaviours() { return behaviours.ToArray(); }

		public static void Step() {
			WWW.WaitForPending();
			FrameCount++;
			// Time moves by the fixed TimeStep each step, while Unity's frame time follows how
			// long the real frame took.
			Time.Advance(TimeStep);
			Input.NextFrame();
			CurrentPhase = Phase.Update;
			RunPendingStarts();
			SendToAll("Update");
			CurrentPhase = Phase.Coroutines;
			Coroutine.RunPhase(false);
			CurrentPhase = Phase.LateUpdate;
			SendToAll("LateUpdate");
			// FixedUpdate runs once per step, after LateUpdate; Unity runs it before Update, zero
			// or more times a frame on a fixed timestep.
			CurrentPhase = Phase.FixedUpdate;
			SendToAll("FixedUpdate");
			CurrentPhase = Phase.EndOfFrame;
			Coroutine.RunPhase(true);
			Lifecycle.FlushDestroyQueue();
			CurrentPhase = Phase.Outside;
		}

		static void RunPendingStarts() {
			for (int guard = 0; guard < 100; guard++) {
				bool any = false;
				foreach (Behaviour b in Behaviours()) {
					if (b.started || !b.enableCalled || b.destroyed || !(b is MonoBehaviour mb)) continue;
					b.started = true;
					any = true;
					if (Lifecycle.Send(mb, "Start") is System.Collections.IEnumerator routine && mb.gameObjectRef.activeInHierarchy)
						Coroutine.Start(mb, routine);
				}
				if (!any) return;
			}
		}

		static void SendToAll(string message) {
			foreach (Behaviour b in Behaviours()) {
				if (!b.started || !b.enableCalled || b.destroyed || !(b is MonoBehaviour)) continue;
				if (Lifecycle.Has(b, message)) Lifecycle.Send(b, message);
			}
		}

		public static int Run(int maxFrames = int.MaxValue) {
			for (int i = 0; i < maxFrames && !QuitRequested; i++) Step();
			return ExitCode;
		}

		public static bool RunUntil(Func<bool> done, int maxFrames) {
			for (int i = 0; i < maxFrames; i++) {
				if (done()) return true;
				Step();
			}
			return done();
		}

		public static void Reset() {
			foreach (GameObject go in SceneObjects())
				if (!go.destroyed && go.transform.parent == null) Lifecycle.DestroyNow(go);
			sceneObjects.Clear();
			behaviours.Clear();
			Coroutine.Clear();
			Lifecycle.ClearQueue();
			FrameCount = 0;
			Time.ResetTime();
			QuitRequested = false;
			ExitCode = 0;
			Resources.ClearCache();
			Input.Clear();
			CurrentPhase = Phase.Outside;
		}
	}
}
