/*
 * Holds one menu row: up to three text parts, an optional action and a nullable integer value. It
 * can report whether the row shows anything and compare two rows by their text alone.
 */
using System;

public sealed class MenuEntry
{
    private String primaryText;
    private String secondaryText;
    private String tertiaryText;
    private Action action;
    private int? value;

    public MenuEntry()
    {
        // The value starts at 0 rather than null, so GetValue returns 0 until SetValue is called.
        this.SetValue(new int?(0));
    }

    public String GetPrimaryText()
    {
        return this.primaryText;
    }

    public void SetPrimaryText(String text)
    {
        this.primaryText = text;
    }

    public String GetSecondaryText()
    {
        return this.secondaryText;
    }

    public void SetSecondaryText(String text)
    {
        this.secondaryText = text;
    }

    public String GetTertiaryText()
    {
        return this.tertiaryText;
    }

    public void SetTertiaryText(String text)
    {
        this.tertiaryText = text;
    }

    public Action GetAction()
    {
        return this.action;
    }

    public void SetAction(Action action)
    {
        this.action = action;
    }

    public int? GetValue()
    {
        return this.value;
    }

    public void SetValue(int? value)
    {
        this.value = value;
    }

    /// <summary>
    /// An action counts as visible only when it has non-empty tertiary text to show it; an action
    /// with empty tertiary text does not count.
    /// </summary>
    public bool HasVisibleAction()
    {
        return (!String.IsNullOrEmpty(this.GetTertiaryText()) && null != this.GetAction());
    }

    /// <summary>
    /// Blank means no primary text, no secondary text and no visible action, so an entry that only
    /// has a value is still blank.
    /// </summary>
    public bool IsBlank()
    {
        return (String.IsNullOrEmpty(this.GetPrimaryText()) && String.IsNullOrEmpty(this.GetSecondaryText()) && !this.HasVisibleAction());
    }

    /// <summary>
    /// Two nulls are the same and one null is not; otherwise only the three texts are compared,
    /// with ordinal string equality, so differing actions or values do not matter.
    /// </summary>
    public static bool AreSame(MenuEntry left, MenuEntry right)
    {
        if (null == left || null == right)
        {
            return ReferenceEquals(left, right);
        }

        return left.GetPrimaryText() == right.GetPrimaryText() && left.GetSecondaryText() == right.GetSecondaryText() && left.GetTertiaryText() == right.GetTertiaryText();
    }
}
