/*
 * Event-argument types that carry list positions: a single item index, a start index with a count,
 * or that range plus a ListModification value. Each stores its constructor arguments unchanged and
 * exposes them through getter methods rather than properties.
 */
using System;

namespace Calvato.Collections
{
    [Serializable]
    public sealed class ListItemEventArgs : EventArgs
    {
        private int itemIndex;

        public ListItemEventArgs(int itemIndex)
        {
            this.itemIndex = itemIndex;
        }

        public int ItemIndex()
        {
            return this.itemIndex;
        }
    }

    /// <summary>
    /// Adds the ListModification value to the inherited start index and count, so a handler learns
    /// both what changed and where.
    /// </summary>
    [Serializable]
    public sealed class ListModificationEventArgs : ListRangeEventArgs
    {
        private ListModification modification;

        public ListModificationEventArgs(ListModification modification, int startIndex, int count)
            : base(startIndex, count)
        {
            this.modification = modification;
        }

        public ListModification Modification()
        {
            return this.modification;
        }
    }

    [Serializable]
    public class ListRangeEventArgs : EventArgs
    {
        private int startIndex;

        private int count;

        /// <summary>
        /// No check is made on either value, so a negative start or count is stored as given.
        /// </summary>
        public ListRangeEventArgs(int startIndex, int count)
        {
            this.startIndex = startIndex;
            this.count = count;
        }

        public int StartIndex()
        {
            return this.startIndex;
        }

        public int Count()
        {
            return this.count;
        }
    }
}
