/*
 * On Start, creates a fresh dialog context, installs it on this object's ContextHolder, and copies
 * the inspector's RequiredStep into that context.
 */
using UnityEngine;
using Slash.Unity.DataBind.Core.Presentation;

public class TutorialStateDialog : MonoBehaviour {
    public TutorialStep RequiredStep;

    private void Start() {
        ContextHolder contextHolder = GetComponent<ContextHolder>();
        TutorialStateDialogContext context = new TutorialStateDialogContext();
        contextHolder.Context = context;
        context.RequiredStep = RequiredStep;
    }


}
