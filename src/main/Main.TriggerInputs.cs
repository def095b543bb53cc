/*
 * Builds the trigger and home input settings page: a group of linked controls is created only when
 * the page's CreatePageEvent fires, and each control is bound to a named entry in settingsHandler.
 * Every control is added to an AutoFormGenerator with a numeric group tag. Two handlers,
 * hideAllTriggers and hideAllInputs, later hide or show whole groups by those tags, based on the
 * stored setting values. The handlers run when a combo's selection changes, when a single setting
 * is loaded, and when a bulk load finishes. They skip their work while settingsHandler.IsLoading
 * is set, so a bulk load ends with one relayout. A separate button starts the Nissan sync window
 * measurement through two general ECU commands and writes the measured value back into its
 * setting.
 */
namespace main
{
	using FenleLin;
	using FenleLin.ECUGuiCtrl;
	using CaltaVex;
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;

	using System.Threading;

    public partial class Main : Form
    {
        /// <summary>
        /// Registers the page under treeNodeParent but builds none of its controls yet. All
        /// controls, handlers and subscriptions are created inside the CreatePageEvent delegate,
        /// and they live as captured locals of that closure. They are kept reachable only through
        /// the event subscriptions made at the end of the delegate.
        /// </summary>
        private void AddSettingsPage_TriggerInputs(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Trigger/Home inputs", this, "settings-inputs-triggers", 93);
            AddSettingsPage(SettingsPage, treeNodeParent);


            // Everything below runs when the page is created, not when it is registered. The
            // handlers defined further down capture the local controls and formGen, so they must
            // stay inside this delegate to reach them.
            SettingsPage.CreatePageEvent += new EventHandler(

                delegate(object a, EventArgs b)
                {


                    // Every AddOneLineItem, AddGroupBox and AddTableController call goes through
                    // this one generator. The integer passed as the last argument is the group tag
                    // that HideItemGroup, ShowItemGroup and SetGroupHide address later. Items
                    // added without a tag are never touched by the visibility handlers and stay
                    // visible.
                    AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                    formGen.AddGroupBox("Trigger input");


                    // The stored value, not the list position, is what hideAllInputs inspects. It
                    // treats 0 as digital and every other value, here 1 or 10, as a VR sensor.
                    LinkedComboBox TriggerTypeCombo = new LinkedComboBox(); ;
                    TriggerTypeCombo.AddOption("Digital (hall, opto, etc)", 0);
                    TriggerTypeCombo.AddOption("VR-Sensor, Zero-crossing", 1);
                    TriggerTypeCombo.AddOption("VR-Sensor, Bipolar", 10);
                    // Link binds the combo to its setting, and the handlers read that binding back
                    // through TriggerTypeCombo.Setting. Link must therefore run before
                    // hideAllInputs is first called at the end of the delegate.
                    TriggerTypeCombo.Link(settingsHandler["Trigger Input Type"]);
                    formGen.AddOneLineItem(TriggerTypeCombo, "Trig sensor type", "");

                    LinkedComboBox TriggerPolarityCombo = new LinkedComboBox();
                    TriggerPolarityCombo.AddOption("Falling", (ushort)0);
                    TriggerPolarityCombo.AddOption("Rising", (ushort)1);
                    TriggerPolarityCombo.Link(settingsHandler["Trigger Polarity"]);
                    formGen.AddOneLineItem(TriggerPolarityCombo, "Trigger Polarity", "");

                    // Tag 11 marks controls that hideAllInputs shows only for a digital trigger
                    // sensor: this threshold mode selector and the pullup checkbox.
                    LinkedComboBox TriggerCustomDigitalLevelsCombo = new LinkedComboBox();
                    TriggerCustomDigitalLevelsCombo.AddOption("Default (3.5/2.0V)", 0);
                    TriggerCustomDigitalLevelsCombo.AddOption("Custom settings", 1);
                    TriggerCustomDigitalLevelsCombo.Link(settingsHandler["Trigger Trig CustomDigitalLevels Enable"]);
                    formGen.AddOneLineItem(TriggerCustomDigitalLevelsCombo, "Threshold voltages", "",11);

                    // Tag 1111 is shown only when the trigger is digital and the threshold combo
                    // holds 1 (custom). Any other combination hides both threshold boxes. Nothing
                    // here checks that rising is greater than falling; the rule appears only as
                    // text next to the box.
                    LinkedNumericTextBox TriggerCustomDigitalLevelsInputRising = new LinkedNumericTextBox();
                    TriggerCustomDigitalLevelsInputRising.Link(settingsHandler["Trigger Trig CustomDigitalLevels Rising"]);
                    formGen.AddOneLineItem(TriggerCustomDigitalLevelsInputRising, "Rising edge threshold", "V (must be larger than the falling threshold)",1111);

                    LinkedNumericTextBox TriggerCustomDigitalLevelsInputFalling = new LinkedNumericTextBox();
                    TriggerCustomDigitalLevelsInputFalling.Link(settingsHandler["Trigger Trig CustomDigitalLevels Falling"]);
                    formGen.AddOneLineItem(TriggerCustomDigitalLevelsInputFalling, "Falling edge threshold", "V", 1111);

                    LinkedCheckBox TriggerPullupEnableCheck = new LinkedCheckBox();
                    TriggerPullupEnableCheck.Link(settingsHandler["Trigger Pullup"]);
                    formGen.AddOneLineItem(TriggerPullupEnableCheck, "Trig pullup resistor", "", 11);

                    // Tag 12 is shown only for VR trigger types. Its value picks between the
                    // manual table (0), which makes hideAllInputs show tag 13, and automatic
                    // tracking (1), which hides that table.
                    LinkedComboBox TriggerVoltageModeCombo = new LinkedComboBox();
                    TriggerVoltageModeCombo.AddOption("Manual table", 0);
                    TriggerVoltageModeCombo.AddOption("Automatic tracking", 1);
                    TriggerVoltageModeCombo.Link(settingsHandler["Trigger Trig VoltageMode"]);
                    formGen.AddOneLineItem(TriggerVoltageModeCombo, "Arming voltage", "", 12);



                    // Manual arming-voltage table for the trigger input. Its RPM axis comes from
                    // "Trig voltage RPMPt", the same setting object the home table uses further
                    // down. Editing the breakpoints in either table therefore changes both, while
                    // the voltage rows stay separate settings.
                    LinkedTableController TriggerArmVoltageManualTable = new LinkedTableController();
                    TriggerArmVoltageManualTable.XAxisSettObj = settingsHandler["Trig voltage RPMPt"];
                    TriggerArmVoltageManualTable.DataTableSettObj = settingsHandler["Trig voltage TrigVoltagePt"];
                    // The column index of the live "RPM" realtime channel is passed to the table
                    // together with the realtime, settings and freeze-frame handlers, which the
                    // table controller uses itself.
                    TriggerArmVoltageManualTable.XAxisDataSourceIndex = realtimeDataHandler["RPM"].Index;
                    TriggerArmVoltageManualTable.RealtimeDataHandler = realtimeDataHandler;
                    TriggerArmVoltageManualTable.FormGenerator = formGen;
                    TriggerArmVoltageManualTable.SettingsHandler = settingsHandler;
                    TriggerArmVoltageManualTable.FreezeFrameHandler = freezeFrameHandler;
                    formGen.AddTableController(TriggerArmVoltageManualTable, "Trig arm voltage", "Arm voltage (V)", "RPM", 13);

                    formGen.AddGroupBox("Home input");


                    // Tag 25 text, shown by hideAllInputs only when settingsHandler.isMINI is
                    // true; otherwise it stays hidden.
                    Label label = new Label();
                    label.ForeColor = System.Drawing.Color.White;
                    label.AutoSize = true;
                    label.Text = "FenleLin MINI does not have a dedicated HOME/CAM input." + Environment.NewLine + "Use a digital input set to \"Home / Cam signal\" if necessary.";
                    formGen.AddOneLineItem(label, "","", 25);

                    // Option values are not in list order ("Not used" is 2 but listed last).
                    // hideAllInputs treats 0 as digital, 1 as VR and 3 as MAP. Values 2 and 4 fall
                    // into its final else branch, which hides every home sub-option.
                    LinkedComboBox HomeTypeCombo = new LinkedComboBox();
                    HomeTypeCombo.AddOption("Digital (hall, opto, etc)", (ushort)0);
                    HomeTypeCombo.AddOption("VR-Sensor, Zero-crossing", (ushort)1);
                    HomeTypeCombo.AddOption("MAP-sensor", (ushort)3);
                    HomeTypeCombo.AddOption("On digital input X", (ushort)4);
                    HomeTypeCombo.AddOption("Not used", (ushort)2);                                 
                    HomeTypeCombo.Link(settingsHandler["Home Input Type"]);
                    formGen.AddOneLineItem(HomeTypeCombo, "Home sensor type", "", 20);

                    // Tag 21, shown for home types 0 and 1 on non-MINI units.
                    LinkedComboBox HomePolarityCombo = new LinkedComboBox();
                    HomePolarityCombo.AddOption("Falling", (ushort)0);
                    HomePolarityCombo.AddOption("Rising", (ushort)1);
                    HomePolarityCombo.Link(settingsHandler["Home Polarity"]);
                    formGen.AddOneLineItem(HomePolarityCombo, "Home Polarity", "", 21);

                    // Tag 211 and the two boxes tagged 1211 below mirror the trigger-side 11/1111
                    // pair. They apply only to home type 0, and the boxes show only when this
                    // combo is 1.
                    LinkedComboBox HomeCustomDigitalLevelsCombo = new LinkedComboBox();
                    HomeCustomDigitalLevelsCombo.AddOption("Default (3.5/2.0V)", 0);
                    HomeCustomDigitalLevelsCombo.AddOption("Custom settings", 1);
                    HomeCustomDigitalLevelsCombo.Link(settingsHandler["Trigger Home CustomDigitalLevels Enable"]);
                    formGen.AddOneLineItem(HomeCustomDigitalLevelsCombo, "Threshold voltages", "", 211);

                    LinkedNumericTextBox HomeCustomDigitalLevelsInputRising = new LinkedNumericTextBox();
                    HomeCustomDigitalLevelsInputRising.Link(settingsHandler["Trigger Home CustomDigitalLevels Rising"]);
                    formGen.AddOneLineItem(HomeCustomDigitalLevelsInputRising, "Rising edge threshold", "V (must be larger than the falling threshold)", 1211);

                    LinkedNumericTextBox HomeCustomDigitalLevelsInputFalling = new LinkedNumericTextBox();
                    HomeCustomDigitalLevelsInputFalling.Link(settingsHandler["Trigger Home CustomDigitalLevels Falling"]);
                    formGen.AddOneLineItem(HomeCustomDigitalLevelsInputFalling, "Falling edge threshold", "V", 1211);


                    // Tag 22, the pullup, is offered only for the digital home type 0.
                    LinkedCheckBox HomePullupEnableCheck = new LinkedCheckBox();
                    HomePullupEnableCheck.Link(settingsHandler["Home Pullup"]);
                    formGen.AddOneLineItem(HomePullupEnableCheck, "Home pullup resistor", "", 22);

                    // Tag 23 appears for the VR home type 1. Its value decides whether the home
                    // arm-voltage table (tag 24) is shown: 0 shows it, anything else hides it.
                    LinkedComboBox HomeVoltageModeCombo = new LinkedComboBox();
                    HomeVoltageModeCombo.AddOption("Manual table", 0);
                    HomeVoltageModeCombo.AddOption("Automatic tracking", 1);
                    HomeVoltageModeCombo.Link(settingsHandler["Trigger Home VoltageMode"]);
                    formGen.AddOneLineItem(HomeVoltageModeCombo, "Arming voltage", "", 23);


                    // Tag 241 is separate from the other home tags and is shown exactly when the
                    // home type is 3 (MAP).
                    LinkedNumericTextBox MAPDipThresholdEdit = new LinkedNumericTextBox();
                    MAPDipThresholdEdit.Link(settingsHandler["MAP Home Sensor Threshold"]);
                    formGen.AddOneLineItem(MAPDipThresholdEdit, "MAP Dip Threshold",
                        "kPa", 241);


                    // Shares its X-axis setting with the trigger table above and differs only in
                    // the data row "Trig voltage HomeVoltagePt".
                    LinkedTableController HomeArmVoltageManualTable = new LinkedTableController();
                    HomeArmVoltageManualTable.XAxisSettObj = settingsHandler["Trig voltage RPMPt"];
                    HomeArmVoltageManualTable.DataTableSettObj = settingsHandler["Trig voltage HomeVoltagePt"];
                    HomeArmVoltageManualTable.XAxisDataSourceIndex = realtimeDataHandler["RPM"].Index;
                    HomeArmVoltageManualTable.RealtimeDataHandler = realtimeDataHandler;
                    HomeArmVoltageManualTable.FormGenerator = formGen;
                    HomeArmVoltageManualTable.SettingsHandler = settingsHandler;
                    HomeArmVoltageManualTable.FreezeFrameHandler = freezeFrameHandler;
                    formGen.AddTableController(HomeArmVoltageManualTable, "Home arm voltage", "Arm voltage (V)", "RPM", 24);

                    
                    // Trigger decoder section

                    formGen.AddGroupBox("Trigger decoder");

                    // Each option maps a display name to a wheel type code stored in "Trigger
                    // Wheeltype". The list is roughly alphabetical, and the codes are not
                    // contiguous. hideAllTriggers decides visibility only by comparing the code
                    // against its explicit lists. A new option therefore has to be added to one of
                    // those branches to get its related fields shown.
                    LinkedComboBox TriggerSystemCombo = new LinkedComboBox();
                    TriggerSystemCombo.AddOption("Distributor (even fire)", (ushort)0);
                    TriggerSystemCombo.AddOption("Missingtooth", (ushort)1);
                    TriggerSystemCombo.AddOption("Missingtooth on cam", (ushort)37);
                    TriggerSystemCombo.AddOption("Multitooth + Home", (ushort)2);
                    TriggerSystemCombo.AddOption("Audi 5 cylinder",                 (ushort)17);
                    TriggerSystemCombo.AddOption("Chrysler Hemi SRT-8 36-2-2",      (ushort)35);
                    // Some options carry an extra Version argument. How the combo uses it is up to
                    // LinkedComboBox; the stored code is still the ushort value.
                    TriggerSystemCombo.AddOption("Diahatsu 1KRVET (36-2-2-2 + 3+1 on cam)", (ushort)81, new Version(1,142));
                    TriggerSystemCombo.AddOption("Diahatsu Mira 660cc 3cyl (3+1 on cam)",  (ushort)48);
                    TriggerSystemCombo.AddOption("Diahatsu Mira 660cc 4cyl (4+1 on cam)",  (ushort)61);
                    TriggerSystemCombo.AddOption("Distributor, V6 90° odd-fire (experimental, contact us)",  (ushort)64, new Version(1,131));
                    TriggerSystemCombo.AddOption("Dodge Viper (Gen 1 92-95)",       (ushort)42);
                    TriggerSystemCombo.AddOption("Dodge Viper (Gen 2 96-02)",       (ushort)32);
                    TriggerSystemCombo.AddOption("Ford Cosworth (4 on crank, 2 on cam)",  (ushort)44, new Version(1,129));
                    TriggerSystemCombo.AddOption("GM LSx 24x, 1x cam",              (ushort)33);
                    TriggerSystemCombo.AddOption("GM LSx 24x, any cam pattern",     (ushort)60);
                    TriggerSystemCombo.AddOption("GM LT5 gen1 (8+1 on crank)",      (ushort)51);
                    TriggerSystemCombo.AddOption("GM Vortech 4200", (ushort)72,     new Version(1,142));
                    TriggerSystemCombo.AddOption("Harley Davidson EVO",             (ushort)55);
                    TriggerSystemCombo.AddOption("Honda CRF450R",                   (ushort)86, new Version(1,144));
                    TriggerSystemCombo.AddOption("Honda K20 (12+1) without CAM-sensor", (ushort)21);
                    TriggerSystemCombo.AddOption("Honda K20A2 with CAM-sensor",     (ushort)30);
                    TriggerSystemCombo.AddOption("Honda K20Z4 with CAM-sensor",     (ushort)22);
                    TriggerSystemCombo.AddOption("Jeep 18-2-2-2 (MJ-XJ 19, 4.0L)",  (ushort)50);
                    TriggerSystemCombo.AddOption("Jeep 36-2-2 (Wrangler 2006 4.0L)",  (ushort)85,    new Version(1,143));
                    TriggerSystemCombo.AddOption("Kawasaki JET SKI 1100 DI STX",    (ushort)58);
                    TriggerSystemCombo.AddOption("Lotus Elise 910 6+1 (extra tooth after)", (ushort)71,    new Version(1,141));
                    TriggerSystemCombo.AddOption("Mazda 1.6 MX5/Miata/Eunos",       (ushort)38);
                    TriggerSystemCombo.AddOption("Mazda MX5 NB 99-05",              (ushort)39);
                    TriggerSystemCombo.AddOption("Mazda RX8, 2 (Z engines) (36-2-2-2)", (ushort)31);
                    TriggerSystemCombo.AddOption("Mercedes-Benz OM501 (36+1)",      (ushort)68, new Version(1,137));
                    TriggerSystemCombo.AddOption("Mercedes-Benz S600 M120-980 6.0L",      (ushort)84, new Version(1,143));
                    TriggerSystemCombo.AddOption("Mercury Marine BBC 60-1x6",       (ushort)43);
                    TriggerSystemCombo.AddOption("Mini Cooper Spi Mk3 (36-1-1)",    (ushort)83, new Version(1,143));
                    TriggerSystemCombo.AddOption("Mitsubishi 4/2",                  (ushort)19);
                    TriggerSystemCombo.AddOption("Mitsubishi 4/2 inverted",         (ushort)20);
                    TriggerSystemCombo.AddOption("Mitsubishi 6G72",                 (ushort)65, new Version(1,136));
                    TriggerSystemCombo.AddOption("Mitsubishi 6G75",                 (ushort)66, new Version(1,136));
                    TriggerSystemCombo.AddOption("Mitsubishi EVO X",                (ushort)27);
                    TriggerSystemCombo.AddOption("Nissan CAS (old)",                (ushort)18);
                    TriggerSystemCombo.AddOption("Nissan CAS V2",                   (ushort)34);
                    TriggerSystemCombo.AddOption("Nissan CAS V3 (problematic sensors)",    (ushort)82, new Version(1,143));
                    TriggerSystemCombo.AddOption("Nissan HR16DE/QR25",              (ushort)49);
                    TriggerSystemCombo.AddOption("Nissan VQ30DE",                   (ushort)63);
                    TriggerSystemCombo.AddOption("Nissan VQ35DE", (ushort)41,       new Version(1,129));
                    TriggerSystemCombo.AddOption("Nissan QG18",  (ushort)45,        new Version(1,129));
                    TriggerSystemCombo.AddOption("Polaris 6-1",                     (ushort)67, new Version(1,136));
                    TriggerSystemCombo.AddOption("Renix 44-2-2",                    (ushort)52);
                    TriggerSystemCombo.AddOption("Renix 66-2-2-2",                  (ushort)40);
                    TriggerSystemCombo.AddOption("Rover 620T",                      (ushort)73, new Version(1,142));
                    TriggerSystemCombo.AddOption("Rover V8 (8+1 on crank)",         (ushort)36);
                    TriggerSystemCombo.AddOption("Rover K-series",                  (ushort)28);
                    TriggerSystemCombo.AddOption("Single pulse per 720 degrees (piggyback trigger)", (ushort)56);
                    TriggerSystemCombo.AddOption("Subaru/Toyota FA20",              (ushort)69, new Version(1,140));
                    TriggerSystemCombo.AddOption("Subaru EJ20 (early) 6crank+7cam teeth",  (ushort)23);
                    TriggerSystemCombo.AddOption("Subaru EJ25 (early) 6crank+1cam teeth",  (ushort)47);
                    TriggerSystemCombo.AddOption("Subaru EZ30",                     (ushort)70, new Version(1,140));
                    TriggerSystemCombo.AddOption("Subaru 36-2-2-2 (late EJ20)",     (ushort)25);
                    TriggerSystemCombo.AddOption("Suzuki G13B sequential",          (ushort)24);
                    TriggerSystemCombo.AddOption("Suzuki G16B (on cam)",            (ushort)57);
                    TriggerSystemCombo.AddOption("Suzuki GSX (with digital sensor)",        (ushort)29);
                    TriggerSystemCombo.AddOption("Suzuki Swift 2012-2017 K12B",     (ushort)53);
                    TriggerSystemCombo.AddOption("Suzuki Swift M15A 2005-2010",     (ushort)59);
                    TriggerSystemCombo.AddOption("Yamaha 4+1 (extra tooth after)",  (ushort)54);
                    TriggerSystemCombo.AddOption("Yamaha 4+1 (extra tooth before)", (ushort)62);
                    TriggerSystemCombo.AddOption("Yamaha V-Max (6 odd teeth)", (ushort)80,     new Version(1,142));


                    // The same setting is subscribed with hideAllTriggers further down. A load
                    // from the ECU therefore refreshes the visible fields even without a user
                    // selection.
                    TriggerSystemCombo.Link(settingsHandler["Trigger Wheeltype"]);
                    formGen.AddOneLineItem(TriggerSystemCombo, "Trigger system", "");

                    // Tag 31 home-signal selector. hideAllTriggers shows it for multitooth (2) and
                    // for the codes 36, 51, 54, 62 and 71. Some of its codes, such as 104, 112,
                    // 117 and 129, also appear in the missing-tooth list below, but each combo
                    // stores into its own setting.
                    LinkedComboBox TriggerMultitoothCamsyncCombo = new LinkedComboBox();
                    TriggerMultitoothCamsyncCombo.AddOption("On Crank", (ushort)0);
                    TriggerMultitoothCamsyncCombo.AddOption("On Cam", (ushort)1);
                    TriggerMultitoothCamsyncCombo.AddOption("Mitsubishi EVO cam", (ushort)104);
                    TriggerMultitoothCamsyncCombo.AddOption("Honda F20C", (ushort)112);
                    TriggerMultitoothCamsyncCombo.AddOption("Honda J35A3", (ushort)117);
                    TriggerMultitoothCamsyncCombo.AddOption("Honda CBR1000RR (2+1)", (ushort)129);
                    TriggerMultitoothCamsyncCombo.AddOption("Honda CB1100SF", (ushort)115);
                    TriggerMultitoothCamsyncCombo.AddOption("Crank+Cam (BMW S14)", (ushort)139);
                    
                    TriggerMultitoothCamsyncCombo.Link(settingsHandler["Trigger multitooth Camsync"]);
                    formGen.AddOneLineItem(TriggerMultitoothCamsyncCombo, "Home signal", "", 31);

                    // Tag 32 home-signal selector for missing-tooth wheels and the listed
                    // 36-2-2-style systems. Its value also affects hideAllTriggers: a non-zero
                    // value with trigger system 1 shows tag 40, and 166 with system 1 shows the
                    // tag 1000001 fields.
                    LinkedComboBox TriggerMissingToothCamCombo = new LinkedComboBox();
                    TriggerMissingToothCamCombo.AddOption("No", (ushort)0);
                    TriggerMissingToothCamCombo.AddOption("On Cam (1 pulse per cam rev.)", (ushort)1);
                    TriggerMissingToothCamCombo.AddOption("On Cam (1 pulse per cam rev. overlapping missing tooth)", (ushort)146);
                    TriggerMissingToothCamCombo.AddOption("2JZ VVT 3-teeth", (ushort) 108);
                    TriggerMissingToothCamCombo.AddOption("N-1 missing tooth, on cam", (ushort)102);
                    TriggerMissingToothCamCombo.AddOption("N-1 missing tooth, on cam (alt trigger point)", (ushort)107);
                    TriggerMissingToothCamCombo.AddOption("N-1 missing tooth, on cam (alt trigger point 2)", (ushort)157);
                    TriggerMissingToothCamCombo.AddOption("N+1 extra tooth, on cam", (ushort)135);
                    TriggerMissingToothCamCombo.AddOption("Alfa Romeo Twin Spark 96 - 05", (ushort)133);
                    TriggerMissingToothCamCombo.AddOption("AMG C63 V8", (ushort)119);
                    TriggerMissingToothCamCombo.AddOption("BMW 6+1extra on cam", (ushort)101);
                    TriggerMissingToothCamCombo.AddOption("BMW M62 (rising)", (ushort)116);
                    TriggerMissingToothCamCombo.AddOption("BMW N52/N54", (ushort)158,        new Version(1,140));
                    TriggerMissingToothCamCombo.AddOption("BMW S65 (exhaust, rising)", (ushort)144);
                    TriggerMissingToothCamCombo.AddOption("Chrysler Hemi SRT (36-2-2 crank)", (ushort)114);
                    TriggerMissingToothCamCombo.AddOption("Chrysler Hemi SRT VVT", (ushort)147);
                    TriggerMissingToothCamCombo.AddOption("Crankshaft Deceleration (Oddfire/Single cylinder 4-stroke)", (ushort)166,        new Version(1,144));
                    TriggerMissingToothCamCombo.AddOption("Ferrari-Maserati F136", (ushort)159,        new Version(1,142));
                    TriggerMissingToothCamCombo.AddOption("Ford Barra (intake)", (ushort)152);
                    TriggerMissingToothCamCombo.AddOption("Ford Duratech", (ushort)132);
                    TriggerMissingToothCamCombo.AddOption("Ford ST170", (ushort)145);
                    TriggerMissingToothCamCombo.AddOption("GM LS3", (ushort)118);
                    TriggerMissingToothCamCombo.AddOption("GM LSJ", (ushort)162,         new Version(1,142));
                    TriggerMissingToothCamCombo.AddOption("Honda CBR1000RR (2+1)", (ushort)129);
                    TriggerMissingToothCamCombo.AddOption("Honda F20C", (ushort)112);
                    TriggerMissingToothCamCombo.AddOption("Honda J35A3", (ushort)117);
                    TriggerMissingToothCamCombo.AddOption("Honda L15A", (ushort)121);
                    TriggerMissingToothCamCombo.AddOption("Hyundai Kia G6DA", (ushort)163,      new Version(1,143));
                    TriggerMissingToothCamCombo.AddOption("Jeep 36-2-2 (Wrangler 2006 4.0L)", (ushort)165,      new Version(1,143));
                    TriggerMissingToothCamCombo.AddOption("MAP sensor as sync on ITB", (ushort)131);
                    TriggerMissingToothCamCombo.AddOption("MAP sensor as sync on V-Twin ", (ushort)128);
                    TriggerMissingToothCamCombo.AddOption("Mazda MX5 NB Cam trigger w. missing tooth", (ushort)134);
                    TriggerMissingToothCamCombo.AddOption("Mazda MX5 NC", (ushort) 142);
                    TriggerMissingToothCamCombo.AddOption("Mazda 2 (Z engines)", (ushort)136);
                    TriggerMissingToothCamCombo.AddOption("Mitsubishi 6G75", (ushort)156,       new Version(1,136));
                    TriggerMissingToothCamCombo.AddOption("Mitsubishi Evo cam", (ushort)104);
                    TriggerMissingToothCamCombo.AddOption("Mustang 5.0 VVT", (ushort)110);
                    TriggerMissingToothCamCombo.AddOption("Nissan HR16DE/QR25", (ushort)123);
                    TriggerMissingToothCamCombo.AddOption("Nissan VK45DE", (ushort)126);
                    TriggerMissingToothCamCombo.AddOption("Nissan VQ35DE", (ushort)122,         new Version(1,129));
                    TriggerMissingToothCamCombo.AddOption("Nissan QG18", (ushort)150,         new Version(1,129));
                    TriggerMissingToothCamCombo.AddOption("Porche 996 2000 variocam M96/70", (ushort)111);
                    TriggerMissingToothCamCombo.AddOption("Subaru 2-teeth", (ushort)154,      new Version(1,131));
                    TriggerMissingToothCamCombo.AddOption("Subaru MY06-MY14 WRX/STI", (ushort)148,       new Version(1,129));
                    TriggerMissingToothCamCombo.AddOption("Suzuki Swift 2012-2017 K12B", (ushort)130);
                    TriggerMissingToothCamCombo.AddOption("Suzuki Swift M15A 2005-2010", (ushort)137);
                    TriggerMissingToothCamCombo.AddOption("Suzuki K15B", (ushort)151,       new Version(1,129));
                    TriggerMissingToothCamCombo.AddOption("Toyota 1GR-FE", (ushort)124,    new Version(1,133));
                    TriggerMissingToothCamCombo.AddOption("Toyota 1GR-FE alt", (ushort)125);
                    TriggerMissingToothCamCombo.AddOption("Toyota 1UZ", (ushort)155,    new Version(1,133));
                    TriggerMissingToothCamCombo.AddOption("Toyota 2NR", (ushort)141);
                    TriggerMissingToothCamCombo.AddOption("Toyota 3UR-FE", (ushort)138);
                    TriggerMissingToothCamCombo.AddOption("Volvo B5244S", (ushort)143);
                    TriggerMissingToothCamCombo.AddOption("Volvo long-short", (ushort)103);
                    TriggerMissingToothCamCombo.AddOption("Volvo T5 VVT", (ushort)109);
                    TriggerMissingToothCamCombo.AddOption("Volvo T5 VVT early/exhaust cam", (ushort)113);
                    TriggerMissingToothCamCombo.AddOption("Volvo T6 VVT", (ushort)106);
                    TriggerMissingToothCamCombo.AddOption("VW 1.8T", (ushort)120);
                
                    TriggerMissingToothCamCombo.Link(settingsHandler["Trigger Missing tooth Camsync"]);
                    formGen.AddOneLineItem(TriggerMissingToothCamCombo, "Home signal", "", 32);


                    // All three fields share tag 1000001. hideAllTriggers hides that tag first and
                    // shows it again only when the trigger system is 1 and the missing-tooth home
                    // signal is 166.
                    LinkedNumericTextBox TriggerMissingtoothToothoffset1Edit = new LinkedNumericTextBox();
                    TriggerMissingtoothToothoffset1Edit.Link(settingsHandler["AdvTrigger CrankAccel RefOffset1"]);
                    formGen.AddOneLineItem(TriggerMissingtoothToothoffset1Edit, "Tooth offset 1", "", 1000001);


                    LinkedNumericTextBox TriggerMissingtoothToothoffset2Edit = new LinkedNumericTextBox();
                    TriggerMissingtoothToothoffset2Edit.Link(settingsHandler["AdvTrigger CrankAccel RefOffset2"]);
                    formGen.AddOneLineItem(TriggerMissingtoothToothoffset2Edit, "Tooth offset 2", "", 1000001);

                    LinkedNumericTextBox TriggerMissingtoothToothoffset3Edit = new LinkedNumericTextBox();
                    TriggerMissingtoothToothoffset3Edit.Link(settingsHandler["AdvTrigger CrankAccel MinDiff"]);
                    formGen.AddOneLineItem(TriggerMissingtoothToothoffset3Edit, "Min difference", "%", 1000001);



                    // Tag 35, shown for trigger systems 18, 34 and 82. The calibrate button below
                    // writes into this same setting.
                    LinkedNumericTextBox NissanWindowEdit = new LinkedNumericTextBox();
                    NissanWindowEdit.Link(settingsHandler["Trigger Nissan SyncSize"]);
                    formGen.AddOneLineItem(NissanWindowEdit, "Sync window size", "", 35);

                    // Tag 12211 is shown only for trigger system 18, not for 34 or 82, even though
                    // those also show the sync window size.
                    LinkedComboBox NissanCAScheck = new LinkedComboBox();
                    NissanCAScheck.AddOption("Normal", (ushort)0);
                    NissanCAScheck.AddOption("Accept some sync window errors", (ushort)1);
                    NissanCAScheck.Link(settingsHandler["Trigger Nissan Accept CAS Delay"]);
                    formGen.AddOneLineItem(NissanCAScheck, "CAS error detection", "", 12211);



                    // The button is added straight to SettingsPage.Controls, not through formGen.
                    // The generator's group hiding and layout therefore do not move or hide it.
                    // Its Visible flag is set directly in each hideAllTriggers branch, and its
                    // position is set in the GUIUpdatedEvent handler below.
                    FormGenButton calibrateNissanButton = new FormGenButton();
                    calibrateNissanButton.Visible = false;
                    calibrateNissanButton.BackColor = Color.Transparent;
                    calibrateNissanButton.Text = "Measure value...";
                    calibrateNissanButton.Width = 140;
                    calibrateNissanButton.Height = 22;
                    SettingsPage.Controls.Add(calibrateNissanButton);

                    // Measurement sequence: send general command 31, wait on a modal dialog while
                    // the user cranks the engine, read the realtime sync size, then send command
                    // 32. Because the message box blocks this thread, the value is read only after
                    // the user closes the dialog.
                    calibrateNissanButton.Click += new EventHandler(delegate (Object sender, EventArgs e)
                    {

                        //To run NissanTrg Calib
                        AddGeneralECUCommand((ushort)31, (ushort)0, (ushort)0);
                        //Show info regarding manual trig calib
                        DialogResult nrres = System.Windows.Forms.MessageBox.Show("To calculate correct sync window, please run engine for aprox 5 seconds on the starter\nwithout resetting the ECU.\n\nPress OK when done.", "Calibrate trigger",
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Information);

                        // The value is read before the dialog result is checked, so it is taken on
                        // Cancel as well; it is only used when the result is OK.
                        int resnr = (int)realtimeDataHandler["Nissan trg sync size"].Value;

                        // Command 32 is sent whether the user pressed OK or Cancel, so the ECU
                        // always gets the second command once the dialog closes.
                        AddGeneralECUCommand((ushort)32, (ushort)0, (ushort)0);

                        if (nrres == DialogResult.OK)
                        {
                            // This reads the realtime value again instead of using resnr, so a
                            // zero here means the ECU reported no signal at check time.
                            if (realtimeDataHandler["Nissan trg sync size"].Value == 0)
                            {
                                System.Windows.Forms.MessageBox.Show("No signal found!\nCheck trigger input wirings and settings!\nAlso make sure ECU was not resetted during measuring!", "Error!",
                                                                                       MessageBoxButtons.OK,
                                                                                       MessageBoxIcon.Error);
                            }
                            else
                            {

                                // Accepted results are even numbers from 4 to 40 inclusive. For
                                // example, 24 is stored, while 41, 2 or the odd value 7 show the
                                // failure message and leave the setting unchanged.
                                if (resnr > 40 || resnr < 4 || resnr % 2 != 0)
                                {
                                    System.Windows.Forms.MessageBox.Show("Unacceptable result!\"" + resnr.ToString() + "\". Measuring failed!.", "Errror!",
                                                                            MessageBoxButtons.OK,
                                                                            MessageBoxIcon.Error);
                                }
                                else //Successfull measuring
                                {
                                    System.Windows.Forms.MessageBox.Show("Sync windows for yourengine is " + resnr.ToString() +
                                                                                ".\nDO NOT forget to setup correct trigger angle as explained in the manual before attempting to startthe engine again!",
                                                                                   "Measuring done",
                                                                                   MessageBoxButtons.OK,
                                                                                   MessageBoxIcon.Information);

                                    // The raw, unscaled value is written into the same setting
                                    // that NissanWindowEdit is linked to. SendLoadedEvent then
                                    // raises that setting's loaded notification after the write.
                                    settingsHandler["Trigger Nissan SyncSize"].ValueIntNoScaleNativeUnit = resnr;
                                    settingsHandler["Trigger Nissan SyncSize"].SendLoadedEvent();
                                }


                            }
                        }
                    });

                    // Runs each time the generator reports a GUI update. The button is not part of
                    // the generated layout, so it is re-placed every time to follow
                    // NissanWindowEdit.
                    formGen.GUIUpdatedEvent += new EventHandler(delegate (Object sender, EventArgs e)
                    {
                        // The target is 50 pixels right of the edit box at the same top edge,
                        // converted from the edit box's coordinates into panel coordinates.
                        // BringToFront keeps it above the generated controls that may overlap that
                        // spot.
                        calibrateNissanButton.Location = formGen.CtrlPointToPanelPoint(new Point(NissanWindowEdit.Right + 50, NissanWindowEdit.Top), NissanWindowEdit);
                        calibrateNissanButton.BringToFront();
                    });


                    // Tag 123, shown by hideAllTriggers only for trigger system 17.
                    LinkedComboBox TriggerAudiSpecialCombo = new LinkedComboBox();
                    TriggerAudiSpecialCombo.AddOption("Standard Audi", (ushort)0);
                    TriggerAudiSpecialCombo.AddOption("Modified Cam position", (ushort)1);
                    TriggerAudiSpecialCombo.Link(settingsHandler["Trigger Audi Special"]);
                    formGen.AddOneLineItem(TriggerAudiSpecialCombo, "Cam signal position", "", 123);

                    // Tag 111 is hidden at the start of every hideAllTriggers run. It is shown
                    // again only by the branches that call ShowItemGroup(111): missing tooth, the
                    // 36-2-2-style list, the 8+1-style list, multitooth and the long cam-pattern
                    // list.
                    LinkedComboBox TriggerCamWindowCombo = new LinkedComboBox();
                    TriggerCamWindowCombo.AddOption("Before TDC cylinder 1", (ushort)0);
                    TriggerCamWindowCombo.AddOption("After TDC cylinder 1",  (ushort)1);
                    TriggerCamWindowCombo.Link(settingsHandler["Trigger Cam Window"]);
                    formGen.AddOneLineItem(TriggerCamWindowCombo, "Cam signal position", "", 111);



                    // Tags 33 and 34 are switched with SetGroupHide. Teeth count is shown for
                    // systems 1, 37 and 2; missing teeth only for 1 and 37.
                    LinkedNumericTextBox TriggerNumberOfTeethEdit = new LinkedNumericTextBox();
                    TriggerNumberOfTeethEdit.Link(settingsHandler["Trigger Toothcount"]);
                    formGen.AddOneLineItem(TriggerNumberOfTeethEdit, "Teethcount", "", 33);

                    LinkedNumericTextBox TriggerMissingToothEdit = new LinkedNumericTextBox();
                    TriggerMissingToothEdit.Link(settingsHandler["Trigger Missingtoothcount"]);
                    formGen.AddOneLineItem(TriggerMissingToothEdit, "Missing teeth", "", 34);

                    // Advanced trigger options group

                    formGen.AddGroupBox("Advanced trigger options");

                    // Tag 40 starts hidden on each hideAllTriggers run. It appears only when the
                    // trigger system is 1 and a non-zero missing-tooth home signal is chosen.
                    LinkedComboBox TriggerMissingToothWithoutCamCombo = new LinkedComboBox();
                    TriggerMissingToothWithoutCamCombo.AddOption("Disabled", (ushort)0);
                    TriggerMissingToothWithoutCamCombo.AddOption("Enabled (starts in Wasted Spark)", (ushort)1);
                    TriggerMissingToothWithoutCamCombo.Link(settingsHandler["Trigger MissingTooth StartWithoutCam"]);
                    formGen.AddOneLineItem(TriggerMissingToothWithoutCamCombo, "Unsynchronized start", "", 40);

                    // Tag 99001 is shown only for the missing-tooth systems 1 and 37. Selecting 1
                    // (user settings) reveals the tag 99101 group, and through it the dependent
                    // 99102, 99103 and 99104 fields.
                    LinkedComboBox AdvSettingsCombo = new LinkedComboBox();
                    AdvSettingsCombo.AddOption("Default (recommenced)", 0);
                    AdvSettingsCombo.AddOption("User settings", 1);
                    AdvSettingsCombo.Link(settingsHandler["Trigger Adv Enable"]);
                    formGen.AddOneLineItem(AdvSettingsCombo, "Advanced trigger options", "", 99001);

                    // Within the user-settings mode, values 3 and 5 show the tag 99102 tolerance
                    // field, and 6 shows the two tag 99104 thresholds. Values 0, 1, 2 and 4 show
                    // neither.
                    LinkedComboBox AdvSettingsExtraTolCombo = new LinkedComboBox();
                    AdvSettingsExtraTolCombo.AddOption("Default (recommenced)", 0);
                    AdvSettingsExtraTolCombo.AddOption("Adaptive cranking tolerances", 3);
                    AdvSettingsExtraTolCombo.AddOption("Adaptive cranking tolerances, odd cylinder count", 5);
                    AdvSettingsExtraTolCombo.AddOption("Extra tolerance at low RPM", 1);
                    AdvSettingsExtraTolCombo.AddOption("1.5 missing tooth (Renault Megane 3 RS)", 2);
                    AdvSettingsExtraTolCombo.AddOption("Bipolar missing teeth", 4);
                    AdvSettingsExtraTolCombo.AddOption("User defined missing tooth tolerance", 6);
                    AdvSettingsExtraTolCombo.Link(settingsHandler["Trigger Adv ExtraTolLowRPM"]);
                    formGen.AddOneLineItem(AdvSettingsExtraTolCombo, "Trigger time tolerance", "", 99101);

                    LinkedNumericTextBox AdvSettingsAdaptiveTol = new LinkedNumericTextBox();
                    AdvSettingsAdaptiveTol.Link(settingsHandler["Trigger Adv Crank Tolerance"]);
                    formGen.AddOneLineItem(AdvSettingsAdaptiveTol, "Missing tooth tolerance","% (of longest tooth)", 99102);

                    LinkedNumericTextBox AdvSettingsCrankingMinOverRun = new LinkedNumericTextBox();
                    AdvSettingsCrankingMinOverRun.Link(settingsHandler["Trigger Adv Missing Tolerance Cranking"]);
                    formGen.AddOneLineItem(AdvSettingsCrankingMinOverRun, "Missing tooth threshold, cranking", "min % of normal tooth", 99104);

                    LinkedNumericTextBox AdvSettingsMinOverRun = new LinkedNumericTextBox();
                    AdvSettingsMinOverRun.Link(settingsHandler["Trigger Adv Missing Tolerance"]);
                    formGen.AddOneLineItem(AdvSettingsMinOverRun, "Missing tooth threshold, running", "min % of normal tooth", 99104);

                    // This and the gating combo below share tag 99101 with the tolerance combo, so
                    // all three appear together.
                    LinkedComboBox AdvSettingsCrankingMissingIgnore2ndGap= new LinkedComboBox();
                    AdvSettingsCrankingMissingIgnore2ndGap.AddOption("Disabled (default)", 0);
                    AdvSettingsCrankingMissingIgnore2ndGap.AddOption("Enabled", 1);
                    AdvSettingsCrankingMissingIgnore2ndGap.Link(settingsHandler["Trigger Adv Crank Missing Ignore Second Gap"]);
                    formGen.AddOneLineItem(AdvSettingsCrankingMissingIgnore2ndGap, "Ignore second missing gap", "", 99101);

                    LinkedComboBox AdvSettingsGatingCombo = new LinkedComboBox();
                    AdvSettingsGatingCombo.AddOption("Disabled (default)", 0);
                    AdvSettingsGatingCombo.AddOption("Enabled", 1);
                    AdvSettingsGatingCombo.Link(settingsHandler["Trigger Adv Crank Missing Gateing Enable"]);
                    formGen.AddOneLineItem(AdvSettingsGatingCombo, "Missing gap gating", "", 99101);

                    // Both gating limits carry tag 99103 and are shown only when gating is enabled
                    // (1) while the advanced mode is 1.
                    LinkedNumericTextBox AdvSettingsGatingMin = new LinkedNumericTextBox();
                    AdvSettingsGatingMin.Link(settingsHandler["Trigger Adv Crank Missing Gateing Min"]);
                    formGen.AddOneLineItem(AdvSettingsGatingMin, "Min window count", "teeth after cam signal", 99103);

                    LinkedNumericTextBox AdvSettingsGatingMax = new LinkedNumericTextBox();
                    AdvSettingsGatingMax.Link(settingsHandler["Trigger Adv Crank Missing Gateing Max"]);
                    formGen.AddOneLineItem(AdvSettingsGatingMax, "Max window count", "teeth after cam signal", 99103);


                    // Trigger angle group

                    formGen.AddGroupBox("Trigger angle");

                    // No group tag is given, so the first tooth angle is visible for every trigger
                    // system.
                    LinkedNumericTextBox TriggerFirstToothAngleEdit = new LinkedNumericTextBox();
                    TriggerFirstToothAngleEdit.Link(settingsHandler["Trigger Firsttoothangle"]);
                    formGen.AddOneLineItem(TriggerFirstToothAngleEdit, "First tooth angle", "Degrees BTDC cyl1");

                    formGen.AddGroupBox("Trigger angle options");

                    // The options below also have no tag, so the handlers never hide them.
                    LinkedCheckBox AngleFuelInhibitCheck = new LinkedCheckBox();
                    AngleFuelInhibitCheck.Link(settingsHandler["Inhibit Fuel"]);
                    formGen.AddOneLineItem(AngleFuelInhibitCheck, "Disable fuel", "");

                    LinkedCheckBox AngleIgnitioInhibitCheck = new LinkedCheckBox();
                    AngleIgnitioInhibitCheck.Link(settingsHandler["Inhibit Ignition"]);
                    formGen.AddOneLineItem(AngleIgnitioInhibitCheck, "Disable ignition", "");

                    LinkedCheckBox LockIgnitionInhibitCheck = new LinkedCheckBox();
                    LockIgnitionInhibitCheck.Link(settingsHandler["Ign Enable Lock Angle"]);
                    formGen.AddOneLineItem(LockIgnitionInhibitCheck, "Lock ignition angle", "");

                    LinkedNumericTextBox LockIgnitionInputAngleEdit = new LinkedNumericTextBox();
                    LockIgnitionInputAngleEdit.Link(settingsHandler["Ign Angle Lock"]);
                    formGen.AddOneLineItem(LockIgnitionInputAngleEdit, "Ignition lock angle", "degrees BTDC");
                    



                    // Recomputes trigger decoder visibility from the current setting values. It
                    // first hides the conditional tags (12211, 111, the 99xxx family, 1000001 and
                    // 40). Then exactly one branch, chosen by the trigger system code, sets tags
                    // 31–35 and 123, re-shows what applies, sets the Nissan button's visibility
                    // and calls ArangeControls. The hide-then-show order matters: without the
                    // leading hides, fields from a previously chosen system would remain visible.
                    EventHandler hideAllTriggers = new EventHandler(delegate (Object sender, EventArgs e)
                    {
                        // During a bulk load, each setting's SettingLoaded would otherwise trigger
                        // a relayout. LoadingCompleted calls this handler once the load ends.
                        if (settingsHandler.IsLoading)
                            return;

                        formGen.HideItemGroup(12211);
                        formGen.HideItemGroup(111);
                        formGen.HideItemGroup(99001);
                        formGen.HideItemGroup(99101);
                        formGen.HideItemGroup(99102);
                        formGen.HideItemGroup(99103);
                        formGen.HideItemGroup(99104);
                        formGen.HideItemGroup(1000001);
                        formGen.HideItemGroup(40);

                        // Code 0 (distributor) needs no tooth, cam or decoder-specific fields, so
                        // tags 31–35 and 123 are all hidden and no extra group is shown.
                        if (TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 0) //Distributor, one pulse per cyl
                        {
                            formGen.SetGroupHide(31, true);
                            formGen.SetGroupHide(32, true);
                            formGen.SetGroupHide(33, true);
                            formGen.SetGroupHide(34, true);
                            formGen.HideItemGroup(35);
                            formGen.HideItemGroup(123);

                            calibrateNissanButton.Visible = false;

                            formGen.ArangeControls();
                        }
                        else if (TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 1 || TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 37) //Missing tooth
                        {
                            // Codes 1 and 37 share this branch. Teeth count and missing teeth (33,
                            // 34) are shown, and tag 32 is shown only for 1. For 37, the later ==1
                            // checks also keep tags 40 and 1000001 hidden.
                            formGen.SetGroupHide(31, true);

                            if (TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 37) //Missing tooth on cam doesnżt have cam input
                                formGen.HideItemGroup(32);
                            else
                                formGen.ShowItemGroup(32);

                            formGen.SetGroupHide(33, false);
                            formGen.SetGroupHide(34, false);
                            formGen.HideItemGroup(35);
                            formGen.HideItemGroup(123);

                            formGen.ShowItemGroup(111);

                            calibrateNissanButton.Visible = false;

                            if (TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 1 && TriggerMissingToothCamCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                                formGen.ShowItemGroup(40);

                            if (TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 1 && TriggerMissingToothCamCombo.Setting.ValueIntNoScaleNativeUnit == 166)
                                formGen.ShowItemGroup(1000001);


                            formGen.ShowItemGroup(99001);

                            // The advanced sub-fields depend on three combos at once. They only
                            // appear when the advanced mode is 1, so changing the tolerance or
                            // gating combo while in default mode changes nothing visible.
                            if (AdvSettingsCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                            {
                                formGen.ShowItemGroup(99101);

                                if (AdvSettingsExtraTolCombo.Setting.ValueIntNoScaleNativeUnit == 3 ||
                                        AdvSettingsExtraTolCombo.Setting.ValueIntNoScaleNativeUnit == 5)
                                {
                                    formGen.ShowItemGroup(99102);
                                }
                                else if (AdvSettingsExtraTolCombo.Setting.ValueIntNoScaleNativeUnit == 6)
                                {
                                    formGen.ShowItemGroup(99104);
                                }

                                if (AdvSettingsGatingCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                                {
                                    formGen.ShowItemGroup(99103);
                                }
                            }

                            formGen.ArangeControls();
                        }
                        else if (TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 35 || // Chrysler Hemi SRT-8
													TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 25 || // Subaru 36-2-2-2
													TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 31 || // Mazda RX8
													TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 27 || // EVO X Modern method
													TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 27 || // EVO X Modern method
													TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 66 || // Mitsubishi 6G75
													TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 43 || // Mercury Marine
													TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 67 || // Polaris 6-1
													TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 68 || // Mercedes-Benz OM501/502
													TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 85 || // Jeep 1V crank, 2 cam (Wrangler 2006 4.0L)
													TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 83 || // Mini Cooper
													TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 40 || // Renix 66-2-2-2
													TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 52 || // Renix 44-2-2
													TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 50 || // Jeep 18-2-2-2
													TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 41 || // VQ-35
													TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 49 || // QR25/HR16
													TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 45 || // QG18
													TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 80 || // V-Max
                                                    TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 86 || // Honda CRF450
                                                    TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 60 || // GM LSx, any cam
                                                    TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 28 || // K-Series
													TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 73 || // K-Series 620T
													TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 53 || // Suzuki Swift
													TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 59) // Suzuki Swift
										{
                            // The crank-pattern systems in this list keep only the missing-tooth
                            // home signal (32) and the cam window (111). They hide tooth counts
                            // because the decoder type fixes them.
                            formGen.SetGroupHide(31, true);
                            formGen.SetGroupHide(32, false);
                            formGen.SetGroupHide(33, true);
                            formGen.SetGroupHide(34, true);
                            formGen.HideItemGroup(35);
                            formGen.HideItemGroup(123);

                            formGen.ShowItemGroup(111);

                            calibrateNissanButton.Visible = false;

                            formGen.ArangeControls();
                        }
                        else if (TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 36 || // Rover V8
                                                        TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 51 || // GM LT5
                                                        TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 54 || // Yamaha 4+1
                                                        TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 71 || // Lotus Elise 910 6+1
                                                        TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 62) // Yamaha 4+1v2
										{
                            // For codes 36, 51, 54, 62 and 71, the home signal comes from the tag
                            // 31 selector instead of 32, and no tooth counts are shown.
                            formGen.SetGroupHide(31, false);
                            formGen.SetGroupHide(32, true);
                            formGen.SetGroupHide(33, true);
                            formGen.SetGroupHide(34, true);
                            formGen.HideItemGroup(35);
                            formGen.HideItemGroup(123);

                            formGen.ShowItemGroup(111);

                            calibrateNissanButton.Visible = false;

                            formGen.ArangeControls();
                        }
                        else if (TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 2) //multi tooth
                        {
                            // Multitooth shows the tag 31 home selector and the teeth count, but
                            // not missing teeth, since a multitooth wheel has none.
                            formGen.SetGroupHide(31, false);
                            formGen.SetGroupHide(32, true);
                            formGen.SetGroupHide(33, false);
                            formGen.SetGroupHide(34, true);
                            formGen.HideItemGroup(35);
                            formGen.HideItemGroup(123);

                            formGen.ShowItemGroup(111);

                            calibrateNissanButton.Visible = false;

                            formGen.ArangeControls();
                        }
                        else if (TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 17) //Audi 5 cyl
                        {
                            // Audi 5 cylinder is the only code that shows the tag 123 cam position
                            // combo; tag 111 stays hidden from the initial reset.
                            formGen.HideItemGroup(31);
                            formGen.HideItemGroup(32);
                            formGen.HideItemGroup(33);
                            formGen.HideItemGroup(34);
                            formGen.HideItemGroup(35);
                            formGen.ShowItemGroup(123);

                            calibrateNissanButton.Visible = false;

                            formGen.ArangeControls();
                        }
                        else if (TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 18) //Nissan CAS 1.1MS
                        {
                            // Code 18 is the only branch that makes the Nissan button visible and
                            // shows tag 12211. The measurement and the error-detection option
                            // therefore apply only here, while the window size (35) is also shared
                            // by codes 34 and 82.
                            formGen.HideItemGroup(31);
                            formGen.HideItemGroup(32);
                            formGen.HideItemGroup(33);
                            formGen.HideItemGroup(34);
                            formGen.ShowItemGroup(35);
                            formGen.HideItemGroup(123);

                            formGen.ShowItemGroup(12211);

                            calibrateNissanButton.Visible = true;

                            formGen.ArangeControls();
                        }
                        else if (TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 34 || TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 82) //Nissan CAS 1.1MS v2 | V3
                        {
                            // Codes 34 and 82 show the sync window size, but hide the calibrate
                            // button and the error-detection combo.
                            formGen.HideItemGroup(31);
                            formGen.HideItemGroup(32);
                            formGen.HideItemGroup(33);
                            formGen.HideItemGroup(34);
                            formGen.ShowItemGroup(35);
                            formGen.HideItemGroup(123);

                            calibrateNissanButton.Visible = false;

                            formGen.ArangeControls();
                        }
                        else if (TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 19 || // 4/2
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 20 || // 4/2 inv
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 65 || // Mitsubi 6G72
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 21 || // Honda CRV-04
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 22 || // Honda CRV-07 CAMless
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 30 || // Honda CRV-07 CAMless3
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 23 || // Subaru EJ20
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 47 || // Subaru EJ25
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 69 || // Subaru/Toyota FA20
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 70 || // Subaru EZ30
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 72 || // GM Vortech 4200
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 24 || // Suzuki G13B
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 57 || // Suzuki G16B
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 58 || // Kawasaki Ski
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 48 || // Diahatsu Mira
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 44 || // Ford Cosworth
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 84 || // Mercedes-Benz S600
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 61 || // Diahatsu Mira 4cyl
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 81 || // Diahatsu 1KRVET
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 55 || // Harley EVO
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 56 || // 720 Pulse
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 63 || // Nissan VQ30DE
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 29 || // Suzuki GSX
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 64 || // Mercury V6 90 Odd fire Dist trigger
														TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 32) // Viper Gen2
										{
                            // These fixed-pattern systems need none of the tooth or home selectors
                            // and only show the cam window position (111).
                            formGen.HideItemGroup(31);
                            formGen.HideItemGroup(32);
                            formGen.HideItemGroup(33);
                            formGen.HideItemGroup(34);
                            formGen.HideItemGroup(35);
                            formGen.HideItemGroup(123);
                            formGen.ShowItemGroup(111);

                            calibrateNissanButton.Visible = false;

                            formGen.ArangeControls();
                        }
                        else if (TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 33 || //Vr-LS1
													TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 38 || // 96 - 97 MX5 Cam Trigger
												TriggerSystemCombo.Setting.ValueIntNoScaleNativeUnit == 39) // Mazda MX5 NB 99-04
										{
                            // For codes 33, 38 and 39, every conditional tag stays hidden,
                            // including 111, because this branch has no ShowItemGroup call.
                            formGen.HideItemGroup(31);
                            formGen.HideItemGroup(32);
                            formGen.HideItemGroup(33);
                            formGen.HideItemGroup(34);
                            formGen.HideItemGroup(35);
                            formGen.HideItemGroup(123);

                            calibrateNissanButton.Visible = false;
                            formGen.ArangeControls();


                        }


                    });

                    // Each control that affects hideAllTriggers is wired twice.
                    // SelectedIndexChanged covers edits in the UI, and the setting's SettingLoaded
                    // covers values arriving from a load.
                    TriggerSystemCombo.SelectedIndexChanged += hideAllTriggers;
                    settingsHandler["Trigger Wheeltype"].SettingLoaded += hideAllTriggers;

                    AdvSettingsCombo.SelectedIndexChanged += hideAllTriggers;
                    AdvSettingsCombo.Setting.SettingLoaded += hideAllTriggers;

                    AdvSettingsExtraTolCombo.SelectedIndexChanged += hideAllTriggers;
                    AdvSettingsExtraTolCombo.Setting.SettingLoaded += hideAllTriggers;

                    AdvSettingsGatingCombo.SelectedIndexChanged += hideAllTriggers;
                    AdvSettingsGatingCombo.Setting.SettingLoaded += hideAllTriggers;

                    TriggerMissingToothCamCombo.SelectedIndexChanged += hideAllTriggers;
                    TriggerMissingToothCamCombo.Setting.SettingLoaded += hideAllTriggers;

                    // Recomputes trigger and home input visibility. It handles the trigger side
                    // first, then the home side, and finally updates which home options are
                    // disabled. One ArangeControls call at the end applies the layout.
                    EventHandler hideAllInputs = new EventHandler(delegate (Object sender, EventArgs e)
                    {
                        // Skipped during bulk loads for the same reason as hideAllTriggers;
                        // LoadingCompleted and VersionUpdated call it afterwards.
                        if (settingsHandler.IsLoading)
                            return;

                        //Hide trigger digital levels by default
                        formGen.HideItemGroup(1111);
                        // Example: a digital trigger (0) with custom levels (1) shows tags 11 and
                        // 1111 and hides 12 and 13. A VR type (1 or 10) with automatic tracking
                        // (1) hides 11, shows 12 and hides the table (13).
                        if (TriggerTypeCombo.Setting.ValueIntNoScaleNativeUnit == 0) //Digital selected
                        {
                            formGen.ShowItemGroup(11);
                            formGen.HideItemGroup(12);
                            formGen.HideItemGroup(13);

                            if (TriggerCustomDigitalLevelsCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                                formGen.ShowItemGroup(1111);

                        }
                        else
                        {

                            // The custom threshold boxes (1111) were already hidden above and stay
                            // hidden for VR types whatever the threshold combo holds.
                            formGen.HideItemGroup(11);
                            formGen.ShowItemGroup(12);

                            formGen.SetGroupHide(13, TriggerVoltageModeCombo.Setting.ValueIntNoScaleNativeUnit == 0 ? false : true);
                        }

                        // HOME INPUT

                        formGen.ShowItemGroup(20);
                        // These home tags start hidden, and each branch below shows only what
                        // applies. Tags 1211 and 211 are re-shown only in the digital home branch.
                        formGen.HideItemGroup(25);
						formGen.HideItemGroup(1211);
                        formGen.HideItemGroup(211);
                        // The MINI check comes first, so its layout wins over any home type value.
                        // Only the type selector and the explanatory label are shown.
                        if (settingsHandler.isMINI)
                        {
                            formGen.ShowItemGroup(20);
                            formGen.HideItemGroup(21);
                            formGen.HideItemGroup(22);
                            formGen.HideItemGroup(23);
                            formGen.HideItemGroup(24);
                            formGen.ShowItemGroup(25);
                        }
                        else if (HomeTypeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        {
                            // Digital home: polarity, pullup and threshold mode are shown, and the
                            // custom boxes appear only when the home threshold combo is 1.
                            formGen.ShowItemGroup(21);
                            formGen.ShowItemGroup(22);
                            formGen.HideItemGroup(23);
							formGen.HideItemGroup(24);

							formGen.ShowItemGroup(211);

							if (HomeCustomDigitalLevelsCombo.Setting.ValueIntNoScaleNativeUnit == 1)
								formGen.ShowItemGroup(1211);
							
						} else if (HomeTypeCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                        {

                            // VR home: polarity and voltage mode are shown without the pullup. The
                            // table (24) appears only for manual mode 0.
                            formGen.ShowItemGroup(21);
                            formGen.HideItemGroup(22);
                            formGen.ShowItemGroup(23);
                            formGen.SetGroupHide(24, HomeVoltageModeCombo.Setting.ValueIntNoScaleNativeUnit == 0 ? false : true);
                        }
                        else if (HomeTypeCombo.Setting.ValueIntNoScaleNativeUnit == 3) //MAP
                        {
                            //All unrelevant
                            formGen.HideItemGroup(21);
                            // MAP home uses only its own threshold field, handled by the tag 241
                            // check below.
                            formGen.HideItemGroup(22);
                            formGen.HideItemGroup(23);
                            formGen.HideItemGroup(24);
                        }
                        else
                        {
                            // Covers "Not used" (2), "On digital input X" (4) and any other stored
                            // value.
                            formGen.HideItemGroup(21);
                            formGen.HideItemGroup(22);
                            formGen.HideItemGroup(23);
                            formGen.HideItemGroup(24);
                        }


                        // This check is kept outside the chain above. On a MINI unit, a stored MAP
                        // type therefore still shows the MAP threshold.
                        if (HomeTypeCombo.Setting.ValueIntNoScaleNativeUnit == 3)
                            formGen.ShowItemGroup(241);
                        else
                            formGen.HideItemGroup(241);

                        if (settingsHandler.isMINI)
                        {
                            // Disables the first two options on MINI units. In this combo,
                            // positions 0 and 1 hold values 0 and 1 (digital and VR), so they
                            // match either way.
                            HomeTypeCombo.itemsToDisable = new List<int>(new int[] { 0, 1 });
                        }
                        else
                        {
                            HomeTypeCombo.itemsToDisable = new List<int>();
                        }

                        // Called once after all show and hide calls so the layout reflects the
                        // final state of every tag.
                        formGen.ArangeControls();
                    });

                    // The same two-way wiring as for hideAllTriggers: user selection changes and
                    // per-setting loads both re-run the input visibility.
                    TriggerTypeCombo.SelectedIndexChanged += hideAllInputs;
                    HomeTypeCombo.SelectedIndexChanged += hideAllInputs;
                    settingsHandler["Trigger Input Type"].SettingLoaded += hideAllInputs;
                    settingsHandler["Home Input Type"].SettingLoaded += hideAllInputs;

                    TriggerVoltageModeCombo.SelectedIndexChanged += hideAllInputs;
                    TriggerVoltageModeCombo.Setting.SettingLoaded += hideAllInputs;

                    HomeVoltageModeCombo.SelectedIndexChanged += hideAllInputs;
                    HomeVoltageModeCombo.Setting.SettingLoaded += hideAllInputs;

                    TriggerCustomDigitalLevelsCombo.SelectedIndexChanged += hideAllInputs;
                    TriggerCustomDigitalLevelsCombo.Setting.SettingLoaded += hideAllInputs;

                    HomeCustomDigitalLevelsCombo.SelectedIndexChanged += hideAllInputs;
                    HomeCustomDigitalLevelsCombo.Setting.SettingLoaded += hideAllInputs;

                    // After a bulk load, both handlers run once with IsLoading cleared. This
                    // covers all the SettingLoaded events they skipped during the load.
                    settingsHandler.LoadingCompleted += hideAllTriggers;
                    settingsHandler.LoadingCompleted += hideAllInputs;
                    settingsHandler.VersionUpdated += hideAllInputs;
                    // hideAllInputs returns early while IsLoading is set. This separate handler
                    // has no such check, so the MINI option restriction is updated on every
                    // version update.
                    settingsHandler.VersionUpdated += new EventHandler(delegate (Object sender, EventArgs e)
                    {
                        if (settingsHandler.isMINI)
                        {
                            HomeTypeCombo.itemsToDisable = new List<int>(new int[] { 0, 1 });
                        }
                        else
                        {
                            HomeTypeCombo.itemsToDisable = new List<int>();
                        }
                    });

                    // Run once when the page is built so visibility matches the values already
                    // loaded, without waiting for a change or load event. hideAllInputs runs
                    // first, then hideAllTriggers.
                    hideAllInputs(this, EventArgs.Empty);
                    hideAllTriggers(this, EventArgs.Empty);
                }
            );


            }

        }
    }
