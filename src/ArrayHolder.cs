using System;
using System.Runtime.CompilerServices;

/// <summary>
/// Wraps one Array as a SerializableValue; Clone copies the array reference and the chy value into
/// a new holder.
/// </summary>
internal sealed class ArrayHolder : SerializableValue
{
	private Array array;

	public Array GetArray()
	{
		return array;
	}

	public void SetArray(Array value)
	{
		array = value;
	}

	[SpecialName]
	public override object __ne5c8ce9cbea8e6271f7f9be5()
	{
		return GetArray();
	}

	[SpecialName]
	public override void SetValue(object value)
	{
		SetArray((Array)value);
	}

	public override SerializableValue Clone()
	{
		ArrayHolder clone = new ArrayHolder();
		clone.SetArray(array);
		clone.chz(chy());
		return clone;
	}

	public override SerializableValue CopyFrom(SerializableValue other)
	{
		chz(other.chy());
		int kind = other.chx();
		// Only kind 7, read through ArrayWrapper.dua, and kind 9, another ArrayHolder, are
		// accepted; any other kind throws, after chz has already been updated.
		if (kind == 7)
		{
			SetArray((Array)((ArrayWrapper)other).dua());
		}
		else if (kind == 9)
		{
			SetArray(((ArrayHolder)other).GetArray());
		}
		else
		{
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}
