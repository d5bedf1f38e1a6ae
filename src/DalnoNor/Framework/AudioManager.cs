/*
 * Runs as a singleton that plays one-shot sound effects and cross-fades looping music between two
 * AudioSources. Reading Instance creates the GameObject and runs Init, which loads the mixer from
 * Resources and adds sources routed to mixer groups. PlayClip limits how often each clip can play,
 * using per-clip last play times. SetMusic starts a new clip on the other music source, and Update
 * eases a 0..1 fade value that sets both sources' volumes each frame. The volume properties read
 * and write exposed mixer parameters.
 */
using UnityEngine;

using System.Collections.Generic;
using UnityEngine.Audio;

namespace DalnoNor.Framework
{
	public class AudioManager : MonoBehaviour 
	{
		private static AudioManager	instance;
		
		private AudioSource				sfxAudio;
		
		private AudioClip				currentMusicClip;
		private AudioSource[]			musicAudios;
		private int						currentAudioSource;
		private float					musicCrossFade;
		private float					musicCrossFadeTarget;
		private float					musicCrossFadeVelocity;

		private AudioMixer				mixer;
		private AudioMixerGroup			grpMaster;
		private AudioMixerGroup			grpMusic;
		private AudioMixerGroup			grpSFX;

		public	float					CrossFadeSpeed = 10;
		public	float					CrossFadeMaxSpeed = 10;

		private	Dictionary<AudioClip, float>	lastPlayTimes = new Dictionary<AudioClip, float>();

		/// <summary>
		/// The first read builds the component and calls Init. Later reads return the same
		/// component until it is destroyed, after which Unity's null check fails and a new one is
		/// made.
		/// </summary>
		public	static	AudioManager	Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject	audioMangerObj = new GameObject("AudioManager");

					instance = audioMangerObj.AddComponent<AudioManager>();

					instance.Init();
				}

				return	instance;
			}
		}

		private	void		Init()
		{
			mixer			= Resources.Load<AudioMixer>("Audio/MixMaster");
            // Each call takes the first matching group, so every named group must exist in the
            // mixer or the [0] index throws.
            grpMaster		= mixer.FindMatchingGroups("Master")[0];
            grpSFX			= mixer.FindMatchingGroups("SFX")[0];
            grpMusic		= mixer.FindMatchingGroups("Music")[0];
            AudioMixerGroup grpUI = mixer.FindMatchingGroups("UI")[0];

            sfxAudio					= gameObject.AddComponent<AudioSource>();
            // Sound effects go out through the UI group, not through grpSFX.
            sfxAudio.outputAudioMixerGroup = grpUI;

			musicAudios = new AudioSource[2];

			for (int i = 0; i < 2; ++i)
            {
                AudioSource audio = gameObject.AddComponent<AudioSource>();
                audio.playOnAwake = false;
                audio.loop = true;

                audio.outputAudioMixerGroup = grpMusic;
                
                musicAudios[i] = audio;
            }
		}
		
		/// <summary>
		/// A clip never played counts as played at time 0. For example, with MinInterval 0.1, a
		/// play at 2.0 blocks a call at 2.05 (0.05 is not more than 0.1). A skipped call does not
		/// move the timestamp.
		/// </summary>
		private	bool	CanPlaySound(AudioClip clip, SoundResource soundData)
		{
			float	lastPlayTime = 0;

			lastPlayTimes.TryGetValue(clip, out lastPlayTime);

			return Time.time - lastPlayTime > soundData.MinInterval;
		}

		public	void	PlayClip(AudioClip clip, SoundResource soundData)
		{
			if (clip == null)
			{
				Debug.LogWarning("AudioManager::PlayClip - Clip is null");

				return;
			}

			if (CanPlaySound(clip, soundData))
			{
				sfxAudio.PlayOneShot(clip, soundData.VolumeScale);

				lastPlayTimes[clip] = Time.time;
			}
		}

		/// <summary>
		/// Repeating the current clip does nothing. currentAudioSource starts at 0, so the first
		/// track goes to source 1 and the sources alternate after that. The previous source keeps
		/// playing while its volume fades and is not stopped.
		/// </summary>
		public	void	SetMusic(AudioClip clip)
		{
			if (this.currentMusicClip == clip)
				return;

			this.currentMusicClip = clip;

			++this.currentAudioSource;

			if (this.currentAudioSource >= this.musicAudios.Length)
				this.currentAudioSource = 0;

			AudioSource	audio = this.musicAudios[this.currentAudioSource];

			audio.clip = clip;

			audio.Play();

			// The target always favors the source just started: 0 gives musicAudios[1] full
			// volume, and 1 gives musicAudios[0] full volume.
			this.musicCrossFadeTarget = this.currentAudioSource == 1 ? 0 : 1;
		}

		private	void	Update()
		{
            // Smooth time is deltaTime scaled by CrossFadeSpeed; at 60 fps with speed 10 it is
            // about 0.17 s, with the rate capped at CrossFadeMaxSpeed.
            musicCrossFade = Mathf.SmoothDamp(musicCrossFade, musicCrossFadeTarget, ref musicCrossFadeVelocity, Time.deltaTime * CrossFadeSpeed, CrossFadeMaxSpeed);

			this.musicAudios[0].volume = this.musicCrossFade;
			this.musicAudios[1].volume = 1.0f - this.musicCrossFade;
		}

		public	float	MusicVolume
		{
			get
			{
				float	vol = 0;

				// The value is passed through as the mixer stores it, with no conversion.
				this.mixer.GetFloat("MusicVolume", out vol);

				return	vol;
			}

			set
			{
				this.mixer.SetFloat("MusicVolume", value);
			}
		}

		public	float	SFXVolume
		{
			get
			{
				float	vol = 0;

				this.mixer.GetFloat("SFXVolume", out vol);

				return	vol;
			}

			set
			{
				this.mixer.SetFloat("SFXVolume", value);
			}
		}
	}
}
