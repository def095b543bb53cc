using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

/// <summary>
/// Control that draws memory map entries as colored blocks laid out over wrapped rows,
/// scaled to a total span. Supports mouse hover for tooltip display with entry details.
/// </summary>
public sealed class MemoryMapControl : Control
{
    // Cached GDI+ resources
    private SolidBrush[] fillBrushes;
    private SolidBrush[] highlightBrushes; // for hover/selection
    private Pen[] outlinePens;
    private Font labelFont;
    private StringFormat labelFormat;

    // Hover state
    private Row hoveredRow; // currently hovered entry
    private ToolTip toolTip;
    private Point lastMousePosition;

    // Configuration
    private List<MemoryMapEntry> memoryBlocks = new List<MemoryMapEntry>();
    private int timeSpan = 1; // total span mapped onto all rows
    private List<Row> rows = new List<Row>(); // computed pixel geometry
    private bool layoutDirty = true; // needs layout recalc
    private int minLabelWidth = 40; // minimum segment width to show label

    // Distinct colors for entries
    private static readonly Color[] Palette = new Color[]
    {
        Color.FromArgb(207, 0, 0),     // Red
        Color.FromArgb(0, 207, 138),   // Green-cyan
        Color.FromArgb(165, 0, 207),   // Purple
        Color.FromArgb(207, 110, 0),   // Orange
        Color.FromArgb(0, 193, 207),   // Cyan
        Color.FromArgb(207, 0, 138),   // Magenta
        Color.FromArgb(207, 165, 0),   // Yellow-orange
        Color.FromArgb(0, 138, 207),   // Blue
        Color.FromArgb(207, 0, 55),    // Crimson
        Color.FromArgb(193, 207, 0),   // Yellow-green
        Color.FromArgb(0, 83, 207),    // Medium blue
        Color.FromArgb(83, 207, 0),    // Lime green
        Color.FromArgb(0, 28, 207),    // Dark blue
    };

    public MemoryMapControl()
    {
        // Double buffering with all painting in WM_PAINT avoids flicker when hovering invalidates
        // the whole control. ResizeRedraw repaints after each resize.
        SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                 ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        BackColor = Color.FromArgb(240, 240, 240);

        CreateResources();
        CreateToolTip();
    }

    private void CreateResources()
    {
        labelFont = new Font(StringLookup.GetString(-766032267), 7f);
        labelFormat = new StringFormat()
        {
            LineAlignment = StringAlignment.Center,
            Alignment = StringAlignment.Center,
            Trimming = StringTrimming.EllipsisCharacter,
            FormatFlags = StringFormatFlags.NoWrap
        };

        int colorCount = Palette.Length;
        fillBrushes = new SolidBrush[colorCount];
        highlightBrushes = new SolidBrush[colorCount];
        outlinePens = new Pen[colorCount];
        for (int i = 0; i < colorCount; i++)
        {
            // Normal fill is semi-transparent (alpha 100). The hover fill uses alpha 180 so the
            // hovered entry stands out against the same hue.
            fillBrushes[i] = new SolidBrush(Color.FromArgb(100, Palette[i]));
            highlightBrushes[i] = new SolidBrush(Color.FromArgb(180, Palette[i]));
            outlinePens[i] = new Pen(Palette[i], 1f);
        }
    }

    private void CreateToolTip()
    {
        toolTip = new ToolTip()
        {
            InitialDelay = 150,
            ReshowDelay = 50,
            AutoPopDelay = 10000,
            UseAnimation = false,
            UseFading = false
        };
    }

    public List<MemoryMapEntry> GetMemoryBlocks()
    {
        return memoryBlocks;
    }

    public void SetMemoryBlocks(List<MemoryMapEntry> blocks)
    {
        memoryBlocks = blocks ?? new List<MemoryMapEntry>();
        layoutDirty = true;
        // The old Row objects are thrown away on the next layout, so a stale hover reference would
        // never match again.
        hoveredRow = null;
        Invalidate();
    }

    public int GetTimeSpan()
    {
        return timeSpan;
    }

