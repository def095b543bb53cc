using System.Drawing;
using System.Windows.Forms;

namespace FenleLin.Dialogs
{
    /// <summary>
    /// Base of the program's dialogs: a fixed dialog window with a thin frame line drawn
    /// BorderLineDistance pixels inside its edge (none when 0).
    /// </summary>
    public class FenleLinDialogBase : Form
    {
        private int borderLineDistance;

        public FenleLinDialogBase()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public int BorderLineDistance
        {
            get { return borderLineDistance; }
            set
            {
                borderLineDistance = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (borderLineDistance > 0)
            {
                Rectangle frame = ClientRectangle;
                frame.Inflate(-borderLineDistance, -borderLineDistance);
                e.Graphics.DrawRectangle(Pens.Gray, frame);
            }
        }
    }
}
