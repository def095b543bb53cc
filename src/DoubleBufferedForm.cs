/*
 * A Form subclass whose helper enables double-buffered, user-painted rendering that also repaints
 * on resize.
 */
using System.Windows.Forms;

public sealed class DoubleBufferedForm : Form
{
    protected void EnableDoubleBuffering()
    {
        this.SetStyle(
        ControlStyles.OptimizedDoubleBuffer
        | ControlStyles.AllPaintingInWmPaint
        | ControlStyles.ResizeRedraw
        | ControlStyles.UserPaint
        , true);
        this.UpdateStyles();
    }
}
