// Stand-in for SourceGrid.Cells.Views, written from this project's callers: how one cell is
// painted (background, border, text with its font, colour, alignment, padding and wrapping).
using System.Drawing;
using System.Windows.Forms;
using DevAge.Drawing;
using DevAge.Drawing.VisualElements;

namespace SourceGrid.Cells.Views
{
    public class Cell
    {
        private Color backColor = Color.White;

        public Cell()
        {
            ForeColor = Color.Black;
            TextAlignment = DevAge.Drawing.ContentAlignment.MiddleLeft;
            Padding = new DevAge.Drawing.Padding(2f, 2f, 2f, 2f);
            // Grid lines: a light line on the right and bottom of each cell.
            BorderLine none = new BorderLine(Color.Transparent, 0f);
            BorderLine line = new BorderLine(Color.LightGray, 1f);
            Border = new RectangleBorder(none, line, none, line);
        }

        /// <summary>When a background element is set, this is its colour.</summary>
        public virtual Color BackColor
        {
            get
            {
                BackgroundSolid solid = Background as BackgroundSolid;
                return solid != null ? solid.BackColor : backColor;
            }
            set
            {
                BackgroundSolid solid = Background as BackgroundSolid;
                if (solid != null)
                    solid.BackColor = value;
                backColor = value;
            }
        }

        public Color ForeColor { get; set; }

        /// <summary>Null: the grid's font.</summary>
        public Font Font { get; set; }

        public DevAge.Drawing.ContentAlignment TextAlignment { get; set; }

        public DevAge.Drawing.Padding Padding { get; set; }

        public bool WordWrap { get; set; }

        public IBorder Border { get; set; }

        /// <summary>Paints the background in place of BackColor when set.</summary>
        public IVisualElement Background { get; set; }

        /// <summary>Paints the cell: background, text, border.</summary>
        public virtual void Draw(Graphics g, Rectangle r, string text, Font gridFont)
        {
            if (Background != null)
                Background.Draw(g, r);
            else
                using (SolidBrush b = new SolidBrush(backColor))
                    g.FillRectangle(b, r);
            DrawText(g, r, text, gridFont);
            if (Border != null)
                Border.Draw(g, r);
        }

        protected void DrawText(Graphics g, Rectangle r, string text, Font gridFont)
        {
            if (string.IsNullOrEmpty(text))
                return;
            RectangleF inner = Padding.Shrink(r);
            TextRenderer.DrawText(g, text, Font ?? gridFont, Rectangle.Round(inner), ForeColor, GetTextFlags());
        }

        internal TextFormatFlags GetTextFlags()
        {
            TextFormatFlags flags = TextFormatFlags.NoPrefix;
            flags |= WordWrap ? TextFormatFlags.WordBreak : (TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            switch (TextAlignment)
            {
                case DevAge.Drawing.ContentAlignment.TopLeft: flags |= TextFormatFlags.Top | TextFormatFlags.Left; break;
                case DevAge.Drawing.ContentAlignment.TopCenter: flags |= TextFormatFlags.Top | TextFormatFlags.HorizontalCenter; break;
                case DevAge.Drawing.ContentAlignment.TopRight: flags |= TextFormatFlags.Top | TextFormatFlags.Right; break;
                case DevAge.Drawing.ContentAlignment.MiddleLeft: flags |= TextFormatFlags.VerticalCenter | TextFormatFlags.Left; break;
                case DevAge.Drawing.ContentAlignment.MiddleCenter: flags |= TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter; break;
                case DevAge.Drawing.ContentAlignment.MiddleRight: flags |= TextFormatFlags.VerticalCenter | TextFormatFlags.Right; break;
                case DevAge.Drawing.ContentAlignment.BottomLeft: flags |= TextFormatFlags.Bottom | TextFormatFlags.Left; break;
                case DevAge.Drawing.ContentAlignment.BottomCenter: flags |= TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter; break;
                default: flags |= TextFormatFlags.Bottom | TextFormatFlags.Right; break;
            }
            return flags;
        }

        /// <summary>The size the text needs, padding included; width is fixed when wrapping.</summary>
        public virtual Size Measure(Graphics g, string text, Font gridFont, int width)
        {
            Font font = Font ?? gridFont;
            int padW = (int)System.Math.Ceiling(Padding.Left + Padding.Right);
            int padH = (int)System.Math.Ceiling(Padding.Top + Padding.Bottom);
            Size proposed = WordWrap ? new Size(System.Math.Max(1, width - padW), int.MaxValue) : new Size(int.MaxValue, int.MaxValue);
            Size s = TextRenderer.MeasureText(g, string.IsNullOrEmpty(text) ? " " : text, font, proposed, GetTextFlags());
            return new Size(s.Width + padW + 2, s.Height + padH + 2);
        }
    }

    /// <summary>A header's look: a raised grey face with centred text.</summary>
    public class ColumnHeader : Cell
    {
        public ColumnHeader()
        {
            Background = new DevAge.Drawing.VisualElements.ColumnHeader();
            TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
            Border = null;
        }
    }

    /// <summary>A push-button face with the text in the middle.</summary>
    internal class Button : Cell
    {
        public Button()
        {
            TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
        }

        public override void Draw(Graphics g, Rectangle r, string text, Font gridFont)
        {
            base.Draw(g, r, null, gridFont);
            Rectangle face = Rectangle.Inflate(r, -1, -1);
            if (face.Width > 0 && face.Height > 0)
                ControlPaint.DrawButton(g, face, ButtonState.Normal);
            DrawText(g, r, text, gridFont);
        }
    }
}
