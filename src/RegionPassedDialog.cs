/*
 * Bindable dialog shown after a region is passed. Show opens it and unlocks the region's
 * achievement, if it has one. Unless the player is offline, Show also saves the level session,
 * keeping IsSaving true until the save resolves or fails. Close hides the dialog and, when
 * IsUnlocked is set, announces the region's unlockable crops through the generic dialog. Region
 * must be assigned before either method runs, since both read it without a null check.
 */
using UnityEngine;
using DalnoNor.Framework.Localization;
using Slash.Unity.DataBind.Core.Data;

public class RegionPassedDialog:Context
{
	#region Databound Properties

	private readonly Property<bool> isOpenProperty = new Property<bool>();
	private readonly Property<bool> isSavingProperty = new Property<bool>();
	private readonly Property<RegionInfoContext> regionProperty = new Property<RegionInfoContext>();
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

	public RegionInfoContext Region {
		get { return this.regionProperty.Value; }
		set { this.regionProperty.Value = value; }
	}

	public bool IsUnlocked {
		get { return this.isUnlockedProperty.Value; }
		set { this.isUnlockedProperty.Value = value; }
	}

	#endregion
	
	#region Methods
	
	public RegionPassedDialog()
	{
	}

	public void Show()
	{
		IsOpen = true;

		if (Region.RegionInfo.Achievement != null)
		{
			Region.RegionInfo.Achievement.Unlock();
		}

		// Do not save progress if we are on OFFLINE mode.
		if (GameStateMachine.Instance.Player.IsOfflineMode == false)
		{
			IsSaving = true;
			// Save the session (any achievements unlocked during this session will be saved here)
			GameManager.Instance.SaveLevelSession()
			.Then((obj) =>
			{
				IsSaving = false;
			}, (ex) =>
			{
				// The failure path clears the flag too, so a failed save does not leave the saving
				// state on.
				IsSaving = false;
			});
		}
	}

	public void Close()
	{
		IsOpen = false;

		// Show a message about unlocked items
		if (IsUnlocked)
		{
			if (Region.RegionInfo.UnlockableCropTypes.Length > 0)
			{
				// Joins crop names with ", " and skips the separator after the last one, so crops
				// A and B give "A, B".
				string cropsUnlocked = string.Empty;
				for (int i = 0; i < Region.RegionInfo.UnlockableCropTypes.Length; i++)
				{
					CropTileInfo info = Region.RegionInfo.UnlockableCropTypes[i];
					cropsUnlocked += info.Name;

					if (i < Region.RegionInfo.UnlockableCropTypes.Length - 1)
					{
						cropsUnlocked += ", ";
					}
				}

				// The joined list fills the localized content format, and the dialog gets a single
				// OK button.
				GameStateMachine.Instance.GenericDialogState.Clear()
					.SetContent(LocalizationManager.Get().GetFormatted("DIALOG_CONTENT_UNLOCKED_CROPS", cropsUnlocked),
						LocalizationManager.Get().GetString("DIALOG_TITLE_UNLOCKED_CROPS"))
					.AddButton("OK")
					.Show();
			}
		}

	}

	#endregion
}
