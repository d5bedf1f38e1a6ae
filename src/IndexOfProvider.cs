/*
 * Publishes the position of a bound item inside a bound collection, plus a serialized offset.
 * Reading Value fetches the collection and attaches add, remove and clear handlers to it through
 * the Collection setter. Membership changes and changes to either binding then recompute the index
 * via UpdateValue. OnDisable detaches the handlers.
 */
using System;

using UnityEngine;

using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;

/// <summary>
///   Outputs the index of an item in a collection.
/// </summary>
[AddComponentMenu("Data Bind/Foundation/Checks/[DB] Index Of Provider")]
public class IndexOfProvider : DataProvider
{
  #region Fields

  public DataBinding collectionBinding;
  public DataBinding itemBinding;

  private Collection collection;
  /// <summary>
  /// The offset is added only to a found position, not to the -1 or -2 results; for example, with
  /// an offset of 1 the first item reports 1.
  /// </summary>
  [SerializeField]
  private int resultIndexOffset = 0;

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

      if (this.Collection == null)
      {
        // -2 means there is no collection, which keeps it apart from -1, meaning the item is
        // absent.
        return -2;
      }

      int counter = 0;
      // The item binding is read again for each element, and when the item occurs more than once
      // the first match wins.
      foreach(object item in this.Collection)
      {
        // Items are compared with Equals, so equal boxed values match.
        if(object.Equals(item, itemBinding.Value)) { return counter + resultIndexOffset; }
        counter++;
      }

      return -1;
    }
  }

  protected void Awake()
  {
    this.AddBinding(this.collectionBinding);
    this.AddBinding(this.itemBinding);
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
