/*
 * Settings menu game state whose only role is to supply a MainSettingsMenuStateContext for data
 * binding.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainSettingsMenuState : GameStateBase
{
    private MainSettingsMenuStateContext bindingContext = new MainSettingsMenuStateContext();

    public override Slash.Unity.DataBind.Core.Data.Context Context
    {
        get
        {
            return this.bindingContext;
        }
    }
}