    public void SetTimeSpan(int span)
    {
        // The span is at least 1 because ComputeLayout divides by it.
        timeSpan = Math.Max(1, span);
        layoutDirty = true;
        Invalidate();
    }

    public int GetMinLabelWidth()
    {
        return minLabelWidth;
    }

    public void SetMinLabelWidth(int width)
    {
        // Label width only affects drawing, so the layout is not marked dirty.
        minLabelWidth = Math.Max(0, width);
        Invalidate();
    }

    /// <summary>
    /// Pre-computes pixel geometry for all entries, handling entries that wrap across
    /// multiple pixel rows. Each segment's start/end x-coordinates are calculated
    /// proportionally to the entry's position within the total span.
    /// </summary>
    private void ComputeLayout()
    {
        rows.Clear();
        // With no entries or a zero-size client area, the layout stays empty but is marked clean,
        // so painting and hit-testing see no rows.
        if (memoryBlocks == null || memoryBlocks.Count == 0 || Width <= 0 || Height <= 0)
        {
            layoutDirty = false;
            return;
        }

        int width = Width;
        int height = Height;
        int rowCount = Math.Max(1, height / 32); // number of pixel rows
        // Pixels per unit, with all rows laid end to end as one strip. For example, width 400 and
        // height 100 give 3 rows, so a 1200-pixel strip; with a span of 1200 the scale is 1.0.
        // timeSpan is never below 1, so this never divides by zero.
        double scale = ((double)width * rowCount) / timeSpan; // pixels per unit across all rows

        int colorIndex = 0;

        foreach (MemoryMapEntry entry in memoryBlocks)
        {
            if (entry.Size <= 0) continue; // skip zero-length entries

            Row row = new Row()
            {
                Block = entry,
                Lane = colorIndex,
                UsedWidth = 0
            };

            // Calculate absolute start/end positions across all rows
            double startPos = entry.Start * scale;
            double endPos = (entry.Start + entry.Size) * scale;

            int firstRow, lastRow;
            // Row and x come from dividing the strip position by the width. For example, Start 350
            // and Size 100 at scale 1.0 start at row 0, x 350, and end at row 1, x 50. That gives
            // two segments, 350..400 and 0..50.
            int startRow = (int)(startPos / width);
            int startX = (int)(startPos % width);
            int endRow = (int)(endPos / width);
            int endX = (int)(endPos % width);

            firstRow = Math.Max(0, startRow);
            // Clamping cuts entries that run past the span at the last row. An entry that starts
            // after the last row gets no segments and is not added, but it still uses up a color.
            lastRow = Math.Min(rowCount - 1, endRow);

            // Build segment list for each spanned row
            for (int r = firstRow; r <= lastRow; r++)
            {
                int left = (r == firstRow) ? startX : 0;
                int right = (r == endRow) ? endX : width;
                // Every segment is at least 1px wide, so tiny entries stay visible and can be
                // hit-tested. It also covers an entry that ends exactly on a row boundary, where
                // endX is 0.
                int segmentWidth = Math.Max(1, right - left);

                // Segment Y is r * 32 + 1 and the height is 24, inside the 25px white band that
                // DrawBackground draws. The row index is recovered later as (Y - 1) / 32, so these
                // constants must change together.
                Rectangle bounds = new Rectangle(left, r * 32 + 1, segmentWidth, 24);

                // Mark start/end edges for drawing black separator lines
                bool isRowStart = (r == firstRow);
                bool isRowEnd = (r == lastRow);

                row.Segments.Add(new Segment()
                {
                    Bounds = bounds,
                    IsRowStart = isRowStart,
                    IsRowEnd = isRowEnd
                });
                row.UsedWidth += segmentWidth;
            }

            if (row.Segments.Count > 0)
                rows.Add(row);

            // The color advances once per entry with a positive length, so neighbouring entries
            // differ. Zero-length entries are skipped before this line and do not use a color.
            colorIndex = (colorIndex + 1) % Palette.Length;
        }

        // Collect the x-position where each entry starts, per row.
        // Then clear the end marker of any segment whose right edge meets
        // another entry's start in the same row, so only one separator is drawn.
        Dictionary<int, HashSet<int>> startsByRow = new Dictionary<int, HashSet<int>>();
        foreach (Row r in rows)
        {
            if (r.Segments.Count > 0)
            {
                Segment first = r.Segments[0];
                // This inverts the Y formula used when segments are built.
                int rowIndex = (first.Bounds.Y - 1) / 32;
                if (!startsByRow.TryGetValue(rowIndex, out HashSet<int> starts))
                {
                    starts = new HashSet<int>();
                    startsByRow[rowIndex] = starts;
                }
                starts.Add(first.Bounds.Left);
            }
        }

        foreach (Row r in rows)
        {
            foreach (Segment segment in r.Segments)
            {
                if (segment.IsRowEnd)
                {
                    int rowIndex = (segment.Bounds.Y - 1) / 32;
                    int right = segment.Bounds.Right;
                    if (startsByRow.TryGetValue(rowIndex, out HashSet<int> starts) && starts.Contains(right))
                    {
                        // Only one black line is drawn where one entry ends at the exact pixel
                        // where another begins.
                        segment.IsRowEnd = false; // next entry's start line serves as the separator
                    }
                }
            }
        }

        layoutDirty = false;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        // Layout is computed lazily on paint, so a batch of setter calls or resizes costs only one
        // recalculation.
        if (layoutDirty) ComputeLayout();

        Graphics g = e.Graphics;
        g.SmoothingMode = SmoothingMode.HighSpeed;
        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

        int width = Width;
        // This must match the rowCount formula in ComputeLayout, or the bands and segments will
        // not line up.
        int rowCount = Math.Max(1, Height / 32);

        DrawBackground(g, width, rowCount);
        DrawRows(g);
    }

