/*
 * Drives the menus from boot to a farm through the same context methods the UI calls, waiting on
 * each state name with TestScene.WaitFor before the next call. The static gsm holds the machine
 * from the latest boot, and the helpers ToRegionSelect, StartRegion and ToMainGame build on one
 * another: the later two read gsm, so ToRegionSelect or a boot must come first. The tests check
 * level and region locks and their dialogs, how WorldsManager creates and clears worlds when a
 * region starts and ends, the settings toggles against the audio volumes, the pause menu and a Bot
 * menu script.
 */
using System.IO;
using System.Runtime.CompilerServices;
using DalnoNor.Framework;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The menu jobs, from the title to a farm, driven through the game's contexts as the UI does.</summary>
public class MenuTests
{
	/// <summary>
	/// Reassigned by every boot in this class, so it only ever names the machine of the running
	/// test; the assembly's disabled test parallelization keeps two tests from sharing it.
	/// </summary>
	static GameStateMachine gsm;

	/// <summary>
	/// Returns gsm as well as storing it; level indexes LevelSelectState.Levels, which holds two
	/// levels after a fresh boot, so only 0 or 1 is valid.
	/// </summary>
	static GameStateMachine ToRegionSelect(int level = 0)
	{
		gsm = TestScene.Boot();
		// Boot stops at TitleState; this jumps straight to the main menu, passing over the title's
		// authentication button that the first test exercises.
		gsm.TransitionTo("MainMenuState");
		TestScene.WaitFor("MainMenuState");
		gsm.MainMenuState.Play();
		TestScene.WaitFor("LevelSelectState");
		gsm.LevelSelectState.OnItemSelect(gsm.LevelSelectState.Levels[level]);
		TestScene.WaitFor("RegionSelectState");
		return gsm;
	}

	/// <summary>
	/// Needs gsm to be in RegionSelectState; region indexes the regions of the level chosen there.
	/// </summary>
	static void StartRegion(int region)
	{
		gsm.RegionSelectState.OnRegionSelect(gsm.RegionSelectState.Regions[region]);
		TestScene.WaitFor("FarmSelectState");
	}

	/// <summary>
	/// The default region 1 is the second region of the first level, the one with two farms; this
	/// ends with its first farm's crop in MainGameState.
	/// </summary>
	static void ToMainGame(int region = 1)
	{
		ToRegionSelect();
		StartRegion(region);
		// On the first visit SelectFarm passes through FarmIntroState, which is why the intro is
		// awaited and closed before the main game.
		gsm.FarmSelectState.SelectFarm();
		TestScene.WaitFor("FarmIntroState");
		gsm.FarmIntroState.Close();
		TestScene.WaitFor("MainGameState");
	}

	[Fact]
	public void TitleLeadsToMainMenuThenLevelSelectAndEditProfile()
	{
		gsm = TestScene.Boot();
		// A new GameObject stands in for the title's play button, with both target states set by
		// hand; unauthenticated, Trigger takes the login route.
		AuthenticationTransitionComp button = new GameObject("PlayButton").AddComponent<AuthenticationTransitionComp>();
		button.AuthenticatedStateName = "MainMenuState";
		button.NonAuthenticatedStateName = "LoginState";
		button.Trigger();
		TestScene.WaitFor("LoginState");
		gsm.TransitionTo("TitleState");
		TestScene.WaitFor("TitleState");
		// With the social flag set, the same Trigger call now picks AuthenticatedStateName.
		gsm.Social.IsAuthenticated = true;
		button.Trigger();
		TestScene.WaitFor("MainMenuState");
		Assert.IsType<MainMenuStateContext>(gsm.CurrentState);
		gsm.MainMenuState.Play();
		TestScene.WaitFor("LevelSelectState");
		gsm.TransitionTo("MainMenuState");
		TestScene.WaitFor("MainMenuState");
		gsm.MainMenuState.EditProfile();
		TestScene.WaitFor("EditProfileState");
		// Edit profile records the main menu as the state to return to.
		Assert.Equal("MainMenuState", gsm.PrevStateName);
	}

