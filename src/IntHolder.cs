/// <summary>
/// Mutable box for a single int, read through GetValue and replaced through SetValue.
/// </summary>
internal sealed class IntHolder
{
	private int value;

	public int GetValue()
	{
		return value;
	}

	public void SetValue(int newValue)
	{
		value = newValue;
	}
}
