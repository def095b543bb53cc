/*
 * Builds four settings pages of the main form's settings tree: upshift cut, rolling launch
 * control, downshift cut and VVT cam position inputs. Each page method adds a SettingsPanelPage
 * under the given tree node right away, but fills it only when the page raises CreatePageEvent. In
 * that handler an AutoFormGenerator stacks group boxes, combo boxes, numeric boxes and tables,
 * each linked by name to an entry in settingsHandler. Most rows are tagged with an item group
 * number, and a local CheckHideAndVisibleItem handler hides or shows whole groups from the current
 * setting values, then lays the page out again. That handler is wired to combo selection changes
 * and to SettingLoaded of the deciding settings, and on the first three pages also to
 * settingsHandler.LoadingCompleted; it is also run once right after wiring. The cam position page
 * reuses one helper four times on one form and keeps their groups apart by adding the sensor
 * number to 10 and 20.
 */
using FenleLin;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using CaltaVex;
using System;
using System.Data.Common;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Runtime.Serialization.Formatters;
using System.Timers;
using System.Windows.Forms;
using Helpers = FenleLin.Helpers;
using System.Windows.Forms.DataVisualization.Charting;
using static SourceGrid.Grid;

namespace main
{
    public partial class Main : System.Windows.Forms.Form
    {
        // Cam pos 1 and 2 is for VVT1 (pos 1 is intake, 2 is exhaust if racing style with two independant pos sensors) 
        // Cam pos 3 and 4 us for VVT2

