/*
 * Plays the jobs of one turn on the second region of the first level: Farm boots into that
 * region's first farm, Tap sends tile clicks to the current world's simulation, and Choose picks a
 * control through the selector and its dialog as the UI buttons do. Coroutines from the simulation
 * and controls are run to completion with Drain so their results can be checked without waiting
 * frames, and ApplyAdvice plays the advice summary through to its Continue button. The tests cover
 * monitoring, the tile and radius tools, instant and refill controls, advice costs, weather,
 * control expiry and the end of a turn.
 */
using DalnoNor.Framework.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The jobs of a turn on region 2 (River Flats: two farms), driven through the game's contexts.</summary>
public class TurnTests
{
	/// <summary>
	/// Reads the singleton on every use, so it always follows the machine of the latest boot.
	/// </summary>
	static GameStateMachine Gsm { get { return GameStateMachine.Instance; } }

	// Boots, starts region 2 as region select does and opens its first farm in the main game.
	static CropGrid Farm()
	{
		TestScene.Boot();
		Gsm.TransitionTo("MainMenuState");
		TestScene.WaitFor("MainMenuState");
		// Level select is skipped rather than entered, so its data is refreshed by hand before
		// Levels is indexed.
		Gsm.LevelSelectState.RefreshData();
		Gsm.LevelSelectState.OnItemSelect(Gsm.LevelSelectState.Levels[0]);
		TestScene.WaitFor("RegionSelectState");
		Gsm.RegionSelectState.OnRegionSelect(Gsm.RegionSelectState.Regions[1]);
		TestScene.WaitFor("FarmSelectState");
		EnterFarm();
		// The crop of the first world, which EnterFarm has just made current.
		return Gsm.CurrentCrop;
	}

	/// <summary>From farm select, once the camera has arrived, into the farm through its intro.</summary>
	static void EnterFarm()
	{
		// Also used after ApplyAdviceState.Continue, when farm select is moving the camera to the
		// next farm.
		TestScene.Run(30);
		Gsm.FarmSelectState.SelectFarm();
		TestScene.WaitFor("FarmIntroState");
		Gsm.FarmIntroState.Close();
		TestScene.WaitFor("MainGameState");
	}

	static void Tap(int x, int y)
	{
		// What a tap does depends on the state: from the main game it starts monitoring, in
		// MonitorState it monitors, and in UseToolState it toggles a tile or radius origin, so
		// tapping the same tile twice removes it again.
		WorldsManager.Instance.CurrentWorld.Simulation.OnTileClicked(new Vector2i(x, y));
	}

	static CropControlInfo Control(string name)
	{
		// Controls are found by asset name under CropIssueControls; the tests compare the result
		// with the controls held by the selector, dialogs and crop.
		return Resources.Load<CropControlInfo>("CropIssueControls/" + name);
	}

	static IssueInfo Issue(string name)
	{
		return Resources.Load<IssueInfo>("CropIssues/" + name);
	}

	// Category, sub-category, then the control's card, as the selector and dialog buttons do.
	static void Choose(string name)
	{
		CropControlInfo info = Control(name);
		ControlSelectorContext selector = Gsm.ControlSelector;
		selector.OpenCategoryList();
		// The category is matched on the control's Type and the list item on its SubCategory;
		// First throws if the current growth stage does not offer them.
		selector.OnCategorySelected(selector.CategoryItems.First(c => c.CategoryInfo.ControlType == info.Type));
		selector.OnControlSelected(selector.ControlItems.First(c => c.Control == info.SubCategory));
		TestScene.WaitFor("ControlSelectionDialogState");
		// The card equal to the wanted control is picked from the dialog; what follows depends on
		// the control: UseToolState for tile and radius tools, MainGameState for controls added at
		// once, or a generic dialog asking to replace or confirm.
		Gsm.ControlSelectionDialogState.Controls.First(c => c.Control == info).OnSelected();
		// Two frames let the selection take effect before the caller waits for its state.
		TestScene.Run(2);
	}

