/*
 * Base for SerializableValue kinds with no single object value: both value accessors throw
 * InvalidOperationException unless a subclass overrides them.
 */
using System;
using System.Runtime.CompilerServices;

internal abstract class ObjectWrapperBase : SerializableValue
{
	[SpecialName]
	public override object __ne5c8ce9cbea8e6271f7f9be5()
	{
		throw new InvalidOperationException();
	}

	[SpecialName]
	public override void SetValue(object value)
	{
		throw new InvalidOperationException();
	}
}
