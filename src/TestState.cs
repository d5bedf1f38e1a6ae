using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Foundation.Providers;
using UnityEngine;

/*
    This is the state class that is referenced in the GameStatemachine class.
    It has a bindingcontext, which is bound to the screen.
*/
public class TestState : DynamicState
{
    /// <summary>
    /// A single context per state instance, so values set on it persist while the state is
    /// re-entered.
    /// </summary>
    private TestStateContext bindingContext = new TestStateContext();

    public override Context Context
    {
        get { return this.bindingContext; }
    }
}

public class TestStateContext : DynamicStateContext
{
    /// <summary>
    /// Screens bound to Test show "Hello world" until something assigns a new value.
    /// </summary>
    private readonly Property<string> testProperty = new Property<string>("Hello world");

    public string Test
    {
        get { return this.testProperty.Value; }
        set { this.testProperty.Value = value; }
    }
}
