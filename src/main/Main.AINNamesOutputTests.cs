using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom;
using Helpers = FenleLin.Helpers;

namespace main
{
    public partial class Main
    {
        /// <summary>
        /// Handles: General - AIN/RTN Names and Converters
        /// </summary>
        private void HandleAINRTNames()
        {

            //sensor class, custom name, custom unit string

            List<ECUSetting> names = new List<ECUSetting>();
            // These settings are collected only so that a change to any of them re-runs
            // UpdateEvent, so a setting read below must also appear here or its edits will not
            // refresh the realtime view. Each of the 22 user inputs adds four entries: Name, Unit,
            // Class and Converter.
            for (int i = 0; i < 22; ++i)
            {
                names.Add(settingsHandler["USERAIN " + (i + 1).ToString() + " Name"]);
                names.Add(settingsHandler["USERAIN " + (i + 1).ToString() + " Unit"]);
                names.Add(settingsHandler["USERAIN " + (i + 1).ToString() + " Class"]);
                names.Add(settingsHandler["USERAIN " + (i + 1).ToString() + " Converter"]);
            }
            // The CAN block covers temperatures 1 to 4 and analogue inputs 1 to 5.
            names.Add(settingsHandler["CANTEMP 1 Name"]);
            names.Add(settingsHandler["CANTEMP 2 Name"]);
            names.Add(settingsHandler["CANTEMP 3 Name"]);
            names.Add(settingsHandler["CANTEMP 4 Name"]);
            names.Add(settingsHandler["CANAIN 1 Name"]);
            names.Add(settingsHandler["CANAIN 2 Name"]);
            names.Add(settingsHandler["CANAIN 3 Name"]);
            names.Add(settingsHandler["CANAIN 4 Name"]);
            names.Add(settingsHandler["CANAIN 5 Name"]);
            names.Add(settingsHandler["CANTEMP 1 Unit"]);
            names.Add(settingsHandler["CANTEMP 2 Unit"]);
            names.Add(settingsHandler["CANTEMP 3 Unit"]);
            names.Add(settingsHandler["CANTEMP 4 Unit"]);
            names.Add(settingsHandler["CANAIN 1 Unit"]);
            names.Add(settingsHandler["CANAIN 2 Unit"]);
            names.Add(settingsHandler["CANAIN 3 Unit"]);
            names.Add(settingsHandler["CANAIN 4 Unit"]);
            names.Add(settingsHandler["CANAIN 5 Unit"]);
            names.Add(settingsHandler["CANTEMP 1 Class"]);
            names.Add(settingsHandler["CANTEMP 2 Class"]);
            names.Add(settingsHandler["CANTEMP 3 Class"]);
            names.Add(settingsHandler["CANTEMP 4 Class"]);
            names.Add(settingsHandler["CANAIN 1 Class"]);
            names.Add(settingsHandler["CANAIN 2 Class"]);
            names.Add(settingsHandler["CANAIN 3 Class"]);
            names.Add(settingsHandler["CANAIN 4 Class"]);
            names.Add(settingsHandler["CANAIN 5 Class"]);
            names.Add(settingsHandler["CANTEMP 1 Converter"]);
            names.Add(settingsHandler["CANTEMP 2 Converter"]);
            names.Add(settingsHandler["CANTEMP 3 Converter"]);
            names.Add(settingsHandler["CANTEMP 4 Converter"]);
            names.Add(settingsHandler["CANAIN 1 Converter"]);
            names.Add(settingsHandler["CANAIN 2 Converter"]);
            names.Add(settingsHandler["CANAIN 3 Converter"]);
            names.Add(settingsHandler["CANAIN 4 Converter"]);
            names.Add(settingsHandler["CANAIN 5 Converter"]);
            for (int i = 0; i < 8; ++i)
            {
                names.Add(settingsHandler["TracMod AIN " + (i + 1).ToString() + " Name"]);
                names.Add(settingsHandler["TracMod AIN " + (i + 1).ToString() + " Unit"]);
                names.Add(settingsHandler["TracMod AIN " + (i + 1).ToString() + " Class"]);
                names.Add(settingsHandler["TracMod AIN " + (i + 1).ToString() + " Converter"]);
            }
            for (int i = 0; i < 4; ++i)
            {
                names.Add(settingsHandler["TracMod Temp " + (i + 1).ToString() + " Name"]);
                names.Add(settingsHandler["TracMod Temp " + (i + 1).ToString() + " Unit"]);
                names.Add(settingsHandler["TracMod Temp " + (i + 1).ToString() + " Class"]);
                names.Add(settingsHandler["TracMod Temp " + (i + 1).ToString() + " Converter"]);
            }

            for (int i = 0; i < 4; ++i)
            {
                names.Add(settingsHandler["EThrottleModAIN " + (i + 1).ToString() + " Name"]);
                names.Add(settingsHandler["EThrottleModAIN " + (i + 1).ToString() + " Unit"]);
                names.Add(settingsHandler["EThrottleModAIN " + (i + 1).ToString() + " Class"]);
                names.Add(settingsHandler["EThrottleModAIN " + (i + 1).ToString() + " Converter"]);
            }
            names.Add(settingsHandler["TPS AIN 1 Name"]);
            names.Add(settingsHandler["TPS AIN 1 Unit"]);
            names.Add(settingsHandler["TPS AIN 1 Class"]);
            names.Add(settingsHandler["TPS AIN 1 Converter"]);
            names.Add(settingsHandler["TPS Used"]);
            // The two CAN presence flags gate the visibility of whole sensor groups below, so
            // toggling either one must refresh them.
            names.Add(settingsHandler["HaveCAN Input1"]);
            names.Add(settingsHandler["HaveCAN TracMod"]);
            int cntr = 0;

            EventHandler UpdateEvent = (object sender, EventArgs e) =>
            {
                // Changes raised while loading are ignored, and the LoadingCompleted subscription
                // runs the handler once after the load ends.
                if (settingsHandler.IsLoading == true) return;
                ++cntr;
                for (int i = 0; i < 22; ++i)
                {
                    // The realtime keys ("User AIN1 {x}") and the setting keys ("USERAIN 1 Name")
                    // use different spellings, and both must match the handlers' names exactly.
                    realtimeDataHandler["User AIN" + (i + 1).ToString() + " {x}"].UserName = settingsHandler["USERAIN " + (i + 1).ToString() + " Name"].ValueString;
                    realtimeDataHandler["User AIN" + (i + 1).ToString() + " {x}"].UserUnit = settingsHandler["USERAIN " + (i + 1).ToString() + " Unit"].ValueString;
                    realtimeDataHandler["User AIN" + (i + 1).ToString() + " {x}"].ValueConverter = Helpers.ValueConverters.CreateValueConverter(settingsHandler["USERAIN " + (i + 1).ToString() + " Converter"].ValueIntNoScaleNativeUnit);
                }
                // CAN temperatures get only a name and a unit, so they keep whatever value
                // converter they already have.
                for (int i = 0; i < 4; ++i)
                {
                    realtimeDataHandler["CAN Temp" + (i + 1).ToString() + " {x}"].UserName = settingsHandler["CANTEMP " + (i + 1).ToString() + " Name"].ValueString;

                    realtimeDataHandler["CAN Temp" + (i + 1).ToString() + " {x}"].UserUnit = settingsHandler["CANTEMP " + (i + 1).ToString() + " Unit"].ValueString;

                }
                for (int i = 0; i < 5; ++i)
                {
                    realtimeDataHandler["CAN AIN" + (i + 1).ToString() + " {x}"].UserName = settingsHandler["CANAIN " + (i + 1).ToString() + " Name"].ValueString;
                    realtimeDataHandler["CAN AIN" + (i + 1).ToString() + " {x}"].UserUnit = settingsHandler["CANAIN " + (i + 1).ToString() + " Unit"].ValueString;
                    realtimeDataHandler["CAN AIN" + (i + 1).ToString() + " {x}"].ValueConverter = Helpers.ValueConverters.CreateValueConverter(settingsHandler["CANAIN " + (i + 1).ToString() + " Converter"].ValueIntNoScaleNativeUnit);
                }

                realtimeDataHandler["AIN on TPS in {x}"].UserName = settingsHandler["TPS AIN 1 Name"].ValueString;
                realtimeDataHandler["AIN on TPS in {x}"].UserUnit = settingsHandler["TPS AIN 1 Unit"].ValueString;
                realtimeDataHandler["AIN on TPS in {x}"].ValueConverter = Helpers.ValueConverters.CreateValueConverter(settingsHandler["TPS AIN 1 Converter"].ValueIntNoScaleNativeUnit);
                realtimeDataHandler["AIN on TPS in {x}"].VisibleToUser = isSensorClassVisibleToUser(settingsHandler["TPS AIN 1 Class"].ValueIntNoScaleNativeUnit);

                bool linCAN1 = false;
                // Any nonzero value counts as the CAN input being present.
                if (settingsHandler["HaveCAN Input1"].ValueIntNoScaleNativeUnit != 0)
                {
                    linCAN1 = true;
                }

                bool linCANTracMod = false;
                if (settingsHandler["HaveCAN TracMod"].ValueIntNoScaleNativeUnit != 0)
                {
                    linCANTracMod = true;
                }
                
                // CAN sensors
                realtimeDataHandler["CAN Temp1 {x}"].VisibleToUser = isSensorClassVisibleToUser(settingsHandler["CANTEMP 1 Class"].ValueIntNoScaleNativeUnit) && linCAN1;
                // A CAN sensor is shown only when its class is visible and the CAN input is
                // present.
                realtimeDataHandler["CAN Temp2 {x}"].VisibleToUser = isSensorClassVisibleToUser(settingsHandler["CANTEMP 2 Class"].ValueIntNoScaleNativeUnit) && linCAN1;
                realtimeDataHandler["CAN Temp3 {x}"].VisibleToUser = isSensorClassVisibleToUser(settingsHandler["CANTEMP 3 Class"].ValueIntNoScaleNativeUnit) && linCAN1;
                realtimeDataHandler["CAN Temp4 {x}"].VisibleToUser = isSensorClassVisibleToUser(settingsHandler["CANTEMP 4 Class"].ValueIntNoScaleNativeUnit) && linCAN1;
                realtimeDataHandler["CAN AIN1 {x}"].VisibleToUser = isSensorClassVisibleToUser(settingsHandler["CANAIN 1 Class"].ValueIntNoScaleNativeUnit) && linCAN1;
                realtimeDataHandler["CAN AIN2 {x}"].VisibleToUser = isSensorClassVisibleToUser(settingsHandler["CANAIN 2 Class"].ValueIntNoScaleNativeUnit) && linCAN1;
                realtimeDataHandler["CAN AIN3 {x}"].VisibleToUser = isSensorClassVisibleToUser(settingsHandler["CANAIN 3 Class"].ValueIntNoScaleNativeUnit) && linCAN1;
                realtimeDataHandler["CAN AIN4 {x}"].VisibleToUser = isSensorClassVisibleToUser(settingsHandler["CANAIN 4 Class"].ValueIntNoScaleNativeUnit) && linCAN1;
                realtimeDataHandler["CAN AIN5 {x}"].VisibleToUser = isSensorClassVisibleToUser(settingsHandler["CANAIN 5 Class"].ValueIntNoScaleNativeUnit) && linCAN1;

                // user ain
                realtimeDataHandler["User AIN1 {x}"].VisibleToUser = isSensorClassVisibleToUser(settingsHandler["USERAIN 1 Class"].ValueIntNoScaleNativeUnit);
                realtimeDataHandler["User AIN2 {x}"].VisibleToUser = isSensorClassVisibleToUser(settingsHandler["USERAIN 2 Class"].ValueIntNoScaleNativeUnit);
                realtimeDataHandler["User AIN3 {x}"].VisibleToUser = isSensorClassVisibleToUser(settingsHandler["USERAIN 3 Class"].ValueIntNoScaleNativeUnit);
                realtimeDataHandler["User AIN4 {x}"].VisibleToUser = isSensorClassVisibleToUser(settingsHandler["USERAIN 4 Class"].ValueIntNoScaleNativeUnit);
                // Inputs 5 to 8 are shown on SPORT, or when the variant is neither PRO nor RACE.
                // Inputs 1 to 4 have no variant gate.
                for (int i = 4; i < 8; ++i)
                {
                    realtimeDataHandler["User AIN" + (i + 1).ToString() + " {x}"].VisibleToUser = isSensorClassVisibleToUser(settingsHandler["USERAIN " + (i + 1).ToString() + " Class"].ValueIntNoScaleNativeUnit) && ((settingsHandler.isPRO == false && settingsHandler.isRACE == false) || settingsHandler.isSPORT == true);
                }
                // Inputs 9 to 22 are shown only on PRO.
                for (int i = 8; i < 22; ++i)
                {
                    realtimeDataHandler["User AIN" + (i + 1).ToString() + " {x}"].VisibleToUser = isSensorClassVisibleToUser(settingsHandler["USERAIN " + (i + 1).ToString() + " Class"].ValueIntNoScaleNativeUnit) && settingsHandler.isPRO == true;
                }
                for (int i = 0; i < 8; ++i)
                {
                    EcuParameter tmp = realtimeDataHandler["TracMod AIN" + (i + 1).ToString() + " {x}"];
                    ECUSetting ECUSettingName = settingsHandler["TracMod AIN " + (i + 1).ToString() + " Name"];
                    ECUSetting ECUSettingUnit = settingsHandler["TracMod AIN " + (i + 1).ToString() + " Unit"];
                    ECUSetting ECUSettingClass = settingsHandler["TracMod AIN " + (i + 1).ToString() + " Class"];

                    tmp.UserName = ECUSettingName.ValueString;
                    tmp.UserUnit = ECUSettingUnit.ValueString;
                    tmp.ValueConverter = Helpers.ValueConverters.CreateValueConverter(settingsHandler["TracMod AIN " + (i + 1).ToString() + " Converter"].ValueIntNoScaleNativeUnit);

                    // Non-short-circuit '&' always calls isSensorClassVisibleToUser, and the
                    // result is the same as with '&&'.
                    tmp.VisibleToUser = isSensorClassVisibleToUser(ECUSettingClass.ValueIntNoScaleNativeUnit) & linCANTracMod;
                }
                for (int i = 0; i < 4; ++i)
                {
                    EcuParameter tmp = realtimeDataHandler["E-throttle Mod AIN" + (i + 1).ToString() + " {x}"];
                    ECUSetting ECUSettingName = settingsHandler["EThrottleModAIN " + (i + 1).ToString() + " Name"];
                    ECUSetting ECUSettingUnit = settingsHandler["EThrottleModAIN " + (i + 1).ToString() + " Unit"];
                    ECUSetting ECUSettingClass = settingsHandler["EThrottleModAIN " + (i + 1).ToString() + " Class"];

                    tmp.UserName = ECUSettingName.ValueString;
                    tmp.UserUnit = ECUSettingUnit.ValueString;
                    tmp.ValueConverter = Helpers.ValueConverters.CreateValueConverter(settingsHandler["EThrottleModAIN " + (i + 1).ToString() + " Converter"].ValueIntNoScaleNativeUnit);

                    // E-throttle module inputs depend only on their class and not on any CAN
                    // presence flag.
                    tmp.VisibleToUser = isSensorClassVisibleToUser(ECUSettingClass.ValueIntNoScaleNativeUnit);
                }
                for (int i = 0; i < 4; ++i)
                {
                    EcuParameter tmp = realtimeDataHandler["TracMod Temp" + (i + 1).ToString() + " {x}"];
                    ECUSetting ECUSettingName = settingsHandler["TracMod Temp " + (i + 1).ToString() + " Name"];
                    ECUSetting ECUSettingUnit = settingsHandler["TracMod Temp " + (i + 1).ToString() + " Unit"];
                    ECUSetting ECUSettingClass = settingsHandler["TracMod Temp " + (i + 1).ToString() + " Class"];

                    // TracMod temperatures get no converter here, even though their Converter
                    // setting is subscribed above.
                    tmp.UserName = ECUSettingName.ValueString;
                    tmp.UserUnit = ECUSettingUnit.ValueString;
                    tmp.VisibleToUser = isSensorClassVisibleToUser(ECUSettingClass.ValueIntNoScaleNativeUnit) & linCANTracMod;
                }

                
                // Cylinder n (1 to 12) is shown when cylcnt >= n. For example, 6 shows cylinders 1
                // to 6 and hides 7 to 12, 0 or less hides all, and more than 12 shows all twelve.
                int cylcnt = settingsHandler["Engine Cylcount"].ValueIntNoScaleNativeUnit;
                for (int i = 0; i < 12; ++i)
                {
                    bool cylenable = cylcnt >= i + 1;
                    realtimeDataHandler["Knocklevel Cyl " + (i + 1).ToString() + " peak"].VisibleToUser = cylenable;
                    realtimeDataHandler["Knocklevel Cyl " + (i + 1).ToString() + " fast"].VisibleToUser = cylenable;
                    realtimeDataHandler["Cyl " + (i + 1).ToString() + " Ign Trim"].VisibleToUser = cylenable;
                    realtimeDataHandler["Cyl " + (i + 1).ToString() + " Fuel Trim"].VisibleToUser = cylenable;
                }
                
                // A single availability update is queued after all visibility flags are set,
                // rather than one per parameter.
                realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();
            };

            // These handlers are never removed, so calling this method twice would run every
            // update twice per change.
            settingsHandler.LoadingCompleted += UpdateEvent;

            foreach (ECUSetting name in names)
            {
                name.SettingChanged += UpdateEvent;
            }
            // Engine Cylcount is not in the list, so it is subscribed separately for the knock and
            // trim visibility.
            settingsHandler["Engine Cylcount"].SettingChanged += UpdateEvent;
        }

