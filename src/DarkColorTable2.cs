/*
 * Supplies a fixed dark palette to the WinForms professional renderer when passed to a
 * ToolStripProfessionalRenderer, covering menu strips, drop-downs, image margins, selection
 * highlights and separators. Each gradient pair returns one color for begin and end (and middle
 * for the image margin), so those areas paint as flat fills. Colors not overridden here fall back
 * to ProfessionalColorTable's defaults.
 */
using System.Drawing;
using System.Windows.Forms;

public sealed class DarkColorTable2 : ProfessionalColorTable
{
    public override Color MenuBorder
    {
        get
        {
            return Color.White;
        }
    }

    /// <summary>
    /// Transparent hides the outline the renderer draws around a highlighted item, leaving only the
    /// selection fill.
    /// </summary>
    public override Color MenuItemBorder
    {
        get
        {
            return Color.Transparent;
        }
    }

    public override Color MenuItemSelected
    {
        get
        {
            return Color.FromArgb(62, 62, 66);
        }
    }

    public override Color MenuStripGradientBegin
    {
        get
        {
            return Color.FromArgb(45, 45, 48);
        }
    }

    public override Color MenuStripGradientEnd
    {
        get
        {
            return Color.FromArgb(45, 45, 48);
        }
    }

    public override Color MenuItemSelectedGradientBegin
    {
        get
        {
            return Color.FromArgb(62, 62, 66);
        }
    }

    public override Color MenuItemSelectedGradientEnd
    {
        get
        {
            return Color.FromArgb(62, 62, 66);
        }
    }

    /// <summary>
    /// Pressed items use a shade darker than the strip, while hover uses a lighter one, so the two
    /// states stay distinct.
    /// </summary>
    public override Color MenuItemPressedGradientBegin
    {
        get
        {
            return Color.FromArgb(27, 27, 28);
        }
    }

    public override Color MenuItemPressedGradientEnd
    {
        get
        {
            return Color.FromArgb(27, 27, 28);
        }
    }

    public override Color ImageMarginGradientBegin
    {
        get
        {
            return Color.FromArgb(45, 45, 48);
        }
    }

    public override Color ImageMarginGradientMiddle
    {
        get
        {
            return Color.FromArgb(45, 45, 48);
        }
    }

    public override Color ImageMarginGradientEnd
    {
        get
        {
            return Color.FromArgb(45, 45, 48);
        }
    }

    /// <summary>
    /// The separator's dark and light lines share one gray, so it draws without the usual embossed
    /// look.
    /// </summary>
    public override Color SeparatorDark
    {
        get
        {
            return Color.FromArgb(80, 80, 85);
        }
    }

    public override Color SeparatorLight
    {
        get
        {
            return Color.FromArgb(80, 80, 85);
        }
    }

    /// <summary>
    /// Matches the strip and image margin color, so an open drop-down blends with the bar.
    /// </summary>
    public override Color ToolStripDropDownBackground
    {
        get
        {
            return Color.FromArgb(45, 45, 48);
        }
    }
}
