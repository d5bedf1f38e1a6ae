// Stand-in for UnityEngine's Component and Behaviour (the Unity engine is not here): plain C#, headless.
using System;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject gameObjectRef;
		// Lifecycle state (see Lifecycle.cs).
		internal bool awoken, enableCalled, started;

		public GameObject gameObject { get { return gameObjectRef; } }
		public Transform transform { get { return gameObjectRef.transform; } }
		public string tag { get { return gameObjectRef.tag; } set { gameObjectRef.tag = value; } }
		internal override string GetName() { return gameObjectRef != null ? gameObjectRef.name : base.GetName(); }
		internal override void SetName(string value) { if (gameObjectRef != null) gameObjectRef.name = value; else base.SetName(value); }

		/// <summary>
		/// Any string just compares here; Unity reports an error when the tag is not defined.
		/// </summary>
		public bool CompareTag(string t) { return gameObjectRef.tag == t; }
		public T GetComponent<T>() { return gameObjectRef.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObjectRef.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObjectRef.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return gameObjectRef.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return gameObjectRef.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component {
		internal bool enabledFlag = true;

		public bool enabled {
			get { return enabledFlag; }
			set {
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (gameObjectRef != null) Lifecycle.RefreshBehaviour(this);
			}
		}
		public bool isActiveAndEnabled { get { return enabledFlag && gameObjectRef != null && gameObjectRef.activeInHierarchy; } }
	}
}
