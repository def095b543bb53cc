using System;
using System.Globalization;
using System.Windows.Forms;
using FenleLin.ECUCom;

namespace CaltaVex
{
    /// <summary>
    /// Text box bound two-way to a numeric ECU setting whose value is in the SI unit ISUnit (for
    /// example "m"). The value is shown with its unit and an SI prefix, e.g. 0.65 in "m" shows as
    /// "650 mm", and input may carry a prefix and the unit ("0.65 m", "650mm", "65 cm") or be a
    /// bare number in ISUnit. With an empty ISUnit the value is shown and read as a plain number.
    /// </summary>
    public class LinkedSI_NumericTextBox : TextBox
    {
        private static readonly string[] prefixes = { "G", "M", "k", "", "c", "m", "µ", "u", "n" };
        private static readonly double[] factors = { 1e9, 1e6, 1e3, 1, 1e-2, 1e-3, 1e-6, 1e-6, 1e-9 };

        private ECUSetting setting;
        public ECUSetting Setting
        {
            get { return setting; }
        }

        /// <summary>
        /// The SI unit of the setting's value; empty for a value without a unit.
        /// </summary>
        public string ISUnit = "";

        public void Link(ECUSetting setting)
        {
            if (setting == null) throw new NullReferenceException();
            this.setting = setting;
            setting.SettingUsed = true;
            ShowValue();
            setting.SettingLoaded += OnSettingValueChanged;
            setting.SettingChanged += OnSettingValueChanged;
            setting.ScaleChanged += OnSettingValueChanged;
        }

        private void OnSettingValueChanged(object sender, EventArgs e)
        {
            ShowValue();
        }

        private void ShowValue()
        {
            Text = FormatValue(setting.ValueDouble);
            BackColor = System.Drawing.Color.White;
        }

        /// <summary>
        /// Picks the prefix that puts the number between 1 and 1000 (centi is only read, not
        /// shown).
        /// </summary>
        private string FormatValue(double value)
        {
            if (string.IsNullOrEmpty(ISUnit))
                return Math.Round(value, 6).ToString("0.######", CultureInfo.InvariantCulture);

            int chosen = 3;
            double abs = Math.Abs(value);
            if (abs != 0)
            {
                for (int i = 0; i < factors.Length; i++)
                {
                    if (prefixes[i] == "c" || prefixes[i] == "u") continue;
                    chosen = i;
                    if (abs >= factors[i]) break;
                }
            }
            double shown = Math.Round(value / factors[chosen], 6);
            return shown.ToString("0.######", CultureInfo.InvariantCulture) + " " + prefixes[chosen] + ISUnit;
        }

        /// <summary>
        /// Reads the text as a value in ISUnit; false when it is no number or has another unit.
        /// </summary>
        private bool TryParseValue(out double value)
        {
            value = 0;
            string text = Text.Trim().Replace(',', '.');
            double factor = 1;
            if (!string.IsNullOrEmpty(ISUnit) && text.EndsWith(ISUnit, StringComparison.Ordinal))
            {
                text = text.Substring(0, text.Length - ISUnit.Length).TrimEnd();
                for (int i = 0; i < prefixes.Length; i++)
                {
                    if (prefixes[i] != "" && text.EndsWith(prefixes[i], StringComparison.Ordinal))
                    {
                        factor = factors[i];
                        text = text.Substring(0, text.Length - prefixes[i].Length).TrimEnd();
                        break;
                    }
                }
            }
            double number;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return false;
            value = number * factor;
            return true;
        }

        private bool ValidateConvertData()
        {
            double value;
            if (TryParseValue(out value) && value <= setting.MaxVal && value >= setting.MinVal)
                return true;

            BackColor = System.Drawing.Color.Pink;
            ToolTip toolTip = new ToolTip();
            toolTip.IsBalloon = true;
            toolTip.Show("Value must be between " + FormatValue(setting.MinVal) + " and " + FormatValue(setting.MaxVal),
                this, Width - 40, -30, 2000);
            SelectionStart = 0;
            SelectionLength = Text.Length;
            return false;
        }

        private void ValidateTextBox()
        {
            double value;
            if (!TryParseValue(out value)) return;
            setting.ValueDouble = value;
            ShowValue();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (Focused)
                BackColor = System.Drawing.Color.Yellow;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.KeyChar != '\r') return;
            e.Handled = true;
            if (ValidateConvertData()) ValidateTextBox();
        }

        protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
        {
            base.OnValidating(e);
            if (setting != null && !ValidateConvertData()) e.Cancel = true;
        }

        protected override void OnValidated(EventArgs e)
        {
            base.OnValidated(e);
            if (setting != null) ValidateTextBox();
        }
    }
}
