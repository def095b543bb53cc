using System.Windows.Forms;

namespace FenleLin.Dialogs
{
    /// <summary>
    /// Sets the ECU lock password (typed twice) and the name of the tuner who set it.
    /// </summary>
    public class SetPaswordDialog : Form
    {
        private readonly TextBox passwordBox;
        private readonly TextBox repeatBox;
        private readonly TextBox tunerBox;

        public SetPaswordDialog()
        {
            Text = "Set password";
            int y = 12;
            passwordBox = DialogLayout.AddTextRow(this, ref y, "Password", true);
            repeatBox = DialogLayout.AddTextRow(this, ref y, "Repeat password", true);
            tunerBox = DialogLayout.AddTextRow(this, ref y, "Tuner", false);
            DialogLayout.AddButtons(this, y, () =>
            {
                // Only the password is checked, and the tuner name may be left empty.
                if (passwordBox.Text.Length == 0)
                {
                    MessageBox.Show("Enter a password.");
                    return false;
                }
                if (passwordBox.Text != repeatBox.Text)
                {
                    MessageBox.Show("The passwords do not match.");
                    return false;
                }
                return true;
            });
        }

        /// <summary>
        /// The typed text can be read after Cancel too, so callers check DialogResult first.
        /// </summary>
        public string ResultPassword
        {
            get { return passwordBox.Text; }
        }

        public string ResultTuner
        {
            get { return tunerBox.Text; }
        }
    }
}
