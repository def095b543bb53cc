using System.Collections.Generic;
using System.Drawing;
using System.Linq;

/// <summary>
/// One plotted channel: its saved settings, the shared channel data, a palette for the default
/// colour, its screen bounds and visibility.
/// </summary>
public sealed class GraphSeries
{
    private List<Color> colors;
    private Rectangle rect;
    public LogData Channels;
    public FenleLin.Controls.LogPlotControl.SavedGraphSettings Settings = FenleLin.Controls.LogPlotControl.SavedGraphSettings.GetDefault();
    private bool visible = true;

    public GraphSeries(int channelIndex, int plotarea, LogData config, List<Color> cols)
    {
        Settings = new FenleLin.Controls.LogPlotControl.SavedGraphSettings(main.Main.SavedGraphSetups.GetSetupForDataIndex(channelIndex));
        Settings.DataIndex = channelIndex;
        if(plotarea != -1)
            Settings.PlotArea = plotarea;
        Channels = config;
        colors = cols;
    }

    public GraphSeries(GraphSeries oldData)
    {
        // Settings here is the default from the field initialiser; only the listed fields are
        // copied onto it.
        Settings.DataIndex = oldData.Settings.DataIndex;
        Settings.PlotArea = oldData.Settings.PlotArea;
        Settings.LineColor = oldData.Settings.LineColor;
        Settings.MinSizeProcent = oldData.Settings.MinSizeProcent;
        Settings.MaxSizeProcent = oldData.Settings.MaxSizeProcent;
        Channels = oldData.Channels;
        colors = oldData.colors;
        Settings.ZeroValue = oldData.Settings.ZeroValue;
        Settings.FullScale = oldData.Settings.FullScale;
        Settings.AutoRange = oldData.Settings.AutoRange;
    }

    public bool IsDataChannelValid()
    {
        if (Channels == null)
            return false;

        if (Settings == null)
            return false;
        if (Channels.IsChValid(Settings.DataIndex) == false)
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
        if (colors == null)
            return Color.Black;
        // Palette wraps by channel index, e.g. index 7 with 5 colours gives colors[2]. An empty
        // list divides by zero.
        return colors[Settings.DataIndex % colors.Count];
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
    public override string ToString()
    {
        // Checks data and index before asking for the name, so a bad channel shows the error text
        // instead.
        if (this.IsDataChannelValid())
            return Channels.GetChName(Settings.DataIndex);
        return "<ERROR Reading Data>";
    }
}
