/*
 * Snaps ObjectToMove onto Target while the bound tutorial step equals RequiredStep. OnValueChanged
 * records the step and snaps at once, and Update re-snaps each frame whenever the two positions
 * differ, so the object follows a moving target.
 */
using UnityEngine;
using Slash.Unity.DataBind.Foundation.Setters;

[AddComponentMenu("Data Bind/[DB] Tutorial Object Position Setter")]
public class TutorialObjectPositionSetter : SingleSetter<TutorialStep> {
    public TutorialStep RequiredStep;

    public Transform ObjectToMove;
    public Transform Target;

    private TutorialStep currentValue;

    protected override void OnValueChanged(TutorialStep newValue) {
        currentValue = newValue;
        if (newValue == RequiredStep) {
            ObjectToMove.transform.position = Target.transform.position;
        }
    }

    private void Update() {
        // The null check means an unset step never matches here, even when RequiredStep is also
        // unassigned, although OnValueChanged still snaps once in that case.
        if (currentValue != null && currentValue == RequiredStep && ObjectToMove.transform.position != Target.transform.position) {
            ObjectToMove.transform.position = Target.transform.position;
        }
    }
}
