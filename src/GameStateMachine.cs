/*
 * Data-bind Context that acts as the game-wide state hub. The constructor stores itself as
 * Instance, creates one StateMachine, registers every game state with it, and subscribes to
 * StateChanged so the current and previous state names and the active state's Context are kept in
 * bindable properties. Dialog, tutorial, hint and player contexts are fields created once, while
 * each per-state accessor casts that state's own Context. Callers drive it through TransitionTo
 * with an event id, and SetDialogOpen freezes name tracking while a dialog overlays the current
 * state.
 */
using DalnoNor.Framework;
using Slash.Unity.DataBind.Core.Data;
using System;
using System.Collections;
using UnityEngine;

public class GameStateMachine : Context
{
	/// <summary>
	/// Set in the constructor, so the most recently constructed machine is the one Instance
	/// returns.
	/// </summary>
	static GameStateMachine instance;
	/// <summary>
	/// Values live in Property&lt;T&gt; wrappers so data-bound views can observe changes through
	/// the Context.
	/// </summary>
	Property<StateMachine<GameStateMachine>> fsmProperty;
	Property<string> stateNameProperty = new Property<string>();
	Property<string> prevStateNameProperty = new Property<string>();
	Property<Context> currentStateProperty = new Property<Context>();
	Property<CropGrid> currentCropProperty = new Property<CropGrid>();
	Property<RegionInfoContext> currentRegionProperty = new Property<RegionInfoContext>();
	Property<int> worldIndexProperty = new Property<int>();
	/// <summary>
	/// Hints start enabled.
	/// </summary>
	Property<bool> hintsEnabledProperty = new Property<bool>(true);

	ControlSelectorContext controlSelector = new ControlSelectorContext();
	RedListDialog redListDialog = new RedListDialog();
	PauseMenuDialog pauseMenuDialog = new PauseMenuDialog();
	SettingsMenuStateContext settingsDialog = new SettingsMenuStateContext();
	RegionFailedDialog regionFailedDialog = new RegionFailedDialog();
	RegionPassedDialog regionPassedDialog = new RegionPassedDialog();
	LevelCompleteDialog levelCompleteDialog = new LevelCompleteDialog();
	GenericDialogStateContext genericDialogStateContext = new GenericDialogStateContext();
	TutorialContext tutorialContext = new TutorialContext();
	HintStateContext hintState = new HintStateContext();
	Property<bool> showFullScreenBlockerProperty = new Property<bool>();

	/// <summary>
	/// While true, StateChanged stops recording state names, so the names still point to the state
	/// under the dialog.
	/// </summary>
	bool isDialogOpen;
	/// <summary>
	/// Held until CloseFullScreenBlocker, which runs it once.
	/// </summary>
	Action fullScreenBlockerCloseCallback;

	PlayerContext playerContext = new PlayerContext();

	#region FSM States

	// Utilities
	PauseMenuState pauseMenuState;
	EndTurnState endTurnState;
	EndCycleState endCycleState;
	FarmIntroState farmIntroState;
	ControlSelectionDialogState controlSelectionDialogState;
	ControlViewDialogState controlViewDialogState;
	PostHarvestState postHarvestState;
	AdviceSummaryState adviceSummaryState;
	ApplyAdviceState applyAdviceState;

	// Main game state
	MainGameState mainGameState;
	FarmSelectState farmSelectState;
	UseToolState useToolState;
	MonitorState monitorState;

	SocialContext socialContext;

	LoginState loginState;
	RegisterState registerState;
	ForgotPasswordState forgotPasswordState;
	EditProfileState editProfileState;

	MainMenuState mainMenuState;
	RegionSelectState regionSelectState;
	LevelSelectState levelSelectState;
	FoundProblemState foundProblemState;
	ViewProblemsState viewProblemsState;

	TitleState titleState;
	LogoSplashState logoSplashState;
	SplashState splashState;
	MainSettingsMenuState mainSettingsMenuState;

