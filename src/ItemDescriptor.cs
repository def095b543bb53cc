/*
 * Base item with an overridable title and image; the label defaults to the title, so overriding
 * GetTitle also changes GetLabel.
 */
using FenleLin.ECUCom;
using System.Drawing;

public class ItemDescriptor
{
    public virtual string GetTitle()
    {
        return StringLookup.GetString(-766085442);
    }

    public virtual Image GetImage()
    {
        return ImageResources.GetBitmap5();
    }

    public virtual string GetLabel()
    {
        return this.GetTitle();
    }
}
