/*
 * Holds a profile's label, owner, note, tags, size and flags behind plain getters and setters, and
 * builds two display strings from them. BuildStatusText starts with a mode word chosen by the
 * enabled flag and ends with a visibility marker. ToString starts with an enabled marker and ends
 * with the note wrapped in looked-up text. Both join label and owner with the same lookup strings.
 */
using System.Collections.Generic;

public sealed class ProfileInfo
{
    private string label;
    private string detail;
    private string owner;
    private bool enabled;
    private bool visible;
    private int width;
    private int height;
    private string note;
    /// <summary>
    /// Starts as an empty list, but SetTags can replace it with null, which GetTags then returns.
    /// </summary>
    private List<string> tags = new();
    private int selectedIndex = -1;

    public string GetLabel() => label;
    public void SetLabel(string value) => label = value;

    public string GetDetail() => detail;
    public void SetDetail(string value) => detail = value;

    public string GetOwner() => owner;
    public void SetOwner(string value) => owner = value;

    public List<string> GetTags() => tags;
    public void SetTags(List<string> value) => tags = value;

    public bool IsEnabled() => enabled;
    public void SetEnabled(bool value) => enabled = value;

    public bool IsVisible() => visible;
    public void SetVisible(bool value) => visible = value;

    public int GetWidth() => width;
    public void SetWidth(int value) => width = value;

    public int GetHeight() => height;
    public void SetHeight(int value) => height = value;

    public int GetSelectedIndex() => selectedIndex;
    public void SetSelectedIndex(int value) => selectedIndex = value;

    public string GetNote() => note;
    public void SetNote(string value) => note = value;

    public string BuildStatusText()
    {
        // A disabled profile gets a fixed literal here instead of a looked-up string.
        string sMode = (IsEnabled()) ? StringLookup.GetString(-766034481) : "Legacy Serial";
        string sVisible = (IsVisible()) ? StringLookup.GetString(-766034476) : string.Empty;
        string sDescription = sMode + StringLookup.GetString(-766034436) + GetLabel() + StringLookup.GetString(-766025085)
            + GetOwner() + StringLookup.GetString(-766025061) + sVisible;
        return sDescription;
    }

    public override string ToString()
    {
        string sEnabled = (IsEnabled()) ? StringLookup.GetString(-766034444) : string.Empty;
        // A null or empty note adds nothing, so the wrapping strings appear only around a real
        // note.
        string sNote = string.IsNullOrEmpty(GetNote()) ? string.Empty
            : StringLookup.GetString(-766034559) + GetNote() + StringLookup.GetString(-766034532);
        return sEnabled + StringLookup.GetString(-766034539) + GetLabel() + StringLookup.GetString(-766025085)
            + GetOwner() + StringLookup.GetString(-766025061) + sNote;
    }
}
