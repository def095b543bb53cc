/*
 * Text-box editor for double cells, opened by double click. It accepts comma or dot decimals,
 * filters typed characters, shows values rounded to DisplayDecimals, and checks input against
 * MinValue and MaxValue, showing a balloon tip and cancelling when it fails. Text containing "*"
 * is a command: its number goes into specialCMDValue with SpecialCMDMultilpy set, and the cell
 * keeps its cached raw value. ValidatedPassed and EditAborted are public flags that report how the
 * last edit ended.
 */
using SourceGrid.Cells.Editors;
using System;
using System.Windows.Forms;

namespace FenleLin.ECUGuiCtrl.Grid
{
    public class NumericRangeEditor : SourceGrid.Cells.Editors.TextBox
    {
        private double m_minValue;
        private double m_maxValue;
        private int m_displayDecimals;
        /// <summary>
        /// Set true by a successful parse; cleared at the start of validation and again on failure.
        /// </summary>
        public bool ValidatedPassed;
        public bool EditAborted;
        private double m_interncalValue;

        /// <summary>
        /// This class only ever sets the flag to true, so whoever reads the command must also clear
        /// it.
        /// </summary>
        public bool SpecialCMDMultilpy;
        public double specialCMDValue;

        public NumericRangeEditor()
            : base(typeof(double))
        {
            // MinValue and MaxValue default to 0, so until they are set only 0 passes validation.
            this.DisplayDecimals = 2;
            base.EditableMode = SourceGrid.EditableMode.DoubleClick;
            base.Control.Validating += new System.ComponentModel.CancelEventHandler(this.TextBoxValidating);
        }

        public virtual double MinValue
        {
            get { return this.m_minValue; }
            set { this.m_minValue = value; }
        }

        public virtual double MaxValue
        {
            get { return this.m_maxValue; }
            set { this.m_maxValue = value; }
        }

        public virtual int DisplayDecimals
        {
            get { return this.m_displayDecimals; }
            set { this.m_displayDecimals = value; }
        }

        public override void UndoEditValue()
        {
            // Marks the edit as cancelled; ApplyEdit clears the mark.
            EditAborted = true;
            base.UndoEditValue();
        }

        public override bool ApplyEdit()
        {
            EditAborted = false;
            return base.ApplyEdit();
        }

        protected override void OnConvertingObjectToValue(DevAge.ComponentModel.ConvertingObjectEventArgs e)
        {
            if (e.Value is string)
            {
                string text = e.Value as string;
                // Commas become dots so that "1,5" parses as 1.5 under the invariant culture.
                text = text.Replace(',', '.');
                // Text holding "*" is a command, not a new value: the number is stored for the
                // caller and the cell keeps its current value.
                if (text.Contains("*"))
                {
                    text = text.Replace("*", string.Empty);
                    // Example: "*1,1" becomes "1.1" and gives specialCMDValue 1.1. If the text
                    // does not parse, the cell is still reset to the cached value but the flag is
                    // left unset.
                    if (double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double res))
                    {
                        this.SpecialCMDMultilpy = true;
                        this.specialCMDValue = res;
                        this.ValidatedPassed = true; //We need that for the validation and the OnConvertingObjectToValue event happens always first
                    }

                    e.Value = m_interncalValue;
                    e.ConvertingStatus = DevAge.ComponentModel.ConvertingStatus.Completed;
                }
                else if (double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double res))
                {
                    e.Value = res;
                    e.ConvertingStatus = DevAge.ComponentModel.ConvertingStatus.Completed;
                    this.ValidatedPassed = true; //We need that for the validation and the OnConvertingObjectToValue event happens always first
                }
            }

            base.OnConvertingObjectToValue(e);
        }

        protected override void OnConvertingValueToDisplayString(DevAge.ComponentModel.ConvertingObjectEventArgs e)
        {
            base.OnConvertingValueToDisplayString(e);
            // Caches the raw value so a "*" command can restore it without parsing the rounded
            // display text.
            m_interncalValue = System.Convert.ToDouble(e.Value);
            e.Value = GraphicsHelpers.FormatWithDecimals(DisplayDecimals, m_interncalValue);
            e.ConvertingStatus = DevAge.ComponentModel.ConvertingStatus.Completed;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Letters are swallowed. char.IsNumber also lets through other Unicode numeric
            // characters.
            bool flag = char.IsNumber(e.KeyChar) || e.KeyChar == '-' || e.KeyChar == ',' || e.KeyChar == '.' || e.KeyChar == '\b' || e.KeyChar == '*';
            e.Handled = !flag;
            base.OnKeyPress(e);
        }

        private void TextBoxValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ValidatedPassed = false;
            DevAge.Windows.Forms.DevAgeTextBox tb = (DevAge.Windows.Forms.DevAgeTextBox)sender;
            bool ok = true;
            try
            {
                // A null value, or one whose reading throws, counts as invalid.
                if (tb.Value == null)
                    ok = false;
            }
            catch (Exception)
            {
                ok = false;
            }

            if (ok)
            {
                // The range is inclusive, so values equal to MinValue or MaxValue pass.
                if ((double)tb.Value > this.MaxValue || this.MinValue > (double)tb.Value)
                    ok = false;
            }

            if (!ok)
            {
                ToolTip tp = new ToolTip();
                tp.IsBalloon = true;
                // The balloon sits 34 pixels above the control and closes after 2000 ms.
                tp.Show("Enter Text Between " + this.MinValue.ToString() + " to " + this.MaxValue.ToString() + StringLookup.GetString(-766053697), base.Control, 0, -34, (2 * 1000));
                tb.SelectAll();

                ValidatedPassed = false;
                e.Cancel = true;
            }
        }
    }
}
