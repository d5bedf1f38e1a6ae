/*
 * Main menu game state whose only role is to supply a MainMenuStateContext as its data-binding
 * context.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuState : GameStateBase
{

    private MainMenuStateContext bindingContext = new MainMenuStateContext();

    public override Slash.Unity.DataBind.Core.Data.Context Context
    {
        get
        {
            return this.bindingContext;
        }
    }
}
