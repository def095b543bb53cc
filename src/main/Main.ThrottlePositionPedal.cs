/*
 * Builds two settings pages on the main form and registers each under a parent tree node: one for
 * throttle position sensors and one for pedal position sensors. Each page builds its controls only
 * when its CreatePageEvent fires. It uses an AutoFormGenerator to place controls linked to named
 * entries in settingsHandler. "Get current voltage" buttons copy live readings from
 * realtimeDataHandler into the matching calibration settings. A per-page LayoutUpdateHandler hides
 * and shows numbered item groups based on the current combo values, then re-arranges the form. It
 * runs on user changes, on setting loads, after loading completes and once when the page is built.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CaltaVex;
using FenleLin.Dialogs;
using FenleLin.ECUGuiCtrl;

namespace main
{
    public partial class Main : Form
    {
        /// <summary>
        /// Registers the throttle position page at once, but defers creating its controls to the
        /// page's CreatePageEvent. All controls, capture buttons and the layout handler are
        /// therefore locals of that delegate, and they read settingsHandler and realtimeDataHandler
        /// when the page is created.
        /// </summary>
        private void AddSettingsPage_ThrottlePosition(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Throttle position", this, "settings-ethrottle-throttle_position", 112);
            SettingsPage.AutoSelectRTTABName = "E-Throttle";
            AddSettingsPage(SettingsPage, treeNodeParent);

            // Everything in this delegate runs when the page is created, not when it is
            // registered.
            SettingsPage.CreatePageEvent += delegate
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                // Only dev builds get the throttle wizard group.
                if (IsDevBuild)
                {
                    formGen.AddGroupBox("Throttle setup wizard");

                    Label label = new Label();
                    label.ForeColor = Color.White;
                    label.AutoSize = true;
                    label.Text = "The throttle setup wizard helps you setup the throttle range settings as well as the backup/fail safe settings.";
                    formGen.AddOneLineItem(label, "", "");

                    FormGenButton wizardThrBtn = new FormGenButton();
                    wizardThrBtn.Visible = false;
                    wizardThrBtn.BackColor = System.Drawing.Color.Transparent;
                    wizardThrBtn.Text = "Throttle setup, Throttle 1";
                    wizardThrBtn.Width = 250;
                    formGen.AddOneLineItem(wizardThrBtn, "", "");
                    // Each click opens a new non-modal wizard and hands it the shared settings and
                    // realtime handlers. The second constructor argument selects the throttle: 1
                    // here, 2 for the next button.
                    wizardThrBtn.Click += delegate(object sender, EventArgs e)
                    {
                        EThrottleThrottleWizard WizardForm = new EThrottleThrottleWizard(this, 1);
                        WizardForm.SettingsHandler = settingsHandler;
                        WizardForm.RtDataHandler = realtimeDataHandler;
                        WizardForm.Show();
                    };

                    FormGenButton wizardThrBtn2 = new FormGenButton();
                    wizardThrBtn2.Visible = false;
                    wizardThrBtn2.BackColor = System.Drawing.Color.Transparent;
                    wizardThrBtn2.Text = "Throttle setup, Throttle 2";
                    wizardThrBtn2.Width = 250;
                    formGen.AddOneLineItem(wizardThrBtn2, "", "");
                    wizardThrBtn2.Click += delegate(object sender, EventArgs e)
                    {
                        EThrottleThrottleWizard WizardForm = new EThrottleThrottleWizard(this, 2);
                        WizardForm.SettingsHandler = settingsHandler;
                        WizardForm.RtDataHandler = realtimeDataHandler;
                        WizardForm.Show();
                    };
                }

                // The setup mode combo is tagged with item group 9999, which the layout handler
                // hides outside dev builds. On this page its stored value does not feed into the
                // visibility logic.
                formGen.AddGroupBox("Setup mode");

                LinkedComboBox WizardPositionsCombo = new LinkedComboBox();
                WizardPositionsCombo.AddOption("Wizard only", 0);
                WizardPositionsCombo.AddOption("Manual settings enabled", 1);
                WizardPositionsCombo.Link(settingsHandler["DBW TPS SetupMode"]);
                formGen.AddOneLineItem(WizardPositionsCombo, "Setup mode", "", 9999);

                // The four capture buttons must exist before the voltage rows, because they are
                // passed into AddOneLineItem with the main voltage rows. B1 buttons serve throttle
                // 1 and B2 buttons serve throttle 2.
                FormGenButton GetCurrentVoltServoB1Open = new FormGenButton();
                GetCurrentVoltServoB1Open.BackColor = System.Drawing.Color.Transparent;
                GetCurrentVoltServoB1Open.Text = "Get current voltage";
                GetCurrentVoltServoB1Open.Width = 140;
                GetCurrentVoltServoB1Open.Height = 22;

                FormGenButton GetCurrentVoltServoB1Closed = new FormGenButton();
                GetCurrentVoltServoB1Closed.BackColor = System.Drawing.Color.Transparent;
                GetCurrentVoltServoB1Closed.Text = "Get current voltage";
                GetCurrentVoltServoB1Closed.Width = 140;
                GetCurrentVoltServoB1Closed.Height = 22;

                FormGenButton GetCurrentVoltServoB2Open = new FormGenButton();
                GetCurrentVoltServoB2Open.BackColor = System.Drawing.Color.Transparent;
                GetCurrentVoltServoB2Open.Text = "Get current voltage";
                GetCurrentVoltServoB2Open.Width = 140;
                GetCurrentVoltServoB2Open.Height = 22;

                FormGenButton GetCurrentVoltServoB2Closed = new FormGenButton();
                GetCurrentVoltServoB2Closed.BackColor = System.Drawing.Color.Transparent;
                GetCurrentVoltServoB2Closed.Text = "Get current voltage";
                GetCurrentVoltServoB2Closed.Width = 140;
                GetCurrentVoltServoB2Closed.Height = 22;

                formGen.AddGroupBox("Throttle 1 position sensor voltage");

                // Voltage rows, the allowed-error box and the backup type combo are tagged with
                // item group 1. GetCurrentVoltServoB1Open is passed with the closed-voltage row,
                // and its click handler below writes the Closed settings.
                LinkedNumericTextBox TbxMainThrottleClosedVoltage = new LinkedNumericTextBox();
                TbxMainThrottleClosedVoltage.Link(settingsHandler["DBW TPS Main Voltage Closed"]);
                formGen.AddOneLineItem(TbxMainThrottleClosedVoltage, "Main throttle closed voltage", "V", 1, GetCurrentVoltServoB1Open);

                LinkedNumericTextBox TbxMainThrottleOpenVoltage = new LinkedNumericTextBox();
                TbxMainThrottleOpenVoltage.Link(settingsHandler["DBW TPS Main Voltage Open"]);
                formGen.AddOneLineItem(TbxMainThrottleOpenVoltage, "Main throttle open voltage", "V", 1, GetCurrentVoltServoB1Closed);

                // Backup sensor rows get no capture button of their own. The button on the
                // matching main row fills both the main and sub settings in one click.
                LinkedNumericTextBox TbxBackupThrottleClosedVoltage = new LinkedNumericTextBox();
                TbxBackupThrottleClosedVoltage.Link(settingsHandler["DBW TPS Sub Voltage Closed"]);
                formGen.AddOneLineItem(TbxBackupThrottleClosedVoltage, "Backup throttle closed voltage", "V", 1);

                LinkedNumericTextBox TbxBackupThrottleOpenVoltage = new LinkedNumericTextBox();
                TbxBackupThrottleOpenVoltage.Link(settingsHandler["DBW TPS Sub Voltage Open"]);
                formGen.AddOneLineItem(TbxBackupThrottleOpenVoltage, "Backup throttle open voltage", "V", 1);


                // Throttle 2 repeats the throttle 1 rows, using the DBW TPS 2 keys and the B2
                // capture buttons.
                formGen.AddGroupBox("Throttle 2 position sensor voltage");

                LinkedNumericTextBox TbxMainThrottleClosedVoltage2 = new LinkedNumericTextBox();
                TbxMainThrottleClosedVoltage2.Link(settingsHandler["DBW TPS 2 Main Voltage Closed"]);
                formGen.AddOneLineItem(TbxMainThrottleClosedVoltage2, "Main throttle closed voltage", "V", 1, GetCurrentVoltServoB2Open);

                LinkedNumericTextBox TbxMainThrottleOpenVoltage2 = new LinkedNumericTextBox();
                TbxMainThrottleOpenVoltage2.Link(settingsHandler["DBW TPS 2 Main Voltage Open"]);
                formGen.AddOneLineItem(TbxMainThrottleOpenVoltage2, "Main throttle open voltage", "V", 1, GetCurrentVoltServoB2Closed);

                LinkedNumericTextBox TbxBackupThrottleClosedVoltage2 = new LinkedNumericTextBox();
                TbxBackupThrottleClosedVoltage2.Link(settingsHandler["DBW TPS 2 Sub Voltage Closed"]);
                formGen.AddOneLineItem(TbxBackupThrottleClosedVoltage2, "Backup throttle closed voltage", "V", 1);

                LinkedNumericTextBox TbxBackupThrottleOpenVoltage2 = new LinkedNumericTextBox();
                TbxBackupThrottleOpenVoltage2.Link(settingsHandler["DBW TPS 2 Sub Voltage Open"]);
                formGen.AddOneLineItem(TbxBackupThrottleOpenVoltage2, "Backup throttle open voltage", "V", 1);


                formGen.AddGroupBox("Backup/error checking");

                // The allowed error is entered in percent and belongs to group 1, so it is shown
                // whenever group 1 is.
                LinkedNumericTextBox TbxMaxAllowedThrottlePositionError = new LinkedNumericTextBox();
                TbxMaxAllowedThrottlePositionError.Link(settingsHandler["DBW TPS Backup Allowed Error"]);
                formGen.AddOneLineItem(TbxMaxAllowedThrottlePositionError, "Allowed error", "%", 1);

                // Stored values are 0, 2 and 3, with no option for 1. The layout handler compares
                // the native value against 2 and 3 to choose which table to show. Linear (0) shows
                // neither table.
                LinkedComboBox BackupTypeCombo = new LinkedComboBox();
                BackupTypeCombo.AddOption("Linear", 0);
                BackupTypeCombo.AddOption("Table (main vs. backup table)", 2);
                BackupTypeCombo.AddOption("Table (backup vs. main table)", 3);
                BackupTypeCombo.Link(settingsHandler["DBW TPS Backup Type"]);
                formGen.AddOneLineItem(BackupTypeCombo, "Backup sensor output type", "", 1);

                // The backup-to-main table uses the backup breakpoint setting as its x axis and
                // the live "Backup throttle 1 position" channel as its x-axis data source. It is
                // tagged group 2, which matches backup type 2.
                LinkedTableController TableController1 = new LinkedTableController();
                TableController1.XAxisSettObj = settingsHandler["DBW TPS Backup BackupTable Backpt"];
                TableController1.DataTableSettObj = settingsHandler["DBW TPS Backup BackupTable Mainpt"];
                TableController1.XAxisDataSourceIndex = realtimeDataHandler["Backup throttle 1 position"].Index;
                TableController1.RealtimeDataHandler = realtimeDataHandler;
                TableController1.FormGenerator = formGen;
                TableController1.SettingsHandler = settingsHandler;
                TableController1.FreezeFrameHandler = freezeFrameHandler;
                formGen.AddTableController(TableController1, "Backup position to main position", "Main position", "Backup sensor position", 2);

                // The main-to-backup table is tagged group 3, for backup type 3. Its x axis
                // follows the live "Main throttle 1 position" channel, so both tables take their
                // live x source from throttle 1 channels.
                LinkedTableController TableController2 = new LinkedTableController();
                TableController2.XAxisSettObj = settingsHandler["DBW TPS Backup MainTable Backpt"];
                TableController2.DataTableSettObj = settingsHandler["DBW TPS Backup MainTable Mainpt"];
                TableController2.XAxisDataSourceIndex = realtimeDataHandler["Main throttle 1 position"].Index;
                TableController2.RealtimeDataHandler = realtimeDataHandler;
                TableController2.FormGenerator = formGen;
                TableController2.SettingsHandler = settingsHandler;
                TableController2.FreezeFrameHandler = freezeFrameHandler;
                formGen.AddTableController(TableController2, "Main position to backup position", "Backup position", "Main sensor position", 3);

                // Copies the present main and backup throttle 1 voltages into the Closed settings
                // in one click, so both sensors are recorded at the same throttle position.
                // Example: with the main channel reading 0.62 and the backup reading 4.38, the two
                // Closed settings become 0.62 and 4.38.
                GetCurrentVoltServoB1Open.Click += delegate
                {
                    settingsHandler["DBW TPS Main Voltage Closed"].ValueDouble = realtimeDataHandler["Main throttle 1 voltage"].Value;
                    // SendLoadedEvent follows each write so that subscribers to that setting's
                    // SettingLoaded see a value set from code. No layout handler here subscribes
                    // to the voltage settings, so these writes do not rerun the layout.
                    settingsHandler["DBW TPS Main Voltage Closed"].SendLoadedEvent();

                    settingsHandler["DBW TPS Sub Voltage Closed"].ValueDouble = realtimeDataHandler["Backup throttle 1 voltage"].Value;
                    settingsHandler["DBW TPS Sub Voltage Closed"].SendLoadedEvent();
                };

                // The Open counterpart of the handler above. It reads the same two throttle 1
                // voltage channels into the DBW TPS Open settings.
                GetCurrentVoltServoB1Closed.Click += delegate
                {
                    settingsHandler["DBW TPS Main Voltage Open"].ValueDouble = realtimeDataHandler["Main throttle 1 voltage"].Value;
                    settingsHandler["DBW TPS Main Voltage Open"].SendLoadedEvent();

                    settingsHandler["DBW TPS Sub Voltage Open"].ValueDouble = realtimeDataHandler["Backup throttle 1 voltage"].Value;
                    settingsHandler["DBW TPS Sub Voltage Open"].SendLoadedEvent();
                };

                // Throttle 2 counterparts of the two handlers above, reading the throttle 2
                // voltage channels into the DBW TPS 2 Closed and Open settings.
                GetCurrentVoltServoB2Open.Click += delegate
                {
                    settingsHandler["DBW TPS 2 Main Voltage Closed"].ValueDouble = realtimeDataHandler["Main throttle 2 voltage"].Value;
                    settingsHandler["DBW TPS 2 Main Voltage Closed"].SendLoadedEvent();

                    settingsHandler["DBW TPS 2 Sub Voltage Closed"].ValueDouble = realtimeDataHandler["Backup throttle 2 voltage"].Value;
                    settingsHandler["DBW TPS 2 Sub Voltage Closed"].SendLoadedEvent();
                };

                GetCurrentVoltServoB2Closed.Click += delegate
                {
                    settingsHandler["DBW TPS 2 Main Voltage Open"].ValueDouble = realtimeDataHandler["Main throttle 2 voltage"].Value;
                    settingsHandler["DBW TPS 2 Main Voltage Open"].SendLoadedEvent();

                    settingsHandler["DBW TPS 2 Sub Voltage Open"].ValueDouble = realtimeDataHandler["Backup throttle 2 voltage"].Value;
                    settingsHandler["DBW TPS 2 Sub Voltage Open"].SendLoadedEvent();
                };


                // Recomputes which item groups are visible. It returns at once while
                // settingsHandler.IsLoading is true; the LoadingCompleted subscription below
                // reruns it once loading ends, so skipped calls are caught up.
                EventHandler LayoutUpdateHandler = delegate
                {
                    if (settingsHandler.IsLoading)
                        return;

                    // Group 9999 holds only the setup mode combo. Nothing in this handler ever
                    // shows that group, so outside dev builds it stays hidden.
                    if (!IsDevBuild)
                        formGen.HideItemGroup(9999);
                    // Hiding groups 1 to 3 first and then showing the wanted ones makes the result
                    // depend only on the current settings, not on the previous layout. On this
                    // page group 1 is shown regardless of setup mode.
                    formGen.HideItemGroup(1);
                    formGen.HideItemGroup(2);
                    formGen.HideItemGroup(3);

                    formGen.ShowItemGroup(1);

                    // Example: backup type 3 leaves groups 1 and 3 visible and group 2 hidden.
                    // Type 2 shows groups 1 and 2. Linear (0) shows only group 1.
                    if (BackupTypeCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                    {
                        formGen.ShowItemGroup(2);
                    }
                    else if (BackupTypeCombo.Setting.ValueIntNoScaleNativeUnit == 3)
                    {
                        formGen.ShowItemGroup(3);
                    }

                    // Must run after the Show and Hide calls so the arrangement reflects the new
                    // visibility.
                    formGen.ArangeControls();
                };

                // The handler is wired both to combo selection changes and to the settings'
                // SettingLoaded events. This way, picks made in the combo and values put into the
                // setting by other means both refresh the layout.
                BackupTypeCombo.SelectedIndexChanged += LayoutUpdateHandler;
                settingsHandler["DBW TPS Backup Type"].SettingLoaded += LayoutUpdateHandler;
                WizardPositionsCombo.SelectedIndexChanged += LayoutUpdateHandler;

                WizardPositionsCombo.Setting.SettingLoaded += LayoutUpdateHandler;
                settingsHandler.LoadingCompleted += LayoutUpdateHandler;
                // Runs once now so a freshly built page starts with the right groups. If settings
                // are still loading, this call returns early and LoadingCompleted applies the
                // layout later.
                LayoutUpdateHandler(this, new EventArgs());
            };
        }
        
        /// <summary>
        /// Registers the pedal position page the same way as the throttle page, deferring control
        /// creation to CreatePageEvent. Here the wizard group is added in every build, and the
        /// setup mode gates every numbered group.
        /// </summary>
        private void AddSettingsPage_ThrottlePedal(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Pedal position", this, "settings-ethrottle-pedal_position", 113);
            SettingsPage.AutoSelectRTTABName = "E-Throttle";
            AddSettingsPage(SettingsPage, treeNodeParent);

            SettingsPage.CreatePageEvent += delegate
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Pedal setup wizard");

                Label label = new Label();
                label.ForeColor = Color.White;
                label.AutoSize = true;
                label.Text = "The pedal setup wizard helps you setup the pedal range settings as well as the backup/fail safe settings.";
                formGen.AddOneLineItem(label, "","");

                // The pedal wizard button is also created with Visible set to false. Each click
                // opens a new non-modal EThrottleWizard with the shared handlers. Unlike the
                // throttle wizard, it takes no constructor argument.
                FormGenButton wizardPedalsBtn = new FormGenButton();
                wizardPedalsBtn.Visible = false;
                wizardPedalsBtn.BackColor = System.Drawing.Color.Transparent;
                wizardPedalsBtn.Text = "Pedal setup";
                wizardPedalsBtn.Width = 200;
                formGen.AddOneLineItem(wizardPedalsBtn, "", "");
                wizardPedalsBtn.Click += delegate(object sender, EventArgs e)
                {
                    EThrottleWizard WizardForm = new EThrottleWizard();
                    WizardForm.SettingsHandler = settingsHandler;
                    WizardForm.RtDataHandler = realtimeDataHandler;
                    WizardForm.Show();
                };

                formGen.AddGroupBox("Setup mode");

                // The setup mode combo is added without a group number, so the layout handler
                // never hides it. Its value decides whether any numbered group appears at all.
                LinkedComboBox SetupModeCombo = new LinkedComboBox();
                SetupModeCombo.AddOption("Wizard only", 0);
                SetupModeCombo.AddOption("Manual settings enabled", 1);
                SetupModeCombo.Link(settingsHandler["DBW FPS SetupMode"]);
                formGen.AddOneLineItem(SetupModeCombo, "Setup mode", "");

                // The pedal capture buttons are created before the voltage rows because they are
                // passed into the two main voltage rows below.
                FormGenButton GetCurrentVoltPedalB1Open = new FormGenButton();
                GetCurrentVoltPedalB1Open.BackColor = System.Drawing.Color.Transparent;
                GetCurrentVoltPedalB1Open.Text = "Get current voltage";
                GetCurrentVoltPedalB1Open.Width = 140;
                GetCurrentVoltPedalB1Open.Height = 22;

                FormGenButton GetCurrentVoltPedalB1Closed = new FormGenButton();
                GetCurrentVoltPedalB1Closed.BackColor = System.Drawing.Color.Transparent;
                GetCurrentVoltPedalB1Closed.Text = "Get current voltage";
                GetCurrentVoltPedalB1Closed.Width = 140;
                GetCurrentVoltPedalB1Closed.Height = 22;

                formGen.AddGroupBox("Pedal position sensor voltage");

                // The pedal voltage rows, allowed error, backup type and allowed voltage error
                // combo all belong to group 1, which is shown only when setup mode is not 0.
                LinkedNumericTextBox TbxMainPedalClosedVoltage = new LinkedNumericTextBox();
                TbxMainPedalClosedVoltage.Link(settingsHandler["DBW FPS Main Voltage Closed"]);
                formGen.AddOneLineItem(TbxMainPedalClosedVoltage, "Main pedal closed voltage", "V", 1, GetCurrentVoltPedalB1Open);

                LinkedNumericTextBox TbxMainPedalOpenVoltage = new LinkedNumericTextBox();
                TbxMainPedalOpenVoltage.Link(settingsHandler["DBW FPS Main Voltage Open"]);
                formGen.AddOneLineItem(TbxMainPedalOpenVoltage, "Main pedal open voltage", "V", 1, GetCurrentVoltPedalB1Closed);

                LinkedNumericTextBox TbxBackupPedalClosedVoltage = new LinkedNumericTextBox();
                TbxBackupPedalClosedVoltage.Link(settingsHandler["DBW FPS Sub Voltage Closed"]);
                formGen.AddOneLineItem(TbxBackupPedalClosedVoltage, "Backup pedal closed voltage", "V", 1);

                LinkedNumericTextBox TbxBackupPedalOpenVoltage = new LinkedNumericTextBox();
                TbxBackupPedalOpenVoltage.Link(settingsHandler["DBW FPS Sub Voltage Open"]);
                formGen.AddOneLineItem(TbxBackupPedalOpenVoltage, "Backup pedal open voltage", "V", 1);


                formGen.AddGroupBox("Backup/Error checking");

                LinkedNumericTextBox TbxMaxAllowedPedalPositionError = new LinkedNumericTextBox();
                TbxMaxAllowedPedalPositionError.Link(settingsHandler["DBW FPS Backup Allowed Error"]);
                formGen.AddOneLineItem(TbxMaxAllowedPedalPositionError, "Allowed error", "%", 1);

                // Uses the same backup type values as the throttle page: 0 for linear, while 2 and
                // 3 each select one table.
                LinkedComboBox BackupTypeCombo = new LinkedComboBox();
                BackupTypeCombo.AddOption("Linear", 0);
                BackupTypeCombo.AddOption("Table (main vs. backup table)", 2);
                BackupTypeCombo.AddOption("Table (backup vs. main table)", 3);
                BackupTypeCombo.Link(settingsHandler["DBW FPS Backup Type"]);
                formGen.AddOneLineItem(BackupTypeCombo, "Backup sensor output type", "", 1);

                // The main-to-backup table, tagged group 3 for backup type 3. Its x axis follows
                // the live "Main pedal position" channel.
                LinkedTableController TableController = new LinkedTableController();
                TableController.XAxisSettObj = settingsHandler["DBW FPS Backup MainTable Backpt"];
                TableController.DataTableSettObj = settingsHandler["DBW FPS Backup MainTable Mainpt"];
                TableController.XAxisDataSourceIndex = realtimeDataHandler["Main pedal position"].Index;
                TableController.RealtimeDataHandler = realtimeDataHandler;
                TableController.FormGenerator = formGen;
                TableController.SettingsHandler = settingsHandler;
                TableController.FreezeFrameHandler = freezeFrameHandler;
                formGen.AddTableController(TableController, "Main position to backup position", "Backup position", "Main sensor position", 3);

                // Option 1 makes the custom voltage box in group 222 appear. Option 0 keeps that
                // box hidden.
                LinkedComboBox CustomOutsideRangeVoltageCombo = new LinkedComboBox();
                CustomOutsideRangeVoltageCombo.AddOption("Default (0.3V)", 0);
                CustomOutsideRangeVoltageCombo.AddOption("Custom", 1);
                CustomOutsideRangeVoltageCombo.Link(settingsHandler["DBW Pedal Enable Custom OutsideVoltage"]);
                formGen.AddOneLineItem(CustomOutsideRangeVoltageCombo, "Allowed voltage error", "", 1);
                LinkedNumericTextBox TbxCustomOutsideRangeVoltage = new LinkedNumericTextBox();
                TbxCustomOutsideRangeVoltage.Link(settingsHandler["DBW Pedal OutsideVoltage"]);
                // The custom voltage box has its own group, 222, so it can be hidden while the
                // rest of group 1 stays visible.
                formGen.AddOneLineItem(TbxCustomOutsideRangeVoltage, "Allowed voltage error", "V", 222);


                // The backup-to-main table, tagged group 2 for backup type 2. It follows the live
                // "Backup pedal position" channel and is added after the voltage error rows.
                LinkedTableController TableController2 = new LinkedTableController();
                TableController2.XAxisSettObj = settingsHandler["DBW FPS Backup BackupTable Backpt"];
                TableController2.DataTableSettObj = settingsHandler["DBW FPS Backup BackupTable Mainpt"];
                TableController2.XAxisDataSourceIndex = realtimeDataHandler["Backup pedal position"].Index;
                TableController2.RealtimeDataHandler = realtimeDataHandler;
                TableController2.FormGenerator = formGen;
                TableController2.SettingsHandler = settingsHandler;
                TableController2.FreezeFrameHandler = freezeFrameHandler;
                formGen.AddTableController(TableController2, "Backup position to main position", "Main position", "Backup sensor position", 2);

                formGen.AddGroupBox("Pedal Filter");
                // The filter enable combo has no group number, so the handler never hides it. The
                // alpha box in group 111 appears only when the filter is enabled and setup mode is
                // not 0.
                LinkedComboBox FilterEnableCombo = new LinkedComboBox();
                FilterEnableCombo.AddOption("Disable", 0);
                FilterEnableCombo.AddOption("Enable", 1);
                FilterEnableCombo.Link(settingsHandler["DBW PedalFilter Enable"]);
                formGen.AddOneLineItem(FilterEnableCombo, "Pedal filter", "");
                LinkedNumericTextBox TbxFilterAlpha = new LinkedNumericTextBox();
                TbxFilterAlpha.Link(settingsHandler["DBW PedalFilter Alpha"]);
                // The third argument, which holds a unit such as "V" or "%" on the other rows,
                // carries the text 0-99 here.
                formGen.AddOneLineItem(TbxFilterAlpha, "Filter Alpha", "0-99", 111);

                // Copies the main and backup pedal voltages together into the Closed settings. The
                // button named B1Open is passed with the closed-voltage row.
                GetCurrentVoltPedalB1Open.Click += delegate
                {
                    settingsHandler["DBW FPS Main Voltage Closed"].ValueDouble = realtimeDataHandler["Main pedal voltage"].Value;
                    settingsHandler["DBW FPS Main Voltage Closed"].SendLoadedEvent();

                    settingsHandler["DBW FPS Sub Voltage Closed"].ValueDouble = realtimeDataHandler["Backup pedal voltage"].Value;
                    settingsHandler["DBW FPS Sub Voltage Closed"].SendLoadedEvent();
                };

                // The Open counterpart, reading the same two pedal voltage channels into the DBW
                // FPS Open settings.
                GetCurrentVoltPedalB1Closed.Click += delegate
                {
                    settingsHandler["DBW FPS Main Voltage Open"].ValueDouble = realtimeDataHandler["Main pedal voltage"].Value;
                    settingsHandler["DBW FPS Main Voltage Open"].SendLoadedEvent();

                    settingsHandler["DBW FPS Sub Voltage Open"].ValueDouble = realtimeDataHandler["Backup pedal voltage"].Value;
                    settingsHandler["DBW FPS Sub Voltage Open"].SendLoadedEvent();
                };

                // Pedal layout: every numbered group used on this page is hidden first, then
                // re-shown only when setup mode is not 0. The IsLoading guard works as on the
                // throttle page.
                EventHandler LayoutUpdateHandler = delegate
                {
                    if (settingsHandler.IsLoading)
                        return;
                    
                    formGen.HideItemGroup(1);
                    formGen.HideItemGroup(2);
                    formGen.HideItemGroup(3);
                    formGen.HideItemGroup(111);
                    formGen.HideItemGroup(222);
                    // Example: setup mode 1, backup type 2, filter enabled and custom voltage off
                    // give groups 1, 2 and 111 visible, with 3 and 222 hidden. Setup mode 0
                    // (wizard only) shows no numbered group, so only items added without a group
                    // number remain.
                    if (SetupModeCombo.Setting.ValueIntNoScaleNativeUnit != 0) {
                        formGen.ShowItemGroup(1);

                        // Backup types 2 and 3 are tested separately. Linear (0) matches neither
                        // test, so no table is shown.
                        if (BackupTypeCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                            formGen.ShowItemGroup(2);

                        if (BackupTypeCombo.Setting.ValueIntNoScaleNativeUnit == 3)
                            formGen.ShowItemGroup(3);

                        if (FilterEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                            formGen.ShowItemGroup(111);

                        if (CustomOutsideRangeVoltageCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                            formGen.ShowItemGroup(222);
                    }
                    // Re-arranges the page after every visibility change, including the
                    // wizard-only case where all numbered groups are hidden.
                    formGen.ArangeControls();
                };

                // Each combo the handler reads is wired both by its selection change and by its
                // setting's SettingLoaded event. Either path reruns the full visibility pass.
                BackupTypeCombo.SelectedIndexChanged += LayoutUpdateHandler;
                settingsHandler["DBW FPS Backup Type"].SettingLoaded += LayoutUpdateHandler;

                FilterEnableCombo.SelectedIndexChanged += LayoutUpdateHandler;
                FilterEnableCombo.Setting.SettingLoaded += LayoutUpdateHandler;

                SetupModeCombo.SelectedIndexChanged += LayoutUpdateHandler;
                SetupModeCombo.Setting.SettingLoaded += LayoutUpdateHandler;

                CustomOutsideRangeVoltageCombo.SelectedIndexChanged += LayoutUpdateHandler;
                CustomOutsideRangeVoltageCombo.Setting.SettingLoaded += LayoutUpdateHandler;

                // LoadingCompleted covers updates skipped by the IsLoading guard. The direct call
                // that follows sets the initial layout when the page is built.
                settingsHandler.LoadingCompleted += LayoutUpdateHandler;
                LayoutUpdateHandler(this, new EventArgs());
            };
        }
    }
}
