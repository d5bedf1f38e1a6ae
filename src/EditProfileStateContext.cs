/*
 * Binding context for a profile form, with each field held in a Property so bound views follow its
 * changes. Save copies the fields into a DBUserProfile and sets IsSaving while the server request
 * runs. On success it moves the game state machine to the given state; on failure it clears
 * IsSaving and puts the error message into Status.
 */
using UnityEngine;
using Slash.Unity.DataBind.Core.Data;

public class EditProfileStateContext : Context
{
    /// <summary>
    /// True from the start of Save until the request succeeds or fails.
    /// </summary>
    private readonly Property<bool> isSavingProperty = new Property<bool>();

    public bool IsSaving
    {
        get => isSavingProperty.Value;
        set => isSavingProperty.Value = value;
    }
    
    private readonly Property<string> statusProperty = new Property<string>();
    public string Status
    {
        get => statusProperty.Value;
        set => statusProperty.Value = value;
    }
    
    private readonly Property<string> emailProperty = new Property<string>();
    public string Email
    {
        get => emailProperty.Value;
        set => emailProperty.Value = value;
    }
    
    private readonly Property<string> nameProperty = new Property<string>();
    public string Name
    {
        get => nameProperty.Value;
        set => nameProperty.Value = value;
    }
    
    private readonly Property<string> companyProperty = new Property<string>();
    public string Company
    {
        get => companyProperty.Value;
        set => companyProperty.Value = value;
    }
    
    private readonly Property<string> genderProperty = new Property<string>();
    public string Gender
    {
        get => genderProperty.Value;
        set => genderProperty.Value = value;
    }
    
    private readonly Property<string> locationProperty = new Property<string>();
    public string Location
    {
        get => locationProperty.Value;
        set => locationProperty.Value = value;
    }

    public void Save(string redirectState)
    { 
        DBUserProfile profile = new DBUserProfile();
        // Unfilled fields are sent as empty strings rather than null.
        profile.Email = this.Email ?? string.Empty;
        profile.Name = this.Name ?? string.Empty;
        profile.Company = this.Company ?? string.Empty;
        profile.Gender = this.Gender ?? string.Empty;
        profile.Location = this.Location ?? string.Empty;

        IsSaving = true;
	    
        ServerAPI.Instance.SaveProfile(profile)
        .Then(result =>
        {
            IsSaving = false;
            GameStateMachine.Instance.TransitionTo(redirectState);
        })
        .Catch(ex =>
        {
            IsSaving = false;
            // Save never clears Status, so this message stays until something else overwrites it.
            Status = "Save failed: " + ex.Message;
            Debug.Log("Error: " + ex.Message);
        })
        .Done();
    }
}
