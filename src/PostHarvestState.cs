/*
 * Game state shown after a harvest. It owns a PostHarvestStateContext for data binding. On entry
 * it checks the selected crop against the region targets and turns the main camera to its angled
 * view.
 */
using System.Collections;
using UnityEngine;

public class PostHarvestState : GameStateBase
{
    PostHarvestStateContext bindingContext;

    public PostHarvestState()
    {
        this.bindingContext = new PostHarvestStateContext(this);
    }

    public override Slash.Unity.DataBind.Core.Data.Context Context
    {
        get
        {
            return this.bindingContext;
        }
    }

    public override IEnumerator OnEnter(string prevState)
    {
        this.bindingContext.UpdateValues();

        // The camera tween is skipped when there is no main camera; the state still enters.
        if (Camera.main != null)
        {
            var camController = Camera.main.GetComponent<CameraController>();
            camController.TweenToAngleView();
        }
        yield break;
    }
}
