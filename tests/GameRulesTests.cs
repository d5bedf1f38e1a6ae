/*
 * Covers the generic state machine and the crop, dialog and tutorial rules on small fixtures. The
 * state machine facts record each OnEnter, OnExit and StateChanged call in a list that also serves
 * as the states' context, then check the entries frame by frame, one Update at a time. The crop
 * facts build a 3x3 grid seeded for repeatable randomness and call the simulation steps directly.
 */
using System.Collections;
using System.Collections.Generic;
using DalnoNor.Framework;
using UnityEngine;
using Xunit;

public class GameRulesTests
{
	/// <summary>
	/// The context for the test states: the entries logged so far, plus the machine itself so a
	/// state can request a transition.
	/// </summary>
	public class Log : List<string>
	{
		public StateMachine<Log> Fsm;
	}

	public class First : FSMState<Log>
	{
		public override IEnumerator OnEnter(string prev)
		{
			context.Add("enter first from " + (prev ?? "null"));
			yield break;
		}

		/// <summary>
		/// Yields once, so the exit takes two Updates: "exit" in one and "exited" in the next.
		/// </summary>
		public override IEnumerator OnExit(string next)
		{
			context.Add("exit " + next);
			yield return null;
			context.Add("exited");
		}
	}

	public class Second : FSMState<Log>
	{
		/// <summary>
		/// Requests Third partway through its own enter. "entered" is still logged in the same
		/// frame, so the request is queued, not run inside OnEnter.
		/// </summary>
		public override IEnumerator OnEnter(string prev)
		{
			context.Add("enter from " + prev);
			yield return null;
			context.Fsm.Transition("Third");
			context.Add("entered");
		}
	}

	public class Third : FSMState<Log>
	{
		public override IEnumerator OnEnter(string prev)
		{
			context.Add("enter third from " + prev);
			yield break;
		}
	}

	[Fact]
	public void StateMachineRunsExitSwitchEnterOverFramesAndTransitionsAskedInsideOnEnter()
	{
		Log log = new Log();
		log.Fsm = new StateMachine<Log>(log);
		log.Fsm.StateChanged += name => log.Add("changed " + name + " " + log.Fsm.CurrentState.GetType().Name);
		// true marks First as the initial state. Two Updates log the switch and then its enter,
		// with prev null.
		log.Fsm.RegisterState<First>(true);
		log.Fsm.RegisterState<Second>();
		log.Fsm.RegisterState<Third>();
		log.Fsm.Update();
		log.Fsm.Update();
		Assert.Equal(new[] { "changed First First", "enter first from null" }, log.ToArray());

		// An unknown state name is ignored and starts no transition.
		log.Fsm.Transition("Nowhere");
		Assert.False(log.Fsm.IsTransitioning);
		log.Fsm.Transition("Second");
		// One entry per Update. StateChanged fires after the old state's exit ends, with
		// CurrentState already the new one, and the enter starts on the next Update. Second has no
		// OnExit of its own, so the switch to Third follows its enter directly.
		string[][] frames =
		{
			new[] { "exit Second" },
			new[] { "exited", "changed Second Second" },
			new[] { "enter from First" },
			new[] { "entered" },
			new[] { "changed Third Third" },
			new[] { "enter third from Second" },
		};
		foreach (string[] expected in frames)
		{
			log.Clear();
			log.Fsm.Update();
			Assert.Equal(expected, log.ToArray());
		}
		Assert.False(log.Fsm.IsTransitioning);
	}

	/// <summary>A 3x3 grid on a simulation from the world's prefab, set up as WorldMap.Start does.</summary>
	static CropGrid SmallGrid()
	{
		TestScene.Boot();
		// A fixed seed keeps issue spawning and spread the same on every run.
		Random.InitState(7);
		RegionInfo region = GameManager.Instance.Levels[0].Regions[0].RegionInfo;
		GameManager.Instance.CurrentLevelSession = new DBLevelSession() { LevelId = region.Id };
		CropSimulation sim = Object.Instantiate(Resources.Load<GameObject>("WorldParts/CropSim")).GetComponent<CropSimulation>();
		CropGrid grid = new CropGrid(sim, region, new FarmInfoContext(region.Farms[0].Data), 3, 3);
		sim.Setup(grid, region);
		GameStateMachine.Instance.CurrentCrop = grid;
		return grid;
	}

	static CropIssueInstance AddIssue(CropGrid grid, string name, CropTile tile)
	{
		// An issue is registered on the grid and then placed on the tile; TryAddIssue is expected
		// to accept it on a clean tile.
		CropIssueInstance issue = new CropIssueInstance(grid, Resources.Load<IssueInfo>("CropIssues/" + name));
		grid.AddIssue(issue);
		Assert.True(tile.TryAddIssue(issue));
		return issue;
	}

