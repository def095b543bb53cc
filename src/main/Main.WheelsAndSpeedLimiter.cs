/*
 * Builds five settings pages: upshift lockout, one speed-sensor page per channel, wheel setup,
 * speed limiter and sensor layout. Each one is hung under a parent tree node. Every method creates
 * a SettingsPanelPage and registers it with AddSettingsPage, but builds its controls only inside
 * the page's CreatePageEvent handler. There an AutoFormGenerator lays out controls linked to named
 * entries of settingsHandler. Several pages define a local handler that shows or hides numbered
 * item groups from the current setting values and re-arranges the form. That handler returns early
 * while settingsHandler.IsLoading is true and runs again on LoadingCompleted, on SettingLoaded of
 * the deciding settings and on combo selection changes.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Resources;
using System.IO;
using System.Linq;
using FenleLin.Dialogs;
using FenleLin.Helpers;
using static FenleLin.Helpers.CanProtocols.OEM;


using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;
using FenleLin.Controls;

using FenleLin.ECUCom;
using CaltaVex;
using System.Web;
using FenleLin.ECUGuiCtrl;

namespace main
{
	public partial class Main
	{
		private void AddSettingsPage_UpshiftLockout(TreeNode treeNodeParent)
		{
			SettingsPanelPage SettingsPage = new SettingsPanelPage("Upshift Lockout", this, "", 21);
			TreeNode tn = this.AddSettingsPage(SettingsPage, treeNodeParent);

			TabPageHideHandler tphh = new TabPageHideHandler(treeNodeParent, tn);
			// The page is tied to the DIN pin settings list through a TabPageHideHandler, with the
			// single value given in the array.
			tphh.AddSettingDependency(allDINPinsSettingsList, new int[] { 28 });





			// Nothing below runs until the page raises CreatePageEvent; the delegate captures
			// SettingsPage and settingsHandler from this method.
			SettingsPage.CreatePageEvent += delegate (object sender, EventArgs e)
			{
				AutoFormGenerator AFG = new AutoFormGenerator(SettingsPage);


				//
				// Upshift lockout
				//
				AFG.AddGroupBox("Upshift Lockout");

				LinkedNumericTextBox timeBetweenErrorText = new LinkedNumericTextBox();
				timeBetweenErrorText.Link(settingsHandler["UpShift Min Time Between"]);
				AFG.AddOneLineItem(timeBetweenErrorText, "Min time between shifts", "sec", 1);

				LinkedComboBox maxGearSetupCombo = new LinkedComboBox();
				maxGearSetupCombo.AddOption("Prevent shifts when max gear is reached", 0);
				maxGearSetupCombo.AddOption("Allow shifts when max gear is reached", 1);
				maxGearSetupCombo.Link(settingsHandler["UpShift Ignore GearLimit"]);
				AFG.AddOneLineItem(maxGearSetupCombo, "Upshift limiter", "", 1);


				LinkedComboBox clutchFromNCombo = new LinkedComboBox();
				clutchFromNCombo.AddOption("Disable", 0);
				clutchFromNCombo.AddOption("Enable", 1);
				clutchFromNCombo.Link(settingsHandler["UpShift Clutch From Neutral"]);
				AFG.AddOneLineItem(clutchFromNCombo, "Clutch needed from N to 1", "(uses clutch switch input)", 1);


				// This handler only re-lays out the form. It does nothing while settings are
				// loading, relies on LoadingCompleted to run once loading ends, and is called
				// directly below so the page is arranged at once.
				EventHandler c = delegate (object sender1, EventArgs e1)
				{
					if (settingsHandler.IsLoading) return;

					AFG.ArangeControls();
				};
				settingsHandler.LoadingCompleted += c;
				c(this, EventArgs.Empty);
			};

		}



		/// <summary>
		/// Maps a speed channel index to its display name: 0 to 3 are the four wheels, 4 the input
		/// shaft and 5 the driveshaft; any other index gives "?".
		/// </summary>
		string GetTracChNameFromIndex(int i)
		{
			switch (i)
			{
				case 0: return "Rear Left";
				case 1: return "Rear Right";
				case 2: return "Front Left";
				case 3: return "Front Right";

				case 4: return "Inputshaft";
				case 5: return "Driveshaft";
			}
			return "?";
		}

		/// <summary>
		/// sensorIndex picks the channel as in GetTracChNameFromIndex. Setting names are one-based,
		/// so pinLogicNumber is sensorIndex + 1; for example, index 0 (Rear Left) links to
		/// "Wheelspeed 1 Teethcount" and the other "Wheelspeed 1 ..." entries.
		/// </summary>
		private void AddSettingsPage_WheelspeedInputSettings(TreeNode treeNodeParent, int sensorIndex)
		{
			int pinLogicNumber = sensorIndex + 1;

			SettingsPanelPage SettingsPage = new SettingsPanelPage(GetTracChNameFromIndex(sensorIndex) + " speed sensor", this, "settings-wheel_transmission_speed-sensors", 22 + sensorIndex);
			TreeNode tn = this.AddSettingsPage(SettingsPage, treeNodeParent);




			TabPageHideHandler tphh = new TabPageHideHandler(treeNodeParent, tn);
			// The DIN dependency value is offset by the channel: Rear Left gives 121, Front Right
			// 124, Driveshaft 126.
			tphh.AddSettingDependency(allDINPinsSettingsList, new int[] { 121 + sensorIndex });

			// Only the four wheel channels also depend on the OEM CAN protocol setting with
			// VehicleFunctions.Traction; the input shaft and driveshaft pages depend on the DIN
			// pins alone.
			if(sensorIndex == 0 || sensorIndex == 1 || sensorIndex == 2 || sensorIndex == 3)
            {
				tphh.AddSettingDependency(settingsHandler["CAN Protocol OEM"], VehicleFunctions.Traction);
			}

			SettingsPage.CreatePageEvent += delegate (object sender, EventArgs e)
			{
				AutoFormGenerator AFG = new AutoFormGenerator(SettingsPage);

				AFG.AddGroupBox(GetTracChNameFromIndex(sensorIndex) + " speed sensor");

				LinkedNumericTextBox wheelSpeed1_teethCountText = new LinkedNumericTextBox();
				wheelSpeed1_teethCountText.Link(settingsHandler["Wheelspeed " + (pinLogicNumber) + " Teethcount"]);
				AFG.AddOneLineItem(wheelSpeed1_teethCountText, "Teeth count", "");


				LinkedComboBox wheelSpeed1_rateCombo = new LinkedComboBox();
				wheelSpeed1_rateCombo.AddOption("Normal (50Hz)", 0);
				wheelSpeed1_rateCombo.AddOption("High speed (1000Hz)", 1);
				wheelSpeed1_rateCombo.Link(settingsHandler["Wheelspeed " + (pinLogicNumber) + " Rate"]);
				AFG.AddOneLineItem(wheelSpeed1_rateCombo, "Update rate", "");



				// Only the input shaft channel gets the primary reduction ratio, a single setting
				// whose name carries no channel number.
				if(sensorIndex == 4)
                {
					LinkedNumericTextBox inputRatioText = new LinkedNumericTextBox();
					inputRatioText.Link(settingsHandler["Input shaft gear ratio"]);
					AFG.AddOneLineItem(inputRatioText, "Primary gear reduction ratio", "");
				}


				AFG.AddGroupBox("Filters");



				// The filter fields follow the same per-channel naming, so channel 4 links to
				// "Wheelspeed 5 Filter", "Wheelspeed 5 SmoothAlpha" and "Wheelspeed 5 MaxFreq".
				LinkedNumericTextBox wheelSpeed1_filterText = new LinkedNumericTextBox();
				wheelSpeed1_filterText.Link(settingsHandler["Wheelspeed "+(pinLogicNumber)+ " Filter"]);
				AFG.AddOneLineItem(wheelSpeed1_filterText, "Averaging sample count", "");

				LinkedNumericTextBox wheelSpeed1_smoothAlphaText = new LinkedNumericTextBox();
				wheelSpeed1_smoothAlphaText.Link(settingsHandler["Wheelspeed " + (pinLogicNumber) + " SmoothAlpha"]);
				AFG.AddOneLineItem(wheelSpeed1_smoothAlphaText, "Smoothing alpha", "%");

				LinkedNumericTextBox wheelSpeed1_maxFreqText = new LinkedNumericTextBox();
				wheelSpeed1_maxFreqText.Link(settingsHandler["Wheelspeed " + (pinLogicNumber) + " MaxFreq"]);
				AFG.AddOneLineItem(wheelSpeed1_maxFreqText, "Max input frequency", "Hz");

				// No item groups are toggled on this page, so one layout pass after all items are
				// added is enough.
				AFG.ArangeControls();
			};
		}

		



		private void AddSettingsPage_WheelSetup(TreeNode treeNodeParent)
		{

			SettingsPanelPage SettingsPage = new SettingsPanelPage("Wheel setup", this, "settings-wheel_transmission_speed-wheel_setup", 29);
			TreeNode tn = this.AddSettingsPage(SettingsPage, treeNodeParent);



			SettingsPage.CreatePageEvent += delegate (object sender, EventArgs e)
			{
				AutoFormGenerator AFG = new AutoFormGenerator(SettingsPage);
				TabPage wheelTypePage = null;


				// Adds a tab component bound to the "WheelType" setting onto the same page as the
				// generated form.
				TepLib.SettingsTabComponent wheelTypeSelectTab = TepLib.SettingsTabComponent.addSettingsTabComponent(SettingsPage, settingsHandler, "WheelType", "Wheel Selection", "settings-wheel_transmission_speed-wheels");

				wheelTypeSelectTab.WaitForSettingLoad = false;
				// Values 0, 1 and 2 are added to the component's NoScaleValues list.
				wheelTypeSelectTab.NoScaleValues.Add(0);
				wheelTypeSelectTab.NoScaleValues.Add(1);
				wheelTypeSelectTab.NoScaleValues.Add(2);
                
				wheelTypePage = wheelTypeSelectTab.getTabPage();
				wheelTypePage.Tag = 0;
                

				// The generated form gets a fixed 520 by 178 size without auto-scroll, with
				// ForceMouseWeel set.
				AFG.AutoScroll = false;
				AFG.ForceMouseWeel = true;
				AFG.Size = new Size(520, 178);
				AFG.AddGroupBox("Tire Size");


				LinkedSI_NumericTextBox tireDiameter = new LinkedSI_NumericTextBox();
				// Diameter and width carry "m" as their SI unit; the aspect ratio below is given
				// no unit.
				tireDiameter.ISUnit = "m";
				tireDiameter.Link(settingsHandler["Wheel Diameter"]);
				// Diameter goes into item group 2. The extra arguments pass the text box twice and
				// an "Assist" button, 60 wide, made by addSingleControl.
				AFG.AddOneLineItem(tireDiameter, "Diameter", "", 2, tireDiameter, tireDiameter, (FormGenButton)AFG.addSingleControl("Assist", 60));

				LinkedSI_NumericTextBox tireWidth = new LinkedSI_NumericTextBox();
				tireWidth.ISUnit = "m";
				tireWidth.Link(settingsHandler["Wheel Width"]);
				AFG.AddOneLineItem(tireWidth, "Width", "", 2);

				LinkedSI_NumericTextBox tireAspectRatio = new LinkedSI_NumericTextBox();
				tireAspectRatio.ISUnit = "";
				tireAspectRatio.Link(settingsHandler["Wheel Aspect Ratio"]);
				AFG.AddOneLineItem(tireAspectRatio, "Aspect Ratio", "", 2);
			};
		}

		private void AddSettingsPage_SpeedLimiterSetup(TreeNode treeNodeParent)
		{

			SettingsPanelPage SettingsPage = new SettingsPanelPage("Speed limiter", this, "settings-wheel_transmission_speed-limiters", 30);
			TreeNode tn = this.AddSettingsPage(SettingsPage, treeNodeParent);




			SettingsPage.CreatePageEvent += delegate (object sender, EventArgs e)
			{
				AutoFormGenerator AFG = new AutoFormGenerator(SettingsPage);


				//
				// Speed limiter base setup
				//
				AFG.AddGroupBox("Speed limiter");

				LinkedComboBox speedLimiterEnableCombo = new LinkedComboBox();
				speedLimiterEnableCombo.AddOption("Disable", 0);
				speedLimiterEnableCombo.AddOption("Enable", 1);
				speedLimiterEnableCombo.Link(settingsHandler["SpeedLimiter Enable"]);
				AFG.AddOneLineItem(speedLimiterEnableCombo, "Enable speed limiter", "");

				LinkedComboBox speedLimiterSpeedSrcCombo = new LinkedComboBox();
				speedLimiterSpeedSrcCombo.AddOption("Driven wheelspeed", 0);
				speedLimiterSpeedSrcCombo.AddOption("Undriven wheelspeed", 1);
				speedLimiterSpeedSrcCombo.AddOption("VSS (old system)", 2);
				speedLimiterSpeedSrcCombo.Link(settingsHandler["SpeedLimiter SpeedSrc"]);
				AFG.AddOneLineItem(speedLimiterSpeedSrcCombo, "Speed sensor source", "");

				LinkedComboBox speedLimiterCutMethodCombo = new LinkedComboBox();
				speedLimiterCutMethodCombo.AddOption("Ignition cut", 0);
				speedLimiterCutMethodCombo.AddOption("Fuel cut", 1);
				speedLimiterCutMethodCombo.Link(settingsHandler["SpeedLimiter Method"]);
				AFG.AddOneLineItem(speedLimiterCutMethodCombo, "Power reduction method", "");

				LinkedNumericTextBox speedLimiterPtermText = new LinkedNumericTextBox();
				speedLimiterPtermText.Link(settingsHandler["SpeedLimiter P Term"]);
				AFG.AddOneLineItem(speedLimiterPtermText, "PI P Term", "%");

				LinkedNumericTextBox speedLimiterItermText = new LinkedNumericTextBox();
				speedLimiterItermText.Link(settingsHandler["SpeedLimiter I Term"]);
				AFG.AddOneLineItem(speedLimiterItermText, "PI I Term", "%");

				LinkedNumericTextBox speedLimiterRpmMinText = new LinkedNumericTextBox();
				speedLimiterRpmMinText.Link(settingsHandler["SpeedLimiter Min RPM"]);
				AFG.AddOneLineItem(speedLimiterRpmMinText, "Min engine RPM", "rpm");



				AFG.AddGroupBox("Speed limiter throttle control");

				LinkedComboBox ThrottleLimiterEnableCombo = new LinkedComboBox();
				ThrottleLimiterEnableCombo.AddOption("Disabled", 0);
				ThrottleLimiterEnableCombo.AddOption("Enabled, Open loop", 1);
				// The closed-loop option exists only in dev builds. The handler below still reacts
				// to a stored value of 2 in any build.
				if (IsDevBuild) ThrottleLimiterEnableCombo.AddOption("Enabled, Closed loop", 2);
				ThrottleLimiterEnableCombo.Link(settingsHandler["SpeedLimiter ThrottleCtrl Enable"]);
				AFG.AddOneLineItem(ThrottleLimiterEnableCombo, "Throttle Control", "");

				LinkedNumericTextBox ThrottleLimitRampUpRateText = new LinkedNumericTextBox();
				ThrottleLimitRampUpRateText.Link(settingsHandler["SpeedLimiter ThrottleCtrl Gain"]);
				// This gain field is in group 22, which the handler shows only when throttle
				// control is 2.
				AFG.AddOneLineItem(ThrottleLimitRampUpRateText, "Min engine RPM", "%/100% cut/sec", 22);

				// The throttle limit table is in group 21, shown for any non-zero throttle control
				// value.
				LinkedTableControllerDynamicTable ThrottleLimitTable = CreateLinkTableHelper("SpeedLimiter ThrottleCtrl Table", AFG);
				AFG.AddTableController(ThrottleLimitTable, "Throttle Limit", "%", "X", "Y", 21);




				AFG.AddGroupBox("Switched speed limiters");

				LinkedComboBox SpeedLimiterSetModeCombo = new LinkedComboBox();
				SpeedLimiterSetModeCombo.AddOption("Active when input is active", 0);
				SpeedLimiterSetModeCombo.AddOption("Latched, reset with reset input", 1);
				SpeedLimiterSetModeCombo.Link(settingsHandler["SpeedLimiter Set Mode"]);
				AFG.AddOneLineItem(SpeedLimiterSetModeCombo, "Speed limit value", "");


				// The three switched limits shown as 1, 2 and 3 link to settings Speed 1, Speed 3
				// and Speed 4. Speed 2 is the top speed limit further down.
				LinkedNumericTextBox speedLimiterSpeed1Text = new LinkedNumericTextBox();
				speedLimiterSpeed1Text.Link(settingsHandler["SpeedLimiter Speed 1"]);
				AFG.AddOneLineItem(speedLimiterSpeed1Text, "Speed limit 1", Units.SpeedUnit());

				

				LinkedNumericTextBox speedLimiterSpeed3Text = new LinkedNumericTextBox();
				speedLimiterSpeed3Text.Link(settingsHandler["SpeedLimiter Speed 3"]);
				AFG.AddOneLineItem(speedLimiterSpeed3Text, "Speed limit 2", Units.SpeedUnit());

				LinkedNumericTextBox speedLimiterSpeed4Text = new LinkedNumericTextBox();
				speedLimiterSpeed4Text.Link(settingsHandler["SpeedLimiter Speed 4"]);
				AFG.AddOneLineItem(speedLimiterSpeed4Text, "Speed limit 3", Units.SpeedUnit());


				AFG.AddGroupBox("Top speed limiter");

				LinkedComboBox TableModeCombo = new LinkedComboBox();
				TableModeCombo.AddOption("Fixed value", 0);
				TableModeCombo.AddOption("Table", 1);
				TableModeCombo.Link(settingsHandler["SpeedLimiter Topspeedmode"]);
				AFG.AddOneLineItem(TableModeCombo, "Speed limit value", "");

				// Group 1 holds the fixed top speed value, shown when Topspeedmode is 0; group 2
				// holds the speed table, shown otherwise.
				LinkedNumericTextBox speedLimiterSpeed2Text = new LinkedNumericTextBox();
				speedLimiterSpeed2Text.Link(settingsHandler["SpeedLimiter Speed 2"]);
				AFG.AddOneLineItem(speedLimiterSpeed2Text, "Top speed limit", Units.SpeedUnit(), 1);


				LinkedTableControllerDynamicTable speedLimitTable = CreateLinkTableHelper("Speedlimiter SpeedTable", AFG);
				AFG.AddTableController(speedLimitTable, "Speed limit", "", "X", "Y", 2);



				// Worked case: Topspeedmode 1 with throttle control 1 shows group 2 and hides
				// group 1. It then hides groups 21 and 22 and shows 21 again, leaving the table
				// visible and the gain field hidden.
				EventHandler c = delegate (object sender1, EventArgs e1)
				{
					if (settingsHandler.IsLoading) return;

					if (TableModeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
					{
						AFG.HideItemGroup(2);
						AFG.ShowItemGroup(1);
                    }
					else
					{
						AFG.ShowItemGroup(2);
						AFG.HideItemGroup(1);
					}


					// Both throttle groups are hidden first and re-shown as needed, so each pass
					// sets every group from the current values without depending on the previous
					// state.
					AFG.HideItemGroup(21);
					AFG.HideItemGroup(22);

					if (ThrottleLimiterEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
					{
						if (ThrottleLimiterEnableCombo.Setting.ValueIntNoScaleNativeUnit == 2)
							AFG.ShowItemGroup(22);

						AFG.ShowItemGroup(21);
					}


					AFG.ArangeControls();
				};
				// The handler follows both sources of change for each deciding combo: a value
				// loaded into its setting and a selection made in the UI.
				TableModeCombo.Setting.SettingLoaded += c;
				TableModeCombo.SelectedIndexChanged += c;
				ThrottleLimiterEnableCombo.Setting.SettingLoaded += c;
				ThrottleLimiterEnableCombo.SelectedIndexChanged += c;
				settingsHandler.LoadingCompleted += c;
				// The handler returns early while loading, so this call gives the page a layout
				// even then; the direct call after it applies the visibility rules when loading
				// has finished.
				AFG.ArangeControls();
				c(this, EventArgs.Empty);
			};
		}

		private void AddSettingsPage_WheelSpeedSensorSetup(TreeNode treeNodeParent)
		{
			SettingsPanelPage SettingsPage = new SettingsPanelPage("Sensor setup", this, "settings-wheel_transmission_speed-sensor_setup", 31);
			TreeNode tn = this.AddSettingsPage(SettingsPage, treeNodeParent);




			SettingsPage.CreatePageEvent += delegate (object sender, EventArgs e)
			{
				AutoFormGenerator AFG = new AutoFormGenerator(SettingsPage);


				AFG.AddGroupBox("Drive layout");

				LinkedComboBox driveTypeCombo = new LinkedComboBox();
				driveTypeCombo.AddOption("Rear wheel drive (rear biased awd)", 0);
				driveTypeCombo.AddOption("Front wheel drive (front biased awd)", 1);

				driveTypeCombo.Link(settingsHandler["Trac Sensors DriveType"]);
				AFG.AddOneLineItem(driveTypeCombo, "Driven wheels", "");

				AFG.AddGroupBox("Driven wheel sensor setup");

				LinkedComboBox DrivenWheelsSensorsCombo = new LinkedComboBox();
				DrivenWheelsSensorsCombo.AddOption("Dual wheel sensors", 0);
				DrivenWheelsSensorsCombo.AddOption("Single wheel sensor", 1);
				DrivenWheelsSensorsCombo.AddOption("Driveshaft/transmission sensor", 2);

				DrivenWheelsSensorsCombo.Link(settingsHandler["Trac Sensors DrivenSensor"]);
				AFG.AddOneLineItem(DrivenWheelsSensorsCombo, "Driven wheels sensor layout", "");

				LinkedNumericTextBox driveShaftFinalGearRatioText = new LinkedNumericTextBox();
				driveShaftFinalGearRatioText.Link(settingsHandler["Trac DriveShaft FinalGear"]);
				AFG.AddOneLineItem(driveShaftFinalGearRatioText, "Axle final gear ratio", "");

				LinkedNumericTextBox CirumferenceEdit = new LinkedNumericTextBox();
				CirumferenceEdit.Link(settingsHandler["Trac DriveShaft WheelCirumference"]);
				// The circumference field is in group 10, shown only when the driven sensor layout
				// is 2 (driveshaft/transmission sensor).
				AFG.AddOneLineItem(CirumferenceEdit, "Driven wheel circumference", "mm", 10);

				

				// The button is not an AutoFormGenerator item. It is added straight to the page,
				// so its position and visibility are set by hand below.
				FormGenButton calcCircButton = new FormGenButton();
				calcCircButton.BackColor = Color.Transparent;
				calcCircButton.Text = "Calculate...";
				calcCircButton.Width = 120;
				calcCircButton.Height = 22;
				SettingsPage.Controls.Add(calcCircButton);

				// The dialog result is written only on OK. SendLoadedEvent then raises the
				// setting's loaded notification after ValueDouble is set, for code listening to
				// it.
				calcCircButton.Click += delegate (object sender1, EventArgs e1)
				{
					WheelCircumferenceDialog w = new WheelCircumferenceDialog();
					if (w.ShowDialog() == DialogResult.OK)
					{
						settingsHandler["Trac DriveShaft WheelCirumference"].ValueDouble = w.WheelCircumference;
						settingsHandler["Trac DriveShaft WheelCirumference"].SendLoadedEvent();
					}
				};
				// After each form update the button is moved 50 px right of the circumference
				// field. CtrlPointToPanelPoint converts the point to panel coordinates, and
				// BringToFront keeps the button above the generated controls.
				AFG.GUIUpdatedEvent += delegate (object sender1, EventArgs e1)
				{
					calcCircButton.Location = AFG.CtrlPointToPanelPoint(new Point(CirumferenceEdit.Right + 50, CirumferenceEdit.Top), CirumferenceEdit);
					calcCircButton.BringToFront();
				};


				AFG.AddGroupBox("Undriven wheel sensor setup");


				// The display order differs from the stored values: "Single wheel sensor" is
				// listed first but stores 1, and "Dual wheel sensors, average" stores 0.
				LinkedComboBox unDrivenWheelsSensorsCombo = new LinkedComboBox();
				unDrivenWheelsSensorsCombo.AddOption("Single wheel sensor", 1);
				unDrivenWheelsSensorsCombo.AddOption("Dual wheel sensors, average", 0);
				unDrivenWheelsSensorsCombo.AddOption("Dual wheel sensors, fastest", 2);

				unDrivenWheelsSensorsCombo.Link(settingsHandler["Trac Sensors UndrivenSensor"]);
				AFG.AddOneLineItem(unDrivenWheelsSensorsCombo, "Undriven wheels sensor layout", "");




				AFG.AddGroupBox("Transmission input shaft setup");

				LinkedComboBox EnableCombo = new LinkedComboBox();
				EnableCombo.AddOption("Sensor", 0);
				EnableCombo.AddOption("Calculated", 1);
				EnableCombo.Link(settingsHandler["InputShaftCalc Enable"]);
				AFG.AddOneLineItem(EnableCombo, "Input shaft RPM source", "");

				LinkedComboBox GearCountCombo = new LinkedComboBox();
				GearCountCombo.AddOption("2", 2);
				GearCountCombo.AddOption("3", 3);
				GearCountCombo.AddOption("4", 4);
				GearCountCombo.AddOption("5", 5);
				GearCountCombo.AddOption("6", 6);
				GearCountCombo.AddOption("7", 7);
				GearCountCombo.AddOption("8", 8);
				GearCountCombo.Link(settingsHandler["InputShaftCalc GearCount"]);
				// The gear count item shares group 1001 with the first gear ratio, so both appear
				// and disappear together.
				AFG.AddOneLineItem(GearCountCombo, "Gear count", "(number of forward gears)", 1001);
				



				// Creates ratio fields for gears 1 to 8, each in group 1000 + gear, linked to
				// "InputShaftCalc Ratio 1" through "InputShaftCalc Ratio 8".
				for (int i = 1; i <= 8; i++)
				{
					string beh = "";
					switch (i)
					{
						case 1: beh = "1st gear"; break;
						case 2: beh = "2nd gear"; break;
						case 3: beh = "3rd gear"; break;
						case 4: beh = "4th gear"; break;
						case 5: beh = "5th gear"; break;
						case 6: beh = "6th gear"; break;
						case 7: beh = "7th gear"; break;
						case 8: beh = "8th gear"; break;
					}

					LinkedNumericTextBox g = new LinkedNumericTextBox();
					g.Link(settingsHandler["InputShaftCalc Ratio " + i]);
					AFG.AddOneLineItem(g, beh + " ratio", "", 1000 + i);
					
				}





				EventHandler c = delegate (object sender1, EventArgs e1)
				{
					if (settingsHandler.IsLoading) return;


					// Shows the circumference field and its Calculate button only for the
					// driveshaft/transmission layout (value 2).
					if(DrivenWheelsSensorsCombo.Setting.ValueIntNoScaleNativeUnit == 2)
                    {
						AFG.ShowItemGroup(10);
						calcCircButton.Visible = true;
					}
					else
                    {
						AFG.HideItemGroup(10);
						calcCircButton.Visible = false;
					}

					// Worked case: with source 1 (Calculated) and gear count 5, the first loop
					// shows groups 1000 to 1005, which holds the gear count and ratios 1 to 5. The
					// second loop continues from 6 and hides 1006 to 1010, which holds ratios 6 to
					// 8. Any other source hides 1000 to 1010, including the gear count.
					int i = 0;
					if (EnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
					{
						for(i = 0; i <= GearCountCombo.Setting.ValueIntNoScaleNativeUnit; i++ )
                        {
							AFG.ShowItemGroup(1000 + i);
						}
						for(; i < 11; i++ ) AFG.HideItemGroup(1000 + i);
					}
					else
                    {
						for (; i < 11; i++) AFG.HideItemGroup(1000 + i);
					}

					AFG.ArangeControls();
				};
				// The driven sensor subscription uses the setting entry directly; it is the same
				// setting the combo is linked to.
				settingsHandler["Trac Sensors DrivenSensor"].SettingLoaded += c;
				DrivenWheelsSensorsCombo.SelectedIndexChanged += c;
				settingsHandler.LoadingCompleted += c;
				GearCountCombo.Setting.SettingLoaded += c;
				GearCountCombo.SelectedIndexChanged += c;
				EnableCombo.Setting.SettingLoaded += c;
				EnableCombo.SelectedIndexChanged += c;
				
				// Applies the visibility rules once when the page is created, unless settings are
				// still loading, in which case LoadingCompleted applies them.
				c(this, EventArgs.Empty);
			};
		}
	}
}