	// Runs a coroutine to its end at once, nested routines included; waits are not waited.
	static void Drain(IEnumerator routine)
	{
		// The stack stands in for coroutine nesting: a yielded IEnumerator is pushed and run to
		// its end before the outer routine resumes, and any other yielded value, such as a wait,
		// is passed over. If the outer routine yields A and A yields null twice, A is stepped
		// three times, popped, and the outer routine moves on.
		Stack<IEnumerator> stack = new Stack<IEnumerator>();
		stack.Push(routine);
		while (stack.Count > 0)
		{
			if (!stack.Peek().MoveNext())
				stack.Pop();
			else if (stack.Peek().Current is IEnumerator nested)
				stack.Push(nested);
		}
	}

	static void SetField(CropControlInfo info, string field, object value)
	{
		// Writes a private instance field of the control asset by reflection; GetField returns
		// null for a wrong name, and SetValue then throws a NullReferenceException.
		typeof(CropControlInfo).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(info, value);
	}

	static int Markers(CropGrid crop)
	{
		// Counts the active trap markers under the simulation's transform, one for each placed
		// radius origin.
		return crop.Sim.transform.Cast<Transform>().Count(t => t.name.StartsWith("StickyTrap") && t.gameObject.activeSelf);
	}

	static void ApplyAdvice()
	{
		Gsm.TransitionTo("AdviceSummaryState");
		TestScene.WaitFor("AdviceSummaryState");
		Gsm.AdviceSummaryState.Apply();
		// Applying advice runs over many frames, so this waits up to 3000 for the Continue button
		// and fails otherwise.
		Assert.True(Frames.RunUntil(() => Gsm.ApplyAdviceState.ShowContinue, 3000));
	}

	[Fact]
	public void MonitorTapsExploreAndOpenOneCardPerNewProblem()
	{
		CropGrid crop = Farm();
		CropIssueInstance aphids = new CropIssueInstance(crop, Issue("Aphids"));
		CropIssueInstance blight = new CropIssueInstance(crop, Issue("EarlyBlight"));
		crop.CropIssues.Add(aphids);
		crop.CropIssues.Add(blight);
		crop.GridTiles[2, 2].Issues.Add(new CropTileIssueInstance(aphids, 0));
		// The tile's severity is set before it is monitored; VisibleSeverity only shows 0.4 after
		// the taps below.
		crop.GridTiles[2, 2].Severity = 0.4f;
		crop.GridTiles[7, 7].Issues.Add(new CropTileIssueInstance(blight, 0));
		float money = crop.Money;

		Tap(2, 2);
		TestScene.WaitFor("MonitorState");
		Tap(2, 2);
		// Both problems are found before the cards open, so a single FoundProblemState holds both,
		// in the order of the taps.
		Tap(7, 7); // in the same frame: both problems join the cards
		TestScene.WaitFor("FoundProblemState");
		TestScene.Run(60);

		// The two monitor taps together cover 42 tiles, each charged MonitorCostPerTile.
		Assert.Equal(42, crop.TilesMonitored);
		Assert.Equal(money - 42 * crop.CropTypeInfo.MonitorCostPerTile, crop.Money, 3);
		Assert.Equal(0.4f, crop.GridTiles[2, 2].VisibleSeverity);
		Assert.True(aphids.IsDiscovered && blight.IsDiscovered);
		Assert.Equal(new[] { "Green peach aphid", "Early blight" }, Gsm.FoundProblemState.FoundProblems.Select(c => c.CommonName));
		FoundProblemStateItem card = Gsm.FoundProblemState.FoundProblems[0];
		Assert.Equal(new[] { "Aphids", "Medium", "Fast", "2 seasons" }, new[] { card.Type, card.Severity, card.SpreadSpeed, card.DormancyPeriod });

		Gsm.FoundProblemState.Close();
		TestScene.WaitFor("MonitorState");
		Gsm.MonitorState.Done();
		TestScene.WaitFor("MainGameState");
	}

