using Slash.Unity.DataBind.Core.Data;

/// <summary>
/// Completion dialog for a whole level; Level and IsUnlocked (a level depending on it was
/// unlocked) must be set before Show.
/// </summary>
public class LevelCompleteDialog : Context
{
	#region Databound Properties

	private readonly Property<bool> isOpenProperty = new Property<bool>();
	private readonly Property<bool> isSavingProperty = new Property<bool>();
	private readonly Property<LevelInfoContext> levelProperty = new Property<LevelInfoContext>();
	private readonly Property<bool> isUnlockedProperty = new Property<bool>();

	public bool IsOpen
	{
		get { return this.isOpenProperty.Value; }
		set { this.isOpenProperty.Value = value; }
	}

	public bool IsSaving
	{
		get { return this.isSavingProperty.Value; }
		set { this.isSavingProperty.Value = value; }
	}

	public LevelInfoContext Level
	{
		get { return this.levelProperty.Value; }
		set { this.levelProperty.Value = value; }
	}

	public bool IsUnlocked
	{
		get { return this.isUnlockedProperty.Value; }
		set { this.isUnlockedProperty.Value = value; }
	}

	#endregion

	#region Methods

	/// <summary>
	/// As RegionPassedDialog: the level's achievement is unlocked, then the session is saved to the
	/// server unless playing offline.
	/// </summary>
	public void Show()
	{
		IsOpen = true;

		if (Level.LevelInfo.Achievement != null)
		{
			Level.LevelInfo.Achievement.Unlock();
		}

		if (GameStateMachine.Instance.Player.IsOfflineMode == false)
		{
			IsSaving = true;
			GameManager.Instance.SaveLevelSession()
			.Then((obj) =>
			{
				IsSaving = false;
			}, (ex) =>
			{
				IsSaving = false;
			});
		}
	}

	public void Close()
	{
		IsOpen = false;
	}

	#endregion
}
