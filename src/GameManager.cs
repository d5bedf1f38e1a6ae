/*
 * Unity singleton that boots the game and starts play. Awake stores the instance, turns off
 * multi-touch, can enable a test Bot from desktop command-line arguments, and creates the local
 * save. BeginLoadContent runs LoadContent at most once: it preloads assets, builds the control and
 * issue lookups, fills Levels and RegionLookup from the level collection, unlocks every level and
 * region, refreshes their states and moves GameStateMachine to TitleState, then calls back.
 * StartRegion puts a region into GameStateMachine, opens a new level session, resets the tutorial,
 * spawns one world per farm and enters FarmSelectState.
 */
using DalnoNor.Framework;
using DalnoNor.Framework.Localization;
using ByteSheep.Events;
using Slash.Unity.DataBind.Core.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so Instance is null until this component has woken.
	/// </summary>
	static GameManager instance;

	public bool ForceUnlockAll = false;

	public Transform Root;
	public CameraController CameraController;
	public GameUI GameUI;

	public WorldMap WorldMap;
	public BackgroundMenuFarm BackgroundFarm;

	public LocalGameSave LocalSave;

	/// <summary>
	/// Filled by ProcessContent in LevelCollection order. RegionLookup maps each region id to its
	/// context across all levels.
	/// </summary>
	public Collection<LevelInfoContext> Levels = new Collection<LevelInfoContext>();
	public Dictionary<int, RegionInfoContext> RegionLookup = new Dictionary<int, RegionInfoContext>();

	DBLevelSession currentLevelSession = null;

	/// <summary>
	/// Set on the first BeginLoadContent and never cleared here. A second load would add every
	/// level again and make RegionLookup.Add throw on the repeated ids.
	/// </summary>
	bool isLoadingContent = false;

	public QuickEvent MonitoredSomeTiles = new QuickEvent();
	public QuickEvent EnteredFarm = new QuickEvent();

	public static GameManager Instance
	{
		get
		{
			return instance;
		}
	}


	public CropSimulation simulation
	{
		get;
		private set;
	}

	public DBLevelSession CurrentLevelSession
	{
		get { return currentLevelSession; }
		set { currentLevelSession = value; }
	}

	public bool CanShowHints
	{
		get
		{
			// Hints need both the global toggle and the current region's flag. CurrentRegion must
			// already be set, as StartRegion does, or reading RegionInfo throws.
			if (GameStateMachine.Instance.HintsEnabled == false) return false;

			var curRegion = GameStateMachine.Instance.CurrentRegion;
			if (curRegion.RegionInfo.EnableHints == false) return false;

			return true;
		}
	}


	// Use this for initialization
	void Awake()
	{
		instance = this;

		// Only one touch is reported, so input code never sees simultaneous touches.
		Input.multiTouchEnabled = false;

		//Ensure the localization manager is initialized
		LocalizationManager.Get();

		//Read command line args for automated testing
		if (!Application.isMobilePlatform)
		{
			// Each flag takes one value and "+" marks a flag, so "+test a +test_output b" gives
			// the Bot test path a and output b. A scene object named "Bot" must exist, or
			// GetComponent is called on null.
			Dictionary<string, CommandLineArg> args = CommandLineArg.GetCommandLineArgs(new CommandLineArgDef[] { new CommandLineArgDef("+test", 1), new CommandLineArgDef("+test_output", 1) }, "+");
			if (args.ContainsKey("+test"))
			{
				string testPath = args["+test"].Values[0];

				Bot bot = GameObject.Find("Bot").GetComponent<Bot>();
				bot.SetTestPath(testPath);
				if (args.ContainsKey("+test_output")) {
					bot.SetTestOutput(args["+test_output"].Values[0]);
				}
				bot.enabled = true;
			}
		}

		// Created here so SaveLevelSession can read LevelSessions.
		LocalSave = new LocalGameSave();
	}

	
	void SetUpStates()
	{
		// Runs only from ProcessContent, after Levels is filled. Every level and region starts
		// unlocked before their states are refreshed.
		UnlockLevelLocks();
		UpdateAllLevelStates();

		GameStateMachine.Instance.TransitionTo("TitleState");
	}

	public void StartRegion(RegionInfoContext region)
	{
		BackgroundFarm.gameObject.SetActive(false);

		GameStateMachine.Instance.CurrentRegion = region;

		// Set up the current game session.
		CurrentLevelSession = new DBLevelSession() { LevelId = region.RegionInfo.Id };

		// Start the tutorial for this region if it has one; a previous region's tutorial ends here.
		GameStateMachine.Instance.Tutorial.QuitTutorial();
		if (region.RegionInfo.Tutorial != null) {
			GameStateMachine.Instance.Tutorial.StartTutorial(region.RegionInfo.Tutorial);
		}

		// remove any left over worlds from last time.
		WorldsManager.Instance.DestroyAllWorlds();

		// random weather
		region.PopulateWeather();

		// world data.
		for (int x = 0; x < region.RegionInfo.Farms.Length; x++)
		{
			// World index x matches the farm's index in RegionInfo.Farms.
			WorldsManager.Instance.SpawnWorld(x, region.RegionInfo, region.RegionInfo.Farms[x].Data);
		}

		// Start cropping.
		GameStateMachine.Instance.TransitionTo("FarmSelectState");
	}

	public void RestartRegion()
	{
		// Replays the current region from scratch: new session, new random weather and respawned
		// worlds.
		StartRegion(GameStateMachine.Instance.CurrentRegion);
	}

    // Update is called once per frame
    void Update()
    {
		SimplePromiseTimer.UpdateTimers(Time.deltaTime);

		//Escape for quit
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			TryQuit();
		}

		//Tab to limit the frame rate
		if (Input.GetKeyDown(KeyCode.Tab))
		{
			// The rate stays at 10 frames per second; nothing here restores it.
			Application.targetFrameRate = 10;
		}
	}

	void TryQuit()
	{
		// Stops a second exit dialog from opening while the generic dialog is already showing.
		if (GameStateMachine.Instance.GenericDialogState.IsOpen)
		{
			return;
		}

		GameStateMachine.Instance.GenericDialogState.Clear()
			.SetContentLoc("DIALOG_CONTENT_EXIT_GAME", "DIALOG_TITLE_EXIT_GAME")
			.AddButton("OK", QuitGame)
			.AddCancelButton()
			.Show();
	}

	void QuitGame()
	{
		Application.Quit();
	}


	public void BeginLoadContent(Action callback)
	{
		Debug.Log("BeginLoadContent");
		if (isLoadingContent)
		{
			return;
		}
		Debug.Log("Passed is loading content");

		isLoadingContent = true;
		StartCoroutine(LoadContent(callback));
	}

	public System.Collections.IEnumerator LoadContent(Action callback)
	{
		//First we preload some resources
		yield return Resources.LoadAsync("Achievements/AchievementLookup");
		yield return Resources.LoadAsync("RegionInfos/LevelCollection");
		yield return Resources.LoadAsync("GameSoundsData");

		//Then we process them
		CropControlInfo.BuildLookup();
		IssueInfo.BuildLookup();
		ProcessContent();

		callback();
	}

	void ProcessContent()
	{
		Debug.Log("GameManager::ProcessContent");
		// Create our levels & progression.
		var allLevels = Resources.Load<LevelCollection>("RegionInfos/LevelCollection");
		for (int i = 0; i < allLevels.Levels.Length; i++)
		{
			var levelData = allLevels.Levels[i];
			var levelContext = new LevelInfoContext(levelData);
			Levels.Add(levelContext);

			//Build a lookup dictionary from the regions
			for (int j=0; j<levelContext.Regions.Count; j++) {
				var regionContext = levelContext.Regions[j];
				// Dictionary.Add throws if two regions share an id, even in different levels.
				RegionLookup.Add (regionContext.RegionInfo.Id, regionContext);
			}
		}

		SetUpStates();
	}

	public void ResetProgression()
	{
		foreach (var lookupItem in RegionLookup)
		{
			// Only completion is cleared. Locks are left as they were.
			lookupItem.Value.IsComplete = false;
		}
		UpdateAllLevelStates();
	}

	public void UpdateAllLevelStates()
	{
		foreach (LevelInfoContext level in Levels)
		{
			level.UpdateState();
		}
	}

	public RegionInfoContext GetRegionById(int id)
	{
		RegionInfoContext ret = null;
		// When the id is missing, TryGetValue leaves ret null, so unknown ids return null.
		RegionLookup.TryGetValue(id, out ret);
		return ret;
	}

	public LevelInfoContext GetLevelByInfo(RegionInfoCollection levelInfo)
	{
		for (int i=0; i<Levels.Count; i++) {
			// Matches by reference to the same collection asset, not by contents.
			if (Levels [i].LevelInfo == levelInfo)
				return Levels [i];
		}
		return null;
	}

	public SimplePromise SaveLevelSession()
	{
		// With no stored sessions, no server call is made and an already-resolved promise is
		// returned.
		if (LocalSave.LevelSessions.Count == 0) return SimplePromise.Resolved(null);

		return ServerAPI.Instance.SaveLevelSessions(LocalSave.LevelSessions).Then((obj) =>
			{
				// Local sessions are cleared only inside Then, after the server save's promise
				// resolves.
				LocalSave.ClearGameSessions();
			});
	}

	public void OnMonitoredSomeTiles()
	{
		MonitoredSomeTiles.Invoke();
	}

	public void OnEnteredFarm()
	{
		EnteredFarm.Invoke();
	}

	public List<CropTileInfo> GetAllUnlockedCrops()
	{
		List<CropTileInfo> ret = new List<CropTileInfo>();
		foreach (LevelInfoContext level in Instance.Levels)
		{
			// Skip the free play - it's all there.
			if (level.LevelInfo.IsFreePlay) continue;

			foreach (RegionInfoContext region in level.Regions)
			{
				if (region.IsComplete)
				{
					// Crops are not de-duplicated, so a crop unlocked by two completed regions
					// appears twice.
					ret.AddRange(region.RegionInfo.UnlockableCropTypes);
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Locks every level. Within it, only regions with PreviousRegionId -1, those with no
	/// predecessor, stay open. A region with PreviousRegionId 4 starts locked.
	/// </summary>
	public void ResetLevelLocks()
	{
		foreach (LevelInfoContext level in Levels)
		{
			level.IsLocked = true;
			foreach (RegionInfoContext region in level.Regions)
			{
				if (region.PreviousRegionId == -1)
				{
					region.IsLocked = false;
				}
				else
				{
					region.IsLocked = true;
				}
			}
		}
	}
	/// <summary>
	/// SetUpStates calls this at startup, so all levels and regions begin unlocked.
	/// </summary>
	public void UnlockLevelLocks()
	{
		foreach (LevelInfoContext level in Levels)
		{
			level.IsLocked = false;
			foreach (RegionInfoContext region in level.Regions)
			{
				region.IsLocked = false;
			}
		}
	}
}
