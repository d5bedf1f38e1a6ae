// Stand-in for the Unity engine's serialization rules (the Unity engine is not here): plain C#, headless.
// Which fields Unity serializes: public instance fields (not [NonSerialized], not readonly) and non-public
// fields marked [SerializeField], whose type Unity can serialize.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	internal static class Serialized {
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Engine base classes whose own bookkeeping fields are never serialized.
		internal static bool IsEngineBase(Type t) {
			return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(GameObject);
		}

		internal static FieldInfo[] Fields(Type type) {
			if (cache.TryGetValue(type, out FieldInfo[] fields)) return fields;
			var list = new List<FieldInfo>();
			var chain = new List<Type>();
			for (Type t = type; !IsEngineBase(t); t = t.BaseType) chain.Insert(0, t);
			foreach (Type t in chain)
				foreach (FieldInfo f in t.GetFields(Flags))
					if (IsSerialized(f)) list.Add(f);
			return cache[type] = list.ToArray();
		}

		static bool IsSerialized(FieldInfo f) {
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			// Dictionaries only for the engine's own assets (Material, AudioMixer); Unity skips them in game code.
			if (IsDictionary(f.FieldType))
				return f.DeclaringType.Assembly == typeof(Object).Assembly && (f.DeclaringType.Namespace ?? "").StartsWith("UnityEngine");
			return IsSerializableType(f.FieldType, true);
		}

		internal static bool IsSerializableType(Type t, bool allowCollections) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (allowCollections && t.IsArray && t.GetArrayRank() == 1) return IsSerializableType(t.GetElementType(), false);
			if (allowCollections && IsList(t)) return IsSerializableType(t.GetGenericArguments()[0], false);
			return IsPlainSerializable(t);
		}

		// A [Serializable] class or struct of the game or of the stand-ins (not a .NET library type, not a delegate).
		internal static bool IsPlainSerializable(Type t) {
			if (t.IsPrimitive || t.IsEnum || t.IsArray || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (typeof(Object).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
		internal static bool IsDictionary(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>); }

		// Unity never leaves a serialized string, array, list or [Serializable] class field null.
		internal static void FillNulls(object target, int depth) {
			if (depth > 7) return;
			foreach (FieldInfo f in Fields(target.GetType())) {
				Type t = f.FieldType;
				object v = f.GetValue(target);
				if (v == null) {
					if (t == typeof(string)) v = "";
					else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
					else if (IsList(t)) v = Activator.CreateInstance(t);
					else if (!t.IsValueType && IsPlainSerializable(t)) v = New(t);
					else continue;
					f.SetValue(target, v);
				}
				if (!t.IsValueType && IsPlainSerializable(t)) FillNulls(v, depth + 1);
			}
		}

		internal static object New(Type t) {
			if (t.IsValueType) return Activator.CreateInstance(t);
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}
	}
}
