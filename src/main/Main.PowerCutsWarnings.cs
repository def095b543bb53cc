/*
 * Builds three settings pages for the Main form's tree: a lean power cut page, a warning levels
 * page and an EGT power cut page. Each method creates a SettingsPanelPage and registers it under
 * the given tree node with AddSettingsPage. It defers building the controls until the page's
 * CreatePageEvent fires. An AutoFormGenerator then lays out group boxes and one-line items, and
 * each control is bound with Link to a named entry of settingsHandler. The two power cut pages
 * also install a handler that hides and shows numbered item groups from the current combo values;
 * it does nothing while settingsHandler is loading.
 */
using FenleLin;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using CaltaVex;
using System;
using System.Windows.Forms;
using Helpers = FenleLin.Helpers;

namespace main
{
    public partial class Main : Form
    {
	/// <summary>
	/// Item groups on this page: 1 holds the items shown whenever the cut is enabled, 12 the soft
	/// cut time, 101 the TPS delta, 201 the fixed max lambda and 202 the table deviation; items
	/// added without a group number are never hidden by the handler below.
	/// </summary>
	void AddSettingsPage_LeanPowerCutSettings(TreeNode treeNodeParent)
	{
		var SettingsPage = new SettingsPanelPage("Lean power cut", this, "settings-limits-lean_power_cut", 60);

		AddSettingsPage(SettingsPage, treeNodeParent);

		// The controls and their settingsHandler lookups are created only when the page raises
		// CreatePageEvent, not when it is registered.
		SettingsPage.CreatePageEvent += (s, args) =>
		{
			var formGen = new AutoFormGenerator(SettingsPage);

			formGen.AddGroupBox("Lean power cut");

			// The option values are what the linked setting stores; the visibility handler treats
			// any nonzero value, including 2 for digital input, as enabled.
			var LimitEnableCombo = new LinkedComboBox();
			LimitEnableCombo.AddOption("Disabled", 0);
			LimitEnableCombo.AddOption("Enabled", 1);
			LimitEnableCombo.AddOption("Enabled by digital input", 2);
			LimitEnableCombo.Link(settingsHandler["LeanPowerCut Enable"]);
			formGen.AddOneLineItem(LimitEnableCombo, "Lean power cut enable");

			formGen.AddGroupBox("Activation conditions");

			var MinMapBox = new LinkedNumericTextBox();
			MinMapBox.Link(settingsHandler["LeanPowerCut Min MAP"]);
			formGen.AddOneLineItem(MinMapBox, "Min MAP", Helpers.Units.PressureUnit(), 1);
			var MinRpmBox = new LinkedNumericTextBox();
			MinRpmBox.Link(settingsHandler["LeanPowerCut Min RPM"]);
			formGen.AddOneLineItem(MinRpmBox, "Min RPM", "rpm", 1);
			var MinTpsBox = new LinkedNumericTextBox();
			MinTpsBox.Link(settingsHandler["LeanPowerCut Min TPS"]);
			formGen.AddOneLineItem(MinTpsBox, "Min TPS", "%", 1);

			formGen.AddGroupBox("Lambda Threshold");

			var UseTableCombo = new LinkedComboBox();
			UseTableCombo.AddOption("Fixed value", 0);
			UseTableCombo.AddOption("Lambda table", 1);
			UseTableCombo.Link(settingsHandler["Leancut Use LambdaTable"]);
			formGen.AddOneLineItem(UseTableCombo, "Threshold Source", "", 1);

			// Max lambda (201) and the deviation (202) are mutually exclusive: a threshold source
			// of 0 shows 201, and any other value shows 202.
			var MaxLambdaBox = new LinkedNumericTextBox();
			MaxLambdaBox.Link(settingsHandler["LeanPowerCut Lambda"]);
			formGen.AddOneLineItem(MaxLambdaBox, "Max lambda", "", 201);
			var LambdaDeviationBox = new LinkedNumericTextBox();
			LambdaDeviationBox.Link(settingsHandler["Leancut LambdaTable Deviation"]);
			formGen.AddOneLineItem(LambdaDeviationBox, "Max lambda deviation", "(table+deviation = cut threshold)", 202);

			formGen.AddGroupBox("Soft cut (misfire)");
			var SoftEnableCombo = new LinkedComboBox();
			SoftEnableCombo.AddOption("Disabled", 0);
			SoftEnableCombo.AddOption("Enabled", 1);
			SoftEnableCombo.Link(settingsHandler["LeanPowerCut Soft Enable"]);
			formGen.AddOneLineItem(SoftEnableCombo, "Soft cut enable", "", 1);

			// Group 12 appears only when both the soft cut enable and the main enable are nonzero.
			var SoftTimeBox = new LinkedNumericTextBox();
			SoftTimeBox.Link(settingsHandler["LeanPowerCut Soft Time"]);
			formGen.AddOneLineItem(SoftTimeBox, "Time before soft cut", "sec", 12);

			formGen.AddGroupBox("Total power cut");
			var CutTimeBox = new LinkedNumericTextBox();
			CutTimeBox.Link(settingsHandler["LeanPowerCut Time"]);
			formGen.AddOneLineItem(CutTimeBox, "Time before cut", "sec", 1);

			formGen.AddGroupBox("Reactivation");
			var ReactModeCombo = new LinkedComboBox();
			ReactModeCombo.AddOption("Below fixed TPS", 0);
			ReactModeCombo.AddOption("Below fixed TPS or throttle change %", 1);
			ReactModeCombo.Link(settingsHandler["LeanCut React Mode"]);
			formGen.AddOneLineItem(ReactModeCombo, "Reactivation Mode", "", 1);

			var ReactTpsBox = new LinkedNumericTextBox();
			ReactTpsBox.Link(settingsHandler["LeanCut React TPS"]);
			formGen.AddOneLineItem(ReactTpsBox, "Reactivate below TPS", "%", 1);
			// Group 101 appears only when the reactivation mode is nonzero and the cut is enabled.
			var ReactTpsDeltaBox = new LinkedNumericTextBox();
			ReactTpsDeltaBox.Link(settingsHandler["LeanCut React TPS Delta"]);
			formGen.AddOneLineItem(ReactTpsDeltaBox, "Reactivate TPS delta", "% change (from when the error occured)", 101);

			// Recomputes visibility from scratch by hiding every grouped item and then re-showing
			// groups from the settings' raw values, so the result never depends on the previous
			// state. Example: enable 2, react mode 0, soft 1, source 1 shows groups 1, 12 and 202
			// and leaves 101 and 201 hidden.
			EventHandler eb = (sender, e) =>
			{
				// Skipped while the settings handler is loading; LoadingCompleted runs it again once
				// loading is done.
				if (settingsHandler.IsLoading) return;
				formGen.HideItemGroup(1);
				formGen.HideItemGroup(12);
				formGen.HideItemGroup(101);
				formGen.HideItemGroup(201);
				formGen.HideItemGroup(202);

				// The decisions read the linked setting's raw integer, not the combo's selected
				// index.
				if (LimitEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
				{
					formGen.ShowItemGroup(1);

					if (ReactModeCombo.Setting.ValueIntNoScaleNativeUnit != 0)
					{
						formGen.ShowItemGroup(101);
					}

					if (SoftEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
					{
						formGen.ShowItemGroup(12);
					}

					if (UseTableCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                    {
						formGen.ShowItemGroup(201);
					}
					else
                    {
						formGen.ShowItemGroup(202);
					}
				}
				// Re-layout is needed after showing or hiding so that the remaining items close up
				// the gaps.
				formGen.ArangeControls();
			};
			// The same handler is attached to load and selection events of all four deciding
			// combos and to the handler's LoadingCompleted; these subscriptions are not removed
			// here.
			SoftEnableCombo.Setting.SettingLoaded += eb;
			SoftEnableCombo.SelectedIndexChanged += eb;
			ReactModeCombo.Setting.SettingLoaded += eb;
			ReactModeCombo.SelectedIndexChanged += eb;
			LimitEnableCombo.Setting.SettingLoaded += eb;
			LimitEnableCombo.SelectedIndexChanged += eb;
			UseTableCombo.Setting.SettingLoaded += eb;
			UseTableCombo.SelectedIndexChanged += eb;
			settingsHandler.LoadingCompleted += eb;

			formGen.ArangeControls();
			// Applies visibility once for the current values; if settings are still loading, this
			// call returns early and the layout is corrected when LoadingCompleted fires.
			eb(this, EventArgs.Empty);
		};
	}
	
	/// <summary>
	/// The warnings page has no grouped items or visibility logic, so every field stays visible and
	/// one ArangeControls call is enough.
	/// </summary>
	void AddSettingsPage_WarningSettings(TreeNode treeNodeParent)
	{
		var SettingsPage = new SettingsPanelPage("Warnings", this, "settings-limits_warnings", 61);

		AddSettingsPage(SettingsPage, treeNodeParent);

		SettingsPage.CreatePageEvent += (s, e) =>
		{
			var formGen = new AutoFormGenerator(SettingsPage);

			formGen.AddGroupBox("Warning levels");
			var RpmWarningBox = new LinkedNumericTextBox();
			RpmWarningBox.Link(settingsHandler["Warning RPM"]);
			formGen.AddOneLineItem(RpmWarningBox, "RPM warning", "rpm");
			var MapWarningBox = new LinkedNumericTextBox();
			MapWarningBox.Link(settingsHandler["Warning MAP"]);
			formGen.AddOneLineItem(MapWarningBox, "MAP warning", Helpers.Units.PressureUnit());
			var CltWarningBox = new LinkedNumericTextBox();
			CltWarningBox.Link(settingsHandler["Warning CLT"]);
			formGen.AddOneLineItem(CltWarningBox, "CLT warning", Helpers.Units.TemperatureUnit());
			var LambdaWarningBox = new LinkedNumericTextBox();
			LambdaWarningBox.Link(settingsHandler["Warning Lambda"]);
			// For the lambda and EGT fields, the unit slot carries an explanatory note instead of
			// a unit.
			formGen.AddOneLineItem(LambdaWarningBox, "Lambda deviation warning", "(lambda value this much above the target value at load)");
			var DutyWarningBox = new LinkedNumericTextBox();
			DutyWarningBox.Link(settingsHandler["Warning Duty"]);
			formGen.AddOneLineItem(DutyWarningBox, "Injector duty warning", "%");
			var EgtWarningBox = new LinkedNumericTextBox();
			EgtWarningBox.Link(settingsHandler["Warning EGT"]);
			formGen.AddOneLineItem(EgtWarningBox, "EGT warning", "(at load)");
			var VBatWarningBox = new LinkedNumericTextBox();
			VBatWarningBox.Link(settingsHandler["Warning VBat"]);
			formGen.AddOneLineItem(VBatWarningBox, "High voltage warning", "V");

			formGen.ArangeControls();
		};
	}

	/// <summary>
	/// Mirrors the lean cut page but without the soft cut and threshold source sections, so only
	/// groups 1 and 101 are toggled.
	/// </summary>
	void AddSettingsPage_EGTPowerCutSettings(TreeNode treeNodeParent)
	{
		var SettingsPage = new SettingsPanelPage("EGT power cut", this, "settings-limits-egt_power_cut", 62);

		var node = AddSettingsPage(SettingsPage, treeNodeParent);
		// The returned tree node is passed with its parent to a TabPageHideHandler, with a version
		// dependency on the V1, PRO and RACE ECU type flags combined.
		var hidehandler = new TabPageHideHandler(treeNodeParent, node);
		hidehandler.AddVersionDependency(settingsHandler, ECUSettingsHandler.ECUTypes.V1 | ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE);

		SettingsPage.CreatePageEvent += (s, args) =>
		{
			var formGen = new AutoFormGenerator(SettingsPage);

			formGen.AddGroupBox("EGT power cut");

			var LimitEnableCombo = new LinkedComboBox();
			LimitEnableCombo.AddOption("Disabled", 0);
			LimitEnableCombo.AddOption("Enabled", 1);
			LimitEnableCombo.AddOption("Enabled by digital input", 2);
			LimitEnableCombo.Link(settingsHandler["EGT Cut Enable"]);
			formGen.AddOneLineItem(LimitEnableCombo, "EGT power cut enable");

			formGen.AddGroupBox("Activation conditions");

			var MinMapBox = new LinkedNumericTextBox();
			MinMapBox.Link(settingsHandler["EGT Cut MinMAP"]);
			formGen.AddOneLineItem(MinMapBox, "Min MAP", Helpers.Units.PressureUnit(), 1);
			var MinRpmBox = new LinkedNumericTextBox();
			MinRpmBox.Link(settingsHandler["EGT Cut MinRPM"]);
			formGen.AddOneLineItem(MinRpmBox, "Min RPM", "", 1);
			var DelayBox = new LinkedNumericTextBox();
			DelayBox.Link(settingsHandler["EGT Cut Delay"]);
			formGen.AddOneLineItem(DelayBox, "Activation delay", "sec", 1);
			var CutTempBox = new LinkedNumericTextBox();
			CutTempBox.Link(settingsHandler["EGT Cut ActivationEGT"]);
			formGen.AddOneLineItem(CutTempBox, "EGT cut temperature", Helpers.Units.TemperatureUnit(), 1);

			formGen.AddGroupBox("Reactivation");
			var ReactModeCombo = new LinkedComboBox();
			ReactModeCombo.AddOption("Below fixed TPS", 0);
			ReactModeCombo.AddOption("Below fixed TPS or throttle change %", 1);
			ReactModeCombo.Link(settingsHandler["EGTCut React Mode"]);
			formGen.AddOneLineItem(ReactModeCombo, "Reactivation Mode", "", 1);

			var ReactTpsBox = new LinkedNumericTextBox();
			ReactTpsBox.Link(settingsHandler["EGTCut React TPS"]);
			formGen.AddOneLineItem(ReactTpsBox, "Reactivate below TPS", "%", 1);
			var ReactTpsDeltaBox = new LinkedNumericTextBox();
			ReactTpsDeltaBox.Link(settingsHandler["EGTCut React TPS Delta"]);
			formGen.AddOneLineItem(ReactTpsDeltaBox, "Reactivate TPS delta", "% change (from when the error occured)", 101);

			// Example: enable 1 and react mode 1 show groups 1 and 101; enable 0 hides both,
			// leaving only the ungrouped enable combo.
			EventHandler eb = (sender, e) =>
			{
				// Same loading guard as on the lean cut page; LoadingCompleted brings the layout up
				// to date afterwards.
				if (settingsHandler.IsLoading) return;
				formGen.HideItemGroup(1);
				formGen.HideItemGroup(101);

				if (LimitEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
				{
					formGen.ShowItemGroup(1);

					if (ReactModeCombo.Setting.ValueIntNoScaleNativeUnit != 0)
					{
						formGen.ShowItemGroup(101);
					}
				}
				formGen.ArangeControls();
			};
			// Only the two combos that affect visibility are subscribed, plus LoadingCompleted for
			// the end of a load.
			ReactModeCombo.Setting.SettingLoaded += eb;
			ReactModeCombo.SelectedIndexChanged += eb;
			LimitEnableCombo.Setting.SettingLoaded += eb;
			LimitEnableCombo.SelectedIndexChanged += eb;
			settingsHandler.LoadingCompleted += eb;

			formGen.ArangeControls();
			// Runs the handler once at creation so the first layout matches the loaded values;
			// during a load it returns early, as on the lean cut page.
			eb(this, EventArgs.Empty);
		};
	}
    }
}
