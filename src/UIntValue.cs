/*
 * Holds a uint as a SerializableValue, converting incoming boxed values and other value nodes to
 * it. Unless compiled as checked, the casts wrap or truncate instead of failing: an int of -1
 * becomes 4294967295 and a double 3.9 becomes 3.
 */
using System;

internal sealed class UIntValue : SerializableValue
{
	private uint value;

	public uint ReadValue()
	{
		return value;
	}

	public void WriteValue(uint value)
	{
		this.value = value;
	}

	public override object GetBoxedValue()
	{
		return ReadValue();
	}

	public override void SetBoxedValue(object value)
	{
		switch (value)
		{
			case short n:
				WriteValue((uint)n);
				break;
			case int n:
				WriteValue((uint)n);
				break;
			case long n:
				WriteValue((uint)n);
				break;
			case ulong n:
				WriteValue((uint)n);
				break;
			case float n:
				WriteValue((uint)n);
				break;
			case double n:
				WriteValue((uint)n);
				break;
			default:
				// Other types, such as byte, ushort or string, go through Convert.ToUInt32, which
				// range-checks, so a negative sbyte throws OverflowException.
				WriteValue(Convert.ToUInt32(value));
				break;
		}
	}

	public override SerializableValue Clone()
	{
		UIntValue clone = new UIntValue();
		clone.WriteValue(this.value);
		// The clone gets the same key as well as the value.
		clone.SetKey(GetKey());
		return clone;
	}

	public override SerializableValue CopyFrom(SerializableValue other)
	{
		// The key is copied before the kind is checked, so it has already changed when an
		// unsupported kind throws.
		SetKey(other.GetKey());

		switch (other.GetKind())
		{
			case ValueKind.Int64: WriteValue((uint)((LongNode)other).GetValue()); break;
			case ValueKind.UInt64: WriteValue((uint)((UInt64Node)other).GetValue()); break;
			case ValueKind.SByte: WriteValue((uint)((SByteNode)other).GetValue()); break;
			case ValueKind.Boolean: WriteValue((uint)((BooleanNode)other).GetValue()); break;
			case ValueKind.Single: WriteValue((uint)((SingleNode)other).GetValue()); break;
			case ValueKind.Double: WriteValue((uint)((DoubleNode)other).GetValue()); break;
			case ValueKind.UInt: WriteValue(((UIntValue)other).ReadValue()); break;
			case ValueKind.UInt16: WriteValue((uint)((UInt16Node)other).GetValue()); break;
			case ValueKind.UInt32: WriteValue((uint)((UInt32Node)other).GetValue()); break;
			case ValueKind.Reference: WriteValue(Convert.ToUInt32((object)((ReferenceNode)other).GetValue())); break;
			case ValueKind.Array: WriteValue(Convert.ToUInt32(((ArrayWrapper)other).GetValue())); break;
			case ValueKind.IntPtr: WriteValue((uint)(int)((IntPtrNode)other).GetValue()); break;
			case ValueKind.UIntPtr: WriteValue((uint)((UIntPtrNode)other).GetValue()); break;
			case ValueKind.SingleValue: WriteValue((uint)((SingleValue2)other).GetValue()); break;
			case ValueKind.Decimal: WriteValue((uint)((DecimalNode)other).GetValue()); break;
			default: throw new ArgumentOutOfRangeException();
		}
		// Returns this instance so calls can be chained.
		return this;
	}
}
