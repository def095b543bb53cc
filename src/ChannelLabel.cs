/*
 * Stores an ECU channel's name, index and optional label, and turns them into caption text through
 * ToString; the index plays no part in that text.
 */
#nullable disable

public sealed class ChannelLabel
{
	private string name;

	private int index;

	private string label;

	public string GetName()
    {
        return name;
    }

    public void SetName(string enabled)
    {
        name = enabled;
    }

    public int GetIndex()
    {
        return index;
    }

    public void SetIndex(int enabled)
    {
        index = enabled;
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string enabled)
    {
        label = enabled;
    }

    public override string ToString()
    {
		// Name "2" with label "Boost" gives "ECU 2: Boost"; a null or empty label drops the colon
		// and gives "ECU 2".
		if (!string.IsNullOrEmpty(GetLabel()))
		{
			string text = GetName();
			string text2 = ": ";
			return "ECU " + text + text2 + GetLabel();
		}
		return "ECU " + GetName();
	}
}
