/*
 * Bindable state for the region-failed dialog: whether it is open, whether a save is running, and
 * which region failed. Its actions close the dialog and either restart the region or leave for a
 * named state.
 */
using Slash.Unity.DataBind.Core.Data;

public class RegionFailedDialog : Context
{
    private readonly Property<bool> isOpenProperty = new Property<bool>();
    private readonly Property<bool> isSavingProperty = new Property<bool>();
    private readonly Property<RegionInfoContext> regionProperty = new Property<RegionInfoContext>();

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

    public RegionInfoContext Region
    {
        get { return this.regionProperty.Value; }
        set { this.regionProperty.Value = value; }
    }

    /// <summary>
    /// Saving is shown until the level session save finishes; the dialog opens right away. Offline,
    /// nothing is uploaded.
    /// </summary>
    public void Show()
    {
        IsOpen = true;
        if (GameStateMachine.Instance.Player.IsOfflineMode == false)
        {
            IsSaving = true;
            // IsSaving is cleared whether the save succeeds or fails, so the saving display cannot
            // stay on.
            GameManager.Instance.SaveLevelSession().Then((obj) => { IsSaving = false; }, (ex) => { IsSaving = false; });
        }
    }

    public void Close()
    {
        IsOpen = false;
    }

    public void Restart()
    {
        // The dialog is closed before the region restarts, so it is not left open over the new
        // run.
        Close();
        GameManager.Instance.RestartRegion();
    }

    public void QuitToState(string state)
    {
        // The worlds are destroyed before the transition, so the target state starts without the
        // failed region's worlds.
        WorldsManager.Instance.DestroyAllWorlds();
        Close();
        GameStateMachine.Instance.TransitionTo(state);
    }
}
