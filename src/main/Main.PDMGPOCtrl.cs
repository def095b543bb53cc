/*
 * Builds the settings pages for the PDM general-purpose outputs and gathers the PDM input and
 * output function settings into shared lists. Each output page is added to the settings tree at
 * once, but its controls are built only when the page raises CreatePageEvent. Those controls are
 * bound to settingsHandler entries whose keys are made from the output number and the condition
 * letter. Up to five conditions each pick a realtime variable, an operator and a compare value,
 * and their status labels are refreshed from realtimeDataHandler updates. A show/hide handler
 * reads the chosen output function and the operators to decide which condition groups are visible,
 * and it waits until settingsHandler has finished loading before laying out the form.
 */
using System;
using System.IO.Compression;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections.Generic;

using SourceGrid.Cells.Views;
using SourceGrid.Cells.Editors;
using SourceGrid.Cells.Controllers;
using FenleLin.ECUCom;
using FenleLin.Properties;
using FenleLin.ECUGuiCtrl;
using CaltaVex;

namespace main
{
	public partial class Main : Form
	{
		/// <summary>
		/// Registers the settings page for output gpoNr under treeNodeParent and wires the handlers
		/// that keep its name, visibility and form in step with the settings. gpoNr is used both in
		/// setting keys such as "PDMGPO 3 Textname" and in numeric offsets, so it is treated as
		/// 1-based.
		/// </summary>
		private void AddSettingsPage_PDMGPOCtrlPage(TreeNode treeNodeParent, int gpoNr)
		{
			// The last argument is offset by the output number: gpoNr 1 gives 148 and gpoNr 10
			// gives 157.
			SettingsPanelPage SettingsPage = new SettingsPanelPage(GetPDMGPOPageName(gpoNr), this, "settings-pdm-internal_outputs", 148 + gpoNr - 1);
			TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);

			//////Hide stuff
			TabPageHideHandler tabPageHideHandler = new TabPageHideHandler(treeNodeParent, thisNode);
			// Only outputs 1 to 6 get a dependency, on entries 20 to 25 of pdmPinsSettingsList (19
			// + gpoNr). For gpoNr above 6 no case matches, so no dependency is added.
			switch (gpoNr)
			{
				case 1: tabPageHideHandler.AddSettingDependency(pdmPinsSettingsList, 20); break;
				case 2: tabPageHideHandler.AddSettingDependency(pdmPinsSettingsList, 21); break;
				case 3: tabPageHideHandler.AddSettingDependency(pdmPinsSettingsList, 22); break;
				case 4: tabPageHideHandler.AddSettingDependency(pdmPinsSettingsList, 23); break;
				case 5: tabPageHideHandler.AddSettingDependency(pdmPinsSettingsList, 24); break;
				case 6: tabPageHideHandler.AddSettingDependency(pdmPinsSettingsList, 25); break;
			}
			////////


			settingsHandler["PDMGPO " + gpoNr + " Textname"].SettingChanged +=
				new EventHandler(delegate(object obj, EventArgs ea)
			{
				// When the description setting changes, the page name is recomputed and pushed to
				// the tree node tag, the page and the visible node label, so all three stay the
				// same.
				thisNode.Tag = GetPDMGPOPageName(gpoNr);
				SettingsPage.Name = thisNode.Tag as string;
				UpdateTreeNodeName(thisNode);
			});

