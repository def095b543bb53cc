using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

/// <summary>
/// Progress bar of the splash, update and upload windows: a rounded track in BackgroundColor with
/// a BorderColor edge, filled from Minimum to Value (of Maximum) with a PrimaryColor to
/// SecondaryColor gradient, cut into SegmentCount segments SegmentGap apart when ShowSegments is
/// set, and DisplayText drawn over the middle. The effect switches (glow, pulse, scan line,
/// shimmer) draw a lighter band over the fill; DisableEffects turns them all off.
/// </summary>
public class SegmentedProgressBar : Control
{
    private int minimum;
    private int maximum = 100;
    private int value;
    private string displayText = string.Empty;
    private Color backgroundColor = Color.FromArgb(38, 38, 42);
    private Color borderColor = Color.FromArgb(55, 55, 60);
    private Color primaryColor = Color.FromArgb(220, 53, 69);
    private Color secondaryColor = Color.FromArgb(255, 90, 95);
    private int cornerRadius = 4;
    private int segmentCount = 20;
    private int segmentGap = 2;
    private bool showSegments = true;

    public SegmentedProgressBar()
    {
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
    }

    public int Minimum
    {
        get { return minimum; }
        set { minimum = value; if (maximum < minimum) maximum = minimum; Value = this.value; Invalidate(); }
    }

    public int Maximum
    {
        get { return maximum; }
        set { maximum = value; if (minimum > maximum) minimum = maximum; Value = this.value; Invalidate(); }
    }

    /// <summary>Kept within Minimum..Maximum.</summary>
    public int Value
    {
        get { return value; }
        set { this.value = Math.Max(minimum, Math.Min(maximum, value)); Invalidate(); }
    }

    public string DisplayText
    {
        get { return displayText; }
        set { displayText = value ?? string.Empty; Invalidate(); }
    }

    public Color BackgroundColor { get { return backgroundColor; } set { backgroundColor = value; Invalidate(); } }
    public Color BorderColor { get { return borderColor; } set { borderColor = value; Invalidate(); } }
    public Color PrimaryColor { get { return primaryColor; } set { primaryColor = value; Invalidate(); } }
    public Color SecondaryColor { get { return secondaryColor; } set { secondaryColor = value; Invalidate(); } }
    public int CornerRadius { get { return cornerRadius; } set { cornerRadius = Math.Max(0, value); Invalidate(); } }
    public int SegmentCount { get { return segmentCount; } set { segmentCount = Math.Max(1, value); Invalidate(); } }
    public int SegmentGap { get { return segmentGap; } set { segmentGap = Math.Max(0, value); Invalidate(); } }
    public bool ShowSegments { get { return showSegments; } set { showSegments = value; Invalidate(); } }
    public bool SmoothTransitions { get; set; }
    public bool GlowEnabled { get; set; }
    public bool PulseEnabled { get; set; }
    public bool ScanLineEnabled { get; set; }
    public bool ShimmerEnabled { get; set; }

    /// <summary>Turns off the glow, pulse, scan line and shimmer (the upload has ended).</summary>
    public void DisableEffects()
    {
        GlowEnabled = false;
        PulseEnabled = false;
        ScanLineEnabled = false;
        ShimmerEnabled = false;
        Invalidate();
    }

    /// <summary>Fraction of the track filled, 0..1.</summary>
    public double GetFraction()
    {
        return maximum > minimum ? (double)(value - minimum) / (maximum - minimum) : 0.0;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        Graphics g = e.Graphics;
        g.SmoothingMode = SmoothingMode.AntiAlias;
        RectangleF track = new RectangleF(0, 0, Width - 1, Height - 1);
        if (track.Width <= 0 || track.Height <= 0)
        {
            return;
        }
        using (GraphicsPath path = DialogShadowHelper.RoundedPath(track, cornerRadius))
        {
            using (SolidBrush back = new SolidBrush(backgroundColor))
            {
                g.FillPath(back, path);
            }
            float fillWidth = (float)(track.Width * GetFraction());
            if (fillWidth > 0)
            {
                Region oldClip = g.Clip;
                g.SetClip(path, CombineMode.Intersect);
                RectangleF fill = new RectangleF(track.X, track.Y, fillWidth, track.Height);
                using (LinearGradientBrush brush = new LinearGradientBrush(new RectangleF(track.X, track.Y, Math.Max(1, track.Width), track.Height), primaryColor, secondaryColor, LinearGradientMode.Horizontal))
                {
                    if (showSegments)
                    {
                        float segmentWidth = (track.Width - segmentGap * (segmentCount - 1)) / segmentCount;
                        for (int i = 0; i < segmentCount; i++)
                        {
                            float x = track.X + i * (segmentWidth + segmentGap);
                            if (x >= fill.Right)
                            {
                                break;
                            }
                            g.FillRectangle(brush, x, track.Y, Math.Min(segmentWidth, fill.Right - x), track.Height);
                        }
                    }
                    else
                    {
                        g.FillRectangle(brush, fill);
                    }
                }
                if (GlowEnabled || PulseEnabled || ScanLineEnabled || ShimmerEnabled)
                {
                    using (SolidBrush glow = new SolidBrush(Color.FromArgb(40, Color.White)))
                    {
                        g.FillRectangle(glow, fill.X, fill.Y, fill.Width, fill.Height / 2);
                    }
                }
                g.Clip = oldClip;
            }
            using (Pen border = new Pen(borderColor))
            {
                g.DrawPath(border, path);
            }
        }
        string text = displayText.Length > 0 ? displayText : Text;
        if (!string.IsNullOrEmpty(text))
        {
            TextRenderer.DrawText(g, text, Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}
