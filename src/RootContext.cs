/*
 * Top-level binding context that creates a new GameStateMachine, SettingsContext and WorldsManager
 * and exposes each as a bound property. The constructor runs in that order. Version starts at
 * "0.0.0" and is replaced by an AndroidVersionData asset's Version when one loads from Resources
 * under "AndroidVersion".
 */
using DalnoNor.Framework;
using DalnoNor.Framework.Localization;
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;

public class RootContext : Context
{
	private readonly Property<string> versionProperty = new Property<string>("0.0.0");
	private readonly Property<GameStateMachine> gameStateMachineProperty = new Property<GameStateMachine>();
	private readonly Property<SettingsContext> settingsProperty = new Property<SettingsContext>();
	private readonly Property<WorldsManager> worldsManagerProperty = new Property<WorldsManager>();

	public RootContext()
	{
		this.gameStateMachineProperty.Value = new GameStateMachine();
		// SettingsContext's constructor assigns its static Instance, so this object becomes the
		// one reached through SettingsContext.Instance.
		this.settingsProperty.Value = new SettingsContext();
		this.worldsManagerProperty.Value = new WorldsManager();
		AndroidVersionData versionData = Resources.Load<AndroidVersionData>("AndroidVersion");
		// A missing asset leaves the "0.0.0" default in place.
		if (versionData != null)
		{
			Version = versionData.Version;
		}
	}

	public string Version
	{
		get { return this.versionProperty.Value; }
		set { this.versionProperty.Value = value; }
	}

	public GameStateMachine GameStateMachine
	{
		get { return this.gameStateMachineProperty.Value; }
		set { this.gameStateMachineProperty.Value = value; }
	}

	public SettingsContext Settings
	{
		get { return this.settingsProperty.Value; }
		set { this.settingsProperty.Value = value; }
	}

	public WorldsManager WorldsManager
	{
		get { return this.worldsManagerProperty.Value; }
		set { this.worldsManagerProperty.Value = value; }
	}
}
