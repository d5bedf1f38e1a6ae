/*
 * Bound item list under a layout group that borrows item objects from GameObjectPool, keyed by
 * Prefab, and hands them back instead of destroying them. Disabling schedules ClearItems one frame
 * later on CoroutineHelper, so items survive a disable and re-enable in the same frame. Enabling
 * cancels that pending clear and rebuilds items from the bound collection.
 */
using System.Collections;
using System.Linq;
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.Foundation.Setters;
using UnityEngine;
using UnityEngine.UI;

public class LayoutGroupItemsSetterPooled : GameObjectItemsSetter<LayoutGroup>
{
    private Coroutine clearRoutine;

    private GameObject GetFreeObject()
    {
        return GameObjectPool.Instance.Get( Prefab );
    }

    private void ReleaseObject( GameObject obj )
    {
        GameObjectPool.Instance.Release( Prefab, obj );
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Runs on CoroutineHelper because coroutines owned by this component stop when its
        // GameObject is deactivated.
        clearRoutine = CoroutineHelper.Instance.StartCoroutine( ClearItemsDeferred() );
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // A deferred clear still pending from a disable in this frame would empty the rebuilt items.
        if (clearRoutine != null)
            CoroutineHelper.Instance.StopCoroutine( clearRoutine );
        // Rebuilds items from the bound collection on enable, because the deferred clear may
        // already have returned them to the pool.
        OnValueChanged( collection );
    }

    private IEnumerator ClearItemsDeferred()
    {
        yield return null;
        ClearItems();
    }

    /// <summary>
    /// Each item's object goes back to the pool before the list is emptied.
    /// </summary>
    protected override void ClearItems()
    {
        foreach (var item in items)
        {
            ReleaseObject(item.GameObject);
        }

        items.Clear();
    }

    protected override GameObject InstantiateItem(Transform parent, object itemContext)
    {
        // Pooled objects keep their last parent and local transform, so all are reset here, with
        // Target as the parent.
        var newObj = GetFreeObject();


        Transform newTrans = newObj.transform;

        newTrans.SetParent( Target.transform );
        newTrans.localPosition = Vector3.zero;
        newTrans.localRotation = Quaternion.identity;
        newTrans.localScale = Vector3.one;

        if (itemContext != null)
        {
            var contextHolder = newObj.GetComponent<ContextHolder>();
            if (contextHolder == null)
            {
                // The ContextHolder is added on an object's first use and reused afterwards.
                contextHolder = newObj.AddComponent<ContextHolder>();
            }

            contextHolder.Context = itemContext;
        }

        return newObj;
    }

    protected override void RemoveItem(object itemContext)
    {
        // Matching is by reference; the object goes back to the pool rather than being destroyed.
        var item = this.items.FirstOrDefault(existingItem => existingItem.Context == itemContext);
        if (item == null)
        {
            Debug.LogWarning("No item found for collection item " + itemContext, this);
            return;
        }

        this.items.Remove(item);
        ReleaseObject( item.GameObject );
    }
}