	[Fact]
	public void ViewProblemShowsThatProblemAndClosesBack()
	{
		CropGrid crop = Farm();
		Gsm.FoundProblemState.ViewIssueInstance(new CropIssueInstance(crop, Issue("Aphids")));
		TestScene.WaitFor("ViewProblemsState");
		Assert.Equal("Green peach aphid", Gsm.ViewProblemsState.FoundProblems.Single().CommonName);
		Gsm.ViewProblemsState.Close();
		TestScene.WaitFor("MainGameState");

		// The crop starts with a history entry holding an issue; a past issue opens the same view
		// as a current one.
		CropHistoryItemIssue past = crop.CropHistory[0].Issues[0];
		Gsm.ViewProblemsState.ViewProblemInfo(past);
		TestScene.WaitFor("ViewProblemsState");
		Assert.Equal(past.Info.ScientificName, Gsm.ViewProblemsState.FoundProblems.Single().ScientificName);
		Gsm.ViewProblemsState.Close();
		TestScene.WaitFor("MainGameState");
	}

	[Fact]
	public void SelectorOffersCategoriesAndControlsByStage()
	{
		CropGrid crop = Farm();
		ControlSelectorContext selector = Gsm.ControlSelector;
		selector.OpenCategoryList();
		// Before planting six categories are offered, and the chemical category has no controls
		// yet.
		Assert.Equal(6, selector.CategoryItems.Count);
		selector.OnCategorySelected(selector.CategoryItems.First(c => c.CategoryInfo.ControlType == CropControlType.Chemical));
		Assert.Empty(selector.ControlItems); // no chemical before planting
		selector.OnCategorySelected(selector.CategoryItems.First(c => c.CategoryInfo.ControlType == CropControlType.PlantingMaterial));
		selector.OnControlSelected(selector.ControlItems.Single());
		TestScene.WaitFor("ControlSelectionDialogState");
		Assert.Contains(Gsm.ControlSelectionDialogState.Controls, c => c.Control == Control("HotWaterSeedTreatment"));
		Gsm.ControlSelectionDialogState.Cancel();
		TestScene.WaitFor("MainGameState");

		// Once the crop is past planting the pre-planting-only categories drop out and chemicals
		// list two controls.
		crop.GrowthStage = 1;
		selector.OpenCategoryList();
		Assert.DoesNotContain(selector.CategoryItems, c => c.CategoryInfo.PrePlantingOnly);
		selector.OnCategorySelected(selector.CategoryItems.First(c => c.CategoryInfo.ControlType == CropControlType.Chemical));
		Assert.Equal(2, selector.ControlItems.Count);
	}

	[Fact]
	public void TileToolSelectsTapsAndApplies()
	{
		CropGrid crop = Farm();
		Choose("ClearDebris");
		TestScene.WaitFor("UseToolState");
		UseToolStateContext tool = Gsm.UseToolState;
		Assert.False(tool.CanApply);
		Assert.Equal(LocalizationManager.Get().GetString(Control("ClearDebris").GetCategory().LocName), tool.CategoryName);
		tool.SelectAll();
		// In this data one tile costs 0.3, so the whole field costs 30, and the two tiles left
		// after (1,3) is tapped twice cost 0.6.
		Assert.Equal(30f, tool.CurrentCost, 3);
		tool.ClearSelection();
		Tap(1, 1);
		Tap(1, 2);
		Tap(1, 3);
		Tap(1, 3);
		Assert.Equal(0.6f, tool.CurrentCost, 3);
		Assert.True(tool.CanApply);

		// Another tool shows its own cost, not the last one's.
		tool.SelectedControl = Control("StickyTraps");
		Assert.Equal(0f, tool.CurrentCost);
		Assert.False(tool.CanApply);
		// Switching back before applying keeps the two selected tiles, so the control is laid with
		// them at 0.6.
		tool.SelectedControl = Control("ClearDebris");

		tool.Apply();
		TestScene.WaitFor("MainGameState");
		ControlInstance control = crop.Controls.Single();
		Assert.Equal(2, control.Tiles.Count);
		// TurnCost adds up the cost of the controls still pending this turn.
		Assert.Equal(0.6f, crop.TurnCost, 3);
	}

