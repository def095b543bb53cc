using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Defines <see cref="DarkToolStripRenderer"/> class.
/// </summary>
public sealed class DarkToolStripRenderer : ToolStripProfessionalRenderer {
  private static readonly Color Background = Color.FromArgb(45, 45, 48);
  private static readonly Color HoverBackground = Color.FromArgb(62, 62, 66);
  private static readonly Color TextColor = Color.White;
  private static readonly Color BorderColor = Color.FromArgb(80, 80, 85);

  /// <summary>
  /// Raises the ToolStripBorder event.
  /// </summary>
  /// <param name="e">An <see cref="ToolStripRenderEventArgs"/> that contains the event data.</param>
  protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e) {
    // The border uses the text colour rather than BorderColor; width and height are reduced by one
    // so the right and bottom edges stay inside the strip.
    using (var pen = new Pen(TextColor, 1)) {
      var rectangle = new Rectangle(0, 0, e.ToolStrip.Width - 1, e.ToolStrip.Height - 1);
      e.Graphics.DrawRectangle(pen, rectangle);
    }
  }

  /// <summary>
  /// Raises the ToolStripBackground event.
  /// </summary>
  /// <param name="e">An <see cref="ToolStripRenderEventArgs"/> that contains the event data.</param>
  protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e) {
    using (var brush = new SolidBrush(Background)) {
      // Fills only the affected bounds, so partial repaints do not overdraw the rest of the strip.
      e.Graphics.FillRectangle(brush, e.AffectedBounds);
    }
  }

  /// <summary>
  /// Raises the MenuItemBackground event.
  /// </summary>
  /// <param name="e">An <see cref="ToolStripItemRenderEventArgs"/> that contains the event data.</param>
  protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e) {
    // Inset one pixel on each side so the item fill does not cover the strip border.
    var bounds = new Rectangle(1, 0, e.Item.Width - 2, e.Item.Height);
    // Disabled items keep the normal background even when selected, so they show no hover
    // highlight.
    if (e.Item.Selected && e.Item.Enabled) {
      using (var brush = new SolidBrush(HoverBackground)) {
        e.Graphics.FillRectangle(brush, bounds);
      }
    } else {
      using (var brush = new SolidBrush(Background)) {
        e.Graphics.FillRectangle(brush, bounds);
      }
    }
  }

  /// <summary>
  /// Raises the Separator event.
  /// </summary>
  /// <param name="e">An <see cref="ToolStripSeparatorRenderEventArgs"/> that contains the event data.</param>
  protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e) {
    // Draws a single horizontal line at mid height, inset 8 pixels at each end; for example, a 100
    // pixel item gets a line from 8 to 92.
    var y = e.Item.Height / 2;
    var padding = 8;
    using (var pen = new Pen(BorderColor)) {
      e.Graphics.DrawLine(pen, padding, y, e.Item.Width - padding, y);
    }
  }

  /// <summary>
  /// Raises the ItemText event.
  /// </summary>
  /// <param name="e">An <see cref="ToolStripItemTextRenderEventArgs"/> that contains the event data.</param>
  protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e) {
    // Uses the item's own ForeColor, so per-item colours stay in effect instead of the renderer's
    // colour.
    e.TextColor = e.Item.ForeColor;
    base.OnRenderItemText(e);
  }

  /// <summary>
  /// Raises the ImageMargin event.
  /// </summary>
  /// <param name="e">An <see cref="ToolStripRenderEventArgs"/> that contains the event data.</param>
  protected override void OnRenderImageMargin(ToolStripRenderEventArgs e) {
  }

  /// <summary>
  /// Raises the ItemImage event.
  /// </summary>
  /// <param name="e">An <see cref="ToolStripItemImageRenderEventArgs"/> that contains the event data.</param>
  protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e) {
    if (e.Image != null) {
      var imageRectangle = e.ImageRectangle;
      // Shifted 4 pixels right of the layout rectangle at the same size; null images draw nothing.
      var p = new Rectangle(imageRectangle.X + 4, imageRectangle.Y, imageRectangle.Width, imageRectangle.Height);
      e.Graphics.DrawImage(e.Image, p);
    }
  }
}
