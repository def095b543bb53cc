/*
 * Assembles the ECU tuning tree in one method of the partial Main form by calling the
 * AddSettingsPage_ helpers in sequence, so the tree order follows the call order. Most top-level
 * groups go through AddMainSettingsNode, while sub groups are plain TreeNode objects added to
 * their parent's Nodes collection. Visibility rules are built as TabPageHideHandler objects for
 * tree nodes and RtItemHideHandler objects for live values. Both kinds read settings from
 * settingsHandler or from the output, DIN and AIN class lists filled at the start. Name handling
 * calls sit just before or after the pages they serve, and the method ends by wiring one handler
 * that recomputes ethanol and fuel temperature visibility.
 */
using System;
using System.IO.Ports;
using System.IO.Compression;
using System.Reflection;
using System.Windows.Forms;

// 3D OpenGL control

// Charting library
using System.Windows.Forms.DataVisualization.Charting;

// WPF for WFH

using System.Linq;

using System.Threading;

using FenleLin.Helpers;

using System.Timers;

using System.Net.NetworkInformation;
using CaltaVex;
using System.Numerics;

using FenleLin;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;

namespace main
{
    public partial class Main : Form
    {

        /// <summary>
        /// Builds the whole settings tree in one pass: top-level groups, their pages, and the
        /// handlers that show or hide pages and live values depending on pins, sensor classes, CAN
        /// protocols and ECU type. Pages appear in the order they are added, so moving a call moves
        /// the page in the tree.
        /// </summary>
        private void AddSettingsPages()
        {
            //Important, disable end updates while loading pages
            TreeView1_AutoEndUpdateSet();
            //Collect setting lists that are used to make custom page when page is added
            FillOutputSettingsLists();
            // The output, DIN and AIN class setting lists must be filled before any hide handler
            // below is built, because the handlers and the DIN/AIN change handler at the end read
            // allOutputPinsSettingsList, allDINPinsSettingsList and allAINClassSettingsList.
            FillInputSettingsLists();

            // Add configuration pages
            TreeNodeExt configurationSettingsTreeNode = new TreeNodeExt("Configuration");
            // ImageKey sets the icon shown while the node is not selected, and SelectedImageKey
            // sets the icon shown while it is. Giving both the same key keeps the group icon
            // unchanged when the user clicks it. The key must name an image in the tree view's
            // image list.
            configurationSettingsTreeNode.ImageKey = "config";
            configurationSettingsTreeNode.SelectedImageKey = "config";
            // Configuration is the first group handed to AddMainSettingsNode in this pass, so it
            // comes first among the groups. Its pages are added only after the group node has been
            // handed over.
            AddMainSettingsNode(configurationSettingsTreeNode);

            // Engine settings is the first page under Configuration. Inserting a call above it
            // moves it down the list.
            AddSettingsPage_EngineSettings(configurationSettingsTreeNode);

            // The logging page follows engine settings. Pages in this group take only the parent
            // node, with no index or controller argument.
            AddSettingsPage_LoggingSettingsPage(configurationSettingsTreeNode);

            // The Bluetooth page sits between logging and the development pages.
            AddSettingsPage_BluetoothSettings(configurationSettingsTreeNode);

            // This first development page has no build check around it, unlike the second one and
            // the electronic wastegate page under Outputs.
            AddSettingsPage_Development(configurationSettingsTreeNode);
            // The first development page is always added. The second one is added only in
            // development builds, so it never appears in other builds.
            if (IsDevBuild)
                AddSettingsPage_Development2(configurationSettingsTreeNode);

            // The tune notes page comes after the development pages. In non-development builds it
            // therefore follows the first development page directly.
            AddSettingsPage_TuneNotes(configurationSettingsTreeNode);

            // This page is added between tune notes and the ECU lock page.
            AddSettingsPage_MTune(configurationSettingsTreeNode);

            // The ECU lock page is the last page under Configuration. The Limits group node is
            // built next.
            AddSettingsPage_ECULock(configurationSettingsTreeNode);

            // Add limits settings pages
            TreeNodeExt limitsSettingsTreeNode = new TreeNodeExt("Limits");
            // Limits uses its own image key for both states, in the same way as Configuration.
            limitsSettingsTreeNode.ImageKey = "limit";
            limitsSettingsTreeNode.SelectedImageKey = "limit";
            AddMainSettingsNode(limitsSettingsTreeNode);
            // The rev limiter page is the first of the fixed pages under Limits. The indexed
            // general purpose limiter and user cut table pages follow the warning pages.
            AddSettingsPage_RevLimiterSettings(limitsSettingsTreeNode);
            AddSettingsPage_BoostLimiterSettings(limitsSettingsTreeNode);
            AddSettingsPage_LeanPowerCutSettings(limitsSettingsTreeNode);
            AddSettingsPage_EGTPowerCutSettings(limitsSettingsTreeNode);
            // The two warning pages are added one after the other: settings first, then the
            // warning system page.
            AddSettingsPage_WarningSettings(limitsSettingsTreeNode);
            AddSettingsPage_WarningSystemPage(limitsSettingsTreeNode);
            // General purpose limiter pages are indexed from 0, giving three pages numbered 0, 1
            // and 2. Page methods in this file differ in index base: fuel pressure, VVT control
            // and nitrous stages start at 1. Check the base before adding a page.
            AddSettingsPage_GPLimitersSettings(limitsSettingsTreeNode, 0);
            AddSettingsPage_GPLimitersSettings(limitsSettingsTreeNode, 1);
            AddSettingsPage_GPLimitersSettings(limitsSettingsTreeNode, 2);
            // User cut table pages are zero-based as well. Indexes 0 and 1 give two pages, placed
            // last under Limits.
            AddSettingsPage_UserCutTableSettings(limitsSettingsTreeNode, 0);
            AddSettingsPage_UserCutTableSettings(limitsSettingsTreeNode, 1);

            // Add fuel settings pages
            TreeNodeExt fuelSettingsTreeNode = new TreeNodeExt("Fuel");
            // Fuel is the third group with a shared image key for normal and selected states.
            fuelSettingsTreeNode.ImageKey = "fuel";
            fuelSettingsTreeNode.SelectedImageKey = "fuel";
            AddMainSettingsNode(fuelSettingsTreeNode);
            // General injection settings open the Fuel group. The staged and auxiliary injection
            // pages follow in that order.
            AddSettingsPage_FuelInjGeneral(fuelSettingsTreeNode);
            AddSettingsPage_StagedInjection(fuelSettingsTreeNode);
            AddSettingsPage_AuxInjection(fuelSettingsTreeNode);
            // Start and warm-up, prime pulse and IAT trim pages come in this order. Moving a call
            // reorders them in the tree.
            AddSettingsPage_FuelStartWarmup(fuelSettingsTreeNode);
            AddSettingsPage_FuelPrimePulse(fuelSettingsTreeNode);
            AddSettingsPage_FuelIATTrim(fuelSettingsTreeNode);
            AddSettingsPage_FuelAccEnrich(fuelSettingsTreeNode);
            AddSettingsPage_FuelBaroTrim(fuelSettingsTreeNode);
            // Lambda control comes before fuel adaptation and overrun fuel cut here.
            AddSettingsPage_LambdaCtrlSettings(fuelSettingsTreeNode);
            AddSettingsPage_FuelAdaptation(fuelSettingsTreeNode);
            AddSettingsPage_OverrunFuelCutSettings(fuelSettingsTreeNode);
            AddSettingsPage_FuelEGTCorr(fuelSettingsTreeNode);
            AddSettingsPage_FuelCylinderAdjust(fuelSettingsTreeNode);
            // The virtual fuel tank page sits just before the two fuel pressure pages at the end
            // of the Fuel group.
            AddSettingsPage_VirtualFuelTank(fuelSettingsTreeNode);
            // Fuel pressure pages are one-based: the indexes 1 and 2 here give two pages. Passing
            // 0 would not match the numbering these two calls use.
            AddSettingsPage_FuelPressure(fuelSettingsTreeNode, 1);
            AddSettingsPage_FuelPressure(fuelSettingsTreeNode, 2);

            // Add ignition settings pages
            TreeNodeExt ignitionSettingsTreeNode = new TreeNodeExt("Ignition");
            // Ignition uses the "ign" key for both icon states.
            ignitionSettingsTreeNode.ImageKey = "ign";
            ignitionSettingsTreeNode.SelectedImageKey = "ign";
            AddMainSettingsNode(ignitionSettingsTreeNode);
            // General ignition settings come first, then angle correction, idle lock, split and
            // per-cylinder adjustment.
            AddSettingsPage_IgnSettings(ignitionSettingsTreeNode);
            AddSettingsPage_IgnAngleCorr(ignitionSettingsTreeNode);
            AddSettingsPage_IgnIdleLock(ignitionSettingsTreeNode);
            AddSettingsPage_IgnitionSplitSettings(ignitionSettingsTreeNode);
            AddSettingsPage_IgnCylinderAdjust(ignitionSettingsTreeNode);
            // The three knock pages are added last under Ignition, in the order control,
            // threshold, retard.
            AddSettingsPage_KnockCtrlSettings(ignitionSettingsTreeNode);
            AddSettingsPage_KnockThresholdSettings(ignitionSettingsTreeNode);
            AddSettingsPage_KnockRetardSettings(ignitionSettingsTreeNode);

            // Add idle control settings pages
            TreeNodeExt idleSettingsTreeNode = new TreeNodeExt("Idle control");
            // Idle control is handed to AddMainSettingsNode without any image key being set here.
            // The same goes for DCT, DSG, VVT, Motorsport, Nitrous, E-Throttle, Transmission
            // control, Speed/Gear, CAN Bus, PDM and Advanced, unlike the groups that set ImageKey.
            AddMainSettingsNode(idleSettingsTreeNode);
            // The idle settings page is added before the idle control RPM page.
            AddSettingsPage_IdleSettings(idleSettingsTreeNode);
            AddSettingsPage_IdleCtrlRPM(idleSettingsTreeNode);

            // Add Powertrain settings pages

            //DCT
            TreeNodeExt DCTSettingsTreeNode = new TreeNodeExt("DCT");
            // The DCT group node is handed over and filled with its two pages before its hide
            // handler is built. The handler therefore receives a node that already holds its
            // pages.
            AddMainSettingsNode(DCTSettingsTreeNode);
            // The settings page comes before the control page, matching the order used for DSG
            // below.
            AddSettingsPage_DCTSettings(DCTSettingsTreeNode);
            AddSettingsPage_DCTControl(DCTSettingsTreeNode);

            // Ties the DCT group's visibility to the listed CAN protocol values. The node
            // collection passed in must be the collection that holds the node, here the tree root,
            // because this group was added at the top level.
            TabPageHideHandler tabPageHidehandlerDCT = new TabPageHideHandler(treeView_ECUTuning.Nodes, DCTSettingsTreeNode);
            // Each AddSettingDependency call adds one more setting and value tied to this group.
            // Two Powertrain protocol values and one OEM protocol value are registered here.
            tabPageHidehandlerDCT.AddSettingDependency(this.settingsHandler["CAN Protocol Powertrain"], (int)CanProtocols.Powertrain.BMW_E92_DCT);
            // This second call on the same Powertrain setting adds another value to the list tied
            // to the DCT group.
            tabPageHidehandlerDCT.AddSettingDependency(this.settingsHandler["CAN Protocol Powertrain"], (int)CanProtocols.Powertrain.BMW_M4_DCT);
            // This dependency reads a different setting, the OEM protocol, rather than the
            // Powertrain protocol. One handler can therefore watch more than one setting.
            tabPageHidehandlerDCT.AddSettingDependency(this.settingsHandler["CAN Protocol OEM"], (int)CanProtocols.OEM.BMW_E90_M3_MSS60);

            //DSG
            TreeNodeExt DSGSettingsTreeNode = new TreeNodeExt("DSG");
            // DSG follows the same pattern as DCT: hand the node over, add its pages, then build a
            // hide handler on the tree root collection.
            AddMainSettingsNode(DSGSettingsTreeNode);
            // DSG settings come first and DSG control second, as for DCT.
            AddSettingsPage_DSGSettings(DSGSettingsTreeNode);
            AddSettingsPage_DSGControl(DSGSettingsTreeNode);

            // The DSG group depends on a single Powertrain protocol value.
            TabPageHideHandler tabPageHidehandlerDSG = new TabPageHideHandler(treeView_ECUTuning.Nodes, DSGSettingsTreeNode);
            // Only this one Powertrain protocol value is registered for DSG. No OEM protocol
            // dependency is added to this handler.
            tabPageHidehandlerDSG.AddSettingDependency(this.settingsHandler["CAN Protocol Powertrain"], (int)CanProtocols.Powertrain.VW_DSG_DQ250_GOLF5_GTI);

            //VVTControlSettingsTreeNode
            TreeNodeExt VVTControlSettingsTreeNode = new TreeNodeExt("VVT");
            // The VVT group holds the cam position page, four control pages and two tuning table
            // pages.
            AddMainSettingsNode(VVTControlSettingsTreeNode);
            // The cam position page is added before the per-cam control pages, so it appears first
            // in the group.
            AddSettingsPage_VVTCamPos(VVTControlSettingsTreeNode);
            // VVT control pages are one-based. Each call passes its tree label explicitly, in the
            // order intake cam 1, exhaust cam 1, intake cam 2, exhaust cam 2 for indexes 1 to 4.
            AddSettingsPage_VVTCtrl(VVTControlSettingsTreeNode, 1, "VVT control intake cam 1");
            AddSettingsPage_VVTCtrl(VVTControlSettingsTreeNode, 2, "VVT control exhaust cam 1");
            AddSettingsPage_VVTCtrl(VVTControlSettingsTreeNode, 3, "VVT control intake cam 2");
            AddSettingsPage_VVTCtrl(VVTControlSettingsTreeNode, 4, "VVT control exhaust cam 2");

            // These two pages use AddTuningPage_ rather than AddSettingsPage_, but they are still
            // added under the VVT settings group, after the four control pages.
            AddTuningPage_VVT_IN_Table(VVTControlSettingsTreeNode);
            AddTuningPage_VVT_EX_Table(VVTControlSettingsTreeNode);

            // The VVT hide handler is built after all seven VVT pages, including the two table
            // pages, have been added.
            TabPageHideHandler tabPageHidehandlerVVT = new TabPageHideHandler(treeView_ECUTuning.Nodes, VVTControlSettingsTreeNode);
            // The numbers are pin function codes, not pin numbers. Each of the four cams has two
            // output functions, which gives eight codes.
            tabPageHidehandlerVVT.AddSettingDependency(allOutputPinsSettingsList, 35, 36, 31, 32, 37, 38, 33, 34); // VVT outputs each cam
            
            // These are DIN pin function codes for the VVT group, given as a separate dependency
            // on the digital input list.
            tabPageHidehandlerVVT.AddSettingDependency(allDINPinsSettingsList, 53, 55, 52, 54); 

            // Add sports settings pages
            TreeNodeExt sportsSettingsTreeNode = new TreeNodeExt("Motorsport");
            // Motorsport holds seven direct pages and one sub group, Sequential gearbox, which is
            // attached after those pages.
            AddMainSettingsNode(sportsSettingsTreeNode);
            // Antilag, launch control and rolling launch control come first in the Motorsport
            // group.
            AddSettingsPage_Antilag(sportsSettingsTreeNode);
            AddSettingsPage_LaunchCtrl(sportsSettingsTreeNode);
            AddSettingsPage_RollingLaunchCtrl(sportsSettingsTreeNode);
            // Upshift cut, downshift cut, throttle blip and torque management follow in this
            // order.
            AddSettingsPage_Shiftcut(sportsSettingsTreeNode);
            AddSettingsPage_DownShiftcut(sportsSettingsTreeNode);
            AddSettingsPage_ThrottleBlip(sportsSettingsTreeNode);
            AddSettingsPage_TrqMgm(sportsSettingsTreeNode);

            //Sequential
            TreeNode sequentialSettingsTreeNode = new TreeNode("Sequential gearbox");
            // The sequential node is a plain TreeNode that only has its display text set, and it
            // is never passed to AddMainSettingsNode. Its four lockout and shift pages are added
            // to it before the node is attached.
            AddSettingsPage_UpshiftLockout(sequentialSettingsTreeNode);
            AddSettingsPage_DownshiftLockout(sequentialSettingsTreeNode);
            AddSettingsPage_SeqTransUpshiftSettings(sequentialSettingsTreeNode);
            AddSettingsPage_SeqTransDownshiftSettings(sequentialSettingsTreeNode);
            // The node is attached to Motorsport after all Motorsport pages have been added, so it
            // follows the torque management page.
            sportsSettingsTreeNode.Nodes.Add(sequentialSettingsTreeNode);

            // The hide handler gets sportsSettingsTreeNode.Nodes, not the tree root, because this
            // node lives under Motorsport. Passing the wrong collection would point the handler at
            // a collection that does not hold this node.
            TabPageHideHandler tabPageHidehandlerSeq = new TabPageHideHandler(sportsSettingsTreeNode.Nodes, sequentialSettingsTreeNode);
            tabPageHidehandlerSeq.AddSettingDependency(allOutputPinsSettingsList, 139, 168); // Paddle upshift and downshift output
            tabPageHidehandlerSeq.AddSettingDependency(allDINPinsSettingsList, 28, 29); // Paddle upshift and downshift switches

            //Nitrous
            TreeNodeExt NitrousSettingsTreeNode = new TreeNodeExt("Nitrous");
            // Nitrous gets three general pages and six stage pages, then a hide handler on the
            // tree root collection.
            AddMainSettingsNode(NitrousSettingsTreeNode);
            // The main page comes first, followed by protection and timer pages.
            AddSettingsPage_N2OMain(NitrousSettingsTreeNode);
            AddSettingsPage_N2OProtection(NitrousSettingsTreeNode);
            AddSettingsPage_N2OTimer(NitrousSettingsTreeNode);
            // Stage pages are one-based: indexes 1 to 6 give six stage pages, in increasing order.
            AddSettingsPage_N2OStage(NitrousSettingsTreeNode, 1);
            AddSettingsPage_N2OStage(NitrousSettingsTreeNode, 2);
            AddSettingsPage_N2OStage(NitrousSettingsTreeNode, 3);
            AddSettingsPage_N2OStage(NitrousSettingsTreeNode, 4);
            AddSettingsPage_N2OStage(NitrousSettingsTreeNode, 5);
            AddSettingsPage_N2OStage(NitrousSettingsTreeNode, 6);

            // Nitrous depends on both output codes and a DIN arm-switch code. These are pin
            // function codes, as with VVT.
            TabPageHideHandler tabPageHidehandlerN2O = new TabPageHideHandler(treeView_ECUTuning.Nodes, NitrousSettingsTreeNode);
            tabPageHidehandlerN2O.AddSettingDependency(allOutputPinsSettingsList, 136, 137); // N2O valve outputs
            tabPageHidehandlerN2O.AddSettingDependency(allDINPinsSettingsList, 31); // Arm switch input

            TreeNodeExt etcSettingsTreeNode = new TreeNodeExt("E-Throttle");
            // E-Throttle gets five pages and then a hide handler that depends only on output
            // function codes.
            AddMainSettingsNode(etcSettingsTreeNode);
            // Throttle control, pedal and position pages come first, then the pedal-to-throttle
            // table and cruise control.
            AddSettingsPage_ThrottleCtrl(etcSettingsTreeNode);
            AddSettingsPage_ThrottlePedal(etcSettingsTreeNode);
            AddSettingsPage_ThrottlePosition(etcSettingsTreeNode);
            AddSettingsPage_PedalToThrottleTable(etcSettingsTreeNode);
            AddSettingsPage_CruiseControl(etcSettingsTreeNode);

            TabPageHideHandler tabPageHidehandlerETC = new TabPageHideHandler(treeView_ECUTuning.Nodes, etcSettingsTreeNode);
            // There are four throttle motor output function codes, given in pairs.
            tabPageHidehandlerETC.AddSettingDependency(allOutputPinsSettingsList, 158, 175, 159, 176); //Throttle motor outputs

            // Add transmission control settings pages
            TreeNodeExt transmissionControlSettingsTreeNode = new TreeNodeExt("Transmission control");
            // Transmission control holds seven automatic transmission pages.
            AddMainSettingsNode(transmissionControlSettingsTreeNode);
            // The general page comes first. The two shift point pages and the RPM shift page
            // follow in that order.
            AddSettingsPage_AutoTrans_General(transmissionControlSettingsTreeNode);
            AddSettingsPage_AutoTrans_ShiftPoints(transmissionControlSettingsTreeNode);
            AddSettingsPage_AutoTrans_ShiftPoints2(transmissionControlSettingsTreeNode);
            AddSettingsPage_AutoTrans_RPMShift(transmissionControlSettingsTreeNode);
            // Line pressure, lockup and accumulator pages close the group, before its hide handler
            // is built.
            AddSettingsPage_AutoTrans_LinePressure(transmissionControlSettingsTreeNode);
            AddSettingsPage_AutoTrans_Lockup(transmissionControlSettingsTreeNode);
            AddSettingsPage_AutoTrans_Accumulator(transmissionControlSettingsTreeNode);

            // Like the other top-level group handlers, this one is given the tree root collection
            // because the group sits at the top level.
            TabPageHideHandler tabPageHidehandlerATCTRL = new TabPageHideHandler(treeView_ECUTuning.Nodes, transmissionControlSettingsTreeNode);
            // The transmission control group is tied only to output function codes.
            tabPageHidehandlerATCTRL.AddSettingDependency(allOutputPinsSettingsList, 170, 171, 172, 174, 203, 173); //Shift solenoid outputs

            TreeNodeExt speedGearSettingsTreeNode = new TreeNodeExt("Speed/Gear");
            // Speed/Gear has no hide handler in this method, so nothing here ties its visibility
            // to a setting.
            AddMainSettingsNode(speedGearSettingsTreeNode);
            // General speed and gear settings come first, then wheel setup.
            AddSettingsPage_SpeedGearSettings(speedGearSettingsTreeNode);
            AddSettingsPage_WheelSetup(speedGearSettingsTreeNode);
            // Wheelspeed input pages are zero-based. The six calls with indexes 0 to 5 give six
            // pages.
            AddSettingsPage_WheelspeedInputSettings(speedGearSettingsTreeNode, 0);
            AddSettingsPage_WheelspeedInputSettings(speedGearSettingsTreeNode, 1);
            AddSettingsPage_WheelspeedInputSettings(speedGearSettingsTreeNode, 2);
            AddSettingsPage_WheelspeedInputSettings(speedGearSettingsTreeNode, 3);
            AddSettingsPage_WheelspeedInputSettings(speedGearSettingsTreeNode, 4);
            AddSettingsPage_WheelspeedInputSettings(speedGearSettingsTreeNode, 5);
            // The wheel speed sensor setup page follows the six input pages.
            AddSettingsPage_WheelSpeedSensorSetup(speedGearSettingsTreeNode);

            // Speed limiter, odometer and distance counter, and the two traction pages complete
            // the group.
            AddSettingsPage_SpeedLimiterSetup(speedGearSettingsTreeNode);
            AddSettingsPage_OdometerDistanceCounter(speedGearSettingsTreeNode);
            AddSettingsPage_TracSetup(speedGearSettingsTreeNode);
            AddSettingsPage_TracSlipTargetSettings(speedGearSettingsTreeNode);

            //CANbus
            TreeNodeExt CanBusSettingsTreeNode = new TreeNodeExt("CAN Bus");
            // CAN Bus holds three direct pages plus the Tools, Inputs and Outputs sub nodes, the
            // keypad node, keypad setup and lambda setup.
            AddMainSettingsNode(CanBusSettingsTreeNode);
            // General CAN settings come first, followed by the OBD settings and OBD input pages.
            AddSettingsPage_CANBusSettings(CanBusSettingsTreeNode);
            AddSettingsPage_OBDSettings(CanBusSettingsTreeNode);
            AddSettingsPage_OBDInputSettings(CanBusSettingsTreeNode);

            //Tools
            TreeNode CANToolsSettingsTreeNode = new TreeNode();
            // Name, Text and Tag are all set to the same string for hand-made sub nodes. Other
            // code may look a node up by any of these three, so keep them in step when renaming.
            CANToolsSettingsTreeNode.Name = "CAN Tools";
            // Text is what the tree view displays. Name is the key used by TreeNodeCollection
            // lookups such as Find, ContainsKey and the string indexer. Tag is an arbitrary object
            // that is only meaningful to code that reads it.
            CANToolsSettingsTreeNode.Text = "CAN Tools";
            CANToolsSettingsTreeNode.Tag = "CAN Tools";
            // The Tools node is attached to CAN Bus after the three direct CAN Bus pages, so it
            // follows them in the tree.
            CanBusSettingsTreeNode.Nodes.Add(CANToolsSettingsTreeNode);

            // The analyzer page is the first child under CAN Tools.
            AddSettingsPage_CANAnalyzer(CANToolsSettingsTreeNode);
            // The test output pages take an index from 0. Four calls give pages 0 to 3.
            AddSettingsPage_CANTestOutut(CANToolsSettingsTreeNode, 0);
            AddSettingsPage_CANTestOutut(CANToolsSettingsTreeNode, 1);
            AddSettingsPage_CANTestOutut(CANToolsSettingsTreeNode, 2);
            AddSettingsPage_CANTestOutut(CANToolsSettingsTreeNode, 3);

            //Inputs
            TreeNode CANInputsSettingsTreeNode = new TreeNode();
            // The CAN Inputs node uses the same string for Name, Text and Tag. The PDM CAN inputs
            // node later keeps this Tag but changes its Name and Text.
            CANInputsSettingsTreeNode.Name = "CAN Inputs";
            CANInputsSettingsTreeNode.Text = "CAN Inputs";
            CANInputsSettingsTreeNode.Tag = "CAN Inputs";
            // The CAN Inputs node is attached before its pages are added, whereas the sequential
            // gearbox node was attached after its pages.
            CanBusSettingsTreeNode.Nodes.Add(CANInputsSettingsTreeNode);

            // The main ECU gets 36 CAN user input pages, numbered 0 to 35. The PDM further down
            // gets 12.
            for (int i = 0; i < 36; i++)
                AddSettingsPage_CANUserInputValue(CANInputsSettingsTreeNode, FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, i);

            // CAN input names are handled after their pages are created. DIN, math, ROC and timer
            // names are handled before their pages.
            CANUserInputHandleNames();

            //Outputs
            TreeNode CANOutputsSettingsTreeNode = new TreeNode();
            // The CAN Outputs node follows the same Name, Text and Tag pattern as CAN Tools and
            // CAN Inputs.
            CANOutputsSettingsTreeNode.Name = "CAN Outputs";
            CANOutputsSettingsTreeNode.Text = "CAN Outputs";
            CANOutputsSettingsTreeNode.Tag = "CAN Outputs";
            // The node is attached to CAN Bus after the input pages and the input name handling.
            CanBusSettingsTreeNode.Nodes.Add(CANOutputsSettingsTreeNode);

            // The main ECU has 10 CAN user output pages, numbered 0 to 9. The PDM has 6.
            for (int i = 0; i < 10; i++)
                AddSettingsPage_CANUserOututValue(CANOutputsSettingsTreeNode, FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, i);

            //Keypad
            TreeNode CANkeypadTN = AddSettingsPage_CANKeypadGeneral(CanBusSettingsTreeNode, FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU);
            // There are 15 keypad button pages, numbered 0 to 14, for the main ECU.
            for (int i = 0; i < 15; i++)
            {
                // AddSettingsPage_CANKeypadGeneral returns the node its button pages are added
                // under. The main ECU and the PDM both use this pair of calls and differ only in
                // the controller id passed.
                AddSettingsPage_CANKeypadButton(CANkeypadTN, FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, i);
            }

            // Keypad setup is added directly under CAN Bus, not under the node returned for the
            // keypad buttons.
            AddSettingsPage_CANKeypadSetup(CanBusSettingsTreeNode);

            //For lambda2 on CAN
            AddSettingsPage_CANLambdaSetup(CanBusSettingsTreeNode);

            // Live values are looked up by their exact display name. A renamed live value breaks
            // this lookup.
            RtItemHideHandler wheelSpeedRrlHidehandler = new RtItemHideHandler(this.realtimeDataHandler, this.realtimeDataHandler["Wheelspeed Rear Left"].Index);
            // Each wheel-speed value depends on one DIN code (121 to 124), one AIN class code (220
            // to 223), and the OEM and Powertrain protocol flags for front or rear speed.
            wheelSpeedRrlHidehandler.AddSettingDependency(allDINPinsSettingsList, 121);
            // Here the protocol value is passed without an int cast. That form takes an
            // EnableRTdata flag, unlike the (int) protocol values used for page handlers.
            wheelSpeedRrlHidehandler.AddSettingDependency(this.settingsHandler["CAN Protocol OEM"], CanProtocols.OEM.EnableRTdata.WheelSpeedRear);
            // The Powertrain protocol flag for rear wheel speed is registered alongside the OEM
            // flag on the same handler.
            wheelSpeedRrlHidehandler.AddSettingDependency(this.settingsHandler["CAN Protocol Powertrain"], CanProtocols.Powertrain.EnableRTdata.WheelSpeedRear);
            // The AIN class list is the last dependency for rear left, after the DIN and both
            // protocol dependencies.
            wheelSpeedRrlHidehandler.AddSettingDependency(allAINClassSettingsList, 220);

            // Rear right uses DIN code 122 and AIN class code 221. These follow the rear left
            // codes 121 and 220.
            RtItemHideHandler wheelSpeedRrrHidehandler = new RtItemHideHandler(this.realtimeDataHandler, this.realtimeDataHandler["Wheelspeed Rear Right"].Index);
            // Rear right repeats the rear left setup with the next DIN code. Both protocol
            // dependencies use the same rear flag as rear left.
            wheelSpeedRrrHidehandler.AddSettingDependency(allDINPinsSettingsList, 122);
            wheelSpeedRrrHidehandler.AddSettingDependency(this.settingsHandler["CAN Protocol OEM"], CanProtocols.OEM.EnableRTdata.WheelSpeedRear);
            wheelSpeedRrrHidehandler.AddSettingDependency(this.settingsHandler["CAN Protocol Powertrain"], CanProtocols.Powertrain.EnableRTdata.WheelSpeedRear);
            wheelSpeedRrrHidehandler.AddSettingDependency(allAINClassSettingsList, 221);

            // Front left uses DIN code 123 and AIN class code 222.
            RtItemHideHandler wheelSpeedFrlHidehandler = new RtItemHideHandler(this.realtimeDataHandler, this.realtimeDataHandler["Wheelspeed Front Left"].Index);
            wheelSpeedFrlHidehandler.AddSettingDependency(allDINPinsSettingsList, 123);
            // The front wheels use the WheelSpeedFront protocol flags, while the two rear handlers
            // use WheelSpeedRear.
            wheelSpeedFrlHidehandler.AddSettingDependency(this.settingsHandler["CAN Protocol OEM"], CanProtocols.OEM.EnableRTdata.WheelSpeedFront);
            wheelSpeedFrlHidehandler.AddSettingDependency(this.settingsHandler["CAN Protocol Powertrain"], CanProtocols.Powertrain.EnableRTdata.WheelSpeedFront);
            wheelSpeedFrlHidehandler.AddSettingDependency(allAINClassSettingsList, 222);

            // Front right uses DIN code 124 and AIN class code 223.
            RtItemHideHandler wheelSpeedFrrHidehandler = new RtItemHideHandler(this.realtimeDataHandler, this.realtimeDataHandler["Wheelspeed Front Right"].Index);
            // Front right is the last of the four per-wheel handlers. Its DIN code 124 is the
            // highest of the four.
            wheelSpeedFrrHidehandler.AddSettingDependency(allDINPinsSettingsList, 124);
            wheelSpeedFrrHidehandler.AddSettingDependency(this.settingsHandler["CAN Protocol OEM"], CanProtocols.OEM.EnableRTdata.WheelSpeedFront);
            wheelSpeedFrrHidehandler.AddSettingDependency(this.settingsHandler["CAN Protocol Powertrain"], CanProtocols.Powertrain.EnableRTdata.WheelSpeedFront);
            wheelSpeedFrrHidehandler.AddSettingDependency(allAINClassSettingsList, 223);

            // Transmission input RPM can come from DIN code 125, AIN class code 224, or the input
            // shaft calculation being enabled (value 1). It has no CAN protocol dependency.
            RtItemHideHandler transmissionRpmHidehandler = new RtItemHideHandler(this.realtimeDataHandler, this.realtimeDataHandler["Transmission Input RPM"].Index);
            // Transmission input RPM is built on the same DIN and AIN class lists as the wheel
            // speeds, but with code 125 and class code 224.
            transmissionRpmHidehandler.AddSettingDependency(allDINPinsSettingsList, 125);
            transmissionRpmHidehandler.AddSettingDependency(allAINClassSettingsList, 224);
            // This dependency reads a single named setting rather than a list, with the value 1
            // passed directly.
            transmissionRpmHidehandler.AddSettingDependency(this.settingsHandler["InputShaftCalc Enable"], 1);

            // Values derived from wheel speeds list every wheel-speed DIN code (121 to 126) and
            // AIN class code (220 to 227), plus the matching protocol flags. If a new wheel-speed
            // source is added, it has to be added to each of these blocks.
            RtItemHideHandler driveshaftRpmHidehandler = new RtItemHideHandler(this.realtimeDataHandler, this.realtimeDataHandler["Driveshaft RPM"].Index);
            // Driveshaft RPM registers the two protocol flags first, then the DIN and AIN class
            // lists.
            driveshaftRpmHidehandler.AddSettingDependency(this.settingsHandler["CAN Protocol OEM"], CanProtocols.OEM.EnableRTdata.DriveShaft);
            driveshaftRpmHidehandler.AddSettingDependency(this.settingsHandler["CAN Protocol Powertrain"], CanProtocols.Powertrain.EnableRTdata.DriveShaft);
            // The DIN codes here cover 121 to 126, which includes 125 (used above for transmission
            // input RPM) and 126, so the set is wider than the four wheels.
            driveshaftRpmHidehandler.AddSettingDependency(allDINPinsSettingsList, 121, 122, 123, 124,125, 126);
            driveshaftRpmHidehandler.AddSettingDependency(allAINClassSettingsList, 220, 221, 222, 223, 224, 225, 226,227);

            // Undriven wheel average speed uses the same DIN and AIN class code sets as driveshaft
            // RPM, with its own protocol flag.
            RtItemHideHandler wheelUndrivenSpdHidehandler = new RtItemHideHandler(this.realtimeDataHandler, this.realtimeDataHandler["Undriven wheels avg spd"].Index);
            wheelUndrivenSpdHidehandler.AddSettingDependency(this.settingsHandler["CAN Protocol OEM"], CanProtocols.OEM.EnableRTdata.UndrivenWheelSpeed);
            wheelUndrivenSpdHidehandler.AddSettingDependency(this.settingsHandler["CAN Protocol Powertrain"], CanProtocols.Powertrain.EnableRTdata.UndrivenWheelSpeed);
            wheelUndrivenSpdHidehandler.AddSettingDependency(allDINPinsSettingsList, 121, 122, 123, 124, 125, 126);
            wheelUndrivenSpdHidehandler.AddSettingDependency(allAINClassSettingsList, 220, 221, 222, 223, 224, 225, 226, 227);

            // Driven wheel average speed repeats the same pattern with the DrivenWheelSpeed flags.
            RtItemHideHandler wheelDrivenSpdHidehandler = new RtItemHideHandler(this.realtimeDataHandler, this.realtimeDataHandler["Driven wheels avg spd"].Index);
            wheelDrivenSpdHidehandler.AddSettingDependency(this.settingsHandler["CAN Protocol OEM"], CanProtocols.OEM.EnableRTdata.DrivenWheelSpeed);
            wheelDrivenSpdHidehandler.AddSettingDependency(this.settingsHandler["CAN Protocol Powertrain"], CanProtocols.Powertrain.EnableRTdata.DrivenWheelSpeed);
            wheelDrivenSpdHidehandler.AddSettingDependency(allDINPinsSettingsList, 121, 122, 123, 124, 125, 126);
            wheelDrivenSpdHidehandler.AddSettingDependency(allAINClassSettingsList, 220, 221, 222, 223, 224, 225, 226, 227);

            //Odometer as canbus and pulses
            RtItemHideHandler odometerHidehandler = new RtItemHideHandler(this.realtimeDataHandler, this.realtimeDataHandler["Odometer"].Index);
            // The odometer uses the Odometer protocol flags together with the full DIN and AIN
            // class code sets.
            odometerHidehandler.AddSettingDependency(this.settingsHandler["CAN Protocol OEM"], CanProtocols.OEM.EnableRTdata.Odometer);
            odometerHidehandler.AddSettingDependency(this.settingsHandler["CAN Protocol Powertrain"], CanProtocols.Powertrain.EnableRTdata.Odometer);
            odometerHidehandler.AddSettingDependency(allDINPinsSettingsList, 121, 122, 123, 124, 125, 126);
            odometerHidehandler.AddSettingDependency(allAINClassSettingsList, 220, 221, 222, 223, 224, 225, 226, 227);

            // The distance counter uses the DistanceCounters flags and the same code sets as the
            // odometer.
            RtItemHideHandler distanceCounterHidehandler = new RtItemHideHandler(this.realtimeDataHandler, this.realtimeDataHandler["Distance counter"].Index);
            distanceCounterHidehandler.AddSettingDependency(this.settingsHandler["CAN Protocol OEM"], CanProtocols.OEM.EnableRTdata.DistanceCounters);
            distanceCounterHidehandler.AddSettingDependency(this.settingsHandler["CAN Protocol Powertrain"], CanProtocols.Powertrain.EnableRTdata.DistanceCounters);
            distanceCounterHidehandler.AddSettingDependency(allDINPinsSettingsList, 121, 122, 123, 124, 125, 126);
            distanceCounterHidehandler.AddSettingDependency(allAINClassSettingsList, 220, 221, 222, 223, 224, 225, 226, 227);

            // Wheel slip uses the WheelSlip flags with the full DIN and AIN class code sets.
            RtItemHideHandler wheelslipHidehandler = new RtItemHideHandler(this.realtimeDataHandler, this.realtimeDataHandler["Wheel slip"].Index);
            wheelslipHidehandler.AddSettingDependency(this.settingsHandler["CAN Protocol OEM"], CanProtocols.OEM.EnableRTdata.WheelSlip);
            wheelslipHidehandler.AddSettingDependency(this.settingsHandler["CAN Protocol Powertrain"], CanProtocols.Powertrain.EnableRTdata.WheelSlip);
            wheelslipHidehandler.AddSettingDependency(allDINPinsSettingsList, 121, 122, 123, 124, 125, 126);
            wheelslipHidehandler.AddSettingDependency(allAINClassSettingsList, 220, 221, 222, 223, 224, 225, 226, 227);

            // Clutch slip depends only on the Powertrain protocol, not on OEM.
            RtItemHideHandler clutchSlipHidehandler = new RtItemHideHandler(this.realtimeDataHandler, this.realtimeDataHandler["Clutch slip"].Index);
            // Only the Powertrain protocol has a ClutchSlip flag registered here. The DIN and AIN
            // class sets match the other derived speed values.
            clutchSlipHidehandler.AddSettingDependency(this.settingsHandler["CAN Protocol Powertrain"], CanProtocols.Powertrain.EnableRTdata.ClutchSlip);
            clutchSlipHidehandler.AddSettingDependency(allDINPinsSettingsList, 121, 122, 123, 124, 125, 126);
            clutchSlipHidehandler.AddSettingDependency(allAINClassSettingsList, 220, 221, 222, 223, 224, 225, 226, 227);

            // Target slip and power limit depend only on traction control being enabled (value 1).
            RtItemHideHandler targetSlipHidehandler = new RtItemHideHandler(this.realtimeDataHandler, this.realtimeDataHandler["Target slip"].Index);
            // Target slip reads the Trac Ctrl Enable setting with the value 1 and has no pin or
            // protocol dependency.
            targetSlipHidehandler.AddSettingDependency(this.settingsHandler["Trac Ctrl Enable"], 1);

            // Power limit uses exactly the same single dependency as target slip.
            RtItemHideHandler powerlimitHidehandler = new RtItemHideHandler(this.realtimeDataHandler, this.realtimeDataHandler["Power limit"].Index);
            powerlimitHidehandler.AddSettingDependency(this.settingsHandler["Trac Ctrl Enable"], 1);

            // Add PDM pages
            TreeNodeExt PDMSettingsTreeNode = new TreeNodeExt("PDM");
            // The PDM group node is handed over before the PDM name handling calls and any PDM
            // page.
            AddMainSettingsNode(PDMSettingsTreeNode);
            // PDM output, DIN, virtual DIN and keypad names are handled before any PDM page is
            // added.
            PDMHandleOutputRTNames(); // Handle output labels
            PDMHandleVDINRTNames(); // Handle DIN labels
            PDMHandleDINRTNames(); // Handle DIN labels
            PDMHandleKeypadRTNames(); // Handle keys
            // This builds the combined PDM input list that the PDM pages added below read. It must
            // stay ahead of them.
            PDMCreateAllInputsList(); //Collects all inputs into one list used in page adding below

            // The version info page is the first PDM page, followed by general setup.
            AddSettingsPage_PDMVersionInfo(PDMSettingsTreeNode);

            // General setup comes before the Outputs and Inputs sub nodes.
            AddSettingsPage_PDMGeneralSetup(PDMSettingsTreeNode);

            //Pdm outputs
            TreeNode PDMOutputsSettingsTreeNode = new TreeNode();
            // For the PDM sub nodes, Tag drops the "PDM " prefix that Name and Text carry. Here
            // Name is "PDM Outputs" but Tag is "Outputs".
            PDMOutputsSettingsTreeNode.Name = "PDM Outputs";
            PDMOutputsSettingsTreeNode.Text = "PDM Outputs";
            PDMOutputsSettingsTreeNode.Tag = "Outputs";
            PDMSettingsTreeNode.Nodes.Add(PDMOutputsSettingsTreeNode);

            // Output functions, fault, default state and type pages are added in that order under
            // PDM Outputs.
            AddSettingsPage_PDMOutputFunctions(PDMOutputsSettingsTreeNode);
            AddSettingsPage_PDMOutputFault(PDMOutputsSettingsTreeNode);
            AddSettingsPage_PDMOutputDefaultStates(PDMOutputsSettingsTreeNode);
            AddSettingsPage_PDMOutputTypes(PDMOutputsSettingsTreeNode);

            //PDM Inputs
            TreeNode PDMInputsSettingsTreeNode = new TreeNode();
            // PDM Inputs follows the same pattern: prefixed Name and Text, short Tag.
            PDMInputsSettingsTreeNode.Name = "PDM Inputs";
            PDMInputsSettingsTreeNode.Text = "PDM Inputs";
            PDMInputsSettingsTreeNode.Tag = "Inputs";
            PDMSettingsTreeNode.Nodes.Add(PDMInputsSettingsTreeNode);

            // PDM DIN pages are one-based: indexes 1 to 7 give seven pages under PDM Inputs.
            AddSettingsPage_PDMDINSettings(PDMInputsSettingsTreeNode, 1);
            AddSettingsPage_PDMDINSettings(PDMInputsSettingsTreeNode, 2);
            AddSettingsPage_PDMDINSettings(PDMInputsSettingsTreeNode, 3);
            AddSettingsPage_PDMDINSettings(PDMInputsSettingsTreeNode, 4);
            AddSettingsPage_PDMDINSettings(PDMInputsSettingsTreeNode, 5);
            AddSettingsPage_PDMDINSettings(PDMInputsSettingsTreeNode, 6);
            AddSettingsPage_PDMDINSettings(PDMInputsSettingsTreeNode, 7);

            // Counter name handling runs after the DIN pages and before the counter pages. The
            // main ECU counters follow the same order with CounterChannelsHandleNames.
            PDMCounterChannelsHandleNames();
            // There are six PDM counter pages, numbered 0 to 5. PDMCounterChannelsHandleNames runs
            // first.
            AddSettingsPage_PDMCountersSettings(PDMSettingsTreeNode, 0);
            // Counter pages go directly under the PDM node, not under PDM Inputs.
            AddSettingsPage_PDMCountersSettings(PDMSettingsTreeNode, 1);
            AddSettingsPage_PDMCountersSettings(PDMSettingsTreeNode, 2);
            AddSettingsPage_PDMCountersSettings(PDMSettingsTreeNode, 3);
            AddSettingsPage_PDMCountersSettings(PDMSettingsTreeNode, 4);
            AddSettingsPage_PDMCountersSettings(PDMSettingsTreeNode, 5);

            // The same keypad method used for the main ECU is called with Pdm1, and the returned
            // node becomes the parent of the PDM keypad button pages.
            TreeNode PDMkeypadTN = AddSettingsPage_CANKeypadGeneral(PDMSettingsTreeNode, FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1);
            for (int i = 0; i < 15; i++)
            {
                // There are fifteen PDM keypad button pages, indexes 0 to 14, which matches the
                // main ECU keypad loop.
                AddSettingsPage_CANKeypadButton(PDMkeypadTN, FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1, i);
            }

            // PDM GPO control pages 1 to 6 go directly under the PDM node. Pages 7 to 10 go under
            // PDM Advanced > Internal outputs.
            AddSettingsPage_PDMGPOCtrlPage(PDMSettingsTreeNode, 1);
            // PDM GPO control indexes 1 to 6 go here. The same method is called again with 7 to 10
            // for the internal outputs node.
            AddSettingsPage_PDMGPOCtrlPage(PDMSettingsTreeNode, 2);
            AddSettingsPage_PDMGPOCtrlPage(PDMSettingsTreeNode, 3);
            AddSettingsPage_PDMGPOCtrlPage(PDMSettingsTreeNode, 4);
            AddSettingsPage_PDMGPOCtrlPage(PDMSettingsTreeNode, 5);
            AddSettingsPage_PDMGPOCtrlPage(PDMSettingsTreeNode, 6);

            // The wipers, indicators, constant indicators and brake pages follow the GPO control
            // pages directly under PDM.
            AddSettingsPage_PDMWipers(PDMSettingsTreeNode);
            AddSettingsPage_PDMIndicators(PDMSettingsTreeNode);
            AddSettingsPage_PDMConstantIndicators(PDMSettingsTreeNode);
            //Brakelights
            AddSettingsPage_PDMBrakeSettings(PDMSettingsTreeNode);
            //Multiplexer
            AddSettingsPage_SwitchMultiplexer(PDMSettingsTreeNode, FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1, 1);
            // The switch multiplexer method is shared with the Inputs group, where it is called
            // with MAINECU. The controller id decides which device's pages these are, and indexes
            // 1 and 2 give two pages.
            AddSettingsPage_SwitchMultiplexer(PDMSettingsTreeNode, FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1, 2);

            //Advanced will insert stuff to the index list so must be added last!
            TreeNode PDMAdvancedSettingsTreeNode = new TreeNode();
            // PDM Advanced is attached to the PDM node after all the direct PDM pages above.
            PDMAdvancedSettingsTreeNode.Name = "PDM Advanced";
            PDMAdvancedSettingsTreeNode.Text = "PDM Advanced";
            PDMAdvancedSettingsTreeNode.Tag = "Advanced";
            // The Advanced node is attached before its own sub nodes are built and added to it.
            PDMSettingsTreeNode.Nodes.Add(PDMAdvancedSettingsTreeNode);

            // Internal outputs
            TreeNode PDMInternalOutputsSubSubSettingsTreeNode = new TreeNode();
            // The internal outputs sub node keeps the Tag "Internal outputs", the same Tag as the
            // main ECU internal outputs node. A lookup by Tag alone cannot tell the two apart,
            // while Name can.
            PDMInternalOutputsSubSubSettingsTreeNode.Name = "PDM Internal outputs";
            PDMInternalOutputsSubSubSettingsTreeNode.Text = "PDM Internal outputs";
            PDMInternalOutputsSubSubSettingsTreeNode.Tag = "Internal outputs";
            PDMAdvancedSettingsTreeNode.Nodes.Add(PDMInternalOutputsSubSubSettingsTreeNode);

            // Internal GPO control pages 7 to 10 continue the PDM numbering after 1 to 6.
            AddSettingsPage_PDMGPOCtrlPage(PDMInternalOutputsSubSubSettingsTreeNode, 7);
            AddSettingsPage_PDMGPOCtrlPage(PDMInternalOutputsSubSubSettingsTreeNode, 8);
            AddSettingsPage_PDMGPOCtrlPage(PDMInternalOutputsSubSubSettingsTreeNode, 9);
            AddSettingsPage_PDMGPOCtrlPage(PDMInternalOutputsSubSubSettingsTreeNode, 10);

            //Canbus
            TreeNode PDMCANInputsSubSubSettingsTreeNode = new TreeNode();
            // The Tag "CAN Inputs" is also used by the main ECU CAN Inputs node. The Name "PDM CAN
            // Inputs" is what distinguishes them.
            PDMCANInputsSubSubSettingsTreeNode.Name = "PDM CAN Inputs";
            PDMCANInputsSubSubSettingsTreeNode.Text = "PDM CAN Inputs";
            PDMCANInputsSubSubSettingsTreeNode.Tag = "CAN Inputs";
            PDMAdvancedSettingsTreeNode.Nodes.Add(PDMCANInputsSubSubSettingsTreeNode);

            // The PDM gets CAN user input pages 0 to 11 from the same method as the main ECU, told
            // apart by the Pdm1 controller id.
            for (int i = 0; i < 12; i++)
                AddSettingsPage_CANUserInputValue(PDMCANInputsSubSubSettingsTreeNode, FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1, i);

            //Outputs
            TreeNode PDMCANOutputsSubSubSettingsTreeNode = new TreeNode();
            // As with inputs, the Tag "CAN Outputs" is shared with the main ECU node, while Name
            // differs.
            PDMCANOutputsSubSubSettingsTreeNode.Name = "PDM CAN Outputs";
            PDMCANOutputsSubSubSettingsTreeNode.Text = "PDM CAN Outputs";
            PDMCANOutputsSubSubSettingsTreeNode.Tag = "CAN Outputs";
            PDMAdvancedSettingsTreeNode.Nodes.Add(PDMCANOutputsSubSubSettingsTreeNode);

            // The PDM CAN user output pages are indexes 0 to 5, created by the same method as the
            // main ECU outputs.
            for (int i = 0; i < 6; i++)
                AddSettingsPage_CANUserOututValue(PDMCANOutputsSubSubSettingsTreeNode, FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1, i);

            //Bitbuilder
            TreeNode PDMBitBuilderSubSubSettingsTreeNode = new TreeNode();
            // The Tag "Bit Builder channels" matches the main ECU bit builder node, which later
            // also uses it as its Name.
            PDMBitBuilderSubSubSettingsTreeNode.Name = "PDM Bit Builder channels";
            PDMBitBuilderSubSubSettingsTreeNode.Text = "PDM Bit Builder channels";
            PDMBitBuilderSubSubSettingsTreeNode.Tag = "Bit Builder channels";
            PDMAdvancedSettingsTreeNode.Nodes.Add(PDMBitBuilderSubSubSettingsTreeNode);

            // PDM bit builder pages use AddSettingsPage_PDMBitBuilder with indexes 0 to 5. The
            // main ECU uses a different method, AddSettingsPage_BitBuilder, with indexes 0 to 2.
            for (int i = 0; i < 6; i++)
                AddSettingsPage_PDMBitBuilder(PDMBitBuilderSubSubSettingsTreeNode, i);

            // PDM CEL codes are added after the Advanced subtree, so they show last under PDM.
            AddSettingsPage_PDMCELCodes(PDMSettingsTreeNode);

            // The whole PDM group is shown for either of two HaveCAN PDM1 values, PDM1 and
            // PDM1WRONGWAY.
            TabPageHideHandler tabPageHidehandlerPDM = new TabPageHideHandler(treeView_ECUTuning.Nodes, PDMSettingsTreeNode);
            // Both HaveCAN values are passed in one call. The PDM handler is built only after
            // every PDM page and sub node exists.
            tabPageHidehandlerPDM.AddSettingDependency(this.settingsHandler["HaveCAN PDM1"], (int)ECUSettingsHandler.HaveCan.PDM1WRONGWAY, (int)ECUSettingsHandler.HaveCan.PDM1);


            // Add advanced settings pages
            TreeNodeExt advancedSettingsTreeNode = new TreeNodeExt("Advanced");
            // Advanced starts with three direct pages, then the user tables, virtual DIN pins and
            // channel sub nodes.
            AddMainSettingsNode(advancedSettingsTreeNode);
            AddSettingsPage_EngineRuntime(advancedSettingsTreeNode);
            AddSettingsPage_Filters(advancedSettingsTreeNode);
            // Sensor calibration is the last direct page before the User tables sub node.
            AddSettingsPage_SensorCalibration(advancedSettingsTreeNode);

            // User tables
            TreeNode UserTablesSubSettingsTreeNode = new TreeNode();
            // User tables uses the same string for Name, Text and Tag.
            UserTablesSubSettingsTreeNode.Name = "User tables";
            UserTablesSubSettingsTreeNode.Text = "User tables";
            UserTablesSubSettingsTreeNode.Tag = "User tables";
            advancedSettingsTreeNode.Nodes.Add(UserTablesSubSettingsTreeNode);

            // The loop runs from 1 to 20 inclusive, giving 20 user table pages. Their names are
            // handled after all of them exist.
            for (int i = 1; i <= 20; i++)
            {
                // User table pages are one-based, unlike the zero-based math channel and rate of
                // change pages further down.
                AddSettingsPage_UserTableSettings(UserTablesSubSettingsTreeNode, i);
            }

            // Names for the extra user tables are handled only once all twenty pages exist.
            UserExtraTablesHandleNames();

            //Virtual DIN pins
            AddSettingsPage_VirtualDINPinSettings(advancedSettingsTreeNode);

            // Internal outputs
            TreeNode InternalOutputsSubSubSettingsTreeNode = new TreeNode();
            // The main ECU internal outputs node is attached to Advanced before its twelve plus
            // twelve GPO pages are added.
            InternalOutputsSubSubSettingsTreeNode.Name = "Internal outputs";
            InternalOutputsSubSubSettingsTreeNode.Text = "Internal outputs";
            InternalOutputsSubSubSettingsTreeNode.Tag = "Internal outputs";
            advancedSettingsTreeNode.Nodes.Add(InternalOutputsSubSubSettingsTreeNode);
            // Main ECU GPO numbers are split. Numbers 1 to 10 and 23 to 28 are outputs pages,
            // while 11 to 22 and 29 to 40 are internal output pages here.
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 11);
            // These internal GPO pages use the same method as the output GPO pages under Outputs.
            // Only the parent node and index differ.
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 12);
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 13);
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 14);
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 15);
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 16);
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 17);
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 18);
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 19);
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 20);
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 21);
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 22);

            // The second block of internal pages, 29 to 40, follows the first block directly in
            // the tree.
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 29);
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 30);
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 31);
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 32);
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 33);
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 34);
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 35);
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 36);
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 37);
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 38);
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 39);
            AddSettingsPage_GPOCtrlPage(InternalOutputsSubSubSettingsTreeNode, 40);

            // Internal output names and ROC names are handled after the internal output pages
            // exist and before the rate of change pages are added.
            InternalOutputsHandleRTNames();
            // Rate of change names are handled here, before the rate of change node and its pages
            // are created.
            ROCChannelsHandleNames();

            // Rate of Change
            TreeNode RateOfChangeSubSubSettingsTreeNode = new TreeNode();
            // The rate of change node is attached to Advanced after the internal outputs node.
            RateOfChangeSubSubSettingsTreeNode.Name = "Rate of change";
            RateOfChangeSubSubSettingsTreeNode.Text = "Rate of change";
            RateOfChangeSubSubSettingsTreeNode.Tag = "Rate of change";
            advancedSettingsTreeNode.Nodes.Add(RateOfChangeSubSubSettingsTreeNode);
            // There are eight rate of change pages (0 to 7), ten math channel pages (0 to 9), and
            // three bit builder pages (0 to 2).
            for (int i = 0; i < 8; i++)
                AddSettingsPage_RateOfChange(RateOfChangeSubSubSettingsTreeNode, i);

            // Math channel names are handled before their pages, unlike user tables.
            MathChannelsHandleNames();
            // Math channels pages
            TreeNode MathChannelsSubSubSettingsTreeNode = new TreeNode();
            // Math channels follows the rate of change node under Advanced, and its name handling
            // has already run above.
            MathChannelsSubSubSettingsTreeNode.Name = "Math channels";
            MathChannelsSubSubSettingsTreeNode.Text = "Math channels";
            MathChannelsSubSubSettingsTreeNode.Tag = "Math channels";
            advancedSettingsTreeNode.Nodes.Add(MathChannelsSubSubSettingsTreeNode);
            for (int i = 0; i < 10; i++)
                AddSettingsPage_MathChannels(MathChannelsSubSubSettingsTreeNode, i);

            // Bit Builder channels
            TreeNode BitBuilderSubSubSettingsTreeNode = new TreeNode();
            // The Name of this node equals the Tag of the PDM bit builder node, though the two
            // nodes sit in different subtrees.
            BitBuilderSubSubSettingsTreeNode.Name = "Bit Builder channels";
            BitBuilderSubSubSettingsTreeNode.Text = "Bit Builder channels";
            BitBuilderSubSubSettingsTreeNode.Tag = "Bit Builder channels";
            advancedSettingsTreeNode.Nodes.Add(BitBuilderSubSubSettingsTreeNode);
            // Three main ECU bit builder pages, indexes 0 to 2, close the Advanced group.
            for (int i = 0; i < 3; i++)
                AddSettingsPage_BitBuilder(BitBuilderSubSubSettingsTreeNode, i);

            // Add input pages
            TreeNodeExt inputSettingsTreeNode = new TreeNodeExt("Inputs");
            // Inputs uses the "in" key for both icon states.
            inputSettingsTreeNode.ImageKey = "in";
            inputSettingsTreeNode.SelectedImageKey = "in";
            AddMainSettingsNode(inputSettingsTreeNode);

            // Supply, trigger, AIN sensor, O2, EGT and OEM CAN button pages come before the
            // Digital Inputs sub node.
            AddSettingsPage_SupplySettings(inputSettingsTreeNode);
            AddSettingsPage_TriggerInputs(inputSettingsTreeNode);
            AddSettingsPage_AINSensors(inputSettingsTreeNode);
            AddSettingsPage_O2Settings(inputSettingsTreeNode);
            AddSettingsPage_EGTSensorSettings(inputSettingsTreeNode);
            AddSettingsPage_OEMCANButtons(inputSettingsTreeNode);
            //Handle names before page is added
            DINHandleNames();
            // DIN settings (from gen2)
            TreeNode DigitalInputsSubSubSettingsTreeNode = new TreeNode();
            // The Digital Inputs node is attached to Inputs after the six direct input pages and
            // after DINHandleNames has run.
            DigitalInputsSubSubSettingsTreeNode.Name = "Digital Inputs";
            DigitalInputsSubSubSettingsTreeNode.Text = "Digital Inputs";
            DigitalInputsSubSubSettingsTreeNode.Tag = "Digital Inputs";
            inputSettingsTreeNode.Nodes.Add(DigitalInputsSubSubSettingsTreeNode);

            // The last two flags are true only for DIN 1, 2, 4 and 5, the pins marked multiplexed.
            // Dedicated pins pass false, false.
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "DIN 1", DinType.Internal, 1, 1, true, true);    //Multiplexed
            // The label's number matches the fourth argument (DIN 2 passes 2), while the third
            // number does not follow it: DIN 3 passes 21. Keep each pair as written when copying a
            // line.
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "DIN 2", DinType.Internal, 2, 2, true, true);    //Multiplexed            
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "DIN 3", DinType.Internal, 21, 3, false, false);  //dedicated
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "DIN 4", DinType.Internal, 24, 4, true, true);    //Multiplexed
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "DIN 5", DinType.Internal, 25, 5, true, true);    //Multiplexed
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "DIN 6", DinType.Internal, 26, 6, false, false);  //dedicated
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "DIN 7", DinType.Internal, 27, 7, false, false);  //dedicated

            // DIN 8 to 11 use DinType.CanMod, while DIN 1 to 7 use DinType.Internal. Their third
            // numbers run from 30 to 33.
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "DIN 8", DinType.CanMod, 30, 8, false, false);   // From Gen2 - dedicated
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "DIN 9", DinType.CanMod, 31, 9, false, false);   // From Gen2 - dedicated
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "DIN 10", DinType.CanMod, 32, 10, false, false); // From Gen2 - dedicated
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "DIN 11", DinType.CanMod, 33, 11, false, false); // From Gen2 - dedicated

            // Keyin uses the fourth argument 12, continuing after DIN 11, and the third number 34.
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "Keyin", DinType.CanMod, 34, 12, false, false);   // PDM CAN-key input

            // The CAN InMod and CAN Trac entries pass 0 as the fourth argument. The named DINs
            // pass 1 to 12 there.
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "CAN InMod 1", DinType.CanMod, 7, 0, false, false);
            // The four CAN InMod entries pass third numbers 7 to 10 with DinType.CanMod.
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "CAN InMod 2", DinType.CanMod, 8, 0, false, false);
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "CAN InMod 3", DinType.CanMod, 9, 0, false, false);
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "CAN InMod 4", DinType.CanMod, 10, 0, false, false);

            // The six CAN Trac entries use DinType.TracMod and third numbers 11 to 16.
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "CAN Trac 1", DinType.TracMod, 11, 0, false, false);
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "CAN Trac 2", DinType.TracMod, 12, 0, false, false);
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "CAN Trac 3", DinType.TracMod, 13, 0, false, false);
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "CAN Trac 4", DinType.TracMod, 14, 0, false, false);
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "CAN Trac 5", DinType.TracMod, 15, 0, false, false);
            AddSettingsPage_DINPinSettingsNew(DigitalInputsSubSubSettingsTreeNode, "CAN Trac 6", DinType.TracMod, 16, 0, false, false);

            //add page dependency for the ECU versions that use this page
            TabPageHideHandler tabPageHidehandlerDIN = new TabPageHideHandler(inputSettingsTreeNode.Nodes, DigitalInputsSubSubSettingsTreeNode);
            // Version dependencies are a flag mask. The Digital Inputs page is shown for any of
            // the listed ECU types, but the Pulse Inputs page below is shown only for GEN2_RACE.
            tabPageHidehandlerDIN.AddVersionDependency(this.settingsHandler, ECUSettingsHandler.ECUTypes.V1 | ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.STREET | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.SPORT | ECUSettingsHandler.ECUTypes.MINI);

            // Pulse settings (from gen2)
            TreeNode PulseInputsSubSubSettingsTreeNode = new TreeNode();
            // Pulse Inputs sits after Digital Inputs under the Inputs group.
            PulseInputsSubSubSettingsTreeNode.Name = "Pulse Inputs";
            PulseInputsSubSubSettingsTreeNode.Text = "Pulse Inputs";
            PulseInputsSubSubSettingsTreeNode.Tag = "Pulse Inputs";
            // It is attached before its eight pages are added.
            inputSettingsTreeNode.Nodes.Add(PulseInputsSubSubSettingsTreeNode);

            // Pulse 1 and 2 pass true, true. Pulse 3 to 8 pass false, false, following the same
            // split as the DIN pages' last two flags.
            AddSettingsPage_PulsePinSettings(PulseInputsSubSubSettingsTreeNode, "Pulse 1", 1, true, true);
            AddSettingsPage_PulsePinSettings(PulseInputsSubSubSettingsTreeNode, "Pulse 2", 2, true, true);
            AddSettingsPage_PulsePinSettings(PulseInputsSubSubSettingsTreeNode, "Pulse 3", 3, false, false); 
            AddSettingsPage_PulsePinSettings(PulseInputsSubSubSettingsTreeNode, "Pulse 4", 4, false, false);
            AddSettingsPage_PulsePinSettings(PulseInputsSubSubSettingsTreeNode, "Pulse 5", 5, false, false);
            AddSettingsPage_PulsePinSettings(PulseInputsSubSubSettingsTreeNode, "Pulse 6", 6, false, false);  
            AddSettingsPage_PulsePinSettings(PulseInputsSubSubSettingsTreeNode, "Pulse 7", 7, false, false);    
            AddSettingsPage_PulsePinSettings(PulseInputsSubSubSettingsTreeNode, "Pulse 8", 8, false, false);  

            // The hide handler receives inputSettingsTreeNode.Nodes because this node lives under
            // Inputs, as with the Digital Inputs handler.
            TabPageHideHandler tabPageHidehandlerPulse = new TabPageHideHandler(inputSettingsTreeNode.Nodes, PulseInputsSubSubSettingsTreeNode);
            tabPageHidehandlerPulse.AddVersionDependency(this.settingsHandler, ECUSettingsHandler.ECUTypes.GEN2_RACE);

            // AIN live value names are handled before the analog input pages, which look those
            // live values up by name.
            HandleAINRTNames();
            // AIN renames and settings
            TreeNode AINSubSubSettingsTreeNode = new TreeNode();
            // The Analog Inputs node is attached after the pulse handler and after
            // HandleAINRTNames.
            AINSubSubSettingsTreeNode.Name = "Analog Inputs";
            AINSubSubSettingsTreeNode.Text = "Analog Inputs";
            AINSubSubSettingsTreeNode.Tag = "Analog Inputs";
            inputSettingsTreeNode.Nodes.Add(AINSubSubSettingsTreeNode);

            // Each AIN page takes its sensor class, label, group key, channel number, description,
            // and the indexes of its voltage and scaled live values. The "{x}" text is part of the
            // live value's name, so it must match exactly for the lookup.
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "AIN 1 (temp)", "USERAIN", 1, "Analog input 1 (temperature)", realtimeDataHandler["USER AIN1 input voltage"].Index, realtimeDataHandler["User AIN1 {x}"].Index);
            // AIN 1, 2 and 19 to 22 use WIRED_TEMP, while AIN 3 to 18 use WIRED_05V. The voltage
            // lookup spells "USER AIN" in capitals and the scaled lookup spells "User AIN", so
            // each string must be copied as is.
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "AIN 2 (temp)", "USERAIN", 2, "Analog input 2 (temperature)", realtimeDataHandler["USER AIN2 input voltage"].Index, realtimeDataHandler["User AIN2 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "AIN 3 (0-5V)", "USERAIN", 3, "Analog input 3 (0-5V)", realtimeDataHandler["USER AIN3 input voltage"].Index, realtimeDataHandler["User AIN3 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "AIN 4 (0-5V)", "USERAIN", 4, "Analog input 4 (0-5V)", realtimeDataHandler["USER AIN4 input voltage"].Index, realtimeDataHandler["User AIN4 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "AIN 5 (0-5V)", "USERAIN", 5, "Analog input 5 (0-5V)", realtimeDataHandler["USER AIN5 input voltage"].Index, realtimeDataHandler["User AIN5 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "AIN 6 (0-5V)", "USERAIN", 6, "Analog input 6 (0-5V)", realtimeDataHandler["USER AIN6 input voltage"].Index, realtimeDataHandler["User AIN6 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "AIN 7 (0-5V)", "USERAIN", 7, "Analog input 7 (0-5V)", realtimeDataHandler["USER AIN7 input voltage"].Index, realtimeDataHandler["User AIN7 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "AIN 8 (0-5V)", "USERAIN", 8, "Analog input 8 (0-5V)", realtimeDataHandler["USER AIN8 input voltage"].Index, realtimeDataHandler["User AIN8 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "AIN 9 (0-5V)", "USERAIN", 9, "Analog input 9 (0-5V)", realtimeDataHandler["USER AIN9 input voltage"].Index, realtimeDataHandler["User AIN9 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "AIN 10 (0-5V)", "USERAIN", 10, "Analog input 10 (0-5V)", realtimeDataHandler["USER AIN10 input voltage"].Index, realtimeDataHandler["User AIN10 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "AIN 11 (0-5V)", "USERAIN", 11, "Analog input 11 (0-5V)", realtimeDataHandler["USER AIN11 input voltage"].Index, realtimeDataHandler["User AIN11 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "AIN 12 (0-5V)", "USERAIN", 12, "Analog input 12 (0-5V)", realtimeDataHandler["USER AIN12 input voltage"].Index, realtimeDataHandler["User AIN12 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "AIN 13 (0-5V)", "USERAIN", 13, "Analog input 13 (0-5V)", realtimeDataHandler["USER AIN13 input voltage"].Index, realtimeDataHandler["User AIN13 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "AIN 14 (0-5V)", "USERAIN", 14, "Analog input 14 (0-5V)", realtimeDataHandler["USER AIN14 input voltage"].Index, realtimeDataHandler["User AIN14 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "AIN 15 (0-5V)", "USERAIN", 15, "Analog input 15 (0-5V)", realtimeDataHandler["USER AIN15 input voltage"].Index, realtimeDataHandler["User AIN15 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "AIN 16 (0-5V)", "USERAIN", 16, "Analog input 16 (0-5V)", realtimeDataHandler["USER AIN16 input voltage"].Index, realtimeDataHandler["User AIN16 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "AIN 17 (0-5V)", "USERAIN", 17, "Analog input 17 (0-5V)", realtimeDataHandler["USER AIN17 input voltage"].Index, realtimeDataHandler["User AIN17 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "AIN 18 (0-5V)", "USERAIN", 18, "Analog input 18 (0-5V)", realtimeDataHandler["USER AIN18 input voltage"].Index, realtimeDataHandler["User AIN18 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "AIN 19 (temp)", "USERAIN", 19, "Analog input 19 (temperature)", realtimeDataHandler["USER AIN19 input voltage"].Index, realtimeDataHandler["User AIN19 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "AIN 20 (temp)", "USERAIN", 20, "Analog input 20 (temperature)", realtimeDataHandler["USER AIN20 input voltage"].Index, realtimeDataHandler["User AIN20 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "AIN 21 (temp)", "USERAIN", 21, "Analog input 21 (temperature)", realtimeDataHandler["USER AIN21 input voltage"].Index, realtimeDataHandler["User AIN21 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "AIN 22 (temp)", "USERAIN", 22, "Analog input 22 (temperature)", realtimeDataHandler["USER AIN22 input voltage"].Index, realtimeDataHandler["User AIN22 {x}"].Index);

            // Add Pro dedicated inputs
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "TPS (0-5V)", "TPS AIN", 1, "AIN on TPS input (0-5V)", realtimeDataHandler["TPS input voltage"].Index, realtimeDataHandler["AIN on TPS in {x}"].Index);
            // The four throttle module channels share the key "EThrottleModAIN" with channel
            // numbers 1 to 4.
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "Throttle Mod AIN1 (0-5V)", "EThrottleModAIN", 1, "E-Throttle Module AIN 1 (0-5V)", realtimeDataHandler["E-throttle Mod AIN1 voltage"].Index, realtimeDataHandler["E-throttle Mod AIN1 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "Throttle Mod AIN2 (0-5V)", "EThrottleModAIN", 2, "E-Throttle Module AIN 2 (0-5V)", realtimeDataHandler["E-throttle Mod AIN2 voltage"].Index, realtimeDataHandler["E-throttle Mod AIN2 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "Throttle Mod AIN3 (0-5V)", "EThrottleModAIN", 3, "E-Throttle Module AIN 3 (0-5V)", realtimeDataHandler["E-throttle Mod AIN3 voltage"].Index, realtimeDataHandler["E-throttle Mod AIN3 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "Throttle Mod AIN4 (0-5V)", "EThrottleModAIN", 4, "E-Throttle Module AIN 4 (0-5V)", realtimeDataHandler["E-throttle Mod AIN4 voltage"].Index, realtimeDataHandler["E-throttle Mod AIN4 {x}"].Index);

            // Add Street dedicated inputs
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "Trac Mod AIN1 (0-5V)", "TracMod AIN", 1, "Traction Module AIN 1 (0-5V)", realtimeDataHandler["TracMod Ain 1 voltage"].Index, realtimeDataHandler["TracMod AIN1 {x}"].Index);
            // Traction module AIN channels share "TracMod AIN". Their voltage names use "Ain"
            // while the scaled names use "AIN".
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "Trac Mod AIN2 (0-5V)", "TracMod AIN", 2, "Traction Module AIN 2 (0-5V)", realtimeDataHandler["TracMod Ain 2 voltage"].Index, realtimeDataHandler["TracMod AIN2 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "Trac Mod AIN3 (0-5V)", "TracMod AIN", 3, "Traction Module AIN 3 (0-5V)", realtimeDataHandler["TracMod Ain 3 voltage"].Index, realtimeDataHandler["TracMod AIN3 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "Trac Mod AIN4 (0-5V)", "TracMod AIN", 4, "Traction Module AIN 4 (0-5V)", realtimeDataHandler["TracMod Ain 4 voltage"].Index, realtimeDataHandler["TracMod AIN4 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "Trac Mod AIN5 (0-5V)", "TracMod AIN", 5, "Traction Module AIN 5 (0-5V)", realtimeDataHandler["TracMod Ain 5 voltage"].Index, realtimeDataHandler["TracMod AIN5 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "Trac Mod AIN6 (0-5V)", "TracMod AIN", 6, "Traction Module AIN 6 (0-5V)", realtimeDataHandler["TracMod Ain 6 voltage"].Index, realtimeDataHandler["TracMod AIN6 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "Trac Mod AIN7 (0-5V)", "TracMod AIN", 7, "Traction Module AIN 7 (0-5V)", realtimeDataHandler["TracMod Ain 7 voltage"].Index, realtimeDataHandler["TracMod AIN7 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "Trac Mod AIN8 (0-5V)", "TracMod AIN", 8, "Traction Module AIN 8 (0-5V)", realtimeDataHandler["TracMod Ain 8 voltage"].Index, realtimeDataHandler["TracMod AIN8 {x}"].Index);
            // The traction module temperature channels switch to WIRED_TEMP and the group key
            // "TracMod Temp", numbered 1 to 4.
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "Trac Mod Temp1", "TracMod Temp", 1, "Traction Module Temperature 1 (0-5V)", realtimeDataHandler["TracMod Temp 1 voltage"].Index, realtimeDataHandler["TracMod Temp1 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "Trac Mod Temp2", "TracMod Temp", 2, "Traction Module Temperature 2 (0-5V)", realtimeDataHandler["TracMod Temp 2 voltage"].Index, realtimeDataHandler["TracMod Temp2 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "Trac Mod Temp3", "TracMod Temp", 3, "Traction Module Temperature 3 (0-5V)", realtimeDataHandler["TracMod Temp 3 voltage"].Index, realtimeDataHandler["TracMod Temp3 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "Trac Mod Temp4", "TracMod Temp", 4, "Traction Module Temperature 4 (0-5V)", realtimeDataHandler["TracMod Temp 4 voltage"].Index, realtimeDataHandler["TracMod Temp4 {x}"].Index);
            // The CAN module analog inputs use the group key "CANAIN" with channels 1 to 5.
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "Input Mod AIN1 (0-5V)", "CANAIN", 1, "CAN module analog input 1 (0-5V)", realtimeDataHandler["CAN ain1 input voltage"].Index, realtimeDataHandler["CAN AIN1 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "Input Mod AIN2 (0-5V)", "CANAIN", 2, "CAN module analog input 2 (0-5V)", realtimeDataHandler["CAN ain2 input voltage"].Index, realtimeDataHandler["CAN AIN2 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "Input Mod AIN3 (0-5V)", "CANAIN", 3, "CAN module analog input 3 (0-5V)", realtimeDataHandler["CAN ain3 input voltage"].Index, realtimeDataHandler["CAN AIN3 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "Input Mod AIN4 (0-5V)", "CANAIN", 4, "CAN module analog input 4 (0-5V)", realtimeDataHandler["CAN ain4 input voltage"].Index, realtimeDataHandler["CAN AIN4 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_05V, "Input Mod AIN5 (0-5V)", "CANAIN", 5, "CAN module analog input 5 (0-5V)", realtimeDataHandler["CAN ain5 input voltage"].Index, realtimeDataHandler["CAN AIN5 {x}"].Index);
            // The CAN module temperature inputs use WIRED_TEMP and the group key "CANTEMP",
            // numbered 1 to 4.
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "Input Mod Temp1", "CANTEMP", 1, "CAN module temperature input 1 (0-5V)", realtimeDataHandler["CAN temp1 input voltage"].Index, realtimeDataHandler["CAN Temp1 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "Input Mod Temp2", "CANTEMP", 2, "CAN module temperature input 2 (0-5V)", realtimeDataHandler["CAN temp2 input voltage"].Index, realtimeDataHandler["CAN Temp2 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "Input Mod Temp3", "CANTEMP", 3, "CAN module temperature input 3 (0-5V)", realtimeDataHandler["CAN temp3 input voltage"].Index, realtimeDataHandler["CAN Temp3 {x}"].Index);
            AddSettingsPage_AINPageNEWNEWNEW(AINSubSubSettingsTreeNode, AINFunctions.AINSensorClassInputTypes.WIRED_TEMP, "Input Mod Temp4", "CANTEMP", 4, "CAN module temperature input 4 (0-5V)", realtimeDataHandler["CAN temp4 input voltage"].Index, realtimeDataHandler["CAN Temp4 {x}"].Index);

            // The accelerometer page is added directly under Inputs, after the Analog Inputs sub
            // node.
            AddSettingsPage_TracModAccelerometerSettings(inputSettingsTreeNode);

            // Timer renames and settings
            TimerChannelsHandleNames();
            // Timer pages are zero-based, indexes 0 to 5, added directly under Inputs after their
            // names are handled.
            AddSettingsPage_TimersSettings(inputSettingsTreeNode, 0);
            AddSettingsPage_TimersSettings(inputSettingsTreeNode, 1);
            AddSettingsPage_TimersSettings(inputSettingsTreeNode, 2);
            AddSettingsPage_TimersSettings(inputSettingsTreeNode, 3);
            AddSettingsPage_TimersSettings(inputSettingsTreeNode, 4);
            AddSettingsPage_TimersSettings(inputSettingsTreeNode, 5);

            // Counter renames and settings
            CounterChannelsHandleNames();
            // Counter pages use indexes 0 to 5, the same range as the PDM counter pages.
            AddSettingsPage_CountersSettings(inputSettingsTreeNode, 0);
            AddSettingsPage_CountersSettings(inputSettingsTreeNode, 1);
            AddSettingsPage_CountersSettings(inputSettingsTreeNode, 2);
            AddSettingsPage_CountersSettings(inputSettingsTreeNode, 3);
            AddSettingsPage_CountersSettings(inputSettingsTreeNode, 4);
            AddSettingsPage_CountersSettings(inputSettingsTreeNode, 5);

            // Turbo speed pages 0 and 1 match the two turbo live values handled below. There is a
            // single BSD page, index 0.
            AddSettingsPage_TurboSpeedSettings(inputSettingsTreeNode, 0);
            AddSettingsPage_TurboSpeedSettings(inputSettingsTreeNode, 1);
            AddSettingsPage_BSDSettings(inputSettingsTreeNode, 0);

            // SENT pages use indexes 0 and 1.
            AddSettingsPage_SENTSettings(inputSettingsTreeNode, 0);
            AddSettingsPage_SENTSettings(inputSettingsTreeNode, 1);

            //Visibility handling
            RtItemHideHandler turbo1HideHandler = new RtItemHideHandler(this.realtimeDataHandler, this.realtimeDataHandler["Turbo 1 RPM"].Index);
            // Turbo RPM values depend only on a DIN pin being set to the matching pulse function.
            turbo1HideHandler.AddSettingDependency(allDINPinsSettingsList, (int)DINFunctions.INPUTPINModes.TURBOSPEED1);
            // The second turbo uses the TURBOSPEED2 mode, mirroring the first.
            RtItemHideHandler turbo2HideHandler = new RtItemHideHandler(this.realtimeDataHandler, this.realtimeDataHandler["Turbo 2 RPM"].Index);
            turbo2HideHandler.AddSettingDependency(allDINPinsSettingsList, (int)DINFunctions.INPUTPINModes.TURBOSPEED2);

            // The angle logger and flex fuel pages follow the turbo visibility handlers in the
            // tree.
            AddSettingsPage_AngleLogger(inputSettingsTreeNode);
            AddSettingsPage_FlexfuelSensor(inputSettingsTreeNode);

            // Analog switch settings for GEN2
            AddSettingsPage_SwitchMultiplexer(inputSettingsTreeNode, FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, 1);
            // These are the main ECU multiplexer pages, from the same method the PDM used with
            // Pdm1.
            AddSettingsPage_SwitchMultiplexer(inputSettingsTreeNode, FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, 2);

            // Multiposition switch
            AddSettingsPage_MultipositionSwitch(inputSettingsTreeNode, 1);
            // Multiposition switch pages are one-based, indexes 1 to 4.
            AddSettingsPage_MultipositionSwitch(inputSettingsTreeNode, 2);
            AddSettingsPage_MultipositionSwitch(inputSettingsTreeNode, 3);
            AddSettingsPage_MultipositionSwitch(inputSettingsTreeNode, 4);

            //Shiftforce analog sensor
            AddSettingsPage_ShiftForce(inputSettingsTreeNode);

            // Add output pages
            TreeNodeExt outputSettingsTreeNode = new TreeNodeExt("Outputs");
            // Outputs uses the "out" key for both icon states.
            outputSettingsTreeNode.ImageKey = "out";
            outputSettingsTreeNode.SelectedImageKey = "out";
            AddMainSettingsNode(outputSettingsTreeNode);

            // GPO functions, ignition mode, the idle pages and boost pages open the Outputs group.
            AddSettingsPage_GPOFunctionSettings(outputSettingsTreeNode);
            AddSettingsPage_GEN2IgnModeSettings(outputSettingsTreeNode);
            AddSettingsPage_IdleStepperSettings(outputSettingsTreeNode);
            AddSettingsPage_IdlePWMSettings(outputSettingsTreeNode);
            // Two boost control pages come from separate methods rather than from one indexed
            // method.
            AddSettingsPage_BoostCtrl(outputSettingsTreeNode);
            AddSettingsPage_Boost2Ctrl(outputSettingsTreeNode);
            AddSettingsPage_TachSettings(outputSettingsTreeNode);
            AddSettingsPage_SpeedOutSettings(outputSettingsTreeNode);
            AddSettingsPage_FanCtrlSettings(outputSettingsTreeNode);

            // Starter and bump control follow fan control, before the pattern generator and
            // alternator pages.
            AddSettingsPage_StarterCtrlSettings(outputSettingsTreeNode);
            AddSettingsPage_BumpCtrlSettings(outputSettingsTreeNode);

            AddSettingsPage_PatternGeneratorSettings(outputSettingsTreeNode);
            AddSettingsPage_AlternatorCtrlSettings(outputSettingsTreeNode);

            // GPO Settings
            AddSettingsPage_GPOCtrlPage(outputSettingsTreeNode, 1);
            // Output GPO pages use indexes 1 to 10 and then 23 to 28. The numbers in between are
            // added under Advanced internal outputs.
            AddSettingsPage_GPOCtrlPage(outputSettingsTreeNode, 2);
            AddSettingsPage_GPOCtrlPage(outputSettingsTreeNode, 3);
            AddSettingsPage_GPOCtrlPage(outputSettingsTreeNode, 4);
            AddSettingsPage_GPOCtrlPage(outputSettingsTreeNode, 5);
            AddSettingsPage_GPOCtrlPage(outputSettingsTreeNode, 6);
            AddSettingsPage_GPOCtrlPage(outputSettingsTreeNode, 7);
            AddSettingsPage_GPOCtrlPage(outputSettingsTreeNode, 8);
            AddSettingsPage_GPOCtrlPage(outputSettingsTreeNode, 9);
            AddSettingsPage_GPOCtrlPage(outputSettingsTreeNode, 10);

            // GPO 23 to 28 follow GPO 10 directly in the tree.
            AddSettingsPage_GPOCtrlPage(outputSettingsTreeNode, 23);
            AddSettingsPage_GPOCtrlPage(outputSettingsTreeNode, 24);
            AddSettingsPage_GPOCtrlPage(outputSettingsTreeNode, 25);
            AddSettingsPage_GPOCtrlPage(outputSettingsTreeNode, 26);
            AddSettingsPage_GPOCtrlPage(outputSettingsTreeNode, 27);
            AddSettingsPage_GPOCtrlPage(outputSettingsTreeNode, 28);

            // The shift light page follows the GPO pages.
            AddSettingsPage_ShiftLightSettings(outputSettingsTreeNode);

            // General purpose PWM pages are one-based, indexes 1 to 6.
            AddSettingsPage_GPPWMSettings(outputSettingsTreeNode, 1);
            AddSettingsPage_GPPWMSettings(outputSettingsTreeNode, 2);
            AddSettingsPage_GPPWMSettings(outputSettingsTreeNode, 3);
            AddSettingsPage_GPPWMSettings(outputSettingsTreeNode, 4);
            AddSettingsPage_GPPWMSettings(outputSettingsTreeNode, 5);
            AddSettingsPage_GPPWMSettings(outputSettingsTreeNode, 6);

            // General purpose PID pages use indexes 1 to 4.
            AddSettingsPage_GPPIDSettings(outputSettingsTreeNode, 1);
            AddSettingsPage_GPPIDSettings(outputSettingsTreeNode, 2);
            AddSettingsPage_GPPIDSettings(outputSettingsTreeNode, 3);
            AddSettingsPage_GPPIDSettings(outputSettingsTreeNode, 4);

            // The two stepper pages come from separate methods, not from an index.
            AddSettingsPage_GPStepper(outputSettingsTreeNode);
            AddSettingsPage_GPStepper2(outputSettingsTreeNode);

            // The electronic wastegate page exists only in development builds.
            if (IsDevBuild)
                AddSettingsPage_EWastegate(outputSettingsTreeNode);

            // The two frequency pages follow the stepper pages and, in development builds, the
            // electronic wastegate page.
            AddSettingsPage_GPFreq1Settings(outputSettingsTreeNode);
            AddSettingsPage_GPFreq2Settings(outputSettingsTreeNode);

            //AOUT pages for Street ECU
            AddSettingsPage_TracModAOUT1Settings(outputSettingsTreeNode);
            // The two traction module analog output pages come from separate methods.
            AddSettingsPage_TracModAOUT2Settings(outputSettingsTreeNode);

            //AOUT pages from Pro
            AddSettingsPage_ProAOUTSettings(outputSettingsTreeNode, 1);
            // Pro analog output pages use indexes 1 to 3.
            AddSettingsPage_ProAOUTSettings(outputSettingsTreeNode, 2);
            AddSettingsPage_ProAOUTSettings(outputSettingsTreeNode, 3);

            // The A/C clutch page is followed by the two PWM pump pages.
            AddSettingsPage_ACClutch(outputSettingsTreeNode);

            AddSettingsPage_PWMFuelPump(outputSettingsTreeNode);
            AddSettingsPage_PWMWaterPump(outputSettingsTreeNode);

            // The power hold page comes before the actuator and pulse control pages.
            AddSettingsPage_PowerHold(outputSettingsTreeNode);

            //Actuator
            AddSettingsPage_ActuatorCtrl1(outputSettingsTreeNode);
            // Pulse control pages use indexes 1 to 4 and are the last pages under Outputs.
            AddSettingsPage_PulseCtrl(outputSettingsTreeNode, 1);
            AddSettingsPage_PulseCtrl(outputSettingsTreeNode, 2);
            AddSettingsPage_PulseCtrl(outputSettingsTreeNode, 3);
            AddSettingsPage_PulseCtrl(outputSettingsTreeNode, 4);

            // Diagnostics pages
            TreeNode diagnosticsSettingsTreeNode = new TreeNode("Diagnostics");
            // Diagnostics is a plain TreeNode with its display text set by the constructor, not a
            // TreeNodeExt.
            diagnosticsSettingsTreeNode.ImageKey = "diag";
            diagnosticsSettingsTreeNode.SelectedImageKey = "diag";
            // Unlike the other groups, this one is added straight to the tree view's root
            // collection instead of going through AddMainSettingsNode. It is the last group added
            // in this pass.
            treeView_ECUTuning.Nodes.Add(diagnosticsSettingsTreeNode);
            // CEL codes come first, then the injector and ignition test pages, trigger logger,
            // oscilloscope and tune problems.
            AddSettingsPage_CELCodes(diagnosticsSettingsTreeNode);
            AddSettingsPage_INJIGNOutputTest(diagnosticsSettingsTreeNode);
            AddSettingsPage_INJIGNOutputDisableTest(diagnosticsSettingsTreeNode);
            AddSettingsPage_INJResistanceTest(diagnosticsSettingsTreeNode);
            AddSettingsPage_TriggerLogger(diagnosticsSettingsTreeNode);
            AddSettingsPage_TriggerOscilloscope(diagnosticsSettingsTreeNode);
            AddSettingsPage_TuneProblems(diagnosticsSettingsTreeNode);

            // Handlers to update parameters on RT page related to user input page changes
            EventHandler DINHandler = new EventHandler(delegate
            {
                // Nothing is done while settings are loading. The LoadingCompleted subscription
                // below runs this once the load ends, so values skipped during load are still
                // evaluated.
                if (!settingsHandler.IsLoading)
                {
                    // Both flags start false on every run, so each run rebuilds visibility from
                    // the current settings alone. If no setting matches, both values end up
                    // hidden.
                    bool ethanolHaveItemsAssigned = false;
                    bool tempHaveItemAssigned = false;

                    // This loop sets both flags when any DIN is in ETHANOLSENSOR mode. For
                    // example, one DIN in that mode and no matching AIN class gives ethanol
                    // visible and fuel temperature visible.
                    foreach (ECUSetting dinSetting in allDINPinsSettingsList)
                    {
                        // A DIN set to the flex fuel function makes both values visible. A sensor
                        // class of FUELTEMP_50HZ shows only ethanol, so fuel temperature stays
                        // hidden unless a DIN has flex fuel.
                        if (dinSetting.ValueIntNoScaleNativeUnit == (Int32)DINFunctions.INPUTPINModes.ETHANOLSENSOR)
                        {
                            ethanolHaveItemsAssigned = true;
                            tempHaveItemAssigned = true;
                        }
                    }

                    // The AIN class scan can only set the ethanol flag. For example, one class set
                    // to FUELTEMP_50HZ and no DIN in ETHANOLSENSOR mode gives ethanol visible and
                    // fuel temperature hidden.
                    foreach (ECUSetting ainclassSetting in allAINClassSettingsList)
                    {
                        // The loop does not stop at the first match. Any one matching setting is
                        // enough, and later settings never clear the flag.
                        if (ainclassSetting.ValueIntNoScaleNativeUnit == (Int32)AINFunctions.AINSensorClassInputTypes.FUELTEMP_50HZ)
                            ethanolHaveItemsAssigned = true;
                    }

                    //Handle the ethanol visibility
                    if (!ethanolHaveItemsAssigned)
                    {
                        // The flag is false here, so ethanol concentration is hidden from the
                        // user.
                        this.realtimeDataHandler["Ethanol concentration"].VisibleToUser = false;
                    }
                    else
                    {
                        // At least one DIN or AIN class matched, so the value is shown.
                        this.realtimeDataHandler["Ethanol concentration"].VisibleToUser = true;
                    }

                    //Handle the fuel temperature visibility
                    if (!tempHaveItemAssigned)
                    {
                        // Fuel temperature is hidden unless the DIN scan found the ethanol sensor
                        // mode.
                        this.realtimeDataHandler["Fuel temperature"].VisibleToUser = false;
                    }
                    else
                    {
                        // Shown only because a DIN in ETHANOLSENSOR mode set this flag.
                        this.realtimeDataHandler["Fuel temperature"].VisibleToUser = true;
                    }

                    // This queues one availability update after both flags are applied, rather
                    // than one per value.
                    this.realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();
                }
            });


            // The same handler is hooked to load completion and to every DIN and AIN class
            // setting, so changing any of them re-runs the full scan.
            settingsHandler.LoadingCompleted += DINHandler;

            // Every setting currently in the DIN list is subscribed once per call to this method.
            // The handler scans the lists at run time, so it reads whatever they hold when it
            // fires.
            foreach (ECUSetting setting in allDINPinsSettingsList)
            {
                // A change to any single DIN setting re-runs both scans and re-applies both
                // visibility states.
                setting.SettingChanged += DINHandler;
            }
            // The AIN class settings get the same subscription, so a class change also re-runs the
            // full scan.
            foreach (ECUSetting setting in allAINClassSettingsList)
            {
                // With this last subscription in place, the handler fires on load completion and
                // on any DIN or AIN class change.
                setting.SettingChanged += DINHandler;
            }

        }

    }
}