	[Fact]
	public void LevelSelectListsLevelsAndOpensRegionsInOrder()
	{
		gsm = TestScene.Boot();
		gsm.TransitionTo("LevelSelectState");
		TestScene.WaitFor("LevelSelectState");
		Assert.Equal(2, gsm.LevelSelectState.Levels.Count);
		// The data-binding path indexes lists by number, so "Levels.0" and "Levels.1" read the
		// same objects as Levels[0] and Levels[1].
		Assert.False((bool)TestScene.Get("GameStateMachine.LevelSelectState.Levels.0.IsLocked"));
		Assert.True((bool)TestScene.Get("GameStateMachine.LevelSelectState.Levels.1.IsLocked"));
		Assert.Equal("First steps", TestScene.Get("GameStateMachine.LevelSelectState.Levels.0.Name"));

		// Both levels are selected directly, the locked second one included, and each shows its
		// own two regions with only the first unlocked.
		foreach (int level in new[] { 0, 1 })
		{
			gsm.LevelSelectState.OnItemSelect(gsm.LevelSelectState.Levels[level]);
			TestScene.WaitFor("RegionSelectState");
			// Region select keeps the very level object it was given, and its region list holds
			// the level's own region objects.
			Assert.Same(gsm.LevelSelectState.Levels[level], gsm.RegionSelectState.SelectedLevel);
			Assert.Equal(2, gsm.RegionSelectState.Regions.Count);
			Assert.Same(gsm.LevelSelectState.Levels[level].Regions[1], gsm.RegionSelectState.Regions[1]);
			Assert.False(gsm.RegionSelectState.Regions[0].IsLocked);
			Assert.True(gsm.RegionSelectState.Regions[1].IsLocked);
			gsm.TransitionTo("LevelSelectState");
			TestScene.WaitFor("LevelSelectState");
		}
	}

	[Fact]
	public void RegionSelectStartsTheRegionAndLeavingDestroysItsWorlds()
	{
		ToRegionSelect();
		WorldsManager worlds = WorldsManager.Instance;
		RegionInfoContext river = gsm.RegionSelectState.Regions[1];
		StartRegion(1);
		// Starting a region hides the background farm shown behind the menus.
		Assert.False(GameManager.Instance.BackgroundFarm.gameObject.activeSelf);
		Assert.Same(river, gsm.CurrentRegion);
		Assert.Equal(2, GameManager.Instance.CurrentLevelSession.LevelId);
		// The tutorial stays off here but is on for the first region, as checked further down.
		Assert.False(gsm.Tutorial.IsActive);
		Assert.Equal(2, worlds.Worlds.Count);
		Assert.All(worlds.Worlds, w => { Assert.NotNull(w.Simulation); Assert.NotNull(w.Crop); });
		Assert.Equal(2, worlds.Farms.Count);
		Assert.Equal(3, river.WeatherForecast.Count);
		Assert.Same(worlds.Worlds[0], worlds.CurrentWorld);
		Assert.Same(worlds.Worlds[0].Crop, gsm.CurrentCrop);
		// WorldIndex counts from 1 while Worlds counts from 0: Worlds[0] as the current world
		// gives 1, and Worlds[1] gives 2 in the farm select test.
		Assert.Equal(1, gsm.WorldIndex);

		// Going back to region select tears down every world and farm and clears the current
		// world, so the next region starts from an empty manager.
		gsm.FarmSelectState.BackToRegionSelect();
		TestScene.WaitFor("RegionSelectState");
		Assert.Empty(worlds.Worlds);
		Assert.Empty(worlds.Farms);
		Assert.Null(worlds.CurrentWorld);

		// The first region, Green Valley, builds a single world and turns the tutorial on.
		StartRegion(0);
		Assert.Equal("Green Valley", gsm.CurrentRegion.Name);
		Assert.True(gsm.Tutorial.IsActive);
		Assert.Single(worlds.Worlds);
		Assert.Same(worlds.Worlds[0].Crop, gsm.CurrentCrop);
	}

	[Fact]
	public void LeavingMidwayThroughAFarmSwitchLeavesNothingBehind()
	{
		ToRegionSelect();
		StartRegion(1);
		// NextFarm starts a camera switch and only two frames are run, so the region is left while
		// the switch is still in flight.
		gsm.FarmSelectState.NextFarm();
		TestScene.Run(2);
		gsm.FarmSelectState.BackToRegionSelect();
		TestScene.WaitFor("RegionSelectState");
		// The switch must be ended rather than left running, or the restarted region would go on
		// to the second farm.
		Assert.False(WorldsManager.Instance.IsTransitioning);
		StartRegion(1);
		TestScene.Run(30);
		Assert.Same(WorldsManager.Instance.Worlds[0], WorldsManager.Instance.CurrentWorld);
		Assert.Same(WorldsManager.Instance.Worlds[0].Crop, gsm.CurrentCrop);
	}

