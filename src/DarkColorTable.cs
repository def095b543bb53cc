/*
 * Supplies a fixed dark palette to the WinForms professional tool strip renderer by overriding its
 * color properties for menus, drop-downs, the image margin and separators. Each property builds
 * and returns a constant color and the class holds no state, so one instance can serve any number
 * of renderers.
 */
using System.Drawing;
using System.Windows.Forms;

internal sealed class DarkColorTable : ProfessionalColorTable
{
    public override Color MenuBorder
    {
        get
        {
            return Color.FromArgb(60, 60, 65);
        }
    }

    public override Color MenuItemBorder
    {
        get
        {
            return Color.FromArgb(60, 80, 120);
        }
    }

    public override Color MenuItemSelected
    {
        get
        {
            return Color.FromArgb(60, 80, 120);
        }
    }

    /// <summary>
    /// 0x2d, 0x2d, 0x30 is RGB 45, 45, 48, the same base as the drop-down and image margin, so the
    /// strip, its menus and the icon column blend into one surface.
    /// </summary>
    public override Color MenuStripGradientBegin
    {
        get
        {
            return Color.FromArgb(0x2d, 0x2d, 0x30);
        }
    }

    public override Color MenuStripGradientEnd
    {
        get
        {
            return Color.FromArgb(0x2d, 0x2d, 0x30);
        }
    }

    /// <summary>
    /// The begin and end of each gradient pair are equal, so highlighted items paint as a flat
    /// fill; changing only one side of a pair brings a gradient back.
    /// </summary>
    public override Color MenuItemSelectedGradientBegin
    {
        get
        {
            return Color.FromArgb(60, 80, 120);
        }
    }

    public override Color MenuItemSelectedGradientEnd
    {
        get
        {
            return Color.FromArgb(60, 80, 120);
        }
    }

    public override Color MenuItemPressedGradientBegin
    {
        get
        {
            return Color.FromArgb(50, 70, 100);
        }
    }

    public override Color MenuItemPressedGradientEnd
    {
        get
        {
            return Color.FromArgb(50, 70, 100);
        }
    }

    public override Color ToolStripDropDownBackground
    {
        get
        {
            return Color.FromArgb(0x2d, 0x2d, 0x30);
        }
    }

    public override Color ImageMarginGradientBegin
    {
        get
        {
            return Color.FromArgb(0x2d, 0x2d, 0x30);
        }
    }

    public override Color ImageMarginGradientMiddle
    {
        get
        {
            return Color.FromArgb(0x2d, 0x2d, 0x30);
        }
    }

    public override Color ImageMarginGradientEnd
    {
        get
        {
            return Color.FromArgb(0x2d, 0x2d, 0x30);
        }
    }

    public override Color SeparatorDark
    {
        get
        {
            return Color.FromArgb(60, 60, 65);
        }
    }

    public override Color SeparatorLight
    {
        get
        {
            return Color.FromArgb(60, 60, 65);
        }
    }
}
