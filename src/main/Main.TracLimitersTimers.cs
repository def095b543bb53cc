/*
 * Builds the settings-tree pages for traction control, the traction target slip table, general
 * purpose RPM limiters, user cut tables and timers, and also keeps timer channel names in sync and
 * creates a placeholder value label. Each AddSettingsPage_ method creates a SettingsPanelPage and
 * registers it with AddSettingsPage, but builds its controls only when the page's CreatePageEvent
 * fires. At that point an AutoFormGenerator lays out linked controls, each bound to a
 * settingsHandler entry looked up by name. A local updateGUIHidenItems handler then hides and
 * shows numbered item groups from the current combo values. That handler is wired to setting-load,
 * combo-change and LoadingCompleted events, is skipped while settingsHandler.IsLoading, and runs
 * once right after the page is built.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.Helpers;
using CaltaVex;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;

namespace main
{
    public partial class Main
    {

        /// <summary>
        /// Registers the traction control page now and defers building its controls to
        /// CreatePageEvent, so nothing is created or subscribed until the page is first built.
        /// </summary>
        private void AddSettingsPage_TracSetup(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Traction control setup", this, "settings-wheel_transmission_speed-control_setup",32);
            TreeNode SettingsThisNode = AddSettingsPage(SettingsPage, treeNodeParent);

            // Everything inside runs on page creation, and every subscription it makes captures
            // this page's formGen and controls.
            SettingsPage.CreatePageEvent += delegate (object sender, EventArgs e) {

                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                // These four combos are declared outside the group blocks because
                // updateGUIHidenItems reads their linked settings to decide which item groups are
                // visible.
                LinkedComboBox EnableCombo, RampinEnableCombo, DualPIDEnableCombo, PowerLimitCombo;

                formGen.AddGroupBox("Traction control");
                {
                    EnableCombo = new LinkedComboBox();
                    EnableCombo.AddOption("Disable", 0);
                    EnableCombo.AddOption("Enable", 1);
                    EnableCombo.Link(settingsHandler["Trac Ctrl Enable"]);
                    // This item has no group number, so it is never hidden and the user can always
                    // switch traction control back on.
                    formGen.AddOneLineItem(EnableCombo, "Enable", "");

                    LinkedNumericTextBox MinSpeed = new LinkedNumericTextBox();
                    MinSpeed.Link(settingsHandler["Trac Ctrl EnableSpeed"]);
                    // The trailing 2 places this item in group 2, which updateGUIHidenItems shows
                    // only while traction control is enabled.
                    formGen.AddOneLineItem(MinSpeed, "Min speed", Units.SpeedUnit(), 2);

                    RampinEnableCombo = new LinkedComboBox();
                    RampinEnableCombo.AddOption("Disable", 0);
                    RampinEnableCombo.AddOption("Enable", 1);
                    RampinEnableCombo.Link(settingsHandler["Trac Rampin Enable"]);
                    // The ramp-in combo sits in group 2, and its own value decides whether the
                    // ramp-in table in group 11 is shown.
                    formGen.AddOneLineItem(RampinEnableCombo, "Cut ramp in", "", 2);

                    // The table's X axis uses the speed points setting and its cells use the max
                    // cut setting. XAxisDataSourceIndex points it at the live "Undriven wheels avg
                    // spd" channel for the table's X position.
                    LinkedTableController RampinCutTable = new LinkedTableController();
                    RampinCutTable.XAxisSettObj = settingsHandler["Trac Rampin SpeedPt"];
                    RampinCutTable.DataTableSettObj = settingsHandler["Trac Rampin MaxCutPt"];
                    RampinCutTable.XAxisDataSourceIndex = realtimeDataHandler["Undriven wheels avg spd"].Index;
                    RampinCutTable.RealtimeDataHandler = realtimeDataHandler;
                    RampinCutTable.FormGenerator = formGen;
                    RampinCutTable.SettingsHandler = settingsHandler;
                    RampinCutTable.FreezeFrameHandler = freezeFrameHandler;
                    // Group 11 is shown only when traction control and cut ramp-in are both
                    // enabled.
                    formGen.AddTableController(RampinCutTable, "Cut % ramp in", "Max cut %", "Speed", 11);

                }
                formGen.AddGroupBox("PID Regulator");
                {

                    //PID
                    LinkedNumericTextBox linkedNumericTextBox_TracCtrl_P_Gain = new LinkedNumericTextBox();
                    linkedNumericTextBox_TracCtrl_P_Gain.Link(settingsHandler["Trac Ctrl P Gain"]);
                    // The PID gains, limiter decay and PID frequency are all in group 2, so they
                    // disappear together when traction control is disabled.
                    formGen.AddOneLineItem(linkedNumericTextBox_TracCtrl_P_Gain, "P Gain", "", 2);
                    LinkedNumericTextBox linkedNumericTextBox_TracCtrl_I_Gain = new LinkedNumericTextBox();
                    linkedNumericTextBox_TracCtrl_I_Gain.Link(settingsHandler["Trac Ctrl I Gain"]);
                    formGen.AddOneLineItem(linkedNumericTextBox_TracCtrl_I_Gain, "I Gain", "", 2);
                    LinkedNumericTextBox linkedNumericTextBox_TracCtrl_D_Gain = new LinkedNumericTextBox();
                    linkedNumericTextBox_TracCtrl_D_Gain.Link(settingsHandler["Trac Ctrl D Gain"]);
                    formGen.AddOneLineItem(linkedNumericTextBox_TracCtrl_D_Gain, "D Gain", "", 2);
                    LinkedNumericTextBox linkedNumericTextBox_TracCtrl_Limit_Decay = new LinkedNumericTextBox();
                    linkedNumericTextBox_TracCtrl_Limit_Decay.Link(settingsHandler["Trac Limit Decay"]);
                    formGen.AddOneLineItem(linkedNumericTextBox_TracCtrl_Limit_Decay, "Limiter Decay", "%/sec", 2);

                    //PID FREQ
                    LinkedNumericTextBox Trac_PidFreq = new LinkedNumericTextBox();
                    Trac_PidFreq.Link(settingsHandler["Trac Ctrl Freq"]);
                    formGen.AddOneLineItem(Trac_PidFreq, "PID Frequency", "Hz", 2);

                }
                formGen.AddGroupBox("Dual PID");
                {

                    DualPIDEnableCombo = new LinkedComboBox();
                    DualPIDEnableCombo.AddOption("Disable", 0);
                    DualPIDEnableCombo.AddOption("Enable", 1);
                    DualPIDEnableCombo.Link(settingsHandler["Trac DualPID Enable"]);
                    // The Dual PID switch is in group 2, while the high-speed gains and setpoint
                    // speeds below it are in group 12.
                    formGen.AddOneLineItem(DualPIDEnableCombo, "Dual PID", "", 2);

                    LinkedNumericTextBox DPID_P = new LinkedNumericTextBox();
                    DPID_P.Link(settingsHandler["Trac Ctrl P Gain High"]);
                    // Group 12 is shown only when traction control is enabled and the Dual PID
                    // combo's setting equals 1.
                    formGen.AddOneLineItem(DPID_P, "P Gain at high speed", "", 12);
                    LinkedNumericTextBox DPID_I = new LinkedNumericTextBox();
                    DPID_I.Link(settingsHandler["Trac Ctrl I Gain High"]);
                    formGen.AddOneLineItem(DPID_I, "I Gain at high speed", "", 12);
                    LinkedNumericTextBox DPID_D = new LinkedNumericTextBox();
                    DPID_D.Link(settingsHandler["Trac Ctrl D Gain High"]);
                    formGen.AddOneLineItem(DPID_D, "D Gain at high speed", "", 12);

                    LinkedNumericTextBox DPID_LowSpeed = new LinkedNumericTextBox();
                    DPID_LowSpeed.Link(settingsHandler["Trac DualPID Low Speed"]);
                    formGen.AddOneLineItem(DPID_LowSpeed, "Low PID setpoint speed", Units.SpeedUnit(), 12);
                    LinkedNumericTextBox DPID_HighSpeed = new LinkedNumericTextBox();
                    DPID_HighSpeed.Link(settingsHandler["Trac DualPID High Speed"]);
                    formGen.AddOneLineItem(DPID_HighSpeed, "High PID setpoint speed", Units.SpeedUnit(), 12);

                }
                formGen.AddGroupBox("Power limiting");
                {

                    //POWER LIMIT TYPE
                    PowerLimitCombo = new LinkedComboBox();
                    // The stored values 0 to 4 drive visibility. Values 2 and 3 show groups 10 and
                    // 20 (max retard and retard range), 4 shows only group 10, and 0 and 1 show
                    // neither.
                    PowerLimitCombo.AddOption("Ignition cut", 0);
                    PowerLimitCombo.AddOption("Fuel cut", 1);
                    PowerLimitCombo.AddOption("Ignition retard + Ignition cut", 2);
                    PowerLimitCombo.AddOption("Ignition retard + Fuel cut", 3);
                    PowerLimitCombo.AddOption("Ignition retard only", 4);
                    PowerLimitCombo.Link(settingsHandler["Trac Ctrl LimitType"]);
                    formGen.AddOneLineItem(PowerLimitCombo, "Power limit type", "", 2);
                    //PowerLimitMaxRetard
                    LinkedNumericTextBox PowerLimitMaxRetard = new LinkedNumericTextBox();
                    PowerLimitMaxRetard.Link(settingsHandler["Trac Ctrl Max Retard"]);
                    // Max ignition retard is group 10, which stays visible for limit types 2, 3
                    // and 4.
                    formGen.AddOneLineItem(PowerLimitMaxRetard, "Max ignition retard", "degrees", 10);
                    LinkedNumericTextBox filter2 = new LinkedNumericTextBox();
                    filter2.Link(settingsHandler["Trac Ctrl Retard Range"]);
                    // Retard range is group 20, which is shown only for limit types 2 and 3.
                    formGen.AddOneLineItem(filter2, "Retard range", "%", 20);
                }

                // Recomputes visibility of groups 2, 10, 11, 12 and 20 from the linked settings'
                // raw integer values, then re-lays out the form.
                EventHandler updateGUIHidenItems = new EventHandler(delegate (object sender, EventArgs e) {
                    // This skips work during a bulk load, when many SettingLoaded events fire. The
                    // LoadingCompleted subscription gives one final pass after loading ends.
                    if (settingsHandler.IsLoading == true) return;

                    // Every managed group is hidden first, so each pass starts from the same state
                    // and only the groups the current values allow are shown again.
                    formGen.HideItemGroup(2);
                    formGen.HideItemGroup(10);
                    formGen.HideItemGroup(20);
                    formGen.HideItemGroup(11);
                    formGen.HideItemGroup(12);

                    // For example, Enable=1, LimitType=4, Rampin=0 and DualPID=1 show groups 2, 10
                    // and 12 and leave 11 and 20 hidden. With Enable=0, all five groups stay
                    // hidden whatever the other values are.
                    if (EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(2);
                        if (PowerLimitCombo.Setting.ValueIntNoScaleNativeUnit == 2 || PowerLimitCombo.Setting.ValueIntNoScaleNativeUnit == 3)
                        {
                            formGen.ShowItemGroup(10);
                            formGen.ShowItemGroup(20);
                        }
                        else if (PowerLimitCombo.Setting.ValueIntNoScaleNativeUnit == 4)
                        {
                            formGen.ShowItemGroup(10);
                        }
                        if (RampinEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1) formGen.ShowItemGroup(11);
                        if (DualPIDEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1) formGen.ShowItemGroup(12);
                    }
                    // The layout must be rearranged after visibility changes so the remaining
                    // items close up the gaps.
                    formGen.ArangeControls();
                });
                // This subscribes through settingsHandler by name, which is the same "Trac Ctrl
                // LimitType" setting that PowerLimitCombo is linked to.
                settingsHandler["Trac Ctrl LimitType"].SettingLoaded += updateGUIHidenItems;
                PowerLimitCombo.SelectedIndexChanged += updateGUIHidenItems;
                EnableCombo.Setting.SettingLoaded += updateGUIHidenItems;
                // Each combo is hooked twice: SettingLoaded covers values arriving from a load,
                // and SelectedIndexChanged covers user edits.
                EnableCombo.SelectedIndexChanged += updateGUIHidenItems;
                RampinEnableCombo.Setting.SettingLoaded += updateGUIHidenItems;
                RampinEnableCombo.SelectedIndexChanged += updateGUIHidenItems;
                DualPIDEnableCombo.Setting.SettingLoaded += updateGUIHidenItems;
                DualPIDEnableCombo.SelectedIndexChanged += updateGUIHidenItems;
                settingsHandler.LoadingCompleted += updateGUIHidenItems;
                // The initial run makes a freshly built page match the current values instead of
                // showing every group.
                updateGUIHidenItems.Invoke(this, new EventArgs());
            };

        }
        
        /// <summary>
        /// Registers the target slip page, which holds only one dynamic table and needs no
        /// visibility handling.
        /// </summary>
        private void AddSettingsPage_TracSlipTargetSettings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Traction control Target Slip", this, "settings-wheel_transmission_speed-target_slip", 33);
            TreeNode SettingsThisNode = AddSettingsPage(SettingsPage, treeNodeParent);

            SettingsPage.CreatePageEvent += delegate (object sender, EventArgs e) {

                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Traction control Target Slip");
                // CreateLinkTableHelper builds the table controller for the named table setting
                // and ties it to this formGen.
                LinkedTableControllerDynamicTable LinkedTableController_TracTargetSlip = CreateLinkTableHelper("Trac Target Slip Table", formGen);
                formGen.AddTableController(LinkedTableController_TracTargetSlip, "Target Wheel Slip", "slip %", "X", "Y");
                formGen.ArangeControls();
            };

        }


        /// <summary>
        /// Registers one GP RPM limiter page. limiterIndex is zero-based and pinLogicNumber is
        /// one-based, so index 0 becomes "GP RPM Limiter 1" and uses settings such as "GP RPM Limit
        /// 1 Enable".
        /// </summary>
        private void AddSettingsPage_GPLimitersSettings(TreeNode treeNodeParent, int limiterIndex)
        {
            int pinLogicNumber = limiterIndex + 1;
            SettingsPanelPage SettingsPage = new SettingsPanelPage("GP RPM Limiter " + pinLogicNumber, this, "settings-limits-gp_rpm_limiters", 188 + limiterIndex);
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            // This subscription sits outside CreatePageEvent, so the tree node follows the
            // description even if the page is never opened.
            settingsHandler["GPLimiter " + pinLogicNumber + " TextName"].SettingChanged += delegate (object sender, EventArgs e) {
                string pageName = "GP RPM Limiter " + pinLogicNumber;
                // For example, a TextName of "Launch" gives "GP RPM Limiter 1 (Launch)", and an
                // empty TextName leaves the plain "GP RPM Limiter 1".
                if (settingsHandler["GPLimiter " + pinLogicNumber + " TextName"].ValueString != "")
                    pageName += " (" + settingsHandler["GPLimiter " + pinLogicNumber + " TextName"].ValueString + ")";
                // The display name is kept in the node's Tag and copied to the page's Name before
                // UpdateTreeNodeName refreshes the tree.
                thisNode.Tag = pageName;
                SettingsPage.Name = thisNode.Tag as string;
                UpdateTreeNodeName(thisNode);
            };
            SettingsPage.CreatePageEvent += delegate (object sender, EventArgs e) {

                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                formGen.AddGroupBox("GP RPM Limiter " + pinLogicNumber);

                LinkedComboBox ActivityCombo = new LinkedComboBox();
                ActivityCombo.AddOption("Disabled", 0);
                // Stored values are 0 (disabled), 1 (digital input) and 2 (always active). Both 1
                // and 2 count as active for visibility.
                ActivityCombo.AddOption("Enabled by digital input (RPM limit, enable GP limiter X)", 1);
                ActivityCombo.AddOption("Always active", 2);
                ActivityCombo.Link(settingsHandler["GP RPM Limit " + pinLogicNumber + " Enable"]);
                // The mode combo has no group, so it stays visible and can re-enable the limiter.
                formGen.AddOneLineItem(ActivityCombo, "GP RPM Limit mode", "");

                LinkedTextBox Description = new LinkedTextBox();
                Description.Link(settingsHandler["GPLimiter " + pinLogicNumber + " TextName"]);
                // The description field is in group 1 here, so it is hidden along with the other
                // limiter fields while the mode is disabled.
                formGen.AddOneLineItem(Description, "Description", "", 1);

                LinkedComboBox CutOutputCombo = new LinkedComboBox();
                CutOutputCombo.AddOption("Cut Ignition", 0);
                CutOutputCombo.AddOption("Cut Fuel", 1);
                CutOutputCombo.AddOption("Cut Fuel+Ignition", 2);
                CutOutputCombo.Link(settingsHandler["GP RPM Limit " + pinLogicNumber + " CutMode"]);
                formGen.AddOneLineItem(CutOutputCombo, "Cut output", "", 1);

                LinkedNumericTextBox ThresholdRpm = new LinkedNumericTextBox();
                ThresholdRpm.Link(settingsHandler["GP RPM Limit " + pinLogicNumber + " Min Runtime"]);
                formGen.AddOneLineItem(ThresholdRpm, "Min engine run time", "sec", 1);

                LinkedNumericTextBox IncDelay = new LinkedNumericTextBox();
                IncDelay.Link(settingsHandler["GP RPM Limit " + pinLogicNumber + " Delay"]);
                formGen.AddOneLineItem(IncDelay, "RPM Increase Delay", "sec", 1);

                LinkedNumericTextBox DecDelay = new LinkedNumericTextBox();
                DecDelay.Link(settingsHandler["GP RPM Limit " + pinLogicNumber + " Down Delay"]);
                formGen.AddOneLineItem(DecDelay, "RPM Decrease Delay", "sec", 1);

                // The RPM limit table comes from the named dynamic table setting and is placed in
                // group 1 with the other limiter fields.
                LinkedTableControllerDynamicTable RpmTableController = CreateLinkTableHelper("GP RPM Limit " + pinLogicNumber + " Table", formGen);
                formGen.AddTableController(RpmTableController, "Limiter RPM", "Limit RPM", "X", "Y", 1);


                // Hides group 1 and shows it again only when the mode value is nonzero, then
                // re-lays out the form.
                EventHandler updateGUIHidenItems = new EventHandler(delegate (object sender, EventArgs e) {
                    if (settingsHandler.IsLoading == true) return;

                    formGen.HideItemGroup(1);

                    if (ActivityCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(1);
                    }
                    formGen.ArangeControls();
                });

                // The page refreshes when the enable setting loads, when the user changes the
                // combo, and when a bulk load finishes.
                ActivityCombo.Setting.SettingLoaded += updateGUIHidenItems;
                ActivityCombo.SelectedIndexChanged += updateGUIHidenItems;
                settingsHandler.LoadingCompleted += updateGUIHidenItems;
                updateGUIHidenItems.Invoke(this, new EventArgs());
            };

        }

        /// <summary>
        /// Registers one user cut table page using the same one-based numbering and rename pattern
        /// as the GP limiter pages, with settings read by the names shown.
        /// </summary>
        private void AddSettingsPage_UserCutTableSettings(TreeNode treeNodeParent, int limiterIndex)
        {
            int pinLogicNumber = limiterIndex + 1;
            SettingsPanelPage SettingsPage = new SettingsPanelPage("User Cut Table " + pinLogicNumber, this, "settings-limits-user_cut_tables",188 + limiterIndex);
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            // As with the limiters, the node is renamed from the description setting whether or
            // not the page has been built.
            settingsHandler["UserCut " + pinLogicNumber + " TextName"].SettingChanged += delegate (object sender, EventArgs e) {
                string pageName = "User Cut Table " + pinLogicNumber;
                if (settingsHandler["UserCut " + pinLogicNumber + " TextName"].ValueString != "")
                    pageName += " (" + settingsHandler["UserCut " + pinLogicNumber + " TextName"].ValueString + ")";
                thisNode.Tag = pageName;
                SettingsPage.Name = thisNode.Tag as string;
                UpdateTreeNodeName(thisNode);
            };
            SettingsPage.CreatePageEvent += delegate (object sender, EventArgs e) {

                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                formGen.AddGroupBox("User Cut Table " + pinLogicNumber);

                LinkedComboBox ActivityCombo = new LinkedComboBox();
                ActivityCombo.AddOption("Disabled", 0);
                ActivityCombo.AddOption("Enabled by digital input (User Cut Table X, enable)", 1);
                ActivityCombo.AddOption("Always active", 2);
                ActivityCombo.Link(settingsHandler["User Cut " + pinLogicNumber + " Enable"]);
                formGen.AddOneLineItem(ActivityCombo, "User Cut mode enable", "");

                LinkedTextBox Description = new LinkedTextBox();
                Description.Link(settingsHandler["UserCut " + pinLogicNumber + " TextName"]);
                // This description has no group number, so unlike on the GP limiter page it stays
                // visible when the cut table is disabled.
                formGen.AddOneLineItem(Description, "Description", "");

                LinkedComboBox CutMethodCombo = new LinkedComboBox();
                CutMethodCombo.AddOption("Cut Ignition", 0);
                CutMethodCombo.AddOption("Cut Fuel", 1);
                CutMethodCombo.AddOption("Cut Fuel+Ignition", 2);
                CutMethodCombo.Link(settingsHandler["User Cut " + pinLogicNumber + " CutMode"]);
                // The cut method combo and the cut table are in group 1, which is shown only when
                // the mode value is nonzero.
                formGen.AddOneLineItem(CutMethodCombo, "User Cut method", "", 1);

                LinkedTableControllerDynamicTable CutTableController = CreateLinkTableHelper("User Cut " + pinLogicNumber + " Table", formGen);
                formGen.AddTableController(CutTableController, "Cut table", "cut %", "X", "Y", 1);


                // Same visibility rule as the GP limiter page: group 1 is hidden unless the mode
                // value is nonzero.
                EventHandler updateGUIHidenItems = new EventHandler(delegate (object sender, EventArgs e) {
                    if (settingsHandler.IsLoading == true) return;

                    formGen.HideItemGroup(1);

                    if (ActivityCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(1);
                    }
                    formGen.ArangeControls();
                });
                ActivityCombo.Setting.SettingLoaded += updateGUIHidenItems;
                ActivityCombo.SelectedIndexChanged += updateGUIHidenItems;
                settingsHandler.LoadingCompleted += updateGUIHidenItems;
                updateGUIHidenItems.Invoke(this, new EventArgs());
            };

        }

        /// <summary>
        /// Keeps the user-visible names of the six timer realtime channels equal to the timer
        /// description settings.
        /// </summary>
        private void TimerChannelsHandleNames()
        {
            List<ECUSetting> timerNamesList = new List<ECUSetting>();
            // Collects the TextName settings for timers 1 through 6 inclusive so each can be
            // subscribed below.
            for (int timerIndex = 1; timerIndex <= 6; timerIndex++)
            {
                timerNamesList.Add(settingsHandler["Timer " + timerIndex + " TextName"]);
            }

            // Copies each timer's TextName into the UserName of realtime channel "Timer N {x}",
            // then queues one availability update after all six are set.
            EventHandler HandlerTimerNames = new EventHandler(delegate (object sender, EventArgs e) {
                // Changes made during a bulk load are ignored here. LoadingCompleted then runs the
                // same handler once to apply all names.
                if (settingsHandler.IsLoading == false)
                {
                    //update channel names
                    for (int timerIndex = 1; timerIndex <= 6; timerIndex++)
                    {
                        realtimeDataHandler["Timer " + timerIndex + " {x}"].UserName = settingsHandler["Timer " + timerIndex + " TextName"].ValueString;
                    }
                    realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();
                }
            });

            // No initial call is made, so names are first applied on the next load completion or
            // description change.
            settingsHandler.LoadingCompleted += HandlerTimerNames;

            foreach (ECUSetting setting in timerNamesList)
            {
                setting.SettingChanged += HandlerTimerNames;
            }

        }

        /// <summary>
        /// Builds a timer node title. For example, dinNumber 3 with description "Lap" gives "Timer
        /// 3 (Lap)", and an empty description gives just "Timer 3".
        /// </summary>
        private string GetTimerPageName(int dinNumber)
        {
            string pageName = "Timer " + dinNumber;
            if (settingsHandler["Timer " + dinNumber + " TextName"].ValueString != "")
            {
                pageName += " (" + settingsHandler["Timer " + dinNumber + " TextName"].ValueString + ")";
            }

            return pageName;
        }

        /// <summary>
        /// Registers one timer page. timerIndex is zero-based and pinLogicNumber = timerIndex + 1
        /// is used in both the setting names and the titles.
        /// </summary>
        private void AddSettingsPage_TimersSettings(TreeNode treeNodeParent, int timerIndex)
        {
            int pinLogicNumber = timerIndex + 1;

            SettingsPanelPage SettingsPage = new SettingsPanelPage(GetTimerPageName(pinLogicNumber), this, "settings-inputs_timer", 34 + timerIndex);
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);

            //Auto hide timer setting if RPM reset or output mode, since setting is not in use then
            TabPageHideHandler tabPageHideHandler = new TabPageHideHandler(treeNodeParent, thisNode);
            // Each timerIndex from 0 to 5 passes its own pair of indices into
            // allDINPinsSettingsList to the hide handler. Any other index adds no dependency.
            if (timerIndex == 0)
                tabPageHideHandler.AddSettingDependency(allDINPinsSettingsList, new int[2] { 14, 15 });
            else if (timerIndex == 1)
                tabPageHideHandler.AddSettingDependency(allDINPinsSettingsList, new int[2] { 16, 17 });
            else if (timerIndex == 2)
                tabPageHideHandler.AddSettingDependency(allDINPinsSettingsList, new int[2] { 18, 19 });
            else if (timerIndex == 3)
                tabPageHideHandler.AddSettingDependency(allDINPinsSettingsList, new int[2] { 153, 154 });
            else if (timerIndex == 4)
                tabPageHideHandler.AddSettingDependency(allDINPinsSettingsList, new int[2] { 155, 156 });
            else if (timerIndex == 5)
                tabPageHideHandler.AddSettingDependency(allDINPinsSettingsList, new int[2] { 157, 158 });

            // The title is rebuilt through GetTimerPageName so the tree node and the page name use
            // the same format.
            settingsHandler["Timer " + pinLogicNumber + " TextName"].SettingChanged += delegate (object sender, EventArgs e) {
                thisNode.Tag = GetTimerPageName(pinLogicNumber);
                SettingsPage.Name = thisNode.Tag as string;
                UpdateTreeNodeName(thisNode);
            };

            SettingsPage.CreatePageEvent += delegate (object sender, EventArgs e) {

                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                formGen.AddGroupBox("Timer " + pinLogicNumber);


                LinkedTextBox linkedTextBox_Description = new LinkedTextBox();
                linkedTextBox_Description.Link(settingsHandler["Timer " + pinLogicNumber + " Textname"]);
                formGen.AddOneLineItem(linkedTextBox_Description, "Description", "");
                //TimerMode
                LinkedComboBox TimerFuncCombo = new LinkedComboBox();
                TimerFuncCombo.AddOption("Disabled", 0);
                TimerFuncCombo.AddOption("Run when active, reset when inactive", 1);
                // The stored value is the second argument, not the list position. The list order
                // maps to the values 0, 1, 5, 4, 2, 6, 3.
                TimerFuncCombo.AddOption("Run when active, count backwards to zero when inactive", 5);
                TimerFuncCombo.AddOption("Run when active, restart when max value reached", 4);
                TimerFuncCombo.AddOption("Run when active, reset/stop with reset input", 2);
                TimerFuncCombo.AddOption("Run when active, reset with reset input pulse", 6);
                TimerFuncCombo.AddOption("Start with pulse, stop/reset with reset input", 3);
                TimerFuncCombo.Link(settingsHandler["Timer " + pinLogicNumber + " Enable"]);
                formGen.AddOneLineItem(TimerFuncCombo, "Timer mode", "");

                //TimerResolu (Uses generic function)
                LinkedComboBox TimerResCombo = new LinkedComboBox();
                // The resolution options are filled by the shared AddScaleSettingsToComboBoxTime
                // instead of being listed here.
                AddScaleSettingsToComboBoxTime(TimerResCombo);
                TimerResCombo.Link(settingsHandler["Timer " + pinLogicNumber + " Scale"]);
                // Resolution and max timer value are in group 1, which is shown only when a timer
                // mode other than disabled is selected.
                formGen.AddOneLineItem(TimerResCombo, "Resolution", "", 1);


                //TimerMaxTime
                LinkedNumericTextBox txtbox_TimerMaxTime = new LinkedNumericTextBox();
                txtbox_TimerMaxTime.Link(settingsHandler["Timer " + pinLogicNumber + " StopTime"]);
                formGen.AddOneLineItem(txtbox_TimerMaxTime, "Max timer value", "sec", 1);



                // This handler chooses show or hide with if/else instead of hiding first, because
                // group 1 is the only group it manages.
                EventHandler updateGUIHidenItems = new EventHandler(delegate (object sender, EventArgs e) {
                    if (settingsHandler.IsLoading == true) return;

                    if (TimerFuncCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(1);
                    }
                    else
                    {
                        formGen.HideItemGroup(1);
                    }

                    formGen.ArangeControls();
                });
                // The enable setting is looked up by name, which is the same setting
                // TimerFuncCombo is linked to.
                settingsHandler["Timer " + pinLogicNumber + " Enable"].SettingLoaded += updateGUIHidenItems;
                TimerFuncCombo.SelectedIndexChanged += updateGUIHidenItems;
                settingsHandler.LoadingCompleted += updateGUIHidenItems;
                updateGUIHidenItems.Invoke(this, new EventArgs());
            };

        }

        /// <summary>
        /// Creates a fixed-size, left-aligned label showing "---" as placeholder text. Its Tag
        /// holds outputNr so the label carries its output number.
        /// </summary>
        private Label AddSettingsPage_CreatePDMValueLabel(int outputNr)
        {
            Label tempTextLabel = new Label();
            tempTextLabel.Text = "---";
            tempTextLabel.Width = 120;
            tempTextLabel.Height = 20;
            tempTextLabel.TextAlign = ContentAlignment.MiddleLeft;
            tempTextLabel.Tag = outputNr;

            return tempTextLabel;
        }

    }
}
