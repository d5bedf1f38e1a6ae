/*
 * Shows and hides Target from a bound bool, running a subclass's TransitionIn or TransitionOut
 * coroutine through CoroutineHelper. The first value received hides Target and marks it as out. A
 * true first value therefore plays the in transition. Changes that arrive during a transition are
 * ignored; when the transition ends, UpdateState reads the bound value again and starts the
 * opposite transition if the value has flipped.
 */
using System.Collections;
using Slash.Unity.DataBind.Foundation.Setters;
using UnityEngine;

public class UITransition : SingleSetter<bool>
{
    public GameObject Target;

    private bool hasSetup;

    private bool isTransitionedIn;

    private bool isTransitioning;

    private CanvasGroup canvasGroup;

    protected override void Awake()
    {
        this.canvasGroup = this.Target.GetComponent<CanvasGroup>();
        if (this.canvasGroup == null)
        {
            Debug.LogError("Target requires a CanvasGroup", this);
        }
    }

    private void Start()
    {
        this.AddBinding(this.Data);

        // When this component is not active and enabled at start, and StopWhenDisabled is off,
        // monitoring starts here so value changes still arrive.
        if (!this.StopWhenDisabled && !this.isMonitoringChanges && !this.isActiveAndEnabled)
        {
            this.StartMonitoringChanges();
        }
    }

    protected override void OnValueChanged(bool newValue)
    {
        if (!this.hasSetup)
        {
            this.isTransitionedIn = false;
            this.Target.SetActive(false);

            this.hasSetup = true;
        }

        this.UpdateState();
    }

    private void UpdateState()
    {
        // Leaves the change pending; the worker calls UpdateState again when its transition ends.
        if (this.isTransitioning)
        {
            return;
        }

        bool newValue = this.Data.GetValue<bool>();
        if (newValue != this.isTransitionedIn)
        {
            if (newValue)
            {
                this.Target.SetActive(true);
                // Target is activated before the in transition so its content can animate. The
                // coroutine is hosted on CoroutineHelper rather than on this component.
                CoroutineHelper.Instance.StartCoroutine(this.TransitionInWorker());
            }
            else
            {
                CoroutineHelper.Instance.StartCoroutine(this.TransitionOutWorker());
            }
        }
    }

    protected virtual IEnumerator TransitionInWorker()
    {
        this.isTransitioning = true;
        // Input is blocked for the whole transition. It is restored only after an in transition.
        this.canvasGroup.interactable = false;

        yield return this.TransitionIn();

        this.canvasGroup.interactable = true;
        this.isTransitioning = false;
        this.isTransitionedIn = true;

        this.UpdateState();
    }

    protected virtual IEnumerator TransitionOutWorker()
    {
        this.isTransitioning = true;
        this.canvasGroup.interactable = false;

        yield return this.TransitionOut();

        this.isTransitioning = false;
        this.isTransitionedIn = false;
        this.Target.SetActive(false);

        this.UpdateState();
    }

    protected virtual IEnumerator TransitionIn()
    {
        yield break;
    }

    protected virtual IEnumerator TransitionOut()
    {
        yield break;
    }
}
