/*
 * Exposes one fixed position of every array in a list of short arrays as a read-only sequence,
 * reading data[i][rowIndex] on demand, so Count and values follow later changes to the list.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public sealed class ShortColumnView : IReadOnlyList<short>
{
    readonly List<short[]> data;
    readonly int rowIndex;

    /// <summary>
    /// idx is not checked here; an array shorter than idx + 1 throws when it is read.
    /// </summary>
    public ShortColumnView(List<short[]> d, int idx)
    {
        data = d ?? throw new ArgumentNullException(StringLookup.GetString(-766168466));
        rowIndex = idx;
    }

    public int Count
    {
        get { return data.Count; }
    }

    public short this[int index]
    {
        get
        {
            if (index < 0 || index >= data.Count)
                throw new ArgumentOutOfRangeException(StringLookup.GetString(-766168455));
            return data[index][rowIndex];
        }
    }

    public IEnumerator<short> GetEnumerator()
    {
        for (int i = 0; i < data.Count; i++)
            yield return data[i][rowIndex];
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
