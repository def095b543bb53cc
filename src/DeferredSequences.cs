/*
 * Hands a sequence-producing delegate, without calling it, to a new SearchableGrid.
 */
using System;
using System.Collections.Generic;

public static class DeferredSequences
{
    public static SearchableGrid<T> CreateDeferred<T>(Func<IEnumerable<T>> source)
    {
        return new SearchableGrid<T>(source);
    }
}
