/*
 * Data-binding context for the monitor state; its Done action moves the state machine to
 * MainGameState.
 */
using Slash.Unity.DataBind.Core.Data;

public class MonitorStateContext : Context
{
	private MonitorState state;

	public MonitorStateContext(MonitorState state)
	{
		this.state = state;
	}

	public void Done()
	{
		state.StateMachine.TransitionTo("MainGameState");
	}
}
