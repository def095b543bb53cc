/*
 * A single-line text input dialog. Callers set the initial text, show the dialog, and read GetText
 * after an OK result. Enter and Escape in the box close the dialog like the buttons do.
 */
using System;
using System.Windows.Forms;

public sealed partial class TextInputDialog : FenleLin.Dialogs.FenleLinDialogBase
{
    public TextInputDialog()
    {
        InitializeComponent();
        SetDraggable(false);
        mtxbText.KeyUp += MtxbTextOnKeyUp;
    }

    public string GetText()
    {
        return mtxbText.Text;
    }

    public void SetText(string text)
    {
        mtxbText.Text = text;
    }

    protected override void OnShown(EventArgs e)
    {
        // Selecting all text once the dialog is shown lets typing replace the preset text.
        mtxbText.SelectAll();
        base.OnShown(e);
    }

    private void MtxbTextOnKeyUp(object sender, KeyEventArgs keyEventArgs)
    {
        if (keyEventArgs.KeyCode == Keys.Escape)
        {
            mbCancel_Click(null, EventArgs.Empty);
        }

        if (keyEventArgs.KeyCode == Keys.Return)
        {
            mbOk_Click(null, EventArgs.Empty);
        }

        // Forwards the text box's key args to the form's own KeyUp listeners.
        base.OnKeyUp(keyEventArgs);
    }

    private void mbOk_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
        Close();
    }

    private void mbCancel_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }
}
