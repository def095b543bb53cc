using System.ComponentModel;
using System.Windows.Forms;

public sealed class ScrollableTreeView : TreeView
{
	/// <summary>
	/// This is the Win32 tree-view style bit that hides the horizontal scrollbar.
	/// </summary>
	private const int TVS_NOHSCROLL = 0x8000;

	private bool horizontalScrollEnabled;

	[Category("Appearance")]
	[Description("Whether to enable a horizontal scrollbar")]
	public bool HorizontalScroll
	{
		get
		{
			return horizontalScrollEnabled;
		}
		set
		{
			horizontalScrollEnabled = value;
			// Style bits are read only when the handle is created, so the designer or an existing
			// handle is recreated to show the change. Otherwise only a repaint is requested.
			if (DesignMode || IsHandleCreated)
			{
				RecreateHandle();
				return;
			}
			Invalidate();
		}
	}

	protected override CreateParams CreateParams
	{
		get
		{
			CreateParams createParams = base.CreateParams;
			// This style is applied each time the handle is created.
			if (!horizontalScrollEnabled)
			{
				createParams.Style |= TVS_NOHSCROLL;
			}
			return createParams;
		}
	}
}
