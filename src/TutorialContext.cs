using Slash.Unity.DataBind.Core.Data;

/// <summary>
/// Runs a region's tutorial one step at a time. CurrentStep is set while the tutorial is active
/// and null otherwise; StateChanged is raised on start, on each step and when it ends.
/// </summary>
public class TutorialContext : Context
{
	public delegate void StateChangedHandler(TutorialContext sender);
	public event StateChangedHandler StateChanged;

	private readonly Property<bool> isActiveProperty = new Property<bool>();
	private readonly Property<TutorialStep> currentStepProperty = new Property<TutorialStep>();

	private TutorialStepCollection tutorial;
	private int stepIndex;

	public bool IsActive
	{
		get { return this.isActiveProperty.Value; }
		set { this.isActiveProperty.Value = value; }
	}

	public TutorialStep CurrentStep
	{
		get { return this.currentStepProperty.Value; }
		set { this.currentStepProperty.Value = value; }
	}

	public void StartTutorial(TutorialStepCollection tutorial)
	{
		this.tutorial = tutorial;
		SetStep(0);
	}

	/// <summary>
	/// Past the last step the tutorial ends.
	/// </summary>
	public void NextStep()
	{
		if (!IsActive)
		{
			return;
		}
		SetStep(this.stepIndex + 1);
	}

	public void QuitTutorial()
	{
		SetStep(-1);
	}

	private void SetStep(int index)
	{
		if (this.tutorial == null || index < 0 || index >= this.tutorial.Steps.Length)
		{
			this.tutorial = null;
			this.stepIndex = -1;
			CurrentStep = null;
			IsActive = false;
		}
		else
		{
			this.stepIndex = index;
			CurrentStep = this.tutorial.Steps[index];
			IsActive = true;
		}

		if (StateChanged != null)
		{
			StateChanged(this);
		}
	}
}
