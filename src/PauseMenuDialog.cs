/*
 * Bindable pause-menu context with an open flag, plus a leave-region action. Leaving first asks
 * for confirmation through the shared generic dialog, then goes back to region selection.
 */
using DalnoNor.Framework.Localization;
using Slash.Unity.DataBind.Core.Data;
using UnityEngine.SceneManagement;

public class PauseMenuDialog : Context
{
	private readonly Property<bool> isOpenProperty = new Property<bool>();

	public PauseMenuDialog()
	{
	}

	public bool IsOpen
	{
		get{ return this.isOpenProperty.Value; }
		set{ this.isOpenProperty.Value = value; }
	}

	public void Open()
	{
		this.IsOpen = true;
	}

	public void Close()
	{
		this.IsOpen = false;
	}

	public void LeaveRegion()
	{
		// The shared dialog is cleared before this content and its buttons are added; only the OK
		// button leads to LeaveRegion_OK.
		GameStateMachine.Instance.GenericDialogState.Clear()
			.SetContentLoc("DIALOG_CONTENT_LEAVE_REGION", "DIALOG_TITLE_LEAVE_REGION")
				.AddButton("OK", LeaveRegion_OK)
				.AddCancelButton()
				.Show();
	}

	void LeaveRegion_OK()
	{
		GameStateMachine.Instance.FarmSelectState.BackToRegionSelect();
	}
}