    /// <summary>
    /// Draws 25px-high white background rectangles with #b4b4b4 separators,
    /// each separated by 7px of field background.
    /// </summary>
    private void DrawBackground(Graphics g, int width, int rowCount)
    {
        int x = 0;
        int y = 0;
        using (Pen separatorPen = new Pen(Color.FromArgb(180, 180, 180)))
        {
            for (int i = 0; i < rowCount; i++)
            {
                y = i * 32;
                g.FillRectangle(Brushes.White, x, y, width, 25);
                g.DrawLine(separatorPen, x, y, width, y);
                g.DrawLine(separatorPen, x, y + 25, width, y + 25);
            }
        }
    }

    /// <summary>
    /// Renders the entries. Each entry's segments are drawn as colored rectangles.
    /// The hovered entry is highlighted.
    /// </summary>
    private void DrawRows(Graphics g)
    {
        foreach (Row row in rows)
        {
            bool isHovered = (row == hoveredRow);
            int lane = row.Lane;

            SolidBrush brush = isHovered ? highlightBrushes[lane] : fillBrushes[lane];
            Pen outlinePen = outlinePens[lane];

            foreach (Segment segment in row.Segments)
            {
                Rectangle bounds = segment.Bounds;
                g.FillRectangle(brush, bounds);

                // Draw black separator lines on start/end edges of the whole entry
                if (segment.IsRowStart)
                    g.DrawLine(Pens.Black, bounds.Left, bounds.Top, bounds.Left, bounds.Bottom);
                if (segment.IsRowEnd)
                    g.DrawLine(Pens.Black, bounds.Right - 1, bounds.Top, bounds.Right - 1, bounds.Bottom);

                // Name label in black text when segment is wide enough
                if (bounds.Width >= minLabelWidth)
                {
                    Rectangle textBounds = new Rectangle(bounds.X + 2, bounds.Y, bounds.Width - 4, bounds.Height);
                    // A label is skipped when the 2px padding on each side leaves 10px or less,
                    // even if minLabelWidth is set lower.
                    if (textBounds.Width > 10)
                    {
                        g.DrawString(row.Block.Name, labelFont, Brushes.Black, textBounds, labelFormat);
                    }
                }
            }
            if (isHovered)
            {
                foreach (Segment segment in row.Segments)
                {
                    // DrawRectangle covers width + 1 by height + 1 pixels, so 1 is subtracted to
                    // keep the outline inside the segment.
                    g.DrawRectangle(outlinePen, segment.Bounds.X, segment.Bounds.Y, segment.Bounds.Width - 1, segment.Bounds.Height - 1);
                }
            }
        }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        // Until a paint has rebuilt the layout, rows may hold stale geometry, so hovering is
        // ignored.
        if (layoutDirty) return;

        lastMousePosition = e.Location;
        Row hit = HitTest(e.Location);
        // The tooltip and repaint update only when the hovered entry changes, not on every pixel
        // of movement.
        if (hit != hoveredRow)
        {
            hoveredRow = hit;
            UpdateToolTip(hit, e.Location);
            Invalidate();
        }
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        base.OnMouseLeave(e);
        if (hoveredRow != null)
        {
            hoveredRow = null;
            toolTip.Hide(this);
            Invalidate();
        }
    }

