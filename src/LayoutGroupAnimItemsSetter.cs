/*
 * Data-bound item list under a layout group with InAnimation and OutAnimation slots. Creation goes
 * straight to the base setter. Removal finds the item with the same context object, drops it from
 * the list, reports it as destroyed and destroys its GameObject.
 */
using System.Linq;
using DalnoNor.Framework.SimpleTweens;
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.Foundation.Setters;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Data Bind/UnityUI/Setters/[DB] Layout Group Animated Items Setter (Unity)")]
public class LayoutGroupAnimItemsSetter : GameObjectItemsSetter<LayoutGroup>
{
    public SimpleTweenAsset InAnimation;

    public SimpleTweenAsset OutAnimation;

    protected override GameObject InstantiateItem(Transform parent, object itemContext) {
        var obj = base.InstantiateItem(parent, itemContext);

        


        return obj;
    }
    protected override void RemoveItem(object itemContext)
    {
        // Object == compares references, so an equal but distinct context is not found and only
        // logs a warning.
        var item = this.items.FirstOrDefault(existingItem => existingItem.Context == itemContext);
        if (item == null)
        {
            Debug.LogWarning("No item found for collection item " + itemContext, this);
            return;
        }


        
        this.items.Remove(item);

        this.OnItemDestroyed(item.Context, item.GameObject);
        Object.Destroy(item.GameObject);
    }
}
