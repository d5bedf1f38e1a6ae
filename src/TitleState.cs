using System.Collections;
using Slash.Unity.DataBind.Core.Data;

/*
    This is the state class that is referenced in the GameStatemachine class.
    It has a bindingcontext, which is bound to the screen.
*/
public class TitleState : GameStateBase
{
    private TitleStateContext bindingContext = new TitleStateContext();

    public override Context Context
    {
        get { return this.bindingContext; }
    }

    public override IEnumerator OnEnter(string prevState)
    {
        // Title music starts before the base entry routine runs.
        GameSoundsData.Instance.MenusMusic.PlayAsMusic();
        // The base coroutine is returned rather than iterated, so the state machine is the one
        // that drives it.
        return base.OnEnter(prevState);
    }
}

public class TitleStateContext : Context
{
}