	[Fact]
	public void RadiusToolPlacesOriginsAndMarkersFreedWhenRemoved()
	{
		CropGrid crop = Farm();
		Choose("StickyTraps");
		TestScene.WaitFor("UseToolState");
		Tap(5, 5);
		Tap(2, 2);
		// Each radius origin costs 2, so two origins cost 4, and together they select 10 tiles
		// with one marker each.
		Assert.Equal(4f, Gsm.UseToolState.CurrentCost);
		Assert.Equal(10, crop.Sim.GetSelectedTiles().Count);
		Assert.Equal(2, Markers(crop));
		// Tapping an existing origin removes it together with its marker.
		Tap(2, 2);
		Assert.Equal(1, Markers(crop));
		Gsm.UseToolState.Apply();
		TestScene.WaitFor("MainGameState");
		ControlInstance traps = crop.Controls.Single();
		Assert.Equal(new[] { new Vector2i(5, 5) }, traps.RadiusOrigins);
		// Applied without animation, the traps put their object on the origin tile.
		Drain(traps.ApplyControl(false));
		Assert.NotNull(crop.GridTiles[5, 5].TileControlObject);

		Choose("StickyTraps");
		TestScene.WaitFor("UseToolState");
		// The tile is already held by the applied traps, so tapping it adds no origin and no cost.
		Tap(5, 5); // taken by the traps
		Assert.Equal(0f, Gsm.UseToolState.CurrentCost);
		Gsm.UseToolState.Cancel();
		TestScene.WaitFor("MainGameState");

		// Removing the control frees the tile's object and hides the last marker.
		crop.RemoveControl(traps);
		Assert.Null(crop.GridTiles[5, 5].TileControlObject);
		Assert.Equal(0, Markers(crop));
	}

	[Fact]
	public void ExistingControlIsEditedCancelledAndRemoved()
	{
		CropGrid crop = Farm();
		Choose("ClearDebris");
		TestScene.WaitFor("UseToolState");
		Tap(3, 3);
		Tap(3, 4);
		Gsm.UseToolState.Apply();
		TestScene.WaitFor("MainGameState");
		ControlInstance control = crop.Controls.Single();

		// Opening an applied control's card starts an edit with its tiles selected again; one more
		// tile brings it to three tiles at 0.9.
		crop.SelectControlCard(control);
		TestScene.WaitFor("UseToolState");
		Assert.True(Gsm.UseToolState.CanRemove && control.IsEditing);
		Assert.Equal(2, crop.Sim.GetSelectedTiles().Count);
		Tap(3, 5);
		Gsm.UseToolState.Apply();
		TestScene.WaitFor("MainGameState");
		Assert.Equal(3, crop.Controls.Single().Tiles.Count);
		Assert.Equal(0.9f, crop.TurnCost, 3);

		crop.SelectControlCard(control);
		TestScene.WaitFor("UseToolState");
		// Cancelling an edit ends it and clears the selection, leaving the control as it was.
		Gsm.UseToolState.Cancel();
		TestScene.WaitFor("MainGameState");
		Assert.False(control.IsEditing);
		Assert.Empty(crop.Sim.GetSelectedTiles());

		crop.SelectControlCard(control);
		TestScene.WaitFor("UseToolState");
		Gsm.UseToolState.Remove();
		TestScene.WaitFor("MainGameState");
		Assert.Empty(crop.Controls);
		// Removing the control through the tool also removes its cost from the turn.
		Assert.Equal(0f, crop.TurnCost);
	}

