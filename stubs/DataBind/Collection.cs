// Stand-in for Data Bind's Collection / Collection<T> (the Data Bind library is not here): plain C#, headless.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Slash.Unity.DataBind.Core.Data
{
    /// <summary>Observable list, non-generic face: bindings listen to its events.</summary>
    public abstract class Collection : IEnumerable
    {
        public event Action<object> ItemAdded;

        public event Action<object> ItemRemoved;

        public event Action Cleared;

        /// <summary>Raised by Invalidate(): an item's values changed, the list itself did not.</summary>
        public event Action ItemValueChanged;

        public abstract int Count { get; }

        public IEnumerator GetEnumerator()
        {
            return this.GetItems();
        }

        internal abstract object GetItem(int index);

        protected abstract IEnumerator GetItems();

        protected void OnItemAdded(object item)
        {
            if (this.ItemAdded != null) this.ItemAdded(item);
        }

        protected void OnItemRemoved(object item)
        {
            if (this.ItemRemoved != null) this.ItemRemoved(item);
        }

        protected void OnCleared()
        {
            if (this.Cleared != null) this.Cleared();
        }

        protected void OnItemValueChanged()
        {
            if (this.ItemValueChanged != null) this.ItemValueChanged();
        }
    }

    public class Collection<T> : Collection, IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();

        public override int Count
        {
            get { return this.items.Count; }
        }

        public T this[int index]
        {
            get { return this.items[index]; }
        }

        public void Add(T item)
        {
            this.items.Add(item);
            this.OnItemAdded(item);
        }

        public bool Remove(T item)
        {
            if (!this.items.Remove(item))
            {
                return false;
            }
            this.OnItemRemoved(item);
            return true;
        }

        public void RemoveAt(int index)
        {
            T item = this.items[index];
            this.items.RemoveAt(index);
            this.OnItemRemoved(item);
        }

        public void Clear()
        {
            this.items.Clear();
            this.OnCleared();
        }

        public bool Contains(T item)
        {
            return this.items.Contains(item);
        }

        /// <summary>Replaces the contents with the items of the other collection.</summary>
        public void Set(Collection<T> other)
        {
            List<T> newItems = other != null ? new List<T>(other.items) : new List<T>();
            this.Clear();
            foreach (T item in newItems)
            {
                this.Add(item);
            }
        }

        /// <summary>Tells listeners that values of the items changed.</summary>
        public void Invalidate()
        {
            this.OnItemValueChanged();
        }

        public new IEnumerator<T> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        internal override object GetItem(int index)
        {
            return index >= 0 && index < this.items.Count ? (object)this.items[index] : null;
        }

        protected override IEnumerator GetItems()
        {
            return this.items.GetEnumerator();
        }
    }
}
