/*
 * Exposes to data binding whether the tutorial's current step is one of Steps. Value is computed
 * on demand. Start subscribes to tutorial state changes, each of which pushes the recomputed value
 * through OnValueChanged, and OnDestroy unsubscribes.
 */
using System.Linq;
using UnityEngine;
using Slash.Unity.DataBind.Core.Presentation;

[AddComponentMenu("DalnoNor/Tutorial/Checks/[DB] TutorialStepCheck")]
public class TutorialStepCheck : DataProvider {
    private bool value;

    public TutorialStep[] Steps = new TutorialStep[0];

    public override object Value {
        get {
            // Returns false instead of throwing when there is no state machine or tutorial.
            if (GameStateMachine.Instance == null || GameStateMachine.Instance.Tutorial == null) {
                return false;
            } else {
                return Steps.Contains(GameStateMachine.Instance.Tutorial.CurrentStep);
            }
        }
    }

    /// <summary>
    /// Unlike Value, this dereferences Instance and Tutorial without a null check, so both must
    /// exist before Start runs.
    /// </summary>
    protected override void Start() {
        GameStateMachine.Instance.Tutorial.StateChanged += Tutorial_StateChanged;
        base.Start();
    }

    private void OnDestroy() {
        // The guard lets the component be destroyed after the state machine has gone.
        if (GameStateMachine.Instance != null) {
            GameStateMachine.Instance.Tutorial.StateChanged -= Tutorial_StateChanged;
        }
    }

    private void Tutorial_StateChanged(TutorialContext sender) {
        UpdateValue();
    }

    protected override void UpdateValue() {
        OnValueChanged(Value);
    }
}
