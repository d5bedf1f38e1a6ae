// Stand-in for UnityEngine.Audio's AudioMixer and AudioMixerGroup (the Unity engine is not here): plain C#, headless.
// Loaded from Resources JSON: {"$type":"AudioMixer","groups":["Master","SFX"],"parameters":{"MusicVolume":0}}.
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio {
	public class AudioMixerGroup : Object {
		public AudioMixer audioMixer { get; internal set; }
	}

	public class AudioMixer : Object {
		[SerializeField] string[] groups = new string[0];
		[SerializeField] Dictionary<string, float> parameters = new Dictionary<string, float>();
		AudioMixerGroup[] groupObjects;

		AudioMixerGroup[] Groups {
			get {
				if (groupObjects == null)
					groupObjects = Array.ConvertAll(groups, g => new AudioMixerGroup { name = g, audioMixer = this });
				return groupObjects;
			}
		}

		public AudioMixerGroup[] FindMatchingGroups(string subPath) {
			var exact = Array.FindAll(Groups, g => string.Equals(g.name, subPath, StringComparison.OrdinalIgnoreCase));
			if (exact.Length > 0) return exact;
			return Array.FindAll(Groups, g => g.name.IndexOf(subPath, StringComparison.OrdinalIgnoreCase) >= 0);
		}

		public bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }
		public bool SetFloat(string name, float value) {
			if (!parameters.ContainsKey(name)) return false;
			parameters[name] = value;
			return true;
		}
	}
}
