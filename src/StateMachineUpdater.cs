/*
 * Receives a GameStateMachine through a data-binding setter and steps its Fsm from Unity's Update
 * and FixedUpdate, doing nothing until a value is bound.
 */
using Slash.Unity.DataBind.Foundation.Setters;

public class StateMachineUpdater : SingleSetter<GameStateMachine>
{
    private GameStateMachine stateMachine;

    protected override void OnValueChanged(GameStateMachine newValue)
    {
        this.stateMachine = newValue;
    }

    private void Update()
    {
        if (this.stateMachine == null)
            return;
        this.stateMachine.Fsm.Update();

    }

    private void FixedUpdate() {
        if (this.stateMachine == null)
            return;
        this.stateMachine.Fsm.FixedUpdate();
    }

    public void TransitionTo(string state)
    {
        // Unlike the update methods, this has no null guard, so a state machine must already be
        // bound.
        this.stateMachine.TransitionTo(state);
    }
}