	#endregion

	public GameStateMachine()
	{
		instance = this;

		fsmProperty = new Property<StateMachine<GameStateMachine>>(new StateMachine<GameStateMachine>(this));

		// Example: moving from FarmSelectState to UseToolState with no dialog open gives
		// PrevStateName FarmSelectState and StateName UseToolState. During a dialog both names
		// stay unchanged, but CurrentState still tracks the new state's Context.
		fsmProperty.Value.StateChanged += delegate(string newStateName)
		{
			if (!isDialogOpen)
			{
				prevStateNameProperty.Value = stateNameProperty.Value;
				stateNameProperty.Value = newStateName;
			}
			currentStateProperty.Value = (fsmProperty.Value.CurrentState as GameStateBase).Context;
		};

		currentCropProperty = new Property<CropGrid>();

		socialContext = new SocialContext();

		#region Register States

		// Only LogoSplashState is registered with true; all other states use the default argument.
		logoSplashState = fsmProperty.Value.RegisterState<LogoSplashState>(true);
		splashState = fsmProperty.Value.RegisterState<SplashState>();
		titleState = fsmProperty.Value.RegisterState<TitleState>();
		loginState = fsmProperty.Value.RegisterState<LoginState>();
		registerState = fsmProperty.Value.RegisterState<RegisterState>();
		forgotPasswordState = fsmProperty.Value.RegisterState<ForgotPasswordState>();
		editProfileState = fsmProperty.Value.RegisterState<EditProfileState>();
		applyAdviceState = fsmProperty.Value.RegisterState<ApplyAdviceState>();
		pauseMenuState = fsmProperty.Value.RegisterState<PauseMenuState>();
		adviceSummaryState = fsmProperty.Value.RegisterState<AdviceSummaryState>();
		postHarvestState = fsmProperty.Value.RegisterState<PostHarvestState>();
		farmIntroState = fsmProperty.Value.RegisterState<FarmIntroState>();

		mainMenuState = fsmProperty.Value.RegisterState<MainMenuState>();
		levelSelectState = fsmProperty.Value.RegisterState<LevelSelectState>();
		regionSelectState = fsmProperty.Value.RegisterState<RegionSelectState>();

		mainGameState = fsmProperty.Value.RegisterState<MainGameState>();

		mainSettingsMenuState = fsmProperty.Value.RegisterState<MainSettingsMenuState>();

		farmSelectState = fsmProperty.Value.RegisterState<FarmSelectState>();
		useToolState = fsmProperty.Value.RegisterState<UseToolState>();

		monitorState = fsmProperty.Value.RegisterState<MonitorState>();

		endTurnState = fsmProperty.Value.RegisterState<EndTurnState>();
		endCycleState = fsmProperty.Value.RegisterState<EndCycleState>();

		foundProblemState = fsmProperty.Value.RegisterState<FoundProblemState>();
		viewProblemsState = fsmProperty.Value.RegisterState<ViewProblemsState>();

		controlSelectionDialogState = fsmProperty.Value.RegisterState<ControlSelectionDialogState>();
		controlViewDialogState = fsmProperty.Value.RegisterState<ControlViewDialogState>();

		#endregion
	}

	public static GameStateMachine Instance
	{
		get
		{
			return instance;
		}
	}

	/// <summary>
	/// Bindable index into the worlds; nothing in this class reads it.
	/// </summary>
	public int WorldIndex
	{
		get { return worldIndexProperty.Value; }
		set { worldIndexProperty.Value = value; }
	}

	public bool HintsEnabled
	{
		get { return hintsEnabledProperty.Value; }
		set { hintsEnabledProperty.Value = value; }
	}
	public void ToggleHints()
	{
		HintsEnabled = !HintsEnabled;
	}

	public ControlSelectorContext ControlSelector
	{
		// Each dialog-style getter returns the single instance created with this machine, so
		// callers all share the same context object.
		get { return controlSelector; }
	}

