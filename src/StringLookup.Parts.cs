// Stand-in for the missing pieces that only StringLookup's decoder uses (EntropySource,
// Sequences.MixingSequence, ItemIterator, IterableCollection, StringLookup.ProbeFlags). The encrypted
// string resource is not shipped, so StringLookup never reaches them: these are declarations that let
// it compile, not working ones, and they decode nothing. GetVersion reads a hidden string that the code
// parses as a version: the placeholder is no version, so it answers 0.0 then.
using System;

internal static partial class StringLookup
{
	[Flags]
	private enum ProbeFlags
	{
		Reflection = 1,
		ManagedCaller = 2,
		UnknownCaller = 4
	}

	internal static Version GetVersion(int id)
	{
		Version version;
		return Version.TryParse(StringLookup.GetString(id), out version) ? version : new Version(0, 0);
	}
}

internal static class EntropySource
{
	internal static long uqr()
	{
		throw new NotSupportedException();
	}
}

internal interface IterableCollection<T>
{
	ItemIterator<T> GetEnumerator();
}

internal interface ItemIterator<T>
{
	bool __n67d0341ca5be523c68a5328a();

	T __n9ce032227bcbe827c108f05a();

	void __n3e323fd3c0589cff15335a95();
}

namespace Sequences
{
	internal sealed class MixingSequence : IterableCollection<int>
	{
		public MixingSequence(int length)
		{
		}

		public int Seed { get; set; }

		ItemIterator<int> IterableCollection<int>.GetEnumerator()
		{
			throw new NotSupportedException();
		}
	}
}
