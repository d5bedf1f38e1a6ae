using System;
using System.IO;
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The engine stand-in is one process-wide scene: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Boots the game as the Player does, in a fresh scene with its own save folder.</summary>
public static class TestScene
{
	public static Context Root;

	/// <summary>Loads the scene, with UnityEngine.Random seeded so that play repeats.</summary>
	public static void Load(int seed = 1)
	{
		Environment.SetEnvironmentVariable("UNITY_LOG", "0");
		Frames.Reset();
		UnityEngine.Random.InitState(seed);
		string saves = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", saves);
		MainScene.Load();
		Root = (Context)GameObject.Find("RootContext").GetComponent<Slash.Unity.DataBind.Core.Presentation.ContextHolder>().Context;
	}

	/// <summary>Loads the scene and runs frames until the title screen.</summary>
	public static GameStateMachine Boot()
	{
		Load();
		WaitFor("TitleState");
		return GameStateMachine.Instance;
	}

	public static void WaitFor(string state, int frames = 600)
	{
		Assert.True(Frames.RunUntil(() => GameStateMachine.Instance.StateName == state && !GameStateMachine.Instance.Fsm.IsTransitioning, frames),
			"expected " + state + ", in " + GameStateMachine.Instance.StateName);
	}

	public static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
			Frames.Step();
	}

	/// <summary>
	/// Loads the scene and plays a Bot script (a name under tests/scripts, or a path) as `+test` does;
	/// returns the exit code, with the Bot's output.
	/// </summary>
	public static int PlayScript(string script, out string output, int frames = 20000, int seed = 1)
	{
		Load(seed);
		string outputFile = Path.Combine(Application.persistentDataPath, "bot-output.txt");
		Bot bot = GameObject.Find("Bot").GetComponent<Bot>();
		bot.SetTestPath(Path.Combine(AppContext.BaseDirectory, "scripts", script));
		bot.SetTestOutput(outputFile);
		bot.enabled = true;
		int exitCode = Frames.Run(frames);
		output = File.ReadAllText(outputFile);
		return exitCode;
	}

	public static object Get(string path)
	{
		return Root.GetValue(path);
	}
}
