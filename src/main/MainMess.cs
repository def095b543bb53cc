/*
 * Builds the development settings page of the main form and holds two helpers that send an ECU
 * serial number or a feature-set key to the ECU. The page gets firmware update buttons, an
 * advanced group, a memory usage button and read-only firmware info labels. Buttons queue ECU
 * commands through AddGeneralECUCommand, mostly only while ecuComOnline is set. Items added with
 * group id 100 stay hidden until the "Show DevSettings" combo is set to 1. Each VersionUpdated
 * event from settingsHandler refreshes the firmware labels and sets the force-disable flags of
 * many settings from NHRAFeatureSet.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FenleLin.Dialogs;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using CaltaVex;
using TelveFen;

namespace main
{
    public partial class Main : Form
    {
        /// <summary>
        /// Registers the page under treeNodeParent, then adds its controls in display order through
        /// one AutoFormGenerator, which arranges items in the order they are added. Every event
        /// handler hooked up here captures local controls and formGen, so these stay reachable for
        /// as long as the handlers do. Items passed with the extra argument 100 form one group that
        /// devShowItemsEvt shows or hides as a block.
        /// </summary>
        private void AddSettingsPage_Development(TreeNode treeNodeParent)
        {
            SettingsPanelPage pageView = new SettingsPanelPage("Manual firmware update", this, "settings-configuration-manual_firmware_update", 105);
            AddSettingsPage(pageView, treeNodeParent);

            // All later AddGroupBox and AddOneLineItem calls go through this generator, and
            // ShowItemGroup, HideItemGroup and ArangeControls act on the items it holds.
            AutoFormGenerator formGen = new AutoFormGenerator(pageView);

            formGen.AddGroupBox("Manual ECU Firmware update");
            Label ManFwUpLabel = new Label();
            ManFwUpLabel.ForeColor = Color.White;
            ManFwUpLabel.AutoSize = true;
            ManFwUpLabel.Text = "This loads a selected firmware file to the ECU" + Environment.NewLine + "This should only be done when instructed or when testing special firmware versions.";
            formGen.AddOneLineItem(ManFwUpLabel, "", "");
            FormGenButton manualFirmwareButton = new FormGenButton();
            manualFirmwareButton.Visible = false;
            manualFirmwareButton.BackColor = Color.Transparent;
            manualFirmwareButton.Text = "Manual ECU firmware update...";
            manualFirmwareButton.Width = 200;
            formGen.AddOneLineItem(manualFirmwareButton, "", "");
            // Asks for the password first, so a refused check ends the click before any file
            // dialog opens.
            manualFirmwareButton.Click += delegate
            {
                if (!ConfirmPasswordProtection())
                    return;

                OpenFileDialog loadFirmwareDlg = new OpenFileDialog();
                loadFirmwareDlg.Filter = "Firmware file (*.firmware)|*.firmware";
                loadFirmwareDlg.Title = "Select Firmware File";
                // Starts browsing in the "firmware" subfolder next to the running executable,
                // while the user can still pick a file anywhere.
                loadFirmwareDlg.InitialDirectory = Path.GetDirectoryName(Application.ExecutablePath) + "\\firmware\\";
                // If the dialog is cancelled, nothing is loaded and no message is shown.
                if (loadFirmwareDlg.ShowDialog() == DialogResult.OK)
                {
                    FirmwareFileLoader fwFile = new FirmwareFileLoader();

                    fwFile.LoadFromXMLFile(loadFirmwareDlg.FileName);

                    // Only a file whose target is exactly "ECU" goes on to the update dialog. A
                    // file for another target, such as "ECU_GEN2", gets an error box and is not
                    // sent.
                    if (fwFile.fwFile.target != "ECU")
                    {
                        MessageBox.Show("Invalid firmware file for this target CPU.");
                    }
                    else
                        FirmwareUpdateDlg(fwFile);
                }
            };
            // The GEN2 button exists only in development builds. Otherwise it is never created or
            // added to the page.
            if (IsDevBuild)
            {
                FormGenButton manualFirmwareButtonGEN2 = new FormGenButton();
                manualFirmwareButtonGEN2.Visible = false;
                manualFirmwareButtonGEN2.BackColor = Color.Transparent;
                manualFirmwareButtonGEN2.Text = "Manual GEN2 ECU firmware update...";
                manualFirmwareButtonGEN2.Width = 200;
                formGen.AddOneLineItem(manualFirmwareButtonGEN2, "", "");
                manualFirmwareButtonGEN2.Click += delegate
                {
                    if (!ConfirmPasswordProtection())
                        return;

                    OpenFileDialog loadFirmwareDlg = new OpenFileDialog();
                    loadFirmwareDlg.Filter = "Firmware file (*.firmware)|*.firmware";
                    loadFirmwareDlg.Title = "Select Firmware File";
                    loadFirmwareDlg.InitialDirectory = Path.GetDirectoryName(Application.ExecutablePath) + "\\firmware\\";
                    if (loadFirmwareDlg.ShowDialog() == DialogResult.OK)
                    {
                        FirmwareFileLoader fwFile = new FirmwareFileLoader();

                        fwFile.LoadFromXMLFile(loadFirmwareDlg.FileName);

                        // Mirrors the standard button, but it accepts only target "ECU_GEN2" and
                        // hands the file to FirmwareUpdateDlgGEN2.
                        if (fwFile.fwFile.target != "ECU_GEN2")
                        {
                            MessageBox.Show("Invalid firmware file for this target CPU.");
                        }
                        else
                            FirmwareUpdateDlgGEN2(fwFile);
                    }
                };
            }

            formGen.AddGroupBox("Advanced options (hidden menu)");
            LinkedComboBox ShowHiddenCombo = new LinkedComboBox();
            ShowHiddenCombo.AddOption("No", 0);
            ShowHiddenCombo.AddOption("Yes", 1);
            // Linking binds the combo to the stored setting, so choosing "Yes" stores 1 and "No"
            // stores 0. devShowItemsEvt reads that stored value and shows group 100 only when it
            // is 1.
            ShowHiddenCombo.Link(settingsHandler["Show DevSettings"]);
            formGen.AddOneLineItem(ShowHiddenCombo, "Show advanced development settings", "");

            Label AdvOptLabel = new Label();
            AdvOptLabel.ForeColor = Color.White;
            AdvOptLabel.AutoSize = true;
            AdvOptLabel.Text = "This is used to update the ECU bootloader and slave CPU." + Environment.NewLine + "USE ONLY WHEN INSTRUCTED, this is usually only necessary for development purposes.";
            // The trailing 100 places this label, the four buttons below and the eight test
            // settings in the group that only the advanced combo reveals.
            formGen.AddOneLineItem(AdvOptLabel, "", "", 100);

            FormGenButton updateBootloaderButton = new FormGenButton();
            updateBootloaderButton.Visible = false;
            updateBootloaderButton.BackColor = Color.Transparent;
            updateBootloaderButton.Text = "Update Bootloader";
            updateBootloaderButton.Width = 200;
            formGen.AddOneLineItem(updateBootloaderButton, "", "", 100);
            // Does nothing while the ECU link is offline. When online, it disables itself for
            // good, so the bootloader command can be sent only once per page lifetime.
            updateBootloaderButton.Click += delegate
            {
                if (ecuComOnline)
                {
                    updateBootloaderButton.Enabled = false;
                    // Queues command 0x1A0A with both arguments zero.
                    AddGeneralECUCommand(0x1A0A, 0, 0);
                    // The completion message is driven only by this 1.5 s timer, not by anything
                    // read back from the ECU in this code. A new timer is created on each accepted
                    // click.
                    Timer tmr1 = new Timer();
                    tmr1.Enabled = true;
                    tmr1.Interval = 1500;
                    tmr1.Tick += delegate
                    {
                        // Stopping the timer in its first tick makes the message appear once
                        // instead of every 1500 ms.
                        tmr1.Enabled = false;
                        MessageBox.Show("Bootloader update complete!");
                    };
                }
            };

            FormGenButton updateSlaveButton = new FormGenButton();
            updateSlaveButton.Visible = false;
            updateSlaveButton.BackColor = Color.Transparent;
            updateSlaveButton.Text = "Update Slave CPU";
            updateSlaveButton.Width = 200;
            formGen.AddOneLineItem(updateSlaveButton, "", "", 100);
            updateSlaveButton.Click += delegate
            {
                if (ecuComOnline)
                {
                    // Release builds disable the button after one send, while development builds
                    // leave it enabled so the slave update can be repeated.
                    if (!IsDevBuild)
                        updateSlaveButton.Enabled = false;
                    // Queues command 0x1A0B and then follows the same one-shot 1.5 s timer pattern
                    // as the bootloader button.
                    AddGeneralECUCommand(0x1A0B, 0, 0);
                    Timer tmr1 = new Timer();
                    tmr1.Enabled = true;
                    tmr1.Interval = 1500;
                    tmr1.Tick += delegate
                    {
                        tmr1.Enabled = false;
                        MessageBox.Show("Slave CPU update complete!");
                    };
                }
            };

            FormGenButton updateFrontwingBootloaderButton = new FormGenButton();
            updateFrontwingBootloaderButton.Visible = false;
            updateFrontwingBootloaderButton.BackColor = Color.Transparent;
            updateFrontwingBootloaderButton.Text = "Update Slave bootloader";
            updateFrontwingBootloaderButton.Width = 200;
            formGen.AddOneLineItem(updateFrontwingBootloaderButton, "", "", 100);
            // Same online check and build-dependent disabling as the slave button, but it sends
            // 0x1A0C and shows no completion message at all.
            updateFrontwingBootloaderButton.Click += delegate
            {
                if (ecuComOnline)
                {
                    if (!IsDevBuild)
                        updateFrontwingBootloaderButton.Enabled = false;
                    AddGeneralECUCommand(0x1A0C, 0, 0);
                }
            };

            FormGenButton setFeaturesetButton = new FormGenButton();
            setFeaturesetButton.Visible = false;
            setFeaturesetButton.BackColor = Color.Transparent;
            setFeaturesetButton.Text = "Set featureset";
            setFeaturesetButton.Width = 200;
            formGen.AddOneLineItem(setFeaturesetButton, "", "", 100);
            // No password or online check is made before asking for the key. SetECUFeatureSet
            // decides whether the key is accepted.
            setFeaturesetButton.Click += delegate
            {
                string inputVal = Microsoft.VisualBasic.Interaction.InputBox("Set ECU Featureset (can only be set 4 times)", "Enter key");
                // Visual Basic's InputBox returns an empty string on Cancel, and this length check
                // also drops one-character input, so neither reaches SetECUFeatureSet.
                if (inputVal.Length > 1)
                    SetECUFeatureSet(inputVal);
            };



            // Eight numeric boxes, each bound to its own "Test setting n" entry. They belong to
            // group 100, so they appear only with the advanced settings.
            LinkedNumericTextBox testSetting1 = new LinkedNumericTextBox();
            testSetting1.Link(settingsHandler["Test setting 1"]);
            formGen.AddOneLineItem(testSetting1, "Test setting 1", "", 100);
            LinkedNumericTextBox testSetting2 = new LinkedNumericTextBox();
            testSetting2.Link(settingsHandler["Test setting 2"]);
            formGen.AddOneLineItem(testSetting2, "Test setting 2", "", 100);
            LinkedNumericTextBox testSetting3 = new LinkedNumericTextBox();
            testSetting3.Link(settingsHandler["Test setting 3"]);
            formGen.AddOneLineItem(testSetting3, "Test setting 3", "", 100);
            LinkedNumericTextBox testSetting4 = new LinkedNumericTextBox();
            testSetting4.Link(settingsHandler["Test setting 4"]);
            formGen.AddOneLineItem(testSetting4, "Test setting 4", "", 100);
            LinkedNumericTextBox testSetting5 = new LinkedNumericTextBox();
            testSetting5.Link(settingsHandler["Test setting 5"]);
            formGen.AddOneLineItem(testSetting5, "Test setting 5", "", 100);
            LinkedNumericTextBox testSetting6 = new LinkedNumericTextBox();
            testSetting6.Link(settingsHandler["Test setting 6"]);
            formGen.AddOneLineItem(testSetting6, "Test setting 6", "", 100);
            LinkedNumericTextBox testSetting7 = new LinkedNumericTextBox();
            testSetting7.Link(settingsHandler["Test setting 7"]);
            formGen.AddOneLineItem(testSetting7, "Test setting 7", "", 100);
            LinkedNumericTextBox testSetting8 = new LinkedNumericTextBox();
            testSetting8.Link(settingsHandler["Test setting 8"]);
            formGen.AddOneLineItem(testSetting8, "Test setting 8", "", 100);

            formGen.AddGroupBox("Table memory usage");
            FormGenButton MemButton = new FormGenButton();
            MemButton.Visible = false;
            MemButton.BackColor = Color.Transparent;
            MemButton.Text = "Show memory usage";
            MemButton.Width = 200;
            formGen.AddOneLineItem(MemButton, "", "");
            // Opens a new MemoryMapForm with Show rather than ShowDialog, so the main window stays
            // usable. Each click opens another instance.
            MemButton.Click += delegate
            {
                MemoryMapForm dlg = new MemoryMapForm(this, settingsHandler);
                dlg.Show();
            };

            formGen.AddGroupBox("ECU Firmware Info");

            // The three info labels read "?" until the first VersionUpdated event fills them in.
            Label labelFWVersion = new Label();
            labelFWVersion.Text = "?";
            labelFWVersion.AutoSize = true;
            labelFWVersion.Font = new Font(this.Font, FontStyle.Bold);
            formGen.AddOneLineItem(labelFWVersion, "Firmware version", "");

            Label labelFWChecksum = new Label();
            labelFWChecksum.Text = "?";
            labelFWChecksum.AutoSize = true;
            labelFWChecksum.Font = new Font(this.Font, FontStyle.Bold);
            formGen.AddOneLineItem(labelFWChecksum, "Firmware checksum", "");

            Label labelFWFeatureSet = new Label();
            labelFWFeatureSet.Text = "?";
            labelFWFeatureSet.AutoSize = true;
            labelFWFeatureSet.Font = new Font(this.Font, FontStyle.Bold);
            formGen.AddOneLineItem(labelFWFeatureSet, "Firmware features", "");

            // Runs on every version update, so the labels and all force-disable flags below are
            // recomputed from the current NHRAFeatureSet each time. When the flag is false, each
            // ForceDisableFeature set here is cleared again.
            settingsHandler.VersionUpdated += delegate
            {
                labelFWVersion.Text = settingsHandler.ecuVersion.fwVersion.ToString();
                // "X8" pads the checksum to eight uppercase hex digits. For example, checksum
                // 0x1A2B is shown as "0x00001A2B".
                labelFWChecksum.Text = "0x" + settingsHandler.ecuVersion.fwChecksum.ToString("X8");
                String text_str = "";
                if (NHRAFeatureSet)
                {
                    text_str += "NHRA Compliant Features";
                }
                else
                {
                    text_str += "FenleLin Default Features";
                }
                // Bit 0 of fwFeatureBits adds a development suffix. For example, bits 0x03 give
                // "..., Development Version", while 0x02 adds nothing.
                if ((settingsHandler.ecuVersion.fwFeatureBits & 0x01) != 0)
                    text_str += ", Development Version";
                labelFWFeatureSet.Text = text_str;

                // Each setting named here gets the same force-disable state. A setting missing
                // from this list is not affected by NHRAFeatureSet from this handler.
                settingsHandler["Trac Ctrl Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["TrqMgm Use Closedloop"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Lambdareg Type"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Bluetooth Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["SecFuel Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["BoostCut Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["EGT Cut Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["User Cut 1 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["User Cut 2 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GP RPM Limit 1 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GP RPM Limit 2 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GP RPM Limit 3 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["SpeedLimiter Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Fuel Trim Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["OverrunFuelCut Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["EGT Fuelcorr Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["KnockCtrl Retard Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Ign Idlelock Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Antilag Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["RollingLaunch Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Shiftcut Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["DownShiftcut Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["BitBuild 1 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["BitBuild 2 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["BitBuild 3 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Math 1 Function"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Math 2 Function"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Math 3 Function"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Math 4 Function"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Math 5 Function"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Math 6 Function"].ForceDisableFeature = NHRAFeatureSet;
                // The Math functions, the virtual input output functions and the GPO VDIN
                // functions also get ForceDisableValue 0xFF. It is assigned on every update
                // whether NHRAFeatureSet is true or false.
                settingsHandler["Math 1 Function"].ForceDisableValue = 0xFF;
                settingsHandler["Math 2 Function"].ForceDisableValue = 0xFF;
                settingsHandler["Math 3 Function"].ForceDisableValue = 0xFF;
                settingsHandler["Math 4 Function"].ForceDisableValue = 0xFF;
                settingsHandler["Math 5 Function"].ForceDisableValue = 0xFF;
                settingsHandler["Math 6 Function"].ForceDisableValue = 0xFF;
                settingsHandler["Fuel extra table 1 func"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Fuel extra table 2 func"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Fuel extra table 3 func"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Ign Extra table func"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Ign Extra table 2 func"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Ign Extra table 3 func"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["RateOfChange 1 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["RateOfChange 2 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["RateOfChange 3 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["RateOfChange 4 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["RateOfChange 5 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["RateOfChange 6 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["RateOfChange 7 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["RateOfChange 8 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Usertable 1 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Usertable 2 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Usertable 3 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Usertable 4 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Usertable 5 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Usertable 6 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Usertable 7 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Usertable 8 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Usertable 9 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Usertable 10 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Usertable 11 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Usertable 12 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Usertable 13 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Usertable 14 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Usertable 15 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Usertable 16 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Usertable 17 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Usertable 18 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Usertable 19 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Usertable 20 Enable"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Virtual inputs OutpFunc 1"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Virtual inputs OutpFunc 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Virtual inputs OutpFunc 3"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Virtual inputs OutpFunc 4"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Virtual inputs OutpFunc 5"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["Virtual inputs OutpFunc 6"].ForceDisableFeature = NHRAFeatureSet;
                // The "VDIN Func" list covers GPO 11 to 22, while "VDIN Func 2" below covers GPO 1
                // to 22. A setting added to these lists needs both its feature line and, where
                // used, its value line.
                settingsHandler["GPO 11 VDIN Func"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 12 VDIN Func"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 13 VDIN Func"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 14 VDIN Func"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 15 VDIN Func"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 16 VDIN Func"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 17 VDIN Func"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 18 VDIN Func"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 19 VDIN Func"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 20 VDIN Func"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 21 VDIN Func"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 22 VDIN Func"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 1 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 2 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 3 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 4 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 5 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 6 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 7 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 8 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 9 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 10 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 11 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 12 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 13 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 14 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 15 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 16 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 17 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 18 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 19 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 20 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 21 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                settingsHandler["GPO 22 VDIN Func 2"].ForceDisableFeature = NHRAFeatureSet;
                // These value assignments match the virtual input and GPO entries flagged above,
                // one value line per flagged setting.
                settingsHandler["Virtual inputs OutpFunc 1"].ForceDisableValue = 0xFF;
                settingsHandler["Virtual inputs OutpFunc 2"].ForceDisableValue = 0xFF;
                settingsHandler["Virtual inputs OutpFunc 3"].ForceDisableValue = 0xFF;
                settingsHandler["Virtual inputs OutpFunc 4"].ForceDisableValue = 0xFF;
                settingsHandler["Virtual inputs OutpFunc 5"].ForceDisableValue = 0xFF;
                settingsHandler["Virtual inputs OutpFunc 6"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 11 VDIN Func"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 12 VDIN Func"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 13 VDIN Func"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 14 VDIN Func"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 15 VDIN Func"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 16 VDIN Func"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 17 VDIN Func"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 18 VDIN Func"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 19 VDIN Func"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 20 VDIN Func"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 21 VDIN Func"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 22 VDIN Func"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 1 VDIN Func 2"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 2 VDIN Func 2"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 3 VDIN Func 2"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 4 VDIN Func 2"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 5 VDIN Func 2"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 6 VDIN Func 2"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 7 VDIN Func 2"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 8 VDIN Func 2"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 9 VDIN Func 2"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 10 VDIN Func 2"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 11 VDIN Func 2"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 12 VDIN Func 2"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 13 VDIN Func 2"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 14 VDIN Func 2"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 15 VDIN Func 2"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 16 VDIN Func 2"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 17 VDIN Func 2"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 18 VDIN Func 2"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 19 VDIN Func 2"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 20 VDIN Func 2"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 21 VDIN Func 2"].ForceDisableValue = 0xFF;
                settingsHandler["GPO 22 VDIN Func 2"].ForceDisableValue = 0xFF;

            };

            // Shared visibility refresh. It first hides both groups and then shows only those
            // whose condition currently holds, so switching the combo back to "No" hides group 100
            // again.
            EventHandler devShowItemsEvt = delegate
            {
                // Skipped during a settings load, when linked values may still be incomplete. The
                // LoadingCompleted subscription runs it once the load has finished.
                if (settingsHandler.IsLoading)
                    return;

                formGen.HideItemGroup(100);
                formGen.HideItemGroup(210);
                if (ShowHiddenCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                    formGen.ShowItemGroup(100);
                // Group 210 is shown whenever "HaveCAN PDM1" holds any non-zero value.
                if (settingsHandler["HaveCAN PDM1"].ValueIntNoScaleNativeUnit != 0)
                    formGen.ShowItemGroup(210);

                // Re-lays out the page after the show and hide calls, so visible items close up
                // over hidden ones.
                formGen.ArangeControls();
            };

            // Four triggers run the same refresh: a combo change, loading of the combo's setting,
            // a change to "HaveCAN PDM1" and the end of a full settings load.
            ShowHiddenCombo.SelectedIndexChanged += devShowItemsEvt;
            ShowHiddenCombo.Setting.SettingLoaded += devShowItemsEvt;
            settingsHandler["HaveCAN PDM1"].SettingChanged += devShowItemsEvt;
            settingsHandler.LoadingCompleted += devShowItemsEvt;


        }

        /// <summary>
        /// Sends a serial number to the ECU as command 0x1A22, split into two 16-bit arguments.
        /// </summary>
        public void SetECUSerial(string serialStr)
        {
            // Strips every "R10+" in the text before decoding, so input with or without that
            // prefix decodes the same.
            serialStr = serialStr.Replace("R10+", "");
            UInt32 serialNo = ECUStatic.DecodeBase36(serialStr);

            // Decoded values below 10000000 are rejected with a message box, and no command is
            // sent.
            if (serialNo < 10000000)
            {
                MessageBox.Show("Invalid serial!");
                return;
            }

            // Splits the 32-bit number into halves. For example, 10000000 = 0x00989680 gives low
            // 0x9680 (38528) and high 0x0098 (152).
            UInt16 serialLo = (UInt16)(serialNo & 0xFFFF);
            UInt16 serialHi = (UInt16)((serialNo >> 16) & 0xFFFF);
            AddGeneralECUCommand(0x1A22, serialLo, serialHi);
        }
        /// <summary>
        /// Checks a feature-set key against this ECU's hardware serial and, when it passes, sends
        /// the resulting value as command 0x1A23. The parameter is named serialStr but holds the
        /// key typed by the user.
        /// </summary>
        public void SetECUFeatureSet(string serialStr)
        {
            UInt32 serialNo = ECUStatic.DecodeBase36(serialStr);
            // Subtracts the decoded hardware serial that the ECU reported in ecuVersion, so the
            // same key gives a different result on a different ECU.
            serialNo -= ECUStatic.DecodeBase36(settingsHandler.ecuVersion.hwSerial);
            serialNo -= 2059059859;
            // serialNo is unsigned, so with C#'s default unchecked arithmetic a subtraction that
            // goes below zero wraps to a large value. The upper bound of 255 therefore rejects it,
            // and only results from 0 to 255 are accepted.
            if (serialNo >= 0 && serialNo <= 255)
            {
                // The accepted value is at most 255, so it all fits in serialLo and serialHi is 0.
                // For example, a result of 3 sends arguments 3 and 0.
                UInt16 serialLo = (UInt16)(serialNo & 0xFFFF);
                UInt16 serialHi = (UInt16)((serialNo >> 16) & 0xFFFF);
                AddGeneralECUCommand(0x1A23, serialLo, serialHi);

                // The message says the new feature set takes effect only after an ECU restart.
                // Until then the VersionUpdated handler keeps using the current NHRAFeatureSet
                // value.
                MessageBox.Show("Featureset updated. Restart the ECU to complete the update.");
            }
            else
            {
                // Any key outside the range, including one made for another ECU's serial, ends
                // here and sends no command.
                MessageBox.Show("Invalid key. Keys are only valid for a specific ECU serial.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

    }
}
