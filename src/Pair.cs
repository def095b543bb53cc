/*
 * Immutable two-value holder with value equality: two pairs are equal when both components match
 * under their default comparers, and the hash mixes both component hashes.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

internal sealed class Pair<T0, T1>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T0 first;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T1 second;

	[DebuggerHidden]
	public Pair(T0 firstValue, T1 secondValue)
	{
		first = firstValue;
		second = secondValue;
	}

	public T0 GetFirst()
	{
		return first;
	}

	public T1 GetSecond()
	{
		return second;
	}

	[DebuggerHidden]
	public override bool Equals(object obj)
	{
		// A null or non-Pair argument fails the cast and compares unequal; null components equal
		// each other.
		Pair<T0, T1> pair = obj as Pair<T0, T1>;
		if (this == pair)
		{
			return true;
		}
		if (pair != null && EqualityComparer<T0>.Default.Equals(first, pair.first))
		{
			return EqualityComparer<T1>.Default.Equals(second, pair.second);
		}
		return false;
	}

	[DebuggerHidden]
	public override int GetHashCode()
	{
		return (EqualityComparer<T0>.Default.GetHashCode(first) + 88744685) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(second);
	}

	[DebuggerHidden]
	public override string ToString()
	{
		// Null components print as empty text.
		return string.Format(null, "{0}, {1}", first?.ToString(), second?.ToString());
	}
}