	[Fact]
	public void InstantAndWholeCropControlsAreAddedAtOnceAfterAskingToReplace()
	{
		CropGrid crop = Farm();
		Choose("HotWaterSeedTreatment");
		TestScene.WaitFor("MainGameState");
		ControlInstance first = crop.Controls.Single();
		Assert.Equal(3f, first.Cost);

		// A second seed dressing asks to cancel the pending one.
		Choose("HotWaterSeedTreatment");
		// Buttons[0] accepts the replacement, so the pending treatment is swapped for a new
		// instance instead of a second one being added.
		Assert.True(Gsm.GenericDialogState.IsOpen);
		Gsm.GenericDialogState.Buttons[0].Click();
		TestScene.WaitFor("MainGameState");
		Assert.NotSame(first, crop.Controls.Single());

		Choose("InsectNetting");
		TestScene.WaitFor("MainGameState");
		// 18 is the seed treatment's 3 plus the netting's cost, since both stay pending this turn.
		Assert.Equal(18f, crop.TurnCost);

		// Without animation the whole field is covered in one step.
		ControlInstance netting = crop.Controls.Last();
		// MoveNext returning false means the routine finished in its first step without yielding.
		Assert.False(netting.ApplyControl(false).MoveNext());
		Assert.All(crop.AllTiles, t => Assert.True(t.HasControl(netting)));
	}

	[Fact]
	public void CropRotationAsksThenSetsTheNextCrop()
	{
		CropGrid crop = Farm();
		float money = crop.Money;
		Choose("RotateToBrassica");
		Assert.True(Gsm.GenericDialogState.IsOpen);
		Assert.False(crop.HasCropRotated);
		// Nothing changes until the rotation is confirmed; then the crop family switches and 5 is
		// taken from the money at once, not at apply.
		Gsm.GenericDialogState.Buttons[0].Click();
		TestScene.WaitFor("MainGameState");
		Assert.True(crop.HasCropRotated);
		Assert.Equal(CropFamilies.Brassicaceae, crop.CropTypeInfo.Family);
		Assert.Equal(money - 5, crop.Money);
	}

	[Fact]
	public void TooLittleMoneyIsRefusedWithANotification()
	{
		CropGrid crop = Farm();
		Choose("ClearDebris");
		TestScene.WaitFor("UseToolState");
		Gsm.UseToolState.SelectAll();
		// The whole field costs 30, more than the 10 left, so Apply is refused and the tool state
		// stays open.
		crop.Money = 10;
		Gsm.UseToolState.Apply();
		TestScene.Run(5);
		Assert.Equal("UseToolState", Gsm.StateName);
		Assert.Empty(crop.Controls);
		// Notifications are queued and only reach LatestNotifications as the queue is pumped, so
		// the loop pumps until nothing is left.
		while (crop.PumpNotificationQueue()) { }
		Assert.Contains(crop.LatestNotifications, n => n.Data.Type == NotificationMessage.NotificationType.NotEnoughMoney);
	}

	[Fact]
	public void ControlCardOpensForInfoAndInstanceAndGoesBack()
	{
		CropGrid crop = Farm();
		// The null entry is added to the control asset's exclusion list, and the exclusions text
		// still names only aphids.
		Control("BtSpray").NotEffectiveAgainstIssues.Add(null); // a missing entry is passed over
		Gsm.ShowControlCardForInfo(Control("BtSpray"));
		TestScene.WaitFor("ControlViewDialogState");
		Assert.Equal(Control("BtSpray").ControlName, Gsm.ControlViewDialogState.Control.ControlName);
		Assert.Equal(Issue("Aphids").Name, Gsm.ControlViewDialogState.Control.ExclusionsText);
		Gsm.ControlViewDialogState.Close();
		TestScene.WaitFor("MainGameState");

		Choose("InsectNetting");
		TestScene.WaitFor("MainGameState");
		crop.Controls[0].ShowControlCardDialog();
		TestScene.WaitFor("ControlViewDialogState");
		Assert.Equal(Control("InsectNetting"), Gsm.ControlViewDialogState.Control.Control);
		Gsm.ControlViewDialogState.Close();
		TestScene.WaitFor("MainGameState");
	}

