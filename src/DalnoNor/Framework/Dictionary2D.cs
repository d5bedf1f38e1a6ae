/*
 * Stores values under a group key and then an inner key, as a dictionary of inner dictionaries.
 * Groups and the group lookups return the live inner dictionaries, so edits through them change
 * the store. Add and Set create missing groups on demand: Add throws on an existing inner key,
 * while Set overwrites. AddGroup stores a given dictionary as it is, and MergeGroup does so only
 * for a new group, otherwise copying entries in.
 */
using System.Collections.Generic;

namespace DalnoNor.Framework
{
	public class Dictionary2D<TGroupKey, TKey, TValue>
	{
		private	Dictionary<TGroupKey, Dictionary<TKey, TValue>>	groupTable;

        public Dictionary2D()
        {
            this.groupTable = new Dictionary<TGroupKey, Dictionary<TKey, TValue>>();
        }

		public Dictionary<TGroupKey, Dictionary<TKey, TValue>> Groups
		{
			get
			{
				return	this.groupTable;
			}
		}
		
		/// <summary>
		/// A missing group gives null here instead of an exception.
		/// </summary>
		public Dictionary<TKey, TValue> this[TGroupKey groupKey]
		{
			get
			{
				return this.GetGroupOrNull(groupKey);
			}
		}
		
		/// <summary>
		/// Get throws KeyNotFoundException when either the group or the key is missing; set goes
		/// through Set and so creates the group if needed.
		/// </summary>
		public TValue this[TGroupKey groupKey, TKey key]
		{
			get
			{
				Dictionary<TKey, TValue> group = this.GetGroupOrNull(groupKey);

                if (group == null)
                {
                    throw new System.Collections.Generic.KeyNotFoundException();
                }

				return	group[key];
			}
			set
			{
                this.Set(groupKey, key, value);
			}
		}

        public Dictionary<TKey, TValue> GetGroupOrNull(TGroupKey groupKey)
        {
			Dictionary<TKey, TValue>	group;

			if (this.groupTable.TryGetValue(groupKey, out group))
			{
				return	group;
			}

			return	null;
        }

		/// <summary>
		/// Never throws for a missing group or key; it returns defaultValue in both cases.
		/// </summary>
		public TValue GetValueOrDefault(TGroupKey groupKey, TKey key, TValue defaultValue)
		{
			Dictionary<TKey, TValue>	group;

			if (this.groupTable.TryGetValue(groupKey, out group))
			{
                TValue value;

				if (group.TryGetValue(key, out value))
				{
                    return value;
                }

                return defaultValue;
            }

            return defaultValue;
		}

		public bool TryGetGroup(TGroupKey groupKey, out Dictionary<TKey, TValue> group)
		{
			return this.groupTable.TryGetValue(groupKey, out group);
		}

        /// <summary>
        /// Stores the passed dictionary itself, so later changes to it show up here. An existing
        /// group key makes Add throw.
        /// </summary>
        public void AddGroup(TGroupKey groupKey, Dictionary<TKey, TValue> group)
        {
            this.groupTable.Add(groupKey, group);
        }

		public bool ContainsGroup(TGroupKey key)
		{
			return	this.groupTable.ContainsKey(key);
		}

		/// <summary>
		/// A new group is made empty first, so only a key already present in an existing group can
		/// make the inner Add throw.
		/// </summary>
		public void Add(TGroupKey groupKey, TKey key, TValue value)
		{
			Dictionary<TKey, TValue>	group;

			if (!this.groupTable.TryGetValue(groupKey, out group))
			{
				group = new Dictionary<TKey, TValue>();

                this.groupTable.Add(groupKey, group);
            }

            group.Add(key, value);
		}

        public void Set(TGroupKey groupKey, TKey key, TValue value)
		{
			Dictionary<TKey, TValue>	group;

			if (!this.groupTable.TryGetValue(groupKey, out group))
			{
				group = new Dictionary<TKey, TValue>();

                this.groupTable.Add(groupKey, group);
            }

            if (group.ContainsKey(key))
            {
                group[key] = value;
            }
            else
            {
                group.Add(key, value);
            }
		}

		/// <summary>
		/// When the group exists, new values win: {a:1,b:2} merged with {b:5,c:6} gives
		/// {a:1,b:5,c:6}. When it does not exist, newGroup itself is stored, not a copy.
		/// </summary>
		public void MergeGroup(TGroupKey groupKey, Dictionary<TKey, TValue> newGroup)
        {
            Dictionary<TKey, TValue>    group;

            if (!this.TryGetGroup(groupKey, out group))
            {
                this.AddGroup(groupKey, newGroup);

                return;
            }

            foreach (KeyValuePair<TKey, TValue> kvp in newGroup)
            {
                if (group.ContainsKey(kvp.Key))
                {
                    group[kvp.Key] = kvp.Value;
                }
                else
                {
                    group.Add(kvp.Key, kvp.Value);
                }
            }
        }

        /// <summary>
        /// A missing group returns false instead of throwing.
        /// </summary>
        public bool Contains(TGroupKey groupKey, TKey key)
        {
            Dictionary<TKey, TValue> group;

            if (!this.TryGetGroup(groupKey, out group))
            {
                return false;
            }

            return group.ContainsKey(key);
        }
	}
}
