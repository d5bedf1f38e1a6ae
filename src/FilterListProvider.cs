/*
 * Keeps a filtered copy of a bound collection that holds only the items the assigned filter
 * component accepts, and publishes that copy as its value. The Collection setter moves event
 * subscriptions to the new source and rebuilds the copy. Every add, remove, clear or item value
 * change on the source also rebuilds it. OnEnable and UpdateValue both re-read the source from the
 * binding before the result is announced.
 */
using UnityEngine;

using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;

/// <summary>
///   Filters given list with a given filter.
/// </summary>
[AddComponentMenu("Data Bind/Foundation/Checks/[DB] Filter List Provider")]
public class FilterListProvider : DataProvider
{
  #region Fields

  public DataBinding collectionBinding;
  public FilterComponentBase filter;

  private Collection collection;
  /// <summary>
  /// The same Collection instance is cleared and refilled on each rebuild, so listeners keep one
  /// reference whose contents change.
  /// </summary>
  private Collection<object> filteredCollection = new Collection<object>();

  #endregion

  #region Properties

  private Collection Collection
  {
    get
    {
      return this.collection;
    }
    set
    {
      if (value == this.collection)
      {
        return;
      }

      if (this.collection != null)
      {
        this.collection.ItemAdded -= this.OnCollectionItemAdded;
        this.collection.ItemRemoved -= this.OnCollectionItemRemoved;
        this.collection.Cleared -= this.OnCollectionCleared;
        this.collection.ItemValueChanged -= this.Collection_ItemValueChanged;
      }

      this.collection = value;
      if (this.collection != null)
      {
        this.collection.ItemAdded += this.OnCollectionItemAdded;
        this.collection.ItemRemoved += this.OnCollectionItemRemoved;
        this.collection.Cleared += this.OnCollectionCleared;
        this.collection.ItemValueChanged += this.Collection_ItemValueChanged;
      }

      // Rebuilding in the setter filters a new source at once. The rebuild ends in UpdateValue,
      // which assigns the same source again; the setter then returns early instead of looping.
      this.OnCollectionUpdated();
    }
  }

  private void Collection_ItemValueChanged()
  {
    this.OnCollectionUpdated();
  }

  private void OnCollectionCleared()
  {
    this.OnCollectionUpdated();
  }

  private void OnCollectionItemAdded(object item)
  {
    this.OnCollectionUpdated();
  }

  private void OnCollectionItemRemoved(object itemContext)
  {
    this.OnCollectionUpdated();
  }

  private void OnCollectionUpdated()
  {
    if(Collection == null)
    {
      Debug.LogError("Collection is null");
    }
    // The copy is cleared even when the source is null, so a missing source yields an empty list.
    this.filteredCollection.Clear();
    if(Collection != null)
    {
      foreach(var item in Collection)
      {
        if(filter.Check(item))
        {
          this.filteredCollection.Add(item);
        }
      }
    }
    this.UpdateValue();
  }

  public override object Value
  {
    get
    {
      return this.filteredCollection;
    }
  }

  protected void Awake()
  {
    if(filter == null)
    {
      Debug.LogError("Filter is null");
    }
    this.AddBinding(this.collectionBinding);
  }

    protected override void OnEnable()
    {
        base.OnEnable();
        Collection = collectionBinding.GetValue<Collection>();
    }

  protected override void UpdateValue()
  {
    this.Collection = this.collectionBinding.GetValue<Collection>();
    this.OnValueChanged(this.Value);
  }
  #endregion
}
