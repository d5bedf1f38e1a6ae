/*
 * Holds the data-binding state for one tutorial dialog. It subscribes to tutorial state changes
 * when constructed and sets IsOpen only while the tutorial is active on RequiredStep. NextStep
 * forwards to the tutorial.
 */
using UnityEngine;
using Slash.Unity.DataBind.Core.Data;

public class TutorialStateDialogContext : Context {
    public TutorialStep RequiredStep;

    /// <summary>
    /// Indicates whether the dialog is open.
    /// </summary>
    private readonly Property<bool> isOpenProperty = new Property<bool>();

    public bool IsOpen {
        get { return this.isOpenProperty.Value; }
        set { this.isOpenProperty.Value = value; }
    }

    public TutorialStateDialogContext() {
        // GameStateMachine.Instance must already exist when the context is constructed.
        GameStateMachine.Instance.Tutorial.StateChanged += Tutorial_StateChanged;
    }

    /// <summary>
    /// IsOpen is recomputed only here, so it stays at its default of false until the tutorial
    /// raises its next state change.
    /// </summary>
    private void Tutorial_StateChanged(TutorialContext sender) {
        if (!sender.IsActive) {
            IsOpen = false;
        } else {
            IsOpen = sender.CurrentStep == RequiredStep;
        }
    }

    public void NextStep() {
        GameStateMachine.Instance.Tutorial.NextStep();
    }
}