	[Fact]
	public void FarmSelectMovesBetweenFarmsAndShowsTheIntroOnce()
	{
		ToRegionSelect();
		StartRegion(1);
		WorldsManager worlds = WorldsManager.Instance;
		gsm.FarmSelectState.NextFarm();
		Assert.True(Frames.RunUntil(() => !worlds.IsTransitioning, 60));
		Assert.Same(worlds.Worlds[1], worlds.CurrentWorld);
		Assert.Same(worlds.Worlds[1].Crop, gsm.CurrentCrop);
		Assert.Equal(2, gsm.WorldIndex);
		gsm.FarmSelectState.PrevFarm();
		Assert.True(Frames.RunUntil(() => !worlds.IsTransitioning, 60));
		Assert.Same(worlds.Worlds[0], worlds.CurrentWorld);

		gsm.FarmSelectState.SelectFarm();
		TestScene.WaitFor("FarmIntroState");
		// Entering a farm once clears ShowIntro, so the second SelectFarm below goes straight to
		// MainGameState without FarmIntroState.
		Assert.False(gsm.CurrentCrop.ShowIntro);
		gsm.FarmIntroState.Close();
		TestScene.WaitFor("MainGameState");
		gsm.TransitionTo("FarmSelectState");
		TestScene.WaitFor("FarmSelectState");
		gsm.FarmSelectState.SelectFarm();
		TestScene.WaitFor("MainGameState");
	}

	[Fact]
	public void CompletingRegionsUnlocksTheNextAndShowsEachDialogOnce()
	{
		ToRegionSelect();
		RegionInfoContext green = gsm.RegionSelectState.Regions[0], river = gsm.RegionSelectState.Regions[1];
		LevelInfoContext level2 = GameManager.Instance.Levels[1];
		StartRegion(0);
		// Completing the first region unlocks the second region of the same level but not the
		// second level.
		WinRegion();
		TestScene.WaitFor("RegionSelectState");
		Assert.True(green.IsComplete);
		Assert.False(river.IsLocked);
		Assert.True(level2.IsLocked);
		Assert.True(gsm.RegionPassedDialog.IsOpen);
		Assert.Same(green, gsm.RegionPassedDialog.Region);
		// Closing the region-passed dialog opens a generic dialog, which must also be closed
		// before moving on.
		gsm.RegionPassedDialog.Close();
		Assert.True(gsm.GenericDialogState.IsOpen);
		gsm.GenericDialogState.Close();
		gsm.TransitionTo("LevelSelectState");
		TestScene.WaitFor("LevelSelectState");
		// Neither dialog comes back when the menus are revisited, so each is shown only once per
		// unlock.
		Assert.False(gsm.LevelCompleteDialog.IsOpen);
		gsm.LevelSelectState.OnItemSelect(gsm.LevelSelectState.Levels[0]);
		TestScene.WaitFor("RegionSelectState");
		Assert.False(gsm.RegionPassedDialog.IsOpen);

		// Winning the last region of the first level returns to level select rather than region
		// select, unlocking the second level and its first region only.
		StartRegion(1);
		WinRegion();
		TestScene.WaitFor("LevelSelectState");
		Assert.False(level2.IsLocked);
		Assert.False(level2.Regions[0].IsLocked);
		Assert.True(level2.Regions[1].IsLocked);
		Assert.True(gsm.LevelCompleteDialog.IsOpen);
		Assert.True(gsm.LevelCompleteDialog.IsUnlocked);
		gsm.LevelCompleteDialog.Close();
		gsm.TransitionTo("MainMenuState");
		TestScene.WaitFor("MainMenuState");
		gsm.MainMenuState.Play();
		TestScene.WaitFor("LevelSelectState");
		Assert.False(gsm.LevelCompleteDialog.IsOpen);

		// Resetting progression locks the second level and the river region again and clears the
		// first region's completion.
		GameManager.Instance.ResetProgression();
		Assert.True(level2.IsLocked);
		Assert.True(river.IsLocked);
		Assert.False(green.IsComplete);

		// ForceUnlockAll lifts the locks only while it is set; UnlockLevelLocks then unlocks the
		// same level and region for good, so they stay open once the flag is cleared.
		GameManager.Instance.ForceUnlockAll = true;
		Assert.False(level2.IsLocked);
		Assert.False(level2.Regions[1].IsLocked);
		GameManager.Instance.ForceUnlockAll = false;
		GameManager.Instance.UnlockLevelLocks();
		Assert.False(level2.IsLocked);
		Assert.False(level2.Regions[1].IsLocked);
	}

