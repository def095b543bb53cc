using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Asks for the ECU lock password; the text entered is ResultPassword once OK is pressed.
/// </summary>
public class PasswordDialog : Form
{
    private readonly TextBox passwordBox = new TextBox();

    public string ResultPassword { get; private set; } = string.Empty;

    public PasswordDialog()
    {
        Label label = new Label();
        Button okButton = new Button();
        Button cancelButton = new Button();

        label.Text = "Password:";
        label.Location = new Point(12, 15);
        label.AutoSize = true;
        passwordBox.Location = new Point(90, 12);
        passwordBox.Width = 180;
        passwordBox.UseSystemPasswordChar = true;
        okButton.Text = "OK";
        okButton.DialogResult = DialogResult.OK;
        okButton.Location = new Point(114, 45);
        cancelButton.Text = "Cancel";
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Location = new Point(195, 45);
        okButton.Click += delegate { ResultPassword = passwordBox.Text; };

        Text = "Enter password";
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MaximizeBox = false;
        MinimizeBox = false;
        ClientSize = new Size(284, 80);
        AcceptButton = okButton;
        CancelButton = cancelButton;
        Controls.Add(label);
        Controls.Add(passwordBox);
        Controls.Add(okButton);
        Controls.Add(cancelButton);
    }
}
