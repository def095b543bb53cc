// Stand-in for the DevAge drawing library (DevAge.Drawing), written from this project's callers:
// the alignment, padding, border and background pieces that SourceGrid views are dressed with.
using System.Drawing;

namespace DevAge.Drawing
{
    public enum ContentAlignment
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    public struct Padding
    {
        public float Left;
        public float Top;
        public float Right;
        public float Bottom;

        public Padding(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        internal RectangleF Shrink(RectangleF r)
        {
            return new RectangleF(r.X + Left, r.Y + Top, System.Math.Max(0f, r.Width - Left - Right), System.Math.Max(0f, r.Height - Top - Bottom));
        }
    }

    /// <summary>A border: draws itself inside a cell rectangle.</summary>
    public interface IBorder
    {
        void Draw(Graphics g, Rectangle r);
    }

    public struct BorderLine
    {
        public Color Color;
        public float Width;

        public BorderLine(Color color, float width)
        {
            Color = color;
            Width = width;
        }
    }

    public struct RectangleBorder : IBorder
    {
        public BorderLine Top;
        public BorderLine Bottom;
        public BorderLine Left;
        public BorderLine Right;

        public static readonly RectangleBorder NoBorder = new RectangleBorder(new BorderLine(Color.Transparent, 0f));

        public RectangleBorder(BorderLine line)
        {
            Top = line;
            Bottom = line;
            Left = line;
            Right = line;
        }

        public RectangleBorder(BorderLine top, BorderLine bottom, BorderLine left, BorderLine right)
        {
            Top = top;
            Bottom = bottom;
            Left = left;
            Right = right;
        }

        /// <summary>A raised border: light colour on the top and left sides, dark colour on the bottom and right.</summary>
        public static RectangleBorder CreateRaisedBorder(float width, Color lightColor, Color darkColor)
        {
            return new RectangleBorder(new BorderLine(lightColor, width), new BorderLine(darkColor, width), new BorderLine(lightColor, width), new BorderLine(darkColor, width));
        }

        public void Draw(Graphics g, Rectangle r)
        {
            DrawLine(g, Top, r.Left, r.Top, r.Right - 1, r.Top, true);
            DrawLine(g, Bottom, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1, true);
            DrawLine(g, Left, r.Left, r.Top, r.Left, r.Bottom - 1, false);
            DrawLine(g, Right, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1, false);
        }

        private static void DrawLine(Graphics g, BorderLine line, int x1, int y1, int x2, int y2, bool horizontal)
        {
            if (line.Width <= 0f || line.Color.A == 0)
                return;
            int w = System.Math.Max(1, (int)System.Math.Round(line.Width));
            using (SolidBrush b = new SolidBrush(line.Color))
            {
                if (horizontal)
                    g.FillRectangle(b, x1, y1 - (y1 == y2 && y1 > 0 && w > 1 ? w - 1 : 0), x2 - x1 + 1, w);
                else
                    g.FillRectangle(b, x1 - (x1 == x2 && x1 > 0 && w > 1 ? w - 1 : 0), y1, w, y2 - y1 + 1);
            }
        }
    }
}

namespace DevAge.Drawing.VisualElements
{
    /// <summary>Something that paints a cell's background.</summary>
    public interface IVisualElement
    {
        void Draw(Graphics g, Rectangle r);
    }

    public class BackgroundSolid : IVisualElement
    {
        public Color BackColor;

        public BackgroundSolid(Color backColor)
        {
            BackColor = backColor;
        }

        public virtual void Draw(Graphics g, Rectangle r)
        {
            using (SolidBrush b = new SolidBrush(BackColor))
                g.FillRectangle(b, r);
        }
    }

    /// <summary>A column header face: a background colour with a border (raised by default).</summary>
    public class ColumnHeader : BackgroundSolid
    {
        public IBorder Border = RectangleBorder.CreateRaisedBorder(1, SystemColors.ControlLightLight, SystemColors.ControlDark);

        public ColumnHeader()
            : base(SystemColors.Control)
        {
        }

        public override void Draw(Graphics g, Rectangle r)
        {
            base.Draw(g, r);
            if (Border != null)
                Border.Draw(g, r);
        }
    }
}
