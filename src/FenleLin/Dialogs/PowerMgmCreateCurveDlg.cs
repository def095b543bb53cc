using System.Windows.Forms;
using CaltaVex;

namespace FenleLin.Dialogs
{
    /// <summary>
    /// Asks for the values the power management page builds its target curve from: the expected
    /// elapsed time (ET), the target speed and the minimum target speed. The caller reads the
    /// boxes once the dialog returns OK.
    /// </summary>
    public class PowerMgmCreateCurveDlg : Form
    {
        public NumericTextBox numericTextBoxET = new NumericTextBox();
        public NumericTextBox numericTextBoxSpeed = new NumericTextBox();
        public NumericTextBox numericTextBoxMinSpeed = new NumericTextBox();

        public PowerMgmCreateCurveDlg()
        {
            Text = "Create target curve";
            int y = 12;
            DialogLayout.AddRow(this, ref y, "ET (s)", numericTextBoxET);
            DialogLayout.AddRow(this, ref y, "Target speed", numericTextBoxSpeed);
            DialogLayout.AddRow(this, ref y, "Min target speed", numericTextBoxMinSpeed);
            DialogLayout.AddButtons(this, y, null);
        }
    }
}
