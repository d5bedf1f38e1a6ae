/*
 * Shows a bound collection in a horizontal scroll view using numPhysicalCards card objects made
 * once in Awake, rather than one object per item. The items list holds only contexts, and item
 * index i sits at i * (itemWidth + itemSpacing). Each frame Update turns the scroll position into
 * the first visible index. It then moves cards from one end of itemOrder to the other and rebinds
 * each to its new index, keeping itemOrder[k] on index oldIndex + k.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.Foundation.Setters;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectItemsSetterVirtual : GameObjectItemsSetter<ScrollRect>
{
    [SerializeField] protected int numPhysicalCards = 5;
    [SerializeField] protected float itemSpacing = 10;


    [SerializeField]
    private float itemWidth;
    [SerializeField]
    private float itemHeight;


    private int oldIndex;
    private Coroutine clearRoutine;
    private List<RectTransform> itemOrder = new List<RectTransform>();

    protected override void Awake()
    {
        base.Awake();

        RectTransform rt = this.Prefab.transform as RectTransform;

        for (int i = 0; i < numPhysicalCards; i++)
        {
            // The prefab must carry a ContextHolder, since UpdateItemContext reads it without
            // adding one.
            var item =  GameObject.Instantiate( this.Prefab);
            RectTransform rtItem = item.transform as RectTransform;
            rtItem.SetParent(Target.content);
            rtItem.localScale = Vector3.one;

            itemOrder.Add( rtItem );
        }
    }

    private GameObject GetFreeObject()
    {
        return GameObjectPool.Instance.Get( Prefab );
    }

    private void ReleaseObject( GameObject obj )
    {
        GameObjectPool.Instance.Release( Prefab, obj );
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // A deferred clear still pending from a disable in this frame would empty the items.
        if (clearRoutine != null)
            CoroutineHelper.Instance.StopCoroutine( clearRoutine );
        Target.normalizedPosition = new Vector2( 0, 0 );
        // Scroll position and oldIndex reset together so cards rebind from index 0 with
        // itemOrder[k] on index k.
        oldIndex = 0;
        UpdateAllItems();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        clearRoutine = CoroutineHelper.Instance.StartCoroutine( ClearItemsDeferred() );
    }

    private IEnumerator ClearItemsDeferred()
    {
        yield return null;
        ClearItems();
    }

    protected override void ClearItems()
    {
        // Only contexts are cleared; with no items, the rebind that follows hides every card.
        items.Clear();
        RecalculateContainerSize();
    }

    protected override GameObject InstantiateItem(Transform parent, object itemContext)
    {
        // Cards come from Awake, and CreateItem stores just the context, so no object is made per
        // item.
        return null;
    }

    protected override  void CreateItem( object itemContext )
    {
        items.Add( new Item { Context= itemContext } );

        RecalculateContainerSize();
    }

    private void RecalculateContainerSize()
    {

        // Spans from the first item's position to the last's; 5 items of width 100 with spacing 10
        // give 4 * 110 = 440.
        Target.content.sizeDelta = new Vector2( ( items.Count - 1 ) * itemWidth + (items.Count-1)*itemSpacing, itemHeight );
        UpdateAllItems();
    }

    private float GetPositionAtIndex( int index )
    {
        return ( index ) * ( itemWidth + itemSpacing );
    }

    protected override void RemoveItem(object itemContext)
    {
        var item = this.items.FirstOrDefault(existingItem => existingItem.Context == itemContext);
        if (item == null)
        {
            Debug.LogWarning("No item found for collection item " + itemContext, this);
            return;
        }

        this.items.Remove(item);
        RecalculateContainerSize();
    }

    void Update()
    {
        float horiz = Target.horizontalNormalizedPosition;
        float width = Target.content.rect.width;
        RectTransform rt = Target.transform as RectTransform;
        // Example: position 0.5, content 1100, viewport 400, item 100, spacing 10 give 550 - 200 +
        // 50 - 10 = 390, and 390 / 110 truncates to index 3.
        float posScroll = (horiz * width) - (rt.rect.width / 2) + (itemWidth / 2) - itemSpacing;

        int newIndex = (int)(posScroll / (itemWidth + itemSpacing));
        newIndex = Mathf.Max( 0, newIndex );

        // Each step moves the last card to the front and binds it to i; going from 3 to 1 with 5
        // cards leaves them on 1 to 5.
        if( newIndex < oldIndex )
        {
            for (int i = oldIndex - 1; i >= newIndex; i--)
            {
                var lastTrans = itemOrder[itemOrder.Count - 1];
                itemOrder.RemoveAt(itemOrder.Count - 1);

                

                itemOrder.Insert(0, lastTrans);

                UpdateItemContext(lastTrans, i);
            }
        }
        else if ( newIndex > oldIndex )
        {
            // Each step moves the first card to the end and binds it to i + count - 1; going from
            // 0 to 2 with 5 cards binds 5 and 6, covering 2 to 6.
            for (int i = oldIndex + 1; i <= newIndex; i++)
            {
                var firstTrans = itemOrder[0];
                itemOrder.RemoveAt(0);
                itemOrder.Add(firstTrans);

                UpdateItemContext( firstTrans, i + itemOrder.Count-1 );
            }
        }

        oldIndex = newIndex;
        
    }

    void UpdateAllItems()
    {
        for (int i = 0; i < itemOrder.Count; i++)
        {
            UpdateItemContext( itemOrder[i], oldIndex + i );
        }
    }

    void UpdateItemContext( Transform item, int index )
    {
        var temp = item.localPosition;
        temp.y = 0;
        temp.x = GetPositionAtIndex(index);
        item.localPosition = temp;

        // Update context
        bool isInBounds = ( index < items.Count && index >= 0 );
        item.gameObject.SetActive( isInBounds );

        if (isInBounds)
        {
            var context = item.GetComponent<ContextHolder>();
            context.Context = items[index].Context;
        }
    }
}
