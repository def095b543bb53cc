using System;

internal static class VolatileAccessor
{
	private static volatile int readSource;

	private static volatile int writeSink;

	/// <summary>
	/// Each value read is written to a volatile field and then to another, so the access
	/// happens as written and is not removed.
	/// </summary>
	public static void ReadByte(ref byte value)
	{
		readSource = value;
		writeSink = value;
	}

	public static void ReadInt(ref int value)
	{
		readSource = value;
		writeSink = value;
	}

	public static void ReadLong(ref long value)
	{
		readSource = (int)value;
		writeSink = (int)value;
	}

	public static void ReadChar(ref char value)
	{
		readSource = value;
		writeSink = value;
	}

	public static void ClearRange(Array array, int index, int length)
	{
		Array.Clear(array, index, length);
	}

	public static void ClearArray(Array array)
	{
		// Only dimension 0 is used for the length, so the clear is sized for a single-dimension
		// array.
		ClearRange(array, 0, array.GetLength(0));
	}
}
