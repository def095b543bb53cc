using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CaltaVex
{
    /// <summary>
    /// NumericTextBox that only accepts values inside MinRange..MaxRange. An out-of-range value is
    /// shown pink with a balloon hint and keeps the focus; Enter or leaving the box with a valid
    /// value reformats it and clears the marking.
    /// </summary>
    public class ValidatingNumericTextBox : NumericTextBox
    {
        private double minRange;
        private double maxRange;

        public double MinRange
        {
            get { return minRange; }
            set { minRange = value; }
        }

        public double MaxRange
        {
            get { return maxRange; }
            set { maxRange = value; }
        }

        private bool IsInRange()
        {
            Text = Text.Replace(',', '.');
            if (DoubleValue > MaxRange || DoubleValue < MinRange)
            {
                BackColor = Color.Pink;
                ToolTip toolTip = new ToolTip();
                toolTip.IsBalloon = true;
                toolTip.Show("Value must be between " + MinRange + " and " + MaxRange, this, Width - 40, -30, 2000);
                SelectionStart = 0;
                SelectionLength = Text.Length;
                return false;
            }
            return true;
        }

        private void Accept()
        {
            DoubleValue = DoubleValue;
            BackColor = SystemColors.Window;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.KeyChar != '\r') return;
            e.Handled = true;
            if (IsInRange()) Accept();
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            if (!IsInRange()) e.Cancel = true;
        }

        protected override void OnValidated(EventArgs e)
        {
            Accept();
            base.OnValidated(e);
        }
    }
}
