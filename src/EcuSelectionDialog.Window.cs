using System;
using System.Windows.Forms;

public sealed partial class EcuSelectionDialog : FenleLin.Dialogs.FenleLinDialogBase
{
    /// <summary>
    ///     Constructs a selection window
    /// </summary>
    public EcuSelectionDialog()
    {
        InitializeComponent();
        SetDraggable(false);
        // Lets the form see Escape before the focused tree view consumes it.
        KeyPreview = true;
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
    }

    /// <summary>
    ///     Closes the dialog with a cancel result when Escape is pressed
    /// </summary>
    /// <param name="sender">N/A</param>
    /// <param name="e">key event args to get which button is pressed</param>
    private void TuneSelectionWindowOnKeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Escape)
        {
            e.Handled = true;
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
