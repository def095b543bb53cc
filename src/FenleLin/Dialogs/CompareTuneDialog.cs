using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CaltaVex;
using FenleLin.ECUCom;

namespace FenleLin.Dialogs
{
    /// <summary>
    /// Compares the open tune with a tune file: lists every setting whose value differs, marks the
    /// differing settings and their pages (the tree shows those pages yellow), and makes the file
    /// the tables' compare values (compareSettingsHandler) while the window is open.
    /// </summary>
    public class CompareTuneDialog : Form
    {
        public ECUSettingsHandler settingsHandler;
        public List<SettingsPanelPage> settingsPanelList;
        public ECURealtimeDataHandler rtDataHandler;
        public string CompareFilePath;
        public main.Main mainForm;

        private readonly ListView differenceList = new ListView();

        public CompareTuneDialog()
        {
            Text = "Compare tunes";
            ClientSize = new Size(700, 450);
            StartPosition = FormStartPosition.CenterParent;
            differenceList.Dock = DockStyle.Fill;
            differenceList.View = View.Details;
            differenceList.FullRowSelect = true;
            differenceList.Columns.Add("Setting", 300);
            differenceList.Columns.Add("Current tune", 180);
            differenceList.Columns.Add("Compared file", 180);
            Controls.Add(differenceList);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Text = "Compare tunes - " + Path.GetFileName(CompareFilePath);

            ECUSettingsHandler fileSettings = new ECUSettingsHandler();
            fileSettings.RTDataHandler = rtDataHandler;
            fileSettings.LoadItemsFromXMLFile();
            fileSettings.LoadSettingsFromFile(CompareFilePath, false);

            settingsHandler.compareSettingsHandler = fileSettings;
            settingsHandler.compareSettingsHandlerValid = true;

            differenceList.BeginUpdate();
            foreach (ECUSetting setting in settingsHandler.SettingsList)
            {
                ECUSetting fileSetting = fileSettings[setting.Name];
                if (!setting.EqualTo(fileSetting))
                    differenceList.Items.Add(new ListViewItem(new string[] { setting.Name, setting.ToString(), fileSetting.ToString() }));
            }
            differenceList.EndUpdate();

            // A page is marked when one of the settings shown on it differs.
            foreach (SettingsPanelPage page in settingsPanelList)
            {
                if (page.FormGenerator == null)
                    continue;
                foreach (SettingGUIBase item in page.FormGenerator.SetGUIList)
                {
                    SettingGUIOneLineControl line = item as SettingGUIOneLineControl;
                    if (line == null || line.Setting == null)
                        continue;
                    bool differs = !line.Setting.EqualTo(fileSettings[line.Setting.Name]);
                    line.compare_HasDifferences = differs;
                    if (differs)
                        page.compare_HasDifferences = true;
                }
            }
            mainForm.UpdateTreeNodeColors();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The compare state is cleared before the marks, so no table keeps showing the file's
            // values after the window is closed.
            settingsHandler.compareSettingsHandlerValid = false;
            foreach (SettingsPanelPage page in settingsPanelList)
            {
                if (page.FormGenerator == null)
                    continue;
                foreach (SettingGUIBase item in page.FormGenerator.SetGUIList)
                {
                    SettingGUIOneLineControl line = item as SettingGUIOneLineControl;
                    if (line != null)
                        line.compare_HasDifferences = false;
                }
            }
            mainForm.UpdateTreeNodeColors_ClearAll();
            base.OnFormClosed(e);
        }
    }
}