    /// <summary>
    /// Performs hit testing to find the entry under the given point.
    /// Iterates in reverse so that later-drawn entries have priority when segments overlap.
    /// Returns null if no entry is hit.
    /// </summary>
    private Row HitTest(Point point)
    {
        // Rows are drawn in list order, so scanning backwards returns the entry that is visually
        // on top.
        for (int i = rows.Count - 1; i >= 0; i--)
        {
            Row row = rows[i];
            foreach (Segment segment in row.Segments)
            {
                if (segment.Bounds.Contains(point))
                    return row;
            }
        }
        return null;
    }

    private void UpdateToolTip(Row row, Point location)
    {
        if (row != null)
        {
            MemoryMapEntry entry = row.Block;
            // End is exclusive: one past the last unit, matching how the segments are laid out.
            int end = entry.Start + entry.Size;
            string text = string.Format(
                StringLookup.GetString(-766289906),
                entry.Name, entry.Start, end, entry.Size, FormatSize(entry.Size));
            toolTip.Show(text, this, location.X + 15, location.Y + 15);
        }
        else
        {
            toolTip.Hide(this);
        }
    }

    /// <summary>
    /// Formats a size with a unit chosen by its magnitude.
    /// </summary>
    private static string FormatSize(int size)
    {
        // Thresholds are powers of 1024; sizes below 1024 are formatted as a plain integer.
        if (size >= 1048576)
        {
            return string.Format(StringLookup.GetString(-766289711), size / 1048576.0);
        }

        if (size >= 1024)
        {
            return string.Format(StringLookup.GetString(-766289695), size / 1024.0);
        }

        return string.Format(StringLookup.GetString(-766289679), size);
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        // This only marks the layout dirty; ResizeRedraw causes the repaint that rebuilds it.
        layoutDirty = true;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            labelFont?.Dispose();
            labelFormat?.Dispose();
            toolTip?.Dispose();
            DisposeAll(fillBrushes);
            DisposeAll(highlightBrushes);
            DisposeAll(outlinePens);
        }
        base.Dispose(disposing);
    }

    private static void DisposeAll<T>(T[] items) where T : IDisposable
    {
        if (items != null)
        {
            foreach (T item in items)
            {
                if (item != null) item.Dispose();
            }
        }
    }

    // Internal geometry caching
    private sealed class Row
    {
        public MemoryMapEntry Block;
        public int Lane; // color index
        /// <summary>
        /// Sum of this entry's segment widths in pixels.
        /// </summary>
        public int UsedWidth; // total pixel width
        public List<Segment> Segments = new List<Segment>();
    }

    private sealed class Segment
    {
        public Rectangle Bounds;
        /// <summary>
        /// Marks the entry's first segment, where a black start line is drawn.
        /// </summary>
        public bool IsRowStart; // true for first segment of an entry
        /// <summary>
        /// Marks the entry's last segment. ComputeLayout clears it when another entry starts at the
        /// same x in that row.
        /// </summary>
        public bool IsRowEnd; // true for last segment of an entry
    }
}
