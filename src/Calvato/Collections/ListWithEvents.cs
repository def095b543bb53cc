namespace Calvato.Collections
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>What changed in a ListWithEvents.</summary>
    public enum ListModification
    {
        ItemAdded,
        ItemRemoved,
        ItemReplaced,
        Cleared,
    }

    /// <summary>
    /// A list that tells listeners about every change: ListModified for items added, removed,
    /// replaced or cleared, ListItemModified when a derived list reports an edited item. The
    /// changing members are virtual and lock on SyncRoot, so a derived list can hook its items.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Count = {Count}")]
    public class ListWithEvents<T> : List<T>
    {
        /// <summary>
        /// The lock object is private, so no code outside the list can take the lock that guards
        /// it.
        /// </summary>
        private readonly object syncRoot = new object();

        public event EventHandler<ListModificationEventArgs> ListModified;

        public event EventHandler<ListItemEventArgs> ListItemModified;

        public object SyncRoot => syncRoot;

        /// <summary>
        /// These members hide the List&lt;T&gt; ones with new, so calls made through a
        /// List&lt;T&gt; reference reach the base members and raise no event.
        /// </summary>
        public new virtual T this[int index]
        {
            get { return base[index]; }
            set
            {
                lock (SyncRoot)
                {
                    base[index] = value;
                }
                OnListModified(new ListModificationEventArgs(ListModification.ItemReplaced, index, 1));
            }
        }

        public new virtual void Add(T item)
        {
            int index;
            lock (SyncRoot)
            {
                base.Add(item);
                // The index is read inside the lock, so it names the item just added even if
                // another thread adds right after.
                index = base.Count - 1;
            }
            OnListModified(new ListModificationEventArgs(ListModification.ItemAdded, index, 1));
        }

        public new virtual void AddRange(IEnumerable<T> collection)
        {
            // Appends through InsertRange, so one ItemAdded event covers the whole range.
            InsertRange(Count, collection);
        }

        public new virtual void Insert(int index, T item)
        {
            lock (SyncRoot)
            {
                base.Insert(index, item);
            }
            OnListModified(new ListModificationEventArgs(ListModification.ItemAdded, index, 1));
        }

        public new virtual void InsertRange(int index, IEnumerable<T> collection)
        {
            int added;
            lock (SyncRoot)
            {
                int before = base.Count;
                base.InsertRange(index, collection);
                // The count is measured rather than taken from collection, which may be a lazy
                // sequence; an empty one raises no event.
                added = base.Count - before;
            }
            if (added > 0)
                OnListModified(new ListModificationEventArgs(ListModification.ItemAdded, index, added));
        }

        public new virtual bool Remove(T item)
        {
            int index;
            lock (SyncRoot)
            {
                index = base.IndexOf(item);
                if (index < 0)
                    return false;
                base.RemoveAt(index);
            }
            OnListModified(new ListModificationEventArgs(ListModification.ItemRemoved, index, 1));
            return true;
        }

        public new virtual int RemoveAll(Predicate<T> match)
        {
            int removed;
            lock (SyncRoot)
            {
                removed = base.RemoveAll(match);
            }
            if (removed > 0)
                OnListModified(new ListModificationEventArgs(ListModification.ItemRemoved, 0, removed));
            return removed;
        }

        public new virtual void RemoveAt(int index)
        {
            lock (SyncRoot)
            {
                base.RemoveAt(index);
            }
            OnListModified(new ListModificationEventArgs(ListModification.ItemRemoved, index, 1));
        }

        public new virtual void RemoveRange(int index, int count)
        {
            lock (SyncRoot)
            {
                base.RemoveRange(index, count);
            }
            if (count > 0)
                OnListModified(new ListModificationEventArgs(ListModification.ItemRemoved, index, count));
        }

        public new virtual void Clear()
        {
            int count;
            lock (SyncRoot)
            {
                count = base.Count;
                base.Clear();
            }
            // Cleared is raised even when the list was already empty, with count 0.
            OnListModified(new ListModificationEventArgs(ListModification.Cleared, 0, count));
        }

        /// <summary>Raised outside the lock, so handlers may read or change the list.</summary>
        protected virtual void OnListModified(ListModificationEventArgs e)
        {
            ListModified?.Invoke(this, e);
        }

        protected virtual void OnListItemModified(ListItemEventArgs e)
        {
            ListItemModified?.Invoke(this, e);
        }
    }
}
