/*
 * Checks the boot and the Bot script runner: the level and region data loaded at boot, the exit
 * code and output file of a script run, a run that stops at its first failing step, and the Escape
 * and Tab key handlers.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class StartTests
{
	[Fact]
	public void BootReachesTitleWithLevelsAndRegions()
	{
		TestScene.Boot();
		Assert.Equal(2, GameManager.Instance.Levels.Count);
		Assert.Equal(4, GameManager.Instance.RegionLookup.Count);
		// The second level depends on the first level's info, which is what keeps it locked after
		// a fresh boot.
		Assert.Equal(GameManager.Instance.Levels[0].LevelInfo, GameManager.Instance.Levels[1].LevelInfo.Dependency);
	}

	[Fact]
	public void BotScriptPlaysToTheLevelListIntoItsOutputFile()
	{
		Assert.Equal(0, TestScene.PlayScript("boot.txt", out string output));
		string[] lines = output.TrimEnd().Split('\n');
		Assert.Equal(7, lines.Length);
		Assert.Equal("ok   print GameStateMachine.StateName = TitleState", lines[1]);
		Assert.Equal("ok   print GameStateMachine.LevelSelectState.Levels.0.Name = " + GameManager.Instance.Levels[0].Name, lines[6]);
		Assert.Equal("LevelSelectState", GameStateMachine.Instance.StateName);
	}

	[Fact]
	public void AFailingBotStepEndsTheRunAsFailed()
	{
		string script = Path.GetTempFileName();
		// A three-step script whose second step calls a method that does not exist: the run stops
		// there, so only two output lines are written and the final print never runs.
		File.WriteAllLines(script, new[] { "wait TitleState", "call GameStateMachine.NoSuchMethod", "print GameStateMachine.StateName" });
		Assert.NotEqual(0, TestScene.PlayScript(script, out string output));
		string[] lines = output.TrimEnd().Split('\n');
		Assert.Equal(2, lines.Length);
		Assert.StartsWith("FAIL call GameStateMachine.NoSuchMethod", lines[1]);
	}

	[Fact]
	public void EscapeOpensTheExitDialogWhoseCancelClosesAndOkQuits()
	{
		GenericDialogStateContext dialog = TestScene.Boot().GenericDialogState;
		// Cancel (button 1) is tried first and OK (button 0) second; only OK asks to quit, and the
		// exit code stays 0.
		for (int button = 1; button >= 0; button--)
		{
			Input.QueueKeyDown(KeyCode.Escape);
			TestScene.Run(2);
			Assert.True(dialog.IsOpen);
			Assert.Equal("OK", dialog.Buttons[0].Text);
			dialog.Buttons[button].Click();
			Assert.False(dialog.IsOpen);
			Assert.Equal(button == 0, Frames.QuitRequested);
		}
		Assert.Equal(0, Frames.ExitCode);
	}

	[Fact]
	public void TabCapsTheFrameRate()
	{
		TestScene.Boot();
		// The frame rate is set to -1, uncapped, before and after the test, so the value 10 can
		// only come from the Tab key.
		Application.targetFrameRate = -1;
		Input.QueueKeyDown(KeyCode.Tab);
		TestScene.Run(2);
		Assert.Equal(10, Application.targetFrameRate);
		Application.targetFrameRate = -1;
	}
}
