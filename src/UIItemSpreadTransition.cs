/*
 * Slides the items of a layout group into and out of place along the y axis, one item after
 * another, as the in and out steps of the base transition. While items move, the layout group is
 * disabled so it cannot overwrite the positions written here. It is enabled again once the in loop
 * ends and disabled after the out loop hides the items. Each item starts offsetTimeBetweenItems
 * later than the one before it, and its height is read from transitionCuve scaled by
 * transitionDistance. Enabling or disabling the component parks every item at transitionDistance
 * and hides it, so the in transition always starts from that state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIItemSpreadTransition : UITransition
{
    /// <summary>
    /// Seconds the update loop runs before it stops. Each item's own motion lasts one second from
    /// its staggered start.
    /// </summary>
    [SerializeField]
    private float transitionTime = 1.5f;

    /// <summary>
    /// Extra start delay per item index. With 0.1, the item at index 3 starts 0.3 seconds after the
    /// first.
    /// </summary>
    [SerializeField]
    private float offsetTimeBetweenItems = 0.1f;

    [SerializeField]
    private LayoutGroupAnimItemsSetter layoutGroupSetter;

    [SerializeField]
    private float transitionDistance = 650f;

    /// <summary>
    /// Seconds between position updates. Elapsed time comes from Time.time, so a larger value makes
    /// the steps coarser without making the motion slower.
    /// </summary>
    [SerializeField]
    private float delayBetweenUpdates = 0.1f;

    [SerializeField]
    private AnimationCurve transitionCuve;

    [SerializeField]
    private ScrollRect scrollRect;

    private GameObject selectedObject;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Raises each item by transitionDistance and hides it, matching the start state of
        // TransitionIn.
        foreach (GameObject go in this.layoutGroupSetter.ItemGameObjects)
        {
            Vector3 pos = go.transform.localPosition;
            pos.y = this.transitionDistance;
            go.transform.localPosition = pos;

            go.SetActive(false);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        foreach (GameObject go in this.layoutGroupSetter.ItemGameObjects)
        {
            Vector3 pos = go.transform.localPosition;
            pos.y = this.transitionDistance;
            go.transform.localPosition = pos;

            go.SetActive(false);
        }
    }

    protected override IEnumerator TransitionIn()
    {
        // Stops scroll inertia so the content does not drift while the items are being placed.
        this.scrollRect.velocity = Vector2.zero;

        // The layout group gets one enabled frame and is then switched off, so the y values
        // written by hand below are not overwritten until it is turned back on after the loop.
        this.layoutGroupSetter.Target.enabled = true;
        yield return new WaitForEndOfFrame();
        this.layoutGroupSetter.Target.enabled = false;

        foreach (GameObject go in this.layoutGroupSetter.ItemGameObjects)
        {
            Vector3 pos = go.transform.localPosition;
            pos.y = this.transitionDistance;
            go.transform.localPosition = pos;

            go.SetActive(true);
        }

        float startTime = Time.time;
        while (true)
        {
            float elapsed = Time.time - startTime;
            int index = 0;
            foreach (GameObject go in this.layoutGroupSetter.ItemGameObjects)
            {
                float timeOffset = index * this.offsetTimeBetweenItems;
                // Progress runs from 1 down to 0 over one second from the item's staggered start.
                // Example: index 2 with a 0.1 offset, 0.7 s after start, gives 1 - Clamp01(0.5) =
                // 0.5, so y = curve(0.5) * 650.
                float percentage = 1f - Mathf.Clamp01(Time.time - (startTime + timeOffset));

                Vector3 pos = go.transform.localPosition;
                pos.y = this.transitionCuve.Evaluate(percentage) * this.transitionDistance;
                go.transform.localPosition = pos;

                index++;
            }

            // This check runs after the positions are written, so the step at which time runs out
            // is still applied.
            if (elapsed > this.transitionTime)
            {
                break;
            }

            yield return new WaitForSeconds(this.delayBetweenUpdates);
        }

        this.layoutGroupSetter.Target.enabled = true;
    }

    protected override IEnumerator TransitionOut()
    {
        this.scrollRect.velocity = Vector2.zero;

        float startTime = Time.time;
        while (true)
        {
            float elapsed = Time.time - startTime;
            int index = 0;
            foreach (GameObject go in this.layoutGroupSetter.ItemGameObjects)
            {
                float timeOffset = index * this.offsetTimeBetweenItems;
                // Same timing as TransitionIn, but progress rises from 0 to 1, so the items travel
                // back toward transitionDistance.
                float percentage = Mathf.Clamp01(Time.time - (startTime + timeOffset));

                Vector3 pos = go.transform.localPosition;
                pos.y = this.transitionCuve.Evaluate(percentage) * this.transitionDistance;
                go.transform.localPosition = pos;

                index++;
            }

            if (elapsed > this.transitionTime)
            {
                // Items are hidden and the layout group stays off, leaving TransitionIn to set
                // positions and activate the items again.
                foreach (GameObject go in this.layoutGroupSetter.ItemGameObjects)
                {
                    go.SetActive(false);
                }

                this.layoutGroupSetter.Target.enabled = false;
                yield break;
            }

            yield return new WaitForSeconds(this.delayBetweenUpdates);
        }
    }
}
