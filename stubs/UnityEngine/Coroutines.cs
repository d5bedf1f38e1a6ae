// Stand-in for UnityEngine's coroutines and yield instructions (the Unity engine is not here): plain C#, headless.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine {
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; }
	}

	public class ResourceRequest : AsyncOperation {
		public Object asset { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction {
		static readonly List<Coroutine> running = new List<Coroutine>();

		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool finished;
		object waitFor;
		int yieldFrame;
		float resumeTime;
		bool endOfFrameThisFrame;

		Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			stack.Push(routine);
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
			var co = new Coroutine(owner, routine);
			running.Add(co);
			co.Advance();
			return co;
		}

		internal void Stop() { finished = true; running.Remove(this); }

		internal static void StopAll(MonoBehaviour owner) {
			foreach (Coroutine co in running.ToArray()) if (ReferenceEquals(co.owner, owner)) co.Stop();
		}
		internal static void Clear() { running.Clear(); }

		// Runs the routine until it yields something to wait for, or ends.
		void Advance() {
			while (!finished && stack.Count > 0) {
				IEnumerator top = stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e, owner);
					Stop();
					return;
				}
				if (finished) return;
				if (!more) { stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				waitFor = y;
				yieldFrame = Frames.FrameCount;
				if (y is WaitForSeconds w) resumeTime = Time.time + w.seconds;
				endOfFrameThisFrame = Frames.CurrentPhase != Frames.Phase.Outside && Frames.CurrentPhase != Frames.Phase.EndOfFrame;
				return;
			}
			Stop();
		}

		bool Ready(bool endOfFrame) {
			object y = waitFor;
			if (y is WaitForEndOfFrame)
				return endOfFrame && (Frames.FrameCount > yieldFrame || endOfFrameThisFrame);
			if (endOfFrame) return false;
			if (y is Coroutine c) return c.finished;
			if (Frames.FrameCount <= yieldFrame) return false;
			if (y is WaitForSeconds) return Time.time + 1e-5f >= resumeTime;
			if (y is AsyncOperation op) return op.isDone;
			return true;
		}

		// Further passes resume coroutines waiting on a coroutine that ended in this pass.
		internal static void RunPhase(bool endOfFrame) {
			for (int pass = 0; pass < 10; pass++) {
				bool any = false;
				foreach (Coroutine co in running.ToArray()) {
					if (co.finished || !co.Ready(endOfFrame)) continue;
					if (co.owner == null) { co.Stop(); continue; }
					any = true;
					co.Advance();
				}
				if (!any) return;
			}
		}
	}
}