	[Fact]
	public void AdviceSummaryCancelsOrAppliesControlsThenGoesToTheNextFarm()
	{
		CropGrid crop = Farm();
		// Weather is turned off so that the money and environment checked below change only by the
		// controls' own effects.
		Gsm.CurrentRegion.RegionInfo.AllowWeather = false;
		Choose("ClearDebris");
		TestScene.WaitFor("UseToolState");
		Tap(1, 1);
		Tap(1, 2);
		Gsm.UseToolState.Apply();
		TestScene.WaitFor("MainGameState");
		Choose("StickyTraps");
		TestScene.WaitFor("UseToolState");
		Tap(5, 5);
		Gsm.UseToolState.Apply();
		TestScene.WaitFor("MainGameState");
		ControlInstance broad = new ControlInstance(crop, Control("BroadSpectrumInsecticide"));
		broad.Cost = 10;
		crop.AddControl(broad);

		Gsm.TransitionTo("AdviceSummaryState");
		TestScene.WaitFor("AdviceSummaryState");
		// The two tool controls and the broad-spectrum spray are all pending; Cancel leaves them
		// unapplied.
		Assert.Equal(3, Gsm.AdviceSummaryState.NewControls.Count);
		Gsm.AdviceSummaryState.Cancel();
		TestScene.WaitFor("MainGameState");

		float money = crop.Money, environment = crop.Environment, enemies = crop.PestPreditors;
		ApplyAdvice();
		Assert.True(crop.AdviceApplied && crop.Controls.All(c => c.IsApplied));
		Assert.Equal(money - 0.6f - 2 - 10, crop.Money, 3); // per tile, per origin, once for the field
		Assert.Equal(environment - 5, crop.Environment);
		// Applying these controls lowers the environment by 5 and the natural enemies by 15.
		Assert.Equal(enemies - 15, crop.PestPreditors);
		Assert.True(crop.GridTiles[1, 2].HasControl(crop.Controls[0]) && crop.GridTiles[9, 9].HasControl(broad));

		Gsm.ApplyAdviceState.Continue();
		TestScene.WaitFor("FarmSelectState");
		TestScene.Run(30);
		// CurrentWorldIndex counts from 0, so 1 is the second farm the camera has moved to.
		Assert.Equal(1, WorldsManager.Instance.CurrentWorldIndex);
	}

	[Fact]
	public void RedListControlShowsItsDialogAndLaterCancelsStillRun()
	{
		CropGrid crop = Farm();
		Gsm.CurrentRegion.RegionInfo.AllowWeather = false;
		ControlInstance ladybirds = new ControlInstance(crop, Control("LadybirdRelease"));
		crop.AddControl(ladybirds);
		// The ladybirds are already marked applied when the red-list spray is added; by the time
		// the red-list dialog opens they are no longer among the crop's controls.
		ladybirds.IsApplied = true;
		crop.AddControl(new ControlInstance(crop, Control("RedListOrganophosphate")));
		crop.AddControl(new ControlInstance(crop, Control("BroadSpectrumInsecticide")));

		Gsm.TransitionTo("AdviceSummaryState");
		TestScene.WaitFor("AdviceSummaryState");
		Gsm.AdviceSummaryState.Apply();
		Assert.True(Frames.RunUntil(() => Gsm.RedListDialog.IsOpen, 300));
		Assert.DoesNotContain(ladybirds, crop.Controls);
		// Applying pauses on the red-list dialog and only reaches Continue once it is closed,
		// leaving the crop marked as having used a red-list control.
		Gsm.RedListDialog.Close();
		Assert.True(Frames.RunUntil(() => Gsm.ApplyAdviceState.ShowContinue, 3000));
		Assert.True(crop.HadRedList);
	}

