using System.Drawing;

/// <summary>
/// Named list entry shown with a fixed title and image.
/// </summary>
public sealed class ListItem : ItemDescriptor
{
    private string _name;

    public ListItem(string name)
    {
        SetName(name);
    }

    public string GetName()
    {
        return _name;
    }

    private void SetName(string name)
    {
        _name = name;
    }

    /// <summary>
    /// Every ListItem has the same title whatever its name.
    /// </summary>
    public override string GetTitle()
    {
        return StringLookup.GetString(-766085305);
    }

    public override Image GetImage()
    {
        return ImageResources.GetBitmap92();
    }

    public override string GetLabel()
    {
        // The label is always the title, never the name.
        return GetTitle();
    }
}
