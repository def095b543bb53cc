/*
 * Binds a numeric text box to an ECU setting in both directions. Link copies the setting's range
 * and value and subscribes to its load, change and scale events; typed edits turn the box yellow
 * and are checked on Enter or when focus leaves. Out-of-range text turns pink with a balloon tip
 * and keeps focus, while in-range text is written back to the setting. Link must run before any
 * validation, since the other members dereference Setting.
 */
using System;
using System.Windows.Forms;

namespace CaltaVex
{
public sealed class LinkedNumericTextBox : NumericTextBox
{
    private FenleLin.ECUCom.ECUSetting setting;
    public FenleLin.ECUCom.ECUSetting Setting
    {
        get { return this.setting; }
    }

    public double MinRange;

    public double MaxRange;

    private void SetSetting(FenleLin.ECUCom.ECUSetting setting)
    {
        this.setting = setting;
    }

    public void Link(FenleLin.ECUCom.ECUSetting setting)
    {
        // A null setting is rejected before any state changes.
        if (setting == null) throw new NullReferenceException();
        SetSetting(setting);
        setting.SettingUsed = true;
        MinRange = setting.MinVal;
        MaxRange = setting.MaxVal;
        SetDoubleValue(Setting.ValueDouble);
        Setting.SettingLoaded += OnSettingValueChanged;
        Setting.SettingChanged += OnSettingValueChanged;
        // A scale change re-reads the range as well as the value.
        Setting.ScaleChanged += UpdateLink;
    }

    public void UpdateLink(object sender, EventArgs e)
    {
        MinRange = Setting.MinVal;
        MaxRange = Setting.MaxVal;
        SetDoubleValue(Setting.ValueDouble);
    }

    private void OnSettingValueChanged(object sender, EventArgs e)
    {
        // Only rewrites the text when the values differ, leaving an unchanged box alone.
        if (GetDoubleValue() != Setting.ValueDouble)
            SetDoubleValue(Setting.ValueDouble);
    }

    protected override void OnValidated(EventArgs e)
    {
        base.OnValidated(e);
        ValidateTextBox();
    }
    protected override void OnTextChanged(EventArgs e)
    {
        base.OnTextChanged(e);
        if (Focused)
            BackColor = System.Drawing.Color.Yellow; // Highlight
    }

    protected override void OnKeyPress(KeyPressEventArgs e)
    {
        base.OnKeyPress(e);
        if (e.KeyChar != '\r') return;
        e.Handled = true;
        if (ValidateConvertData()) ValidateTextBox();
    }

    /// <summary>
    /// Also has the side effects of the range check: commas rewritten, and a pink box and tip when
    /// out of range.
    /// </summary>
    public bool IsValid()
    {
        // Returns the range check, so true means the value is in range.
        return ValidateConvertData();
    }

    private bool ValidateConvertData()
    {
        Text = Text.Replace(',', '.');

        // E.g. range 0 to 100 and text 150: pink, a two-second balloon above the box, all text
        // selected, and a result of false.
        if (GetDoubleValue() > MaxRange || GetDoubleValue() < MinRange)
        {
            BackColor = System.Drawing.Color.Pink;

            // Show tooltip
            ToolTip ToolTip = new ToolTip();
            ToolTip.IsBalloon = true;
            ToolTip.Show($"{"Value must be between "}{MinRange}{" and "}{MaxRange}{StringLookup.GetString(-766053697)}",
                this, Width - 40, -30, 2000);
            // Select text for easy retry
            SelectionStart = 0;
            SelectionLength = Text.Length;
            return false;
        }
        return true;
    }

    private void ValidateTextBox()
    {
        SetDoubleValue(GetDoubleValue());
        Setting.ValueDouble = GetDoubleValue();
        // White after the write: a value stored rounded comes back as new text, which marks it yellow.
        BackColor = System.Drawing.Color.White;
    }

    protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
    {
        base.OnValidating(e);
        if (!ValidateConvertData()) e.Cancel = true;
    }

    /// <summary>
    /// E.g. a product of 0.30000000000000004 comes back as 0.3.
    /// </summary>
    public override double getScalarValue()
    {
        return Math.Round(Setting.Scale * Setting.ValueConverter.GetDisplayDecimalAdjustment(), 7);        // Rounding added to ensure floating point arithmetic doesn't mess with the scalar value
    }
}
}
