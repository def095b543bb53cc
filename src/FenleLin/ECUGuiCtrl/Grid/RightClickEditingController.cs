using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;
using System.Windows.Forms;

namespace FenleLin.ECUGuiCtrl.Grid
{
    // Custom Controller that starts editing a cell on a right-click
    public class RightClickEditingController : ControllerBase
    {
        /// <summary>
        /// The base handler runs first, so the default mouse-down handling happens before editing
        /// starts.
        /// </summary>
        public override void OnMouseDown(SourceGrid.CellContext sender, MouseEventArgs e)
        {
            base.OnMouseDown(sender, e);

            // Only the right button starts editing here; other buttons keep only the base
            // behavior.
            if (e.Button == MouseButtons.Right)
            {
                sender.StartEdit();
            }
        }

    }
}
