/*
 * Builds two pages of the main form's settings tree: one for fuel adaptation and one for engine
 * counters. Each page is registered at once, but its controls are only created when its
 * CreatePageEvent fires, using an AutoFormGenerator. Controls are linked to named entries in
 * settingsHandler. Buttons queue general ECU commands, but only while ecuComOnline is true. On the
 * adaptation page, one shared handler shows or hides item groups 100 and 200 to match the two
 * combo boxes.
 */
using System;
using System.CodeDom;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using FenleLin.Helpers;
using CaltaVex;

namespace main
{
    public partial class Main : Form
    {
        /// <summary>
        /// Registers the adaptation page under treeNodeParent and defers building its form until
        /// the page is first created.
        /// </summary>
        private void AddSettingsPage_FuelAdaptation(TreeNode treeNodeParent)
		{
			SettingsPanelPage SettingsPage = new SettingsPanelPage("Fuel Adaptation", this, "input_functions-fuel_adaptation_enable", 33);
			AddSettingsPage(SettingsPage, treeNodeParent);
			// Everything below runs inside the page-creation handler, so the controls, formGen and
			// the closures all belong to this page instance.
			SettingsPage.CreatePageEvent += delegate
			{
				AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
				formGen.AddGroupBox("Fuel Adaptation settings");
				LinkedComboBox EnableCombo = new LinkedComboBox();
				EnableCombo.AddOption("Disable", 0);
				EnableCombo.AddOption("Enable", 1);
				EnableCombo.AddOption("Enabled by digital input", 2);
				// Linking ties the combo to the stored setting, whose raw value (0, 1 or 2) later
				// drives visibility in EnableEvent3.
				EnableCombo.Link(settingsHandler["Fuel Trim Enable"]);
				formGen.AddOneLineItem(EnableCombo, "Fuel Adaptation");
				LinkedComboBox odeCombo = new LinkedComboBox();
				odeCombo.AddOption("Update and apply edge value if outside table (recommended)", 0);
				odeCombo.AddOption("Apply edge value if outside table", 1);
				odeCombo.AddOption("No correction if outside table", 2);
				odeCombo.Link(settingsHandler["Fuel Trim TableEdgeMode"]);
				// The trailing 100 puts this row in item group 100, which is hidden whenever
				// adaptation is set to Disable (value 0).
				formGen.AddOneLineItem(odeCombo, "Table edge behavior", "", 100);
				LinkedNumericTextBox StartCltBox = new LinkedNumericTextBox();
				StartCltBox.Link(settingsHandler["Fuel Trim Min CLT"]);
				formGen.AddOneLineItem(StartCltBox, "Adaptation Start CLT", Units.TemperatureUnit(), 100);
				LinkedNumericTextBox MaxCltBox = new LinkedNumericTextBox();
				MaxCltBox.Link(settingsHandler["Fuel Trim Max CLT"]);
				formGen.AddOneLineItem(MaxCltBox, "Adaptation Max CLT", Units.TemperatureUnit(), 100);
				LinkedComboBox CorrectionRangeCombo = new LinkedComboBox();
				CorrectionRangeCombo.AddOption("Lambda correction min/max settings", 0);
				CorrectionRangeCombo.AddOption("Seperate settings for Fuel Adaptation", 1);
				CorrectionRangeCombo.Link(settingsHandler["Fuel Trim MinMaxTables Enable"]);
				formGen.AddOneLineItem(CorrectionRangeCombo, "Correction range", "", 100);
				formGen.AddGroupBox("Fuel Adaptation range");
				// The min and max tables use group 200, so they appear only when adaptation is
				// enabled and "Seperate settings" (value 1) is selected.
				LinkedTableControllerDynamicTable CorrectionRangeMinTableControl = CreateLinkTableHelper("Fuel Trim Min Table", formGen);
				formGen.AddTableController(CorrectionRangeMinTableControl, "Max Negative Correction", "%", "X", "Y", 200);
				LinkedTableControllerDynamicTable CorrectionRangeMaxTableControl = CreateLinkTableHelper("Fuel Trim Max Table", formGen);
				formGen.AddTableController(CorrectionRangeMaxTableControl, "Max Positive Correction", "%", "X", "Y", 200);
				formGen.AddGroupBox("Fuel Adaptation rate");
				LinkedTableControllerDynamicTable CorrectionRateTableControl = CreateLinkTableHelper("Fuel Trim Rate Table", formGen);
				formGen.AddTableController(CorrectionRateTableControl, "Adaptation Rate", "% per sec", "X", "Y", 100);
				formGen.AddGroupBox("Fuel Adaptation Table");
				// This table is wired up property by property to the "Trim Fuel Table" settings,
				// unlike the helper-built tables above.
				LinkedTableController CurrentCorrectionTableControl = new LinkedTableController();
				CurrentCorrectionTableControl.XAxisSettObj = settingsHandler["Trim Fuel Table X axis"];
				CurrentCorrectionTableControl.YAxisSettObj = settingsHandler["Trim Fuel Table Y axis"];
				CurrentCorrectionTableControl.DataTableSettObj = settingsHandler["Trim Fuel Table data"];
				CurrentCorrectionTableControl.XAxisDataSourceSettObj = settingsHandler["Trim Fuel Table X dataitem"];
				CurrentCorrectionTableControl.YAxisDataSourceSettObj = settingsHandler["Trim Fuel Table Y dataitem"];
				CurrentCorrectionTableControl.XAxisSizeSettObj = settingsHandler["Trim Fuel Table X size"];
				CurrentCorrectionTableControl.YAxisSizeSettObj = settingsHandler["Trim Fuel Table Y size"];
				CurrentCorrectionTableControl.InterpolateModeSettObj = settingsHandler["Trim Fuel Table InterpolateMode"];
				// Realtime, settings and freeze-frame handlers are attached here, along with the
				// form generator.
				CurrentCorrectionTableControl.RealtimeDataHandler = realtimeDataHandler;
				CurrentCorrectionTableControl.FormGenerator = formGen;
				CurrentCorrectionTableControl.TableColor = ValueTableGrid.DefaultKind.Gradient;
				CurrentCorrectionTableControl.SettingsHandler = settingsHandler;
				CurrentCorrectionTableControl.FreezeFrameHandler = freezeFrameHandler;
				formGen.AddTableController(CurrentCorrectionTableControl, "Adaptation Trim Table (UPDATED BY THE ECU)", "Fuel trim %", "X", "Y", 100);
				FormGenButton formGenButton3 = new FormGenButton();
				formGenButton3.Visible = true;
				formGenButton3.BackColor = Color.Transparent;
				formGenButton3.Text = "Reset trim";
				formGenButton3.Width = 140;
				formGen.AddOneLineItem(formGenButton3, "", "", 100);
				// Does nothing while offline; online it queues command 72 with zero arguments.
				formGenButton3.Click += delegate(object sender, EventArgs e)
				{
					if (ecuComOnline)
					{
						AddGeneralECUCommand(72, 0, 0);
					}
				};
				FormGenButton formGenButton2 = new FormGenButton();
				formGenButton2.Visible = true;
				formGenButton2.BackColor = Color.Transparent;
				formGenButton2.Text = "Apply correction to VE-table";
				formGenButton2.Width = 180;
				formGen.AddOneLineItem(formGenButton2, "", "", 100);
				formGenButton2.Click += delegate
				{
					// With a Z axis of more than one cell, the user is only shown a message and no
					// change is applied. For example, a Z count of 1 goes on to the apply branch.
					if (settingsHandler["VE Table 1 data"].DynamicTable.ZAxis.AxisCellCount > 1)
					{
						MessageBox.Show("The VE table has a 4D axis. " + Environment.NewLine + "Use the right-click menu from the VE-table to on the active page to apply this correction\u00A0instead.");
					}
					else
					{
						// The linked table changes are applied first. Only then, if online, is
						// command 72 sent, which is the same command the "Reset trim" button
						// sends. Offline, the apply still happens but no command is queued.
						DynamicTableGrid.ApplyLinkedTableChanges(settingsHandler, realtimeDataHandler, 0);
						if (ecuComOnline)
						{
							AddGeneralECUCommand(72, 0, 0);
						}
					}
				};
				// Shared visibility handler. It first hides both groups, then reveals them step by
				// step: Enable != 0 shows group 100, and Enable != 0 with CorrectionRange != 0
				// also shows group 200.
				EventHandler EnableEvent3 = delegate
				{
					// Skipped while settings are loading; the LoadingCompleted subscription below
					// runs it again once loading ends.
					if (!settingsHandler.IsLoading)
					{
						formGen.HideItemGroup(100);
						formGen.HideItemGroup(200);
						if (EnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
						{
							formGen.ShowItemGroup(100);
							if (CorrectionRangeCombo.Setting.ValueIntNoScaleNativeUnit != 0)
							{
								formGen.ShowItemGroup(200);
							}
						}
						// The controls are re-laid out after each visibility change so that hidden
						// rows leave no gaps.
						formGen.ArangeControls();
					}
				};
				// The handler is subscribed both to setting loads and to user selection changes on
				// each combo, so the layout follows either source.
				EnableCombo.Setting.SettingLoaded += EnableEvent3;
				EnableCombo.SelectedIndexChanged += EnableEvent3;
				CorrectionRangeCombo.Setting.SettingLoaded += EnableEvent3;
				CorrectionRangeCombo.SelectedIndexChanged += EnableEvent3;
				settingsHandler.LoadingCompleted += EnableEvent3;
				// Called once directly so the page opens with the right groups visible.
				EnableEvent3(this, EventArgs.Empty);
			};
		}

        /// <summary>
        /// Registers the engine counters page; its two buttons are built when the page is created.
        /// </summary>
        private void AddSettingsPage_EngineRuntime(TreeNode treeNodeParent)
		{
			SettingsPanelPage SettingsPage = new SettingsPanelPage("Engine counters", this, "settings-advanced-engine_counters", 171);
			AddSettingsPage(SettingsPage, treeNodeParent);
			SettingsPage.CreatePageEvent += delegate
			{
				AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
				formGen.AddGroupBox("Engine counters");
				FormGenButton formGenButton = new FormGenButton();
				formGenButton.Visible = true;
				formGenButton.BackColor = Color.Transparent;
				formGenButton.Text = "Reset Engine run time counter";
				formGenButton.Width = 140;
				formGen.AddOneLineItem(formGenButton);
				// Queues command 69 with zero arguments, but only while online.
				formGenButton.Click += delegate(object sender, EventArgs e)
				{
					if (ecuComOnline)
					{
						AddGeneralECUCommand(69, 0, 0);
					}
				};
				FormGenButton formGenButton2 = new FormGenButton();
				formGenButton2.Visible = true;
				formGenButton2.BackColor = Color.Transparent;
				formGenButton2.Text = "Reset Engine max values";
				formGenButton2.Width = 140;
				formGen.AddOneLineItem(formGenButton2);
				// Queues command 71 with zero arguments, but only while online.
				formGenButton2.Click += delegate(object sender, EventArgs e)
				{
					if (ecuComOnline)
					{
						AddGeneralECUCommand(71, 0, 0);
					}
				};
				// This page has no visibility rules, so the layout is arranged just once after
				// both buttons are added.
				formGen.ArangeControls();
			};
		}
	}
}
