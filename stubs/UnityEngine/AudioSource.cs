// Stand-in for UnityEngine's AudioSource (the Unity engine is not here): plain C#, headless.
// Plays nothing; records the names of the clips it was asked to play.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine {
	public sealed class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public float pitch = 1f;
		public bool playOnAwake = true;
		public AudioMixerGroup outputAudioMixerGroup;

		public bool isPlaying { get; private set; }
		public List<string> Played { get; } = new List<string>();

		void OnEnable() { if (playOnAwake && clip != null && !isPlaying) Play(); }
		void OnDisable() { isPlaying = false; }

		public void Play() {
			isPlaying = clip != null;
			if (clip != null) Played.Add(clip.name);
		}
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) {
			if (clip != null) Played.Add(clip.name);
		}
	}
}
