/*
 * A flat round button that never takes focus, whose font switches between bold and regular.
 */
using System.Drawing;
using System.Windows.Forms;

public sealed class BoldTextControl : FlatRoundButton
{
    public BoldTextControl()
    {
        SetStyle(ControlStyles.Selectable, false);
    }

    public void SetBoldText(bool boolean)
    {
        // Either branch replaces every style flag, so italic or underline is dropped.
        if (boolean)
        {
            this.Font = new Font(this.Font, FontStyle.Bold);
        }
        else
        {
            this.Font = new Font(this.Font, FontStyle.Regular);
        }
    }
}