	[Fact]
	public void EndOfTurnAdvancesEveryWorldAndTheWeather()
	{
		CropGrid first = Farm();
		ApplyAdvice();
		Gsm.ApplyAdviceState.Continue();
		TestScene.WaitFor("FarmSelectState");
		EnterFarm();
		ApplyAdvice();
		Gsm.ApplyAdviceState.Continue();
		TestScene.WaitFor("FarmSelectState");
		// The turn only ends once advice has been applied on both farms of the region.
		Assert.True(WorldsManager.Instance.IsTurnComplete);

		float money = first.Money, environment = first.Environment;
		WeatherItemContext tomorrow = Gsm.CurrentRegion.WeatherForecast[1];
		Gsm.FarmSelectState.EndStage();
		TestScene.WaitFor("FarmSelectState", 3000);
		TestScene.Run(30);
		Assert.All(WorldsManager.Instance.Worlds, w => Assert.Equal(1, w.Crop.GrowthStage));
		Assert.All(WorldsManager.Instance.Worlds, w => Assert.False(w.Crop.AdviceApplied));
		// Ending the stage charges each crop its CropTypeInfo.Cost times 100, raises the
		// environment by 10, spawns issues and moves the forecast on by one day.
		Assert.Equal(money - first.CropTypeInfo.Cost * 100, first.Money, 3);
		Assert.Equal(environment + 10, first.Environment);
		Assert.NotEmpty(first.CropIssues);
		Assert.Same(tomorrow, Gsm.CurrentRegion.WeatherForecast[0]);
		// The camera returns to the first farm after the stage ends.
		Assert.Same(first, Gsm.CurrentCrop);
	}

	[Fact]
	public void EffectiveControlLowersDamageAndSpread()
	{
		CropGrid crop = Farm();
		crop.GrowthStage = 2;
		foreach (CropTile tile in crop.AllTiles)
			tile.GrowthStage = 2;
		CropIssueInstance aphids = new CropIssueInstance(crop, Issue("Aphids"));
		crop.CropIssues.Add(aphids);
		CropTile guarded = crop.GridTiles[2, 2], open = crop.GridTiles[7, 7];
		guarded.Issues.Add(new CropTileIssueInstance(aphids, 1));
		open.Issues.Add(new CropTileIssueInstance(aphids, 1));
		ControlInstance spray = new ControlInstance(crop, Control("RedListOrganophosphate"));
		crop.AddControl(spray);
		// The spray is laid on the guarded tile only, so the two infected tiles differ only in its
		// effect.
		guarded.AddControl(spray);

		CropSimulation.TakeDamageFromIssues(crop);
		CropSimulation.TickSpreadOnTiles(crop);
		Assert.Equal(0f, guarded.Severity);
		// The unguarded tile takes the stage damage for an issue at stage 1, while the guarded one
		// takes none.
		Assert.Equal(Issue("Aphids").GetDamageAtStage(1, 1), open.Severity, 3);
		// Only one infected tile lies within one step of the guarded tile, the tile itself, so the
		// spray stopped its spread, while spread from the open tile took the infected count above
		// two.
		Assert.Single(aphids.InfectedTiles, t => Math.Abs(t.Position.x - 2) + Math.Abs(t.Position.y - 2) <= 1);
		Assert.True(aphids.InfectedTiles.Count > 2);
	}

	[Fact]
	public void ControlExpiresAfterItsTurnsAndFreesItsTile()
	{
		CropGrid crop = Farm();
		Choose("StickyTraps");
		TestScene.WaitFor("UseToolState");
		Tap(5, 5);
		Gsm.UseToolState.Apply();
		TestScene.WaitFor("MainGameState");
		ControlInstance traps = crop.Controls.Single();
		Drain(traps.ApplyControl(false));

		// After two stage ends one turn remains; the third stage end removes the traps, clearing
		// their tile object and marker.
		Drain(crop.Sim.EndStageWorker());
		Drain(crop.Sim.EndStageWorker());
		Assert.Contains(traps, crop.Controls);
		Assert.Equal(1, traps.TurnsRemaining);
		Drain(crop.Sim.EndStageWorker());
		Assert.DoesNotContain(traps, crop.Controls);
		Assert.Null(crop.GridTiles[5, 5].TileControlObject);
		Assert.Equal(0, Markers(crop));
	}

