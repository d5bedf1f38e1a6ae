/*
 * Publishes whether a bound collection is empty, or, with Opposite set, whether it has items.
 * Reading Value fetches the collection and moves add, remove and clear handlers onto it through
 * the Collection setter, so changes in size re-run UpdateValue. OnDisable removes the handlers.
 */
using UnityEngine;

using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;

/// <summary>
///   Check whether a collection is empty or not.
/// </summary>
[AddComponentMenu("Data Bind/Foundation/Checks/[DB] IsEmpty Check")]
public class IsEmptyCheck : DataProvider
{

  /// <summary>
  /// Flips the result: when false, an empty collection gives true; when true, a collection with at
  /// least one item gives true.
  /// </summary>
  public bool Opposite;
  #region Fields

  public DataBinding collectionBinding;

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
      // The same instance skips resubscribing, because every read of Value assigns the collection
      // again.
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

      if(Opposite){
        // A null collection counts as empty in both modes: it gives false here with Opposite, and
        // true below without it.
        return (this.Collection != null && this.Collection.Count > 0);
      }else{
        return (this.Collection == null || this.Collection.Count == 0);
      }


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
