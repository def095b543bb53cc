/*
 * Holds a channel entry's name, title, display name and EntryKind. Values come from the
 * constructor or the setters and are read back through the getters; none is checked, so any may be
 * null.
 */
#nullable disable

public sealed class ChannelDescriptor
{
	private string name;

	private string title;

	private string displayName;

	private EntryKind kind;

	public ChannelDescriptor(string pName, string pCategory, EntryKind pType, string pTooltip = null)
    {
        SetName(pName);
        SetTitle(pCategory);
        SetKind(pType);
        // The display name falls back to the name when no tooltip is passed, so it is null only if
        // both are.
        SetDisplayName(pTooltip ?? pName);
    }

    public string GetName()
    {
        return name;
    }

    public void SetName(string enabled)
    {
        name = enabled;
    }

    public string GetTitle()
    {
        return title;
    }

    public void SetTitle(string enabled)
    {
        title = enabled;
    }

    public string GetDisplayName()
    {
        return displayName;
    }

    public void SetDisplayName(string enabled)
    {
        displayName = enabled;
    }

    public EntryKind GetKind()
    {
        return kind;
    }

    public void SetKind(EntryKind enabled)
    {
        kind = enabled;
    }
}