	[Fact]
	public void RainWashesControlsOffAndWindCostsEnvironment()
	{
		CropGrid crop = Farm();
		// The wash-off and wind chances are set to 1 on the control assets so that the weather
		// outcome does not depend on the random seed.
		SetField(Control("BtSpray"), "chanceToWashOffWhenWet", 1f);
		SetField(Control("CopperFungicide"), "chanceToWashOffWhenWet", 1f);
		SetField(Control("BroadSpectrumInsecticide"), "chanceToImpactWhenWindy", 1f);
		crop.AddControl(new ControlInstance(crop, Control("BtSpray")));
		crop.AddControl(new ControlInstance(crop, Control("CopperFungicide")));
		crop.ActiveWeather = Resources.Load<WeatherData>("WeatherData/Rain");
		Drain(crop.Sim.ApplyWeatherEffects());
		Assert.Empty(crop.Controls);

		crop.AddControl(new ControlInstance(crop, Control("BroadSpectrumInsecticide")));
		float environment = crop.Environment;
		crop.ActiveWeather = Resources.Load<WeatherData>("WeatherData/Wind");
		Drain(crop.Sim.ApplyWeatherEffects());
		// Wind costs 2.5 environment for the broad-spectrum spray but, unlike rain, leaves the
		// control in place.
		Assert.Equal(environment - 2.5f, crop.Environment);
		Assert.Single(crop.Controls);
	}

	[Fact]
	public void RefillIsChargedOnceAndNoIssueLeftToSpawnAddsNone()
	{
		CropGrid crop = Farm();
		ControlInstance copper = new ControlInstance(crop, Control("CopperFungicide"));
		crop.AddControl(copper);
		Drain(copper.ApplyControl(false));
		float money = crop.Money;
		crop.AddControl(new ControlInstance(crop, Control("CopperFungicide")));
		// Adding the same fungicide while the first is applied marks the first for refill.
		Assert.True(copper.NeedsRefill);
		Drain(crop.Sim.ApplyAdvice());
		Drain(crop.Sim.ApplyAdvice());
		// Applying advice twice charges the refill of 10 only once and clears the flag.
		Assert.Equal(money - 10, crop.Money);
		Assert.False(copper.NeedsRefill);

		// Every possible issue is added first, so the stage end has none left to spawn while the
		// growth stage still moves on to 1.
		foreach (IssueInfo info in crop.CropTypeInfo.PossibleIssues)
			if (!crop.HasIssue(info))
				crop.CropIssues.Add(new CropIssueInstance(crop, info));
		int issues = crop.CropIssues.Count;
		Drain(crop.Sim.EndStageWorker());
		Assert.Equal(1, crop.GrowthStage);
		Assert.Equal(issues, crop.CropIssues.Count);
	}

	[Fact]
	public void RefillPickedTwiceBeforeApplyingIsLaidOnTheCrop()
	{
		CropGrid crop = Farm();
		crop.GrowthStage = 1;
		Choose("CopperFungicide");
		Choose("CopperFungicide");
		ControlInstance copper = crop.Controls.Single();
		// Picked twice before any apply, the fungicide stays one control with no refill pending,
		// and applying lays it on every tile.
		Assert.False(copper.NeedsRefill);
		Drain(crop.Sim.ApplyAdvice());
		Assert.All(crop.AllTiles, t => Assert.True(t.HasControl(copper)));
	}

	[Fact]
	public void APendingRefillIsHeldBackFromTheMoneyToSpend()
	{
		CropGrid crop = Farm();
		crop.GrowthStage = 1;
		Choose("CopperFungicide");
		Drain(crop.Sim.ApplyAdvice());
		Choose("CopperFungicide");
		Assert.Equal(10f, crop.TurnCost);
		crop.Money = 15;
		// The pending refill of 10 is held back from the 15, which leaves 5, too little to spend
		// another 10.
		Assert.False(crop.CanSpend(10));
	}

	[Fact]
	public void BotPlaysTheTurnScript()
	{
		Assert.Equal(0, TestScene.PlayScript("turn.txt", out string output));
		string[] lines = output.Split('\n');
		// The turn script ends with the crop at growth stage 2 and a found problem card whose
		// common name was printed.
		Assert.Contains("ok   print GameStateMachine.CurrentCrop.GrowthStage = 2", lines);
		Assert.Contains(lines, l => l.StartsWith("ok   print GameStateMachine.FoundProblemState.FoundProblems.0.CommonName = "));
	}
}