	public RedListDialog RedListDialog
	{
		get { return redListDialog; }
	}

	public PauseMenuDialog PauseMenuDialog
	{
		get { return pauseMenuDialog; }
	}

	public SettingsMenuStateContext SettingsDialog
	{
		get { return settingsDialog; }
	}

	public RegionFailedDialog RegionFailedDialog
	{
		get { return regionFailedDialog; }
	}

	public RegionPassedDialog RegionPassedDialog
	{
		get { return regionPassedDialog; }
	}

	public LevelCompleteDialog LevelCompleteDialog
	{
		get { return levelCompleteDialog; }
	}

	public GenericDialogStateContext GenericDialogState
	{
		get { return genericDialogStateContext; }
	}

	public TutorialContext Tutorial
	{
		get { return tutorialContext; }
	}

	public HintStateContext HintState
	{
		get { return hintState; }
	}

	public bool ShowFullScreenBlocker
	{
		get { return showFullScreenBlockerProperty.Value; }
		set { showFullScreenBlockerProperty.Value = value; }
	}

	public FarmIntroStateContext FarmIntroState
	{
		// These accessors use "as", so they yield null if the state's Context is not of the
		// expected type. GameStateBase.Context returns null unless the state overrides it.
		get { return farmIntroState.Context as FarmIntroStateContext; }
	}

	public ControlSelectionDialogStateContext ControlSelectionDialogState
	{
		get { return controlSelectionDialogState.Context as ControlSelectionDialogStateContext; }
	}

	public ControlViewDialogStateContext ControlViewDialogState
	{
		get { return controlViewDialogState.Context as ControlViewDialogStateContext; }
	}

	public PostHarvestStateContext PostHarvestState
	{
		get { return postHarvestState.Context as PostHarvestStateContext; }
	}

	public AdviceSummaryStateContext AdviceSummaryState
	{
		get { return adviceSummaryState.Context as AdviceSummaryStateContext; }
	}

	public ApplyAdviceStateContext ApplyAdviceState
	{
		get { return applyAdviceState.Context as ApplyAdviceStateContext; }
	}

	public MainGameStateContext MainGameState
	{
		get { return mainGameState.Context as MainGameStateContext; }
	}

	public FarmSelectStateContext FarmSelectState
	{
		get { return farmSelectState.Context as FarmSelectStateContext; }
	}

	public UseToolStateContext UseToolState
	{
		get { return useToolState.Context as UseToolStateContext; }
	}

	public MonitorStateContext MonitorState
	{
		get { return monitorState.Context as MonitorStateContext; }
	}

	public SocialContext Social
	{
		get { return socialContext; }
	}

	public LoginStateContext LoginState
	{
		get { return loginState.Context as LoginStateContext; }
	}

	public RegisterStateContext RegisterState
	{
		get { return registerState.Context as RegisterStateContext; }
	}

	public EditProfileStateContext EditProfileState
	{
		get { return editProfileState.Context as EditProfileStateContext; }
	}

	public MainMenuStateContext MainMenuState
	{
		get { return mainMenuState.Context as MainMenuStateContext; }
	}

	public RegionSelectStateContext RegionSelectState
	{
		get { return regionSelectState.Context as RegionSelectStateContext; }
	}

	public LevelSelectStateContext LevelSelectState
	{
		get { return levelSelectState.Context as LevelSelectStateContext; }
	}

	public FoundProblemStateContext FoundProblemState
	{
		get { return foundProblemState.Context as FoundProblemStateContext; }
	}

	public FoundProblemStateContext ViewProblemsState
	{
		get { return viewProblemsState.Context as FoundProblemStateContext; }
	}

	public TitleStateContext TitleState
	{
		get { return titleState.Context as TitleStateContext; }
	}

	public SplashStateContext SplashState
	{
		get { return splashState.Context as SplashStateContext; }
	}
	public MainSettingsMenuStateContext MainSettingsMenu
	{
		get { return mainSettingsMenuState.Context as MainSettingsMenuStateContext; }
	}

