/*
 * Publishes true only when a boolean property, read at ItemPropertyPath, is true on every item of
 * a bound collection. Reading Value fetches the collection from the binding and hooks its add,
 * remove and clear events through the Collection setter. Later membership changes then recompute
 * and republish the result via UpdateValue. OnDisable drops the hooks by setting the collection to
 * null.
 */
using UnityEngine;

using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;

/// <summary>
///   Checks whether a boolean property is true on all items of a collection.
/// </summary>
[AddComponentMenu("Data Bind/Foundation/Checks/[DB] All True Check")]
public class AllTrueCheck : DataProvider
{
  #region Fields

  public DataBinding collectionBinding;
  public string ItemPropertyPath;

  private Collection collection;

  #endregion

  #region Properties

  /// <summary>
  /// The setter moves the event subscriptions from the old collection to the new one; assigning the
  /// same instance does nothing, which keeps handlers from being added twice when Value is read
  /// repeatedly.
  /// </summary>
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

  #endregion

  #region Methods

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

      // A missing collection counts as false, while an empty one skips the loop and gives true.
      if (this.Collection == null)
      {
        return false;
      }

      foreach(Context item in this.Collection)
      {
        // The cast requires each item's property to hold a bool, and the loop returns at the first
        // false.
        bool itemValue = (bool)item.GetValue(ItemPropertyPath);
        if(itemValue == false)
        {
          return false;
        }
      }

      return true;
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