	[Fact]
	public void MonitoringATileTwiceCountsOnceAndDiscoversItsIssues()
	{
		CropGrid grid = SmallGrid();
		CropTile tile = grid.GridTiles[1, 1];
		CropIssueInstance issue = AddIssue(grid, "EarlyBlight", tile);
		int before = grid.TilesMonitored;

		int steps = 0;
		// The first Monitor yields one step; the second finds the tile already monitored and
		// yields none, so the count goes up by one.
		for (int i = 0; i < 2; i++)
		{
			IEnumerator it = tile.Monitor();
			while (it.MoveNext())
				steps++;
		}

		Assert.Equal(1, steps);
		Assert.Equal(before + 1, grid.TilesMonitored);
		Assert.True(tile.IsMonitored);
		Assert.True(tile.Issues[0].Discovered);
		Assert.True(issue.IsDiscovered);
		Assert.Contains(tile, issue.Tiles);
	}

	[Fact]
	public void AStageDamagesInfectedTilesThenSpreadsEachIssueAtItsOwnSpeedToNeighbours()
	{
		CropGrid grid = SmallGrid();
		CropTile centre = grid.GridTiles[1, 1];
		CropIssueInstance blight = AddIssue(grid, "EarlyBlight", centre);
		CropIssueInstance moth = AddIssue(grid, "DiamondbackMoth", centre);

		// Damage comes before spread, so only the originally infected centre takes stage-0 damage.
		// Its severity is the sum of both issues' stage-0 damage, to 4 decimal places.
		CropSimulation.TakeDamageFromIssues(grid);
		CropSimulation.TickSpreadOnTiles(grid);

		float damage = blight.Info.GetDamageAtStage(0, 0) + moth.Info.GetDamageAtStage(0, 0);
		Assert.Equal(damage, centre.Severity, 4);
		foreach (CropIssueInstance issue in new[] { blight, moth })
		{
			// Each issue holds the centre plus at least one and at most SpreadSpeed new tiles, all
			// orthogonal neighbours with no damage yet.
			Assert.InRange(issue.InfectedTiles.Count, 2, 1 + issue.Info.SpreadSpeed);
			foreach (CropTile tile in issue.InfectedTiles)
			{
				Vector2i d = tile.Position - centre.Position;
				Assert.True(System.Math.Abs(d.x) + System.Math.Abs(d.y) <= 1);
				if (tile != centre)
					Assert.Equal(0f, tile.Severity);
			}
		}
	}

	[Fact]
	public void ASurvivalIssueCountsDownItsTurnsAndEndsWithItsLastMethod()
	{
		CropGrid grid = SmallGrid();
		IssueInfo info = Resources.Load<IssueInfo>("CropIssues/Aphids");
		CropSurvivalIssue survival = grid.AddSurvivalIssue(info);
		// NextTurn returns true for SurvivalTurns - 1 calls and false on the last; for example,
		// with 3 turns it gives true, true, false.
		for (int turn = 1; turn < info.SurvivalTurns; turn++)
			Assert.True(survival.NextTurn());
		Assert.False(survival.NextTurn());

		survival.ResetTurns();
		Assert.True(survival.NextTurn());
		// Removing every survival method the issue lists removes the issue from the grid.
		foreach (SurvivalMethods method in info.SurvivalMethods)
			grid.RemoveActiveSurvivalMethod(method);
		Assert.DoesNotContain(survival, grid.SurvivalIssues);
	}

	[Fact]
	public void ADialogButtonRunsItsCallbackAndClosesUnlessDisabled()
	{
		GenericDialogStateContext dialog = new GenericDialogStateContext();
		int ran = 0;
		// The OK button is added with true and the cancel button with false. Clicking OK neither
		// runs its callback nor closes the dialog, so ran reaches only 10, from the cancel
		// callback, which also closes it.
		dialog.Clear().SetContent("content", "title").AddButton("OK", () => ran++, true).AddCancelButton(() => ran += 10, false).Show();

		dialog.Buttons[0].Click();
		Assert.True(dialog.IsOpen);
		dialog.Buttons[1].Click();
		Assert.Equal(10, ran);
		Assert.False(dialog.IsOpen);
	}

	[Fact]
	public void TutorialEndsWhenSteppedPastItsLastStep()
	{
		TutorialContext tutorial = new TutorialContext();
		int changes = 0;
		tutorial.StateChanged += sender => changes++;
		TutorialStepCollection steps = Resources.Load<TutorialStepCollection>("Tutorials/GreenValley");
		tutorial.StartTutorial(steps);
		// Length - 1 steps from step 0 reach the last step, and one more ends the tutorial. One
		// start and Length NextStep calls give Length + 1 StateChanged events.
		for (int i = 1; i < steps.Steps.Length; i++)
			tutorial.NextStep();
		Assert.True(tutorial.IsActive);
		Assert.Same(steps.Steps[steps.Steps.Length - 1], tutorial.CurrentStep);

		tutorial.NextStep();
		Assert.False(tutorial.IsActive);
		Assert.Null(tutorial.CurrentStep);
		Assert.Equal(steps.Steps.Length + 1, changes);
	}
}
