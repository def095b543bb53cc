using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenleLin.Dialogs
{
    /// <summary>
    /// Lays out the small input dialogs of this folder: rows of a label and an input, then OK and
    /// Cancel buttons.
    /// </summary>
    internal static class DialogLayout
    {
        public static NumericUpDown AddNumberRow(Form form, ref int y, string label, decimal min, decimal max, decimal value, int decimals)
        {
            NumericUpDown box = new NumericUpDown();
            box.Minimum = min;
            box.Maximum = max;
            box.DecimalPlaces = decimals;
            // Any box with decimals steps by 0.1, even with two decimal places.
            box.Increment = decimals > 0 ? 0.1m : 1m;
            // The start value is clamped because NumericUpDown throws when Value lies outside
            // Minimum to Maximum.
            box.Value = Math.Min(max, Math.Max(min, value));
            AddRow(form, ref y, label, box);
            return box;
        }

        public static TextBox AddTextRow(Form form, ref int y, string label, bool password)
        {
            TextBox box = new TextBox();
            box.UseSystemPasswordChar = password;
            AddRow(form, ref y, label, box);
            return box;
        }

        public static void AddRow(Form form, ref int y, string label, Control input)
        {
            Label text = new Label();
            text.Text = label;
            text.Location = new Point(12, y + 3);
            text.Size = new Size(170, 20);
            input.Location = new Point(190, y);
            input.Width = 140;
            form.Controls.Add(text);
            form.Controls.Add(input);
            // Each row takes 30 px, so callers pass the same y through every row and then on to
            // AddButtons.
            y += 30;
        }

        /// <summary>
        /// Adds OK and Cancel below the rows and sizes the form. OK runs accept, which returns
        /// false to keep the dialog open.
        /// </summary>
        public static void AddButtons(Form form, int y, Func<bool> accept)
        {
            Button ok = new Button();
            ok.Text = "OK";
            ok.Location = new Point(174, y + 10);
            // OK has no DialogResult of its own, so the dialog closes only when accept, if given,
            // returns true. As AcceptButton, Enter runs the same check.
            ok.Click += (s, e) =>
            {
                if (accept == null || accept())
                {
                    form.DialogResult = DialogResult.OK;
                    form.Close();
                }
            };
            Button cancel = new Button();
            cancel.Text = "Cancel";
            // Cancel closes a modal dialog by its DialogResult alone, without running accept.
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(255, y + 10);
            form.Controls.Add(ok);
            form.Controls.Add(cancel);
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.StartPosition = FormStartPosition.CenterParent;
            // This leaves 45 px under the last row for the buttons placed at y + 10.
            form.ClientSize = new Size(345, y + 45);
        }
    }
}
