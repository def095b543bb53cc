using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom;

namespace TepLib
{
    /// <summary>
    /// A tab on a settings page for choosing the value of one list setting: the values offered are
    /// NoScaleValues (raw, unscaled setting values), picked from a list on the tab. With
    /// WaitForSettingLoad the list shows the setting's value only once the settings are loaded;
    /// otherwise it shows it as soon as it is filled.
    /// </summary>
    public class SettingsTabComponent
    {
        public bool WaitForSettingLoad = true;
        public List<int> NoScaleValues = new List<int>();

        private readonly ECUSetting setting;
        private readonly TabPage tabPage;
        private readonly ComboBox valueCombo = new ComboBox();
        private bool filled;

        private SettingsTabComponent(ECUSetting setting, string title)
        {
            this.setting = setting;
            tabPage = new TabPage(title);
            valueCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            valueCombo.Location = new Point(10, 10);
            valueCombo.Width = 200;
            tabPage.Controls.Add(valueCombo);

            valueCombo.DropDown += (s, e) => FillValues();
            valueCombo.SelectionChangeCommitted += (s, e) =>
            {
                if (valueCombo.SelectedIndex >= 0)
                    setting.ValueIntNoScaleNativeUnit = NoScaleValues[valueCombo.SelectedIndex];
            };
            setting.SettingLoaded += (s, e) => ShowSettingValue();
        }

        /// <summary>
        /// Adds a tab control holding the new tab to the page.
        /// </summary>
        public static SettingsTabComponent addSettingsTabComponent(Control page, ECUSettingsHandler settingsHandler, string settingName, string title, string helpItemName)
        {
            SettingsTabComponent component = new SettingsTabComponent(settingsHandler[settingName], title);
            component.tabPage.Tag = helpItemName;
            TabControl tabControl = new TabControl();
            tabControl.Dock = DockStyle.Top;
            tabControl.Height = 80;
            tabControl.TabPages.Add(component.tabPage);
            page.Controls.Add(tabControl);
            page.HandleCreated += (s, e) => component.FillValues();
            return component;
        }

        public TabPage getTabPage()
        {
            return tabPage;
        }

        private void FillValues()
        {
            if (filled)
                return;
            filled = true;
            foreach (int value in NoScaleValues)
                valueCombo.Items.Add(value.ToString());
            if (!WaitForSettingLoad)
                ShowSettingValue();
        }

        private void ShowSettingValue()
        {
            if (!filled)
                return;
            valueCombo.SelectedIndex = NoScaleValues.IndexOf(setting.ValueIntNoScaleNativeUnit);
        }
    }
}
