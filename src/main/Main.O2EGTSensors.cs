/*
 * Builds three settings pages for the main form's settings tree: lambda sensors, EGT sensors and
 * ignition angle correction. Each page is registered with AddSettingsPage, but its controls are
 * only built when the page raises CreatePageEvent. At that point an AutoFormGenerator lays out
 * linked controls, each bound by name to an entry in settingsHandler. Visibility handlers hide and
 * show rows by integer item-group ids and then call ArangeControls. They return early while
 * settingsHandler.IsLoading and rely on LoadingCompleted to run them again. Separate handlers,
 * attached as soon as a page is added, decide which realtimeDataHandler rows the user sees and
 * then queue one availability update.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using FenleLin.Helpers;
using CaltaVex;



namespace main {
public partial class Main : Form {

    #region EGT Settings
    /// <summary>
    /// The realtime-row handler is attached here, outside CreatePageEvent, so the lambda rows
    /// follow the sensor-count setting even if this page is never opened; the form itself is built
    /// lazily.
    /// </summary>
    private void AddSettingsPage_O2Settings(TreeNode treeNodeParent) {
		SettingsPanelPage SettingsPage = new SettingsPanelPage("Lambda sensor", this, "settings-inputs-lambda_sensor", 88);
        AddSettingsPage(SettingsPage, treeNodeParent);

        // Handle realtimedata sensor rows from setting
        EventHandler SensorCountChangeEvent = delegate {
			// The "O2 Dual bank" value is the sensor count minus one (options 0..7), so num is the
			// number of sensors. For example, "2 sensors" stores 1, which gives num = 2.
			int num = settingsHandler["O2 Dual bank"].ValueIntNoScaleNativeUnit + 1;
            // Channels 2..8 map to letters B..H through 'A' + i - 1, so i = 2 gives 'B'. A
            // letter's rows are shown when num >= i. With num = 2, the B rows are shown and the
            // C..H rows are hidden.
            for(int i = 2; i <= 8; i++) {
                bool visible = false;
                if(num >= i) visible = true;
                realtimeDataHandler["Lambda " + ((char)('A' + i - 1))].HideToUser = !visible;
                realtimeDataHandler["Lambda corr " + ((char)('A' + i - 1))].HideToUser = !visible;
				realtimeDataHandler["Fueling Target Error Bank " + ((char)('A' + i - 1))].HideToUser = !visible;
			}
			// These two rows sit outside the loop and are shown only when there are at least two
			// sensors. With num = 1, both "Lambda A" and "Lambda Rich/Lean B" are hidden.
			realtimeDataHandler["Lambda A"].HideToUser = !(2 <= num);
			realtimeDataHandler["Lambda Rich/Lean B"].HideToUser = !(2 <= num);
			// All the HideToUser flags are changed first, then one availability update is queued
			// for the whole batch instead of one per row.
			realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();
        };
		// Subscribing to both Loaded and Changed makes the rows follow values loaded into the
		// setting as well as user edits.
		settingsHandler["O2 Dual bank"].SettingLoaded += SensorCountChangeEvent;
		settingsHandler["O2 Dual bank"].SettingChanged += SensorCountChangeEvent;

        // Everything below runs only when the page is created. The controls declared here are
        // captured by the click and visibility closures further down.
        SettingsPage.CreatePageEvent += delegate {
            AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

            formGen.AddGroupBox("Lambda Sensor");
            // The stored value 0..7 drives three things: num in the realtime handler, the sensor
            // rows shown through groups 1002..1008, and whether the cylinder assignment rows
            // appear.
            LinkedComboBox O2BankModeCombo = new LinkedComboBox();
            O2BankModeCombo.AddOption("Single sensor", 0);
            O2BankModeCombo.AddOption("2 sensors", 1);
            O2BankModeCombo.AddOption("3 sensors (not supported yet)", 2);
            O2BankModeCombo.AddOption("4 sensors (not supported yet)", 3);
            O2BankModeCombo.AddOption("5 sensors (not supported yet)", 4);
            O2BankModeCombo.AddOption("6 sensors (not supported yet)", 5);
            O2BankModeCombo.AddOption("7 sensors (not supported yet)", 6);
            O2BankModeCombo.AddOption("8 sensors (not supported yet)", 7);
            O2BankModeCombo.Link(settingsHandler["O2 Dual bank"]);
            formGen.AddOneLineItem(O2BankModeCombo, "Lambda sensors");

            List<LinkedComboBox> sensorTypeComboList = new List<LinkedComboBox>();
            // One type combo is built per sensor A..H, and ch = 1..8 selects the "O2Sensor Type
            // ch" setting. The option list depends on the index. The internal controller and the
            // CH-labelled CAN controllers are offered only for A and B (i < 2). The OBD2 input and
            // the AEM X-series CAN option are offered only for A (i < 1).
            for(int i=0;i<8;i++) {
                int ch = i + 1;
                string letter = ((char)('A' + i)).ToString();

                LinkedComboBox SensorCombo = new LinkedComboBox();
                SensorCombo.AddOption("None", 0);
                if(i<2) SensorCombo.AddOption("Internal Wideband Controller, CH" + ch, 1);
                
                SensorCombo.AddOption("FenleLin CAN Lambda Module, ID 1", 101);
                SensorCombo.AddOption("FenleLin CAN Lambda Module, ID 2", 102);
                SensorCombo.AddOption("FenleLin CAN Lambda Module, ID 3", 103);
                SensorCombo.AddOption("FenleLin CAN Lambda Module, ID 4", 104);
                SensorCombo.AddOption("FenleLin CAN Lambda Module, ID 5", 105);
                SensorCombo.AddOption("FenleLin CAN Lambda Module, ID 6", 106);
                SensorCombo.AddOption("FenleLin CAN Lambda Module, ID 7", 107);
                SensorCombo.AddOption("FenleLin CAN Lambda Module, ID 8", 108);

                SensorCombo.AddOption("Narrowband sensor", 3);
                if (i < 1) SensorCombo.AddOption("Lambda from OBD2 Input system", 18);
                SensorCombo.AddOption("External User Defined Analog External Wideband Controller", 19);
                SensorCombo.AddOption("External Analog Wideband Controller (AEM UEGO)", 4);
                SensorCombo.AddOption("External Analog Wideband Controller (AEM X-series (30-0300))", 14);
                SensorCombo.AddOption("External Analog Wideband Controller (AFM1000 Std-version)", 7);
                SensorCombo.AddOption("External Analog Wideband Controller (AFM1000 B-version)", 8);
                SensorCombo.AddOption("External Analog Wideband Controller (AFM1000 C-version)", 9);
                SensorCombo.AddOption("External Analog Wideband Controller (AFM1000 D-version)", 10);
                SensorCombo.AddOption("External Analog Wideband Controller (Haltech Methanol)", 11);
                SensorCombo.AddOption("External Analog Wideband Controller (Innovate)", 2);
                SensorCombo.AddOption("External Analog Wideband Controller (PLX)", 13);
                SensorCombo.AddOption("External Analog Wideband Controller (Techedge)", 5);
                SensorCombo.AddOption("External Analog Wideband Controller (Zeitronix)", 6);
                SensorCombo.AddOption("External CAN Wideband Controller (user defined)", 15);
                if (i < 1) SensorCombo.AddOption("External CAN Wideband Controller (AEM X-series)", 16);
                if (i < 2) {
                    SensorCombo.AddOption("External CAN Wideband Controller (Exqbe dual wbo controller), CH" + ch, 12);
                    SensorCombo.AddOption("External CAN Wideband Controller (HV Electronics), CH" + ch, 20);
                    SensorCombo.AddOption("External CAN Wideband Controller (Motec LTC/LTCD), CH" + ch, 17);
                    SensorCombo.AddOption("External CAN Wideband Controller (ECU Master), CH" + ch, 21);
                }
                
                SensorCombo.Link(settingsHandler["O2Sensor Type " + ch]);

                // Each sensor row gets item group 1000 + ch. VisChange hides only groups
                // 1002..1008, so sensor A's row (1001) always stays visible.
                formGen.AddOneLineItem(SensorCombo, "Lambda sensor " + letter, "", 1000 + ch);
                // The list lets VisChange and CheckIfComboListHasValue inspect all eight
                // sensor-type settings through each combo's Setting.
                sensorTypeComboList.Add(SensorCombo);
            }
            
            LinkedComboBox WarmupModeCombo = new LinkedComboBox();
            WarmupModeCombo.AddOption("ECU startup", 0);
            WarmupModeCombo.AddOption("Engine startup", 1);
            WarmupModeCombo.AddOption("Delayed startup", 2);
            WarmupModeCombo.Link(settingsHandler["O2 Warmup Start"]);
            formGen.AddOneLineItem(WarmupModeCombo, "Sensor warmup");

            // The startup delay table is placed in group 201, which VisChange shows only while the
            // warmup mode value is 2.
            LinkedTableControllerDynamicTable StartupDelayTable = CreateLinkTableHelper("WBO2 StartupDelay Table", formGen);
            formGen.AddTableController(StartupDelayTable, "Sensor Start Delay", "(seconds after engine start)", "x", 201);

            // Group 111 holds the four voltage/lambda point fields. VisChange shows it only when
            // at least one sensor type setting equals 19, the user-defined analog option.
            formGen.AddGroupBox("User sensor setup", 111);
            LinkedNumericTextBox tb_volt1 = new LinkedNumericTextBox();
            tb_volt1.Link(settingsHandler["UserWBO Volt1"]);
            formGen.AddOneLineItem(tb_volt1, "Voltage point 1", "V", 111);

            LinkedNumericTextBox tb_lambda1 = new LinkedNumericTextBox();
            tb_lambda1.Link(settingsHandler["UserWBO Lambda1"]);
            formGen.AddOneLineItem(tb_lambda1, "Lambda point 1", "lambda", 111);

            LinkedNumericTextBox tb_volt2 = new LinkedNumericTextBox();
            tb_volt2.Link(settingsHandler["UserWBO Volt2"]);
            formGen.AddOneLineItem(tb_volt2, "Voltage point 2", "V", 111);

            LinkedNumericTextBox tb_lambda2 = new LinkedNumericTextBox();
            tb_lambda2.Link(settingsHandler["UserWBO Lambda2"]);
            formGen.AddOneLineItem(tb_lambda2, "Lambda point 2", "lambda", 111);

            // Lamda/O2 bank assignment
            formGen.AddGroupBox("Cylinder sensor assignment", 3);
            // Sixteen cylinder rows are built, each choosing sensor A..H (values 0..7) or 255 for
            // "Not used". Each row is in group 2000 + i so VisChange can show only as many rows as
            // the engine has cylinders.
            for (int i = 1; i <= 16; i++) {
                LinkedComboBox SensorAssignCombo = new LinkedComboBox();
                SensorAssignCombo.AddOption("Lambda sensor A", 0);
                SensorAssignCombo.AddOption("Lambda sensor B", 1);
                SensorAssignCombo.AddOption("Lambda sensor C", 2);
                SensorAssignCombo.AddOption("Lambda sensor D", 3);
                SensorAssignCombo.AddOption("Lambda sensor E", 4);
                SensorAssignCombo.AddOption("Lambda sensor F", 5);
                SensorAssignCombo.AddOption("Lambda sensor G", 6);
                SensorAssignCombo.AddOption("Lambda sensor H", 7);
                SensorAssignCombo.AddOption("Not used", 255);
                SensorAssignCombo.Link(settingsHandler["O2 Cyl " + i + " Lambdabank"]);
                formGen.AddOneLineItem(SensorAssignCombo, "Cylinder " + i + " O2 sensor", "", 2000 + i);
            }

            formGen.AddGroupBox("Internal Wideband Sensor", 1);
            // This label is in group 25. VisChange shows it instead of the internal-sensor
            // controls when settingsHandler.isMINI and sensor A or B is set to the internal
            // controller (value 1).
            Label IntWBInfoLabel = new Label() { ForeColor = Color.White, AutoSize = true, Text = "FenleLin MINI does not have an Internal Wideband Sensor." + Environment.NewLine + "Use an external controller connected to an analog input or the CAN bus" };
            formGen.AddOneLineItem(IntWBInfoLabel, "", "", 25);

            LinkedComboBox SensorTypeCombo = new LinkedComboBox();
            SensorTypeCombo.AddOption("LSU 4.2 (default)", 0);
            SensorTypeCombo.AddOption("LSU 4.9", 1);
            // The LSU ADV option is added to the list only when IsDevBuild is true.
            if (IsDevBuild) SensorTypeCombo.AddOption("LSU ADV", 2);
            SensorTypeCombo.Link(settingsHandler["O2 Sensor Type"]);
            // The sensor type and calibration mode rows share group 10. VisChange shows that group
            // on non-MINI units when sensor A or B uses the internal controller.
            formGen.AddOneLineItem(SensorTypeCombo, "Sensor type", "Incorrect setting WILL damage the sensor!", 10);

            LinkedComboBox O2CalModeCombo = new LinkedComboBox();
            O2CalModeCombo.AddOption("Default automatic calibration", 0);
            O2CalModeCombo.AddOption("Manual calibration adjustment", 1);
            O2CalModeCombo.Link(settingsHandler["O2 Cal Mode"]);
            formGen.AddOneLineItem(O2CalModeCombo, "Calibration mode", "", 10);

            formGen.AddGroupBox("Sensor calibration");
            LinkedComboBox UseNewLamdaCalCombo = new LinkedComboBox();
            UseNewLamdaCalCombo.AddOption("Legacy Calibration", 0);
            // The legacy option stores 0 and the new option stores 0xDDAA, not 1. This combo
            // shares group 12 with the free-air instruction label, so both appear only in manual
            // calibration mode.
            UseNewLamdaCalCombo.AddOption("New Calibration (2021)", 0xDDAA);
            UseNewLamdaCalCombo.Link(settingsHandler["Use New LambdaCal"]);
            formGen.AddOneLineItem(UseNewLamdaCalCombo, "Calibration mode", "", 12);

            formGen.AddGroupBox("Free air calibration");
            Label O2CalInfoLabel = new Label() { ForeColor = Color.White, AutoSize = true, Text = "Place the sensor in free air (outside the exhaust system) and press the \"Calibration\"-button" };
            formGen.AddOneLineItem(O2CalInfoLabel, "", "", 12);

            FormGenButton O2CalButton = new FormGenButton();
            O2CalButton.Visible = true;
            O2CalButton.BackColor = Color.Transparent;
            O2CalButton.Text = "Calibrate sensor 1";
            O2CalButton.Width = 140;
            formGen.AddOneLineItem(O2CalButton, "", "", 11);

            // The handler reads the live "WBO2 O2" value and rejects readings below 3. Otherwise
            // it multiplies the stored gain by 20.95 / reading. For example, a gain of 100 with a
            // reading of 19.0 gives a factor of about 1.1026, so the gain becomes about 110.26.
            // Each press compounds on the current gain. SendLoadedEvent then raises the setting's
            // loaded event so its listeners see the new value.
            O2CalButton.Click += delegate {
                double o2 = realtimeDataHandler["WBO2 O2"].Value;
                if(o2 < 3) {
                    System.Windows.Forms.MessageBox.Show("Sensor reading to low. Make sure the sensor are in clean air, is connected and have no errors.");
                } else {
                    double newGain = 20.95 / o2;
                    settingsHandler["O2 Internal Gain"].ValueDouble = settingsHandler["O2 Internal Gain"].ValueDouble * newGain;
                    settingsHandler["O2 Internal Gain"].SendLoadedEvent();
                }
            };

            FormGenButton O2CalButton2 = new FormGenButton();
            O2CalButton2.Visible = true;
            O2CalButton2.BackColor = Color.Transparent;
            O2CalButton2.Text = "Calibrate sensor 2";
            O2CalButton2.Width = 140;
            formGen.AddOneLineItem(O2CalButton2, "", "", 13);

            // This is the same calculation for the second channel, using the "WBO2 sensor 2 O2"
            // reading and the "O2 Internal Gain CH2" setting. The button sits in group 13.
            O2CalButton2.Click += delegate {
                double o2 = realtimeDataHandler["WBO2 sensor 2 O2"].Value;
                if (o2 < 3) {
                    System.Windows.Forms.MessageBox.Show("Sensor reading to low. Make sure the sensor are in clean air, is connected and have no errors.");
                } else {
                    double newGain = 20.95 / o2;
                    settingsHandler["O2 Internal Gain CH2"].ValueDouble = settingsHandler["O2 Internal Gain CH2"].ValueDouble * newGain;
                    settingsHandler["O2 Internal Gain CH2"].SendLoadedEvent();
                }
            };

            // The gain boxes share groups 11 and 13 with their calibrate buttons, so each button
            // and its gain field are shown or hidden together.
            LinkedNumericTextBox tb_O2Gain = new LinkedNumericTextBox();
            tb_O2Gain.Link(settingsHandler["O2 Internal Gain"]);
            formGen.AddOneLineItem(tb_O2Gain, "O2 Calibration gain", "%", 11);

            LinkedNumericTextBox tb_O2Gain2 = new LinkedNumericTextBox();
            tb_O2Gain2.Link(settingsHandler["O2 Internal Gain CH2"]);
            formGen.AddOneLineItem(tb_O2Gain2, "O2 Calibration gain sensor 2", "%", 13);

            // Hide/visa
            EventHandler VisChange = delegate {
                if(settingsHandler.IsLoading) return;
                formGen.HideItemGroup(111);
                if (CheckIfComboListHasValue(sensorTypeComboList, 19)) {
                    formGen.ShowItemGroup(111); // User mode
                }
                formGen.HideItemGroup(201);
                if (WarmupModeCombo.Setting.ValueIntNoScaleNativeUnit == 2) {
                    formGen.ShowItemGroup(201); // Delayed startup
                }

                formGen.HideItemGroup(10);
                formGen.HideItemGroup(12);
                formGen.HideItemGroup(11);
                formGen.HideItemGroup(13);
                formGen.HideItemGroup(25);
                // The internal-controller section depends only on sensors A and B having value 1,
                // since only their combos offer that option. On MINI units, just the information
                // label (group 25) is shown.
                if (sensorTypeComboList[0].Setting.ValueIntNoScaleNativeUnit == 1 || sensorTypeComboList[1].Setting.ValueIntNoScaleNativeUnit == 1) {
                    if (settingsHandler.isMINI) {
                        formGen.ShowItemGroup(25);
                    } else {
                        formGen.ShowItemGroup(10);
                        // Manual calibration (value 1) reveals the calibration-method combo and
                        // label (group 12). It then reveals the button and gain for each sensor
                        // that uses the internal controller: group 11 for A and group 13 for B.
                        if(O2CalModeCombo.Setting.ValueIntNoScaleNativeUnit == 1) {
                            formGen.ShowItemGroup(12);
                            if (sensorTypeComboList[0].Setting.ValueIntNoScaleNativeUnit == 1) {
                                formGen.ShowItemGroup(11);
                            }
                            if (sensorTypeComboList[1].Setting.ValueIntNoScaleNativeUnit == 1) {
                                formGen.ShowItemGroup(13);
                            }
                        }
                    }
                }

                for (int i = 1; i <= 16; i++) {
                    formGen.HideItemGroup(2000 + i);
                }
                // Cylinder rows are shown only when more than one sensor is configured, and only
                // up to the "Engine Cylcount" value. For example, a 6-cylinder engine with 2
                // sensors shows groups 2001..2006.
                int cylCout = settingsHandler["Engine Cylcount"].ValueIntNoScaleNativeUnit;
                if(O2BankModeCombo.Setting.ValueIntNoScaleNativeUnit != 0) {
                    for (int i = 1; i <= cylCout; i++) {
                        formGen.ShowItemGroup(2000 + i);
                    }
                }

                for (int i = 2; i <= 8; i++) {
                    formGen.HideItemGroup(1000 + i);
                }
                // The upper bound is the stored count value plus one. For example, bank mode 2 (3
                // sensors) shows groups 1002 and 1003, which are sensors B and C.
                for (int i = 2; i <= O2BankModeCombo.Setting.ValueIntNoScaleNativeUnit + 1; i++) {
                    formGen.ShowItemGroup(1000 + i);
                }

				formGen.ArangeControls();
			};
			// VisChange is attached to the loaded and changed events of every setting it reads,
			// including "Engine Cylcount" from another page. It also runs on VersionUpdated and
			// LoadingCompleted. The final direct call sets the initial layout when the page is
			// built.
			settingsHandler["O2 Dual bank"].SettingLoaded += VisChange;
            O2BankModeCombo.SelectedIndexChanged += VisChange;
            foreach(LinkedComboBox box in sensorTypeComboList) {
                box.SelectedIndexChanged += VisChange;
                box.Setting.SettingLoaded += VisChange;
            }
            WarmupModeCombo.SelectedIndexChanged += VisChange;
            WarmupModeCombo.Setting.SettingLoaded += VisChange;
            O2CalModeCombo.SelectedIndexChanged += VisChange;
            O2CalModeCombo.Setting.SettingLoaded += VisChange;
            settingsHandler["Engine Cylcount"].SettingChanged += VisChange;
            settingsHandler.VersionUpdated += VisChange;
            settingsHandler.LoadingCompleted += VisChange;
            VisChange(this, EventArgs.Empty);
        };
    }

    /// <summary>
    /// Scans the linked settings' stored values, not the on-screen selection, and returns true at
    /// the first match. An empty list returns false.
    /// </summary>
    private bool CheckIfComboListHasValue(List<LinkedComboBox> list, int val) {
        foreach(var b in list) {
            if (b.Setting.ValueIntNoScaleNativeUnit == val) return true;
        }
        return false;
    }

    /// <summary>
    /// The EGT page is tied to its tree node through a TabPageHideHandler. The version dependency
    /// ORs together the V1, PRO, RACE and GEN2_RACE ECU type flags.
    /// </summary>
    private void AddSettingsPage_EGTSensorSettings(TreeNode treeNodeParent) {
		SettingsPanelPage SettingsPage = new SettingsPanelPage("EGT sensors", this, "settings-inputs-egt_sensors", 89);
        TreeNode treeNode = AddSettingsPage(SettingsPage, treeNodeParent);

        TabPageHideHandler eGTSIVersionDependency = new TabPageHideHandler(treeNodeParent, treeNode);
        eGTSIVersionDependency.AddVersionDependency(settingsHandler, ECUSettingsHandler.ECUTypes.V1 | ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.GEN2_RACE);

        SettingsPage.CreatePageEvent += delegate {
			AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

            // Twelve channels are built. Each channel's mode combo goes in group 99 for channels
            // 1..8 and group 100 for channels 9..12. Group 100 is shown only when
            // settingsHandler.isPRO.
            for (int sensorIndex = 0; sensorIndex < 12; sensorIndex++) {
                int ch = sensorIndex + 1;
                int groupId = 99;
                if(ch >= 9) groupId = 100;
                
                formGen.AddGroupBox("EGT Sensor " + ch);

                // Sensor mode
                LinkedComboBox EGTModeCombo = new LinkedComboBox();
                EGTModeCombo.AddOption("Not used", 0);
                EGTModeCombo.AddOption("EGT Sensor", 1);
                EGTModeCombo.AddOption("User input", 2);
                // The mode values are 0 (not used), 1 (EGT sensor) and 2 (user input). In vis,
                // mode 1 shows only the type row (group 100 + ch), and mode 2 also shows the name
                // and class rows (group ch).
                EGTModeCombo.Link(settingsHandler["EGT CH" + ch + " Enable"]);
                formGen.AddOneLineItem(EGTModeCombo, "EGT input " + ch, "", groupId);

                // Sensor type
                LinkedComboBox EGTSensorTypeCombo = new LinkedComboBox();
                EGTSensorTypeCombo.AddOption("Thermocouple Type K (standard)", 0);
                EGTSensorTypeCombo.AddOption("Thermocouple Type N", 1);
                EGTSensorTypeCombo.Link(settingsHandler["EGT Type" + ch]);
                formGen.AddOneLineItem(EGTSensorTypeCombo, "Sensor  " + ch + " type", "", 100 + ch);

                // User name
                LinkedTextBox EGTUserNameTextbox = new CaltaVex.LinkedTextBox();
                EGTUserNameTextbox.Link(settingsHandler["EGT " + ch + " UserName"]);
                formGen.AddOneLineItem(EGTUserNameTextbox, "EGT input " + ch + " name", "", ch);
                
                // Sensor as input class
                LinkedComboBox EGTInputClassCombo = new LinkedComboBox();
                EGTInputClassCombo.AddOption("User defined/Not used as AIN", 0);
                // AddSensorClass fills the list from the WIRED_TEMP class entries. The listed
                // RemoveIndex calls then drop entries before the combo is linked, so the setting
                // is only offered the remaining choices.
                this.AddSensorClass(EGTInputClassCombo, AINFunctions.AINSensorClassInputTypes.WIRED_TEMP);
                EGTInputClassCombo.RemoveIndex(1);
                EGTInputClassCombo.RemoveIndex(103);
                EGTInputClassCombo.RemoveIndex(117);
                EGTInputClassCombo.RemoveIndex(118);
                EGTInputClassCombo.RemoveIndex(119);
                EGTInputClassCombo.RemoveIndex(229);
                EGTInputClassCombo.RemoveIndex(230);
                EGTInputClassCombo.Link(settingsHandler["EGT CH " + ch + " Class"]);
                formGen.AddOneLineItem(EGTInputClassCombo, "EGT input " + ch + " class", "", ch);
            }
            
            formGen.AddGroupBox("Sensor filter");
            LinkedComboBox EGTFilterLevelCombo = new LinkedComboBox();
            EGTFilterLevelCombo.AddOption("None", 0);
            EGTFilterLevelCombo.AddOption("1", 1);
            EGTFilterLevelCombo.AddOption("2", 2);
            EGTFilterLevelCombo.AddOption("3", 3);
            EGTFilterLevelCombo.Link(settingsHandler["EGT Filter Level"]);
            formGen.AddOneLineItem(EGTFilterLevelCombo, "EGT Filter");

            formGen.AddGroupBox("Sensor error checking");
            LinkedComboBox EGTCEL = new LinkedComboBox();
            EGTCEL.AddOption("Disable", 0);
            EGTCEL.AddOption("Enable", 1);
            EGTCEL.Link(settingsHandler["EGT CEL Enable"]);
            formGen.AddOneLineItem(EGTCEL, "Sensor error check");

            formGen.AddGroupBox("Sensor calibration");
            LinkedComboBox CalEnableCombo = new LinkedComboBox();
            CalEnableCombo.AddOption("Default", 0);
            CalEnableCombo.AddOption("User settings, common offset", 1);
            CalEnableCombo.AddOption("User settings, individual", 2);
            CalEnableCombo.Link(settingsHandler["EGT Cal Enable"]);
            formGen.AddOneLineItem(CalEnableCombo, "Sensor calibration");

            #region EGT offset
            // The common offset is in group 1000, shown when calibration mode is 1. The
            // per-channel offsets below and the gains after them share group 2000 + i, so a
            // channel's offset and gain appear together.
            LinkedNumericTextBox tb_EGTOffsetCommon = new CaltaVex.LinkedNumericTextBox();
            tb_EGTOffsetCommon.Link(settingsHandler["EGT Cal Offset"]);
            formGen.AddOneLineItem(tb_EGTOffsetCommon, "Offset adjustment", FenleLin.Helpers.Units.TemperatureUnit(), 1000);
            
            for (int i = 1; i <= 12; i++) {
                LinkedNumericTextBox TB_EGTOffset = new CaltaVex.LinkedNumericTextBox();
                TB_EGTOffset.Link(settingsHandler["EGT Offset " + i]);
                formGen.AddOneLineItem(TB_EGTOffset, "Sensor " + i + " offset", FenleLin.Helpers.Units.TemperatureUnit(), 2000 + i);
            }
            #endregion

            #region EGT gain
            for (int i = 1; i <= 12; i++) {
                LinkedNumericTextBox TB_EGTGain = new CaltaVex.LinkedNumericTextBox();
                TB_EGTGain.Link(settingsHandler["EGT Gain " + i]);
                formGen.AddOneLineItem(TB_EGTGain, "Sensor " + i + " gain", "% of normal", 2000 + i);
            }
            #endregion EGT gain

            #region Vis
            EventHandler vis = delegate {
                if (settingsHandler.IsLoading) return;
                formGen.HideItemGroup(1000);
                formGen.HideItemGroup(1001);

                if (CalEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1) formGen.ShowItemGroup(1000);

                int activeEgt = 0;
                for (int i = 1; i < 13; i++) {
                    bool ShowCH = false;
                    // A channel is hidden when its mode is 0, and channels 9..12 are also hidden
                    // on non-PRO units whatever their mode.
                    if (settingsHandler["EGT CH" + i + " Enable"].ValueIntNoScaleNativeUnit == 0 || (i >= 9 && !settingsHandler.isPRO)) {
                        formGen.HideItemGroup(i);
                        formGen.HideItemGroup(i + 100);
                    } else if (settingsHandler["EGT CH" + i + " Enable"].ValueIntNoScaleNativeUnit == 1) {
                        formGen.HideItemGroup(i);
                        formGen.ShowItemGroup(i + 100);
                        activeEgt++;
                        ShowCH = true;
                    } else {
                        formGen.ShowItemGroup(i);
                        formGen.ShowItemGroup(i + 100);
                        ShowCH = true;
                    }

                    // Per-channel offset and gain rows appear only for visible channels and only
                    // in calibration mode 2 (individual settings).
                    if (ShowCH && CalEnableCombo.Setting.ValueIntNoScaleNativeUnit == 2) {
                        formGen.ShowItemGroup(2000 + i);
                    } else {
                        formGen.HideItemGroup(2000 + i);
                    }
                }


                if (settingsHandler.isPRO) formGen.ShowItemGroup(100);
                else formGen.HideItemGroup(100);

                formGen.ArangeControls();
            };
            // The handler reruns after loading, on any channel's Enable change, on calibration
            // mode changes and loads, and on version updates. The direct Invoke sets the initial
            // state when the page is built.
            settingsHandler.LoadingCompleted += vis;
            for (int i = 0; i < 12; i++) {
                int ch = i + 1;
                settingsHandler["EGT CH" + ch + " Enable"].SettingChanged += vis;
            }

            CalEnableCombo.SelectedIndexChanged += vis;
            CalEnableCombo.Setting.SettingLoaded += vis;

            settingsHandler.VersionUpdated += vis;

            vis.Invoke(this, EventArgs.Empty);
            #endregion
        };

        // Handle realtimedata sensor rows from setting
        EventHandler egtSensorVisChangeEvent = delegate {
            if (settingsHandler.IsLoading) return;

            int activeEgt = 0;

            List<int> overwrittenSensors = new List<int>();
            foreach(ECUSetting s in allAINClassSettingsList) {
                if (s.ValueIntNoScaleNativeUnit >= 130 && s.ValueIntNoScaleNativeUnit <= 137) overwrittenSensors.Add(s.ValueIntNoScaleNativeUnit - 129);
            }

            for (int i = 1; i < 13; i++) {
                // There are three cases. In the first, mode 1 on a non-MINI/STREET unit, or a
                // channel claimed by an input class, is shown with its user name cleared and
                // counted as active. In the second, any other non-zero mode on those units is
                // shown under the channel's UserName. In the third, the row is hidden.
                if ((settingsHandler["EGT CH" + i + " Enable"].ValueIntNoScaleNativeUnit == 1
                    && !settingsHandler.isMINIorSTREET)
                    || overwrittenSensors.Contains(i)
                    ) {
                    realtimeDataHandler["EGT " + i + " {x}"].VisibleToUser = true;
                    realtimeDataHandler["EGT " + i + " {x}"].UserName = "";
                    activeEgt++;
                } else if (settingsHandler["EGT CH" + i + " Enable"].ValueIntNoScaleNativeUnit != 0 && !settingsHandler.isMINIorSTREET) {
                    realtimeDataHandler["EGT " + i + " {x}"].VisibleToUser = true;
                    realtimeDataHandler["EGT " + i + " {x}"].UserName = settingsHandler["EGT " + i + " UserName"].ValueString;
                } else {
                    realtimeDataHandler["EGT " + i + " {x}"].VisibleToUser = false;
                }
            }

            // The Highest, Difference and Ref Temp rows are shown only if at least one channel
            // fell into the first case. Channels in user-input mode do not count.
            if (activeEgt == 0) {
                realtimeDataHandler["EGT Highest"].VisibleToUser = false;
                realtimeDataHandler["EGT Difference"].VisibleToUser = false;
                realtimeDataHandler["EGT Ref Temp"].VisibleToUser = false;
            } else {
                realtimeDataHandler["EGT Highest"].VisibleToUser = true;
                realtimeDataHandler["EGT Difference"].VisibleToUser = true;
                realtimeDataHandler["EGT Ref Temp"].VisibleToUser = true;
            }

            realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();
        };
        settingsHandler.LoadingCompleted += egtSensorVisChangeEvent;
        // The handler is attached to every analog input class setting, because those can claim
        // channels 1..8. It is also attached to each channel's Enable and UserName settings, so a
        // renamed channel updates its row immediately.
        allAINClassSettingsList.ForEach(x => x.SettingChanged += egtSensorVisChangeEvent);
        for (int i = 0; i < 12; i++) {
            int ch = i+1;
            settingsHandler["EGT CH" + ch + " Enable"].SettingChanged += egtSensorVisChangeEvent;
            settingsHandler["EGT " + ch + " UserName"].SettingChanged += egtSensorVisChangeEvent; // we change the display to the name of the sensor instead, makes it easier to get an overview
        }
    }
    #endregion
    /// <summary>
    /// The ignition correction page holds two linked tables, one for the IAT offset and one for the
    /// CLT offset. It has no visibility handler, so the controls are arranged once, right after
    /// they are built.
    /// </summary>
    private void AddSettingsPage_IgnAngleCorr(TreeNode treeNodeParent) {
		SettingsPanelPage SettingsPage = new SettingsPanelPage("Ignition correction", this, "settings-ignition-angle_correction", 90);
        AddSettingsPage(SettingsPage, treeNodeParent);

        SettingsPage.CreatePageEvent += delegate {
            AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
            formGen.AddGroupBox("IAT correction");
            LinkedTableControllerDynamicTable IATIgnCorrTable = CreateLinkTableHelper("Ign IATCorr Offset Table", formGen);
            formGen.AddTableController(IATIgnCorrTable, "IAT correction", "ignition angle correction", "x");
            formGen.AddGroupBox("CLT correction");
            LinkedTableControllerDynamicTable CLTIgnCorrTable = CreateLinkTableHelper("Ign CLTCorr Offset Table", formGen);
            formGen.AddTableController(CLTIgnCorrTable, "CLT correction", "ignition angle correction", "x");
            formGen.ArangeControls();
        };
    }
}//class
}//namespace
