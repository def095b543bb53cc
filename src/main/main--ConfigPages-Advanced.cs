/*
 * Builds advanced settings pages of the main form: one page per user table, three extra ignition
 * table pages and two knock pages. It also wires user table names and units into the matching
 * realtime data items. Each AddSettingsPage_ method adds its page to the settings tree at once,
 * but builds the controls only when the page's CreatePageEvent fires, using an AutoFormGenerator
 * that groups controls by numeric ids. On each page a setup handler hides the dependent groups,
 * shows the ones the current setting values call for, then rearranges the layout. These handlers
 * do nothing while settingsHandler.IsLoading is set and are rerun on LoadingCompleted, so
 * visibility is settled once after a load.
 */
using FenleLin.Properties;
using FenleLin.ECUGuiCtrl;
using FenleLin.Helpers;
using CaltaVex;
using SourceGrid;
using SourceGrid.Cells;
using FenleLin.ECUCom;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace main
{
    public partial class Main : Form
    {
        /// <summary>
        /// Subscribes one shared handler to the name and unit settings of user tables 1 to 20 and
        /// to settingsHandler.LoadingCompleted, so the realtime data item labels follow those
        /// settings.
        /// </summary>
        void UserExtraTablesHandleNames()
        {
            //Hook up to change events of all "USerTable_" settings.
            //recreation/updating of the page is done in the text name change handlers.
            List<ECUSetting> settingList = new List<ECUSetting>();
            // Collects 40 settings: for tbId 0..19 the table number nr runs 1..20, adding keys
            // such as "UserTable1 TextName" and "UserTable1 TextUnit".
            for (int tbId = 0; tbId < 20; tbId++)
            {
                int nr = tbId + 1;
                string pr = "UserTable";
                settingList.Add(settingsHandler[pr + nr.ToString() + " TextName"]);
                settingList.Add(settingsHandler[pr + nr.ToString() + " TextUnit"]);
            }

            // The handler ignores which setting fired and rewrites the name and unit of all 20
            // tables, so one delegate instance can serve every subscription. While loading it does
            // nothing; the LoadingCompleted subscription below runs it once with the loaded
            // values.
            EventHandler FieldChanged = delegate (object sender, EventArgs e)
            {
                if (!settingsHandler.IsLoading)
                {
                    for (int nr = 1; nr <= 20; nr++)
                    {
                        // Realtime item keys use the spaced form "User table N {x}" while setting
                        // keys use "UserTableN"; for nr 5, "UserTable5 TextName" is copied onto
                        // item "User table 5 {x}".
                        realtimeDataHandler["User table " + nr.ToString() + " {x}"].UserName = settingsHandler["UserTable" + nr.ToString() + " TextName"].ValueString;
                        realtimeDataHandler["User table " + nr.ToString() + " {x}"].UserUnit = settingsHandler["UserTable" + nr.ToString() + " TextUnit"].ValueString;
                    }
                    // Queued once after all 20 items are updated, not once per item.
                    realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();
                }
            };
            // Needed because changes that arrive while IsLoading is true are skipped by the
            // handler.
            settingsHandler.LoadingCompleted += FieldChanged;
            foreach (ECUSetting setInst in settingList)
            {
                // Every one of the 40 settings gets the same delegate, so editing any single name
                // or unit refreshes all 20 tables.
                setInst.SettingChanged += FieldChanged;
            }
        }

        /// <summary>
        /// Builds the title of a user table page: Nr 3 with a stored name "Boost" gives "User table
        /// 3 (Boost)", and an empty name gives just "User table 3".
        /// </summary>
        string GetUserTablePageName(int Nr)
        {
            string resultStr = "";
            resultStr = "User table " + Nr.ToString();
            if (settingsHandler["UserTable" + Nr.ToString() + " Textname"].ValueString != "")
            {
                resultStr += " (" + settingsHandler["UserTable" + Nr.ToString() + " Textname"].ValueString + ")";
            }
            return resultStr;
        }

        /// <summary>
        /// Adds one user table page under treeNodeParent. The page and its tree node exist at once,
        /// while its controls are built only when CreatePageEvent fires. userTableNr, thisNode and
        /// SettingsPage are captured per call, so calls for different numbers give independent
        /// pages.
        /// </summary>
        void AddSettingsPage_UserTableSettings(TreeNode treeNodeParent, int userTableNr)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage(GetUserTablePageName(userTableNr), this, "settings-advanced-user_tables", Icons.TUNING_TABLE);

            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);

            // Keeps the tree node and page title in step with the table's name setting. Tag is set
            // first because the page name is read from it, and UpdateTreeNodeName runs after both
            // are set.
            settingsHandler["UserTable" + userTableNr.ToString() + " TextName"].SettingChanged+= delegate (object a, EventArgs b)
            {
                thisNode.Tag = GetUserTablePageName(userTableNr);
                SettingsPage.Name = thisNode.Tag as string;
                UpdateTreeNodeName(thisNode);
            };

            // Runs when the page is created; controls appear in the order their groups and items
            // are added.
            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b) {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                formGen.AddGroupBox("User table " + userTableNr.ToString() + " settings");
                // The enable combo is added without a group id, while the setup handler below only
                // hides groups 100 and 101.
                LinkedComboBox EnableCombo = new LinkedComboBox();
                EnableCombo.AddOption("Disabled", 0);
                EnableCombo.AddOption("Enabled", 1);
                EnableCombo.Link(settingsHandler["Usertable " + userTableNr.ToString() + " Enable"]);
                formGen.AddOneLineItem(EnableCombo, "Enable", "");
                LinkedTextBox NameText = new LinkedTextBox();
                NameText.Link(settingsHandler["UserTable" + userTableNr.ToString() + " TextName"]);
                // Group 100 collects the controls shown only while the table is enabled: name,
                // unit, resolution, smoothing switch, analog input class and the table itself.
                formGen.AddOneLineItem(NameText, "Name", "", 100);
                LinkedTextBox UnitText = new LinkedTextBox();
                UnitText.Link(settingsHandler["UserTable" + userTableNr.ToString() + " TextUnit"]);
                formGen.AddOneLineItem(UnitText, "Unit", "", 100);

                LinkedComboBox Scale = new LinkedComboBox();
                AddScaleSettingsToComboBox(Scale);
                Scale.Link(settingsHandler["UserTable" + userTableNr.ToString() + " Scale"]);
                formGen.AddOneLineItem(Scale, "Resolution", "", 100);

                LinkedComboBox SmoothingCombo = new LinkedComboBox();
                SmoothingCombo.AddOption("Disabled", 0);
                SmoothingCombo.AddOption("Enabled", 1);
                SmoothingCombo.Link(settingsHandler["Usertable" + userTableNr.ToString() + " Smoothing Enable"]);
                formGen.AddOneLineItem(SmoothingCombo, "Smoothing", "", 100);
                LinkedNumericTextBox SmoothText = new LinkedNumericTextBox();
                SmoothText.Link(settingsHandler["Usertable" + userTableNr.ToString() +" Smoothing Alpha"]);
                // Alpha sits in group 101 rather than 100, so it is shown only when both Enable
                // and Smoothing are non-zero.
                formGen.AddOneLineItem(SmoothText, "Smoothing Alpha", "%", 101);

                //AIN stuff
                formGen.AddGroupBox("User data as analog input device");
                // Value 0 means the table is not used as an analog input; the other options come
                // from AddSensorClass with the INTERNAL input type, minus the entries removed by
                // index below.
                LinkedComboBox ClassCombo = new LinkedComboBox();
                ClassCombo.AddOption("Not used as AIN", 0);
                AddSensorClass(ClassCombo, AINFunctions.AINSensorClassInputTypes.INTERNAL);
                ClassCombo.RemoveIndex(1);
                ClassCombo.RemoveIndex(2);
                ClassCombo.Link(settingsHandler["UserTable" + userTableNr.ToString() + " AINClass"]);
                formGen.AddOneLineItem(ClassCombo, "Use as analog input function", "", 100);




                formGen.AddGroupBox("User table " + userTableNr.ToString());

                // CreateLinkTableHelper gets the setting key prefix "UserTableN" and the form
                // generator; the returned controller is placed in group 100.
                LinkedTableControllerDynamicTable ControllerMain = CreateLinkTableHelper("UserTable" + userTableNr.ToString(), formGen);
                formGen.AddTableController(ControllerMain, "Usertable " + userTableNr.ToString(), "(output value)", "X", "Y", 100);


                // Recomputes visibility from the stored values rather than from sender, so it
                // gives the same result whichever event calls it. Example: Enable 1 with Smoothing
                // 0 shows group 100 and leaves 101 hidden; Enable 0 hides both, whatever Smoothing
                // holds.
                EventHandler EnableSetupEvent = delegate (object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading) { return; }
                    formGen.HideItemGroup(100);
                    formGen.HideItemGroup(101);
                    if (EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0) //if enabled
                    {
                        formGen.ShowItemGroup(100);
                        if (SmoothingCombo.Setting.ValueIntNoScaleNativeUnit != 0) formGen.ShowItemGroup(101);
                    }


                    // Called once after all hide and show calls, so the layout is redone only once
                    // per event.
                    formGen.ArangeControls();
                };
                // Subscribed to both the setting's load event and the combo's index change, so
                // visibility follows loaded values as well as user selections.
                EnableCombo.Setting.SettingLoaded += EnableSetupEvent;
                EnableCombo.SelectedIndexChanged += EnableSetupEvent;
                SmoothingCombo.Setting.SettingLoaded += EnableSetupEvent;
                SmoothingCombo.SelectedIndexChanged += EnableSetupEvent;
                settingsHandler.LoadingCompleted += EnableSetupEvent;
                // Applies the starting visibility as soon as the page is built, since no event
                // fires until a value changes or loads.
                EnableSetupEvent.Invoke(this, EventArgs.Empty);


            };

        }


        /// <summary>
        /// Extra ignition table 1 page. It has the same deferred build and name tracking as the
        /// user table pages, with its title from GetExtraIgnPageName(1), and it adds ramping
        /// options that tables 2 and 3 lack.
        /// </summary>
        void AddSettingsPage_ExtraIgnTable1Settings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage(GetExtraIgnPageName(1), this, "settings-tuning-extra_ignition_tables", Icons.TUNING_IGNITION);

            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);

            settingsHandler["ExtraIgnTable 1 TextName"].SettingChanged += delegate (object a, EventArgs b)
            {
                thisNode.Tag = GetExtraIgnPageName(1);
                SettingsPage.Name = thisNode.Tag as string;
                UpdateTreeNodeName(thisNode);
            };

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b) {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                DynSettingsGroupBox group = formGen.AddGroupBox("Extra ignition table 1");
                LinkedTextBox NameText = new LinkedTextBox();
                NameText.Link(settingsHandler["ExtraIgnTable 1 TextName"]);
                formGen.AddOneLineItem(NameText, "Description", "");

                // The stored values are the numbers passed to AddOption (0, 111, 113, 114, 115),
                // not list positions; the setup handler compares against these values.
                LinkedComboBox Table1Func = new LinkedComboBox();
                Table1Func.AddOption("No function", 0);
                Table1Func.AddOption("Add +/- degrees to main Ignition table", 111);
                Table1Func.AddOption("Add +/- degrees to main Ignition table when input active", 113);
                Table1Func.AddOption("Add +/- degrees to main Ignition table with blending table", 114);
                Table1Func.AddOption("Blend Main Ignition table to Extra table 1 with blending table", 115);
                Table1Func.Link(settingsHandler["Ign Extra table func"]);
                // Group 10 is never hidden by the handler below, so the function combo and the
                // main table stay visible in every mode.
                formGen.AddOneLineItem(Table1Func, "Extra ign table 1 function", "", 10);

                LinkedTableControllerDynamicTable ControllerMain = CreateLinkTableHelper("Extra Ign Table 1", formGen);
                formGen.AddTableController(ControllerMain, "Extra ignition table 1", "Adjustment (degrees)", "X", "Y", 10);
                

                formGen.AddGroupBox("Blending");
                LinkedTableControllerDynamicTable ControllerBlend = CreateLinkTableHelper("Extra Ign Table 1 Blend", formGen);
                // Group 1001 holds the blending table, which is shown only for functions 114 and
                // 115.
                formGen.AddTableController(ControllerBlend, "Extra ignition table 1 blending", "% of extra table to apply", "X", "Y", 1001);



                formGen.AddGroupBox("Ramping");
                // The ramp mode is a two-bit mask: bit 0 (value 1) selects positive ramping and
                // bit 1 (value 2) negative ramping, so value 3 sets both.
                LinkedComboBox Table1RampFunc = new LinkedComboBox();
                Table1RampFunc.AddOption("No ramping", 0);
                Table1RampFunc.AddOption("Ramp in positive direction", 1);
                Table1RampFunc.AddOption("Ramp in negative direction", 2);
                Table1RampFunc.AddOption("Ramp in both directions", 3);
                Table1RampFunc.Link(settingsHandler["Extra Ign Table 1 Ramp Mode"]);
                formGen.AddOneLineItem(Table1RampFunc, "Ramping", "", 10);

                // The positive ramp table goes in group 20 and the negative one in group 30,
                // toggled by the mask bits.
                LinkedTableControllerDynamicTable ControllerRampP = CreateLinkTableHelper("Extra Ign Table 1 Pos Ramp Table", formGen);
                formGen.AddTableController(ControllerRampP, "Positive ramp rate", "degrees/sec (0=hold)", "X", "Y", 20);
                LinkedTableControllerDynamicTable ControllerRampN = CreateLinkTableHelper("Extra Ign Table 1 Neg Ramp Table", formGen);
                formGen.AddTableController(ControllerRampN, "Negative ramp rate", "degrees/sec (0=hold)", "X", "Y", 30);

                // Hides groups 20, 30 and 1001, then shows the ones the current values call for.
                // Example: function 114 with ramp mode 3 shows the blending table and both ramp
                // tables; function 111 with ramp mode 2 shows only the negative ramp table in
                // group 30.
                EventHandler EnableSetupEvent = delegate (object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading) { return; }
                    formGen.HideItemGroup(20);
                    formGen.HideItemGroup(30);
                    formGen.HideItemGroup(1001);
                    if (Table1Func.Setting.ValueIntNoScaleNativeUnit == 114 || Table1Func.Setting.ValueIntNoScaleNativeUnit == 115) formGen.ShowItemGroup(1001) ;
                    // Modes 1 and 3 pass this test; modes 0 and 2 do not.
                    if ((Table1RampFunc.Setting.ValueIntNoScaleNativeUnit & 0x01) != 0)
                    {
                        formGen.ShowItemGroup(20);
                    }
                    if ((Table1RampFunc.Setting.ValueIntNoScaleNativeUnit & 0x02) != 0)
                    {
                        formGen.ShowItemGroup(30);
                    }
                    formGen.ArangeControls();
                };
                Table1Func.Setting.SettingLoaded += EnableSetupEvent;
                Table1Func.SelectedIndexChanged += EnableSetupEvent;
                Table1RampFunc.Setting.SettingLoaded += EnableSetupEvent;
                Table1RampFunc.SelectedIndexChanged += EnableSetupEvent;
                settingsHandler.LoadingCompleted += EnableSetupEvent;
                // Sets the starting visibility when the page is first created.
                EnableSetupEvent.Invoke(this, EventArgs.Empty);
            };

        }

        /// <summary>
        /// Same layout as table 1, limited to description, function, main table and blending table.
        /// Because there is no ramping group, the handler only toggles group 1001, and the function
        /// is stored in "Ign Extra table 2 func".
        /// </summary>
        void AddSettingsPage_ExtraIgnTable2Settings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage(GetExtraIgnPageName(2), this, "settings-tuning-extra_ignition_tables", Icons.TUNING_IGNITION);

            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);

            settingsHandler["ExtraIgnTable 2 TextName"].SettingChanged += delegate (object a, EventArgs b)
            {
                thisNode.Tag = GetExtraIgnPageName(2);
                SettingsPage.Name = thisNode.Tag as string;
                UpdateTreeNodeName(thisNode);
            };

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b) {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                DynSettingsGroupBox group = formGen.AddGroupBox("Extra ignition table 2");
                LinkedTextBox NameText = new LinkedTextBox();
                NameText.Link(settingsHandler["ExtraIgnTable 2 TextName"]);
                formGen.AddOneLineItem(NameText, "Description", "");

                LinkedComboBox Table1Func = new LinkedComboBox();
                Table1Func.AddOption("No function", 0);
                Table1Func.AddOption("Add +/- degrees to main Ignition table", 111);
                Table1Func.AddOption("Add +/- degrees to main Ignition table when input active", 113);
                Table1Func.AddOption("Add +/- degrees to main Ignition table with blending table", 114);
                Table1Func.AddOption("Blend Main Ignition table to Extra table 2 with blending table", 115);
                Table1Func.Link(settingsHandler["Ign Extra table 2 func"]);
                formGen.AddOneLineItem(Table1Func, "Extra ign table 2 function", "", 10);

                LinkedTableControllerDynamicTable ControllerMain = CreateLinkTableHelper("Extra Ign Table 2", formGen);
                formGen.AddTableController(ControllerMain, "Extra ignition table 2", "Adjustment (degrees)", "X", "Y", 10);


                formGen.AddGroupBox("Blending");
                LinkedTableControllerDynamicTable ControllerBlend = CreateLinkTableHelper("Extra Ign Table 2 Blend", formGen);
                formGen.AddTableController(ControllerBlend, "Extra ignition table 2 blending", "% of extra table to apply", "X", "Y", 1001);

                // Only the blending table depends on the function here: values 114 and 115 show
                // it, and every other value hides it.
                EventHandler EnableSetupEvent = delegate (object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading) { return; }
                    formGen.HideItemGroup(1001);
                    if (Table1Func.Setting.ValueIntNoScaleNativeUnit == 114 || Table1Func.Setting.ValueIntNoScaleNativeUnit == 115) formGen.ShowItemGroup(1001);
                    formGen.ArangeControls();
                };
                Table1Func.Setting.SettingLoaded += EnableSetupEvent;
                Table1Func.SelectedIndexChanged += EnableSetupEvent;
                settingsHandler.LoadingCompleted += EnableSetupEvent;
                EnableSetupEvent.Invoke(this, EventArgs.Empty);
            };

        }

        /// <summary>
        /// Same page as table 2, keyed by "ExtraIgnTable 3 TextName", "Ign Extra table 3 func" and
        /// the "Extra Ign Table 3" table prefixes.
        /// </summary>
        void AddSettingsPage_ExtraIgnTable3Settings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage(GetExtraIgnPageName(3), this, "settings-tuning-extra_ignition_tables", Icons.TUNING_IGNITION);

            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);

            settingsHandler["ExtraIgnTable 3 TextName"].SettingChanged += delegate (object a, EventArgs b)
            {
                thisNode.Tag = GetExtraIgnPageName(3);
                SettingsPage.Name = thisNode.Tag as string;
                UpdateTreeNodeName(thisNode);
            };

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b) {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                DynSettingsGroupBox group = formGen.AddGroupBox("Extra ignition table 3");
                LinkedTextBox NameText = new LinkedTextBox();
                NameText.Link(settingsHandler["ExtraIgnTable 3 TextName"]);
                formGen.AddOneLineItem(NameText, "Description", "");

                LinkedComboBox Table1Func = new LinkedComboBox();
                Table1Func.AddOption("No function", 0);
                Table1Func.AddOption("Add +/- degrees to main Ignition table", 111);
                Table1Func.AddOption("Add +/- degrees to main Ignition table when input active", 113);
                Table1Func.AddOption("Add +/- degrees to main Ignition table with blending table", 114);
                Table1Func.AddOption("Blend Main Ignition table to Extra table 3 with blending table", 115);
                Table1Func.Link(settingsHandler["Ign Extra table 3 func"]);
                formGen.AddOneLineItem(Table1Func, "Extra ign table 3 function", "", 10);

                LinkedTableControllerDynamicTable ControllerMain = CreateLinkTableHelper("Extra Ign Table 3", formGen);
                formGen.AddTableController(ControllerMain, "Extra ignition table 3", "Adjustment (degrees)", "X", "Y", 10);


                formGen.AddGroupBox("Blending");
                LinkedTableControllerDynamicTable ControllerBlend = CreateLinkTableHelper("Extra Ign Table 3 Blend", formGen);
                formGen.AddTableController(ControllerBlend, "Extra ignition table 3 blending", "% of extra table to apply", "X", "Y", 1001);

                // As on table 2, only group 1001 is toggled, and only by function values 114 and
                // 115.
                EventHandler EnableSetupEvent = delegate (object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading) { return; }
                    formGen.HideItemGroup(1001);
                    if (Table1Func.Setting.ValueIntNoScaleNativeUnit == 114 || Table1Func.Setting.ValueIntNoScaleNativeUnit == 115) formGen.ShowItemGroup(1001);
                    formGen.ArangeControls();
                };
                Table1Func.Setting.SettingLoaded += EnableSetupEvent;
                Table1Func.SelectedIndexChanged += EnableSetupEvent;
                settingsHandler.LoadingCompleted += EnableSetupEvent;
                EnableSetupEvent.Invoke(this, EventArgs.Empty);
            };

        }

        /// <summary>
        /// Knock sensor page with a global enable, the cylinder diameter, a sensor choice per
        /// cylinder and optional per-cylinder adjustments. Rows are shown to match the engine's
        /// cylinder count.
        /// </summary>
        void AddSettingsPage_KnockCtrlSettings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Knock Sensors", this, "settings-ignition-knock_sensors", Icons.TUNING_KNOCK);

            TreeNode thisTab = AddSettingsPage(SettingsPage, treeNodeParent);
            // slideHide is given both the parent node and this page's node; the conditions
            // registered on it below are a version dependency and a realtime group link.
            TabPageHideHandler slideHide = new TabPageHideHandler(treeNodeParent, thisTab);

            // The ECU types are combined with bitwise OR, so one call passes all three.
            slideHide.AddVersionDependency(settingsHandler, ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            slideHide.AddRTGroupLink(realtimeDataHandler, 666); //special quirck

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                formGen.AddGroupBox("Knock Sensors");
                LinkedComboBox EnableCombo = new LinkedComboBox();
                EnableCombo.AddOption("Disable", 0);
                EnableCombo.AddOption("Enable", 1);
                EnableCombo.Link(settingsHandler["KnockCtrl Enable"]);
                formGen.AddOneLineItem(EnableCombo, "Knock Sensors", "");
                LinkedNumericTextBox DiaText = new LinkedNumericTextBox();
                DiaText.Link(settingsHandler["KnockCtrl Diameter"]);
                // The diameter is in group 1, which is shown and hidden together with the enable
                // setting.
                formGen.AddOneLineItem(DiaText, "Cylinder diameter", "mm", 1);


                formGen.AddGroupBox("Sensor assignment", 3);
                // Always creates 12 rows numbered 1..12 in groups 101..112, so the handler can
                // show only the first cylNo of them.
                for (int nr = 1; nr <= 12; nr++)
                {
                    LinkedComboBox SensorSel = new LinkedComboBox();
                    SensorSel.AddOption("Sensor 1", 0);
                    SensorSel.AddOption("Sensor 2", 1);
                    // 255 marks a cylinder with no sensor; sensors 1 and 2 are stored as 0 and 1.
                    SensorSel.AddOption("Not used", 255);
                    SensorSel.Link(settingsHandler["KnockCtrl CylMap" + nr.ToString()]);
                    formGen.AddOneLineItem(SensorSel, "Cylinder " + nr.ToString() + " knock sensor", "", 100 + nr);
                }

                formGen.AddGroupBox("Cylinder adjustments");
                LinkedComboBox EnableCylAdjustCombo = new LinkedComboBox();
                EnableCylAdjustCombo.AddOption("Disable", 0);
                EnableCylAdjustCombo.AddOption("Enable", 1);
                EnableCylAdjustCombo.Link(settingsHandler["Knock CylinderAdjust Enable"]);
                formGen.AddOneLineItem(EnableCylAdjustCombo, "Individual cylinder adjustments", "");

                // Adjustment rows use groups 301..312, which are the sensor row ids offset by 200.
                for (int nr = 1; nr <= 12; nr++)
                {
                    LinkedNumericTextBox PTermText = new LinkedNumericTextBox();
                    PTermText.Link(settingsHandler["Knock CylinderAdjust " + nr.ToString()]);
                    formGen.AddOneLineItem(PTermText, "Cylinder " + nr.ToString() + " adjustment", "% of normal", 300 + nr);
                }


                // Example with 4 cylinders and knock enabled: groups 101..104 are shown, and
                // 301..304 only if individual adjustments are enabled; the trailing loop then
                // continues from nr = 4 and hides 105..112 and 305..312. With knock disabled, nr
                // stays 0 and the trailing loop hides rows 101..112 and 301..312.
                EventHandler ModeChangeEvent = delegate (object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading) { return; }
                    // Read on every call, so a change of cylinder count re-evaluates the rows
                    // through the SettingChanged subscription below.
                    int cylNo = settingsHandler["Engine Cylcount"].ValueIntNoScaleNativeUnit;
                    int nr = 0;
                    formGen.HideItemGroup(1);
                    formGen.HideItemGroup(200);
                    if (EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(1);
                        formGen.ShowItemGroup(200);
                        for (nr = 0; nr < cylNo; nr++)
                        {
                           
                            formGen.ShowItemGroup(nr + 101);
                            if (EnableCylAdjustCombo.Setting.ValueIntNoScaleNativeUnit != 0) formGen.ShowItemGroup(nr + 301); else formGen.HideItemGroup(nr + 301);
                        }
                    }
                    // Continues from where the show loop stopped and runs only while nr < 12.
                    for (; nr < 12; nr++)
                    {
                        formGen.HideItemGroup(nr + 101);
                        formGen.HideItemGroup(nr + 301);
                    }

                    formGen.ArangeControls();
                };
                // Besides the cylinder count and the two combos, the handler also reruns on
                // VersionUpdated and LoadingCompleted.
                settingsHandler["Engine Cylcount"].SettingChanged += ModeChangeEvent;
                EnableCombo.Setting.SettingLoaded += ModeChangeEvent;
                EnableCombo.SelectedIndexChanged += ModeChangeEvent;
                EnableCylAdjustCombo.Setting.SettingLoaded += ModeChangeEvent;
                EnableCylAdjustCombo.SelectedIndexChanged += ModeChangeEvent;
                settingsHandler.VersionUpdated += ModeChangeEvent;
                settingsHandler.LoadingCompleted += ModeChangeEvent;
                ModeChangeEvent.Invoke(this, EventArgs.Empty);
            };
        }


                    /// <summary>
                    /// Knock sensing page with the sensitivity table and a temporary knock test
                    /// made of time, angle and a button. It is restricted to the same ECU types as
                    /// the knock sensor page, but has no realtime group link.
                    /// </summary>
                    void AddSettingsPage_KnockThresholdSettings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Knock Sensing", this, "settings-ignition-knock_sensing", Icons.TUNING_KNOCK);

            TreeNode thisTab = AddSettingsPage(SettingsPage, treeNodeParent);
            TabPageHideHandler slideHide = new TabPageHideHandler(treeNodeParent, thisTab);

            slideHide.AddVersionDependency(settingsHandler, ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.GEN2_RACE);


            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);


                formGen.AddGroupBox("Knock Sensing");
                LinkedTableControllerDynamicTable Controller1 = CreateLinkTableHelper("KnockCtrl Sens", formGen);
                formGen.AddTableController(Controller1, "Sensitivity", "(knock intensity)", "X", "Y", 1);

                formGen.AddGroupBox("Temporary Knock");
                LinkedNumericTextBox InduceTime = new LinkedNumericTextBox();
                InduceTime.Link(settingsHandler["Knock Induce Time"]);
                formGen.AddOneLineItem(InduceTime, "Time", "sec", 1);
                LinkedNumericTextBox InduceAngle = new LinkedNumericTextBox();
                InduceAngle.Link(settingsHandler["Knock Induce Angle"]);
                formGen.AddOneLineItem(InduceAngle, "Ignition angle", "degrees BTDC", 1);
                FormGenButton InduceButton = new FormGenButton();
                InduceButton.Visible = true;
                InduceButton.BackColor = Color.Transparent;
                InduceButton.Text = "Induce Knock";
                InduceButton.Width = 140;
                formGen.AddOneLineItem(InduceButton, "", "");
                // Sends general ECU command 70 with zero arguments, but only while ecuComOnline is
                // true; clicks while offline do nothing. Time and angle are not passed with the
                // command, since they are separate linked settings.
                InduceButton.Click += delegate (object sender, EventArgs e)
                {
                    if (ecuComOnline)
                    {
                        AddGeneralECUCommand(70, 0, 0);
                    }
                };


                // Only lays out the controls and hides nothing. It is not attached to any event,
                // so it runs once at page creation and returns early if settings are still
                // loading.
                EventHandler ModeChangeEvent = delegate (object sender, EventArgs e)
                {
                    if (settingsHandler.IsLoading) { return; }
                    formGen.ArangeControls();
                };
                ModeChangeEvent.Invoke(this, EventArgs.Empty);
            };
        }


    }
}
