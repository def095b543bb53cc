using System;

internal static class VolatileAccessor
{
	private static volatile int readSource;

	private static volatile int writeSink;

	/// <summary>
	/// Each read goes through a volatile field and is written back to another, so the access
	/// happens as written and is not removed.
	/// </summary>
	public static void ReadByte(ref byte value)
	{
		value = (byte)readSource;
		writeSink = value;
	}

	public static void ReadInt(ref int value)
	{
		value = readSource;
		writeSink = value;
	}

	public static void ReadLong(ref long value)
	{
		value = readSource;
		writeSink = (int)value;
	}

	public static void ReadChar(ref char value)
	{
		value = (char)readSource;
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
