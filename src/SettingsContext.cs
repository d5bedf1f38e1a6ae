/*
 * Bindable user settings, reachable through a static Instance that the constructor sets, so the
 * most recently built object is the one found statically. The music and sound setters also set
 * AudioManager volumes. The other flags only store their values. The constructor forces several
 * visual effects off on mobile platforms and sets blur off and rain on for every platform.
 */
using UnityEngine;
using Slash.Unity.DataBind.Core.Data;
using DalnoNor.Framework;

public class SettingsContext : Context
{
	public static SettingsContext Instance;

	#region DataBound Properties
	/// <summary>
	/// Initial values come from the Property constructor and bypass the setters below, so
	/// construction alone does not change AudioManager volumes.
	/// </summary>
	private readonly Property<bool> enableMusicProperty = new Property<bool>(true);
	private readonly Property<bool> enableSoundProperty = new Property<bool>(true);
	private readonly Property<bool> enableDebugProperty = new Property<bool>(false);

	private readonly Property<bool> enableBloomProperty = new Property<bool>(false);
	private readonly Property<bool> enableSSAAProperty = new Property<bool>(false);
	private readonly Property<bool> enableCloudShadowsProperty = new Property<bool>(false);
	private readonly Property<bool> enableDOFProperty = new Property<bool>(false);
	private readonly Property<bool> enableFullscreenBlurProperty = new Property<bool>(false);
	private readonly Property<bool> enableRainProperty = new Property<bool>(true);
	
	public bool EnableMusic 
	{ 
		get
		{
			return this.enableMusicProperty.Value;
		}
		set {
			this.enableMusicProperty.Value = value;  
			// Enabled maps to a volume of 0 and disabled to -80. AudioManager.Instance must exist
			// whenever this setter runs.
			AudioManager.Instance.MusicVolume = value==true ? 0 : -80;

		}
	}

	public bool EnableSound 
	{ 
		get
		{
			return this.enableSoundProperty.Value;
		}
		set 
		{
			this.enableSoundProperty.Value = value;
			// Same mapping as music: 0 when enabled, -80 when disabled, applied to SFXVolume.
			AudioManager.Instance.SFXVolume = value==true ? 0 : -80;
		}
	}	
	
	public bool EnableDebug 
	{ 
		get
		{
			return this.enableDebugProperty.Value;
		}
		set {
			this.enableDebugProperty.Value = value;  
		}
	}

	public bool EnableBloom
	{
		get
		{
			return this.enableBloomProperty.Value;
		}
		set {
			this.enableBloomProperty.Value = value;  
		}
	}
	
	public bool EnableSSAA
	{
		get
		{
			return this.enableSSAAProperty.Value;
		}
		set {
			this.enableSSAAProperty.Value = value;  
		}
	}

	public bool EnableCloudShadows
	{
		get
		{
			return this.enableCloudShadowsProperty.Value;
		}
		set {
			this.enableCloudShadowsProperty.Value = value;  
		}
	}

	public bool EnableDOF
	{
		get
		{
			return this.enableDOFProperty.Value;
		}
		set {
			this.enableDOFProperty.Value = value;  
		}
	}

	public bool EnableFullscreenBlur
	{
		get
		{
			return this.enableFullscreenBlurProperty.Value;
		}
		set {
			this.enableFullscreenBlurProperty.Value = value;  
		}
	}

	public bool EnableRain
	{
		get
		{
			return this.enableRainProperty.Value;
		}
		set {
			this.enableRainProperty.Value = value;  
		}
	}
	
	#endregion

	public SettingsContext ()
	{
		// Assigned before anything else, so a later-constructed SettingsContext replaces this one
		// as Instance.
		Instance = this;

		// disable some nice but unneccesary visual options on mobile devices 
		if (Application.isMobilePlatform)
		{
			// These go through the setters, so they only store false; no audio or other side
			// effect runs.
			this.EnableSSAA = false;
			this.EnableDOF = false;
			this.EnableBloom = false;
			this.EnableCloudShadows = false;
		}

		
		EnableFullscreenBlur = false;
		EnableRain = true;
	}

	public void ToggleMusic ()
	{
		// Flipping through the property rather than the field makes the setter update the music
		// volume too.
		this.EnableMusic = !this.EnableMusic;
	}
	
	public void ToggleSound ()
	{
		// Uses the setter as well, so SFXVolume follows the new value.
		this.EnableSound = !this.EnableSound;
	}
}
