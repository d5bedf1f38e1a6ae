/*
 * Holds player data for binding and rebuilds game progress from a loaded local save. It copies the
 * saved profile into the edit-profile state, clears all level locks, and marks each saved region
 * id complete. It then lets the levels recompute their state from those flags and writes the save
 * back out.
 */
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;


public class PlayerContext : Context
{
    /// <summary>
    /// Starts true, so code that checks it treats the player as offline until something clears it.
    /// </summary>
    public bool IsOfflineMode = true;
    private string uniqueId;

    public string UniqueID
    {
        get { return uniqueId; }
        set { this.uniqueId = value; }
    }

    public void OnSavedGameLoaded()
    {
        Debug.Log("OnSavedGameLoaded");

        LocalGameSave save = GameManager.Instance.LocalSave;

        GameStateMachine.Instance.EditProfileState.Email = save.Profile.Email;
        GameStateMachine.Instance.EditProfileState.Name = save.Profile.Name;
        GameStateMachine.Instance.EditProfileState.Location = save.Profile.Location;
        GameStateMachine.Instance.EditProfileState.Gender = save.Profile.Gender;
        GameStateMachine.Instance.EditProfileState.Company = save.Profile.Company;

        // mark passed levels
        GameManager.Instance.ResetLevelLocks();
        for (int i = 0; i < save.PassedRegionIds.Count; i++)
        {
            int passedId = save.PassedRegionIds[i];
            RegionInfoContext region = GameManager.Instance.GetRegionById(passedId);
            region.IsComplete = true;
        }

        // Run after every region flag is set, so each level sees its complete set of regions.
        GameManager.Instance.UpdateAllLevelStates();

        GameManager.Instance.LocalSave.Save();
    }
}
