using System;

public sealed class SourceEventArgs : EventArgs
{
	private readonly ItemDescriptor source;

	public SourceEventArgs(ItemDescriptor source)
	{
		this.source = source;
	}

	public ItemDescriptor GetSource()
	{
		return source;
	}
}
