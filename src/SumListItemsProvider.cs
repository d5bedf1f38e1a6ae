/*
 * Publishes the sum of a float property, read at ItemPropertyPath, across all items of a bound
 * collection. Reading Value fetches the collection and moves add, remove and clear handlers onto
 * it through the Collection setter. Membership changes then recompute the sum via UpdateValue.
 * OnDisable removes the handlers.
 */
using UnityEngine;

using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;

/// <summary>
///   Sums a float property over the items of a collection and outputs it.
/// </summary>
[AddComponentMenu("Data Bind/Foundation/Checks/[DB] Sum List Items Provider")]
public class SumListItemsProvider : DataProvider
{
  #region Fields

  public DataBinding collectionBinding;
  public string ItemPropertyPath;

  private Collection collection;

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
      // The same instance is skipped, so repeated reads of Value do not subscribe twice.
      if (value == this.collection)
      {
        return;
      }

      if (this.collection != null)
      {
        this.collection.ItemAdded -= this.OnCollectionItemAdded;
        this.collection.ItemRemoved -= this.OnCollectionItemRemoved;
        this.collection.Cleared -= this.OnCollectionCleared;
      }

      this.collection = value;
      if (this.collection != null)
      {
        this.collection.ItemAdded += this.OnCollectionItemAdded;
        this.collection.ItemRemoved += this.OnCollectionItemRemoved;
        this.collection.Cleared += this.OnCollectionCleared;
      }
    }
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
    this.UpdateValue();
  }

  public override object Value
  {
    get
    {
      this.Collection = this.collectionBinding.GetValue<Collection>();

      float val = 0f;
      // A missing collection and an empty one both give 0.
      if (this.Collection == null)
      {
        return val;
      }

      foreach(Context item in this.Collection)
      {
        // The unboxing cast needs each property to hold exactly a float, so an int value throws
        // InvalidCastException; for example, items with 1.5 and 2 give 3.5.
        val += (float)item.GetValue(ItemPropertyPath);
      }

      return val;
    }
  }

  protected void Awake()
  {
    this.AddBinding(this.collectionBinding);
  }

  protected override void OnDisable()
  {
    base.OnDisable();
    // Stops listening to the collection; OnEnable reads it again.
    this.Collection = null;
  }

  protected override void UpdateValue()
  {
    this.OnValueChanged(this.Value);
  }
  #endregion
}
