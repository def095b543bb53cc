using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Asks for one line of text (DialogHelper.ShowInputDialog, e.g. a network password): the caption
/// as title, the prompt above the box, the default text in it. minLength and maxLength (null or
/// negative for none) bound the length OK accepts; masked hides the characters typed.
/// </summary>
public sealed class PasswordPromptForm : Form
{
    private readonly TextBox textBox;
    private readonly int? minLength;
    private readonly int? maxLength;

    public PasswordPromptForm(string caption, string prompt, string defaultText, int? minLength, int? maxLength, bool masked)
    {
        this.minLength = minLength;
        this.maxLength = maxLength;
        Text = caption;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MaximizeBox = false;
        MinimizeBox = false;
        ClientSize = new Size(320, 110);

        Label label = new Label { Text = prompt, Location = new Point(12, 12), Size = new Size(296, 20) };
        textBox = new TextBox { Text = defaultText ?? string.Empty, Location = new Point(12, 36), Width = 296, UseSystemPasswordChar = masked };
        if (maxLength.HasValue && maxLength.Value > 0)
        {
            textBox.MaxLength = maxLength.Value;
        }
        Button ok = new Button { Text = "OK", Location = new Point(152, 72) };
        ok.Click += (sender, e) =>
        {
            if (!IsLengthAccepted(textBox.Text))
            {
                textBox.BackColor = Color.Pink;
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        };
        Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(233, 72) };
        Controls.AddRange(new Control[] { label, textBox, ok, cancel });
        AcceptButton = ok;
        CancelButton = cancel;
    }

    public bool IsLengthAccepted(string text)
    {
        if (minLength.HasValue && minLength.Value >= 0 && text.Length < minLength.Value)
            return false;
        if (maxLength.HasValue && maxLength.Value >= 0 && text.Length > maxLength.Value)
            return false;
        return true;
    }

    public string GetEnteredText()
    {
        return textBox.Text;
    }
}
