// Stand-in for DevAge.Windows.Forms.DevAgeTextBox, written from this project's callers: a text box
// whose Value is its text converted to the editor's value type.
using System;

namespace DevAge.Windows.Forms
{
    public class DevAgeTextBox : System.Windows.Forms.TextBox
    {
        /// <summary>Turns text into a value (throws when it can't); set by the editor that owns the box.</summary>
        internal Func<string, object> TextToValue;

        /// <summary>Turns a value into the text shown; set by the editor that owns the box.</summary>
        internal Func<object, string> ValueToText;

        /// <summary>The text converted to a value; throws FormatException when the text is not a valid value.</summary>
        public object Value
        {
            get
            {
                if (TextToValue == null)
                    return Text;
                return TextToValue(Text);
            }
            set
            {
                Text = ValueToText != null ? ValueToText(value) : (value == null ? string.Empty : value.ToString());
            }
        }

        private System.ComponentModel.CancelEventHandler validating;

        /// <summary>Checks the edited value: raised when the editor applies the edit (not on focus changes, which end the edit themselves).</summary>
        public new event System.ComponentModel.CancelEventHandler Validating
        {
            add { validating += value; }
            remove { validating -= value; }
        }

        /// <summary>Runs the Validating handlers; true when none of them cancelled.</summary>
        internal bool ValidateValue()
        {
            System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();
            validating?.Invoke(this, e);
            return !e.Cancel;
        }
    }
}
