// Stand-in for UnityEngine's ScriptableObject (the Unity engine is not here): plain C#, headless.
using System;

namespace UnityEngine {
	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type) {
			ScriptableObject so = CreateBare(type);
			so.Enable();
			return so;
		}

		// An instance whose Awake/OnEnable have not run yet (the asset reader fills its fields first).
		internal static ScriptableObject CreateBare(Type type) {
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			return so;
		}
		internal void Enable() {
			Lifecycle.Send(this, "Awake");
			Lifecycle.Send(this, "OnEnable");
		}
	}
}
