/*
 * Form holding an axis grid and output selector built by InitializeComponent.
 */
using System.Windows.Forms;

namespace FenleLin.ECUGuiCtrl.GridDynamic
{
    public partial class AxisSetupDialog : Form
    {
        public AxisSetupDialog()
        {
            InitializeComponent();
        }
    }


}
