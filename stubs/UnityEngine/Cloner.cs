// Stand-in for the Unity engine's Object.Instantiate (the Unity engine is not here): plain C#, headless.
// A GameObject is cloned with its children and components: each component is a new instance (so field
// initializers run), then its serialized fields are copied; references into the source hierarchy point
// into the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	internal static class Cloner {
		internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation) {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go) return CloneTree(go, parent, worldStays, position, rotation, null);
			if (original is Component c) return CloneTree(c.gameObject, parent, worldStays, position, rotation, c);
			if (original is ScriptableObject so) {
				ScriptableObject copy = ScriptableObject.CreateBare(so.GetType());
				CopyFields(so, copy, new Dictionary<Object, Object>());
				copy.name = so.name + "(Clone)";
				copy.Enable();
				return copy;
			}
			Object clone = original.CloneObject();
			clone.name = original.name + "(Clone)";
			return clone;
		}

		// Returns the clone of the root, or (when component is given) the clone of that component.
		static Object CloneTree(GameObject source, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation, Component component) {
			var map = new Dictionary<Object, Object>();
			GameObject root = CloneObjects(source, map);
			root.name = source.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
				else if (pair.Key is Transform st && st.GetType() != typeof(Transform)) CopyFields(st, (Component)pair.Value, map);
			if (parent != null) root.transform.SetParent(parent, worldStays);
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			foreach (Object o in map.Values) if (o is GameObject g) g.suspended = false;
			Lifecycle.Refresh(root);
			return component != null ? (Object)map[component] : root;
		}

		static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map) {
			var go = new GameObject(source.name);
			go.suspended = true;
			go.tag = source.tag;
			go.activeSelfFlag = source.activeSelfFlag;
			map[source] = go;
			Transform st = source.transform;
			if (st.GetType() != typeof(Transform)) Lifecycle.AddComponent(go, st.GetType(), false);
			Transform t = go.transform;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			map[st] = t;
			foreach (Component c in source.components) {
				if (c is Transform || c.destroyed) continue;
				Component copy = Lifecycle.AddComponent(go, c.GetType(), false);
				if (c is Behaviour b) ((Behaviour)copy).enabledFlag = b.enabledFlag;
				map[c] = copy;
			}
			foreach (Transform child in st.children) {
				GameObject cc = CloneObjects(child.gameObject, map);
				cc.transform.SetParent(t, false);
			}
			return go;
		}

		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
			foreach (FieldInfo f in Serialized.Fields(from.GetType())) {
				if (Serialized.IsDictionary(f.FieldType)) continue;
				f.SetValue(to, Copy(f.GetValue(from), map, 0));
			}
		}

		static object Copy(object v, Dictionary<Object, Object> map, int depth) {
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string) return v;
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine") return v;
			if (t.IsArray) {
				var a = (Array)v;
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return r;
			}
			if (Serialized.IsList(t)) {
				var list = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) list.Add(Copy(e, map, depth + 1));
				return list;
			}
			if (Serialized.IsPlainSerializable(t) && depth < 8) {
				object r = Serialized.New(t);
				foreach (FieldInfo f in Serialized.Fields(t)) {
					if (Serialized.IsDictionary(f.FieldType)) continue;
					f.SetValue(r, Copy(f.GetValue(v), map, depth + 1));
				}
				return r;
			}
			return v;
		}
	}
}