	public string StateName
	{
		get { return stateNameProperty.Value; }
	}

	public string PrevStateName
	{
		get { return prevStateNameProperty.Value; }
	}

	/// <summary>
	/// The StateChanged handler was subscribed on the machine built in the constructor. A machine
	/// assigned here does not update StateName, PrevStateName or CurrentState through that handler.
	/// </summary>
	public StateMachine<GameStateMachine> Fsm
	{
		get { return fsmProperty.Value; }
		set { fsmProperty.Value = value; }
	}

	public Context CurrentState
	{
		get { return currentStateProperty.Value; }
	}

	public CropGrid CurrentCrop
	{
		get { return currentCropProperty.Value; }
		set { currentCropProperty.Value = value; }
	}

	public RegionInfoContext CurrentRegion
	{
		get { return currentRegionProperty.Value; }
		set { currentRegionProperty.Value = value; }
	}

	public PlayerContext Player
	{
		get
		{
			return playerContext;
		}
	}

	/// <summary>
	/// The id goes straight to StateMachine.Transition. Callers pass state class names such as
	/// "TitleState".
	/// </summary>
	public void TransitionTo(string eventId)
	{
		fsmProperty.Value.Transition(eventId);
	}

	public void TransitionToPrevious()
	{
		// Uses the previous state's name as the transition id. If the name is recorded, a second
		// call returns to the state just left: from A to B, TransitionToPrevious goes to A, and
		// again goes to B.
		fsmProperty.Value.Transition(prevStateNameProperty.Value);
	}

	public bool IsDialogOpen
	{
		get
		{
			return isDialogOpen;
		}
	}

	/// <summary>
	/// Opening sets StateName to "DIALOG" without touching PrevStateName. Closing reads the name
	/// back from the FSM, so transitions made while the dialog was open are reflected.
	/// </summary>
	public void SetDialogOpen(bool isOpen)
	{
		isDialogOpen = isOpen;
		if (isOpen)
		{
			stateNameProperty.Value = "DIALOG";
		}
		else
		{
			stateNameProperty.Value = fsmProperty.Value.GetCurrentStateName();
		}
	}

	public void OpenFullScreenBlocker(Action closeCallback)
	{
		fullScreenBlockerCloseCallback = closeCallback;
		ShowFullScreenBlocker = true;
	}
	public void CloseFullScreenBlocker()
	{
		// A null callback is allowed. Clearing it after the call means repeated closes do not run
		// it twice.
		if (fullScreenBlockerCloseCallback != null)
		{
			fullScreenBlockerCloseCallback();
			fullScreenBlockerCloseCallback = null;
		}
		ShowFullScreenBlocker = false;
	}

	/// <summary>
	/// Steps the FSM's enumerator once per frame and discards what it yields. Nested waits such as
	/// WaitForSeconds are not honoured; each step takes exactly one frame.
	/// </summary>
	public IEnumerator TransitionToYield(string eventId)
	{
		IEnumerator it = fsmProperty.Value.TransitionYield(eventId);
		while (it.MoveNext())
		{
			yield return null;
		}
	}

	public void ShowControlCardForInfo(CropControlInfo control)
	{
		// The control is set before the transition, so the view state already holds it when
		// entered.
		this.ControlViewDialogState.SetControl(control);
		this.TransitionTo("ControlViewDialogState");
	}

	public void ShowControlCardForInstance(ControlInstance control)
	{
		// Uses the instance's Info, so it shows the same card as ShowControlCardForInfo would for
		// that info.
		this.ControlViewDialogState.SetControl(control.Info);
		this.TransitionTo("ControlViewDialogState");
	}

	public void ShowHint(string text)
	{
		// Text is assigned before opening, so the hint never appears with stale text.
		this.HintState.HintText = text;
		this.HintState.IsOpen = true;
	}
}