        /*
		 * Shiftcut
		 * */
        private void AddSettingsPage_Shiftcut(TreeNode treeNodeParent)
        {
            // Only the page shell is built and added to the tree here; every control is created
            // inside the CreatePageEvent handler, so none of the locals below exist until that
            // event is raised.
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Shiftcut", this, "settings-motorsport-shiftcut", 119);
            var tn = AddSettingsPage(SettingsPage, treeNodeParent);


            // Controls, the visibility handler and its subscriptions are all created in this
            // delegate, so the captured locals (formGen and the combos) belong to the run of the
            // event that created them.
            SettingsPage.CreatePageEvent += delegate (object sender, EventArgs e)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Shiftcut");

                // The Enable setting has three values; value 2 (enable by digital input) counts as
                // enabled in the visibility handler, which only tests for zero.
                LinkedComboBox EnableCombo = new LinkedComboBox();
                EnableCombo.AddOption("Disabled", 0);
                EnableCombo.AddOption("Enabled", 1);
                EnableCombo.AddOption("Enabled by digital input \"Shiftcut Enable\"", 2);
                EnableCombo.Link(settingsHandler["Shiftcut Enable"]);
                formGen.AddOneLineItem(EnableCombo, "Enable shiftcut", "");


                // Options are listed in display order, not value order: value 3 sits second, and 1
                // and 2 come after 5. The handler below therefore compares stored values, never
                // combo indexes. Values 3 to 6 form one visibility case, 0 another, and 1 and 2
                // fall to the else branch.
                LinkedComboBox ModeCombo = new LinkedComboBox();
                ModeCombo.AddOption("Timed pulse (Shiftcut input)", 0);
                ModeCombo.AddOption("Timed pulse with table (Shiftcut input)", 3);
                ModeCombo.AddOption("Timed pulse from sequential gearbox control", 4);
                ModeCombo.AddOption("Timed pulse from automatic transmission control", 5);
                ModeCombo.AddOption("Input controlled (Shiftcut input)", 1);
                ModeCombo.AddOption("Input controlled (Clutch switch input)", 2);
                ModeCombo.AddOption("Shift Force controlled (Strain gauge)", 6);
                ModeCombo.Link(settingsHandler["Shiftcut Mode"]);
                // Item groups on this page: 10 conditions, 11 fixed cut time, 12 ignition retard
                // tables, 13 gear feedback combos and the cut time table, 15 drop tables, 111 max
                // cut time.
                formGen.AddOneLineItem(ModeCombo, "Shiftcut mode", "", 10);


                LinkedNumericTextBox linkedNumericTextBox10;

                linkedNumericTextBox10 = new LinkedNumericTextBox();
                linkedNumericTextBox10.Link(settingsHandler["Shiftcut cut time"]);
                // Group 11 holds only this fixed cut time, which the handler shows just in mode 0.
                formGen.AddOneLineItem(linkedNumericTextBox10, "Cut time", "sec", 11);

                // Value 3 here is the only output that lets the handler show the drop % tables of
                // group 15.
                LinkedComboBox CutOutputCombo = new LinkedComboBox();
                CutOutputCombo.AddOption("Cut Ignition", 0);
                CutOutputCombo.AddOption("Cut Fuel", 1);
                CutOutputCombo.AddOption("Cut Fuel+Ignition", 2);
                CutOutputCombo.AddOption("Drop % with tables", 3);
                CutOutputCombo.Link(settingsHandler["Shiftcut Output"]);
                formGen.AddOneLineItem(CutOutputCombo, "Cut output", "", 10);

                LinkedComboBox AnalogSensorCombo;

                AnalogSensorCombo = new LinkedComboBox();
                AnalogSensorCombo.AddOption("Disabled", 0);
                AnalogSensorCombo.AddOption("Enabled", 1);
                AnalogSensorCombo.Link(settingsHandler["Shiftcut AnalogGearSensor Abort"]);
                // Both feedback combos use group 13, which the handler shows only for modes 3 to 6
                // while Enable is nonzero.
                formGen.AddOneLineItem(AnalogSensorCombo, "Analog gear sensor feedback", "", 13);

                LinkedComboBox GearCounFeedbackCombo;

                GearCounFeedbackCombo = new LinkedComboBox();
                GearCounFeedbackCombo.AddOption("Disabled", 0);
                GearCounFeedbackCombo.AddOption("Enabled", 1);
                GearCounFeedbackCombo.Link(settingsHandler["ShiftCut Gear Counter Abort"]);
                formGen.AddOneLineItem(GearCounFeedbackCombo, "Gear Counter feedback", "", 13);

                // The conditions box is tagged 10, the same group as its rows.
                formGen.AddGroupBox("Shiftcut conditions", 10);

                LinkedNumericTextBox linkedNumericTextBox4;

                linkedNumericTextBox4 = new LinkedNumericTextBox();
                linkedNumericTextBox4.Link(settingsHandler["Shiftcut cut above TPS"]);
                formGen.AddOneLineItem(linkedNumericTextBox4, "Enable cut above TPS", "%", 10);

                LinkedNumericTextBox linkedNumericTextBox6;

                linkedNumericTextBox6 = new LinkedNumericTextBox();
                linkedNumericTextBox6.Link(settingsHandler["Shiftcut cut above RPM"]);
                formGen.AddOneLineItem(linkedNumericTextBox6, "Enable cut above RPM", "", 10);

                LinkedNumericTextBox linkedNumericTextBox8;

                linkedNumericTextBox8 = new LinkedNumericTextBox();
                linkedNumericTextBox8.Link(settingsHandler["Shiftcut Ondelay Time"]);
                formGen.AddOneLineItem(linkedNumericTextBox8, "Activation delay time", "sec", 10);

                LinkedNumericTextBox linkedNumericTextBox16;

                linkedNumericTextBox16 = new LinkedNumericTextBox();
                linkedNumericTextBox16.Link(settingsHandler["ShiftCut React Time"]);
                formGen.AddOneLineItem(linkedNumericTextBox16, "Reactivation time", "sec", 10);

                LinkedNumericTextBox linkedNumericTextBox13;

                linkedNumericTextBox13 = new LinkedNumericTextBox();
                linkedNumericTextBox13.Link(settingsHandler["Shiftcut MaxTime"]);
                // Group 111 gives this row its own switch: it is shown for mode 0 and for modes 1
                // and 2, but stays hidden for modes 3 to 6 and when disabled.
                formGen.AddOneLineItem(linkedNumericTextBox13, "Max cut time", "", 111);


                // This box is tagged 12, but the table inside it is tagged 13. The table therefore
                // follows the mode 3 to 6 rule together with the feedback combos, not the retard
                // tables.
                formGen.AddGroupBox("Shiftcut time", 12);
                LinkedTableControllerDynamicTable TableCtrl11 = CreateLinkTableHelper("ShiftCut TimeTable", formGen);
                formGen.AddTableController(TableCtrl11, "Shiftcut time table", "Cut time (sec)", "X", "Y", 13);


                // All three retard tables use group 12, which is shown in every enabled mode
                // except mode 0.
                formGen.AddGroupBox("Shiftcut ignition retard", 12);

                LinkedTableControllerDynamicTable TableCtrl1;
                LinkedTableControllerDynamicTable TableCtrl2;
                LinkedTableControllerDynamicTable TableCtrl3;

                TableCtrl1 = CreateLinkTableHelper("Shiftcut Retard Angle", formGen);
                formGen.AddTableController(TableCtrl1, "Retard angle", "Ignition retard (degrees)", "X", "Y", 12);

                TableCtrl2 = CreateLinkTableHelper("Shiftcut Retard Time", formGen);
                formGen.AddTableController(TableCtrl2, "Hold time", "Hold time (sec)", "X", "Y", 13);

                TableCtrl3 = CreateLinkTableHelper("Shiftcut Retard BackTime", formGen);
                formGen.AddTableController(TableCtrl3, "Ramp back time", "Ramp time (sec)", "X", "Y", 12);

                // Both drop tables are tagged 15 and depend on Cut output, not on Mode.
                formGen.AddGroupBox("Shiftcut drop %", 15);

                LinkedTableControllerDynamicTable TableCtrl4;
                LinkedTableControllerDynamicTable TableCtrl5;

                TableCtrl4 = CreateLinkTableHelper("ShiftCut Drop Fuel Table", formGen);
                formGen.AddTableController(TableCtrl4, "Fuel drop", "% cut", "X", "Y", 15);

                TableCtrl5 = CreateLinkTableHelper("ShiftCut Drop Ign Table", formGen);
                formGen.AddTableController(TableCtrl5, "Ignition drop", "% cut", "X", "Y", 15);


                // Recomputes visible groups from the Enable, Mode and Cut output values. Groups
                // that only some cases show (111, 800, 13, 15) are first hidden and then shown
                // again where a case needs them, so the result depends only on current values.
                // Example: Enable 1, Mode 4, Output 3 shows 10, 12, 13 and 15 and leaves 11, 111
                // and 800 hidden.
                EventHandler CheckHideAndVisibleItem = delegate (object sender, EventArgs e)
                {
                    // Calls that arrive while settingsHandler reports loading are ignored. The
                    // LoadingCompleted subscription below runs the handler again once loading
                    // ends.
                    if (settingsHandler.IsLoading)
                        return;

                    formGen.HideItemGroup(111);
                    formGen.HideItemGroup(800);

                    // Any nonzero Enable, including 2, takes the else branch. When disabled, 10,
                    // 11 and 12 are hidden, and 111 stays hidden from the reset above.
                    if (EnableCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                    {
                        // Disabled
                        formGen.HideItemGroup(10);
                        formGen.HideItemGroup(11);
                        formGen.HideItemGroup(12);
                    }
                    else
                    {
                        // Mode 0 is the only case that shows the fixed cut time (11) together with
                        // max cut time (111); it hides the retard tables.
                        if (ModeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        {
                            formGen.ShowItemGroup(10);  // Some shiftcut conditions
                            formGen.ShowItemGroup(11);  // Cut time
                            formGen.HideItemGroup(12);  // No ignition retard

                            formGen.ShowItemGroup(111);    // Max cut time
                        }
                        else if (ModeCombo.Setting.ValueIntNoScaleNativeUnit == 3 ||
                            ModeCombo.Setting.ValueIntNoScaleNativeUnit == 4 ||
                            ModeCombo.Setting.ValueIntNoScaleNativeUnit == 5 ||
                            ModeCombo.Setting.ValueIntNoScaleNativeUnit == 6)
                        {
                            // Modes 3 to 6 show conditions and retard tables, while 11 and 111
                            // remain hidden.
                            formGen.ShowItemGroup(10);  // Some shiftcut conditions
                            formGen.HideItemGroup(11);  // Cut time
                            formGen.ShowItemGroup(12);  // Have ignition retard
                        }
                        else
                        {
                            // Modes 1 and 2, and any other unlisted value, land here. They behave
                            // like modes 3 to 6 but also show max cut time (111).
                            formGen.ShowItemGroup(10);  // Some shiftcut conditions
                            formGen.HideItemGroup(11);  // Cut time
                            formGen.ShowItemGroup(12);  // Have ignition retard
                            formGen.ShowItemGroup(111);    // Max cut time
                        }
                    }

                    // Group 13 is reset to hidden on every call and shown only for modes 3 to 6
                    // with a nonzero Enable; for example, Enable 0 with Mode 5 leaves it hidden.
                    formGen.HideItemGroup(13);

                    if ((ModeCombo.Setting.ValueIntNoScaleNativeUnit == 3 ||
                        ModeCombo.Setting.ValueIntNoScaleNativeUnit == 4 ||
                        ModeCombo.Setting.ValueIntNoScaleNativeUnit == 5 ||
                        ModeCombo.Setting.ValueIntNoScaleNativeUnit == 6) &&
                        EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                        formGen.ShowItemGroup(13);    // Have "abort when gear becomes incorrect"

                    // Group 800 follows Mode 6 alone; this test does not look at Enable.
                    if (ModeCombo.Setting.ValueIntNoScaleNativeUnit == 6)
                        formGen.ShowItemGroup(800);

                    formGen.HideItemGroup(15);
                    // The drop % tables need both Cut output 3 and a nonzero Enable; Mode plays no
                    // part here.
                    if ((CutOutputCombo.Setting.ValueIntNoScaleNativeUnit == 3) && EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                        formGen.ShowItemGroup(15);    // Have drop % tables


                    // Called last, after every group has its final state, so the layout is redone
                    // once per handler run.
                    formGen.ArangeControls();

                };

                // Enable, Mode and Cut output each decide visibility, so each is watched twice:
                // once for edits through its combo and once for a SettingLoaded on its setting.
                EnableCombo.SelectedIndexChanged += CheckHideAndVisibleItem;
                settingsHandler["Shiftcut Enable"].SettingLoaded += CheckHideAndVisibleItem;
                ModeCombo.SelectedIndexChanged += CheckHideAndVisibleItem;
                settingsHandler["Shiftcut Mode"].SettingLoaded += CheckHideAndVisibleItem;
                CutOutputCombo.SelectedIndexChanged += CheckHideAndVisibleItem;
                CutOutputCombo.Setting.SettingLoaded += CheckHideAndVisibleItem;

                // LoadingCompleted makes up for the calls skipped by the IsLoading guard.
                settingsHandler.LoadingCompleted += CheckHideAndVisibleItem;
                // Run once now so the first layout matches the values already held, before any
                // event fires.
                CheckHideAndVisibleItem(this, EventArgs.Empty);
            };
        }

        /*
		 * Rolling Launch Ctrl
		 * */
        private void AddSettingsPage_RollingLaunchCtrl(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Rolling Launch Ctrl", this, "settings-motorsport-rolling_launch_control", 119);
            var tn = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler TabPageHider = new TabPageHideHandler(treeNodeParent, tn);



            // The activation conditions and the cut/power rows all share group 10, so the single
            // Enable switch hides or shows them together.
            SettingsPage.CreatePageEvent += delegate (object sender, EventArgs e)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Rolling Launch Control");

                LinkedComboBox EnableCombo = new LinkedComboBox();
                EnableCombo.AddOption("Disabled", 0);
                EnableCombo.AddOption("Enabled", 1);
                EnableCombo.Link(settingsHandler["RollingLaunch Enable"]);
                formGen.AddOneLineItem(EnableCombo, "Enable rolling launch ctrl", "");

                formGen.AddGroupBox("Activation conditions");


                LinkedNumericTextBox linkedNumericTextBox1;
                LinkedNumericTextBox linkedNumericTextBox2;

                linkedNumericTextBox1 = new LinkedNumericTextBox();
                linkedNumericTextBox1.Link(settingsHandler["RollingLaunch Min RPM"]);
                formGen.AddOneLineItem(linkedNumericTextBox1, "Min RPM", "RPM", 10);

                linkedNumericTextBox2 = new LinkedNumericTextBox();
                linkedNumericTextBox2.Link(settingsHandler["RollingLaunch Min Speed"]);
                // The speed unit label is read once from Helpers.Units.SpeedUnit(), when this
                // delegate runs.
                formGen.AddOneLineItem(linkedNumericTextBox2, "Min Speed", Helpers.Units.SpeedUnit(), 10);


                formGen.AddGroupBox("Cut/Power control");

                LinkedNumericTextBox linkedNumericTextBox3;
                LinkedNumericTextBox linkedNumericTextBox4;
                LinkedNumericTextBox linkedNumericTextBox5;
                LinkedNumericTextBox linkedNumericTextBox6;


                linkedNumericTextBox3 = new LinkedNumericTextBox();
                linkedNumericTextBox3.Link(settingsHandler["RollingLaunch Max Retard"]);
                formGen.AddOneLineItem(linkedNumericTextBox3, "Max ignition retard", "degrees", 10);

                linkedNumericTextBox4 = new LinkedNumericTextBox();
                linkedNumericTextBox4.Link(settingsHandler["RollingLaunch Fuel Correction"]);
                formGen.AddOneLineItem(linkedNumericTextBox4, "Added fuel", "%", 10);

                linkedNumericTextBox5 = new LinkedNumericTextBox();
                linkedNumericTextBox5.Link(settingsHandler["RollingLaunch PID P Gain"]);
                formGen.AddOneLineItem(linkedNumericTextBox5, "RPM PID Control P Gain", "%/100rpm", 10);

                linkedNumericTextBox6 = new LinkedNumericTextBox();
                linkedNumericTextBox6.Link(settingsHandler["RollingLaunch PID I Gain"]);
                formGen.AddOneLineItem(linkedNumericTextBox6, "RPM PID Control I Gain", "%/100rpm/sec", 10);

                // Hides group 10 first and shows it again for any nonzero Enable, so the result
                // depends only on the current Enable value.
                EventHandler CheckHideAndVisibleItem = delegate (object sender, EventArgs e)
                {
                    // Skipped during settings loading; the LoadingCompleted subscription below
                    // runs it again afterwards.
                    if (settingsHandler.IsLoading)
                        return;


                    formGen.HideItemGroup(10);

                    if (EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(10);
                    }

                    formGen.ArangeControls();

                };

                EnableCombo.SelectedIndexChanged += CheckHideAndVisibleItem;
                EnableCombo.Setting.SettingLoaded += CheckHideAndVisibleItem;
                settingsHandler.LoadingCompleted += CheckHideAndVisibleItem;
                // The initial run sets visibility from the values present when the page is
                // created.
                CheckHideAndVisibleItem(this, EventArgs.Empty);
            };
        }

        /*
		 * Downshift cut
		 * */
        private void AddSettingsPage_DownShiftcut(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Downshift cut", this, "advanced-shiftcut", 119);
            var tn = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler TabPageHider = new TabPageHideHandler(treeNodeParent, tn);
            TabPageHider.AddSettingDependency(allOutputPinsSettingsList, 168);  // "Downshift cut" output pin must be set


            SettingsPage.CreatePageEvent += delegate (object sender, EventArgs e)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Downshift cut");

                LinkedComboBox EnableCombo = new LinkedComboBox();
                EnableCombo.AddOption("Disabled", 0);
                EnableCombo.AddOption("Enabled", 1);
                EnableCombo.Link(settingsHandler["DownShiftcut Enable"]);
                formGen.AddOneLineItem(EnableCombo, "Enable downshift cut", "");


                LinkedComboBox modeCombo = new LinkedComboBox();
                modeCombo.AddOption("Cut ignition", 0);
                modeCombo.AddOption("Cut fuel", 1);
                modeCombo.AddOption("Cut fuel and ignition", 2);
                modeCombo.Link(settingsHandler["DownShiftcut Output"]);
                // Cut output, gear sensor feedback, the TPS condition and the time table all sit
                // in group 10, so Enable alone decides whether any of them show.
                formGen.AddOneLineItem(modeCombo, "Cut output", "", 10);



                LinkedComboBox AnalogSensorCombo;

                AnalogSensorCombo = new LinkedComboBox();
                AnalogSensorCombo.AddOption("Disabled", 0);
                AnalogSensorCombo.AddOption("Enabled, abort when next gear is engaged", 1);
                AnalogSensorCombo.AddOption("Enabled, abort when the current gear is disengaged", 2);
                AnalogSensorCombo.Link(settingsHandler["DownShiftcut AbortMode"]);
                formGen.AddOneLineItem(AnalogSensorCombo, "Analog gear sensor feedback", "", 10);



                formGen.AddGroupBox("Shiftcut conditions", 10);

                LinkedNumericTextBox linkedNumericTextBox4;

                linkedNumericTextBox4 = new LinkedNumericTextBox();
                linkedNumericTextBox4.Link(settingsHandler["DownShiftcut cut above TPS"]);
                formGen.AddOneLineItem(linkedNumericTextBox4, "Enable cut above TPS", "%", 10);

                // This page's handler switches only group 10, so the table placed below with tag
                // 10 follows Enable, not the box's tag of 12.
                formGen.AddGroupBox("Shiftcut time", 12);
                LinkedTableControllerDynamicTable TableCtrl11 = CreateLinkTableHelper("DownShiftCut TimeTable", formGen);
                formGen.AddTableController(TableCtrl11, "DownShift cut time table", "Cut time (sec)", "X", "Y", 10);




                // A simpler form of the shiftcut handler: one group, switched on whether Enable is
                // zero.
                EventHandler CheckHideAndVisibleItem = delegate (object sender, EventArgs e)
                {
                    // Ignored while loading; LoadingCompleted runs it again once loading ends.
                    if (settingsHandler.IsLoading)
                        return;

                    if (EnableCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        formGen.HideItemGroup(10);	// Disabled
                    else
                        formGen.ShowItemGroup(10);	// Enabled

                    formGen.ArangeControls();

                };

                // Only Enable affects visibility here, so only its combo and its setting are
                // watched.
                EnableCombo.SelectedIndexChanged += CheckHideAndVisibleItem;
                settingsHandler["DownShiftcut Enable"].SettingLoaded += CheckHideAndVisibleItem;

                settingsHandler.LoadingCompleted += CheckHideAndVisibleItem;
                // The initial run sets visibility from the values held when the page is created.
                CheckHideAndVisibleItem(this, EventArgs.Empty);
            };
        }

        /*
		 * Cam pos sensors
		 * */
        // Cam pos 1 and 2 is for VVT1
        // Cam pos 3 and 4 us for VVT2
        void AddVVTCamPosSetting(AutoFormGenerator formGen, int iNr)
        {
            // Adds one sensor's rows to the caller's current group box. iNr picks the settings, so
            // iNr 3 links "CamPos 3 Enable". It also offsets item groups to 10 + iNr and 20 + iNr,
            // so sensors sharing one form switch independently: sensor 1 uses 11 and 21, and
            // sensor 4 uses 14 and 24.
            LinkedComboBox EnableCombo = new LinkedComboBox();
            EnableCombo.AddOption("Disabled", 0);
            EnableCombo.AddOption("Enabled", 1);
            EnableCombo.Link(settingsHandler["CamPos " + iNr + " Enable"]);
            formGen.AddOneLineItem(EnableCombo, "Enable position sensor", "");

            LinkedComboBox fixedSourceCombo = new LinkedComboBox();
            fixedSourceCombo.AddOption("Digital input", 0);
            fixedSourceCombo.AddOption("Trigger Cam Input", 1);
            fixedSourceCombo.Link(settingsHandler["CamPos " + iNr + " Source"]);
            formGen.AddOneLineItem(fixedSourceCombo, "Source", "", 10 + iNr);

            // Listed by label rather than by value, and some options carry a Version as a third
            // argument. The handler tests the stored values 0 and 22 directly, so their position
            // in this list does not matter.
            LinkedComboBox TrigSysCombo = new LinkedComboBox();
            TrigSysCombo.AddOption("Even teeth", 0);
            TrigSysCombo.AddOption("Alfa Romeo Twin Spark 96-05", 21);
            TrigSysCombo.AddOption("AMG C63 V8", 12);
            TrigSysCombo.AddOption("BMW 6 + 1extra", 1);
            TrigSysCombo.AddOption("BMW M62 (rising)", 10);
            TrigSysCombo.AddOption("BMW N52/N54", 45, new Version("1.140"));
            TrigSysCombo.AddOption("BMW S65 (exhaust, rising)", 29);
            TrigSysCombo.AddOption("Chrysler Hemi SRT VVT", 31);
            TrigSysCombo.AddOption("Diahatsu 1KRVET", 48, new Version("1.142"));
            TrigSysCombo.AddOption("Ferrari-Maserati F136", 46, new Version("1.142"));
            TrigSysCombo.AddOption("Ford Barra (intake)", 38);
            TrigSysCombo.AddOption("Ford Coyote 5.0", 7);
            TrigSysCombo.AddOption("Ford Duratech", 20);
            TrigSysCombo.AddOption("Ford ST170, 4.6L 3V", 30);
            TrigSysCombo.AddOption("GM LS3", 11);
            TrigSysCombo.AddOption("GM Vortec 4200", 47, new Version("1.142"));
            TrigSysCombo.AddOption("Honda K20A2 Exhaust 4+1", 18);
            TrigSysCombo.AddOption("Hyundai Kia G6DA", 49, new Version("1.143"));
            TrigSysCombo.AddOption("8-1 missing tooth", 2);
            TrigSysCombo.AddOption("N-1 missing tooth", 44, new Version("1.140"));
            TrigSysCombo.AddOption("N-1 (alternative trigger position)", 6);
            TrigSysCombo.AddOption("N+1 extra tooth", 22);
            TrigSysCombo.AddOption("Nissan HR16DE/QR25", 16);
            TrigSysCombo.AddOption("Nissan VK45DE", 17);
            TrigSysCombo.AddOption("Nissan VQ35DE", 14, new Version("1.129"));
            TrigSysCombo.AddOption("Nissan QG18", 41, new Version("1.137"));
            TrigSysCombo.AddOption("Volvo long-short", 3);
            TrigSysCombo.AddOption("Mazda MX5 NB", 15);
            TrigSysCombo.AddOption("Mazda MX5 NC", 27);
            TrigSysCombo.AddOption("Mazda 2 (Y engines)", 15);
            TrigSysCombo.AddOption("Mitsubishi MIVEC", 4);
            TrigSysCombo.AddOption("Subaru 2-teeth", 39, new Version("1.131"));
            TrigSysCombo.AddOption("Subaru MY06-MY14 WRX/STI", 36, new Version("1.129"));
            TrigSysCombo.AddOption("Subaru MY06-MY14 WRX/STI (v2 test)", 42, new Version("1.137"));
            TrigSysCombo.AddOption("Subaru/Toyota FA20", 43, new Version("1.140"));
            TrigSysCombo.AddOption("Suzuki Swift 2012-2017 K12B", 19);
            TrigSysCombo.AddOption("Suzuki Swift M15A 2005-2010", 24);
            TrigSysCombo.AddOption("Suzuki K15B", 37, new Version("1.129"));
            TrigSysCombo.AddOption("Toyota 1UZ", 40);
            TrigSysCombo.AddOption("Toyota 2NR", 26);
            TrigSysCombo.AddOption("Toyota 3UR-FE", 25);
            TrigSysCombo.AddOption("Volvo B5244S", 28);
            TrigSysCombo.AddOption("Volvo T5", 8);
            TrigSysCombo.AddOption("Volvo T6", 5);
            TrigSysCombo.AddOption("VW 1.8T", 13);
            TrigSysCombo.AddOption("Porche 996 2000 variocam M96/70", 9);
            TrigSysCombo.Link(settingsHandler["CamPos " + iNr + " TrigSys"]);
            formGen.AddOneLineItem(TrigSysCombo, "Wheel Type", "", 10 + iNr);


            LinkedNumericTextBox linkedNumericTextBox1;
            LinkedNumericTextBox linkedNumericTextBox2;
            LinkedNumericTextBox linkedNumericTextBox3;
            LinkedComboBox linkedComboBox1;
            LinkedComboBox linkedComboBox2;

            linkedNumericTextBox1 = new LinkedNumericTextBox();
            linkedNumericTextBox1.Link(settingsHandler["CamPos " + iNr + " Offset"]);
            formGen.AddOneLineItem(linkedNumericTextBox1, "Offset", "degrees ATDC", 10 + iNr);

            linkedNumericTextBox2 = new LinkedNumericTextBox();
            // Teeth count goes in group 20 + iNr, apart from the other rows, because it is shown
            // only for wheel types 0 and 22.
            linkedNumericTextBox2.Link(settingsHandler["CamPos " + iNr + " Teethcount"]);
            formGen.AddOneLineItem(linkedNumericTextBox2, "Teeth count", "(per cam rev.)", 20 + iNr);

            linkedNumericTextBox3 = new LinkedNumericTextBox();
            linkedNumericTextBox3.Link(settingsHandler["CamPos " + iNr + " Filter"]);
            formGen.AddOneLineItem(linkedNumericTextBox3, "Filter level", "", 10 + iNr);

            linkedComboBox1 = new LinkedComboBox();
            linkedComboBox1.AddOption("Disabled", 0);
            linkedComboBox1.AddOption("Enabled", 1);
            linkedComboBox1.Link(settingsHandler["CamPos " + iNr + " AllowOverlap"]);
            formGen.AddOneLineItem(linkedComboBox1, "Allow Missing Gap Overlap", "", 10 + iNr);

            linkedComboBox2 = new LinkedComboBox();
            linkedComboBox2.AddOption("Normal", 0);
            linkedComboBox2.AddOption("Inverted", 1);
            // This row's setting key starts with "VVT" instead of "CamPos"; for iNr 2 it reads
            // "VVT2 Direction".
            linkedComboBox2.Link(settingsHandler["VVT" + iNr + " Direction"]);
            formGen.AddOneLineItem(linkedComboBox2, "Sensor direction", "", 10 + iNr);

            // This handler has no IsLoading guard and no LoadingCompleted subscription. It reacts
            // to each combo change and to each SettingLoaded of this sensor's Enable and TrigSys
            // settings, and calls ArangeControls every time.
            EventHandler CheckHideAndVisibleItem = delegate (object sender, EventArgs e)
            {
                // When disabled, both of this sensor's groups are hidden; the other sensors'
                // groups have different numbers and are left as they are.
                if (EnableCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                {
                    formGen.HideItemGroup(10 + iNr);
                    formGen.HideItemGroup(20 + iNr);
                }
                else
                {
                    formGen.ShowItemGroup(10 + iNr);

                    // Example: Enable 1 with wheel type 22 shows both 10 + iNr and 20 + iNr. Wheel
                    // type 13 shows only 10 + iNr, which hides teeth count.
                    if (TrigSysCombo.Setting.ValueIntNoScaleNativeUnit == 0 || TrigSysCombo.Setting.ValueIntNoScaleNativeUnit == 22)   // 22=N+1!
                        formGen.ShowItemGroup(20 + iNr);
                    else
                        formGen.HideItemGroup(20 + iNr);

                }

                formGen.ArangeControls();
            };

            EnableCombo.SelectedIndexChanged += CheckHideAndVisibleItem;
            settingsHandler["CamPos " + iNr + " Enable"].SettingLoaded += CheckHideAndVisibleItem;
            TrigSysCombo.SelectedIndexChanged += CheckHideAndVisibleItem;
            settingsHandler["CamPos " + iNr + " TrigSys"].SettingLoaded += CheckHideAndVisibleItem;

            // This initial run lays out the page before later sensors' rows are added; the page's
            // final ArangeControls covers the full form.
            CheckHideAndVisibleItem(this, EventArgs.Empty);
        }


        private void AddSettingsPage_VVTCamPos(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("VVT cam position Inputs", this, "settings-vvt-cam_position_inputs", 120);
            SettingsPage.AutoSelectRTTABName = "VVT";
            var tn = AddSettingsPage(SettingsPage, treeNodeParent);


            // Sensor numbers 1 to 4 map in order to intake cam 1, exhaust cam 1, intake cam 2 and
            // exhaust cam 2, and each number appears in the setting names the helper builds.
            SettingsPage.CreatePageEvent += delegate (object sender, EventArgs e)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Cam position sensor, intake cam 1");
                AddVVTCamPosSetting(formGen, 1);

                formGen.AddGroupBox("Cam position sensor, exhaust cam 1");
                AddVVTCamPosSetting(formGen, 2);

                formGen.AddGroupBox("Cam position sensor, intake cam 2");
                AddVVTCamPosSetting(formGen, 3);

                formGen.AddGroupBox("Cam position sensor, exhaust cam 2");
                AddVVTCamPosSetting(formGen, 4);

                // A single layout pass after all four sensors' rows exist.
                formGen.ArangeControls();
            };
        }
    }
}
