/*
 * Draws WinForms tool strip menus in a dark style, with white text for enabled items, gray text
 * for disabled ones, and a flat blue-gray fill behind the selected enabled item.
 */
using System.Drawing;
using System.Windows.Forms;

internal sealed class DarkToolStripRenderer2 : ToolStripProfessionalRenderer
{
	protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
	{
		e.TextColor = (e.Item.Enabled ? Color.White : Color.Gray);
		base.OnRenderItemText(e);
	}

	protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
	{
		if (e.Item.Selected && e.Item.Enabled)
		{
			using SolidBrush brush = new SolidBrush(Color.FromArgb(60, 80, 120));
			e.Graphics.FillRectangle(brush, new Rectangle(Point.Empty, e.Item.Size));
		}
		else
		{
			base.OnRenderMenuItemBackground(e);
		}
	}
}
