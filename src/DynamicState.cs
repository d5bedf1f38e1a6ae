/// <summary>
/// Base for states that are not registered up front (see TestState); it adds nothing to
/// GameStateBase.
/// </summary>
public class DynamicState : GameStateBase
{
}
