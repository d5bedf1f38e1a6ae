// The start: does the Unity player's part. It creates the main scene's objects that the game's code
// finds or that start it, wired as the scene wires them, then runs frames until the game quits. The
// command line reaches the game as it is (GameManager reads +test and +test_output).
using System;
using System.Reflection;
using System.Threading;
using ByteSheep.Events;
using Slash.Unity.DataBind.Core.Presentation;
using UnityEngine;
using UnityEngine.StandIn;

public static class Program
{
	/// <summary>
	/// Builds the scene, then steps frames until Frames.QuitRequested is set, and returns
	/// Frames.ExitCode. Without +test each frame is followed by a sleep; with +test frames run back
	/// to back unless the game sets a target frame rate.
	/// </summary>
	public static int Main(string[] args)
	{
		MainScene.Load();
		// +test anywhere among the arguments turns off real-time pacing, so a scripted run is not
		// slowed by sleeps.
		bool realTime = Array.IndexOf(args, "+test") < 0;
		while (!Frames.QuitRequested)
		{
			FeedConsoleKeys();
			Frames.Step();
			if (realTime || Application.targetFrameRate > 0)
			{
				// A positive target frame rate wins; otherwise the rate comes from the step
				// length. For example, a TimeStep of 0.02 gives 50 fps and a sleep of 1000 / 50 =
				// 20 ms. The sleep does not subtract the time the step itself took.
				int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : (int)Math.Round(1f / Frames.TimeStep);
				Thread.Sleep(1000 / fps);
			}
		}
		return Frames.ExitCode;
	}

	/// <summary>
	/// Turns Escape and Tab presses at the console into queued key-down events for the game, and
	/// other keys are read and dropped. With redirected input it returns at once, since
	/// Console.KeyAvailable cannot be used then.
	/// </summary>
	static void FeedConsoleKeys()
	{
		if (Console.IsInputRedirected)
			return;
		// Drains every pending key before the frame, so several presses between frames all reach
		// the game.
		while (Console.KeyAvailable)
		{
			ConsoleKey key = Console.ReadKey(true).Key;
			if (key == ConsoleKey.Escape)
				Input.QueueKeyDown(KeyCode.Escape);
			else if (key == ConsoleKey.Tab)
				Input.QueueKeyDown(KeyCode.Tab);
		}
	}
}

/// <summary>The main scene's objects, as the scene file holds them.</summary>
public static class MainScene
{
	/// <summary>
	/// Each name is both a child object under Character and the AvatarOutfitRenderer field that
	/// gets that child's SpriteRenderer.
	/// </summary>
	static readonly string[] OutfitSlots = { "Head", "Body", "Arms", "Eyes", "Nose", "Mouth", "HeadTop", "Hair", "EyesOverlay", "FacialHair", "Shirt", "ShirtOverlay" };

	/// <summary>
	/// Objects that need fields set are made inactive and activated only after wiring, so their
	/// Awake and OnEnable already see those references. GameManager is wired to the camera
	/// controller and menu farm made before it. The splash comes last and moves the state machine
	/// to SplashState two seconds after it is enabled.
	/// </summary>
	public static void Load()
	{
		GameObject root = new GameObject("Root");

		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.tag = "MainCamera";
		Camera camera = cameraObject.AddComponent<Camera>();
		CameraController cameraController = cameraObject.AddComponent<CameraController>();

		GameObject sun = Inactive("Sun");
		sun.AddComponent<Light>();
		// Data is set by reflection because it is written to like a non-public serialized field.
		Set(sun.AddComponent<DayNightCycle>(), "Data", Resources.Load<TimeOfDayData>("Lighting/SunTimeOfDay"));
		sun.SetActive(true);

		new GameObject("CharacterOutfitGenerator").AddComponent<AvatarOutfitGenerator>();
		GameObject characterRenderer = Inactive("CharacterRenderer");
		GameObject character = Child(characterRenderer, "Character");
		AvatarOutfitRenderer outfitRenderer = character.AddComponent<AvatarOutfitRenderer>();
		foreach (string slot in OutfitSlots)
			Set(outfitRenderer, slot, Child(character, slot).AddComponent<SpriteRenderer>());
		characterRenderer.SetActive(true);

		GameObject bot = new GameObject("Bot");
		// The Bot starts disabled, so its Update, which starts the script, runs only once
		// GameManager enables it.
		bot.AddComponent<Bot>().enabled = false;

		GameObject menuFarm = Inactive("BackgroundMenuFarm");
		BackgroundMenuFarm backgroundFarm = menuFarm.AddComponent<BackgroundMenuFarm>();
		Transform tweenIn = new GameObject("MenuFarmIn").transform;
		Transform tweenOut = new GameObject("MenuFarmOut").transform;
		// MenuFarmIn stays at the origin and MenuFarmOut sits 20 units below it.
		tweenOut.position = new Vector3(0, -20, 0);
		Set(backgroundFarm, "TweenInPoint", tweenIn);
		Set(backgroundFarm, "TweenOutPoint", tweenOut);
		// A straight line from (0,0) to (1,1), so the tween moves at an even speed.
		Set(backgroundFarm, "TweenCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
		menuFarm.SetActive(true);

		GameObject gradientObject = Inactive("BackgroundGradient");
		// Parented to the camera so the gradient moves with it.
		gradientObject.transform.SetParent(cameraObject.transform);
		gradientObject.AddComponent<MeshFilter>();
		gradientObject.AddComponent<MeshRenderer>();
		BackgroundGradient gradient = gradientObject.AddComponent<BackgroundGradient>();
		gradient.Cam = camera;
		gradient.GradientMaterial = Resources.Load<Material>("Materials/BackgroundGradient");
		gradientObject.SetActive(true);

		GameObject managerObject = Inactive("GameManager");
		GameManager manager = managerObject.AddComponent<GameManager>();
		manager.Root = root.transform;
		manager.CameraController = cameraController;
		manager.BackgroundFarm = backgroundFarm;
		managerObject.SetActive(true);

		GameObject contextObject = new GameObject("RootContext");
		// Bot finds this object by the name RootContext to resolve its data binding paths.
		contextObject.AddComponent<ContextHolder>().Context = new RootContext();
		GameObject updaterObject = Inactive("StateMachineUpdater");
		updaterObject.transform.SetParent(contextObject.transform);
		StateMachineUpdater updater = updaterObject.AddComponent<StateMachineUpdater>();
		updater.Data = new DataBinding { Path = "GameStateMachine" };
		updaterObject.SetActive(true);

		GameObject logoSplash = Inactive("LogoSplash");
		DelayedTrigger splashTrigger = logoSplash.AddComponent<DelayedTrigger>();
		splashTrigger.DelayTime = 2f;
		splashTrigger.TriggerOnEnable = true;
		splashTrigger.OnComplete = new QuickEvent();
		// The closure captures updater and uses it when the trigger fires.
		splashTrigger.OnComplete.AddListener(() => updater.TransitionTo("SplashState"));
		logoSplash.SetActive(true);
	}

	static GameObject Inactive(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go;
	}

	/// <summary>Sets a serialized field, as the scene file does for private [SerializeField] fields.</summary>
	static void Set(object component, string field, object value)
	{
		// GetField returns null when the type has no instance field of that name, so SetValue then
		// throws and a renamed field stops Load.
		component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
	}
}