        /// <summary>
        /// Adds: Diagnostics - Output Test
        /// </summary>
        private void AddSettingsPage_INJIGNOutputTest(TreeNode treeNodeParent)
        {
            CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("Injection and ignition output test", this, "settings-diagnostics_output_test", (int)ECUCommandBasic.ID_SIM_SENS);
            AddSettingsPage(SettingsPage, treeNodeParent);

            // The controls are built only when the page raises CreatePageEvent. testActive and the
            // controls belong to that single build through the closures.
            SettingsPage.CreatePageEvent += (object a, EventArgs b) => {
                bool testActive = false;

                CaltaVex.AutoFormGenerator formGen = new CaltaVex.AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Injection and ignition output test");
                formGen.AddGroupBox("Test settings");

                //test sequence
                FenleLin.ECUGuiCtrl.LinkedComboBox TestModeCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                // The raw values 0 ("Selected outputs") and 5 ("Pulse single output") are compared
                // as literals in the key handler and in UpdateAllOptionsEvent, so all three places
                // must change together.
                TestModeCombo.AddOption("Selected outputs", (uint)0);
                TestModeCombo.AddOption("Pulse single output", (uint)5);
                TestModeCombo.AddOption("Ignition in output order", (uint)OutputTestMode.IGNITION_ORDER);
                TestModeCombo.AddOption("Ignition in fireing order", (uint)OutputTestMode.IGNITION_FIREORDER);
                TestModeCombo.AddOption("Injectors in output order", (uint)OutputTestMode.INJECTION_ORDER);
                TestModeCombo.AddOption("Injectors in fireing order", (uint)OutputTestMode.INJECTION_FIREORDER);
                TestModeCombo.Link(settingsHandler["OutputTest Mode"]);
                formGen.AddOneLineItem(TestModeCombo, 
                    "Test sequence", "");

                //inj test freq
                CaltaVex.LinkedNumericTextBox InjTestFreq = new CaltaVex.LinkedNumericTextBox();
                InjTestFreq.Link(settingsHandler["OutputTest Freq"]);
                // Item group 2 is shared with the start button, so hiding group 2 in pulse-single
                // mode hides the frequency box as well.
                formGen.AddOneLineItem(InjTestFreq,
                "Output frequency", "Hz", 2);

                //inj test width
                CaltaVex.LinkedNumericTextBox InjTestWidth = new CaltaVex.LinkedNumericTextBox();
                InjTestWidth.Link(settingsHandler["OutputTest InjWidth"]);
                formGen.AddOneLineItem(InjTestWidth,
                    "Injector pulse width", "ms");

                //ign test width
                CaltaVex.LinkedNumericTextBox IgnTestWidth = new CaltaVex.LinkedNumericTextBox();
                IgnTestWidth.Link(settingsHandler["OutputTest IgnWidth"]);
                formGen.AddOneLineItem(IgnTestWidth,
                "Ignition dwell time", "ms");


                formGen.AddGroupBox("Injection outputs");
                //test inj primary
                CaltaVex.LinkedCheckBox testInjPrimary = new CaltaVex.LinkedCheckBox();
                testInjPrimary.Link(settingsHandler["OutputTest Inj Primary Enable"]);
                // Groups 6001 to 6003 and 5001 to 5002 are toggled by UpdateAllOptionsEvent
                // according to the SecFuel, AuxInj and IgnitionSplit settings.
                formGen.AddOneLineItem(testInjPrimary,
                        "Primary Injector Outputs", "", 6001);

                //test inj secondary
                CaltaVex.LinkedCheckBox testInjSecondary = new CaltaVex.LinkedCheckBox();
                testInjSecondary.Link(settingsHandler["OutputTest Inj Secondary Enable"]);
                formGen.AddOneLineItem(testInjSecondary,
                        "Secondary Injector Outputs", "", 6002);

                //test inj Aux
                CaltaVex.LinkedCheckBox testInjAux = new CaltaVex.LinkedCheckBox();
                testInjAux.Link(settingsHandler["OutputTest Inj Aux Enable"]);
                formGen.AddOneLineItem(testInjAux,
                        "Aux Injector Outputs", "", 6003);

                formGen.AddGroupBox("Ignition outputs");
                //test ign primary
                CaltaVex.LinkedCheckBox testIgnPrimary = new CaltaVex.LinkedCheckBox();
                testIgnPrimary.Link(settingsHandler["OutputTest Ign Primary Enable"]);
                formGen.AddOneLineItem(testIgnPrimary,
                        "Primary Ignition Outputs", "", 5001);

                //test ign secondary
                CaltaVex.LinkedCheckBox testIgnSecondary = new CaltaVex.LinkedCheckBox();
                testIgnSecondary.Link(settingsHandler["OutputTest Ign Secondary Enable"]);
                formGen.AddOneLineItem(testIgnSecondary,
                        "Trailing Ignition Outputs", "", 5002);

                formGen.AddGroupBox("Start/Stop Test");
                //button to start test
                CaltaVex.FormGenButton startTestButton = new CaltaVex.FormGenButton();

                // Starts hidden. Group 2 is shown by UpdateAllOptionsEvent, which runs at the end
                // of this build.
                startTestButton.Visible = false;
                startTestButton.BackColor = Color.Transparent;
                startTestButton.Text = "Start test";
                startTestButton.Width = 140;
                formGen.AddOneLineItem(startTestButton,
                        "", "", 2);

                startTestButton.Click += (object sender, EventArgs e) => {
                    // A test starts only when none is active and the ECU is online. Every other
                    // click sends STOP, including a click while offline and inactive.
                    if (testActive == false && ecuComOnline == true)
                    {
                        testActive = true;
                        AddGeneralECUCommand((ushort)ECUCommandBasic.CMD_OUTPUT_TEST_START, (ushort)(0), (ushort)(0));
                        startTestButton.Text = "Stop test";
                        startTestButton.BackColor = Color.Yellow;
                    }
                    else
                    {
                        testActive = false;
                        AddGeneralECUCommand((ushort)ECUCommandBasic.CMD_OUTPUT_TEST_STOP, (ushort)(0), (ushort)(0));
                        startTestButton.Text = "Start test";
                        startTestButton.BackColor = Color.Transparent;
                    }
                };

                formGen.AddGroupBox("Injector outputs to test", 11);

                List<Button> injTestButtons = new List<Button>();
                List<Button> ignTestButtons = new List<Button>();

                //inj test
                for (int i = 0; i < 16; ++i)
                {
                    string injTestName = "OutputTest Enable InjCH" + (i + 1).ToString();
                    string labelStr = "Injector output/cylinder " + (i + 1).ToString();
                    // The checkbox for channel i is item group 10+i and its pulse button is 110+i.
                    // The update handler hides all 16 of each and then shows only the first cyls.
                    int formgenid = 10 + i;
                    // The for-loop variable is shared across iterations, so this copy gives each
                    // Click closure its own channel number.
                    int testnr = i;

                    CaltaVex.LinkedCheckBox injTestEnable = new CaltaVex.LinkedCheckBox();
                    injTestEnable.Link(settingsHandler[injTestName]);
                    formGen.AddOneLineItem(injTestEnable,
                        labelStr, "", formgenid);

                    string extraInfoStr = "";
                    // Only the first ten outputs have a shortcut. Output 10 maps to key 0, because
                    // (9+1)%10 = 0.
                    if (i < 10) extraInfoStr = "(ctrl+" + ((i + 1) % 10).ToString() + ")";

                    CaltaVex.FormGenButton injTestButton = new CaltaVex.FormGenButton();
                    injTestButton.BackColor = Color.Transparent;
                    injTestButton.Text = "Pulse output";
                    injTestButton.Width = 140;
                    formGen.AddOneLineItem(injTestButton,
                        labelStr, extraInfoStr, formgenid + 100);
                    injTestButtons.Add(injTestButton);
                    injTestButton.Click += (object sender, EventArgs e) =>
                    {
                        // The channel is sent zero-based, so output 1 is sent as 0.
                        AddGeneralECUCommand((ushort)ECUCommandBasic.CMD_OUTPUT_TEST_INJ_SINGLE_PULSE, (ushort)testnr);

                    };
                }

                formGen.AddGroupBox("Ignition outputs to test", 11);
                //ign test
                for (int i = 0; i < 12; ++i)
                {
                    string ignTestName = "OutputTest Enable IgnCH" + (i + 1).ToString();
                    string labelStr = "Ignition output/cylinder " + (i + 1).ToString();
                    // These reuse ids 10+i and 110+i from the injector rows, so one
                    // Show/HideItemGroup call toggles the injector and ignition rows of the same
                    // cylinder together.
                    int formgenid = 10 + i;
                    int testnr = i;

                    CaltaVex.LinkedCheckBox ignTestEnable = new CaltaVex.LinkedCheckBox();
                    ignTestEnable.Link(settingsHandler[ignTestName]);
                    formGen.AddOneLineItem(ignTestEnable,
                        labelStr, "", formgenid);

                    string extraInfoStr = "";
                    if (i < 10) extraInfoStr = "(alt+" + ((i + 1) % 10).ToString() + ")";

                    CaltaVex.FormGenButton ignTestButton = new CaltaVex.FormGenButton();
                    ignTestButton.BackColor = Color.Transparent;
                    ignTestButton.Text = "Pulse output";
                    ignTestButton.Width = 140;
                    formGen.AddOneLineItem(ignTestButton,
                        labelStr, extraInfoStr, formgenid + 100);
                    ignTestButtons.Add(ignTestButton);
                    ignTestButton.Click += (object sender, EventArgs e) =>
                    {
                        AddGeneralECUCommand((ushort)ECUCommandBasic.CMD_OUTPUT_TEST_IGN_SINGLE_PULSE, (ushort)testnr);
                    };
                }

                //keyboard controls to fire single output
                KeyDown += (object sender, KeyEventArgs e) =>
                {
                    // This is subscribed on the main form, so keys are ignored unless this page is
                    // current and the mode is pulse single output (5).
                    if (currentSettingsPage != SettingsPage) return;
                    if (TestModeCombo.Setting.ValueIntNoScaleNativeUnit != 5) return;
                    int singlePulseOutput = -1;
                    // Digits 1 to 9 map to indices 0 to 8 and digit 0 maps to index 9. Both button
                    // lists hold at least 10 entries, so the index is always valid.
                    if (e.KeyCode == Keys.D1 || e.KeyCode == Keys.NumPad1) singlePulseOutput = 0;
                    if (e.KeyCode == Keys.D2 || e.KeyCode == Keys.NumPad2) singlePulseOutput = 1;
                    if (e.KeyCode == Keys.D3 || e.KeyCode == Keys.NumPad3) singlePulseOutput = 2;
                    if (e.KeyCode == Keys.D4 || e.KeyCode == Keys.NumPad4) singlePulseOutput = 3;
                    if (e.KeyCode == Keys.D5 || e.KeyCode == Keys.NumPad5) singlePulseOutput = 4;
                    if (e.KeyCode == Keys.D6 || e.KeyCode == Keys.NumPad6) singlePulseOutput = 5;
                    if (e.KeyCode == Keys.D7 || e.KeyCode == Keys.NumPad7) singlePulseOutput = 6;
                    if (e.KeyCode == Keys.D8 || e.KeyCode == Keys.NumPad8) singlePulseOutput = 7;
                    if (e.KeyCode == Keys.D9 || e.KeyCode == Keys.NumPad9) singlePulseOutput = 8;
                    if (e.KeyCode == Keys.D0 || e.KeyCode == Keys.NumPad0) singlePulseOutput = 9;

                    if (e.Control && singlePulseOutput != -1)
                    {
                        injTestButtons[singlePulseOutput].PerformClick();
                        e.Handled = true;
                        e.SuppressKeyPress = true;
                    }
                    // Not an else branch, so holding Ctrl and Alt together pulses both the
                    // injector and the ignition output.
                    if (e.Alt && singlePulseOutput != -1)
                    {
                        ignTestButtons[singlePulseOutput].PerformClick();
                        e.Handled = true;
                        e.SuppressKeyPress = true;
                    }

                };

                //update outputs depending on engine cyl settings and test mode
                EventHandler UpdateAllOptionsEvent = (object sender, EventArgs e) =>
                {
                    if (settingsHandler.IsLoading == true) return;

                    int cyls = settingsHandler["Engine Cylcount"].ValueIntNoScaleNativeUnit;

                    //hide all
                    for (int i = 0; i < 16; ++i)
                        formGen.HideItemGroup(i + 10);
                    // Every run hides all rows first, so it ends in the same state whatever the
                    // earlier mode or cylinder count was.
                    for (int i = 0; i < 16; ++i)
                        formGen.HideItemGroup(i + 10 + 100);
                    // Group 2 (start button and frequency) is shown by default and hidden again
                    // only for pulse-single mode.
                    formGen.ShowItemGroup(2);

                    // show inj and ign options depending on setting
                    if (TestModeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                    {
                        for (int i = 0; i < cyls; ++i)
                            formGen.ShowItemGroup(i + 10);
                    }
                    else if (TestModeCombo.Setting.ValueIntNoScaleNativeUnit == 5)
                    {
                        //hide start button
                        formGen.HideItemGroup(2);
                        
                        for (int i = 0; i < cyls; ++i)
                            formGen.ShowItemGroup(i + 10 + 100);
                    }

                    // The split-ignition and secondary-fuel rows follow the same hide-then-show
                    // pattern.
                    formGen.HideItemGroup(5001);
                    formGen.HideItemGroup(5002);
                    //show if ign split on
                    if (settingsHandler["IgnitionSplit Enable"].ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(5001);
                        formGen.ShowItemGroup(5002);
                    }
                    formGen.HideItemGroup(6001);
                    formGen.HideItemGroup(6002);
                    formGen.HideItemGroup(6003);
                    //show if sec fuel on
                    if (settingsHandler["SecFuel Enable"].ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(6001);
                        formGen.ShowItemGroup(6002);
                    }

                    //show aux inj if aux inj enabled
                    if (settingsHandler["AuxInj Enable"].ValueIntNoScaleNativeUnit != 0)
                    {
                        // Group 6001 (primary injectors) is shown when either secondary fuel or
                        // aux injection is on.
                        formGen.ShowItemGroup(6001);
                        formGen.ShowItemGroup(6003);
                    }

                    // Layout runs only after all visibility changes, so the page is arranged once
                    // per update.
                    formGen.ArangeControls();
                };

                settingsHandler["Engine Cylcount"].SettingChanged += UpdateAllOptionsEvent;
                settingsHandler["IgnitionSplit Enable"].SettingChanged += UpdateAllOptionsEvent;
                settingsHandler["SecFuel Enable"].SettingChanged += UpdateAllOptionsEvent;
                settingsHandler["AuxInj Enable"].SettingChanged += UpdateAllOptionsEvent;
                TestModeCombo.SelectedIndexChanged += UpdateAllOptionsEvent;
                settingsHandler.LoadingCompleted += UpdateAllOptionsEvent;
                formGen.ArangeControls();
                // The first run makes the page match the current settings before any change event
                // arrives.
                UpdateAllOptionsEvent(this, EventArgs.Empty);

            };

        }

        /// <summary>
        /// Adds: Diagnostics - Temporary cylinder shutoff
        /// </summary>
        private void AddSettingsPage_INJIGNOutputDisableTest(TreeNode treeNodeParent)
        {
            CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("Temporary cylinder shutoff", this, "settings-diagnostics-temporary_cylinder_shutoff", (int)ECUCommandBasic.ID_SIM_SENS);
            AddSettingsPage(SettingsPage, treeNodeParent);

            SettingsPage.CreatePageEvent += (object a, EventArgs b) => {
                CaltaVex.AutoFormGenerator formGen = new CaltaVex.AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Temporary cylinder shutoff");
                //outputs to shut off
                FenleLin.ECUGuiCtrl.LinkedComboBox TestOutputCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                TestOutputCombo.AddOption("Fuel", (uint)InjOutputDisableLinkMode.Inj);
                TestOutputCombo.AddOption("Ignition", (uint)InjOutputDisableLinkMode.Ign);
                TestOutputCombo.AddOption("Fuel+Ignition", (uint)InjOutputDisableLinkMode.InjIgn);
                TestOutputCombo.Link(settingsHandler["OutputTest TempShutoff Outputs"]);
                formGen.AddOneLineItem(TestOutputCombo,
                    "Outputs to shut off", "");

                formGen.AddGroupBox("Hold button to temporarily shut off a cylinder");
                

                //cylinder shutoff buttons
                for (int i = 0; i < 12; ++i)
                {
                    string labelStr = "Cylinder " + (i + 1).ToString();
                    // This copy gives each MouseDown and MouseUp closure its own cylinder index.
                    int testnr = i;

                    CaltaVex.FormGenButton injTestButton = new CaltaVex.FormGenButton();
                    injTestButton.BackColor = Color.Transparent;
                    injTestButton.Text = "Hold to shut off";
                    injTestButton.Width = 140;
                    formGen.AddOneLineItem(injTestButton,
                        labelStr, "", testnr + 100);
                    // Shutoff lasts only while the button is held: MouseDown sends SHUTOFF and
                    // MouseUp sends OFF for the same zero-based cylinder.
                    injTestButton.MouseDown += (object sender, MouseEventArgs e) =>
                    {
                        AddGeneralECUCommand((ushort)ECUCommandBasic.CMD_OUTPUT_TEST_OUT_SHUTOFF, (ushort)testnr);
                    };
                    injTestButton.MouseUp += (object sender, MouseEventArgs e) =>
                    {
                        AddGeneralECUCommand((ushort)ECUCommandBasic.CMD_OUTPUT_TEST_OUT_OFF, (ushort)testnr);
                    };
                }

                //update outputs depending on engine cyl settings
                EventHandler UpdateAllOptionsEvent = (object sender, EventArgs e) =>
                {
                    if (settingsHandler.IsLoading == true) return;

                    int cyls = settingsHandler["Engine Cylcount"].ValueIntNoScaleNativeUnit;

                    // One counter runs through both loops, so groups 100 to 100+cyls-1 are shown
                    // and the rest up to 111 are hidden. For example, cyls = 4 shows 100 to 103
                    // and hides 104 to 111.
                    int cntr = 0;

                    for (; cntr < cyls; ++cntr)
                    {
                        formGen.ShowItemGroup(cntr+100);
                    }
                    for (; cntr < 12; ++cntr)
                    {
                        formGen.HideItemGroup(cntr + 100);
                    }

                    formGen.ArangeControls();
                };
                
                settingsHandler["Engine Cylcount"].SettingChanged += UpdateAllOptionsEvent;
                TestOutputCombo.SelectedIndexChanged += UpdateAllOptionsEvent;
                settingsHandler.LoadingCompleted += UpdateAllOptionsEvent;
                formGen.ArangeControls();
                UpdateAllOptionsEvent(this, EventArgs.Empty);

            };

        }
    }
}
