/*
 * Builds five settings pages of the Main form: anti-lag, shift force, throttle blip, ethanol
 * sensor and nitrous general. Each method creates a SettingsPanelPage, adds it under the given
 * tree node and builds its controls only inside the page's CreatePageEvent. There an
 * AutoFormGenerator lays out combo boxes, numeric boxes and tables, each linked by key to an entry
 * of the shared settingsHandler and tagged with an integer item group. A per-page EventHandler
 * reads the linked values, shows or hides item groups and calls ArangeControls. It is wired to
 * combo changes, setting loads and settingsHandler.LoadingCompleted, and is invoked once so the
 * first layout matches the stored values.
 */
using System;
using System.Linq;
using System.Diagnostics;

using System.Windows.Forms;

using FenleLin;
using FenleLin.ECUCom;

using FenleLin.Helpers;
using CaltaVex;

using FenleLin.ECUGuiCtrl;

namespace main
{
    public partial class Main : Form
    {
        //
		//Anti-lag
		//
		private void AddSettingsPage_Antilag(TreeNode treeNodeParent)
		{
			// The page is only registered here; every control below is built later inside
			// CreatePageEvent, so none of them exist until that event fires.
			SettingsPanelPage SettingsPage = new SettingsPanelPage("Anti-lag", this, "settings-motorsport-anti_lag", 116);
			AddSettingsPage(SettingsPage, treeNodeParent);

			// Each control is linked to a settingsHandler entry by its key string, so the keys
			// used here must match the handler's entry names exactly.
			SettingsPage.CreatePageEvent += (a, b) =>
			{
				AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

				formGen.AddGroupBox("Anti-lag");

				// Enable is added without an item-group number, unlike the items after it, and its
				// value is the first thing the visibility handler checks.
				LinkedComboBox EnableCombo = new LinkedComboBox();
				EnableCombo.AddOption("Disabled", 0);
				EnableCombo.AddOption("Enabled", 1);
				EnableCombo.Link(settingsHandler["Antilag Enable"]);
				formGen.AddOneLineItem(EnableCombo, "Enable", "");

				LinkedComboBox EnableMethodCombo = new LinkedComboBox();
				EnableMethodCombo.AddOption("Always active", 0);
				EnableMethodCombo.AddOption("Switch input", 1);
				EnableMethodCombo.Link(settingsHandler["Antilag EnableMethod"]);
				// Group 1 collects the items shown only while anti-lag is enabled; the ignition
				// and fuel tables further down also use group 1.
				formGen.AddOneLineItem(EnableMethodCombo, "Enable method", "", 1);

				LinkedNumericTextBox timeoutBox = new LinkedNumericTextBox();
				timeoutBox.Link(settingsHandler["Antilag Timeout"]);
				formGen.AddOneLineItem(timeoutBox, "Anti-lag timeout", "sec", 1);

				LinkedNumericTextBox enableTpsBox = new LinkedNumericTextBox();
				enableTpsBox.Link(settingsHandler["Antilag EnableTPS"]);
				formGen.AddOneLineItem(enableTpsBox, "Enable TPS", "%", 1);

				LinkedNumericTextBox enableRpmBox = new LinkedNumericTextBox();
				enableRpmBox.Link(settingsHandler["Antilag EnableRPM"]);
				formGen.AddOneLineItem(enableRpmBox, "Enable RPM", "rpm", 1);

				LinkedNumericTextBox enableSpeedBox = new LinkedNumericTextBox();
				enableSpeedBox.Link(settingsHandler["Antilag EnableSpeed"]);
				// The speed and temperature unit labels come from Units when the page is built, so
				// they reflect the unit choice in effect when CreatePageEvent fires.
				formGen.AddOneLineItem(enableSpeedBox, "Enable Speed", Units.SpeedUnit(), 1);

				LinkedNumericTextBox minCltBox = new LinkedNumericTextBox();
				minCltBox.Link(settingsHandler["Antilag Min CLT"]);
				formGen.AddOneLineItem(minCltBox, "Min CLT", Units.TemperatureUnit(), 1);

				LinkedNumericTextBox limitRpmBox = new LinkedNumericTextBox();
				limitRpmBox.Link(settingsHandler["Antilag Limit RPM"]);
				formGen.AddOneLineItem(limitRpmBox, "Timeout RPM limiter", "rpm", 1);

				LinkedComboBox AirModeCombo = new LinkedComboBox();
				AirModeCombo.AddOption("None/Solenoid", 0);
				AirModeCombo.AddOption("Idle control", 1);
				AirModeCombo.AddOption("Electronic throttle", 2);
				AirModeCombo.Link(settingsHandler["Antilag AirMethod"]);
				formGen.AddOneLineItem(AirModeCombo, "Air supply", "", 1);

				// Groups 10, 11 and 12 form a nested chain: group 10 (this source selector) needs
				// an air supply other than None/Solenoid. Then group 12 (the fixed duty box) is
				// shown for Fixed %, and group 11 (the added-air table) is shown for Table.
				LinkedComboBox AiSourceCombo = new LinkedComboBox();
				AiSourceCombo.AddOption("Fixed %", 0);
				AiSourceCombo.AddOption("Table", 1);
				AiSourceCombo.Link(settingsHandler["Antilag AirdutySource"]);
				formGen.AddOneLineItem(AiSourceCombo, "Added air", "", 10);

				LinkedNumericTextBox aiDutyBox = new LinkedNumericTextBox();
				aiDutyBox.Link(settingsHandler["Antilag AirDuty"]);
				formGen.AddOneLineItem(aiDutyBox, "Added air", "% (throttle or idle %)", 12);
				formGen.AddGroupBox("Added air");
				// The table is built through CreateLinkTableHelper with the same formGen and is
				// added with group 11, so it toggles against the fixed duty box in group 12.
				LinkedTableControllerDynamicTable HzDuty = CreateLinkTableHelper("Antilag AirTable", formGen);
				formGen.AddTableController(HzDuty, "Added air", "(%)", "X", "Y", 11);

				formGen.AddGroupBox("Ignition adjustment");
				LinkedComboBox IgnCtrlModeCombo = new LinkedComboBox();
				IgnCtrlModeCombo.AddOption("Retard (from main table)", 0);
				IgnCtrlModeCombo.AddOption("Direct control (of final ignition angle)", 1);
				IgnCtrlModeCombo.Link(settingsHandler["Antilag IgnCtrlMode"]);
				formGen.AddOneLineItem(IgnCtrlModeCombo, "Ignition control mode", "", 1);

				// Group 21 is used only by this box; the handler shows it just when anti-lag is
				// enabled and the ignition mode is Direct control (value 1).
				LinkedNumericTextBox IgnCtrlBelowTPSBox = new LinkedNumericTextBox();
				IgnCtrlBelowTPSBox.Link(settingsHandler["Antilag IgnCtrlBelowTPS"]);
				formGen.AddOneLineItem(IgnCtrlBelowTPSBox, "Use below TPS", "%", 21);

				LinkedTableControllerDynamicTable IgnCtrlTable = CreateLinkTableHelper("Antilag IgnAdjust", formGen);
				formGen.AddTableController(IgnCtrlTable, "Ign retard/angle", "(degrees)", "X", "Y", 1);
				
				formGen.AddGroupBox("Ignition drop");	

				LinkedTableControllerDynamicTable IgnDrop = CreateLinkTableHelper("Antilag IgnDrop", formGen);
				formGen.AddTableController(IgnDrop, "Ignition drop", "(%)", "X", "Y", 1);

				formGen.AddGroupBox("Fuel adjustment");	
				LinkedTableControllerDynamicTable ControllerTab = CreateLinkTableHelper("Antilag FuelAdjust", formGen);
				formGen.AddTableController(ControllerTab, "Fuel adjustment", "(% added/removed from base)", "X", "Y", 1);

				formGen.AddGroupBox("Fuel drop");
				LinkedTableControllerDynamicTable ControllerTab2 = CreateLinkTableHelper("Antilag FuelDrop", formGen);
				formGen.AddTableController(ControllerTab2, "Fuel drop", "(%)", "X", "Y", 1);

				// Recomputes visibility from the current setting values. Group 21 is hidden
				// unconditionally first, so it stays hidden whenever either of its conditions
				// fails, without needing an else branch.
				EventHandler eh = (sender, e) =>
				{
					// While settingsHandler is loading, each SettingLoaded event would trigger a
					// relayout on values that may still change. These calls are skipped, and the
					// LoadingCompleted subscription runs the handler once at the end of the load.
					if (settingsHandler.IsLoading)
						return;

					formGen.HideItemGroup(21);

					// Worked case: Enable=1, AirMethod=2 (Electronic throttle) and AirdutySource=0
					// (Fixed %) show groups 1, 10 and 12 and hide 11. The user then sees the fixed
					// duty box but not the table.
					if (EnableCombo.Setting.ValueIntNoScaleNativeUnit == 0)
					{
						formGen.HideItemGroup(1);
						formGen.HideItemGroup(10);
						formGen.HideItemGroup(11);
						formGen.HideItemGroup(12);
					}
					else
					{
						formGen.ShowItemGroup(1);

						if (IgnCtrlModeCombo.Setting.ValueIntNoScaleNativeUnit == 1)
						{
							formGen.ShowItemGroup(21);
						}

						if (AirModeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
						{
							formGen.HideItemGroup(10);
							formGen.HideItemGroup(11);
							formGen.HideItemGroup(12);
						}
						else
						{
							formGen.ShowItemGroup(10);

							if (AiSourceCombo.Setting.ValueIntNoScaleNativeUnit == 0)
							{
								formGen.HideItemGroup(11);
								formGen.ShowItemGroup(12);
							}
							else
							{
								formGen.ShowItemGroup(11);
								formGen.HideItemGroup(12);
							}
						}
					}
					// ArangeControls runs after every pass, so the layout is recomputed once the
					// visibility changes made above are in place.
					formGen.ArangeControls();
				};

				// Each combo gets both SelectedIndexChanged and Setting.SettingLoaded, so both
				// user edits and loaded values refresh visibility; any further combo the handler
				// reads needs the same pair of subscriptions.
				AirModeCombo.SelectedIndexChanged += eh;
				AirModeCombo.Setting.SettingLoaded += eh;
				EnableCombo.SelectedIndexChanged += eh;
				EnableCombo.Setting.SettingLoaded += eh;
				AiSourceCombo.SelectedIndexChanged += eh;
				AiSourceCombo.Setting.SettingLoaded += eh;
				IgnCtrlModeCombo.SelectedIndexChanged += eh;
				IgnCtrlModeCombo.Setting.SettingLoaded += eh;

				// The direct Invoke applies the initial visibility when the page is built, because
				// the settings may already be loaded and no further load event would arrive.
				settingsHandler.LoadingCompleted += eh;
				eh.Invoke(this, EventArgs.Empty);
			};
		}


		//
		//Shift Force
		//
		private void AddSettingsPage_ShiftForce(TreeNode treeNodeParent)
		{
			SettingsPanelPage SettingsPage = new SettingsPanelPage("Shift Force", this, "settings-inputs-shift_force", 117);
			// The returned tree node is kept so that a TabPageHideHandler can be attached to it
			// with the analog input class setting list and the number passed as given.
			TreeNode settingsNode = AddSettingsPage(SettingsPage, treeNodeParent);
			TabPageHideHandler TabHandler = new TabPageHideHandler(treeNodeParent, settingsNode);
			TabHandler.AddSettingDependency(allAINClassSettingsList, 161);

			SettingsPage.CreatePageEvent += (a, b) =>
			{
				AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

				// Every group box and item on this page uses group 800, and this page's handler
				// changes no group visibility.
				formGen.AddGroupBox("Shift Force Trigger Settings", 800);

				LinkedNumericTextBox autoZeroRateBox = new LinkedNumericTextBox();
				autoZeroRateBox.Link(settingsHandler["ShiftCut Force AutoZeroRate"]);
				formGen.AddOneLineItem(autoZeroRateBox, "Auto-Zero rate", "units/sec", 800);

				LinkedNumericTextBox retriggerDelayBox = new LinkedNumericTextBox();
				retriggerDelayBox.Link(settingsHandler["ShiftCut Force Delay"]);
				formGen.AddOneLineItem(retriggerDelayBox, "Re-trigger delay", "sec", 800);

				formGen.AddGroupBox("Shift Cut Trigger", 800);

				LinkedNumericTextBox scPositiveBox = new LinkedNumericTextBox();
				scPositiveBox.Link(settingsHandler["ShiftCut Force High"]);
				formGen.AddOneLineItem(scPositiveBox, "Positive Trigger Force", "", 800);

				LinkedNumericTextBox scNegativeBox = new LinkedNumericTextBox();
				scNegativeBox.Link(settingsHandler["ShiftCut Force Low"]);
				formGen.AddOneLineItem(scNegativeBox, "Negative Trigger Force", "", 800);

				formGen.AddGroupBox("Blip Trigger", 800);

				LinkedNumericTextBox blipPositiveBox = new LinkedNumericTextBox();
				blipPositiveBox.Link(settingsHandler["Blip Force High"]);
				formGen.AddOneLineItem(blipPositiveBox, "Positive Trigger Force", "", 800);

				LinkedNumericTextBox blipNegativeBox = new LinkedNumericTextBox();
				blipNegativeBox.Link(settingsHandler["Blip Force Low"]);
				formGen.AddOneLineItem(blipNegativeBox, "Negative Trigger Force", "", 800);

				// With no conditional items, the handler only re-runs ArangeControls, guarded by
				// IsLoading, so it runs after each completed load and once at creation.
				EventHandler eh = (sender, e) =>
				{
					if (settingsHandler.IsLoading)
						return;

					formGen.ArangeControls();
				};

				settingsHandler.LoadingCompleted += eh;
				eh.Invoke(this, EventArgs.Empty);
			};
		}



		//
		//ThrottleBlip
		//
		private void AddSettingsPage_ThrottleBlip(TreeNode treeNodeParent)
		{
			SettingsPanelPage SettingsPage = new SettingsPanelPage("Throttle Blip", this, "settings-motorsport-throttle_blip", 117);
			TreeNode settingsNode = AddSettingsPage(SettingsPage, treeNodeParent);
			TabPageHideHandler TabHandler = new TabPageHideHandler(treeNodeParent, settingsNode);
			// Four dependencies are registered on this node: output pins, digital input pins,
			// analog input classes, and the powertrain CAN protocol setting with its Blip function
			// value.
			TabHandler.AddSettingDependency(allOutputPinsSettingsList, 169, 168, 158);
			TabHandler.AddSettingDependency(allDINPinsSettingsList, 62);
			TabHandler.AddSettingDependency(allAINClassSettingsList, 161);
			TabHandler.AddSettingDependency(settingsHandler["CAN Protocol Powertrain"], CanProtocols.Powertrain.VehicleFunctions.Blip);

			SettingsPage.CreatePageEvent += (a, b) =>
			{
				AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

				formGen.AddGroupBox("Throttle Blip");
				
				LinkedComboBox EnableCombo = new LinkedComboBox();
				EnableCombo.AddOption("Disabled", 0);
				EnableCombo.AddOption("Enabled", 1);
				// Value 2 (enabled by digital input) counts as enabled in the handler, which only
				// tests for 0.
				EnableCombo.AddOption("Enabled by digital input (Throttle Blip Enable)", 2);
				EnableCombo.Link(settingsHandler["ThrottleBlip Enable"]);
				formGen.AddOneLineItem(EnableCombo, "Enable", "");

				LinkedComboBox abortModeComboDig = new LinkedComboBox();
				abortModeComboDig.AddOption("Disabled", 0);
				abortModeComboDig.AddOption("Enabled, abort when next gear is engaged", 1);
				abortModeComboDig.Link(settingsHandler["Blip AbortMode"]);
				// Group 10 holds the items that depend only on the page being enabled: abort mode,
				// max TPS, the rev match limiter, the air source selector and the blip time
				// section.
				formGen.AddOneLineItem(abortModeComboDig, "Analog gear sensor feedback", "", 10);

				LinkedNumericTextBox MaxTPSAtivationBox = new LinkedNumericTextBox();
				MaxTPSAtivationBox.Link(settingsHandler["Blip MaxTPS"]);
				formGen.AddOneLineItem(MaxTPSAtivationBox, "Enable below TPS", "%", 10);
			   
				formGen.AddGroupBox("Rev match");
				LinkedComboBox EnableRPMMatchCombo = new LinkedComboBox();
				EnableRPMMatchCombo.AddOption("Disabled", 0);
				EnableRPMMatchCombo.AddOption("Enabled", 1);
				EnableRPMMatchCombo.Link(settingsHandler["Blip Limiter Enable"]);
				formGen.AddOneLineItem(EnableRPMMatchCombo, "Rev match limiter", "", 10);

				LinkedComboBox LimiterTypeCombo = new LinkedComboBox();
				LimiterTypeCombo.AddOption("Ignition cut", 0);
				LimiterTypeCombo.AddOption("Fuel cut", 1);
				LimiterTypeCombo.Link(settingsHandler["Blip Limiter Type"]);
				// Limiter type and gear count use group 1001, the same group as the 1st gear
				// ratio, so they are shown and hidden together with it in the rev-match branch.
				formGen.AddOneLineItem(LimiterTypeCombo, "Limiter type", "", 1001);

				LinkedComboBox GearCountCombo = new LinkedComboBox();
				GearCountCombo.AddOption("3", 3);
				GearCountCombo.AddOption("4", 4);
				GearCountCombo.AddOption("5", 5);
				GearCountCombo.AddOption("6", 6);
				GearCountCombo.AddOption("7", 7);
				GearCountCombo.AddOption("8", 8);
				GearCountCombo.Link(settingsHandler["Blip GearCount"]);
				formGen.AddOneLineItem(GearCountCombo, "Gear count", "(number of forward gears)", 1001);

				// Builds one ratio box for each gear from 1 to 8, linked to "Blip Ratio N" and
				// placed in group 1000+N. For example, gear 3 links "Blip Ratio 3", uses group
				// 1003 and gets the label "3rd gear ratio".
				for (int GearCounter = 1; GearCounter <= 8; ++GearCounter)
				{
					string gear = "";

					switch (GearCounter)
					{
						case 1: gear = "1st gear"; break;
						case 2: gear = "2nd gear"; break;
						case 3: gear = "3rd gear"; break;
						case 4: gear = "4th gear"; break;
						case 5: gear = "5th gear"; break;
						case 6: gear = "6th gear"; break;
						case 7: gear = "7th gear"; break;
						case 8: gear = "8th gear"; break;
					}

					LinkedNumericTextBox theBox = new LinkedNumericTextBox();

					theBox.Link(settingsHandler["Blip Ratio " + GearCounter.ToString()]);
					formGen.AddOneLineItem(theBox, gear + " ratio", "", 1000 + GearCounter);
				}

				formGen.AddGroupBox("Throttle activation");
				LinkedComboBox AirSourceCombo = new LinkedComboBox();
				AirSourceCombo.AddOption("Solenoid output", 0);
				AirSourceCombo.AddOption("E-Throttle", 1);
				AirSourceCombo.Link(settingsHandler["ThrottleBlip AirMethod"]);
				formGen.AddOneLineItem(AirSourceCombo, "Added air", "", 10);

				// The blip time box and table sit in group 10. The throttle target box and table
				// sit in group 11, which the handler shows only when the air source is E-Throttle
				// (value 1).
				formGen.AddGroupBox("Blip Time", 10);
				LinkedTableControllerDynamicTable BlipTimeTab = CreateLinkTableHelper("ThrottleBlip Time", formGen);
				formGen.AddTableController(BlipTimeTab, "Blip time table", "(sec)", "X", "Y", 10);

				formGen.AddGroupBox("Throttle target", 11);
				LinkedTableControllerDynamicTable BlipPosTab = CreateLinkTableHelper("ThrottleBlip Air", formGen);
				formGen.AddTableController(BlipPosTab, "Throttle target table", "Target position (%)", "X", "Y", 11);

				EventHandler eh = (sender, e) =>
				{
					if (settingsHandler.IsLoading)
						return;

					if (EnableCombo.Setting.ValueIntNoScaleNativeUnit == 0)
					{
						formGen.HideItemGroup(10);
						formGen.HideItemGroup(11);

						// The range 1000 to 1010 includes every gear group from 1001 to 1008, so
						// all ratio rows, limiter type and gear count are hidden whatever the gear
						// count is.
						for (int GearCounter = 0; GearCounter < 11; GearCounter++)
						{
							formGen.HideItemGroup(1000 + GearCounter);
						}
					}
					else
					{
						formGen.ShowItemGroup(10);

						if (AirSourceCombo.Setting.ValueIntNoScaleNativeUnit == 0)
						{
							formGen.HideItemGroup(11);
						}
						else
						{
							formGen.ShowItemGroup(11);
						}

						if (EnableRPMMatchCombo.Setting.ValueIntNoScaleNativeUnit == 1)
						{
							// GearCounter is declared outside both loops, so the hide loop
							// continues where the show loop stopped. Example: gear count 5 shows
							// groups 1000 to 1005 (limiter type, gear count and ratios 1 to 5) and
							// hides groups 1006 to 1010 (ratios 6 to 8).
							int GearCounter = 0;

							for (; GearCounter <= GearCountCombo.Setting.ValueIntNoScaleNativeUnit; GearCounter++)
							{
								formGen.ShowItemGroup(1000 + GearCounter);
							}

							for (; GearCounter < 11; GearCounter++)
							{
								formGen.HideItemGroup(1000 + GearCounter);
							}
						}
						else
						{
							// With rev match off, limiter type, gear count and every ratio are
							// hidden, since they all live in groups 1001 to 1008.
							for (int GearCounter = 0; GearCounter < 11; GearCounter++)
							{
								formGen.HideItemGroup(1000 + GearCounter);
							}
						}
					}
					formGen.ArangeControls();
				};

				EnableCombo.SelectedIndexChanged += eh;
				EnableCombo.Setting.SettingLoaded += eh;
				AirSourceCombo.SelectedIndexChanged += eh;
				AirSourceCombo.Setting.SettingLoaded += eh;

				EnableRPMMatchCombo.SelectedIndexChanged += eh;
				EnableRPMMatchCombo.Setting.SettingLoaded += eh;

				// GearCountCombo is subscribed so that changing the count re-runs the show/hide
				// split at once.
				GearCountCombo.SelectedIndexChanged += eh;
				GearCountCombo.Setting.SettingLoaded += eh;

				settingsHandler.LoadingCompleted += eh;
				eh.Invoke(this, EventArgs.Empty);
			};
		}

		//
		//Ethanol Sensor
		//
		private void AddSettingsPage_FlexfuelSensor(TreeNode treeNodeParent)
		{
			SettingsPanelPage SettingsPage = new SettingsPanelPage("Ethanol Sensor", this, "settings-inputs-ethanol_sensor", 117);

			TreeNode settingsNode = AddSettingsPage(SettingsPage, treeNodeParent);
			TabPageHideHandler TabHandler = new TabPageHideHandler(treeNodeParent, settingsNode);
			// Registers the digital input pin and analog input class dependencies for this node,
			// with the numbers passed as given.
			TabHandler.AddSettingDependency(allDINPinsSettingsList, 112);
			TabHandler.AddSettingDependency(allAINClassSettingsList, 114);

			SettingsPage.CreatePageEvent += (a, b) =>
			{
				AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

				formGen.AddGroupBox("Ethanol Sensor");
				LinkedComboBox EnableCombo = new LinkedComboBox();
				EnableCombo.AddOption("Disabled", 0);
				EnableCombo.AddOption("Enabled", 1);
				EnableCombo.Link(settingsHandler["Flexfuel Hold Enable"]);
				formGen.AddOneLineItem(EnableCombo, "Hold value at load", "");

				// Group 10 holds the three hold parameters, which are shown only while holding is
				// enabled.
				LinkedNumericTextBox HoldRPMBox = new LinkedNumericTextBox();
				HoldRPMBox.Link(settingsHandler["Flexfuel Hold RPM"]);
				formGen.AddOneLineItem(HoldRPMBox, "Above RPM", "rpm", 10);

				LinkedNumericTextBox HoldMAPBox = new LinkedNumericTextBox();
				HoldMAPBox.Link(settingsHandler["Flexfuel Hold MAP"]);
				// The pressure unit label is read once when the page is built, like the other unit
				// labels.
				formGen.AddOneLineItem(HoldMAPBox, "Above MAP", Units.PressureUnit(), 10);

				LinkedNumericTextBox HoldDelayBox = new LinkedNumericTextBox();
				HoldDelayBox.Link(settingsHandler["Flexfuel Hold Delay"]);
				formGen.AddOneLineItem(HoldDelayBox, "Reactivation delay", "sec", 10);

				EventHandler eh = (sender, e) =>
				{
					if (settingsHandler.IsLoading)
						return;

					// Hiding first and then showing for a nonzero value means any nonzero Enable
					// value counts as enabled.
					formGen.HideItemGroup(10);

					if (EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
					{
						formGen.ShowItemGroup(10);
					}
					formGen.ArangeControls();
				};

				EnableCombo.SelectedIndexChanged += eh;
				EnableCombo.Setting.SettingLoaded += eh;

				settingsHandler.LoadingCompleted += eh;
				eh.Invoke(this, EventArgs.Empty);
			};
		}

		//
		//NOS MAIN
		//
		private void AddSettingsPage_N2OMain(TreeNode treeNodeParent)
		{
			SettingsPanelPage SettingsPage = new SettingsPanelPage("Nitrous General", this, "settings-nitrous-general", 118);
			AddSettingsPage(SettingsPage, treeNodeParent);

			SettingsPage.CreatePageEvent += (a, b) =>
			{
				AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

				formGen.AddGroupBox("Nitrous");

				LinkedComboBox EnableCombo = new LinkedComboBox();
				EnableCombo.AddOption("Disabled", 0);
				EnableCombo.AddOption("Enabled (always active)", 1);
				EnableCombo.AddOption("Enabled by digital input (\"Nitrous enable switch\")", 2);
				EnableCombo.Link(settingsHandler["N2O Enable"]);
				formGen.AddOneLineItem(EnableCombo, "Overall System Enable", "");

				LinkedNumericTextBox maxRpmBox = new LinkedNumericTextBox();
				maxRpmBox.Link(settingsHandler["N2O Power Max RPM"]);
				formGen.AddOneLineItem(maxRpmBox, "Max RPM", "rpm", 1);

				formGen.AddGroupBox("Nitrous Fueling");

				// Mode 0 offers the percentage fuel correction box (group 101); modes 1 and 2
				// offer the manual NFR box (group 102) instead.
				LinkedComboBox FuelNFRModeCombo = new LinkedComboBox();
				FuelNFRModeCombo.AddOption("Default, 5.6 NFR, gasoline equivalent", 0);
				FuelNFRModeCombo.AddOption("User set NFR, gasoline equivalent", 1);
				FuelNFRModeCombo.AddOption("User set NFR, no fuel type correction", 2);
				FuelNFRModeCombo.Link(settingsHandler["N2O NFR Mode"]);
				formGen.AddOneLineItem(FuelNFRModeCombo, "Fuel constant mode", "(NFR=Nitrous-Fuel Ratio)");

				LinkedNumericTextBox fuelCorrBox = new LinkedNumericTextBox();
				fuelCorrBox.Link(settingsHandler["N2O Fuel Correction"]);
				formGen.AddOneLineItem(fuelCorrBox, "Fuel correction", "(+/- % adjustment of theoretically required fuel)", 101);

				LinkedNumericTextBox manualNfrBox = new LinkedNumericTextBox();
				manualNfrBox.Link(settingsHandler["N2O Manual NFR"]);
				formGen.AddOneLineItem(manualNfrBox, "Nitrous-Fuel Ratio", "NFR", 102);

				LinkedNumericTextBox offDelayBox = new LinkedNumericTextBox();
				offDelayBox.Link(settingsHandler["N2O Off Delay"]);
				formGen.AddOneLineItem(offDelayBox, "Fuel off delay", "sec", 1);

				formGen.AddGroupBox("Nitrous Ignition");

				LinkedNumericTextBox retardOffDelay = new LinkedNumericTextBox();
				retardOffDelay.Link(settingsHandler["N2O Ign Off Delay"]);
				formGen.AddOneLineItem(retardOffDelay, "Retard off delay", "sec", 1);

				EventHandler eh = (sender, e) =>
				{
					if (settingsHandler.IsLoading)
						return;

					// Both groups are hidden and then exactly one is shown, so after the handler
					// runs the correction box and the manual NFR box are never visible together.
					formGen.HideItemGroup(101);
					formGen.HideItemGroup(102);

					if (FuelNFRModeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
						formGen.ShowItemGroup(101);
					else
						formGen.ShowItemGroup(102);

					formGen.ArangeControls();
				};

				FuelNFRModeCombo.SelectedIndexChanged += eh;
				FuelNFRModeCombo.Setting.SettingLoaded += eh;

				// LoadingCompleted plus the immediate Invoke make sure the right box is visible
				// both after a load and when the page is first built.
				settingsHandler.LoadingCompleted += eh;
				eh.Invoke(this, EventArgs.Empty);
			};
		}
    }
}
