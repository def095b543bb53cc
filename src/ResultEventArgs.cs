/*
 * Holds one EditorDocument and two ItemDescriptor lists for an event. The constructor stores them
 * without checks or copies, and each accessor method returns the stored reference.
 */
using System;
using System.Collections.Generic;

public sealed class ResultEventArgs : EventArgs
{
    private readonly EditorDocument result;
    private readonly System.Collections.Generic.IReadOnlyList<ItemDescriptor> primaryItems;
    private readonly System.Collections.Generic.IReadOnlyList<ItemDescriptor> secondaryItems;

    public ResultEventArgs(EditorDocument result, System.Collections.Generic.IReadOnlyList<ItemDescriptor> primaryItems, System.Collections.Generic.IReadOnlyList<ItemDescriptor> secondaryItems)
    {
        this.result = result;
        this.primaryItems = primaryItems;
        this.secondaryItems = secondaryItems;
    }

    /// <summary>
    /// A null passed to the constructor comes back here as null.
    /// </summary>
    public EditorDocument Result() => result;
    public System.Collections.Generic.IReadOnlyList<ItemDescriptor> PrimaryItems() => primaryItems;
    public System.Collections.Generic.IReadOnlyList<ItemDescriptor> SecondaryItems() => secondaryItems;
}
