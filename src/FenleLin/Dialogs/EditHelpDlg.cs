using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenleLin.Dialogs
{
    /// <summary>
    /// Edits the help text of one setting (Ctrl+click on a setting, HelpHandler) in Swedish and
    /// English. The caller fills helpName and the two texts before ShowDialog and reads the texts
    /// back on OK.
    /// </summary>
    public class EditHelpDlg : Form
    {
        public string helpName = "";
        public string helpTextSwe = "";
        public string helpTextEng = "";

        private readonly TextBox textBoxSwe;
        private readonly TextBox textBoxEng;

        public EditHelpDlg()
        {
            Text = "Edit help text";
            ClientSize = new Size(520, 330);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;

            Label labelSwe = new Label { Text = "Swedish", Location = new Point(12, 12), AutoSize = true };
            textBoxSwe = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Location = new Point(12, 30), Size = new Size(496, 110) };
            Label labelEng = new Label { Text = "English", Location = new Point(12, 150), AutoSize = true };
            textBoxEng = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Location = new Point(12, 168), Size = new Size(496, 110) };

            Button ok = new Button { Text = "OK", Location = new Point(352, 292) };
            ok.Click += (sender, e) =>
            {
                // The texts are copied back only on OK, so Cancel leaves the three fields as the
                // caller set them.
                helpTextSwe = textBoxSwe.Text;
                helpTextEng = textBoxEng.Text;
                DialogResult = DialogResult.OK;
                Close();
            };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(433, 292) };
            Controls.AddRange(new Control[] { labelSwe, textBoxSwe, labelEng, textBoxEng, ok, cancel });
            CancelButton = cancel;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The title and boxes are filled on load rather than in the constructor, because the
            // caller sets the fields after constructing the dialog and before ShowDialog.
            Text = "Edit help text: " + helpName;
            textBoxSwe.Text = helpTextSwe;
            textBoxEng.Text = helpTextEng;
        }
    }
}
