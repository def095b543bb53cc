using System;

/// <summary>
/// One entry of a settings drop-down list: the text shown, the value it stands for, and an
/// optional ParameterSlot whose text is shown as the entry's description. ToString gives the
/// text, so list boxes and combo boxes show it as is.
/// </summary>
public sealed class DropdownItem
{
    private string text;
    private readonly int value;
    private readonly ParameterSlot slot;
    private EventHandler textChanged;

    public DropdownItem(string text, int value, ParameterSlot slot)
    {
        this.text = text;
        this.value = value;
        this.slot = slot;
    }

    public string GetText()
    {
        return text;
    }

    /// <summary>
    /// Raises the text-changed handlers when the text really changes.
    /// </summary>
    public void SetText(string newText)
    {
        if (string.Equals(text, newText, StringComparison.Ordinal))
            return;
        text = newText;
        if (textChanged != null)
            textChanged(this, EventArgs.Empty);
    }

    public int GetValue()
    {
        return value;
    }

    public string GetDescription()
    {
        return slot == null ? null : slot.GetText();
    }

    public void AddTextChanged(EventHandler handler)
    {
        textChanged += handler;
    }

    public void RemoveTextChanged(EventHandler handler)
    {
        textChanged -= handler;
    }

    public override string ToString()
    {
        return text ?? string.Empty;
    }
}
