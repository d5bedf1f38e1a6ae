/*
 * Asset holding an array of tutorial steps, empty by default.
 */
using UnityEngine;

public class TutorialStepCollection : ScriptableObject {
    public TutorialStep[] Steps = new TutorialStep[0];
}