	/// <summary>Every farm reaches its targets, and the player continues after the harvest.</summary>
	static void WinRegion()
	{
		// Needs a started region; the farms are marked complete directly instead of being played
		// to their targets.
		foreach (CropGrid farm in WorldsManager.Instance.Farms)
			farm.IsComplete = true;
		// Continue is called without waiting for PostHarvestState; callers wait for the state it
		// leads to.
		gsm.PostHarvestState.Continue();
	}

	[Fact]
	public void SettingsToggleTheMixerAndTheDialogsOpenAndClose()
	{
		gsm = TestScene.Boot();
		// Music and sound are toggled off and then on, each time moving both mixer volumes
		// together: off is -80 and on is 0.
		SettingsContext settings = (SettingsContext)TestScene.Get("Settings");
		settings.ToggleMusic();
		settings.ToggleSound();
		Assert.False(settings.EnableMusic);
		Assert.Equal(-80f, AudioManager.Instance.MusicVolume);
		Assert.Equal(-80f, AudioManager.Instance.SFXVolume);
		settings.ToggleMusic();
		settings.ToggleSound();
		Assert.True(settings.EnableSound);
		Assert.Equal(0f, AudioManager.Instance.MusicVolume);
		Assert.Equal(0f, AudioManager.Instance.SFXVolume);

		gsm.SettingsDialog.Open();
		// The dialog's open flag is read through the binding path and directly, to check that both
		// views agree.
		Assert.True((bool)TestScene.Get("GameStateMachine.SettingsDialog.IsOpen"));
		gsm.SettingsDialog.Close();
		Assert.False(gsm.SettingsDialog.IsOpen);
		gsm.RedListDialog.Show();
		Assert.True(gsm.RedListDialog.IsOpen);
		gsm.RedListDialog.Close();
		Assert.False(gsm.RedListDialog.IsOpen);
		gsm.ToggleHints();
		Assert.False(gsm.HintsEnabled);
		gsm.ToggleHints();
		Assert.True(gsm.HintsEnabled);

		gsm.TransitionTo("MainSettingsMenuState");
		TestScene.WaitFor("MainSettingsMenuState");
		// The context for MainSettingsMenuState is gsm.MainSettingsMenu, not a property named
		// after the state.
		Assert.Same(gsm.MainSettingsMenu, gsm.CurrentState);
	}

	[Fact]
	public void PauseOpensClosesAndLeavesTheRegionOnOk()
	{
		ToMainGame();
		SettingsContext settings = SettingsContext.Instance;
		gsm.TransitionTo("PauseMenuState");
		TestScene.WaitFor("PauseMenuState");
		gsm.PauseMenuDialog.Open();
		Assert.True(gsm.PauseMenuDialog.IsOpen);
		// The fullscreen blur is on while the pause dialog is open and goes off again once play is
		// back in the main game.
		Assert.True(settings.EnableFullscreenBlur);
		gsm.PauseMenuDialog.Close();
		gsm.TransitionTo("MainGameState");
		TestScene.WaitFor("MainGameState");
		Assert.False(settings.EnableFullscreenBlur);

		gsm.TransitionTo("PauseMenuState");
		TestScene.WaitFor("PauseMenuState");
		gsm.PauseMenuDialog.LeaveRegion();
		Assert.True(gsm.GenericDialogState.IsOpen);
		// In the leave-region confirmation Buttons[1] is Cancel, which keeps the game in
		// PauseMenuState; Buttons[0] confirms.
		Assert.Equal("Cancel", gsm.GenericDialogState.Buttons[1].Text);
		gsm.GenericDialogState.Buttons[1].Click();
		TestScene.Run(5);
		Assert.Equal("PauseMenuState", gsm.StateName);
		gsm.PauseMenuDialog.LeaveRegion();
		gsm.GenericDialogState.Buttons[0].Click();
		// Confirming closes the dialog at once; the region is then left, its worlds destroyed and
		// the blur turned off.
		Assert.False(gsm.GenericDialogState.IsOpen);
		TestScene.WaitFor("RegionSelectState");
		Assert.Empty(WorldsManager.Instance.Worlds);
		Assert.False(settings.EnableFullscreenBlur);
	}

	[Fact]
	public void BotPlaysTheMenuScriptEndToEnd()
	{
		// PlayScript loads a fresh scene and runs tests/scripts/menus.txt; the Bot writes one line
		// per step, starting with "ok" and showing the printed binding path with its value.
		Assert.Equal(0, TestScene.PlayScript("menus.txt", out string text));
		Assert.Contains("ok   print GameStateMachine.StateName = RegionSelectState", text);
		Assert.Contains("ok   print Settings.EnableMusic = False", text);
	}
}
