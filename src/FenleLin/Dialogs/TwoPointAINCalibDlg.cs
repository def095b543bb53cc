using System;
using System.Windows.Forms;
using FenleLin.ECUCom;

namespace FenleLin.Dialogs
{
    /// <summary>
    /// Two point linear calibration of an analog input: a value at a low and at a high voltage.
    /// The voltages can be taken from the live reading at RawValueDataIndex.
    /// </summary>
    public class TwoPointAINCalibDlg : Form
    {
        /// <summary>
        /// NumericUpDown stores a decimal, so each property below converts between decimal and
        /// double on every get and set.
        /// </summary>
        private readonly NumericUpDown minValueBox;
        private readonly NumericUpDown minVoltageBox;
        private readonly NumericUpDown maxValueBox;
        private readonly NumericUpDown maxVoltageBox;

        public ECURealtimeDataHandler RtDataHandler { get; set; }

        /// <summary>
        /// The index is read when a "Get current" button is clicked, not when the button is built.
        /// It and RtDataHandler can therefore be set after construction, as long as both are set
        /// before the first click.
        /// </summary>
        public int RawValueDataIndex = 0;

        public TwoPointAINCalibDlg()
        {
            Text = "Sensor calibration";
            int y = 12;
            minValueBox = DialogLayout.AddNumberRow(this, ref y, "Low point value", -100000, 100000, 0, 3);
            minVoltageBox = DialogLayout.AddNumberRow(this, ref y, "Low point voltage (V)", 0, 5, 0, 3);
            AddGetCurrentButton(ref y, minVoltageBox);
            maxValueBox = DialogLayout.AddNumberRow(this, ref y, "High point value", -100000, 100000, 0, 3);
            // The defaults of 0 V and 5 V differ, so OK passes on a dialog that was never edited.
            maxVoltageBox = DialogLayout.AddNumberRow(this, ref y, "High point voltage (V)", 0, 5, 5, 3);
            AddGetCurrentButton(ref y, maxVoltageBox);
            DialogLayout.AddButtons(this, y, () =>
            {
                // Equal voltages give no slope, so OK is refused.
                if (MinVoltage == MaxVoltage)
                {
                    MessageBox.Show("Input error: MinValue = MaxValue");
                    return false;
                }
                return true;
            });
        }

        private void AddGetCurrentButton(ref int y, NumericUpDown voltageBox)
        {
            Button getCurrent = new Button();
            getCurrent.Text = "Get current";
            getCurrent.Click += (s, e) => SetBox(voltageBox, RtDataHandler[RawValueDataIndex].Value);
            DialogLayout.AddRow(this, ref y, "", getCurrent);
        }

        private static void SetBox(NumericUpDown box, double value)
        {
            // Setting NumericUpDown.Value outside Minimum..Maximum throws, so the value is clamped
            // first; for example, 5.2 V into the 0..5 box becomes 5. The decimal cast throws
            // OverflowException for NaN, infinity or values beyond decimal's range.
            box.Value = Math.Min(box.Maximum, Math.Max(box.Minimum, (decimal)value));
        }

        /// <summary>
        /// Narrows both value boxes to the output range. NumericUpDown pulls its current Value into
        /// the new range, so a value set earlier is clamped, not rejected.
        /// </summary>
        public void SetMinMaxOutputRange(double minVal, double maxVal)
        {
            minValueBox.Minimum = (decimal)minVal;
            minValueBox.Maximum = (decimal)maxVal;
            maxValueBox.Minimum = (decimal)minVal;
            maxValueBox.Maximum = (decimal)maxVal;
        }

        public double MinValue { get { return (double)minValueBox.Value; } set { SetBox(minValueBox, value); } }
        public double MaxValue { get { return (double)maxValueBox.Value; } set { SetBox(maxValueBox, value); } }
        public double MinVoltage { get { return (double)minVoltageBox.Value; } set { SetBox(minVoltageBox, value); } }
        public double MaxVoltage { get { return (double)maxVoltageBox.Value; } set { SetBox(maxVoltageBox, value); } }
    }
}
