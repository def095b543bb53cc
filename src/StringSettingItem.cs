/*
 * A linked combo box that stores one display-name string and returns that same string as its help
 * text. SetDisplayName and SetDisplayName2 therefore both change what GetHelpText returns.
 */
using FenleLin.ECUCom;
using System.ComponentModel;

public sealed class StringSettingItem : FenleLin.ECUGuiCtrl.LinkedComboBox, IHelpTextProvider
{
    private string mAdditionalText;

    public string GetDisplayName()
    {
        return this.mAdditionalText;
    }

    public void SetDisplayName(string value)
    {
        this.mAdditionalText = value;
    }

    public string GetHelpText()
    {
        return GetDisplayName();
    }

    public ECUSetting GetEcuSetting()
    {
        return null;
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void SetEcuSetting(ECUSetting value)
    {
    }

    public void SetDisplayName2(string value)
    {
        this.SetDisplayName(value);
    }
}
