/*
 * Holds a label and a list of Diagnostic items, and reports whether that list has none.
 */
using System.Collections.Generic;

public sealed class ItemCollection
{
	public string Label;

	public List<Diagnostic> Items = new List<Diagnostic>();

	public ItemCollection()
	{
	}

	public bool IsEmpty()
	{
		return Items.Count == 0;
	}
}
