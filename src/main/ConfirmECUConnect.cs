using System.Windows.Forms;

namespace main
{
    /// <summary>
    /// The window that asks before connecting to an ECU. Main keeps a field of it
    /// (confirmConnectDlg) and nothing in this version opens it.
    /// </summary>
    public class ConfirmECUConnect : Form
    {
    }
}
