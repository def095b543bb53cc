/*
 * Builds the launch control page of the settings tree, binding each on-screen control to a named
 * setting in settingsHandler and laying the controls out with CaltaVex.AutoFormGenerator. The page
 * is registered at once, but its controls are created only when the page raises CreatePageEvent.
 * Every row and table gets a numeric item group. One closure, UpdateVisibleItems, reads the
 * enable, multistage, activation, drop, RPM-set and retard combos and shows or hides whole groups
 * from their values. That closure is wired to each of those combos' SelectedIndexChanged, to the
 * matching settings' SettingLoaded and to settingsHandler.LoadingCompleted, and it is also run
 * once when the page is built.
 */
using System;
using System.Windows.Forms;
using FenleLin.ECUCom;

namespace main
{
    public partial class Main : Form
    {

        /// <summary>
        /// Creates the page and adds it under treeNodeParent right away. The controls are built
        /// later, inside the CreatePageEvent handler, so nothing below runs until the page asks for
        /// its contents.
        /// </summary>
        private void AddSettingsPage_LaunchCtrl(TreeNode treeNodeParent) 
        {
            CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("Launch control", this, "settings-motorsport-launch_control", 111);
            this.AddSettingsPage(SettingsPage, treeNodeParent);

			// All controls are locals of this delegate. UpdateVisibleItems captures them, so the
			// visibility logic reads the controls of the page instance built by this call.
			SettingsPage.CreatePageEvent += delegate (object a, EventArgs b) {
                // Every row, table and group box below goes through formGen. The trailing number
                // on each Add call is the item group that HideItemGroup and ShowItemGroup act on.
                CaltaVex.AutoFormGenerator formGen = new CaltaVex.AutoFormGenerator(SettingsPage);
				// This box and the Enable row get no group number, so no Hide call below ever
				// names them. They stay visible even when launch control is disabled.
				formGen.AddGroupBox("Launch control");
				var EnableCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
				EnableCombo.AddOption("Disabled", 0);
				EnableCombo.AddOption("Enabled", 1);
				// UpdateVisibleItems tests the stored value, not the list position. A value of 0
				// (Disabled) hides every stage-related group.
				EnableCombo.Link(settingsHandler["Launchctrl Enable"]);
				formGen.AddOneLineItem(EnableCombo, "Enable launch control", "");


				// Stored values 1 and 2 give two stages and 3 gives three. Any other value gives
				// one stage; see Nstages in UpdateVisibleItems.
				var MultistageModeCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
				MultistageModeCombo.AddOption("Single stage", 0);
				MultistageModeCombo.AddOption("Dual stage, TPS switch", 1);
				MultistageModeCombo.AddOption("Dual stage, digital input switch", 2);
				MultistageModeCombo.AddOption("Three stage, digital input switch", 3);
				MultistageModeCombo.Link(settingsHandler["Launchctrl Multistagemode"]);
				// Group 10 is shared with the Stage 1 box, so this row and the activation mode row
				// disappear together with stage 1 when launch control is disabled.
				formGen.AddOneLineItem(MultistageModeCombo, "Multi stage launch", "", 10);

				// The stored values (0, 2, 1) do not follow the list order. Values 0 and 2 show
				// the switch delay rows in group 11, and 1 (Always active) hides them.
				var ActiveModeCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
				ActiveModeCombo.AddOption("Switch input (Launch control switch, enable stage 1)", 0);
				ActiveModeCombo.AddOption("Clutch input (Clutch switch)", 2);
				ActiveModeCombo.AddOption("Always active (disabled by speed)", 1);
				ActiveModeCombo.Link(settingsHandler["Launchctrl Activation Mode"]);
				formGen.AddOneLineItem(ActiveModeCombo, "Activation mode", "", 10);

				var LinkedNumericTextBox = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox.Link(settingsHandler["Launchctrl Switch Delay"]);
				// Both switch delay boxes share group 11 and are shown or hidden together by the
				// activation mode.
				formGen.AddOneLineItem(LinkedNumericTextBox, "Switch activation delay", "sec", 11);

				var LinkedNumericTextBox2 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox2.Link(settingsHandler["Launchctrl Switch Off Delay"]);
				formGen.AddOneLineItem(LinkedNumericTextBox2, "Switch deactivation delay", "sec", 11);

				var LinkedNumericTextBox3 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox3.Link(settingsHandler["Launchctrl Min TPS"]);
				formGen.AddOneLineItem(LinkedNumericTextBox3, "Disable below TPS", "%", 10);

				var LinkedNumericTextBox4 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox4.Link(settingsHandler["Launchctrl VSS Limit"]);
				// The unit label comes from Units.SpeedUnit() once, at the time the page is built.
				formGen.AddOneLineItem(LinkedNumericTextBox4, "Disable above speed", FenleLin.Helpers.Units.SpeedUnit(), 10);

				// VSS is listed first but stores 2; the wheelspeed sources store 0 and 1.
				var LinkedComboBox = new FenleLin.ECUGuiCtrl.LinkedComboBox();
				LinkedComboBox.AddOption("VSS", 2);
				LinkedComboBox.AddOption("Driven wheelspeed", 0);
				LinkedComboBox.AddOption("Undriven wheelspeed", 1);
				LinkedComboBox.Link(settingsHandler["Launchctrl Speed Src"]);
				formGen.AddOneLineItem(LinkedComboBox, "Speed source", "", 10);

				var LinkedNumericTextBox5 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox5.Link(settingsHandler["Launchctrl Stage switch TPS"]);
				// Group 19 is shown only when launch control is enabled and the multistage mode is
				// 1 (Dual stage, TPS switch).
				formGen.AddOneLineItem(LinkedNumericTextBox5, "Switch to stage 2 above TPS", "%", 19);


				// The Stage 1 box is in group 10, the same group as its ordinary rows. It is shown
				// whenever launch control is enabled.
				formGen.AddGroupBox("Stage 1", 10);

				var UseRPMTableCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
				UseRPMTableCombo.AddOption("Fixed RPM", 0);
				UseRPMTableCombo.AddOption("Table", 1);
				// Value 1 shows the RPM table (group 16) and value 0 shows the fixed RPM box
				// (group 161). Value 2 shows neither of them.
				UseRPMTableCombo.AddOption("Lock RPM when \"Launch control switch\" is activated", 2);
				UseRPMTableCombo.Link(settingsHandler["Launch Stage 1 Use Table Enable"]);
				formGen.AddOneLineItem(UseRPMTableCombo, "RPM Set Mode", "", 10);

                // Whatever CreateLinkTableHelper returns is added in group 16, so it is visible
                // only in Table mode.
                var tcStage1 = CreateLinkTableHelper("Launch Stage 1 RPM Table", formGen);
                formGen.AddTableController(tcStage1, "Launch start RPM Table", "RPM", "", "",16);


				var LinkedNumericTextBox6 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox6.Link(settingsHandler["Launchctrl RPM Limit"]);
				// Group 161 is used only by this box, for the Fixed RPM mode.
				formGen.AddOneLineItem(LinkedNumericTextBox6, "Launch start RPM", "", 161);

				var LinkedNumericTextBox7 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox7.Link(settingsHandler["Launchctrl RPM Range"]);
				formGen.AddOneLineItem(LinkedNumericTextBox7, "Ignition retard RPM range", "", 10);

				var LinkedNumericTextBox8 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox8.Link(settingsHandler["Launchctrl RPM Limit Range"]);
				formGen.AddOneLineItem(LinkedNumericTextBox8, "Power cut RPM range", "", 10);

				var LinkedComboBox1 = new FenleLin.ECUGuiCtrl.LinkedComboBox();
				LinkedComboBox1.AddOption("Ignition drop", 0);
				LinkedComboBox1.AddOption("Fuel drop", 1);
				LinkedComboBox1.Link(settingsHandler["Launchctrl Dropmode 1"]);
				formGen.AddOneLineItem(LinkedComboBox1, "Power cut", "",10);

				var DropModeCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
				DropModeCombo.AddOption("Progressive drop", 0);
				DropModeCombo.AddOption("Stepped drop", 1);
				DropModeCombo.AddOption("Table", 2);
				// The third argument ties the RPM Control option to a Version of 1.133.
				// LinkedComboBox decides how that limits the option. Drop mode 2 shows the drop
				// table (group 15), 3 shows the PID gains (group 151), and 0 or 1 shows neither.
				DropModeCombo.AddOption("RPM Control", 3, new Version("1.133"));
				DropModeCombo.Link(settingsHandler["Launch Ctrl Drop Mode"]);
				formGen.AddOneLineItem(DropModeCombo, "Drop mode", "",10);
				
				var LinkedNumericTextBox9 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox9.Link(settingsHandler["LaunchCtrl P Gain"]);
				formGen.AddOneLineItem(LinkedNumericTextBox9, "RPM PID Control P Gain", "%/100rpm", 151);
				
				var LinkedNumericTextBox10 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox10.Link(settingsHandler["LaunchCtrl I Gain"]);
				formGen.AddOneLineItem(LinkedNumericTextBox10, "RPM PID Control I Gain", "%/100rpm/sec", 151);

				// Group 15 holds only this drop table, which is shown for the stage 1 drop mode 2.
				var tcStage1Drop = CreateLinkTableHelper("Launch Drop Table", formGen);
                formGen.AddTableController(tcStage1Drop, "Fuel/Ignition drop", "Drop %", "", "",15);

				var LinkedNumericTextBox11 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox11.Link(settingsHandler["LaunchCtrl Max Drop 1"]);
				formGen.AddOneLineItem(LinkedNumericTextBox11, "Max drop", "%",10);

				var LinkedNumericTextBox12 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox12.Link(settingsHandler["Launchctrl Fuel Trim"]);
				formGen.AddOneLineItem(LinkedNumericTextBox12, "Extra fuel", "%",10);

				var RetardModeCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
				RetardModeCombo.AddOption("Direct", 0);
				RetardModeCombo.AddOption("Linear", 1);
				RetardModeCombo.AddOption("Ign angle vs. boost", 2);
				RetardModeCombo.AddOption("Ign angle vs. TPS", 3);
				// Value 4 exists only for stage 1. It hides the fixed retard, MAP and TPS groups
				// (12, 13, 14) and shows the main ignition table (group 17).
				RetardModeCombo.AddOption("Table for main ignition angle", 4);
				RetardModeCombo.Link(settingsHandler["Launchctrl Retard Mode"]);
				formGen.AddOneLineItem(RetardModeCombo, "Ignition retard mode", "",10);

				var LinkedNumericTextBox13 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox13.Link(settingsHandler["Launchctrl Ign Trim"]);
				// Group 12 is the fallback for stage 1. It is shown for retard modes 0 and 1, and
				// for any value other than 2, 3 or 4.
				formGen.AddOneLineItem(LinkedNumericTextBox13, "Ignition retard", "degrees", 12);

				var LinkedNumericTextBox14 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox14.Link(settingsHandler["BoostCtrl Launch Duty"]);
				// Only the unit text carries the open-loop condition. This row is in plain group
				// 10 and is not hidden by any boost control setting.
				formGen.AddOneLineItem(LinkedNumericTextBox14, "Launch boost duty", "% (only when launch is active AND boost control in open loop mode)",10);


                // Group 17 is hidden at the start of every UpdateVisibleItems pass. It is shown
                // again only for stage 1 retard mode 4 with launch control enabled.
                var tcStage1_ignADVbyMAP = CreateLinkTableHelper("Launch Ctrl MainIgnition Table", formGen);
                formGen.AddTableController(tcStage1_ignADVbyMAP, "Main Ignition Angle on LaunchCtrl", "Ignition angle", "", "",17);


				// This table is wired by hand rather than through CreateLinkTableHelper. "Boostpt"
				// is the X axis, "Ignpt" holds the values, and XAxisDataSourceIndex is the index
				// of the realtime channel "MAP". It is in group 13 and is shown for retard mode 2.
				var launchIgnAdjByBoost = new FenleLin.ECUGuiCtrl.LinkedTableController();
				launchIgnAdjByBoost.XAxisSettObj = settingsHandler["Launchctrl IgnAdj Boostpt"];
				launchIgnAdjByBoost.DataTableSettObj = settingsHandler["Launchctrl IgnAdj Ignpt"];
				launchIgnAdjByBoost.XAxisDataSourceIndex = realtimeDataHandler["MAP"].Index;
				launchIgnAdjByBoost.RealtimeDataHandler = realtimeDataHandler;
				launchIgnAdjByBoost.FormGenerator = formGen;
				launchIgnAdjByBoost.SettingsHandler = settingsHandler;
				launchIgnAdjByBoost.FreezeFrameHandler = freezeFrameHandler;
                formGen.AddTableController(launchIgnAdjByBoost, "Ignition angle vs. MAP", "Ignition retard", "degrees", 13);

				
				// Same wiring as the MAP table, but the X axis points come from "TPSpt" and the
				// axis source is the "Throttle position" channel. It is in group 14 and is shown
				// for retard mode 3.
				var launchIgnAdjByTPS = new FenleLin.ECUGuiCtrl.LinkedTableController();
				launchIgnAdjByTPS.XAxisSettObj = settingsHandler["Launchctrl IgnAdj TPS TPSpt"];
				launchIgnAdjByTPS.DataTableSettObj = settingsHandler["Launchctrl IgnAdj TPS Ignpt"];
				launchIgnAdjByTPS.XAxisDataSourceIndex = realtimeDataHandler["Throttle position"].Index;
				launchIgnAdjByTPS.RealtimeDataHandler = realtimeDataHandler;
				launchIgnAdjByTPS.FormGenerator = formGen;
				launchIgnAdjByTPS.SettingsHandler = settingsHandler;
				launchIgnAdjByTPS.FreezeFrameHandler = freezeFrameHandler;
                formGen.AddTableController(launchIgnAdjByTPS, "Ignition angle vs. TPS", "Ignition retard", "degrees", 14);


				// The Stage 2 box and its plain rows are in group 20, which is shown only when
				// Nstages is at least 2.
				formGen.AddGroupBox("Stage 2", 20);

				var LinkedNumericTextBox15 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox15.Link(settingsHandler["Launchctrl RPM Limit 2"]);
				formGen.AddOneLineItem(LinkedNumericTextBox15, "Launch start RPM", "", 20);

				var LinkedNumericTextBox16 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox16.Link(settingsHandler["Launchctrl RPM Range 2"]);
				formGen.AddOneLineItem(LinkedNumericTextBox16, "Ignition retard RPM range", "", 20);

				var LinkedNumericTextBox17 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox17.Link(settingsHandler["Launchctrl RPM Limit Range 2"]);
				formGen.AddOneLineItem(LinkedNumericTextBox17, "Power cut RPM range", "", 20);

				var LinkedComboBox3 = new FenleLin.ECUGuiCtrl.LinkedComboBox();
				LinkedComboBox3.AddOption("Ignition drop", 0);
				LinkedComboBox3.AddOption("Fuel drop", 1);
				LinkedComboBox3.Link(settingsHandler["Launchctrl Dropmode 2"]);
				formGen.AddOneLineItem(LinkedComboBox3, "Power cut", "",20);

				// Stages 2 and 3 have no Table option. UpdateVisibleItems reads only the stage 1
				// drop mode, so changing this combo changes no visibility.
				var DropModeCombo2 = new FenleLin.ECUGuiCtrl.LinkedComboBox();
				DropModeCombo2.AddOption("Progressive drop", 0);
				DropModeCombo2.AddOption("Stepped drop", 1);
				DropModeCombo2.AddOption("RPM Control", 3, new Version("1.133"));
				DropModeCombo2.Link(settingsHandler["Launch Ctrl Drop Mode 2"]);
				formGen.AddOneLineItem(DropModeCombo2, "Drop mode", "",20);

				var LinkedNumericTextBox18 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox18.Link(settingsHandler["LaunchCtrl Max Drop 2"]);
				formGen.AddOneLineItem(LinkedNumericTextBox18, "Max drop", "%",20);

				var LinkedNumericTextBox19 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox19.Link(settingsHandler["Launchctrl Fuel Trim 2"]);
				formGen.AddOneLineItem(LinkedNumericTextBox19, "Extra fuel", "%",20);

				// There is no value 4 here. Value 2 shows group 23, 3 shows group 24, and any
				// other value shows the fixed retard in group 22.
				var RetardModeCombo2 = new FenleLin.ECUGuiCtrl.LinkedComboBox();
				RetardModeCombo2.AddOption("Direct", 0);
				RetardModeCombo2.AddOption("Linear", 1);
				RetardModeCombo2.AddOption("Ign angle vs. boost", 2);
				RetardModeCombo2.AddOption("Ign angle vs. TPS", 3);
				RetardModeCombo2.Link(settingsHandler["Launchctrl Retard Mode 2"]);
				formGen.AddOneLineItem(RetardModeCombo2, "Ignition retard mode", "",20);

				var LinkedNumericTextBox20 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox20.Link(settingsHandler["Launchctrl Ign Trim 2"]);
				// Group 22 is shown for stage 2 retard modes other than 2 and 3.
				formGen.AddOneLineItem(LinkedNumericTextBox20, "Ignition retard", "degrees", 22);

				var LinkedNumericTextBox21 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox21.Link(settingsHandler["BoostCtrl Launch Duty 2"]);
				formGen.AddOneLineItem(LinkedNumericTextBox21, "Launch boost duty", "% (only when launch is active)",20);


				// Mirrors the stage 1 MAP table, but reads the "IgnAdj 2" settings and uses group
				// 23.
				var launchIgnAdjByBoost2 = new FenleLin.ECUGuiCtrl.LinkedTableController();
				launchIgnAdjByBoost2.XAxisSettObj = settingsHandler["Launchctrl IgnAdj 2 Boostpt"];
				launchIgnAdjByBoost2.DataTableSettObj = settingsHandler["Launchctrl IgnAdj 2 Ignpt"];
				launchIgnAdjByBoost2.XAxisDataSourceIndex = realtimeDataHandler["MAP"].Index;
				launchIgnAdjByBoost2.RealtimeDataHandler = realtimeDataHandler;
				launchIgnAdjByBoost2.FormGenerator = formGen;
				launchIgnAdjByBoost2.SettingsHandler = settingsHandler;
				launchIgnAdjByBoost2.FreezeFrameHandler = freezeFrameHandler;
                formGen.AddTableController(launchIgnAdjByBoost2, "Ignition angle vs. MAP", "Ignition retard", "degrees", 23);


				// Mirrors the stage 1 TPS table, but reads the "IgnAdj 2" settings and uses group
				// 24.
				var launchIgnAdjByTPS2 = new FenleLin.ECUGuiCtrl.LinkedTableController();
				launchIgnAdjByTPS2.XAxisSettObj = settingsHandler["Launchctrl IgnAdj 2 TPS TPSpt"];
				launchIgnAdjByTPS2.DataTableSettObj = settingsHandler["Launchctrl IgnAdj 2 TPS Ignpt"];
				launchIgnAdjByTPS2.XAxisDataSourceIndex = realtimeDataHandler["Throttle position"].Index;
				launchIgnAdjByTPS2.RealtimeDataHandler = realtimeDataHandler;
				launchIgnAdjByTPS2.FormGenerator = formGen;
				launchIgnAdjByTPS2.SettingsHandler = settingsHandler;
				launchIgnAdjByTPS2.FreezeFrameHandler = freezeFrameHandler;
                formGen.AddTableController(launchIgnAdjByTPS2, "Ignition angle vs. TPS", "Ignition retard", "degrees", 24);



                // The Stage 3 box is in group 30, which is shown only when the multistage mode is
                // 3 and Nstages becomes 3.
                formGen.AddGroupBox("Stage 3", 30);

				var LinkedNumericTextBox22 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox22.Link(settingsHandler["Launchctrl RPM Limit 3"]);
				formGen.AddOneLineItem(LinkedNumericTextBox22, "Launch start RPM", "", 30);

				var LinkedNumericTextBox23 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox23.Link(settingsHandler["Launchctrl RPM Range 3"]);
				formGen.AddOneLineItem(LinkedNumericTextBox23, "Ignition retard RPM range", "",30);

				var LinkedNumericTextBox24 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox24.Link(settingsHandler["Launchctrl RPM Limit Range 3"]);
				formGen.AddOneLineItem(LinkedNumericTextBox24, "Power cut RPM range", "",30);

				var LinkedComboBox4 = new FenleLin.ECUGuiCtrl.LinkedComboBox();
				LinkedComboBox4.AddOption("Ignition drop", 0);
				LinkedComboBox4.AddOption("Fuel drop", 1);
				LinkedComboBox4.Link(settingsHandler["Launchctrl Dropmode 3"]);
				formGen.AddOneLineItem(LinkedComboBox4, "Power cut", "",30);

				var DropModeCombo3 = new FenleLin.ECUGuiCtrl.LinkedComboBox();
				DropModeCombo3.AddOption("Progressive drop", 0);
				DropModeCombo3.AddOption("Stepped drop", 1);
				DropModeCombo3.AddOption("RPM Control", 3, new Version("1.133"));
				DropModeCombo3.Link(settingsHandler["Launch Ctrl Drop Mode 3"]);
				formGen.AddOneLineItem(DropModeCombo3, "Drop mode", "",30);

				var LinkedNumericTextBox25 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox25.Link(settingsHandler["LaunchCtrl Max Drop 3"]);
				formGen.AddOneLineItem(LinkedNumericTextBox25, "Max drop", "%",30);

				var LinkedNumericTextBox26 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox26.Link(settingsHandler["Launchctrl Fuel Trim 3"]);
				formGen.AddOneLineItem(LinkedNumericTextBox26, "Extra fuel", "%",30);

				var RetardModeCombo3 = new FenleLin.ECUGuiCtrl.LinkedComboBox();
				RetardModeCombo3.AddOption("Direct", 0);
				RetardModeCombo3.AddOption("Linear", 1);
				RetardModeCombo3.AddOption("Ign angle vs. boost", 2);
				RetardModeCombo3.AddOption("Ign angle vs. TPS", 3);
				RetardModeCombo3.Link(settingsHandler["Launchctrl Retard Mode 3"]);
				formGen.AddOneLineItem(RetardModeCombo3, "Ignition retard mode", "",30);

				var LinkedNumericTextBox27 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox27.Link(settingsHandler["Launchctrl Ign Trim 3"]);
				formGen.AddOneLineItem(LinkedNumericTextBox27, "Ignition retard", "degrees", 32);

				var LinkedNumericTextBox28 = new CaltaVex.LinkedNumericTextBox();
				LinkedNumericTextBox28.Link(settingsHandler["BoostCtrl Launch Duty 3"]);
				formGen.AddOneLineItem(LinkedNumericTextBox28, "Launch boost duty", "% (only when launch is active)",30);



				// Stage 3 MAP-based retard table in group 33, selected by RetardModeCombo3 value
				// 2.
				var launchIgnAdjByBoost3 = new FenleLin.ECUGuiCtrl.LinkedTableController();
				launchIgnAdjByBoost3.XAxisSettObj = settingsHandler["Launchctrl IgnAdj 3 Boostpt"];
				launchIgnAdjByBoost3.DataTableSettObj = settingsHandler["Launchctrl IgnAdj 3 Ignpt"];
				launchIgnAdjByBoost3.XAxisDataSourceIndex = realtimeDataHandler["MAP"].Index;
				launchIgnAdjByBoost3.RealtimeDataHandler = realtimeDataHandler;
				launchIgnAdjByBoost3.FormGenerator = formGen;
				launchIgnAdjByBoost3.SettingsHandler = settingsHandler;
				launchIgnAdjByBoost3.FreezeFrameHandler = freezeFrameHandler;
                formGen.AddTableController(launchIgnAdjByBoost3, "Ignition angle vs. MAP", "Ignition retard", "degrees", 33);


				// Stage 3 TPS-based retard table in group 34, selected by RetardModeCombo3 value
				// 3.
				var launchIgnAdjByTPS3 = new FenleLin.ECUGuiCtrl.LinkedTableController();
				launchIgnAdjByTPS3.XAxisSettObj = settingsHandler["Launchctrl IgnAdj 3 TPS TPSpt"];
				launchIgnAdjByTPS3.DataTableSettObj = settingsHandler["Launchctrl IgnAdj 3 TPS Ignpt"];
				launchIgnAdjByTPS3.XAxisDataSourceIndex = realtimeDataHandler["Throttle position"].Index;
				launchIgnAdjByTPS3.RealtimeDataHandler = realtimeDataHandler;
				launchIgnAdjByTPS3.FormGenerator = formGen;
				launchIgnAdjByTPS3.SettingsHandler = settingsHandler;
				launchIgnAdjByTPS3.FreezeFrameHandler = freezeFrameHandler;
                formGen.AddTableController(launchIgnAdjByTPS3, "Ignition angle vs. TPS", "Ignition retard", "degrees", 34);




                // Every pass that gets past the loading check explicitly shows or hides each group
                // from 10 to 34, plus 151 and 161. The result therefore depends only on the
                // current combo values, and running the handler several times from different
                // events leaves the same layout.
                var UpdateVisibleItems = new EventHandler(delegate (object sender, EventArgs e)
				{
					// Example: a multistage value of 2 gives Nstages = 2, so the stage 2 groups
					// are shown and the stage 3 groups are hidden. A value of 0 keeps Nstages at
					// 1.
					var Nstages = 1;
					if (MultistageModeCombo.Setting.ValueIntNoScaleNativeUnit == 1 || MultistageModeCombo.Setting.ValueIntNoScaleNativeUnit == 2) Nstages = 2;
					else if (MultistageModeCombo.Setting.ValueIntNoScaleNativeUnit == 3) Nstages = 3;

                    // While settingsHandler.IsLoading is true, the handler returns before touching
                    // any group. The LoadingCompleted subscription below gives it one pass after
                    // loading ends.
                    if (settingsHandler.IsLoading) return;

                    // Hiding group 17 first means only the retard mode 4 branch below has to show
                    // it.
                    formGen.HideItemGroup(17);

					// Hide everything if disabled
					if (EnableCombo.Setting.ValueIntNoScaleNativeUnit == 0)
					{
						// With launch control disabled, every stage box and retard group is hidden
						// here. Groups 15, 16, 151, 161 and 19 are hidden by the steps further
						// down.
						formGen.HideItemGroup(10);
						formGen.HideItemGroup(20);
						formGen.HideItemGroup(30);

						formGen.HideItemGroup(11);
						formGen.HideItemGroup(12);
						formGen.HideItemGroup(13);
						formGen.HideItemGroup(14);
						formGen.HideItemGroup(22);
						formGen.HideItemGroup(23);
						formGen.HideItemGroup(24);
						formGen.HideItemGroup(32);
						formGen.HideItemGroup(33);
						formGen.HideItemGroup(34);
					}
					else
					{
						// When launch control is enabled, group 10 is always shown. The delay rows
						// (group 11) are shown for activation values 0, 2 and 3, and hidden for
						// any other value, such as 1.
						if (ActiveModeCombo.Setting.ValueIntNoScaleNativeUnit == 0 || ActiveModeCombo.Setting.ValueIntNoScaleNativeUnit == 2)
						{
							formGen.ShowItemGroup(10);
							formGen.ShowItemGroup(11);
						}
						else if (ActiveModeCombo.Setting.ValueIntNoScaleNativeUnit == 0 || ActiveModeCombo.Setting.ValueIntNoScaleNativeUnit == 3)
						{
							formGen.ShowItemGroup(10);
							formGen.ShowItemGroup(11);
						}
						else
						{
							formGen.ShowItemGroup(10);
							formGen.HideItemGroup(11);
						}
					}

					// The stage-switch TPS row needs both conditions. With multistage mode 2 or 3,
					// or with launch control disabled, it is hidden.
					if (MultistageModeCombo.Setting.ValueIntNoScaleNativeUnit == 1 && EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
					{
						formGen.ShowItemGroup(19);
					}
					else
					{
						formGen.HideItemGroup(19);
					}
					
					// These four groups are reset to hidden first. The branches below then show at
					// most one of 15 and 151, and at most one of 16 and 161.
					formGen.HideItemGroup(15);
					formGen.HideItemGroup(16);
					formGen.HideItemGroup(151);
					formGen.HideItemGroup(161);
					if (EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
					{
						if (DropModeCombo.Setting.ValueIntNoScaleNativeUnit == 2)
						{
							formGen.ShowItemGroup(15);
						}
						else if (DropModeCombo.Setting.ValueIntNoScaleNativeUnit == 3)
                        {
							formGen.ShowItemGroup(151);
                        }

						// Trace: RPM set mode 2 matches neither test, so both 16 and 161 stay
						// hidden from the reset above.
						if (UseRPMTableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
						{
							formGen.ShowItemGroup(16);
						}
						else if (UseRPMTableCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                        {
							formGen.ShowItemGroup(161);
                        }

						// Picks exactly one stage 1 retard view: the main ignition table (4), the
						// MAP table (2), the TPS table (3), or otherwise the fixed retard row.
						if (RetardModeCombo.Setting.ValueIntNoScaleNativeUnit == 4)
						{
							formGen.HideItemGroup(13);
							formGen.HideItemGroup(12);
							formGen.HideItemGroup(14);
							formGen.ShowItemGroup(17);
						}
						else if (RetardModeCombo.Setting.ValueIntNoScaleNativeUnit == 2)
						{
							formGen.ShowItemGroup(13);
							formGen.HideItemGroup(12);
							formGen.HideItemGroup(14);

						}
						else if (RetardModeCombo.Setting.ValueIntNoScaleNativeUnit == 3)
						{
							formGen.HideItemGroup(13);
							formGen.HideItemGroup(12);
							formGen.ShowItemGroup(14);
						}
						else
						{
							formGen.ShowItemGroup(12);
							formGen.HideItemGroup(13);
							formGen.HideItemGroup(14);
						}

						// Stage 2 is shown for both dual-stage modes and for the three-stage mode.
						// Its retard view follows the same 2/3/other rule as stage 1, without mode
						// 4.
						if (Nstages >= 2)
						{
							formGen.ShowItemGroup(20);

							if (RetardModeCombo2.Setting.ValueIntNoScaleNativeUnit == 2)
							{
								formGen.ShowItemGroup(23);
								formGen.HideItemGroup(22);
								formGen.HideItemGroup(24);

							}
							else if (RetardModeCombo2.Setting.ValueIntNoScaleNativeUnit == 3)
							{
								formGen.HideItemGroup(23);
								formGen.HideItemGroup(22);
								formGen.ShowItemGroup(24);
							}
							else
							{
								formGen.ShowItemGroup(22);
								formGen.HideItemGroup(23);
								formGen.HideItemGroup(24);
							}
						}
						else
						{
							// With a single stage, the stage 2 box and all three of its retard
							// groups are hidden, so nothing from stage 2 is left showing.
							formGen.HideItemGroup(20);

							formGen.HideItemGroup(22);
							formGen.HideItemGroup(23);
							formGen.HideItemGroup(24);
						}

						// Only multistage value 3 reaches this branch. Stage 3's retard view is
						// chosen from RetardModeCombo3 by the same rule as stage 2.
						if (Nstages >= 3)
						{
							formGen.ShowItemGroup(30);

							if (RetardModeCombo3.Setting.ValueIntNoScaleNativeUnit == 2)
							{
								formGen.ShowItemGroup(33);
								formGen.HideItemGroup(32);
								formGen.HideItemGroup(34);

							}
							else if (RetardModeCombo3.Setting.ValueIntNoScaleNativeUnit == 3)
							{
								formGen.HideItemGroup(33);
								formGen.HideItemGroup(32);
								formGen.ShowItemGroup(34);
							}
							else
							{
								formGen.ShowItemGroup(32);
								formGen.HideItemGroup(33);
								formGen.HideItemGroup(34);
							}
						}
						else
						{
							// With fewer than three stages, the stage 3 box and its retard groups
							// are all hidden.
							formGen.HideItemGroup(30);

							formGen.HideItemGroup(32);
							formGen.HideItemGroup(33);
							formGen.HideItemGroup(34);
						}
					}

					// Called once, after all show and hide calls, so the form generator arranges
					// the controls against the final set of visible groups.
					formGen.ArangeControls();
				});
				
				// Each driving combo is wired twice: once for changes made in the combo, and once
				// through its setting's SettingLoaded event for values that arrive from loading.
				EnableCombo.SelectedIndexChanged += UpdateVisibleItems;
				settingsHandler["Launchctrl Enable"].SettingLoaded += UpdateVisibleItems;

				ActiveModeCombo.SelectedIndexChanged += UpdateVisibleItems;
				settingsHandler["Launchctrl Activation Mode"].SettingLoaded += UpdateVisibleItems;

				RetardModeCombo.SelectedIndexChanged += UpdateVisibleItems;
				settingsHandler["Launchctrl Retard Mode"].SettingLoaded += UpdateVisibleItems;

				RetardModeCombo2.SelectedIndexChanged += UpdateVisibleItems;
				settingsHandler["Launchctrl Retard Mode 2"].SettingLoaded += UpdateVisibleItems;

				RetardModeCombo3.SelectedIndexChanged += UpdateVisibleItems;
				settingsHandler["Launchctrl Retard Mode 3"].SettingLoaded += UpdateVisibleItems;

				MultistageModeCombo.SelectedIndexChanged += UpdateVisibleItems;
				// This uses the setting the combo was linked to, rather than indexing
				// settingsHandler again by name as the lines above do.
				MultistageModeCombo.Setting.SettingLoaded += UpdateVisibleItems;

				DropModeCombo.SelectedIndexChanged += UpdateVisibleItems;
				DropModeCombo.Setting.SettingLoaded += UpdateVisibleItems;

				UseRPMTableCombo.SelectedIndexChanged += UpdateVisibleItems;
				UseRPMTableCombo.Setting.SettingLoaded += UpdateVisibleItems;



				// If IsLoading made the earlier calls return early, this event catches the page up
				// once the whole load has finished.
				settingsHandler.LoadingCompleted += UpdateVisibleItems;
				// The initial pass gives the freshly built page the right visibility without
				// waiting for any event to fire.
				UpdateVisibleItems.Invoke(this, EventArgs.Empty);

            };


		}

    }
}
