/*
 * A checkbox bound both ways to an ECU setting. BindSetting marks the setting used and copies its
 * value in, and the setting's load and change events push later values into Checked. User toggles
 * write 1 or 0 back. BindSetting must run before Checked changes, because OnCheckedChanged reads
 * the setting.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed class SettingCheckBox : CheckBox
{
    private FenleLin.ECUCom.ECUSetting setting;

    public FenleLin.ECUCom.ECUSetting GetSetting()
    {
        return setting;
    }

    public void BindSetting(FenleLin.ECUCom.ECUSetting ecuSetting)
    {
        setting = ecuSetting;
        ecuSetting.SettingUsed = true;
        // Any nonzero raw value counts as checked. If this assignment flips Checked,
        // OnCheckedChanged writes back 1 or 0, so a stored 2 becomes 1.
        Checked = setting.ValueIntNoScaleNativeUnit != 0;
        setting.SettingLoaded += new EventHandler(OnSettingUpdated);
        setting.SettingChanged += new EventHandler(OnSettingUpdated);
    }

    private void OnSettingUpdated(object sender, EventArgs e)
    {
        Checked = setting.ValueIntNoScaleNativeUnit != 0;
    }

    protected override void OnCheckedChanged(EventArgs e)
    {
        base.OnCheckedChanged(e);
        if (Checked)
            setting.ValueIntNoScaleNativeUnit = 1;
        else
            setting.ValueIntNoScaleNativeUnit = 0;
    }

    /// <summary>
    /// Alignment and AutoSize are applied when the control is created, replacing any values set
    /// before that.
    /// </summary>
    protected override void OnCreateControl()
    {
        base.OnCreateControl();
        TextAlign = ContentAlignment.MiddleLeft;
        CheckAlign = ContentAlignment.MiddleLeft;
        AutoSize = true;
    }
}
