/*
 * Mirrors a collection of notification contexts as pooled item objects inside a layout group, and
 * fades each one out once its destroy time has passed. When the bound value changes, the current
 * items are released and the new value is kept as the base Collection and as a typed collection
 * used for removals. Item objects are taken from and returned to GameObjectPool, keyed by Prefab.
 * Each frame, Update fades expired items and drops them from both the item list and the
 * collection. At most once per notificationPumpInterval it asks the current crop, when there is
 * one, to pump its notification queue.
 */
using System.Collections.Generic;
using System.Linq;
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.Foundation.Setters;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows notification messages in a layout group with fade out effect.
/// </summary>
public class UINotificationFeed : GameObjectItemsSetter<LayoutGroup>
{
    [SerializeField]
    private float itemFadeOutDuration = 0.5f;

    [SerializeField]
    private bool insertItemsAtTop = true;

    [SerializeField]
    private float notificationPumpInterval = 0.2f;

    private Collection<NotificationMessageContext> notificationCollection;

    private float lastPumpTime;

    protected override void OnValueChanged(object newValue)
    {
        this.Collection = null;
        this.ClearItems();

        if (newValue == null)
        {
            this.Collection = null;
            this.notificationCollection = null;
            return;
        }

        this.Collection = newValue as Collection;
        // The as casts yield null for other types; notificationCollection then stays null, and
        // ClearItems skips removing contexts.
        this.notificationCollection = newValue as Collection<NotificationMessageContext>;
    }

    protected override void ClearItems()
    {
        // The collection is no longer listened to here (or already empty), so these removals raise
        // no RemoveItem and each item is released once.
        for (int index = 0; index < this.items.Count; index++)
        {
            Item item = this.items[index];
            if (this.notificationCollection != null)
            {
                // Removing the context keeps the collection in step with the items that are no
                // longer shown.
                this.notificationCollection.Remove(item.Context as NotificationMessageContext);
            }

            this.ReleaseObject(item.GameObject);
        }

        this.items.Clear();
    }

    private GameObject GetFreeObject()
    {
        return GameObjectPool.Instance.Get(this.Prefab);
    }

    private void ReleaseObject(GameObject obj)
    {
        GameObjectPool.Instance.Release(this.Prefab, obj);
    }

    /// <summary>
    /// Instantiates a new item into the layout group.
    /// </summary>
    /// <param name="parent">The estimated parent where to instantiate the item in the continuous game object
    /// hierarchy.</param>
    /// <param name="itemContext">The context of the item to be instantiated.</param>
    /// <returns>Instance of the item.</returns>
    protected override GameObject InstantiateItem(Transform parent, object itemContext)
    {
        var instance = this.GetFreeObject();

        Transform itemTransform = instance.transform;
        // Items are parented straight to the layout group rather than to the given parent. With
        // insertItemsAtTop, the newest item becomes the first child.
        itemTransform.SetParent(this.Target.transform);
        if (this.insertItemsAtTop)
        {
            itemTransform.SetAsFirstSibling();
        }
        // A pooled object may still carry the transform from its earlier use, so it is reset here.
        itemTransform.localPosition = Vector3.zero;
        itemTransform.localRotation = Quaternion.identity;
        itemTransform.localScale = Vector3.one;

        if (itemContext != null)
        {
            // A pooled object may already have a ContextHolder from an earlier use; it is reused
            // rather than added twice.
            ContextHolder holder = instance.GetComponent<ContextHolder>();
            if (holder == null)
            {
                holder = instance.AddComponent<ContextHolder>();
            }

            holder.Context = itemContext;
        }

        return instance;
    }

    protected override void RemoveItem(object itemContext)
    {
        // Items are matched by reference. A context that Update has already dropped is not found,
        // and the method returns.
        var item = this.items.FirstOrDefault(existingItem => existingItem.Context == itemContext);
        if (item == null)
        {
            return;
        }

        this.items.Remove(item);
        // The destroy hook runs before the object goes back to the pool.
        this.OnItemDestroyed(item.Context, item.GameObject);
        this.ReleaseObject(item.GameObject);
    }

    private void Update()
    {
        for (int index = 0; index < this.items.Count; index++)
        {
            Item item = this.items[index];
            NotificationMessageContext context = item.Context as NotificationMessageContext;

            // Fades start once DestroyTime is reached, or earlier when UpdateAlpha asks for a
            // refresh. Example: DestroyTime 10 and a 0.5 s fade give alpha 0.6 at time 10.2. At
            // 10.6, timePercent is 1.2, so the item is removed.
            if (Time.time >= context.DestroyTime || context.UpdateAlpha)
            {
                context.UpdateAlpha = false;

                float timePercent =
                    (Time.time - context.DestroyTime) / this.itemFadeOutDuration;

                if (timePercent > 1f)
                {
                    this.ReleaseObject(item.GameObject);
                    this.items.RemoveAt(index);
                    this.notificationCollection.Remove(context);
                    // Steps back so the item that moved into this slot is not skipped.
                    index--;
                }
                else
                {
                    item.GameObject.GetComponent<CanvasGroup>().alpha = 1f - timePercent;
                }
            }
        }

        if (Time.time - this.lastPumpTime > this.notificationPumpInterval)
        {
            GameStateMachine.Instance.CurrentCrop?.PumpNotificationQueue();
            this.lastPumpTime = Time.time;
        }
    }
}
