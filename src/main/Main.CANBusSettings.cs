/*
 * Builds the CAN settings page and adds it under the given tree node. A form generator lays out
 * one labelled row per setting inside titled group boxes, and Link binds each row's control to a
 * named entry of settingsHandler. Two local handlers then keep the rest of the interface in step
 * with those values. onCanModChange hides realtime items and groups for modules set to zero.
 * onCanProtocolChanged shows or hides item groups 100, 901, 902 and 903 and the OEM button items.
 * Both run on selection changes, on setting loads and on VersionUpdated, and once at the end so
 * the page starts out matching the loaded values.
 */
using System;
using System.Windows.Forms;
using System.Linq;

namespace main
{
    public partial class Main : Form
    {
        /// <summary>
        /// The two handlers built here capture the local controls and formGen by closure. Because
        /// they are subscribed to settingsHandler events, those objects stay reachable for as long
        /// as the subscriptions exist, not just for this call.
        /// </summary>
        private void AddSettingsPage_CANBusSettings(TreeNode treeNodeParent)
        {
            // The page is created and attached to the tree first, because the form generator made
            // next writes its rows into this page object.
            CaltaVex.SettingsPanelPage settingsPage = new CaltaVex.SettingsPanelPage("CAN settings", this, "settings-can-settings", 101);
            AddSettingsPage(settingsPage, treeNodeParent);

            // Each AddOneLineItem call below takes a control, a label, a side text and sometimes
            // an item group number. Later ShowItemGroup and HideItemGroup calls use that number to
            // switch whole sets of rows at once.
            CaltaVex.AutoFormGenerator formGen = new CaltaVex.AutoFormGenerator(settingsPage);

            // Section headings and rows are added in the order the page presents them, so
            // reordering these calls changes the layout.
            formGen.AddGroupBox("FenleLin modules");
            // Every module combo stores 0 for "Not installed". onCanModChange only tests for zero
            // versus non-zero, so any other stored value, including 2 on the three-option combos,
            // counts as installed.
            FenleLin.ECUGuiCtrl.LinkedComboBox CANHaveInputMod = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            CANHaveInputMod.AddOption("Not installed", 0);
            CANHaveInputMod.AddOption("Installed", 1);
            // The handlers later read this value through the combo's Setting property. Changing
            // the setting key here also changes which value drives the hide logic for the
            // input-module items.
            CANHaveInputMod.Link(settingsHandler["HaveCAN Input1"]);
            formGen.AddOneLineItem(CANHaveInputMod, "Input module", "");

            FenleLin.ECUGuiCtrl.LinkedComboBox CANHavePWMMod = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            CANHavePWMMod.AddOption("Not installed", 0);
            CANHavePWMMod.AddOption("Installed", 1);
            // PWM modules 1 to 4 each have their own setting key and their own hide flag.
            // Installing only module 2 shows just "PWMMod 2 Temperature" and "PWMMod 2 Current".
            CANHavePWMMod.Link(settingsHandler["HaveCAN PWM1"]);
            formGen.AddOneLineItem(CANHavePWMMod, "PWM module", "");

            FenleLin.ECUGuiCtrl.LinkedComboBox CANHavePWMMod2 = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            CANHavePWMMod2.AddOption("Not installed", 0);
            CANHavePWMMod2.AddOption("Installed", 1);
            CANHavePWMMod2.Link(settingsHandler["HaveCAN PWM2"]);
            formGen.AddOneLineItem(CANHavePWMMod2, "PWM module id=2", "");

            FenleLin.ECUGuiCtrl.LinkedComboBox CANHavePWMMod3 = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            CANHavePWMMod3.AddOption("Not installed", 0);
            CANHavePWMMod3.AddOption("Installed", 1);
            CANHavePWMMod3.Link(settingsHandler["HaveCAN PWM3"]);
            formGen.AddOneLineItem(CANHavePWMMod3, "PWM module id=3", "");

            FenleLin.ECUGuiCtrl.LinkedComboBox CANHavePWMMod4 = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            CANHavePWMMod4.AddOption("Not installed", 0);
            CANHavePWMMod4.AddOption("Installed", 1);
            CANHavePWMMod4.Link(settingsHandler["HaveCAN PWM4"]);
            formGen.AddOneLineItem(CANHavePWMMod4, "PWM module id=4", "");

            FenleLin.ECUGuiCtrl.LinkedComboBox CANHavePDM1Mod = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            CANHavePDM1Mod.AddOption("Not installed", 0);
            CANHavePDM1Mod.AddOption("Installed (1 PDM)", 1);
            CANHavePDM1Mod.Link(settingsHandler["HaveCAN PDM1"]);
            // This single setting controls the visibility of nine realtime groups together in
            // onCanModChange.
            formGen.AddOneLineItem(CANHavePDM1Mod, "FenleLin PDM20", "");

            FenleLin.ECUGuiCtrl.LinkedComboBox CANHaveKeypad1Mod = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            CANHaveKeypad1Mod.AddOption("Not installed", 0);
            // The keypad setting toggles only realtime group 233, shown for any non-zero value.
            CANHaveKeypad1Mod.AddOption("Installed ", 1);
            CANHaveKeypad1Mod.Link(settingsHandler["HaveCAN Keypad1"]);
            formGen.AddOneLineItem(CANHaveKeypad1Mod, "Keypad", "");

            FenleLin.ECUGuiCtrl.LinkedComboBox CANHaveLambdaMod = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            CANHaveLambdaMod.AddOption("Not installed", 0);
            CANHaveLambdaMod.AddOption("Installed", 1);
            CANHaveLambdaMod.Link(settingsHandler["HaveCAN Lambda1"]);
            // One setting covers all eight lambda module blocks: a zero hides 80 realtime items,
            // ten for each module.
            formGen.AddOneLineItem(CANHaveLambdaMod, "FenleLin WBO Modules", "");

            FenleLin.ECUGuiCtrl.LinkedComboBox CANHaveOut8Mod = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            CANHaveOut8Mod.AddOption("Not installed", 0);
            CANHaveOut8Mod.AddOption("Installed", 1);
            CANHaveOut8Mod.Link(settingsHandler["HaveCAN Out8"]);
            // The third argument is side text for the row. Here it is a note; on the correction
            // rows it is the unit "%", and elsewhere it is left empty.
            formGen.AddOneLineItem(CANHaveOut8Mod, "8 Output Module", "(discontinued module)");

            FenleLin.ECUGuiCtrl.LinkedComboBox CANHaveDBWMod = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            CANHaveDBWMod.AddOption("Not installed", 0);
            CANHaveDBWMod.AddOption("Installed", 1);
            // Value 2 is a second installed variant. The DBW hide test only checks for zero, so 1
            // and 2 give the same visibility.
            CANHaveDBWMod.AddOption("Installed (alternative address)", 2);
            CANHaveDBWMod.Link(settingsHandler["HaveCAN DBW1"]);
            formGen.AddOneLineItem(CANHaveDBWMod, "E-Throttle module", "(discontinued module)");

            FenleLin.ECUGuiCtrl.LinkedComboBox CANHaveTracMod = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            CANHaveTracMod.AddOption("Not installed", 0);
            CANHaveTracMod.AddOption("Installed", 1);
            CANHaveTracMod.AddOption("Installed (alternative address)", 2);
            CANHaveTracMod.Link(settingsHandler["HaveCAN TracMod"]);
            formGen.AddOneLineItem(CANHaveTracMod, "Traction module", "(discontinued module)");

            // Bus selectors store 0 for CAN 1 and 1 for CAN 2.
            FenleLin.ECUGuiCtrl.LinkedComboBox CANModuleBusCtrl = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            CANModuleBusCtrl.AddOption("CAN 1", 0);
            CANModuleBusCtrl.AddOption("CAN 2", 1);
            CANModuleBusCtrl.Link(settingsHandler["CAN Modules Bus"]);

            // Group 100 gathers seven rows: six bus selectors and the CAN 2 bit-rate row.
            // onCanProtocolChanged shows or hides them as one unit.
            formGen.AddOneLineItem(CANModuleBusCtrl, "Module CAN Bus", "", 100);

            formGen.AddGroupBox("Data transmission");

            FenleLin.ECUGuiCtrl.LinkedComboBox FenleLinProtocolCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            FenleLinProtocolCombo.AddOption("Disabled", 0);
            FenleLinProtocolCombo.AddOption("FenleLin Default v1.2", 1);
            // This option passes the same version, 1.135, that gates the user-channel rows below.
            // The option and its extra rows are therefore tied to the same version.
            FenleLinProtocolCombo.AddOption("FenleLin Default v1.3", 2, new Version("1.135"));
            FenleLinProtocolCombo.AddOption("KMS CAN display", 3);
            FenleLinProtocolCombo.Link(settingsHandler["CAN Protocol FenleLin"]);
            formGen.AddOneLineItem(FenleLinProtocolCombo, "Default CAN output protocol", "");

            FenleLin.ECUGuiCtrl.LinkedComboBox FenleLinProtocol_BusCtrl = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            FenleLinProtocol_BusCtrl.AddOption("CAN 1", 0);
            FenleLinProtocol_BusCtrl.AddOption("CAN 2", 1);
            FenleLinProtocol_BusCtrl.Link(settingsHandler["CAN FenlelinProt Bus"]);

            formGen.AddOneLineItem(FenleLinProtocol_BusCtrl, "Protocol CAN Bus", "", 100);

            // When this test fails, no user-channel rows are created. ShowItemGroup(902) then has
            // nothing to reveal, even if the default protocol is set to 2.
            if (IsDevBuild || TelveFen.ECUStatic.VersionNoBuild >= Version.Parse("1.135"))
            {
                // The loop runs from 1 to 12 inclusive, so the keys run "DefaultCANProtocol User
                // CH1" through "...CH12", and each row's label uses the same number.
                for (int i = 1; i <= 12; i++)
                {
                    // Each row is a realtime selection control built over realtimeDataHandler,
                    // which gives it access to the realtime items.
                    var test = new FenleLin.ECUGuiCtrl.LinkedRTSelectControl(realtimeDataHandler, true);
                    test.Link(settingsHandler[@"DefaultCANProtocol User CH" + i.ToString()]);
                    // All twelve rows share group 902, so the protocol handler can toggle them
                    // with one call.
                    formGen.AddOneLineItem(test, "User Channel " + i.ToString(), "", 902);
                }

            }

            formGen.AddGroupBox("OBD-2");

            FenleLin.ECUGuiCtrl.LinkedComboBox CANObdProt = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            CANObdProt.AddOption("Disabled", 0);
            CANObdProt.AddOption("Enabled", 1);
            CANObdProt.Link(settingsHandler["OBD Enable"]);
            formGen.AddOneLineItem(CANObdProt, "CAN OBD-II", "");

            FenleLin.ECUGuiCtrl.LinkedComboBox CANObdBusCtrl = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            CANObdBusCtrl.AddOption("CAN 1", 0);
            CANObdBusCtrl.AddOption("CAN 2", 1);
            CANObdBusCtrl.Link(settingsHandler["CAN OBD Bus"]);

            formGen.AddOneLineItem(CANObdBusCtrl, "OBD CAN Bus", "", 100);

            formGen.AddGroupBox("OEM CAN Protocols");

            FenleLin.ECUGuiCtrl.LinkedComboBox OEMProtocolCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            OEMProtocolCombo.AddOption("Disabled", 0);
            // OEM option values are enum members cast to int. The stored number is compared
            // against the VehicleFunctions lists in onCanProtocolChanged, and 0 is kept for
            // "Disabled".
            OEMProtocolCombo.AddOption("Audi S3 1.8T 2003 VAG PQ34 (ME 7.5) (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.Audi_S3_ME75);
            OEMProtocolCombo.AddOption("Audi S3 8P VAG PQ35/36 2010 (MED 9.1) (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.Audi_MED91, new Version("1.137"));
            OEMProtocolCombo.AddOption("Audi RS6 C5 VAG PL45 (ME 7.1.1) (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.Audi_ME711, new Version("1.142"));
            OEMProtocolCombo.AddOption("BMW E39 M5 1999 (MSS52) (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.BMW_MSS52);
            OEMProtocolCombo.AddOption("BMW E46 328i (MS42) (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.BMW_MS42);
            OEMProtocolCombo.AddOption("BMW E46 330i (MS43) (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.BMW_E46_330_MS43);

            OEMProtocolCombo.AddOption("BMW E9x M3 (MSS60) (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.BMW_E90_M3_MSS60, new Version("1.131"));
            OEMProtocolCombo.AddOption("Corvette C6 Z06 2006 (GM E38 ECM) (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.GM_Corvette_C6_E38);
            // In a normal build the dev-only options are never added, so those enum values do not
            // appear in the list.
            if (IsDevBuild)
                OEMProtocolCombo.AddOption("Corvette C6 ZR1 2006 (GM E67 ECM) (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.GM_Corvette_C6_ZR1_E67);

            if (IsDevBuild)
                OEMProtocolCombo.AddOption("Corvette C7 2014 GDI (GM E92 ECM) (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.GM_Corvette_C7_GDI_E92);

            if (IsDevBuild)
                OEMProtocolCombo.AddOption("Ford GT40 (CAN2 J1850PWM/SCP)", (int)FenleLin.Helpers.CanProtocols.OEM.Ford_GT40);

            OEMProtocolCombo.AddOption("Ford Focus RS 2009-2011 (ME 9.0) (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.Ford_Focus_RS_ME90);
            OEMProtocolCombo.AddOption("Ford Focus ST 2005-2012 (ME 9.0) (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.Ford_Focus_ST_ME90);

            OEMProtocolCombo.AddOption("Ford Mustang 2011 (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.Ford_Mustang_2011);

            if (IsDevBuild)
                OEMProtocolCombo.AddOption("Honda CR-Z (XX ECM) (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.HONDA_CRZ);

            OEMProtocolCombo.AddOption("Lotus Elise/Exige 2007 (1Mbit)", (int)FenleLin.Helpers.CanProtocols.OEM.Lotus_Elise_Exige_2007);
            OEMProtocolCombo.AddOption("Lotus Elise/Exige 2009 (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.Lotus_Elise_Exige_2009);
            OEMProtocolCombo.AddOption("Mazda RX8 (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.Mazda_RX8);
            OEMProtocolCombo.AddOption("Nissan 350Z (ECCS 2) (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.Nissan_350Z);
            OEMProtocolCombo.AddOption("Nissan Patrol TB48 (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.Nissan_Patrol_TB48);
            OEMProtocolCombo.AddOption("Porsche 996 2000 (ME 7.8) (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.Porsche_996_turbo_ME78);


            OEMProtocolCombo.AddOption("Suzuki Jimny 2018 (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.Suzuki_Jimny_2018, new Version("1.131"));

            OEMProtocolCombo.AddOption("Volvo S60 (ME 7.0.1) (250kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.Volvo_ME701_250k);

            OEMProtocolCombo.AddOption("Skidoo\u00A0900T 2019-2022 (Bosch ME17.8.5) (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.Rotrax_BRP_900T_2020, new Version("1.142"));

            OEMProtocolCombo.AddOption("Toyota GT86 ZN6 (2012-2016) (500kbit)", (int)FenleLin.Helpers.CanProtocols.OEM.Toyota_GT86, new Version("1.140"));


            // The OEM combo is linked after every option has been added, the dev-build ones
            // included.
            OEMProtocolCombo.Link(settingsHandler["CAN Protocol OEM"]);



            formGen.AddOneLineItem(OEMProtocolCombo, "OEM CAN protocol", "");

            // 901
            CaltaVex.LinkedNumericTextBox CanProtocolFuelFlowCorr = new CaltaVex.LinkedNumericTextBox();
            // This row carries group 901. onCanProtocolChanged shows it only when the selected OEM
            // value is in VehicleFunctions.FuelFlowCorr.
            CanProtocolFuelFlowCorr.Link(settingsHandler[@"CAN Protocol FuelFlowCorr"]);
            formGen.AddOneLineItem(CanProtocolFuelFlowCorr, "Instr. cluster fuel flow correction", "%", 901);

            // 903 
            CaltaVex.LinkedNumericTextBox CanProtocolWheelSpeedCorr = new CaltaVex.LinkedNumericTextBox();
            // This row carries group 903. It is shown only when the selected OEM value is in
            // VehicleFunctions.WheelSpeed.
            CanProtocolWheelSpeedCorr.Link(settingsHandler["CAN Protocol WheelSpeedCorr"]);
            formGen.AddOneLineItem(CanProtocolWheelSpeedCorr, "Wheel speed correction", "%", 903);

            FenleLin.ECUGuiCtrl.LinkedComboBox OEM_BusCtrl = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            // Both bus options on this selector are added with the same version, 1.134.
            OEM_BusCtrl.AddOption("CAN 1", 0, new Version("1.134"));
            OEM_BusCtrl.AddOption("CAN 2", 1, new Version("1.134"));
            OEM_BusCtrl.Link(settingsHandler["CAN OEM Bus"]);

            formGen.AddOneLineItem(OEM_BusCtrl, "OEM CAN Bus", "", 100);

            formGen.AddGroupBox("CAN Powertrain controls");

            // onCanModChange reads the powertrain value to pick realtime groups. Both DCT values
            // show group 36. The DSG value shows groups 37 and 38. The external controller shows
            // only group 38.
            FenleLin.ECUGuiCtrl.LinkedComboBox CanPeripheralsPowertrain = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            CanPeripheralsPowertrain.AddOption("Disabled", 0);
            // Powertrain option values come from enum casts. The comparisons in onCanModChange use
            // the same enum members, so the two places stay in agreement.
            CanPeripheralsPowertrain.AddOption("BMW E9x DCT (GS7D36SG) gearbox control (500kbit)", (int)FenleLin.Helpers.CanProtocols.Powertrain.BMW_E92_DCT, new Version("1.127"));

            if (IsDevBuild)
                CanPeripheralsPowertrain.AddOption("BMW M4 DCT gearbox control (500kbit)", (int)FenleLin.Helpers.CanProtocols.Powertrain.BMW_M4_DCT, new Version("1.140"));

            CanPeripheralsPowertrain.AddOption("External gearbox controller", (int)FenleLin.Helpers.CanProtocols.Powertrain.EXTERNAL_GEARBOX_CONTROLLER, new Version("1.144"));
            CanPeripheralsPowertrain.AddOption("VAG DSG (DQ250/DQ500), (500kbit)", (int)FenleLin.Helpers.CanProtocols.Powertrain.VW_DSG_DQ250_GOLF5_GTI, new Version("1.133"));
            CanPeripheralsPowertrain.AddOption("VW Haldex GEN1 control, (500kbit)", (int)FenleLin.Helpers.CanProtocols.Powertrain.VW_Haldex, new Version("1.127"));
            CanPeripheralsPowertrain.Link(settingsHandler["CAN Protocol Powertrain"]);
            formGen.AddOneLineItem(CanPeripheralsPowertrain, "Powertrain control", "");


            FenleLin.ECUGuiCtrl.LinkedComboBox Powertrain_BusCtrl = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            Powertrain_BusCtrl.AddOption("CAN 1", 0, new Version("1.134"));
            Powertrain_BusCtrl.AddOption("CAN 2", 1, new Version("1.134"));
            Powertrain_BusCtrl.Link(settingsHandler["CAN Protocol Powertrain Bus"]);

            formGen.AddOneLineItem(Powertrain_BusCtrl, "CAN Protocol Powertrain Bus", "", 100);

            formGen.AddGroupBox("CAN Peripheral controls");

            FenleLin.ECUGuiCtrl.LinkedComboBox CANProtoPeripheral = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            CANProtoPeripheral.AddOption("Disabled", 0);
            CANProtoPeripheral.AddOption("Volvo power steering (P1 platform) (500kbit)", (int)FenleLin.Helpers.CanProtocols.Peripherals.VolvoPowerSteering, new Version("1.142"));
            CANProtoPeripheral.AddOption("BMW E9x EKP (500kbit)", (int)FenleLin.Helpers.CanProtocols.Peripherals.BmwE9xEKP, new Version("1.144"));
            CANProtoPeripheral.Link(settingsHandler["CAN Protocol Peripheral"]);
            formGen.AddOneLineItem(CANProtoPeripheral, "Peripheral control", "");

            FenleLin.ECUGuiCtrl.LinkedComboBox CANProtoPeripheral_BusCtrl = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            CANProtoPeripheral_BusCtrl.AddOption("CAN 1", 0, new Version("1.142"));
            CANProtoPeripheral_BusCtrl.AddOption("CAN 2", 1, new Version("1.142"));
            CANProtoPeripheral_BusCtrl.Link(settingsHandler["CAN Protocol Peripheral Bus"]);

            formGen.AddOneLineItem(CANProtoPeripheral_BusCtrl, "CAN Protocol Peripheral Bus", "", 100);

            formGen.AddGroupBox("CAN Bit Rate");

            FenleLin.ECUGuiCtrl.LinkedComboBox CAN1BitRateCtrl = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            // Stored bit-rate codes do not follow speed order. 500 kbit is 0, 250 kbit is 1, 1
            // Mbit is 2 and 125 kbit is 3, so picking "125Kbit" stores 3. The list itself runs
            // from slowest to fastest.
            CAN1BitRateCtrl.AddOption("125Kbit", 3);
            CAN1BitRateCtrl.AddOption("250Kbit", 1);
            CAN1BitRateCtrl.AddOption("500Kbit (default)", 0);
            CAN1BitRateCtrl.AddOption("1Mbit", 2);
            CAN1BitRateCtrl.Link(settingsHandler["CAN1 BitRate"]);
            formGen.AddOneLineItem(CAN1BitRateCtrl, @"CAN 1 Bitrate", "");

            FenleLin.ECUGuiCtrl.LinkedComboBox CAN2BitRateCtrl = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            CAN2BitRateCtrl.AddOption("125Kbit", 3);
            CAN2BitRateCtrl.AddOption("250Kbit", 1);
            CAN2BitRateCtrl.AddOption("500Kbit (default)", 0);
            CAN2BitRateCtrl.AddOption("1Mbit", 2);
            CAN2BitRateCtrl.Link(settingsHandler["CAN2 BitRate"]);
            // Only the CAN 2 bit-rate row is in group 100. The CAN 1 row stays visible whichever
            // ECU type is connected.
            formGen.AddOneLineItem(CAN2BitRateCtrl, @"CAN 2 Bitrate", "", 100);



            // Each hide flag is true exactly when its module setting reads 0. For example, Input
            // at 1, PWM1 at 0 and PWM2 at 1 leave the input items visible, hide PWM module 1's two
            // items and show module 2's. Every call recomputes every flag from scratch.
            EventHandler onCanModChange = delegate (object sender, EventArgs e)
            {
                bool hideCanInput = false;
                if (CANHaveInputMod.Setting.ValueIntNoScaleNativeUnit == 0)
                {
                    hideCanInput = true;
                }

                bool hideCanPWM = false;
                bool hideCanPWM2 = false;
                bool hideCanPWM3 = false;
                bool hideCanPWM4 = false;
                if (CANHavePWMMod.Setting.ValueIntNoScaleNativeUnit == 0) hideCanPWM = true;
                if (CANHavePWMMod2.Setting.ValueIntNoScaleNativeUnit == 0) hideCanPWM2 = true;
                if (CANHavePWMMod3.Setting.ValueIntNoScaleNativeUnit == 0) hideCanPWM3 = true;
                if (CANHavePWMMod4.Setting.ValueIntNoScaleNativeUnit == 0) hideCanPWM4 = true;

                bool hideCANDBW = false;
                if (CANHaveDBWMod.Setting.ValueIntNoScaleNativeUnit == 0)
                {
                    hideCANDBW = true;
                }

                bool hideCANTrac = false;
                if (CANHaveTracMod.Setting.ValueIntNoScaleNativeUnit == 0)
                {
                    hideCANTrac = true;
                }

                bool hideLambdaMod = false;
                if (CANHaveLambdaMod.Setting.ValueIntNoScaleNativeUnit == 0)
                {
                    hideLambdaMod = true;
                }

                // This is the same zero test as above, written as one expression.
                bool hidePDM20 = (CANHavePDM1Mod.Setting.ValueIntNoScaleNativeUnit == 0);


                // All nine PDM-related groups follow the one flag, so they are always shown or
                // hidden together.
                realtimeDataHandler.SetGroupHide(501, hidePDM20);
                realtimeDataHandler.SetGroupHide(502, hidePDM20);
                realtimeDataHandler.SetGroupHide(506, hidePDM20);
                realtimeDataHandler.SetGroupHide(503, hidePDM20);
                realtimeDataHandler.SetGroupHide(504, hidePDM20);
                realtimeDataHandler.SetGroupHide(505, hidePDM20);
                realtimeDataHandler.SetGroupHide(508, hidePDM20);
                realtimeDataHandler.SetGroupHide(509, hidePDM20);
                realtimeDataHandler.SetGroupHide(511, hidePDM20);

                // Group 36 is visible only for the two DCT values. Any other value, including 0
                // for "Disabled", hides it.
                if ((CanPeripheralsPowertrain.Setting.ValueIntNoScaleNativeUnit == FenleLin.Helpers.CanProtocols.Powertrain.BMW_E92_DCT) || (CanPeripheralsPowertrain.Setting.ValueIntNoScaleNativeUnit == FenleLin.Helpers.CanProtocols.Powertrain.BMW_M4_DCT))
                    realtimeDataHandler.SetGroupHide(36, false);
                else
                    realtimeDataHandler.SetGroupHide(36, true);


                // Group 37 is tied only to the DSG value.
                if (CanPeripheralsPowertrain.Setting.ValueIntNoScaleNativeUnit == FenleLin.Helpers.CanProtocols.Powertrain.VW_DSG_DQ250_GOLF5_GTI)
                    realtimeDataHandler.SetGroupHide(37, false);
                else
                    realtimeDataHandler.SetGroupHide(37, true);

                // Group 38 is shared. Either the external controller or the DSG value shows it, so
                // selecting DSG shows both 37 and 38.
                if ((CanPeripheralsPowertrain.Setting.ValueIntNoScaleNativeUnit == FenleLin.Helpers.CanProtocols.Powertrain.EXTERNAL_GEARBOX_CONTROLLER) || (CanPeripheralsPowertrain.Setting.ValueIntNoScaleNativeUnit == FenleLin.Helpers.CanProtocols.Powertrain.VW_DSG_DQ250_GOLF5_GTI))
                    realtimeDataHandler.SetGroupHide(38, false);
                else
                    realtimeDataHandler.SetGroupHide(38, true);

                // The keypad test is inverted compared with the others: a non-zero value shows
                // group 233 and zero hides it.
                if (CANHaveKeypad1Mod.Setting.ValueIntNoScaleNativeUnit != 0)
                {
                    realtimeDataHandler.SetGroupHide(233, false);
                }
                else
                {
                    realtimeDataHandler.SetGroupHide(233, true);
                }

                // Items are looked up by exact name strings. A renamed realtime item must be
                // renamed here as well, or the lookup will not find it.
                realtimeDataHandler["CAN-mod DIN 1 Active"].HideToUser = hideCanInput;
                realtimeDataHandler["CAN-mod DIN 2 Active"].HideToUser = hideCanInput;
                realtimeDataHandler["CAN-mod DIN 3 Active"].HideToUser = hideCanInput;
                realtimeDataHandler["CAN-mod DIN 4 Active"].HideToUser = hideCanInput;
                realtimeDataHandler["CAN temp1 input voltage"].HideToUser = hideCanInput;
                realtimeDataHandler["CAN temp2 input voltage"].HideToUser = hideCanInput;
                realtimeDataHandler["CAN temp3 input voltage"].HideToUser = hideCanInput;
                realtimeDataHandler["CAN temp4 input voltage"].HideToUser = hideCanInput;
                realtimeDataHandler["CAN ain1 input voltage"].HideToUser = hideCanInput;
                realtimeDataHandler["CAN ain2 input voltage"].HideToUser = hideCanInput;
                realtimeDataHandler["CAN ain3 input voltage"].HideToUser = hideCanInput;
                realtimeDataHandler["CAN ain4 input voltage"].HideToUser = hideCanInput;
                realtimeDataHandler["CAN ain5 input voltage"].HideToUser = hideCanInput;

                realtimeDataHandler["PWMMod Temperature"].HideToUser = hideCanPWM;
                realtimeDataHandler["PWMMod Current"].HideToUser = hideCanPWM;

                realtimeDataHandler["PWMMod 2 Temperature"].HideToUser = hideCanPWM2;
                realtimeDataHandler["PWMMod 2 Current"].HideToUser = hideCanPWM2;

                realtimeDataHandler["PWMMod 3 Temperature"].HideToUser = hideCanPWM3;
                realtimeDataHandler["PWMMod 3 Current"].HideToUser = hideCanPWM3;

                realtimeDataHandler["PWMMod 4 Temperature"].HideToUser = hideCanPWM4;
                realtimeDataHandler["PWMMod 4 Current"].HideToUser = hideCanPWM4;

                // On PRO, RACE or SPORT ECU types the DBW flag is forced to false after being
                // computed. The e-throttle items and groups 23 and 231 then stay visible even with
                // the module set to "Not installed". The override must come before the assignments
                // that use the flag.
                if (settingsHandler.isPRO || settingsHandler.isRACE || settingsHandler.isSPORT)
                    hideCANDBW = false;
                realtimeDataHandler["E-throttle Mod AIN1 voltage"].HideToUser = hideCANDBW;
                realtimeDataHandler["E-throttle Mod AIN2 voltage"].HideToUser = hideCANDBW;
                realtimeDataHandler["E-throttle Mod AIN3 voltage"].HideToUser = hideCANDBW;
                realtimeDataHandler["E-throttle Mod AIN4 voltage"].HideToUser = hideCANDBW;
                realtimeDataHandler["DBW Motor Current"].HideToUser = hideCANDBW;

                // Groups 23 and 231 follow the same DBW flag as the five e-throttle items above.
                realtimeDataHandler.SetGroupHide(23, hideCANDBW);
                realtimeDataHandler.SetGroupHide(231, hideCANDBW);

                // One traction flag covers eight analog inputs, four temperature inputs and six
                // digital inputs.
                realtimeDataHandler["TracMod Ain 1 voltage"].HideToUser = hideCANTrac;
                realtimeDataHandler["TracMod Ain 2 voltage"].HideToUser = hideCANTrac;
                realtimeDataHandler["TracMod Ain 3 voltage"].HideToUser = hideCANTrac;
                realtimeDataHandler["TracMod Ain 4 voltage"].HideToUser = hideCANTrac;
                realtimeDataHandler["TracMod Ain 5 voltage"].HideToUser = hideCANTrac;
                realtimeDataHandler["TracMod Ain 6 voltage"].HideToUser = hideCANTrac;
                realtimeDataHandler["TracMod Ain 7 voltage"].HideToUser = hideCANTrac;
                realtimeDataHandler["TracMod Ain 8 voltage"].HideToUser = hideCANTrac;
                realtimeDataHandler["TracMod Temp 1 voltage"].HideToUser = hideCANTrac;
                realtimeDataHandler["TracMod Temp 2 voltage"].HideToUser = hideCANTrac;
                realtimeDataHandler["TracMod Temp 3 voltage"].HideToUser = hideCANTrac;
                realtimeDataHandler["TracMod Temp 4 voltage"].HideToUser = hideCANTrac;
                realtimeDataHandler["TracMod DIN 1 Active"].HideToUser = hideCANTrac;
                realtimeDataHandler["TracMod DIN 2 Active"].HideToUser = hideCANTrac;
                realtimeDataHandler["TracMod DIN 3 Active"].HideToUser = hideCANTrac;
                realtimeDataHandler["TracMod DIN 4 Active"].HideToUser = hideCANTrac;
                realtimeDataHandler["TracMod DIN 5 Active"].HideToUser = hideCANTrac;
                realtimeDataHandler["TracMod DIN 6 Active"].HideToUser = hideCANTrac;
                // One lambda flag is applied to ten items for each of modules 1 through 8.
                realtimeDataHandler["LambdaMod 1 Lambda"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 1 O2"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 1 Status"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 1 Temp"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 1 Vref"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 1 Heater Duty"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 1 RVs"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 1 VS"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 1 IP"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 1 Pump"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 2 Lambda"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 2 O2"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 2 Status"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 2 Temp"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 2 Vref"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 2 Heater Duty"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 2 RVs"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 2 VS"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 2 IP"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 2 Pump"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 3 Lambda"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 3 O2"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 3 Status"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 3 Temp"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 3 Vref"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 3 Heater Duty"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 3 RVs"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 3 VS"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 3 IP"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 3 Pump"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 4 Lambda"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 4 O2"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 4 Status"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 4 Temp"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 4 Vref"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 4 Heater Duty"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 4 RVs"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 4 VS"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 4 IP"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 4 Pump"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 5 Lambda"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 5 O2"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 5 Status"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 5 Temp"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 5 Vref"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 5 Heater Duty"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 5 RVs"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 5 VS"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 5 IP"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 5 Pump"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 6 Lambda"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 6 O2"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 6 Status"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 6 Temp"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 6 Vref"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 6 Heater Duty"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 6 RVs"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 6 VS"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 6 IP"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 6 Pump"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 7 Lambda"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 7 O2"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 7 Status"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 7 Temp"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 7 Vref"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 7 Heater Duty"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 7 RVs"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 7 VS"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 7 IP"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 7 Pump"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 8 Lambda"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 8 O2"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 8 Status"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 8 Temp"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 8 Vref"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 8 Heater Duty"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 8 RVs"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 8 VS"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 8 IP"].HideToUser = hideLambdaMod;
                realtimeDataHandler["LambdaMod 8 Pump"].HideToUser = hideLambdaMod;
                // The availability update is queued once, after every item and group in this pass
                // has been set.
                realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();

            };
            // Groups 901, 902 and 903 are hidden first and then re-shown only where a condition
            // holds. Each call therefore starts from a known state, and a row shown for the
            // previous protocol does not stay visible.
            EventHandler onCanProtocolChanged = delegate (object sender, EventArgs e)
            {
                // Group 100 is shown when isPRO is set or ECUType includes the GEN2_RACE flag.
                // Otherwise the seven rows in that group are hidden.
                if (settingsHandler.isPRO | settingsHandler.ECUType.HasFlag(FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_RACE)) formGen.ShowItemGroup(100); else formGen.HideItemGroup(100);
                formGen.HideItemGroup(901);
                formGen.HideItemGroup(902);
                formGen.HideItemGroup(903);

                bool hideOEMButtons = true;
                // Membership is tested with Contains on the VehicleFunctions collections, using
                // System.Linq. A protocol listed in both FuelFlowCorr and WheelSpeed shows both
                // correction rows.
                if (FenleLin.Helpers.CanProtocols.OEM.VehicleFunctions.FuelFlowCorr.Contains(OEMProtocolCombo.Setting.ValueIntNoScaleNativeUnit))
                {
                    formGen.ShowItemGroup(901);
                }
                if (FenleLin.Helpers.CanProtocols.OEM.VehicleFunctions.WheelSpeed.Contains(OEMProtocolCombo.Setting.ValueIntNoScaleNativeUnit))
                {
                    formGen.ShowItemGroup(903);
                }

                // Any non-zero OEM value, that is any protocol other than "Disabled", makes the
                // ten OEM button items visible.
                if (OEMProtocolCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                {
                    hideOEMButtons = false;
                }

                // The value 2 is the "FenleLin Default v1.3" option. Only that protocol gets the
                // twelve user-channel rows in group 902.
                if (FenleLinProtocolCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                {
                    formGen.ShowItemGroup(902);
                }

                // These ten items are hidden or shown together by the single flag worked out
                // above.
                realtimeDataHandler["OEM CAN Button 1 Active"].HideToUser = hideOEMButtons;
                realtimeDataHandler["OEM CAN Button 2 Active"].HideToUser = hideOEMButtons;
                realtimeDataHandler["OEM CAN Button 3 Active"].HideToUser = hideOEMButtons;
                realtimeDataHandler["OEM CAN Button 4 Active"].HideToUser = hideOEMButtons;
                realtimeDataHandler["OEM CAN Button 5 Active"].HideToUser = hideOEMButtons;
                realtimeDataHandler["OEM CAN Button 6 Active"].HideToUser = hideOEMButtons;
                realtimeDataHandler["OEM CAN Button 7 Active"].HideToUser = hideOEMButtons;
                realtimeDataHandler["OEM CAN Button 8 Active"].HideToUser = hideOEMButtons;
                realtimeDataHandler["OEM CAN Button 9 Active"].HideToUser = hideOEMButtons;
                realtimeDataHandler["OEM CAN Button 10 Active"].HideToUser = hideOEMButtons;

                // The controls are re-arranged after the visibility changes, so the page layout
                // reflects the new set of rows.
                formGen.ArangeControls();
            };
            // Both handlers also run on VersionUpdated. That matters for the group 100 test, which
            // depends on settingsHandler's ECU type rather than on any combo on this page.
            settingsHandler.VersionUpdated += onCanProtocolChanged;
            settingsHandler.VersionUpdated += onCanModChange;

            // Each watched combo gets two subscriptions: SelectedIndexChanged for edits made in
            // the combo, and SettingLoaded for values loaded into its setting.
            OEMProtocolCombo.SelectedIndexChanged += onCanProtocolChanged;
            OEMProtocolCombo.Setting.SettingLoaded += onCanProtocolChanged;

            CANHaveInputMod.SelectedIndexChanged += onCanModChange;
            // Some subscriptions go through settingsHandler by key and others through the combo's
            // Setting property. The keys used match the ones passed to Link above.
            settingsHandler["HaveCAN Input1"].SettingLoaded += onCanModChange;

            CANHavePWMMod.SelectedIndexChanged += onCanModChange;
            settingsHandler["HaveCAN PWM1"].SettingLoaded += onCanModChange;

            CANHavePWMMod2.SelectedIndexChanged += onCanModChange;
            settingsHandler["HaveCAN PWM2"].SettingLoaded += onCanModChange;

            CANHavePWMMod3.SelectedIndexChanged += onCanModChange;
            settingsHandler["HaveCAN PWM3"].SettingLoaded += onCanModChange;

            CANHavePWMMod4.SelectedIndexChanged += onCanModChange;
            settingsHandler["HaveCAN PWM4"].SettingLoaded += onCanModChange;

            CANHaveDBWMod.SelectedIndexChanged += onCanModChange;
            settingsHandler["HaveCAN DBW1"].SettingLoaded += onCanModChange;

            CANHaveLambdaMod.SelectedIndexChanged += onCanModChange;
            CANHaveLambdaMod.Setting.SettingLoaded += onCanModChange;

            CANHavePDM1Mod.SelectedIndexChanged += onCanModChange;
            CANHavePDM1Mod.Setting.SettingLoaded += onCanModChange;

            // The powertrain combo drives realtime groups, so it triggers onCanModChange even
            // though it is not a module combo.
            CanPeripheralsPowertrain.SelectedIndexChanged += onCanModChange;
            CanPeripheralsPowertrain.Setting.SettingLoaded += onCanModChange;

            CANHaveKeypad1Mod.SelectedIndexChanged += onCanModChange;
            CANHaveKeypad1Mod.Setting.SettingLoaded += onCanModChange;

            // The default-protocol combo triggers onCanProtocolChanged because its value decides
            // whether group 902 is shown.
            FenleLinProtocolCombo.SelectedIndexChanged += onCanProtocolChanged;
            FenleLinProtocolCombo.Setting.SettingLoaded += onCanProtocolChanged;

            CANHaveTracMod.SelectedIndexChanged += onCanModChange;
            settingsHandler["HaveCAN TracMod"].SettingLoaded += onCanModChange;

            // This first arrangement is followed by a second one inside onCanProtocolChanged, once
            // the initial visibility has been applied.
            formGen.ArangeControls();

            // Neither handler reads sender or e, so calling them directly here is enough to set
            // the starting state before any event fires.
            onCanModChange(this, EventArgs.Empty);
            onCanProtocolChanged(this, EventArgs.Empty);
        }
    }
}
