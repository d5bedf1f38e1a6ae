/*
 * Drives the booted game through its state machine to check the Green Valley tutorial, hints, the
 * notification feed and the popup tooltip end to end. Most tests begin with StartRegion, which
 * boots the test scene, selects a region and waits for each state before calling into the next
 * one. UI builds components inactive under the scene's root context, so their fields are set
 * before they wake. Play runs a simulation coroutine to its end within a frame limit, and Control
 * loads control assets by name. Results are read from the state machine's contexts, the crop's
 * notification lists and the objects the test built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DalnoNor.Framework.Localization;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.Foundation.Setters;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class TutorialTests
{
	/// <summary>
	/// Keys into GameManager.Instance.RegionLookup. GreenValley is the region whose steps are
	/// loaded by Steps and whose tutorial starts. CoastalFields is a second region, used to check
	/// that the tutorial does not carry over.
	/// </summary>
	const int GreenValley = 1, CoastalFields = 4;

	static TutorialStep[] Steps
	{
		// Loads the asset on every read. The tests compare its steps by reference with the
		// tutorial's CurrentStep, so they rely on Resources handing back the same step objects the
		// tutorial holds.
		get { return Resources.Load<TutorialStepCollection>("Tutorials/GreenValley").Steps; }
	}

	/// <summary>
	/// Each WaitFor comes before the next state's methods are used, because those calls only make
	/// sense once the transition has finished. With enterFarm the caller starts in MainGameState
	/// with a current crop; without it, the caller starts in FarmSelectState.
	/// </summary>
	static GameStateMachine StartRegion(int id, bool enterFarm)
	{
		GameStateMachine gsm = TestScene.Boot();
		gsm.RegionSelectState.OnRegionSelect(GameManager.Instance.RegionLookup[id]);
		TestScene.WaitFor("FarmSelectState");
		if (enterFarm)
		{
			gsm.FarmSelectState.SelectFarm();
			TestScene.WaitFor("FarmIntroState");
			gsm.FarmIntroState.Close();
			TestScene.WaitFor("MainGameState");
		}
		return gsm;
	}

	/// <summary>An inactive UI object under the root ContextHolder, as the scene holds its UI.</summary>
	static GameObject UI(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		// Deactivated before it is parented and before the caller adds components, so the
		// components' wake-up runs only when the caller activates it.
		go.SetActive(false);
		go.transform.SetParent((parent ?? GameObject.Find("RootContext")).transform);
		return go;
	}

	static void Play(IEnumerator routine)
	{
		bool done = false;
		// Then sets the flag only after the whole routine, including nested yields, has ended.
		// Frames.RunUntil then pumps frames, and the assert fails if the flag is not set within
		// the 3000 limit.
		CoroutineHelper.Instance.StartCoroutine(Then(routine, () => done = true));
		Assert.True(Frames.RunUntil(() => done, 3000));
	}

	static IEnumerator Then(IEnumerator routine, Action done)
	{
		// Yielding an IEnumerator from a coroutine runs it to its end before the next line, so
		// done() marks full completion.
		yield return routine;
		done();
	}

	static CropControlInfo Control(string name)
	{
		return Resources.Load<CropControlInfo>("CropIssueControls/" + name);
	}

	[Fact]
	public void TutorialFollowsItsStepsInTheSceneAndEnds()
	{
		// Only the region is selected here; the tutorial is already active at its first step
		// before any farm is entered.
		GameStateMachine gsm = StartRegion(GreenValley, false);
		TutorialStep[] steps = Steps;
		Assert.True(gsm.Tutorial.IsActive);
		Assert.Same(steps[0], gsm.Tutorial.CurrentStep);

		// The step-two UI: a TutorialStepCheck for steps[1] feeds an ActiveSetter over the marker,
		// a position setter moves a pointer to a button while steps[1] is current, a dialog is
		// tied to steps[1], and a trigger advances only from steps[0].
		GameObject ui = UI("TutorialUI");
		GameObject marker = UI("StepTwoMarker", ui);
		TutorialStepCheck check = ui.AddComponent<TutorialStepCheck>();
		check.Steps = new[] { steps[1] };
		ActiveSetter active = ui.AddComponent<ActiveSetter>();
		active.Target = marker;
		active.Data = new DataBinding { Type = DataBinding.DataBindingType.Provider, Provider = check };
		TutorialObjectPositionSetter mover = ui.AddComponent<TutorialObjectPositionSetter>();
		mover.Data = new DataBinding { Path = "GameStateMachine.Tutorial.CurrentStep" };
		mover.RequiredStep = steps[1];
		mover.ObjectToMove = new GameObject("Pointer").transform;
		mover.Target = new GameObject("Button").transform;
		mover.Target.position = new Vector3(3, 4, 0);
		GameObject dialogObject = UI("TutorialStateDialog", ui);
		dialogObject.AddComponent<ContextHolder>();
		dialogObject.AddComponent<TutorialStateDialog>().RequiredStep = steps[1];
		TutorialStepTrigger trigger = ui.AddComponent<TutorialStepTrigger>();
		trigger.RequiredStep = steps[0];
		ui.SetActive(true);
		dialogObject.SetActive(true);
		// Two frames let every component wake and bind before the dialog's context is read and the
		// marker is checked while step one is current.
		TestScene.Run(2);
		TutorialStateDialogContext dialog = (TutorialStateDialogContext)dialogObject.GetComponent<ContextHolder>().Context;
		Assert.False(marker.activeSelf);

		// Triggering while steps[0] is current advances to steps[1], which shows the marker, opens
		// the dialog and moves the pointer to the button at (3,4,0).
		trigger.Trigger();
		Assert.Same(steps[1], gsm.Tutorial.CurrentStep);
		Assert.True(marker.activeSelf);
		Assert.True(dialog.IsOpen);
		Assert.Equal(new Vector3(3, 4, 0), mover.ObjectToMove.position);
		// A moved target is followed on the next frame, so the pointer tracks the button for as
		// long as its step is current.
		mover.Target.position = new Vector3(5, 1, 0);
		TestScene.Run(1);
		Assert.Equal(new Vector3(5, 1, 0), mover.ObjectToMove.position);
		// The second trigger changes nothing, because its RequiredStep is no longer the current
		// step.
		trigger.Trigger();
		Assert.Same(steps[1], gsm.Tutorial.CurrentStep);

		// The dialog advances the tutorial itself, and leaving steps[1] hides the marker and
		// closes the dialog.
		dialog.NextStep();
		Assert.Same(steps[2], gsm.Tutorial.CurrentStep);
		Assert.False(marker.activeSelf);
		Assert.False(dialog.IsOpen);
		// One NextStep per remaining step runs past the last step. For example, with 5 steps the
		// loop calls it three times (2→3, 3→4, 4→end), which ends the tutorial and clears
		// CurrentStep.
		for (int i = 2; i < steps.Length; i++)
		{
			gsm.Tutorial.NextStep();
		}
		Assert.False(gsm.Tutorial.IsActive);
		Assert.Null(gsm.Tutorial.CurrentStep);
	}

	[Fact]
	public void TutorialStepLimitsTheControlsOffered()
	{
		GameStateMachine gsm = StartRegion(GreenValley, true);
		ControlSelectorContext selector = gsm.ControlSelector;
		// With the first step current, planting material is the only enabled category.
		selector.OpenCategoryList();
		Assert.Equal(new[] { CropControlType.PlantingMaterial },
			selector.CategoryItems.Where(c => c.IsEnabled).Select(c => c.CategoryInfo.ControlType));
		// Selecting a disabled category must not open the control list.
		selector.OnCategorySelected(selector.CategoryItems.First(c => c.CategoryInfo.ControlType == CropControlType.Physical));
		Assert.False(selector.ShowControlList);

		selector.OnCategorySelected(selector.CategoryItems.First(c => c.IsEnabled));
		// The enabled category offers only the seeds control, and choosing it makes the selection
		// dialog offer only hot water seed treatment.
		Assert.Equal(new[] { Control("CategorySeeds") }, selector.ControlItems.Select(c => c.Control));
		selector.OnControlSelected(selector.ControlItems[0]);
		TestScene.WaitFor("ControlSelectionDialogState");
		Assert.Equal(new[] { Control("HotWaterSeedTreatment") }, gsm.ControlSelectionDialogState.Controls.Select(c => c.Control));

		// The last step filters nothing, but a crop rotation can't be declined while the tutorial runs.
		while (gsm.Tutorial.CurrentStep != Steps.Last())
		{
			gsm.Tutorial.NextStep();
		}
		new ControlSelectionDialogCardBase(Control("RotateToBrassica")).OnSelected();
		TestScene.Run(2);
		Assert.True(gsm.GenericDialogState.IsOpen);
		// Only the second button is disabled; the first stays usable.
		Assert.Equal(new[] { false, true }, gsm.GenericDialogState.Buttons.Select(b => b.Disabled));
	}

	[Fact]
	public void TutorialEndsOnLeavingAndIsNotKeptByAnotherRegion()
	{
		GameStateMachine gsm = StartRegion(GreenValley, false);
		// Going back from farm selection to region selection ends the tutorial.
		gsm.FarmSelectState.BackToRegionSelect();
		TestScene.WaitFor("RegionSelectState");
		Assert.False(gsm.Tutorial.IsActive);

		// Selecting Green Valley again restarts the tutorial.
		gsm.RegionSelectState.OnRegionSelect(GameManager.Instance.RegionLookup[GreenValley]);
		TestScene.WaitFor("FarmSelectState");
		Assert.True(gsm.Tutorial.IsActive);
		// Starting another region directly through GameManager, without going back to region
		// selection, must still end the tutorial and clear its step.
		GameManager.Instance.StartRegion(GameManager.Instance.RegionLookup[CoastalFields]);
		TestScene.WaitFor("FarmSelectState");
		Assert.False(gsm.Tutorial.IsActive);
		Assert.Null(gsm.Tutorial.CurrentStep);
	}

	[Fact]
	public void HintsShowAfterAFoundProblemAndAControlChoiceUntilToggledOff()
	{
		GameStateMachine gsm = StartRegion(GreenValley, true);
		IssueInfo aphids = Resources.Load<IssueInfo>("CropIssues/Aphids");
		// The problems are set before the transition, so the state shows aphids; no hint is open
		// while that state is shown.
		gsm.FoundProblemState.SetProblems(new List<IssueInfo> { aphids });
		gsm.TransitionTo("FoundProblemState");
		TestScene.WaitFor("FoundProblemState");
		Assert.False(gsm.HintState.IsOpen);
		// Closing the found-problem state returns to the main game and opens the aphids prevention
		// hint, localized from its key.
		gsm.FoundProblemState.Close();
		TestScene.WaitFor("MainGameState");
		Assert.True(gsm.HintState.IsOpen);
		Assert.Equal(LocalizationManager.Get().GetString(aphids.PreventionHintLocKey), gsm.HintState.HintText);
		gsm.HintState.Close();
		Assert.False(gsm.HintState.IsOpen);

		ControlSelectionDialogCardBase card = new ControlSelectionDialogCardBase(Control("ClearDebris"));
		// Choosing a control enters UseToolState and opens that control's own hint text.
		card.OnSelected();
		TestScene.WaitFor("UseToolState");
		Assert.True(gsm.HintState.IsOpen);
		Assert.Equal(Control("ClearDebris").HintText, gsm.HintState.HintText);
		gsm.HintState.Close();
		// The hint is closed and the tool cancelled, so the game is back in MainGameState before
		// hints are toggled.
		gsm.UseToolState.Cancel();
		TestScene.WaitFor("MainGameState");

		// With hints toggled off, the same card enters the tool state again but opens no hint.
		gsm.ToggleHints();
		card.OnSelected();
		TestScene.WaitFor("UseToolState");
		Assert.False(gsm.HintState.IsOpen);
	}

	[Fact]
	public void NotificationFeedShowsTheCropsNotificationsAndFadesThem()
	{
		GameStateMachine gsm = StartRegion(GreenValley, true);
		CropGrid crop = gsm.CurrentCrop;
		GameObject templates = UI("Templates");
		GameObject prefab = UI("NotificationItem", templates);
		prefab.AddComponent<CanvasGroup>();
		// Templates is never activated, so the prefab is active itself but not in the hierarchy.
		// The shown items are checked below to be active in the hierarchy under the feed.
		prefab.SetActive(true);
		GameObject feedObject = UI("NotificationFeed");
		feedObject.AddComponent<VerticalLayoutGroup>();
		UINotificationFeed feed = feedObject.AddComponent<UINotificationFeed>();
		feed.Prefab = prefab;
		// The feed shows one item per entry in the current crop's LatestNotifications.
		feed.Data = new DataBinding { Path = "GameStateMachine.CurrentCrop.LatestNotifications" };
		feedObject.SetActive(true);

		ControlInstance control = new ControlInstance(crop, Control("ClearDebris"));
		crop.AddControl(control);
		crop.RemoveControl(control);
		// Adding and removing one control queues two notifications; twenty frames let both reach
		// the list and the feed.
		TestScene.Run(20);
		GameObject[] shown = feed.ItemGameObjects.ToArray();
		NotificationMessageContext[] messages = shown.Select(go => (NotificationMessageContext)go.GetComponent<ContextHolder>().Context).ToArray();
		Assert.Equal(new[] { "Clear debris and rogue plants added to the plan", "Clear debris and rogue plants removed from the plan" },
			messages.Select(m => m.Text));
		Assert.All(shown, go => Assert.True(go.activeInHierarchy && go.transform.parent == feedObject.transform));
		// Items fade once DestroyTime has passed. A quarter second after it, the first item's
		// alpha is partway through the fade, neither near 0 nor near 1.
		Assert.True(Frames.RunUntil(() => Time.time > messages[0].DestroyTime + 0.25f, 300));
		Assert.InRange(shown[0].GetComponent<CanvasGroup>().alpha, 0.01f, 0.99f);
		// Once faded, the items leave the feed, the crop's list is empty and every shown object is
		// deactivated.
		Assert.True(Frames.RunUntil(() => !feed.ItemGameObjects.Any(), 60));
		Assert.Equal(0, crop.LatestNotifications.Count);
		Assert.All(shown, go => Assert.False(go.activeSelf));

		// Without a crop the feed drops what it shows, each item back to the pool once, and pumps nothing.
		crop.AddControl(new ControlInstance(crop, Control("ClearDebris")));
		TestScene.Run(10);
		Assert.Single(feed.ItemGameObjects);
		gsm.CurrentCrop = null;
		TestScene.Run(10);
		Assert.Empty(feed.ItemGameObjects);
		// If an item had gone back to the pool twice, two of these Gets could return the same
		// object, and Distinct would count fewer than 3.
		GameObject[] handedOut = Enumerable.Range(0, 3).Select(i => GameObjectPool.Instance.Get(prefab)).ToArray();
		Assert.Equal(3, handedOut.Distinct().Count());
	}

	[Fact]
	public void NotificationsAreCreatedWhereTheirEventsHappen()
	{
		GameStateMachine gsm = StartRegion(GreenValley, true);
		CropGrid crop = gsm.CurrentCrop;
		CropSimulation sim = WorldsManager.Instance.CurrentWorld.Simulation;
		// The crop starts with its stage notification as the first event notification.
		Assert.Equal("Stage: Preparing the field", crop.EventNotifications[0].Text);
		crop.AddSurvivalIssue(Resources.Load<IssueInfo>("CropIssues/EarlyBlight"));
		crop.RemoveActiveSurvivalMethod(SurvivalMethods.Seed);
		// Removing the seed survival method logs a localized control-removed event carrying the
		// method's localized name.
		Assert.Equal(LocalizationManager.Get().GetFormatted("NOTIFICATION_EVENT_CONTROL_REMOVED", SurvivalMethods.Seed.ToLocString()), crop.EventNotifications.Last().Text);

		float money = crop.Money;
		Play(sim.ExploreArea(new Vector2i(2, 2)));
		Play(sim.ExploreArea(new Vector2i(5, 5)));
		int monitored = crop.AllTiles.Count(t => t.IsMonitored);
		// Exploring two areas monitors more than one tile and costs money. The count is kept to
		// build the expected monitoring text.
		Assert.True(monitored > 1 && crop.Money < money);
		crop.PlantCropType(crop.CropTypeInfo);
		crop.AddControl(new ControlInstance(crop, Control("ClearDebris")));
		Play(sim.ApplyAdvice());
		crop.AddControl(new ControlInstance(crop, Control("CopperFungicide")));
		crop.AddControl(new ControlInstance(crop, Control("InsectNetting")));
		// Rain and then wind are applied, and each produces notifications naming the weather and
		// the control it acts on. Rain is expected on the copper fungicide but not on the insect
		// netting; wind is expected on the insect netting.
		crop.ActiveWeather = Resources.Load<WeatherData>("WeatherData/Rain");
		Play(sim.ApplyWeatherEffects());
		crop.ActiveWeather = Resources.Load<WeatherData>("WeatherData/Wind");
		Play(sim.ApplyWeatherEffects());

		gsm.UseToolState.SelectedControl = Control("ClearDebris");
		gsm.TransitionTo("UseToolState");
		TestScene.WaitFor("UseToolState");
		sim.OnTileClicked(new Vector2i(0, 0));
		// Money is zeroed after a tile is chosen, so applying the tool fails and its notification
		// comes last.
		crop.Money = 0;
		gsm.UseToolState.Apply();

		// Pumps until PumpNotificationQueue returns false, moving the queued notifications into
		// LatestNotifications without waiting frames.
		while (crop.PumpNotificationQueue())
		{
		}
		List<string> texts = crop.LatestNotifications.Select(n => n.Text).ToList();
		// The cost is monitored × MonitorCostPerTile with at most two decimals; for example, 6
		// tiles at 0.5 give "Monitored 6 tiles for 3".
		Assert.Single(texts, t => t == "Monitored " + monitored + " tiles for " + (monitored * (double)crop.CropTypeInfo.MonitorCostPerTile).ToString("0.##"));
		// The first text is skipped; the next four must follow in the order their events happened.
		Assert.Equal(new[] { "Tomato planted", "Clear debris and rogue plants added to the plan", "Clear debris and rogue plants applied", "Advice applied" },
			texts.Skip(1).Take(4));
		Assert.Contains("Rain on Copper fungicide", texts);
		Assert.Contains("Wind on Insect netting", texts);
		Assert.DoesNotContain("Rain on Insect netting", texts);
		Assert.Equal("Not enough money", texts.Last());
	}

	[Fact]
	public void PopupTooltipOpensWithTheBlockerAndClosesWithIt()
	{
		GameStateMachine gsm = TestScene.Boot();
		GameObject canvas = UI("Canvas");
		// The popup must end up under this object tagged "UI", as asserted after the trigger.
		canvas.tag = "UI";
		canvas.SetActive(true);
		GameObject templates = UI("Templates");
		GameObject prefab = UI("Popup", templates);
		prefab.AddComponent<RectTransform>();
		Popup popupTemplate = prefab.AddComponent<Popup>();
		popupTemplate.lblText = UI("Text", prefab).AddComponent<TextMeshProUGUI>();
		// anchorInfos is non-public, so reflection gives the template a single Top anchor with its
		// pivot at the bottom centre.
		typeof(Popup).GetField("anchorInfos", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(popupTemplate,
			new[] { new Popup.PopupAnchorInfo { Anchor = PopupAnchor.Top, Pivot = new Vector2(0.5f, 0) } });
		prefab.SetActive(true);

		GameObject button = UI("InfoButton", canvas);
		button.AddComponent<RectTransform>().position = new Vector3(40, 20, 0);
		PopupTrigger trigger = button.AddComponent<PopupTrigger>();
		trigger.PopupPrefab = prefab;
		trigger.Anchor = PopupAnchor.Top;
		trigger.TextLocKey = "CONTROL_CLEARDEBRIS_HINT";
		button.SetActive(true);

		// Triggering shows the full-screen blocker and a popup under the canvas, at the button's
		// position, with the localized text of the key.
		trigger.Trigger();
		Assert.True(gsm.ShowFullScreenBlocker);
		Assert.True(PopupTrigger.popupGO.activeInHierarchy);
		Assert.Same(canvas.transform, PopupTrigger.popupGO.transform.parent);
		Assert.Equal(new Vector3(40, 20, 0), PopupTrigger.popupGO.transform.position);
		Assert.Equal(Control("ClearDebris").HintText, PopupTrigger.popupGO.GetComponent<Popup>().lblText.text);

		// Closing the blocker also hides the popup. PopupTrigger.popupGO is static, so it can
		// still be read afterwards.
		gsm.CloseFullScreenBlocker();
		Assert.False(gsm.ShowFullScreenBlocker);
		Assert.False(PopupTrigger.popupGO.activeSelf);
	}

	[Fact]
	public void BotPlaysTheTutorialRegionThroughItsSteps()
	{
		// Runs the tutorial.txt bot script. A non-zero exit fails with the output as the message;
		// otherwise the output is searched for the printed values.
		int exitCode = TestScene.PlayScript("tutorial.txt", out string text);
		Assert.True(exitCode == 0, text);
		Assert.Contains("print GameStateMachine.Tutorial.CurrentStep = GreenValleyStep2", text);
		Assert.Contains("print GameStateMachine.HintState.HintText = " + Control("ClearDebris").HintText, text);
		Assert.Contains("Text = Advice applied", text);
		Assert.Contains("print GameStateMachine.Tutorial.IsActive = False", text);
	}
}
