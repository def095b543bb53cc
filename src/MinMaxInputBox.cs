/*
 * A numeric text box with an optional range: the check is only active once both SetMinValue and
 * SetMaxValue have been called since the matching Reset methods. Text edits turn it yellow. Enter
 * checks the range, turns the box white and raises the accept handlers. An out-of-range value
 * turns it pink, shows a balloon tip and keeps focus.
 */
using System;
using System.Windows.Forms;

public sealed class MinMaxInputBox : CaltaVex.NumericTextBox
{
    public MinMaxInputBox()
    {
        // One balloon tip is reused for every range warning.
        ToolTip = new ToolTip {IsBalloon = true};
    }

    private readonly ToolTip ToolTip;
    private double minValue;
    private double maxValue;
    private bool minChanged;
    private bool maxChanged;
    private EventHandler acceptHandler;

    public double GetMinValue()
    {
        return minValue;
    }

    public void SetMinValue(double value)
    {
        minValue = value;
        minChanged = true;
    }

    public double GetMaxValue()
    {
        return maxValue;
    }

    public void SetMaxValue(double value)
    {
        maxValue = value;
        maxChanged = true;
    }

    public void AddAcceptHandler(EventHandler handler)
    {
        acceptHandler += handler;
    }

    public void RemoveAcceptHandler(EventHandler handler)
    {
        acceptHandler -= handler;
    }

    protected override void OnValidated(EventArgs e)
    {
        base.OnValidated(e);
        TextBoxValidated();
    }

    protected override void OnTextChanged(EventArgs e)
    {
        base.OnTextChanged(e);
        if (Focused) BackColor = System.Drawing.Color.Yellow; // Highlight
    }

    protected override void OnKeyPress(KeyPressEventArgs e)
    {
        base.OnKeyPress(e);
        if (e.KeyChar != '\r') return;
        e.Handled = true;
        if (!ValidateData()) return;
        // Calls OnValidated directly, so Enter both whitens the box and notifies accept handlers;
        // leaving focus whitens it without notifying them.
        OnValidated(EventArgs.Empty);
        acceptHandler?.Invoke(this, EventArgs.Empty);
    }

    private bool ValidateData()
    {
        // With either bound unset or reset, any value passes, e.g. after ResetMaxChanged a value
        // above the old maximum is accepted.
        if (!maxChanged || !minChanged) return true;
        // Check if allowed values
        // replace , with .
        Text = Text.Replace(',', '.');
        if (GetDoubleValue() > GetMaxValue() || GetDoubleValue() < GetMinValue())
        {
            BackColor = System.Drawing.Color.Pink;
            // Show tooltip
            ToolTip.Show($"{"Value must be between "}{GetMinValue()}{" and "}{GetMaxValue()}{StringLookup.GetString(-766053697)}",
                this, Width - 40, -30, 2000);
            // Select text for easy retry
            SelectionStart = 0;
            SelectionLength = Text.Length;
            return false;
        }

        return true;
    }

    private void TextBoxValidated()
    {
        BackColor = System.Drawing.Color.White;
    }

    protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
    {
        base.OnValidating(e);
        if (!ValidateData()) e.Cancel = true;
    }

    /// <summary>
    /// Turns the range check off until SetMaxValue is called again.
    /// </summary>
    internal void ResetMaxChanged()
    {
        maxChanged = false;
    }

    internal void ResetMinChanged()
    {
        minChanged = false;
    }
}
