// Stand-in for the Unity engine's script lifecycle (the Unity engine is not here): plain C#, headless.
// Messages (Awake, OnEnable, Start, Update, ...) are found by reflection at any access level, in the class or a base.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	internal static class Lifecycle {
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string message) {
			var key = (type, message);
			if (cache.TryGetValue(key, out MethodInfo m)) return m;
			// Only a parameterless method matches, so a message Unity calls with an argument, such
			// as OnTriggerEnter(Collider), is never found here.
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
				&& t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType) {
				m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
					null, Type.EmptyTypes, null);
				if (m != null) break;
			}
			cache[key] = m;
			return m;
		}

		internal static bool Has(object target, string message) { return Find(target.GetType(), message) != null; }

		// Runs a message; an exception is logged (as Unity does) and does not stop the frame.
		internal static object Send(object target, string message) {
			MethodInfo m = Find(target.GetType(), message);
			if (m == null) return null;
			try {
				return m.Invoke(target, null);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e, target as Object);
			}
			return null;
		}

		internal static Component AddComponent(GameObject go, Type type, bool messages) {
			if (typeof(Transform).IsAssignableFrom(type)) {
				Transform old = go.transform;
				if (type.IsInstanceOfType(old)) return old;
				var t = (Transform)Activator.CreateInstance(type, true);
				t.gameObjectRef = go;
				old.MoveTo(t);
				old.destroyed = true;
				go.components[0] = t;
				return t;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && go.GetComponent(req) == null) AddComponent(go, req, messages);
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObjectRef = go;
			// Unity's serializer leaves no serialized array, list or plain class null on a new component.
			Serialized.FillNulls(c, 0);
			go.components.Add(c);
			if (c is Behaviour b) StandIn.Frames.Register(b);
			if (messages && go.activeInHierarchy) Activate(c);
			return c;
		}

		// Awake once, then OnEnable when enabled, for a component whose object is active in the hierarchy.
		static void Activate(Component c) {
			if (c.destroyed) return;
			if (!c.awoken) {
				c.awoken = true;
				Send(c, "Awake");
			}
			if (c is Behaviour b && b.enabledFlag && !b.enableCalled && !b.destroyed && b.gameObjectRef.activeInHierarchy) {
				b.enableCalled = true;
				Send(b, "OnEnable");
			}
		}

		static void Deactivate(Component c, bool stopCoroutines) {
			if (c.enableCalled) {
				c.enableCalled = false;
				Send(c, "OnDisable");
			}
			if (stopCoroutines && c is MonoBehaviour mb) Coroutine.StopAll(mb);
		}

		internal static void RefreshBehaviour(Behaviour b) {
			if (b.destroyed || b.gameObjectRef.destroyed) return;
			if (b.gameObjectRef.activeInHierarchy) {
				if (b.enabledFlag) Activate(b);
				else Deactivate(b, false);
			}
		}

		// Brings a GameObject and its children in line with their activeInHierarchy.
		internal static void Refresh(GameObject go) {
			if (go.destroyed) return;
			bool active = go.activeInHierarchy;
			foreach (Component c in go.components.ToArray()) {
				if (c.destroyed) continue;
				if (active) Activate(c);
				else Deactivate(c, true);
			}
			foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
		}

		// ---- Destroy ----
		static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();

		internal static void QueueDestroy(Object obj, float time) {
			foreach (var e in destroyQueue) if (ReferenceEquals(e.obj, obj)) return;
			destroyQueue.Add((obj, time));
		}

		internal static void FlushDestroyQueue() {
			for (int guard = 0; guard < 100; guard++) {
				var due = destroyQueue.FindAll(e => e.time <= Time.time);
				if (due.Count == 0) return;
				destroyQueue.RemoveAll(e => e.time <= Time.time);
				foreach (var e in due) if (!e.obj.destroyed) DestroyNow(e.obj);
			}
		}

		internal static void ClearQueue() { destroyQueue.Clear(); }

		internal static void DestroyNow(Object obj) {
			if (obj.destroyed) return;
			if (obj is GameObject go) {
				DestroyTree(go, true);
				go.transform.Detach();
			} else if (obj is Transform) {
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
			} else if (obj is Component c) {
				Deactivate(c, true);
				if (c.awoken) Send(c, "OnDestroy");
				c.destroyed = true;
				c.gameObjectRef.components.Remove(c);
				if (c is Behaviour b) StandIn.Frames.Unregister(b);
			} else if (obj is ScriptableObject so) {
				Send(so, "OnDisable");
				Send(so, "OnDestroy");
				so.destroyed = true;
			} else {
				obj.destroyed = true;
			}
		}

		static void DestroyTree(GameObject go, bool top) {
			foreach (Component c in go.components.ToArray()) if (!c.destroyed) Deactivate(c, true);
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject, false);
			foreach (Component c in go.components.ToArray()) {
				if (c.destroyed) continue;
				if (c.awoken) Send(c, "OnDestroy");
				c.destroyed = true;
				if (c is Behaviour b) StandIn.Frames.Unregister(b);
			}
			go.destroyed = true;
			StandIn.Frames.Unregister(go);
		}
	}
}
