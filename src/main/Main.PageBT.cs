/*
 * Builds five settings pages of the Main form: OBD2 input, OBD2 output, Bluetooth, tune notes and
 * ECU lock. Each AddSettingsPage_ method creates a SettingsPanelPage and registers it under the
 * given tree node through AddSettingsPage. Four of them build their controls only inside a
 * CreatePageEvent handler, where an AutoFormGenerator adds group boxes and LinkedComboBox or
 * LinkedTextBox controls bound to named settingsHandler entries and ends with ArangeControls. The
 * ECU lock page is built at once. Its buttons share the storedLocalPassword cache with
 * ConfirmPasswordProtection, and its reset button loads and writes the default settings file.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using FenleLin.ECUCom;
using CaltaVex;
using System.Diagnostics;
using FenleLin.ECUGuiCtrl;
using FenleLin.Dialogs;
using System.Text.RegularExpressions;

namespace main
{
    partial class Main
    {
        /// <summary>
        /// Controls are not created here; they are built in the CreatePageEvent handler, so the
        /// settingsHandler lookups below run only when the page raises that event.
        /// </summary>
        private void AddSettingsPage_OBDInputSettings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("CAN OBD2 input", this, "settings-can-obd2_input", 102);
            TreeNode t = AddSettingsPage(SettingsPage, treeNodeParent);

            SettingsPage.CreatePageEvent += delegate
            {
                // Every Add call on formGen has to come before the ArangeControls call that ends
                // this handler.
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);


                formGen.AddGroupBox("Read engine data from OBD2");
                Label l = new Label();
                l.ForeColor = Color.White;
                l.AutoSize = true;
                l.Text = "Used in piggyback applications to read data from the OEM ECU." + System.Environment.NewLine + "Disconnect the FenleLin when using diagnostic instruments on the OEM ECU.";
                formGen.AddOneLineItem(l, "");

                formGen.AddGroupBox("CAN OBD2 ID Setup");

                // The stored value is the option index, not the CAN ID. For example, choosing
                // 0x7E3 stores 4 and broadcast 0x7DF stores 0.
                LinkedComboBox tbox1 = new LinkedComboBox();
                tbox1.AddOption("Broadcast (0x7DF)", 0);
                tbox1.AddOption("Functional 0 (0x7E0)", 1);
                tbox1.AddOption("Functional 1 (0x7E1)", 2);
                tbox1.AddOption("Functional 2 (0x7E2)", 3);
                tbox1.AddOption("Functional 3 (0x7E3)", 4);
                tbox1.AddOption("Functional 4 (0x7E4)", 5);
                tbox1.AddOption("Functional 5 (0x7E5)", 6);
                tbox1.AddOption("Functional 6 (0x7E6)", 7);
                tbox1.AddOption("Functional 7 (0x7E7)", 8);
                tbox1.Link(settingsHandler["OBD2 Input Req ID"]);
                formGen.AddOneLineItem(tbox1, "Request ECU ID");

                // This list has no broadcast entry, so its indices are one lower than in the
                // request list for the same functional number. Request 0x7E3 stores 4, while its
                // response 0x7EB stores 3.
                LinkedComboBox tbox2 = new LinkedComboBox();
                tbox2.AddOption("Functional 0 (0x7E8)", 0);
                tbox2.AddOption("Functional 1 (0x7E9)", 1);
                tbox2.AddOption("Functional 2 (0x7EA)", 2);
                tbox2.AddOption("Functional 3 (0x7EB)", 3);
                tbox2.AddOption("Functional 4 (0x7EC)", 4);
                tbox2.AddOption("Functional 5 (0x7ED)", 5);
                tbox2.AddOption("Functional 6 (0x7EE)", 6);
                tbox2.AddOption("Functional 7 (0x7EF)", 7);
                tbox2.Link(settingsHandler["OBD2 Input Res ID"]);
                formGen.AddOneLineItem(tbox2, "Response ECU ID");


                formGen.AddGroupBox("CAN OBD2 Input Values");

                // The plain on/off choices store 0 for Disabled and 1 for Enabled.
                LinkedComboBox tCLT = new LinkedComboBox();
                tCLT.AddOption("Disabled", 0);
                tCLT.AddOption("Enabled", 1);
                tCLT.Link(settingsHandler["Get CLT From OBD2"]);
                formGen.AddOneLineItem(tCLT, "Get CLT from OBD2");

                LinkedComboBox tIAT = new LinkedComboBox();
                tIAT.AddOption("Disabled", 0);
                tIAT.AddOption("Enabled", 1);
                tIAT.Link(settingsHandler["Get IAT From OBD2"]);
                formGen.AddOneLineItem(tIAT, "Get IAT from OBD2");

                // Unlike the other inputs, the enabled values are the PID numbers themselves,
                // shown in hex in the labels. Relative throttle position stores 0x45, which is 69
                // decimal, and 0 disables the input.
                LinkedComboBox tTPS = new LinkedComboBox();
                tTPS.AddOption("Disabled", 0);
                tTPS.AddOption("Enabled, Throttle position (11)", 0x11);
                tTPS.AddOption("Enabled, Relative throttle position (45)", 0x45);
                tTPS.AddOption("Enabled, Relative accelerator pedal position (5A)", 0x5A);
                tTPS.AddOption("Enabled, Absolute throttle position B (47)", 0x47);
                tTPS.AddOption("Enabled, Absolute throttle position C (48)", 0x48);
                tTPS.AddOption("Enabled, Accelerator pedal position D (49)", 0x49);
                tTPS.AddOption("Enabled, Accelerator pedal position E (4A)", 0x4A);
                tTPS.AddOption("Enabled, Accelerator pedal position F (4B)", 0x4B);
                tTPS.Link(settingsHandler["Get TPS From OBD2"]);
                formGen.AddOneLineItem(tTPS, "Get TPS from OBD2");

                LinkedComboBox tMAP = new LinkedComboBox();
                tMAP.AddOption("Disabled", 0);
                tMAP.AddOption("Enabled", 1);
                tMAP.Link(settingsHandler["Get MAP From OBD2"]);
                formGen.AddOneLineItem(tMAP, "Get MAP from OBD2");

                LinkedComboBox tVSS = new LinkedComboBox();
                tVSS.AddOption("Disabled", 0);
                tVSS.AddOption("Enabled", 1);
                tVSS.Link(settingsHandler["Get VSS From OBD2"]);
                formGen.AddOneLineItem(tVSS, "Get Speed from OBD2");

                // Here the stored value only selects a source from 0 to 3. Wideband PID 36 stores
                // 2, not the PID number, which differs from the TPS list above.
                LinkedComboBox tL = new LinkedComboBox();
                tL.AddOption("Disabled", 0);
                tL.AddOption("Enabled, Narrowband", 1);
                tL.AddOption("Enabled, Wideband PID 36", 2);
                tL.AddOption("Enabled, Wideband PID 52", 3);
                tL.Link(settingsHandler["Get Lambda From OBD2"]);
                formGen.AddOneLineItem(tL, "Get Lambda from OBD2");

                LinkedComboBox tT = new LinkedComboBox();
                tT.AddOption("Disabled", 0);
                tT.AddOption("Enabled", 1);
                tT.Link(settingsHandler["Get Torque From OBD2"]);
                formGen.AddOneLineItem(tT, "Get Torque from OBD2");

                // The third argument to AddOneLineItem adds a note shown next to the item.
                LinkedComboBox tRPM = new LinkedComboBox();
                tRPM.AddOption("Disabled", 0);
                tRPM.AddOption("Enabled", 1);
                tRPM.Link(settingsHandler["Get RPM From OBD2"]);
                formGen.AddOneLineItem(tRPM, "Get RPM from OBD2", "Only RPM reading, not for fuel/ignition control");


                formGen.ArangeControls();

            };
        }

        /// <summary>
        /// Builds the OBD2 output page, whose controls are also created lazily in CreatePageEvent.
        /// </summary>
        private void AddSettingsPage_OBDSettings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("CAN OBD2 output", this, "settings-can-obd2_output", 102);
            TreeNode t = AddSettingsPage(SettingsPage, treeNodeParent);

            // Links the page's tree node t and its parent to a TabPageHideHandler. The dependency
            // on "OBD Enable" with value 1 makes the page's visibility follow that setting.
            var tabHandler = new TabPageHideHandler(treeNodeParent, t);
            tabHandler.AddSettingDependency(settingsHandler["OBD Enable"], 1);


            SettingsPage.CreatePageEvent += delegate
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);


                formGen.AddGroupBox("FenleLin OBD-II");
                Label l = new Label();
                l.ForeColor = Color.White;
                l.AutoSize = true;
                // Uses "\n" for line breaks, where the input page uses Environment.NewLine.
                l.Text = "FenleLin supports data output according to the OBD-II standards. This function is only\n"+
                "intended for reporting non-emissions related data to various diagnostic tools.\n" +
                "FenleLin does NOT perform \"Readiness Monitoring\" and does NOT report any diagnostic\n" +
                "codes or MIL-indication. FenleLin's OBD-II functions should not be used to pass emission tests.\n";
                formGen.AddOneLineItem(l, "");
                formGen.AddGroupBox("CAN OBD-II settings");
                

                // The stored value is the compliance code 0x01 to 0x09 itself. No zero or disabled
                // option is offered.
                LinkedComboBox tCom = new LinkedComboBox();
                tCom.AddOption("OBD-II as defined by the CARB", 0x01);
                tCom.AddOption("OBD as defined by the EPA",     0x02);
                tCom.AddOption("OBD and OBD-II",                0x03);
                tCom.AddOption("OBD-I",                         0x04);
                tCom.AddOption("Not OBD compliant",             0x05);
                tCom.AddOption("EOBD (Europe)",                 0x06);
                tCom.AddOption("EOBD and OBD-II",               0x07);
                tCom.AddOption("EOBD and OBD",                  0x08);
                tCom.AddOption("EOBD, OBD and OBD-II",          0x09);
                tCom.Link(settingsHandler["OBD Mode"]);
                formGen.AddOneLineItem(tCom, "OBD Compliance");

                // "17-char" is only hint text. Nothing on this page checks the length of the VIN.
                LinkedTextBox tbox2 = new LinkedTextBox();
                tbox2.Link(settingsHandler["OBD VIN"]);
                formGen.AddOneLineItem(tbox2, "OBD-II VIN", "Vehicle Identification Number, 17-char");

                formGen.ArangeControls();

            };
        }
        private void AddSettingsPage_BluetoothSettings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Bluetooth settings", this, "settings-configuration-bluetooth", 103);
            TreeNode t = AddSettingsPage(SettingsPage, treeNodeParent);

            var tabHandler = new TabPageHideHandler(treeNodeParent, t);
            // The ECU types are OR'ed together as flags, so the page depends on the connected ECU
            // being one of these four types.
            tabHandler.AddVersionDependency(settingsHandler, 
                    ECUSettingsHandler.ECUTypes.V1 | 
                    ECUSettingsHandler.ECUTypes.PRO | 
                    ECUSettingsHandler.ECUTypes.RACE | 
                    ECUSettingsHandler.ECUTypes.SPORT);



            SettingsPage.CreatePageEvent += delegate
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Bluetooth settings");
                LinkedComboBox tBtEn = new LinkedComboBox();
                tBtEn.AddOption("Disable", 0);
                tBtEn.AddOption("Enable", 1);
                tBtEn.Link(settingsHandler["Bluetooth Enable"]);
                formGen.AddOneLineItem(tBtEn, "Bluetooth", "(Restart ECU after changing)");

                LinkedTextBox tBtPin = new LinkedTextBox();
                tBtPin.Link(settingsHandler["Bluetooth PIN"]);
                formGen.AddOneLineItem(tBtPin, "Pin code", "(Restart ECU after changing the code)");
                LinkedComboBox tBtTuning = new LinkedComboBox();
                tBtTuning.AddOption("Disable", 0);
                tBtTuning.AddOption("Enable", 1);
                tBtTuning.Link(settingsHandler["MDash Controlled Tune Selector"]);
                formGen.AddOneLineItem(tBtTuning, "Tune Selector", "(Controls the Tune Selector value from MDash)");

                // Builds eight switch groups. Setting names use the 1-based pageNum, so i = 0
                // binds to "BT Switch Textname 1" and "BTSwitch 1 Pinfunc"; the two names are
                // spelled differently.
                for(int i = 0; i < 8; i++)
                {
                    int pageNum = i + 1;
                    int childPageNum = i + 10;
                    formGen.AddGroupBox("Bluetooth switch " + pageNum);

                    LinkedTextBox txt = new LinkedTextBox();
                    txt.Link(settingsHandler["BT Switch Textname " + pageNum]);
                    // The last argument puts these items in item group 1, the same kind of
                    // numbered group the lock page shows and hides with group 100.
                    formGen.AddOneLineItem(txt, "Name", "", 1);
                    LinkedComboBox tPinFunc = new LinkedComboBox();
                    // AddDINOptions fills the function list from the virtual input type, which
                    // ties these switches to input functions.
                    AddDINOptions(tPinFunc, DinType.Virtual);
                    tPinFunc.Link(settingsHandler["BTSwitch " + pageNum + " Pinfunc"]);
                    formGen.AddOneLineItem(tPinFunc, "Input function", "", 1);
                }
                formGen.ArangeControls();
            };
        }
        /// <summary>
        /// Shows the "Tune Notes" setting as one large free-text box.
        /// </summary>
        private void AddSettingsPage_TuneNotes(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Tune notes", this, "settings-configuration-tune_notes", 104);
            TreeNode t = AddSettingsPage(SettingsPage, treeNodeParent);

            SettingsPage.CreatePageEvent += delegate
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                formGen.AddGroupBox("Notes (saved in the ECU)");
                LinkedTextBox tbox = new LinkedTextBox();
                tbox.Link(settingsHandler["Tune Notes"]);
                tbox.Width = 400;
                // Multiline together with AcceptsReturn lets Enter insert a line break in the box.
                // The box is fixed at 400 by 300 pixels, with scroll bars in both directions.
                tbox.Multiline = true;
                tbox.AcceptsReturn = true;
                tbox.Height = 300;
                tbox.ScrollBars = ScrollBars.Both;
                formGen.AddOneLineItem(tbox, "");
                formGen.ArangeControls();
            };
        }
        /// <summary>
        /// Returns true only when the user is known to have the current lock password. A cached
        /// match from storedLocalPassword or a correct dialog entry both count. Before the check,
        /// it wipes a stored password that holds characters outside printable ASCII or is empty.
        /// </summary>
        public bool ConfirmPasswordProtection()
        {
            // Removes every character from space through tilde, plus CR and LF, so only the
            // disallowed characters remain. "ab" leaves an empty string, while "abé" leaves one
            // character.
            string invalidChars = Regex.Replace(settingsHandler["ECU Lock Password"].ValueStringUncorrected, "[ -~\n\r]", "");;
            Debug.WriteLine("Password with " + invalidChars.Length + " invalid characters");
            // A password that is empty or made only of '?' characters is also treated as invalid.
            // For example, "????" becomes "" here, and "???" is assigned only so that the length
            // check below is true.
            if(settingsHandler["ECU Lock Password"].ValueStringUncorrected.Replace("?", "").Length == 0)
            {
                invalidChars = "???";
            }

            // Clearing the lock resets the flag, the password, the cache and every entry of "ECU
            // Lock Bits". storedLocalPassword is then empty, so the comparison below succeeds
            // without a prompt whenever ValueString reads back empty.
            if (invalidChars.Length > 0)
            {
                Debug.WriteLine("Invalid password protection removed");
                settingsHandler["ECU Lock Set"].ValueIntNoScaleNativeUnit = 0;
                settingsHandler["ECU Lock Password"].ValueString = "";
                storedLocalPassword = "";

                SettingListInt16 lock_bits = settingsHandler["ECU Lock Bits"].GetList();
                for(int i = 0; i < lock_bits.Size; i++) lock_bits[i] = 0;
                UpdateTreeViewNames();

            }


            //Confirm that user knows the correct password
            if (storedLocalPassword == settingsHandler["ECU Lock Password"].ValueString)
            {
                return true;//Correct password was entered. Continue...
            }
            else
            {
                // Cancelling the dialog and entering a wrong password both fall through to the
                // error message and return false.
                var dlgConf = new PasswordDialog();
                if (dlgConf.ShowDialog() == DialogResult.OK)
                {
                    if (settingsHandler["ECU Lock Password"].ValueString == dlgConf.ResultPassword)
                    {
                        storedLocalPassword = dlgConf.ResultPassword;
                        return true;//Correct password was entered. Continue...
                    }
                }
                MessageBox.Show("Incorrect password!", "Wrong password!",
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

        }
        /// <summary>
        /// Unlike the other pages, this one builds its controls at once, and its handler is
        /// attached to setting and loading events here, not when the page is shown. Items in group
        /// 100 are shown only while a password is set.
        /// </summary>
        private void AddSettingsPage_ECULock(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("ECU Lock", this, "settings-configuration-ecu_lock", -1);
            TreeNode t = AddSettingsPage(SettingsPage, treeNodeParent);

            AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
            formGen.AddGroupBox("ECU Lock/Password protection");


            FormGenButton b1 = new FormGenButton();
            b1.Visible = false;
            b1.Enabled = true;
            b1.BackColor = Color.Transparent;
            b1.Text = "Set new password...";
            b1.Width = 200;
            formGen.AddOneLineItem(b1, "", "");
            // A new password can only be set after the current one is confirmed; with no valid
            // password, ConfirmPasswordProtection passes after clearing the lock. The new value is
            // cached so later confirmations skip the dialog, and SendLoadedEvent is raised on the
            // changed settings.
            b1.Click += delegate(object sender, EventArgs e)
            {
                if (ConfirmPasswordProtection())
                {
                    var dlg = new SetPaswordDialog();
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        settingsHandler["ECU Lock Set"].ValueIntNoScaleNativeUnit = 1;
                        settingsHandler["ECU Lock Password"].ValueString = dlg.ResultPassword;
                        settingsHandler["ECU Lock Password"].SendLoadedEvent();
                        settingsHandler["ECU Lock Dealer"].ValueString = dlg.ResultTuner;
                        settingsHandler["ECU Lock Dealer"].SendLoadedEvent();
                        storedLocalPassword = dlg.ResultPassword;
                    }
                }
            };

            FormGenButton b = new FormGenButton();
            b.Visible = false;
            b.Enabled = true;
            b.BackColor = Color.Transparent;
            b.Text = "Remove the password protection by entering the password...";
            b.Width = 400;
            formGen.AddOneLineItem(b, "", "");
            b.Click += delegate(object sender, EventArgs e) 
            {
                // With no password set, the method returns before any prompt, so nothing is
                // cleared.
                if (settingsHandler["ECU Lock Password"].ValueString == "") return; //No password set.
                if(ConfirmPasswordProtection())
                {
                    settingsHandler["ECU Lock Set"].ValueIntNoScaleNativeUnit = 0;
                    settingsHandler["ECU Lock Password"].ValueString = "";
                    settingsHandler["ECU Lock Password"].SendLoadedEvent();
                    storedLocalPassword = "";

                    //Clear all the checkboxes for the lock..
                    SettingListInt16 lock_bits = settingsHandler["ECU Lock Bits"].GetList();
                    for (int i = 0; i < lock_bits.Size; i++) lock_bits[i] = 0;

                    MessageBox.Show("Password and locks removed!");
                    // Refreshes the tree names after the lock bits are cleared, as
                    // ConfirmPasswordProtection does after its own wipe.
                    UpdateTreeViewNames();
                }

            };
            formGen.AddGroupBox("Password set");
            Label infoLabelPassSet = new Label();
            infoLabelPassSet.Text = "---";
            infoLabelPassSet.AutoSize = true;
            // Group 100 holds this label, the reset warning and the reset button.
            // handlerShowHideReset hides or shows them together.
            formGen.AddOneLineItem(infoLabelPassSet, "", "", 100);


            formGen.AddGroupBox("RESET SETTINGS AND REMOVE THE LOCK");
            Label l = new Label();
            l.Text = "If the password can't be obtained, the only way to access this locked settings is to reset all settings to the default values..\n\rPLEASE NOTE THAT THIS WILL RESET THE TUNE AND ALL THE SETTINGS ON THIS PAGE HAS TO BE RE-TUNED.";
            l.AutoSize = true;
            formGen.AddOneLineItem(l, "", "", 100);

            FormGenButton b2 = new FormGenButton();
            b2.Visible = false;
            b2.BackColor = Color.Transparent;
            b2.Text = "Reset the ECU (ALL settings) to default and remove all locks..";
            b2.Width = 360;
            formGen.AddOneLineItem(b2, "", "", 100);
            b2.Click += delegate (object sender, EventArgs e)
            {
                AskToResetPassword();
            };



            // Shared by three events. The dealer label is updated even while settings load, but
            // the show/hide step is skipped during loading. The LoadingCompleted call then applies
            // it once the load has finished.
            EventHandler handlerShowHideReset = delegate (object sender, EventArgs e) {
                infoLabelPassSet.Text = "Password set by: " + settingsHandler["ECU Lock Dealer"].ValueString;
                if (settingsHandler.IsLoading) return;
                if (settingsHandler["ECU Lock Password"].ValueString == "")
                {
                    formGen.HideItemGroup(100);
                }
                else
                {
                    formGen.ShowItemGroup(100);
                }
                formGen.ArangeControls();
            };
            settingsHandler["ECU Lock Password"].SettingChanged += handlerShowHideReset;
            settingsHandler["ECU Lock Dealer"].SettingChanged += handlerShowHideReset;
            // This subscription makes up for the changes ignored while IsLoading was true. Without
            // it, group 100 could stay in the wrong state after a load.
            settingsHandler.LoadingCompleted += handlerShowHideReset;

            formGen.ArangeControls();
        }
        /// <summary>
        /// Runs only after the user answers Yes. It loads default.FenleLin-save from the program's
        /// directory, then clears the undo buffer, raises loaded events and writes the settings to
        /// the ECU, in that order. The values written are therefore the defaults just loaded.
        /// </summary>
        void AskToResetPassword()
        {
            DialogResult dialogResult = MessageBox.Show("By resetting the ECU you will loose ALL settings! Are you sure you want to reset the ECU?", "Reset the ECU", MessageBoxButtons.YesNo, MessageBoxIcon.Stop);
            if (dialogResult == DialogResult.Yes)
            {
                // The file path is built by plain concatenation with a backslash separator next to
                // the executable.
                settingsHandler.LoadSettingsFromFile(Path.GetDirectoryName(Application.ExecutablePath) + "\\default.FenleLin-save", true);

                ClearUndoBuffer();
                SendLoadedEvents();
                WriteSettingsToECU(true);

                //Force update of the tabbs..
                TreeNode t = treeView_ECUTuning.SelectedNode;
                // Passing through Nodes[0] makes the later assignment a real change of selection,
                // so the selected page is refreshed. If t is already Nodes[0], both assignments
                // select the same node.
                treeView_ECUTuning.SelectedNode = treeView_ECUTuning.Nodes[0];
                treeView_ECUTuning.SelectedNode = t;
            }
        }
    }
}
