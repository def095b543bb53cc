/*
 * Holds per-channel state for the settings form and exposes two callbacks: a threshold test
 * against Index and an event handler that renames the bound panel.
 */
using System;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class ChannelSource
    {
        public SettingsForm2 Owner;

        public string KeyPrefix;

        public int Index;

        public DataPanel Device;

        public int PageId;

        public ECUSetting.ControllerId Mode;

        internal bool IsAboveThreshold(ECUSetting setting)
        {
            ECUSettingsHandler settings = this.Owner.SettingsHandler;
            // The key is KeyPrefix plus a looked-up suffix, and the raw value becomes a bit count,
            // so Index 3 passes when that count is 3 or more.
            return SettingsForm2.ConvertCodeToBitCount(settings[this.KeyPrefix + StringLookup.GetString(-766356527)].ValueIntNoScaleNativeUnit) >= this.Index;
        }

        internal void SendOutput(object e, EventArgs p)
        {
            this.Device.Rename(this.Owner.BuildPdmSettingKey(this.Index, this.PageId, this.Mode));
        }
    }
}
