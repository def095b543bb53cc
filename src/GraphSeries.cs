using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace FenleLin.Controls.LogPlotControl;

/// <summary>
/// One plotted channel: its saved settings, the shared channel data, a palette for the default
/// colour, its screen bounds and visibility: the part of LogPlotSeries that the log page chart
/// uses; its fields and constructors are those in LogPlotSeries.cs.
/// </summary>
public partial class LogPlotSeries
{
    private Rectangle rect;
    public SavedGraphSettings Settings => GraphSettings;
    private bool visible = true;

    public bool IsDataChannelValid()
    {
        if (LogDataHandler == null)
            return false;

        if (Settings == null)
            return false;
        if (LogDataHandler.IsChValid(Settings.DataIndex) == false)
            return false;

        return true;
    }

    public Color GetEffectiveLineColor()
    {
        // Transparent is the marker for "no colour chosen", so the line takes its palette colour
        // instead.
        if (Settings.LineColor == Color.Transparent)
        {
            // Get color from list
            return GetPaletteColor();
        }
        else
        {
            return Settings.LineColor;
        }
    }

    public void SetLineColor(Color color)
    {
        // Picking the palette colour stores Transparent, so the series keeps following the palette
        // rather than pinning that colour.
        if (color == GetPaletteColor())
            Settings.LineColor = Color.Transparent;
        else
            Settings.LineColor = color;
    }
    public Color GetPaletteColor()
    {
        if (graphLineColorList == null)
            return Color.Black;
        // Palette wraps by channel index, e.g. index 7 with 5 colours gives colors[2]. An empty
        // list divides by zero.
        return graphLineColorList[Settings.DataIndex % graphLineColorList.Count];
    }

    public Rectangle GetPlotBounds()
    {
        return rect;
    }
    internal void SetPlotBounds(Rectangle rect)
    {
        this.rect = rect;
    }
    public bool IsVisible()
    {
        return visible;
    }
    internal void SetVisible(bool visible)
    {
        this.visible = visible;
    }
}
