// Stand-in for Data Bind's GameObjectItemsSetter (the Data Bind library is not here): plain C#, headless.
using System.Collections.Generic;
using System.Linq;
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using UnityEngine;

namespace Slash.Unity.DataBind.Foundation.Setters
{
    /// <summary>
    ///   Creates one Prefab instance under Target per item of the bound collection, with the item as the
    ///   context of the instance's ContextHolder, and follows the collection's adds, removes and clears.
    /// </summary>
    public abstract class GameObjectItemsSetter<TBehaviour> : ComponentSingleSetter<TBehaviour, object>
        where TBehaviour : Component
    {
        public GameObject Prefab;

        protected List<Item> items = new List<Item>();

        protected Collection collection;

        public IEnumerable<GameObject> ItemGameObjects
        {
            get { return this.items.Select(item => item.GameObject); }
        }

        protected Collection Collection
        {
            get { return this.collection; }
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

        protected override void OnValueChanged(object newValue)
        {
            this.ClearItems();
            this.Collection = newValue as Collection;
            if (this.collection != null)
            {
                foreach (object itemContext in this.collection)
                {
                    this.CreateItem(itemContext);
                }
            }
        }

        protected virtual void CreateItem(object itemContext)
        {
            GameObject itemObject = this.InstantiateItem(this.Target.transform, itemContext);
            this.items.Add(new Item { Context = itemContext, GameObject = itemObject });
        }

        protected virtual GameObject InstantiateItem(Transform parent, object itemContext)
        {
            GameObject itemObject = Instantiate(this.Prefab, parent);
            ContextHolder holder = itemObject.GetComponent<ContextHolder>();
            if (holder == null)
            {
                holder = itemObject.AddComponent<ContextHolder>();
            }
            holder.Context = itemContext;
            return itemObject;
        }

        protected virtual void RemoveItem(object itemContext)
        {
            Item item = this.items.FirstOrDefault(existingItem => existingItem.Context == itemContext);
            if (item == null)
            {
                return;
            }
            this.items.Remove(item);
            this.OnItemDestroyed(item.Context, item.GameObject);
            Destroy(item.GameObject);
        }

        protected virtual void ClearItems()
        {
            foreach (Item item in this.items)
            {
                this.OnItemDestroyed(item.Context, item.GameObject);
                Destroy(item.GameObject);
            }
            this.items.Clear();
        }

        /// <summary>Called before an item's GameObject goes away.</summary>
        protected void OnItemDestroyed(object itemContext, GameObject itemObject)
        {
        }

        private void OnCollectionItemAdded(object itemContext)
        {
            this.CreateItem(itemContext);
        }

        private void OnCollectionItemRemoved(object itemContext)
        {
            this.RemoveItem(itemContext);
        }

        private void OnCollectionCleared()
        {
            this.ClearItems();
        }

        protected class Item
        {
            public object Context;

            public GameObject GameObject;
        }
    }
}
