/*
 * Each fact drives one framework piece through its public calls and checks what it produces.
 * Promises resolve and reject synchronously, while timers, coroutines, web requests, tweens and
 * audio advance only as TestScene.Run or Frames pumps frames. Tests that touch shared singletons
 * or the frame loop call Frames.Reset first, so state left by an earlier test does not leak in.
 * Private serialized fields are filled through the reflection helper Set, and one test starts the
 * built player as a separate dotnet process to check its script options.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using ByteSheep.Events;
using DalnoNor.Framework;
using DalnoNor.Framework.JSON;
using DalnoNor.Framework.Localization;
using DalnoNor.Framework.SimpleTweens;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The framework under src/DalnoNor and the plain helpers, each through its own code.</summary>
public class FrameworkTests
{
	/// <summary>
	/// xUnit builds a new instance for each fact, so this environment variable is set again before
	/// every test; the player process gets the same value through its own environment.
	/// </summary>
	public FrameworkTests() { Environment.SetEnvironmentVariable("UNITY_LOG", "0"); }

	/// <summary>
	/// Writes an instance field whether public or not, so assets and components can be given the
	/// private fields they would otherwise get from serialized data.
	/// </summary>
	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	[Fact]
	public void PromisesChainResolveRejectThroughCatchAndTimersFollowTheFrameLoop()
	{
		var source = new SimplePromise();
		object result = null;
		// The first callback returns a promise, and the chained Then waits on it, so result gets 1
		// + 1 = 2. Resolve runs the chain at once, with no frames needed before the assertion.
		source.Then(v => SimplePromise.Resolved((int)v + 1)).Then(v => { result = v; });
		source.Resolve(1);
		Assert.Equal(2, result);

		var failing = new SimplePromise();
		bool resolved = false;
		Exception caught = null;
		// On rejection the Then callback is skipped and the exception passes through to Catch, so
		// resolved stays false and caught holds the refused error.
		failing.Then(v => { resolved = true; }).Catch(e => caught = e);
		failing.Reject(new InvalidOperationException("refused"));
		Assert.False(resolved);
		Assert.Equal("refused", caught.Message);

		// Timers run on the scene's frame loop, so a scene is loaded before WaitFor; without it no
		// frames would advance the timer.
		TestScene.Load();
		SimplePromise timer = SimplePromiseTimer.WaitFor(0.5f);
		// The 0.5 s timer is still pending after 10 frames and resolved by frame 16, so the wait
		// ends somewhere between those two frames.
		TestScene.Run(10);
		Assert.Equal(SimplePromise.SimplePromiseState.Pending, timer.CurrentState);
		TestScene.Run(6);
		Assert.Equal(SimplePromise.SimplePromiseState.Resolved, timer.CurrentState);

		var pending = new SimplePromise();
		// WaitFor runs the coroutine, which yields on the pending promise. It stays pending for
		// any number of frames and resolves one frame after the inner promise resolves.
		SimplePromise waited = SimplePromise.WaitFor(WaitOn(pending));
		TestScene.Run(3);
		Assert.Equal(SimplePromise.SimplePromiseState.Pending, waited.CurrentState);
		pending.Resolve();
		TestScene.Run(1);
		Assert.Equal(SimplePromise.SimplePromiseState.Resolved, waited.CurrentState);
	}

	static System.Collections.IEnumerator WaitOn(SimplePromise promise) { yield return SimplePromise.YieldOn(promise); }

	/// <summary>
	/// Builds a single-language table in which values line up with keys by index.
	/// </summary>
	static LocalizationData Strings(string language, string[] keys, params string[] values)
	{
		var data = ScriptableObject.CreateInstance<LocalizationData>();
		data.Keys.AddRange(keys);
		data.Languages.Add(new LocalizationLanguage { LanguageKey = language, Values = new List<string>(values) });
		return data;
	}

	[Fact]
	public void LocalizationResolvesLocAndPlatformCommandsAndFallsBackToEnglish()
	{
		Frames.Reset();
		LocalizationManager localization = LocalizationManager.Get();
		// T_MY nests a loc command for T_FARM, and T_ACT picks a key from a platform command. The
		// assertion on "Click here" shows the Default branch is taken in this run.
		localization.LoadLocalizationData(Strings("en", new[] { "T_FARM", "T_MY", "T_ACT", "T_TAP", "T_CLICK" },
			"Farm", "My [loc:T_FARM]", "[platform:(Mobile=T_TAP, Default=T_CLICK)] here", "Tap", "Click"));
		Assert.Equal("My Farm", localization.GetString("T_MY"));
		Assert.Equal("Click here", localization.GetString("T_ACT"));

		// The French table has only T_FARM. T_MY therefore falls back to the English text "My
		// [loc:T_FARM]", whose nested key then resolves in French, giving "My Ferme". A key
		// missing from every language yields "[Undefined]".
		localization.LoadLocalizationData(Strings("fr", new[] { "T_FARM" }, "Ferme"));
		localization.SetLanguage("fr");
		Assert.Equal("My Ferme", localization.GetString("T_MY"));
		Assert.Equal("[Undefined]", localization.GetString("T_NONE"));
	}

	[Fact]
	public void PlayerPassesTestAndTestOutputFromItsCommandLine()
	{
		// A fresh temp folder per run keeps the script, the output and the player's persistent
		// data apart from other runs.
		string dir = Path.Combine(Path.GetTempPath(), "game-cli-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		string script = Path.Combine(dir, "a.txt"), output = Path.Combine(dir, "b.txt");
		File.WriteAllText(script, "wait TitleState\nprint GameStateMachine.StateName\n");
		var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
		foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Player.dll"), "+test", script, "+test_output", output })
			start.ArgumentList.Add(arg);
		start.Environment["UNITY_LOG"] = "0";
		start.Environment["PERSISTENT_DATA_PATH"] = dir;
		using (Process player = Process.Start(start))
		{
			// Standard output is redirected, so it is drained before WaitForExit; a full pipe
			// buffer would otherwise block the child and the wait would time out.
			player.StandardOutput.ReadToEnd();
			Assert.True(player.WaitForExit(60000));
			Assert.Equal(0, player.ExitCode);
		}
		// The check reads the second line of the output file, which holds the printed state name.
		Assert.Contains("TitleState", File.ReadAllLines(output)[1]);
	}

	[Fact]
	public void JsonSerializerWritesNestedRecordsWithLists()
	{
		var session = new DBLevelSession { LevelId = 2, Passed = true };
		session.CropCycles.Add(new DBCropCycle { Yield = 7, Issues = { new DBCropCycleIssue { IssueId = 3 } } });
		SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse(JsonSerializer.Serialize(session).ToString());
		Assert.Equal(2, json["LevelId"].AsInt);
		Assert.True(json["Passed"].AsBool);
		Assert.Equal(7, json["CropCycles"][0]["Yield"].AsInt);
		Assert.Equal(3, json["CropCycles"][0]["Issues"][0]["IssueId"].AsInt);
		// An empty list is still written, as an array with no elements, not left out.
		Assert.Equal(0, json["CropCycles"][0]["Controls"].Count);
	}

	[Fact]
	public void CsvParserReadsQuotedCellsAndSkipsComments()
	{
		string file = Path.GetTempFileName();
		// Cells are split on tabs and the first row is the header. A line starting with # is
		// skipped, and a quoted cell keeps the tab inside it, so row A has two cells.
		File.WriteAllText(file, "Key\tText\n# a comment\tline\nA\t\"one\ttwo\"\nB\tplain\n");
		CSVData data = CSVParser.Load(file);
		Assert.Equal(1, data.GetColumnIndex("Text"));
		Assert.Equal(2, data.Rows.Count);
		Assert.Equal(new[] { "A", "one\ttwo" }, data.Rows[0]);
		Assert.Equal(new[] { "B", "plain" }, data.Rows[1]);

		// A trailing tab adds no empty cell, and a last line without a newline still parses, with
		// its quotes removed.
		File.WriteAllText(file, "Key\tText\nA\tone\t\nB\t\"two\"");
		data = CSVParser.Load(file);
		Assert.Equal(new[] { "A", "one" }, data.Rows[0]);
		Assert.Equal(new[] { "B", "two" }, data.Rows[1]);
	}

	[Fact]
	public void WwwRequestPostsAFormKeepsItsCookiesAndRejectsAfterTheRetries()
	{
		Frames.Reset();
		// Binding port 0 makes the OS pick a free port, which is read and released so HttpListener
		// can take it.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		var listener = new HttpListener();
		listener.Prefixes.Add(url);
		listener.Start();
		string cookieSent = null;
		Task.Run(async () =>
		{
			while (listener.IsListening)
			{
				HttpListenerContext context = await listener.GetContextAsync();
				string body = new StreamReader(context.Request.InputStream).ReadToEnd();
				cookieSent = context.Request.Headers["Cookie"];
				// The cookie value itself contains '=', and the jar is expected to keep "sid=a=b"
				// whole and send it back on the next request to the same host.
				context.Response.AddHeader("Set-Cookie", "sid=a=b");
				byte[] reply = System.Text.Encoding.UTF8.GetBytes("got " + body);
				context.Response.OutputStream.Write(reply, 0, reply.Length);
				context.Response.Close();
			}
		});

		var jar = new CookieJar();
		var request = new WWWRequest(url + "login", jar);
		request.Add("name", "Ann Lee");
		object text = null;
		// The form is URL-encoded, so the space becomes '+' in the echoed body.
		request.Post().Then(v => { text = v; });
		TestScene.Run(3);
		Assert.Equal("got name=Ann+Lee", text);
		Assert.Equal("sid=a=b", jar.CookieString);
		new WWWRequest(url + "profile", jar).Get().Done();
		TestScene.Run(3);
		Assert.Equal("sid=a=b", cookieSent);
		listener.Stop();

		Exception error = null;
		// With the listener stopped, the request is expected to reject within 6 frames with the
		// retry message; this one has no jar.
		new WWWRequest(url + "login").Post().Catch(e => error = e);
		TestScene.Run(6);
		Assert.Equal("Request timed out after 3 retries", error.Message);
	}

	/// <summary>
	/// Builds an animation entry whose only active tween moves the object at path to (x, 0) on a
	/// linear curve; scale, rotation and alpha are turned off.
	/// </summary>
	static SimpleTweenAnimator.AnimationEntry Slide(string name, string path, float x)
	{
		var tween = new SimpleTweenData
		{
			PositionTween = new Vector2Tween { EndValue = new Vector2(x, 0), Curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)) },
			ScaleTween = new Vector2Tween { Active = false },
			RotationTween = new FloatTween { Active = false },
			AlphaTween = new FloatTween { Active = false },
		};
		var track = new SimpleTweenAnimationTrack { Tweens = new List<SimpleTweenData> { tween } };
		var asset = ScriptableObject.CreateInstance<SimpleTweenAsset>();
		Set(asset, "animationCollection", new SimpleTweenAnimationCollection
		{
			Animations = new List<SimpleTweenAnimation> { new SimpleTweenAnimation { ObjectPath = path, AnimationTack = track } }
		});
		return new SimpleTweenAnimator.AnimationEntry { Name = name, AnimationAsset = asset };
	}

	[Fact]
	public void SimpleTweenAnimatorPlaysNamedAnimationsOnTheirOwnTargets()
	{
		Frames.Reset();
		var panel = new GameObject("Panel");
		// The panel stays inactive until its animator is configured, so activation is what starts
		// the StartTweenName animation "In".
		panel.SetActive(false);
		panel.AddComponent<RectTransform>();
		var left = new GameObject("Left").AddComponent<RectTransform>();
		var right = new GameObject("Right").AddComponent<RectTransform>();
		left.SetParent(panel.transform);
		right.SetParent(panel.transform);
		var animator = panel.AddComponent<SimpleTweenAnimator>();
		Set(animator, "tweens", new[] { Slide("In", "Left", 100), Slide("Out", "Right", 50) });
		animator.StartTweenName = "In";
		animator.Loop = false;
		animator.OnComplete = new QuickEvent();
		panel.SetActive(true);

		TestScene.Run(15);
		// After 15 frames Left is between its start and end, so the tween is interpolating, not
		// jumping.
		Assert.InRange(left.anchoredPosition.x, 1f, 99f);
		TestScene.Run(20);
		Assert.Equal(new Vector2(100, 0), left.anchoredPosition);
		Assert.False(animator.IsPlaying);

		animator.PlayAnimationByName("Out");
		TestScene.Run(35);
		// "Out" moves only the object at its own path, Right; Left keeps the end position from
		// "In".
		Assert.Equal(new Vector2(50, 0), right.anchoredPosition);
		Assert.Equal(new Vector2(100, 0), left.anchoredPosition);
	}

	[Fact]
	public void SimpleTweenAnimatorAtItsDefaultsFindsNoAnimationWithoutThrowing()
	{
		Frames.Reset();
		var animator = new GameObject("Panel").AddComponent<SimpleTweenAnimator>();
		// With no entries configured, asking for the default start name finds nothing, and the
		// animator stays idle without an exception.
		animator.PlayAnimationByName(animator.StartTweenName);
		Assert.False(animator.IsPlaying);
	}

	[Fact]
	public void GameObjectPoolHandsOutAndTakesBackInstances()
	{
		Frames.Reset();
		var prefab = Resources.Load<GameObject>("Crops/Debris");
		GameObject first = GameObjectPool.Instance.Get(prefab);
		Assert.True(first.activeSelf);
		GameObjectPool.Instance.Release(first);
		Assert.False(first.activeSelf);
		// A released instance is handed out again, and once the pool is empty a new instance is
		// made.
		Assert.Same(first, GameObjectPool.Instance.Get(prefab));
		Assert.NotSame(first, GameObjectPool.Instance.Get(prefab));
	}

	[Fact]
	public void MeshBufferMergesMeshesWithOffsetIndices()
	{
		Frames.Reset();
		CachedMeshInfo quad = MeshDataCache.GetMesh(Resources.Load<GameObject>("Crops/PotatoStage0"));
		CachedMeshInfo cube = MeshDataCache.GetMesh(Resources.Load<GameObject>("Crops/Debris"));
		var buffer = new MeshBuffer();
		buffer.AddMesh(quad, new Vector3(2, 0, 0));
		buffer.AddMeshColor(cube, Vector3.zero, Color.red);
		var mesh = new Mesh();
		buffer.Write(mesh);
		// Merged counts add up. For example, with 4 quad vertices, the cube's first triangle index
		// 0 becomes 4 at the position just after the quad's triangles.
		Assert.Equal(quad.vertexCount + cube.vertexCount, mesh.vertexCount);
		Assert.Equal(quad.vertices[0] + new Vector3(2, 0, 0), mesh.vertices[0]);
		Assert.Equal(quad.vertexCount + cube.triangles[0], mesh.triangles[quad.triangles.Length]);
		// AddMesh gives white vertex colours, while AddMeshColor uses the colour passed in.
		Assert.Equal(Color.white, mesh.colors[0]);
		Assert.Equal(Color.red, mesh.colors[quad.vertexCount]);
	}

	[Fact]
	public void AudioManagerSkipsAClipWithinItsMinimumInterval()
	{
		Frames.Reset();
		var sound = ScriptableObject.CreateInstance<SoundResource>();
		sound.Path = "Audio/Click";
		sound.MinInterval = 0.5f;
		// Of the four plays, only the first and last are expected to sound. The second comes in
		// the same frame and the third 10 frames later, both inside the 0.5 s interval, while the
		// fourth comes 20 frames after the first.
		TestScene.Run(30);
		sound.Play();
		sound.Play();
		TestScene.Run(10);
		sound.Play();
		TestScene.Run(10);
		sound.Play();
		Assert.Equal(new[] { "Click", "Click" }, AudioManager.Instance.GetComponent<AudioSource>().Played);
	}

	[Fact]
	public void Vector2iEqualsAVector2WithTheSameCoordinates()
	{
		// Equality works across the two types by comparing x and y.
		Assert.True(new Vector2(3, 4) == new Vector2i(3, 4));
		Assert.True(new Vector2(3, 5) != new Vector2i(3, 4));
	}
}
