/*
 * Helpers for taking a list's first element with a default fallback and for comparing two byte
 * arrays element by element.
 */
using System;
using System.Collections.Generic;

internal static class CollectionUtils
{
    /// <summary>
    /// An empty list yields default(T), such as null or 0, while a null list throws.
    /// </summary>
    internal static T FirstElementOrDefault<T>(List<T> myList)
    {
        if (myList == null)
            throw new ArgumentNullException();

        if (myList.Count > 0)
            return myList[0];

        return default(T);
    }

    /// <summary>
    /// Compares if byte arrays are identical
    /// </summary>
    internal static bool ByteArraysEqual(byte[] a, byte[] b)
    {
        if (a == null || b == null)
        {
            throw new ArgumentNullException();
        }

        // The same instance skips the length check and the loop.
        if (a == b)
        {
            return true;
        }

        if (a.Length != b.Length)
        {
            return false;
        }

        for (int i = 0; i < a.Length; i++)
        {
            if (a[i] != b[i])
            {
                return false;
            }
        }

        return true;
    }
}
