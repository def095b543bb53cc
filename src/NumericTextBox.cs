/*
 * A TextBox that filters keystrokes toward numeric input and converts its text to and from int and
 * double values. Reading parses the text itself. If the text starts with a prefix fetched from
 * StringLookup (ignoring case), the rest is parsed as unsigned hex. Otherwise it is parsed as an
 * invariant-culture number, and anything unparsable reads as 0. Writing depends on shared state:
 * the precision field picks a fixed format for doubles, and the hexMode flag makes the setters
 * emit the prefix plus upper-case hex digits.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Globalization;

namespace CaltaVex {
public class NumericTextBox : TextBox {
    /// <summary>
    /// Set through Hexadecimal or SetHexMode, and read only by the two setters; the getters ignore
    /// it and decide by the text's prefix.
    /// </summary>
    private bool hexMode = false;

    public bool Hexadecimal {
        get { return IsHexMode(); }
        set { SetHexMode(value); }
    }

    public int IntValue {
        get { return GetIntValue(); }
        set { SetIntValue(value); }
    }

    public double DoubleValue {
        get { return GetDoubleValue(); }
        set { SetDoubleValue(value); }
    }

    public double DisplayScale {
        get { return getScalarValue(); }
        set { SetPrecision(value); }
    }

    public bool IsHexMode() {
        return hexMode;
    }

    public void SetHexMode(bool b) {
        hexMode = b;
    }

    /// <summary>
    /// Keys are rejected by setting Handled after the base handler runs, and only the typed
    /// character is checked, not the resulting text. A non-digit passes if it is one of several
    /// looked-up characters or '.', ',' or '-' while the text lacks the hex prefix. It also passes
    /// if it is one of twelve looked-up characters while the text has the prefix, or if it is
    /// 'x'/'X' after another looked-up start. Backspace and keys typed with Ctrl or Alt held always
    /// pass.
    /// </summary>
    protected override void OnKeyPress(KeyPressEventArgs e) {
        base.OnKeyPress(e);
        string key = e.KeyChar.ToString();
        bool isHex = false;
        if (this.Text.StartsWith(StringLookup.GetString(-766055151), StringComparison.OrdinalIgnoreCase))
            isHex = true;

        if (!char.IsDigit(e.KeyChar)) {
            if ((!key.Equals(StringLookup.GetString(-766025016)) && !key.Equals(StringLookup.GetString(-765997539)) &&
                !key.Equals(StringLookup.GetString(-765988582)) && key != "." && key != "," && key != "-") || isHex) {

                if (!((key.Equals(StringLookup.GetString(-766279951)) || key.Equals(StringLookup.GetString(-766280055)) || key.Equals(StringLookup.GetString(-766280063)) ||
                   key.Equals(StringLookup.GetString(-765996919)) || key.Equals(StringLookup.GetString(-766280039)) || key.Equals(StringLookup.GetString(-766280047)) ||
                   key.Equals(StringLookup.GetString(-766018744)) || key.Equals(StringLookup.GetString(-766018752)) || key.Equals(StringLookup.GetString(-766088676)) ||
                   key.Equals(StringLookup.GetString(-766280023)) || key.Equals(StringLookup.GetString(-766280031)) || key.Equals(StringLookup.GetString(-766280007))) && isHex)) {

                    if ((e.KeyChar != 'x' && e.KeyChar != 'X') || !this.Text.StartsWith(StringLookup.GetString(-766023756))) {

                        if (e.KeyChar != (char)Keys.Back &&
                            ((ModifierKeys & (Keys.Control | Keys.Alt)) == 0)) {                     // Allow ctrl, alt
                            e.Handled = true;
                        }
                    }
                }
            }
        }
    }

    public int GetIntValue() {
        if (Text == null)
            return 0;

        if (Text.Length <= 0)
            return 0;

        string s = Text;
        // The prefix and a second looked-up string are removed everywhere in the text, not only at
        // its start. The uint result is cast to int, so under the default unchecked context hex
        // FFFFFFFF returns -1.
        if (s.StartsWith(StringLookup.GetString(-766055151), StringComparison.OrdinalIgnoreCase)) {
            s = s.Replace(StringLookup.GetString(-766055151), String.Empty);
            s = s.Replace(StringLookup.GetString(-766280015), String.Empty);

            uint hexValue;
            if (uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out hexValue)) {
                return (int)hexValue;
            }
        }

        // Text that is no integer (also hex text that failed above) reads as 0, as in GetDoubleValue.
        int result;
        if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            return result;

        return 0;
    }

    /// <summary>
    /// Convert.ToString in base 16 gives two's-complement digits for negatives. So -1 is written as
    /// the prefix plus FFFFFFFF, which GetIntValue reads back as -1.
    /// </summary>
    public void SetIntValue(int d) {
        if (IsHexMode())
            Text = StringLookup.GetString(-766055151) + Convert.ToString(d, 16).ToUpper();
        else
            Text = Convert.ToString(d, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Commas become periods before any parse, so "1,5" reads as 1.5. Hex text that does not fit a
    /// uint falls through to the float parse with its prefix already stripped.
    /// </summary>
    public double GetDoubleValue() {
        // Check if the text is null or empty
        if (Text == null || Text.Length <= 0)
            return 0;

        // Replace comma with period for decimal numbers
        string s = Text.Replace(',', '.');

        double result;

        // Check if the string is a hexadecimal number
        if (s.StartsWith(StringLookup.GetString(-766055151), StringComparison.OrdinalIgnoreCase)) {
            s = s.Replace(StringLookup.GetString(-766055151), string.Empty);
            s = s.Replace(StringLookup.GetString(-766280015), string.Empty);

            uint hexValue;
            if (uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out hexValue)) {
                return (double)hexValue;
            }
        }

        // Check if the string is a valid double
        if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out result)) {
            return result;
        }

        return 0;
    }

    /// <summary>
    /// The scales 0.1, 0.01, 0.001 and 0.0001 must match exactly to select their looked-up format
    /// strings. Any other scale, including the default 0, uses the hex or plain form.
    /// </summary>
    public void SetDoubleValue(double d) {
        if (getScalarValue() == 0.1)
            Text = FormatAsNumber(StringLookup.GetString(-766099453), d);
        else if (getScalarValue() == 0.01)
            Text = FormatAsNumber(StringLookup.GetString(-766099439), d);
        else if (getScalarValue() == 0.001)
            Text = FormatAsNumber(StringLookup.GetString(-766099424), d);
        else if (getScalarValue() == 0.0001)
            Text = FormatAsNumber(StringLookup.GetString(-766099408), d);
        else {
            if (IsHexMode()) {
                // The cast to uint drops any fraction, so 255.9 is written as the prefix plus FF.
                uint val = (uint)d;
                Text = StringLookup.GetString(-766055151) + Convert.ToString((long)val, 16).ToUpper();
            }
            else
                Text = Convert.ToString(d, CultureInfo.InvariantCulture);
        }
    }

    // A format that gives no number (a hidden one read as its placeholder) writes the value as the
    // plain branch of SetDoubleValue does.
    private static string FormatAsNumber(string format, double d) {
        // Formatting and the parse-back check both use the invariant culture, so the decimal
        // separator is a period whatever the user's regional settings.
        string text = string.Format(CultureInfo.InvariantCulture, format, d);
        double parsed;
        if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
            return text;
        return Convert.ToString(d, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Backs DisplayScale, getScalarValue and SetPrecision. It starts at 0, which sends
    /// SetDoubleValue to its hex-or-plain branch.
    /// </summary>
    private double precision = 0;

    /// <summary>
    /// SetDoubleValue reads the scale only through this virtual method, so an override changes
    /// which format it picks.
    /// </summary>
    public virtual double getScalarValue() {
        return precision;
    }

    public virtual void SetPrecision(double value) {
        precision = value;
    }
}
}