			// The form is built in this handler rather than at registration, so none of the
			// controls, lists or closures below exist until the page is created. Every handler
			// subscribed here stays attached to the shared settingsHandler and
			// realtimeDataHandler.
			SettingsPage.CreatePageEvent += delegate(object pageSender, EventArgs pageArgs)
			{
				AutoFormGenerator autoForm = new AutoFormGenerator(SettingsPage);

				autoForm.AddGroupBox("Function name");
				LinkedTextBox descriptoinBox = new LinkedTextBox();
				descriptoinBox.Link(settingsHandler["PDMGPO " + gpoNr + " Textname"]);
				autoForm.AddOneLineItem(descriptoinBox, "Description");


				// First holds each condition's rescaling handler, then is reassigned to the
				// page-wide show/hide handler. Reassigning it does not change handlers already
				// subscribed, because += stored the delegate itself.
				EventHandler showHideEvent;
				// These four lists are indexed by condition number 0 to 4 and must stay aligned.
				// That is why the second-variable list also receives null for conditions that have
				// no second variable.
				List<LinkedComboBox> operationComboBoxesList = new List<LinkedComboBox>();
				List<LinkedNumericTextBox> compareValueEditList = new List<LinkedNumericTextBox>();
				List<SettingGUIOneLineControl> onelineCtrlsList = new List<SettingGUIOneLineControl>();
				List<LinkedRTSelectControl> rtSelectCtrlSecondVarsList = new List<LinkedRTSelectControl>();

				// Conditions A to E use group numbers 1 to 5 for their rows. The hysteresis rows
				// of A to C use 10001 to 10003, so they can be shown or hidden separately.
				for (int condNr = 0; condNr < 5; condNr++)
				{
					int condGroupNr = condNr + 1;
					string condCH = "";
					switch(condNr)
					{
						case 0: condCH = "A"; break;
						case 1: condCH = "B"; break;
						case 2: condCH = "C"; break;
						case 3: condCH = "D"; break;
						case 4: condCH = "E"; break;
					}

					autoForm.AddGroupBox("Condition " + condCH, condGroupNr);

					LinkedRTSelectControl rtSelectCtrl = new LinkedRTSelectControl(realtimeDataHandler);
					rtSelectCtrl.ShowOnlyPDMItems = true;
					rtSelectCtrl.Link(settingsHandler["PDMGPO " + gpoNr + " In " + condCH + " ID"]);

					LinkedComboBox OperatorCombo = new LinkedComboBox();
					// The flags passed are condNr < 3 (true for A, B and C) and condNr == 0 (true
					// for A only). The same tests decide below which conditions get a hysteresis
					// box and a second-variable selector.
					AddOperationOptionsToGPOCombo(OperatorCombo, condNr < 3, condNr == 0);
					OperatorCombo.Link(settingsHandler["PDMGPO " + gpoNr + " In " + condCH + " Op"]);
					operationComboBoxesList.Add(OperatorCombo);

					LinkedNumericTextBox CompareValueEdit = new LinkedNumericTextBox();
					CompareValueEdit.Link(settingsHandler["PDMGPO " + gpoNr + " In " + condCH + " Compare"]);
					compareValueEditList.Add(CompareValueEdit);


					Label statusLabel = new Label();
					statusLabel.Text = "[Inactive]";
					statusLabel.ForeColor = Color.Red;
					statusLabel.TextAlign = ContentAlignment.MiddleLeft;

					// The operator combo and the compare box are placed as extra controls on the
					// variable row. Through the returned row object, condition A's compare box can
					// later be swapped for the second-variable selector.
					SettingGUIOneLineControl onelineCtrls = autoForm.AddOneLineItem(rtSelectCtrl, "Variable", "", condGroupNr, OperatorCombo, CompareValueEdit);
					autoForm.AddControlAfterDescText(rtSelectCtrl, statusLabel);
					onelineCtrlsList.Add(onelineCtrls);

					LinkedRTSelectControl rtSelectCtrlSecondVar = null;
					// Only condition A gets a second-variable selector. It is not added to the
					// form here, only stored so the show/hide handler can swap it in.
					if(condNr == 0)
					{
						rtSelectCtrlSecondVar = new LinkedRTSelectControl(realtimeDataHandler);
						rtSelectCtrlSecondVar.ShowOnlyPDMItems = true;
						rtSelectCtrlSecondVar.Link(settingsHandler["PDMGPO " + gpoNr + " In " + condCH + " Second Var ID"]);
					}
					rtSelectCtrlSecondVarsList.Add(rtSelectCtrlSecondVar);

					LinkedNumericTextBox HysteresisValueEdit = null;
					if (condNr < 3)
					{
						HysteresisValueEdit = new LinkedNumericTextBox();
						HysteresisValueEdit.Link(settingsHandler["PDMGPO " + gpoNr + " In " + condCH + " Hysteresis"]);
						autoForm.AddOneLineItem(HysteresisValueEdit, "Hysteresis", "", condGroupNr + 10000);
					}

					// Re-binds the compare and hysteresis settings to the scale and range of the
					// selected realtime variable and shows its unit. If no realtime item exists
					// for the stored ID, the handler returns and the boxes keep their previous
					// scaling.
					showHideEvent = new EventHandler(delegate (object sender, EventArgs e)
					{
						int varID = settingsHandler["PDMGPO " + gpoNr + " In " + condCH + " ID"].ValueIntNoScaleNativeUnit;
						if (realtimeDataHandler[varID] == null)
							return;

						// The scale and range are re-linked before UpdateLink refreshes the box,
						// so the range check below compares the value against the new variable's
						// limits.
						settingsHandler["PDMGPO " + gpoNr + " In " + condCH + " Compare"].
							LinkScaleAndRangeToRTDataItem(realtimeDataHandler[varID]);

						autoForm.ChangeDescText(rtSelectCtrl, realtimeDataHandler[varID].Unit);

						//Update comparevalue box
						CompareValueEdit.UpdateLink(this, EventArgs.Empty);
						// A value outside the new range, for example 150 when the range is 0 to
						// 100, is reset to MinRange (0 here) and SendLoadedEvent is raised. This
						// is skipped while settings are loading, so values being loaded are not
						// overwritten.
						if (((CompareValueEdit.DoubleValue > CompareValueEdit.MaxRange) ||
									(CompareValueEdit.MinRange > CompareValueEdit.DoubleValue)) &&
									!settingsHandler.IsLoading)
						{
							CompareValueEdit.Setting.ValueDouble = CompareValueEdit.MinRange;
							CompareValueEdit.Setting.SendLoadedEvent();
						}

						// HysteresisValueEdit is null for conditions D and E, so only A to C get
						// the same rescaling and range reset.
						if (HysteresisValueEdit != null)
						{
							settingsHandler["PDMGPO " + gpoNr + " In " + condCH + " Hysteresis"].
								LinkScaleAndRangeToRTDataItem(realtimeDataHandler[varID]);

							autoForm.ChangeDescText(HysteresisValueEdit, realtimeDataHandler[varID].Unit);

							//Update hysteresis box
							HysteresisValueEdit.UpdateLink(this, EventArgs.Empty);
							if (((HysteresisValueEdit.DoubleValue > HysteresisValueEdit.MaxRange) ||
										(HysteresisValueEdit.MinRange > HysteresisValueEdit.DoubleValue)) &&
										!settingsHandler.IsLoading)
							{
								HysteresisValueEdit.Setting.ValueDouble = HysteresisValueEdit.MinRange;
								HysteresisValueEdit.Setting.SendLoadedEvent();
							}
						}
					});

					//Event for updating the condition status label
					bool oldValue = false;
					// Runs on every realtime update and re-evaluates this condition with
					// GPOutput_EvalCH. oldValue is captured per condition and starts false,
					// matching the initial "[Inactive]" text, so the label is rewritten only when
					// the result flips.
					realtimeDataHandler.UpdateEvent += delegate(object sender, EventArgs e)
					{
						// Without a second-variable selector, the ID passed is 0.
						int secondVarID = 0;
						if (rtSelectCtrlSecondVar != null)
							secondVarID = rtSelectCtrlSecondVar.SelectedIndex;

						double hysteresis = 0;
						// condGroupNr - 1 equals condNr, so hysteresis is read only for A to C,
						// where HysteresisValueEdit exists. D and E pass 0.
						if (condGroupNr - 1 < 3)
						{
							hysteresis = HysteresisValueEdit.DoubleValue;
						}

						// The channel index is gpoNr * 3 + condGroupNr - 1; for output 2,
						// condition A gives 6 and condition C gives 8. The variable and the
						// operator are passed as combo SelectedIndex values, not as the linked
						// setting values.
						bool newValue = GPOutput_EvalCH(
							rtSelectCtrl.SelectedIndex,
							OperatorCombo.SelectedIndex,
							CompareValueEdit.DoubleValue,
							hysteresis,
							gpoNr * 3 + condGroupNr - 1,
							secondVarID
							);

						if (newValue != oldValue)
						{
							if (newValue)
							{
								statusLabel.Text = "[Active]";
								statusLabel.ForeColor = Color.Lime;
							}
							else
							{
								statusLabel.Text = "[Inactive]";
								statusLabel.ForeColor = Color.Red;
							}
							oldValue = newValue;
						}
					};

					// The handler runs when realtime items become available or when the chosen
					// variable changes. It also runs once now, so the boxes start out scaled to
					// the stored variable.
					realtimeDataHandler.ItemAvailabilityUpdateEvent += showHideEvent;
					settingsHandler["PDMGPO " + gpoNr + " In " + condCH + " ID"].SettingChanged += showHideEvent;
					showHideEvent(this, EventArgs.Empty);
				}
				
				// Called for the first three conditions only, with group numbers 1 to 3.
				AddGPOCondition(autoForm, gpoNr, "A", 1);
				AddGPOCondition(autoForm, gpoNr, "B", 2);
				AddGPOCondition(autoForm, gpoNr, "C", 3);

				
				autoForm.AddGroupBox("Output configuration");
				// The stored values are not contiguous: 0 to 6 are one- to three-condition
				// functions, 10 is set/reset, 21 and 22 use four conditions and 31 and 32 use
				// five. The show/hide handler below maps these values to a condition count, so any
				// new option must be added there too.
				LinkedComboBox FinalEvalCombo = new LinkedComboBox();
				FinalEvalCombo.AddOption("A", 0);
				FinalEvalCombo.AddOption("A or B", 1);
				FinalEvalCombo.AddOption("A and B", 2);
				FinalEvalCombo.AddOption("A or B or C", 3);
				FinalEvalCombo.AddOption("A and B and C", 4);
				FinalEvalCombo.AddOption("(A and B) or C", 5);
				FinalEvalCombo.AddOption("(A or B) and C", 6);
				FinalEvalCombo.AddOption("A = set, B = reset", 10);
				FinalEvalCombo.AddOption("A or B or C or D", 21);
				FinalEvalCombo.AddOption("A and B and C and D", 22);
				FinalEvalCombo.AddOption("A or B or C or D or E", 31);
				FinalEvalCombo.AddOption("A and B and C and D and E", 32);
				FinalEvalCombo.Link(settingsHandler["PDMGPO " + gpoNr + " Final Op"]);
				autoForm.AddOneLineItem(FinalEvalCombo, "Output function");

				LinkedNumericTextBox onDelay = new LinkedNumericTextBox();
				onDelay.Link(settingsHandler["PDMGPO " + gpoNr + " On Delay"]);
				autoForm.AddOneLineItem(onDelay, "Turn on delay", "s");

				LinkedNumericTextBox offDelay = new LinkedNumericTextBox();
				offDelay.Link(settingsHandler["PDMGPO " + gpoNr + " Off Delay"]);
				autoForm.AddOneLineItem(offDelay, "Turn off delay", "s");


				LinkedComboBox OutputInvert = new LinkedComboBox();
				OutputInvert.AddOption("Normal", 0);
				OutputInvert.AddOption("Inverted", 1);
				OutputInvert.Link(settingsHandler["PDMGPO " + gpoNr + " Output Invert"]);
				autoForm.AddOneLineItem(OutputInvert, "Output");

				LinkedComboBox FlashCombo = new LinkedComboBox();
				FlashCombo.AddOption("No", 0);
				FlashCombo.AddOption("Slow flash when output active", 1);
				FlashCombo.AddOption("Fast flash when output active", 2);
				FlashCombo.AddOption("Slow flash when output inactive", 3);
				FlashCombo.AddOption("Fast flash when output inactive", 4);
				FlashCombo.Link(settingsHandler["PDMGPO " + gpoNr + " Output Blink"]);
				autoForm.AddOneLineItem(FlashCombo, "Output flash");

				// Only outputs 7 and above get the first input-function setting.
				// PDMCreateAllInputsList likewise adds "VDIN Func" only for outputs 7 to 10.
				if(gpoNr > 6)
				{
					autoForm.AddGroupBox("Input to control");
					LinkedComboBox VDIN1Combo = new LinkedComboBox();
					AddPDMDinFunctionsToCombo(VDIN1Combo);
					VDIN1Combo.Link(settingsHandler["PDMGPO " + gpoNr + " VDIN Func"]);
					autoForm.AddOneLineItem(VDIN1Combo, "Input function");
				}			

				autoForm.AddGroupBox("Additional input to control");

				LinkedComboBox VDIN2Combo = new LinkedComboBox();
				AddPDMDinFunctionsToCombo(VDIN2Combo);
				VDIN2Combo.Link(settingsHandler["PDMGPO " + gpoNr + " VDIN Func 2"]);
				autoForm.AddOneLineItem(VDIN2Combo, "Input function");

				// Decides which condition groups are visible from the output function and from
				// each operator. It returns while settings are loading, and LoadingCompleted calls
				// it again afterwards. Every group is hidden first and then only the needed groups
				// are shown, so groups left over from a previous choice disappear.
				showHideEvent = new EventHandler(delegate(object sender, EventArgs e)
				{
					if (settingsHandler.IsLoading)
						return;

					autoForm.HideItemGroup(1);
					autoForm.HideItemGroup(2);
					autoForm.HideItemGroup(3);
					autoForm.HideItemGroup(4);
					autoForm.HideItemGroup(5);
					autoForm.HideItemGroup(10000 + 1);
					autoForm.HideItemGroup(10000 + 2);
					autoForm.HideItemGroup(10000 + 3);

					// Maps the output function value to a condition count: 0 gives 1; 1, 2 and 10
					// give 2; 21 and 22 give 4; 31 and 32 give 5; anything else, which covers 3 to
					// 6, gives 3. For example, "(A and B) or C" (value 5) shows A, B and C.
					int condCnt = 0;
					if (FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 0)
					{
						condCnt = 1;
					}
					else if (FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 1 ||
							 FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 2 ||
							 FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 10)
					{
						condCnt = 2;
					}
					else if (FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 21 ||
							 FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 22)
					{
						condCnt = 4;
					}
					else if (FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 31 ||
						     FinalEvalCombo.Setting.ValueIntNoScaleNativeUnit == 32)
					{
						condCnt = 5;
					}
					else
					{
						condCnt = 3;
					}

					for(int i = 0; i < condCnt; i++)
					{
						autoForm.ShowItemGroup(i + 1);
						// A condition's hysteresis row is shown only when its operator value is 6,
						// 7, 14 or 15.
						if ((operationComboBoxesList[i].Setting.ValueIntNoScaleNativeUnit == 6) ||
							(operationComboBoxesList[i].Setting.ValueIntNoScaleNativeUnit == 7) ||
							(operationComboBoxesList[i].Setting.ValueIntNoScaleNativeUnit == 14) ||
							(operationComboBoxesList[i].Setting.ValueIntNoScaleNativeUnit == 15))
							autoForm.ShowItemGroup(i + 10000 + 1);

						if (i == 0)
						{
							// For condition A, an operator value of 8 or above puts the
							// second-variable selector where the compare box was. Lower values put
							// the compare box back.
							if (operationComboBoxesList[i].Setting.ValueIntNoScaleNativeUnit >= 8)
							{
								onelineCtrlsList[i].ReplaceExtraControl(compareValueEditList[i], rtSelectCtrlSecondVarsList[i]);
							}
							else
							{
								onelineCtrlsList[i].ReplaceExtraControl(rtSelectCtrlSecondVarsList[i], compareValueEditList[i]);
							}
						}
					}

					// Re-arranges the form after the visibility changes above.
					autoForm.ArangeControls();
				});

				// Re-evaluates whenever the output function or any condition operator is loaded or
				// changed in its combo, and again once loading completes. The final direct call
				// sets the layout for the first display.
				settingsHandler["PDMGPO " + gpoNr + " Final Op"].SettingLoaded += showHideEvent;
				FinalEvalCombo.SelectedIndexChanged += showHideEvent;

				foreach (LinkedComboBox lc in operationComboBoxesList)
				{
					lc.Setting.SettingLoaded += showHideEvent;
					lc.SelectedIndexChanged += showHideEvent;
				}

				settingsHandler.LoadingCompleted += showHideEvent;
				showHideEvent(this, EventArgs.Empty);
			};
		}


