/*
 * Advances the tutorial when Trigger is called, but only while the tutorial is active and on
 * RequiredStep; any other call does nothing.
 */
using UnityEngine;

public class TutorialStepTrigger : MonoBehaviour {

    public TutorialStep RequiredStep;

    public void Trigger() {
        TutorialContext tutorialContext = GameStateMachine.Instance.Tutorial;
        if (tutorialContext.IsActive && tutorialContext.CurrentStep == RequiredStep) {
            tutorialContext.NextStep();
        }
    }

}
