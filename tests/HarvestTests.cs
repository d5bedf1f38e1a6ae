/*
 * Plays harvest, post-harvest, cycle ends, and region wins and losses through the game's own
 * states, as the menus and dialogs would. Helpers boot the scene, walk the menus to a region, end
 * stages on every farm by draining each simulation's stage worker, and pump frames until the
 * expected state is reached. Game-services sign-in, the player id and the simulated lost
 * connection are static, so Dispose puts them back after each fact. The last fact runs a scripted
 * bot through a win and a loss.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServices;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Harvest, post harvest, the end of a cycle, winning and losing a region.</summary>
public class HarvestTests : IDisposable
{
	/// <summary>
	/// xUnit calls Dispose after each fact, resetting the static services and connection flags that
	/// facts change.
	/// </summary>
	public void Dispose()
	{
		GameServicesPlatform.SignOut();
		GameServicesPlatform.User = Environment.GetEnvironmentVariable("GAME_SERVICES_USER");
		WWWRequest.SimulateNoConnection = false;
	}

	/// <summary>Plays online with a player id, with every upload failing.</summary>
	static void GoOnline(string id)
	{
		G.Player.IsOfflineMode = false;
		G.Player.UniqueID = id;
		// Marks the player as online with an id while making every request fail, so upload failure
		// paths run.
		WWWRequest.SimulateNoConnection = true;
	}

	static GameStateMachine G { get { return GameStateMachine.Instance; } }
	static CropGrid Crop { get { return WorldsManager.Instance.CurrentCrop; } }

	/// <summary>Boots, picks the level's region as the menus do and waits for farm select.</summary>
	static void StartRegion(int level, int region)
	{
		TestScene.Boot();
		G.HintsEnabled = false;
		G.TransitionTo("LevelSelectState");
		TestScene.WaitFor("LevelSelectState");
		G.LevelSelectState.OnItemSelect(G.LevelSelectState.Levels[level]);
		TestScene.WaitFor("RegionSelectState");
		G.RegionSelectState.OnRegionSelect(G.RegionSelectState.Regions[region]);
		TestScene.WaitFor("FarmSelectState");
	}

	/// <summary>Ends stages on every farm as EndTurnState does.</summary>
	static void EndStages(int count)
	{
		for (int i = 0; i < count; i++)
			foreach (WorldMap world in WorldsManager.Instance.Worlds)
			{
				IEnumerator it = world.Simulation.EndStageWorker();
				while (it.MoveNext()) { }
			}
	}

	static void EnterFarm()
	{
		// When the crop shows an intro, FarmIntroState comes first and has to be closed before
		// MainGameState is reached.
		bool intro = Crop.ShowIntro;
		G.FarmSelectState.SelectFarm();
		if (intro)
		{
			TestScene.WaitFor("FarmIntroState");
			G.FarmIntroState.Close();
		}
		TestScene.WaitFor("MainGameState");
	}

	/// <summary>Harvests the current crop, closing its dialogs; returns the sale before reductions.</summary>
	static int Harvest(Action harvest = null)
	{
		// Computed before harvesting, truncated. For example, a real yield of 0.5, a sale value of
		// 10 and a 3x3 crop give (int)(0.5 * 10 * 9) = 45.
		int sale = (int)(Crop.CalculateRealYield() * Crop.CropTypeInfo.SaleValue * Crop.Width * Crop.Height);
		(harvest ?? Crop.HarvestCrop)();
		// Closes any generic dialog the harvest opens and waits up to 3000 frames for
		// PostHarvestState to settle. A failure reports the state the game stopped in.
		Assert.True(Frames.RunUntil(() =>
		{
			if (G.GenericDialogState.IsOpen)
				G.GenericDialogState.Close();
			return G.StateName == "PostHarvestState" && !G.Fsm.IsTransitioning;
		}, 3000), "in " + G.StateName);
		return sale;
	}

	/// <summary>Adds a control as the control dialog does and applies it as the advice does.</summary>
	static void ApplyControl(string name)
	{
		CropControlInfo info = Resources.Load<CropControlInfo>("CropIssueControls/" + name);
		// The cost is set per tile, as the control dialog does. Draining ApplyControl(false)
		// applies it within the same frame.
		ControlInstance control = new ControlInstance(Crop, info) { Cost = info.CostPerTile };
		Crop.AddControl(control);
		IEnumerator it = control.ApplyControl(false);
		while (it.MoveNext()) { }
	}

	static void MeetTargets()
	{
		Crop.Yield = G.CurrentRegion.TargetYield;
		Crop.Money = G.CurrentRegion.TargetMoney;
		Crop.Environment = G.CurrentRegion.TargetEnvironment;
		// Sets the crop exactly to the region's targets, then recomputes completion from them.
		G.PostHarvestState.UpdateValues();
	}

	static void LoseRegion()
	{
		// Applying the organophosphate after stage 2 and harvesting after stage 5 leads to the
		// region failed dialog in these regions, as the losing fact checks.
		EndStages(2);
		ApplyControl("RedListOrganophosphate");
		EndStages(3);
		Harvest();
		G.PostHarvestState.Continue();
		TestScene.WaitFor("FarmSelectState");
	}

	[Fact]
	public void HarvestRevealsSellsRecordsAndGoesToPostHarvest()
	{
		StartRegion(1, 0);
		GameServicesPlatform.User = "farmer";
		GameServicesPlatform.SignIn();
		EndStages(5);
		EnterFarm();
		// After five stages, entering the farm triggers the harvest reveal, which leaves every
		// tile monitored.
		Assert.True(Frames.RunUntil(() => Crop.HasHarvestReveal, 3000));
		Assert.All(Crop.AllTiles, t => Assert.True(t.IsMonitored));

		CropGrid crop = Crop;
		float money = crop.Money;
		int sale = Harvest();
		Assert.True(sale > 0);
		// No control was used, so the full sale is added to money and reported as a score.
		Assert.Equal(money + sale, crop.Money);
		Assert.True(crop.IsHarvested);
		Assert.Same(crop, G.PostHarvestState.Crop);
		Assert.Contains(GameServicesPlatform.ReportedScores, s => s.Value == sale);

		DBCropCycle cycle = GameManager.Instance.CurrentLevelSession.CropCycles.Single();
		Assert.Same(crop.RecordedCycles[0], cycle);
		Assert.Equal(crop.CropTypeInfo.Id, cycle.PlantedCropId);
		Assert.Equal((int)crop.Environment, cycle.Environment);
		// The recorded yield is the visible yield times 100, truncated; for example, 0.734 is
		// stored as 73.
		Assert.Equal((int)(crop.CalculateVisibleYield() * 100), cycle.Yield);
		Assert.Equal(crop.CropIssues.Select(i => i.Info.Id), cycle.Issues.Select(i => i.IssueId));
		Assert.Equal(2, crop.CropHistory.Count);
		Assert.Equal(crop.CropTypeInfo, crop.CropHistory[1].CropType);
	}

	[Theory]
	[InlineData(null, 0f)]
	[InlineData("InsectNetting", 0.1f)]
	[InlineData("RedListOrganophosphate", 1f)]
	public void SaleIsYieldTimesValueLessReductions(string control, float reduction)
	{
		StartRegion(1, 0);
		EndStages(2);
		if (control != null)
			ApplyControl(control);
		EndStages(3);
		float money = Crop.Money;
		int sale = Harvest();
		// The reduction is a fraction of the sale, truncated. A sale of 45 with netting loses
		// (int)4.5 = 4, and the organophosphate's 1 removes the whole sale, so money is unchanged.
		Assert.Equal(money + sale - (int)(reduction * sale), Crop.Money);
	}

	[Fact]
	public void PostHarvestShowsTargetsGraphAndControlsThenGoesOn()
	{
		StartRegion(0, 1);
		EndStages(2);
		ApplyControl("BroadSpectrumInsecticide");
		EndStages(3);
		CropGrid first = Crop;
		EnterFarm();
		Harvest();
		PostHarvestStateContext post = G.PostHarvestState;

		// The completion test against the region's targets.
		MeetTargets();
		Assert.True(first.IsComplete);
		// Cleared first so that UpdateValues is what decides. Environment one below the target
		// fails the test.
		first.IsComplete = false;
		first.Environment -= 1;
		post.UpdateValues();
		Assert.False(first.IsComplete);

		GameObject ui = new GameObject("PostHarvest");
		// The UI object stays inactive until the setter's private graph field is set, so the
		// series exist only once it is activated.
		ui.SetActive(false);
		UIGraph graph = ui.AddComponent<UIGraph>();
		PostHarvestGraphSetter setter = ui.AddComponent<PostHarvestGraphSetter>();
		typeof(PostHarvestGraphSetter).GetField("graph", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(setter, graph);
		ui.SetActive(true);
		// Four series, each holding one value per growth stage recorded.
		Assert.Equal(4, graph.Series.Count);
		Assert.All(graph.Series, s => Assert.Equal(first.GrowthStagesData.Count, s.Values.Count));
		setter.ToggleMoney();
		setter.ToggleYield();
		setter.ToggleNaturalEnemies();
		setter.ToggleEnvironment();
		// Yield is toggled twice and the other three once; the expected pattern leaves only the
		// second series on.
		setter.ToggleYield();
		Assert.Equal(new[] { false, true, false, false }, graph.Series.Select(s => s.Enabled));

		// The control applied after two stages shows up in the third stage's data.
		CropControlInfo used = first.GrowthStagesData[2].Controls.Single();
		PostHarvestControlListItem item = ui.AddComponent<PostHarvestControlListItem>();
		typeof(PostHarvestControlListItem).GetField("txtControlName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(item, ui.AddComponent<TMPro.TextMeshProUGUI>());
		typeof(PostHarvestControlListItem).GetField("imgIcon", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(item, ui.AddComponent<UnityEngine.UI.Image>());
		item.SetControl(used);
		item.OnClick();
		TestScene.WaitFor("ControlViewDialogState");
		Assert.Equal(used, G.ControlViewDialogState.Control.Control);
		G.ControlViewDialogState.Close();
		TestScene.WaitFor("PostHarvestState");

		CropGrid second = WorldsManager.Instance.Farms.Single(f => f != first);
		post.SelectCrop(second);
		Assert.Same(second, post.Crop);
		post.SelectCrop(first);

		post.Continue();
		TestScene.WaitFor("FarmSelectState");
		// A harvest above the failure line returns to farm select without the failed dialog, and
		// NextFarm then moves to the other farm.
		Assert.False(G.RegionFailedDialog.IsOpen);
		TestScene.Run(60);
		G.FarmSelectState.NextFarm();
		TestScene.Run(60);
		Assert.Same(second, Crop);
	}

	[Fact]
	public void HarvestAtStageSixGoesToPostHarvestThroughTheHarvest()
	{
		StartRegion(1, 0);
		EndStages(6);
		EnterFarm();
		// At stage six the harvest goes through the advice state's Continue instead of
		// HarvestCrop.
		Harvest(G.ApplyAdviceState.Continue);
		Assert.Same(Crop, G.PostHarvestState.Crop);
		Assert.True(Crop.IsHarvested);
	}

	[Fact]
	public void EndCycleStartsEveryFarmAgainAtStageZero()
	{
		StartRegion(1, 0);
		EndStages(5);
		CropTileInfo cropType = Crop.CropTypeInfo;
		Harvest();
		G.PostHarvestState.Continue();
		TestScene.WaitFor("FarmSelectState");
		Assert.True(WorldsManager.Instance.IsCycleComplete);

		G.FarmSelectState.EndCycle();
		TestScene.WaitFor("FarmSelectState", 3000);
		// Ending the cycle passes through EndCycleState. Every farm restarts at stage 0 in cycle 1
		// with the same crop, and the session gains a cycle numbered 1.
		Assert.Equal("EndCycleState", G.PrevStateName);
		Assert.Equal(0, Crop.GrowthStage);
		Assert.Equal(1, Crop.CropCycle);
		Assert.False(Crop.IsHarvested);
		Assert.Equal(cropType, Crop.CropTypeInfo);
		Assert.Equal(new[] { 0, 1 }, GameManager.Instance.CurrentLevelSession.CropCycles.Select(c => c.CycleNum));
	}

	[Fact]
	public void CycleCarriesItsCropAndSurvivalIssues()
	{
		StartRegion(1, 0);
		EndStages(5);
		CropTileInfo cropType = Crop.CropTypeInfo;
		// Survivors are the issues that have survival methods and a nonzero turn count; each
		// becomes a survival issue when the cycle ends.
		IssueInfo[] survivors = Crop.CropIssues.Select(i => i.Info).Where(i => i.SurvivalMethods.Length > 0 && i.SurvivalTurns != 0).ToArray();
		Assert.NotEmpty(survivors);
		Crop.EndCycle();
		Assert.All(survivors, i => Assert.NotNull(Crop.GetSurvivalIssue(i)));

		Crop.BeginCycle();
		EndStages(1);
		Assert.Equal(cropType, Crop.CropTypeInfo);
		// After a new cycle and one stage, an issue of a surviving kind spawns with bonus starting
		// instances.
		Assert.Contains(Crop.CropIssues, i => survivors.Contains(i.Info) && i.SpawnBonusStartingInstances);
	}

	[Fact]
	public void WinningMarksTheRegionStoresTheSessionAndShowsThePassedDialogOnce()
	{
		StartRegion(0, 0);
		GameServicesPlatform.User = "farmer";
		GameServicesPlatform.SignIn();
		// Uploads fail here, yet the win is still saved locally and the dialog leaves its saving
		// state within 20000 frames.
		GoOnline("winner");
		EndStages(5);
		Harvest();
		MeetTargets();
		G.PostHarvestState.Continue();
		TestScene.WaitFor("RegionSelectState");

		RegionInfoContext region = G.RegionSelectState.Regions[0];
		Assert.True(G.RegionPassedDialog.IsOpen);
		Assert.Same(region, G.RegionPassedDialog.Region);
		Assert.True(region.IsComplete);
		Assert.False(G.RegionSelectState.Regions[1].IsLocked);
		Assert.Contains(region.RegionInfo.Achievement.Id, GameServicesPlatform.UnlockedAchievements);
		// Winning clears the worlds, stores a passed session and unlocks the next region and the
		// region's achievement.
		Assert.Empty(WorldsManager.Instance.Worlds);
		DBLevelSession session = GameManager.Instance.LocalSave.LevelSessions.Single();
		Assert.True(session.Passed);
		Assert.Equal(region.RegionInfo.Id, session.LevelId);
		Assert.Contains(region.RegionInfo.Id, GameManager.Instance.LocalSave.PassedRegionIds);
		Assert.True(Frames.RunUntil(() => !G.RegionPassedDialog.IsSaving, 20000));

		G.RegionPassedDialog.Close();
		// Closing the passed dialog opens a generic dialog whose text names the crop. Re-entering
		// region select does not show the passed dialog again.
		Assert.True(G.GenericDialogState.IsOpen);
		Assert.Contains("Potato", G.GenericDialogState.Content);
		G.GenericDialogState.Close();
		G.TransitionTo("LevelSelectState");
		G.TransitionTo("RegionSelectState");
		TestScene.WaitFor("RegionSelectState");
		Assert.False(G.RegionPassedDialog.IsOpen);
	}

	[Fact]
	public void WinningTheLevelsLastRegionShowsTheLevelCompleteDialogAndUnlocksBothAchievements()
	{
		StartRegion(0, 1);
		GameServicesPlatform.User = "farmer";
		GameServicesPlatform.SignIn();
		// With region 0 and the other farm already complete, winning this farm completes the level
		// and unlocks both achievements.
		G.RegionSelectState.Regions[0].IsComplete = true;
		WorldsManager.Instance.Farms.Single(f => f != Crop).IsComplete = true;
		EndStages(5);
		Harvest();
		MeetTargets();
		G.PostHarvestState.Continue();
		TestScene.WaitFor("LevelSelectState");
		Assert.True(G.LevelCompleteDialog.IsOpen);
		Assert.Same(GameManager.Instance.Levels[0], G.LevelCompleteDialog.Level);
		Assert.True(G.LevelCompleteDialog.IsUnlocked);
		Assert.False(GameManager.Instance.Levels[1].IsLocked);
		Assert.Contains(G.RegionSelectState.Regions[1].RegionInfo.Achievement.Id, GameServicesPlatform.UnlockedAchievements);
		Assert.Contains(GameManager.Instance.Levels[0].LevelInfo.Achievement.Id, GameServicesPlatform.UnlockedAchievements);
	}

	[Fact]
	public void LosingShowsTheFailedDialogAndRestartsOrLeaves()
	{
		StartRegion(1, 1);
		GoOnline("lost.player");
		LoseRegion();
		Assert.True(G.RegionFailedDialog.IsOpen);
		Assert.Same(G.CurrentRegion, G.RegionFailedDialog.Region);
		DBLevelSession session = GameManager.Instance.LocalSave.LevelSessions.Single();
		Assert.False(session.Passed);
		Assert.Empty(GameManager.Instance.LocalSave.PassedRegionIds);
		// The upload fails: the session stays stored and the dialog stops saving.
		Assert.True(Frames.RunUntil(() => !G.RegionFailedDialog.IsSaving, 20000));
		// The save folder uses the player id with '.' turned into '_', as "lost.player" becomes
		// lost_player.
		Assert.Contains("\"Passed\":false", File.ReadAllText(Path.Combine(Application.persistentDataPath, "Saves", "lost_player", "Save.dat")));

		// Restart returns to farm select with a fresh crop at stage 0, starting money and a new
		// session.
		G.RegionFailedDialog.Restart();
		TestScene.WaitFor("FarmSelectState");
		TestScene.Run(60);
		Assert.False(G.RegionFailedDialog.IsOpen);
		Assert.Equal(0, Crop.GrowthStage);
		Assert.Equal(CropGrid.StartingMoney, Crop.Money);
		Assert.NotSame(session, GameManager.Instance.CurrentLevelSession);

		LoseRegion();
		// Quitting to region select closes the dialog and clears the worlds.
		G.RegionFailedDialog.QuitToState("RegionSelectState");
		TestScene.WaitFor("RegionSelectState");
		Assert.False(G.RegionFailedDialog.IsOpen);
		Assert.Empty(WorldsManager.Instance.Worlds);
	}

	[Fact]
	public void FailureNeedsAHarvestWithMoneyBelowTheMinimum()
	{
		StartRegion(1, 0);
		float minimum = Crop.Sim.Settings.MinimumMoney;
		Crop.Money = minimum - 1;
		// Money below the minimum counts as failure only once the crop is harvested, and money
		// equal to the minimum does not fail.
		Assert.False(WorldsManager.Instance.CheckRegionFailState());
		Crop.IsHarvested = true;
		Assert.True(WorldsManager.Instance.CheckRegionFailState());
		Crop.Money = minimum;
		Assert.False(WorldsManager.Instance.CheckRegionFailState());
	}

	[Fact]
	public void APassedSessionMarksItsRegionCompleteInTheLocalSave()
	{
		TestScene.Boot();
		G.Player.IsOfflineMode = false;
		G.Player.UniqueID = "saver";
		GameManager.Instance.LocalSave.AddGameSession(new DBLevelSession() { LevelId = 2, Passed = false });
		GameManager.Instance.LocalSave.AddGameSession(new DBLevelSession() { LevelId = 3, Passed = true });
		LocalGameSave loaded = new LocalGameSave();
		// A fresh save loads both stored sessions from disk, but lists only the passed one's
		// region.
		loaded.Load();
		Assert.Equal(new[] { 3 }, loaded.PassedRegionIds);
		Assert.Equal(2, loaded.LevelSessions.Count);
	}

	[Fact]
	public void CropHistoryOpensOnThePastCycles()
	{
		StartRegion(1, 0);
		EndStages(5);
		Harvest();
		Crop.OpenCropHistory();
		Assert.True(Crop.CropHistoryOpen);
		Assert.Equal(Crop.CropTypeInfo.Name, Crop.CropHistory.Last().CropName);
		Assert.Equal(Crop.CropIssues.Select(i => i.Info), Crop.CropHistory.Last().Issues.Select(i => i.Info));
		Crop.CloseCropHistory();
		Assert.False(Crop.CropHistoryOpen);
	}

	[Fact]
	public void BotPlaysARegionToAWinAndAnotherToALoss()
	{
		// The script runs with seed 4 for at most 60000 frames. A nonzero exit shows the script's
		// output in the failure message.
		int exit = TestScene.PlayScript("harvest.txt", out string text, 60000, seed: 4);
		Assert.True(exit == 0, text);
		Assert.Contains("Crop.IsComplete = True", text);
		Assert.Contains("Crop.IsComplete = False", text);
		Assert.Contains("RegionPassedDialog.Region.Name = Highland Plots", text);
		Assert.Contains("RegionFailedDialog.Region.Name = Coastal Fields", text);
		Assert.Equal(new[] { true, false }, GameManager.Instance.LocalSave.LevelSessions.Select(s => s.Passed));
	}
}