		/// <summary>
		/// Collects setting objects into three lists. pdmAllDINPinsList receives 92 input-function
		/// settings: 21 DIN pin functions, 45 CAN keypad functions, 4 "VDIN Func" for outputs 7 to
		/// 10, 10 "VDIN Func 2" for outputs 1 to 10 and 12 CAN input values. pdmAllAINClassList
		/// receives 7 analog input classes and pdmAllOutputPinsList receives 20 output pin
		/// functions. Entries are appended without clearing the lists first, so each call adds
		/// another full set.
		/// </summary>
		private void PDMCreateAllInputsList()
		{
			pdmAllDINPinsList.Add(settingsHandler["PDM1 DIN PinFunc 1"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 DIN PinFunc 2"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 DIN PinFunc 3"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 DIN PinFunc 4"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 DIN PinFunc 5"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 DIN PinFunc 6"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 DIN PinFunc 7"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 DIN PinFunc2 1"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 DIN PinFunc2 2"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 DIN PinFunc2 3"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 DIN PinFunc2 4"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 DIN PinFunc2 5"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 DIN PinFunc2 6"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 DIN PinFunc2 7"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 DIN PinFunc3 1"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 DIN PinFunc3 2"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 DIN PinFunc3 3"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 DIN PinFunc3 4"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 DIN PinFunc3 5"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 DIN PinFunc3 6"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 DIN PinFunc3 7"]);

			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func 1"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func 2"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func 3"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func 4"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func 5"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func 6"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func 7"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func 8"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func 9"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func 10"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func 11"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func 12"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func 13"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func 14"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func 15"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func2 1"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func2 2"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func2 3"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func2 4"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func2 5"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func2 6"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func2 7"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func2 8"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func2 9"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func2 10"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func2 11"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func2 12"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func2 13"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func2 14"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func2 15"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func3 1"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func3 2"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func3 3"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func3 4"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func3 5"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func3 6"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func3 7"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func3 8"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func3 9"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func3 10"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func3 11"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func3 12"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func3 13"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func3 14"]);
			pdmAllDINPinsList.Add(settingsHandler["CAN PDM Keypad 1 Func3 15"]);


			// These keys must match the names AddSettingsPage_PDMGPOCtrlPage links, and that
			// method links "VDIN Func" only when gpoNr is above 6.
			pdmAllDINPinsList.Add(settingsHandler["PDMGPO 7 VDIN Func"]);
			pdmAllDINPinsList.Add(settingsHandler["PDMGPO 8 VDIN Func"]);
			pdmAllDINPinsList.Add(settingsHandler["PDMGPO 9 VDIN Func"]);
			pdmAllDINPinsList.Add(settingsHandler["PDMGPO 10 VDIN Func"]);

			pdmAllDINPinsList.Add(settingsHandler["PDMGPO 1 VDIN Func 2"]);
			pdmAllDINPinsList.Add(settingsHandler["PDMGPO 2 VDIN Func 2"]);
			pdmAllDINPinsList.Add(settingsHandler["PDMGPO 3 VDIN Func 2"]);
			pdmAllDINPinsList.Add(settingsHandler["PDMGPO 4 VDIN Func 2"]);
			pdmAllDINPinsList.Add(settingsHandler["PDMGPO 5 VDIN Func 2"]);
			pdmAllDINPinsList.Add(settingsHandler["PDMGPO 6 VDIN Func 2"]);
			pdmAllDINPinsList.Add(settingsHandler["PDMGPO 7 VDIN Func 2"]);
			pdmAllDINPinsList.Add(settingsHandler["PDMGPO 8 VDIN Func 2"]);
			pdmAllDINPinsList.Add(settingsHandler["PDMGPO 9 VDIN Func 2"]);
			pdmAllDINPinsList.Add(settingsHandler["PDMGPO 10 VDIN Func 2"]);

			pdmAllDINPinsList.Add(settingsHandler["PDM1 CANInVal 1 Pinfunc"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 CANInVal 2 Pinfunc"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 CANInVal 3 Pinfunc"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 CANInVal 4 Pinfunc"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 CANInVal 5 Pinfunc"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 CANInVal 6 Pinfunc"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 CANInVal 7 Pinfunc"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 CANInVal 8 Pinfunc"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 CANInVal 9 Pinfunc"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 CANInVal 10 Pinfunc"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 CANInVal 11 Pinfunc"]);
			pdmAllDINPinsList.Add(settingsHandler["PDM1 CANInVal 12 Pinfunc"]);

			pdmAllAINClassList.Add(settingsHandler["PDM1 Input 1 AIN Class"]);
			pdmAllAINClassList.Add(settingsHandler["PDM1 Input 2 AIN Class"]);
			pdmAllAINClassList.Add(settingsHandler["PDM1 Input 3 AIN Class"]);
			pdmAllAINClassList.Add(settingsHandler["PDM1 Input 4 AIN Class"]);
			pdmAllAINClassList.Add(settingsHandler["PDM1 Input 5 AIN Class"]);
			pdmAllAINClassList.Add(settingsHandler["PDM1 Input 6 AIN Class"]);
			pdmAllAINClassList.Add(settingsHandler["PDM1 Input 7 AIN Class"]);

			pdmAllOutputPinsList.Add(settingsHandler["PDM1 PinFunction 1"]);
			pdmAllOutputPinsList.Add(settingsHandler["PDM1 PinFunction 2"]);
			pdmAllOutputPinsList.Add(settingsHandler["PDM1 PinFunction 3"]);
			pdmAllOutputPinsList.Add(settingsHandler["PDM1 PinFunction 4"]);
			pdmAllOutputPinsList.Add(settingsHandler["PDM1 PinFunction 5"]);
			pdmAllOutputPinsList.Add(settingsHandler["PDM1 PinFunction 6"]);
			pdmAllOutputPinsList.Add(settingsHandler["PDM1 PinFunction 7"]);
			pdmAllOutputPinsList.Add(settingsHandler["PDM1 PinFunction 8"]);
			pdmAllOutputPinsList.Add(settingsHandler["PDM1 PinFunction 9"]);
			pdmAllOutputPinsList.Add(settingsHandler["PDM1 PinFunction 10"]);
			pdmAllOutputPinsList.Add(settingsHandler["PDM1 PinFunction 11"]);
			pdmAllOutputPinsList.Add(settingsHandler["PDM1 PinFunction 12"]);
			pdmAllOutputPinsList.Add(settingsHandler["PDM1 PinFunction 13"]);
			pdmAllOutputPinsList.Add(settingsHandler["PDM1 PinFunction 14"]);
			pdmAllOutputPinsList.Add(settingsHandler["PDM1 PinFunction 15"]);
			pdmAllOutputPinsList.Add(settingsHandler["PDM1 PinFunction 16"]);
			pdmAllOutputPinsList.Add(settingsHandler["PDM1 PinFunction 17"]);
			pdmAllOutputPinsList.Add(settingsHandler["PDM1 PinFunction 18"]);
			pdmAllOutputPinsList.Add(settingsHandler["PDM1 PinFunction 19"]);
			pdmAllOutputPinsList.Add(settingsHandler["PDM1 PinFunction 20"]);
		}

		/// <summary>
		/// Fills an input-function combo with display texts and stored values. The show/hide
		/// handler compares setting values against option values such as 10 or 21, so the value,
		/// not the position in the list, is what the linked setting holds. The value 255 stands for
		/// "No direct function".
		/// </summary>
		private void AddPDMDinFunctionsToCombo(LinkedComboBox combo)
		{
			combo.AddOption("No direct function", 255);
			combo.AddOption("Ignition on", 101);
			combo.AddOption("Starter", 102);
			combo.AddOption("Reset PDM faults", 103);

			combo.AddOption("Turn signal, Left", 110);
			combo.AddOption("Turn signal, Right", 111);
			combo.AddOption("Turn signal, Hazard", 112);

			// Intermittent is listed first but keeps value 123, so the display order of the wiper
			// options differs from their numeric order.
			combo.AddOption("Wipers, Intermittent", 123);
			combo.AddOption("Wipers, Low speed", 120);
			combo.AddOption("Wipers, High speed", 121);
			combo.AddOption("Wipers, Park", 122);

			combo.AddOption("Lights, Low Beam", 130);
			combo.AddOption("Lights, High Beam", 131);
			combo.AddOption("Lights, Park", 132);
			combo.AddOption("Lights, Brake", 133);

			// The direct output, counter up, counter down and counter reset options each form a
			// block of six consecutive values: 140 to 145, 150 to 155, 156 to 161 and 162 to 167.
			combo.AddOption("Direct PDM Output control 1", 140);
			combo.AddOption("Direct PDM Output control 2", 141);
			combo.AddOption("Direct PDM Output control 3", 142);
			combo.AddOption("Direct PDM Output control 4", 143);
			combo.AddOption("Direct PDM Output control 5", 144);
			combo.AddOption("Direct PDM Output control 6", 145);

			combo.AddOption("Counter 1 Up", 150);
			combo.AddOption("Counter 2 Up", 151);
			combo.AddOption("Counter 3 Up", 152);
			combo.AddOption("Counter 4 Up", 153);
			combo.AddOption("Counter 5 Up", 154);
			combo.AddOption("Counter 6 Up", 155);

			combo.AddOption("Counter 1 Down", 156);
			combo.AddOption("Counter 2 Down", 157);
			combo.AddOption("Counter 3 Down", 158);
			combo.AddOption("Counter 4 Down", 159);
			combo.AddOption("Counter 5 Down", 160);
			combo.AddOption("Counter 6 Down", 161);

			combo.AddOption("Counter 1 Reset", 162);
			combo.AddOption("Counter 2 Reset", 163);
			combo.AddOption("Counter 3 Reset", 164);
			combo.AddOption("Counter 4 Reset", 165);
			combo.AddOption("Counter 5 Reset", 166);
			combo.AddOption("Counter 6 Reset", 167);

			combo.AddOption("Main power safety shutdown", 201);
		}
	}
}
