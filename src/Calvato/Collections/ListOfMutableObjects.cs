/*
 * A list of mutable objects that subscribes to each item's modification event while the item is in
 * the list and turns it into a list-level notification carrying the item's index. Every overridden
 * mutator holds SyncRoot while it changes the list, attaching the handler to items that come in
 * and detaching it from items that go out, so a listener lives exactly as long as its membership.
 */
namespace Calvato.Collections
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    [Serializable]
    [DebuggerDisplay("Count = {Count}")]
    public sealed class ListOfMutableObjects<T> : ListWithEvents<T>, ICloneable
    where T : MutableObject
    {
        /// <summary>
        /// Did something get modified in the list since the last save?
        /// </summary>
        public bool HasModifiedItems()
        {
            // Stops at the first dirty item; an empty list reports false.
            for (int i = 0; i < Count; i++)
            {
                if (this[i].IsDirty())
                    return true;
            }
            return false;
        }

        #region "Overridden properties and methods"
        // These overridden properties and methods lock on SyncRoot while they modify the list
        public override T this[int index]
        {
            get { return base[index]; }
            set
            {
                lock (SyncRoot)
                {                    
                    // The outgoing item is detached before it is replaced, and null slots are
                    // skipped on both sides.
                    if (base[index] != null)                    
                        base[index].RemoveModifiedListener(new EventHandler(_item_ListItemModified));
                                           
                    base[index] = value;
                    
                    if (base[index] != null)
                        base[index].AddModifiedListener(new EventHandler(_item_ListItemModified));
                }
            }
        }

        public override void Add(T item)
        {
            lock (SyncRoot)
            {
                base.Add(item);
                item.AddModifiedListener(new EventHandler(this._item_ListItemModified));
            }
        }
        
        public override void AddRange(IEnumerable<T> collection)
        {
            // Delegates to InsertRange so appended items get the same subscription as inserted
            // ones.
            InsertRange(Count, collection);
        }

        public override void Clear()
        {
            lock (SyncRoot)
            {
                // Detaching has to happen before base.Clear, while the items can still be reached
                // by index.
                for (int i = 0; i < Count; i++)
                    this[i].RemoveModifiedListener(new EventHandler(_item_ListItemModified));


                base.Clear();
            }
        }

        public ListOfMutableObjects<T> DeepCopy()
        {
            // Each item is cloned through CloneObject, and Add subscribes the new list to the
            // clones, so edits to a copy never raise events on this list.
            ListOfMutableObjects<T> newList = new ListOfMutableObjects<T>();

            lock (SyncRoot)
            {
                for (int i = 0; i < Count; i++)
                    newList.Add((T)(object)this[i].CloneObject());
            }

            return newList;
        }

        public ListOfMutableObjects<T> SelectMatching(Predicate<T> match)
        {
            ListOfMutableObjects<T> result = new ListOfMutableObjects<T>();

            lock (SyncRoot)
            {
                // The matched items are added, not cloned, so the result subscribes to the same
                // objects as this list.
                result.AddRange(FindAll(match));
            }

            return result;
        }

        public override void Insert(int index, T item)
        {
            lock (SyncRoot)
            {
                base.Insert(index, item);
                item.AddModifiedListener(new EventHandler(this._item_ListItemModified));
            }
        }

        public override void InsertRange(int index, IEnumerable<T> collection)
        {
            lock (SyncRoot)
            {
                base.InsertRange(index, collection);
                // The collection is walked a second time after insertion to attach a listener to
                // each item.
                foreach (T item in collection)
                    item.AddModifiedListener(new EventHandler(this._item_ListItemModified));
            }
        }

        public override bool Remove(T item)
        {
            bool return_val;

            lock (SyncRoot)
            {
                return_val = base.Remove(item);
                // The listener is only removed when the item was actually in the list.
                if (return_val)
                    item.RemoveModifiedListener(new EventHandler(this._item_ListItemModified));                
            }

            return return_val;
        }

        public override int RemoveAll(Predicate<T> match)
        {
            lock (SyncRoot)
            {
                // The matches are gathered first so their listeners can be detached while they are
                // still present; the count comes from the base removal.
                List<T> itemsToRemove = FindAll(match);

                for (int i = 0; i < itemsToRemove.Count; i++)
                    itemsToRemove[i].RemoveModifiedListener(new EventHandler(_item_ListItemModified));

                return base.RemoveAll(match);
            }
        }

        public override void RemoveAt(int index)
        {
            lock (SyncRoot)
            {
                // Detaching must come first; after RemoveAt, this index points to the next item.
                base[index].RemoveModifiedListener(new EventHandler(this._item_ListItemModified));
                base.RemoveAt(index);
            }
        }

        public override void RemoveRange(int index, int count)
        {
            lock (SyncRoot)
            {
                // Covers indices index through index + count - 1, e.g. index 2 and count 3 touch
                // 2, 3 and 4.
                for (int i = index; i < index + count; i++)
                    this[i].RemoveModifiedListener(new EventHandler(this._item_ListItemModified));

                base.RemoveRange(index, count);
            }
        }

        
        object ICloneable.Clone()
        {
            // Cloning through the interface gives the same deep copy as DeepCopy.
            return DeepCopy();
        }

        #endregion

        #region "Private members"
        private void    _item_ListItemModified(Object sender, EventArgs e)
        {
            int index; 
            
            lock (SyncRoot)
            {
                // If the same object is in the list twice, the first position is reported.
                index = base.IndexOf((T)sender);
            }
            
            // The event is raised outside the lock, so handlers run without holding SyncRoot.
            OnListItemModified(new ListItemEventArgs(index));
        }
        #endregion
    }
}
