/*
 * Builds the main form's PDM input pages and the PDM error-code list, and decodes one CAN analyzer
 * record from a byte buffer. Each input page is named from that input's description setting and is
 * renamed whenever that setting changes. Its controls are built only when the page is created;
 * they are linked to settingsHandler entries and shown or hidden by item group, based on the
 * use-as, latch and class values. The error-code page sets up the shared pdmErrorListGrid with a
 * header row. On each PDMCELDataEvent it rebuilds the rows from PDMCELResultData, but only if the
 * decoded codes differ from pdmLastErrCodeList.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

using System.Diagnostics;

using System.Runtime.InteropServices;

using DevAge.Drawing.VisualElements;
using CaltaVex;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Views;
using SourceGrid.Cells;
using Microsoft.VisualBasic;

namespace main
{
	public partial class Main : Form
	{
		#region PDM

		/// <summary>
		/// Builds the page title from the input number, adding the description in parentheses when
		/// it is not empty. For example, logicNr 3 with description "Horn" gives "Input 3 (Horn)",
		/// and an empty description gives just "Input 3".
		/// </summary>
		private string GetPDMInputPageName(int logicNr)
		{
			string defaultName = "Input " + logicNr.ToString();
			string descriptionString = settingsHandler["PDM1 In TextName " + logicNr.ToString()].ValueString;
			if (descriptionString != "") defaultName += " (" + descriptionString + ")";
			return defaultName;
		}

		void AddSettingsPage_PDMDINSettings(TreeNode treeNodeParent, int logicNr)
		{
			SettingsPanelPage SettingsPage = new SettingsPanelPage(GetPDMInputPageName(logicNr), this, "settings-pdm-input", SettingsTab.TAB_PDM);

			TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);

			#region name change binding

			// This handler is attached when the page is registered, not when it is created, so the
			// tree node follows description edits even if the page was never opened. Tag is set
			// first and then copied to the page's Name before UpdateTreeNodeName runs.
			settingsHandler["PDM1 In TextName " + logicNr.ToString()].SettingChanged += delegate
			{
				thisNode.Tag = GetPDMInputPageName(logicNr);
				SettingsPage.Name = thisNode.Tag as string;
				UpdateTreeNodeName(thisNode);
			};
			#endregion

			// All controls, setting links and visibility handlers are created inside this
			// delegate, so nothing below exists until the page is first built.
			SettingsPage.CreatePageEvent += delegate
			{
				AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

				#region Input setting
				formGen.AddGroupBox("Input " + logicNr.ToString() + " function");

				LinkedTextBox InputDescription = new LinkedTextBox();
				InputDescription.Link(settingsHandler["PDM1 In TextName " + logicNr.ToString()]);
				formGen.AddOneLineItem(InputDescription, "Description", "");

				// VisibilityChange treats only value 0 as digital. Any other stored value,
				// including 2, shows the analog groups instead.
				LinkedComboBox UseAsCombo = new LinkedComboBox();
				UseAsCombo.AddOption("Digital input", 0);
				UseAsCombo.AddOption("Analog input", 2);
				UseAsCombo.Link(settingsHandler["PDM1 Input " + logicNr.ToString() + " UseAs"]);
				// The last argument of AddOneLineItem is an item group id used by
				// VisibilityChange. Group 0 is never hidden or shown there, and items added
				// without an id are not touched by it either.
				formGen.AddOneLineItem(UseAsCombo, "Use as", "", 0);

                LinkedComboBox PullupResistor = new LinkedComboBox();
                PullupResistor.AddOption("Disabled", 0);
                PullupResistor.AddOption("12V pullup", 1);
                PullupResistor.Link(settingsHandler["PDM1 DIN PullUp " + logicNr.ToString()]);
                formGen.AddOneLineItem(PullupResistor, "Pullup resistor", "");

				LinkedComboBox InputFilter = new LinkedComboBox();
				InputFilter.AddOption("No filtering", 0);
				InputFilter.AddOption("Low", 1);
				InputFilter.AddOption("Medium", 2);
				InputFilter.AddOption("High", 3);
				InputFilter.Link(settingsHandler["PDM1 Input " + logicNr.ToString() + " Filter"]);
				// The filter belongs to group 100, so it is visible only while the input is used
				// as analog.
				formGen.AddOneLineItem(InputFilter, "Filter", "", 100);
				#endregion


				#region Digital input
				formGen.AddGroupBox("Digital input settings");

				// The three function combos use groups 50, 51 and 52. Function 2 and Function 3
				// appear only for latch modes that use that many functions.
				LinkedComboBox Function1Combo = new LinkedComboBox();
				AddPDMDinFunctionsToCombo(Function1Combo);
				Function1Combo.Link(settingsHandler["PDM1 DIN PinFunc " + logicNr.ToString()]);
				formGen.AddOneLineItem(Function1Combo, "Function", "", 50);

				LinkedComboBox Function2Combo = new LinkedComboBox();
				AddPDMDinFunctionsToCombo(Function2Combo);
				Function2Combo.Link(settingsHandler["PDM1 DIN PinFunc2 " + logicNr.ToString()]);
				formGen.AddOneLineItem(Function2Combo, "Function 2", "", 51);

				LinkedComboBox Function3Combo = new LinkedComboBox();
				AddPDMDinFunctionsToCombo(Function3Combo);
				Function3Combo.Link(settingsHandler["PDM1 DIN PinFunc3 " + logicNr.ToString()]);
				formGen.AddOneLineItem(Function3Combo, "Function 3", "", 52);

				// The visibility thresholds depend on this numbering. Values 3 and above show
				// Function 2, and values 10 and above also show Function 3. Any new two-function
				// mode must stay within 3 to 9, and any new three-function mode must be 10 or
				// higher.
				LinkedComboBox LatchCombo = new LinkedComboBox();
				LatchCombo.AddOption("None (active while the input is active)", 0);
				LatchCombo.AddOption("1 function - Push: on, Push: off", 1);
				LatchCombo.AddOption("1 function - Push: on, Long push: off", 2);
				LatchCombo.AddOption("2 functions - Push: on, Long push: function 2 on, Push: both off", 3);
				LatchCombo.AddOption("2 functions - Push: step", 4);
				LatchCombo.AddOption("2 functions - Push: step, Long push: off", 5);
				LatchCombo.AddOption("3 functions - Push: step", 10);
				LatchCombo.AddOption("3 functions - Push: step, Long push: off", 11);
				LatchCombo.Link(settingsHandler["PDM1 DIN Latch " + logicNr.ToString()]);
				formGen.AddOneLineItem(LatchCombo, "Latch", "", 50);

				LinkedComboBox ActiveLevelCombo = new LinkedComboBox();
				ActiveLevelCombo.AddOption("Active low", 0);
				ActiveLevelCombo.AddOption("Active high", 1);
				ActiveLevelCombo.Link(settingsHandler["PDM1 DIN ActiveLevel " + logicNr.ToString()]);
				formGen.AddOneLineItem(ActiveLevelCombo, "Active level", "", 50);
				#endregion

				#region Analog input
				formGen.AddGroupBox("Analog input");

				LinkedComboBox SensorClassCombo = new LinkedComboBox();
				SensorClassCombo.AddOption("Not used", 0);
				SensorClassCombo.AddOption("User defined", 1);
				SensorClassCombo.AddOption("Switch Decoder 1", 2);
				SensorClassCombo.AddOption("Switch Decoder 2", 3);
				SensorClassCombo.Link(settingsHandler["PDM1 Input " + logicNr.ToString() + " AIN Class"]);
				// Class belongs to group 100. The unit and calibration fields below belong to
				// group 101, which is shown only when the class is 1 ("User defined").
				formGen.AddOneLineItem(SensorClassCombo, "Class", "", 100);

                formGen.AddGroupBox("Analog input calibration");
                LinkedTextBox UnitTextBox = new LinkedTextBox();
                UnitTextBox.Link(settingsHandler["PDM1 Input " + logicNr.ToString() + " Unit"]);
                formGen.AddOneLineItem(UnitTextBox, "Unit", "", 101);

				LinkedNumericTextBox VoltageLowTextBox = new LinkedNumericTextBox();
				VoltageLowTextBox.Link(settingsHandler["PDM1 Input " + logicNr.ToString() + " MinVoltage"]);
				formGen.AddOneLineItem(VoltageLowTextBox, "Input voltage low", "V", 101);

				LinkedNumericTextBox OutputLowTextBox = new LinkedNumericTextBox();
				OutputLowTextBox.Link(settingsHandler["PDM1 Input " + logicNr.ToString() + " MinOutput"]);
				formGen.AddOneLineItem(OutputLowTextBox, "Output value low", "", 101);

				LinkedNumericTextBox VoltageHighTextBox = new LinkedNumericTextBox();
				VoltageHighTextBox.Link(settingsHandler["PDM1 Input " + logicNr.ToString() + " MaxVoltage"]);
				formGen.AddOneLineItem(VoltageHighTextBox, "Input voltage high", "V", 101);

				LinkedNumericTextBox OutputHighTextBox = new LinkedNumericTextBox();
				OutputHighTextBox.Link(settingsHandler["PDM1 Input " + logicNr.ToString() + " MaxOutput"]);
				formGen.AddOneLineItem(OutputHighTextBox, "Output value high", "", 101);
				#endregion

				// Update visible things
				EventHandler VisibilityChange = delegate (object sender, EventArgs e)
				{
					// SettingLoaded fires for each setting while a load is running, so those calls
					// are skipped. The LoadingCompleted subscription then recomputes visibility
					// once, after the load.
					if (settingsHandler.IsLoading)
						return;

					// Every group is hidden first and only the needed ones are shown again, so
					// each call computes visibility from scratch. Example: use-as 0 and latch 4
					// show groups 50 and 51, while 52, 100 and 101 stay hidden.
					formGen.HideItemGroup(100);
					formGen.HideItemGroup(101);

					formGen.HideItemGroup(50);
					formGen.HideItemGroup(51);
					formGen.HideItemGroup(52);

					if (UseAsCombo.Setting.ValueIntNoScaleNativeUnit == 0)
					{
						// Digital input is shown
						formGen.ShowItemGroup(50);

						if (LatchCombo.Setting.ValueIntNoScaleNativeUnit >= 3) formGen.ShowItemGroup(51);
						if (LatchCombo.Setting.ValueIntNoScaleNativeUnit >= 10) formGen.ShowItemGroup(52);
					}
					else
					{
						// Analog input is shown
						formGen.ShowItemGroup(100);

						if (SensorClassCombo.Setting.ValueIntNoScaleNativeUnit == 1)
						{
							// Show custom input settings
							formGen.ShowItemGroup(101);
						}
					}

					// Lays the controls out again after visibility changes.
					formGen.ArangeControls();
				};
				// Visibility is recomputed on a stored load and on a user selection for each of
				// the three deciding combos, as well as after a full load.
				LatchCombo.Setting.SettingLoaded += VisibilityChange;
				LatchCombo.SelectedIndexChanged += VisibilityChange;
				UseAsCombo.Setting.SettingLoaded += VisibilityChange;
				UseAsCombo.SelectedIndexChanged += VisibilityChange;
				SensorClassCombo.Setting.SettingLoaded += VisibilityChange;
				SensorClassCombo.SelectedIndexChanged += VisibilityChange;
				settingsHandler.LoadingCompleted += VisibilityChange;
				// Sets the initial visibility when the page is first built.
				VisibilityChange.Invoke(this, EventArgs.Empty);
			};
		}

		#endregion

		#region PDM CEL codes

		/// <summary>
		/// The loop walks from the last row down to row 1, leaving header row 0 in place; removing
		/// from the end keeps the lower indices valid. With only the header row, or no rows at all,
		/// the body never runs. Emptying pdmLastErrCodeList makes the next data event with any
		/// codes count as a change.
		/// </summary>
		public void CEL_PDM_Codes_ClearList()
		{
			int rowCount = pdmErrorListGrid.Rows.Count;
			for (int row = rowCount; --row > 0;)
			{
				pdmErrorListGrid.Rows.Remove(row);
			}
			pdmLastErrCodeList.Clear();
		}

		/// <summary>
		/// Appends one row: the code number, its state, its description from celCodeHandler, and a
		/// Help button. Each text cell gets its own View, so the colour applies to that row only.
		/// </summary>
		void CEL_PDM_Codes_Add(int nr, string state, Color TxtColor)
		{
			int row = pdmErrorListGrid.RowsCount;
			pdmErrorListGrid.Rows.Insert(row);
			pdmErrorListGrid[row, 0] = new SourceGrid.Cells.Cell(nr.ToString());
			pdmErrorListGrid[row, 1] = new SourceGrid.Cells.Cell(state);
			pdmErrorListGrid[row, 2] = new SourceGrid.Cells.Cell(celCodeHandler.GetDescTextForPDMCELCode(nr));
			pdmErrorListGrid[row, 3] = new SourceGrid.Cells.Button("Help");
			pdmErrorListGrid[row, 0].View = new SourceGrid.Cells.Views.Cell();
			pdmErrorListGrid[row, 1].View = new SourceGrid.Cells.Views.Cell();
			pdmErrorListGrid[row, 2].View = new SourceGrid.Cells.Views.Cell();
			pdmErrorListGrid[row, 0].View.ForeColor = TxtColor;
			pdmErrorListGrid[row, 1].View.ForeColor = TxtColor;
			pdmErrorListGrid[row, 2].View.ForeColor = TxtColor;

			CustomEvents ButtonEvent = new CustomEvents();
			ButtonEvent.Click += delegate
			{
				MessageBox.Show("TODO");
			};
			pdmErrorListGrid[row, 3].AddController(ButtonEvent);
		}

		void AddSettingsPage_PDMCELCodes(TreeNode treeNodeParent)
		{
			// pdmErrorListGrid is a form field shared with CEL_PDM_Codes_ClearList and
			// CEL_PDM_Codes_Add. It is configured here when the page is built.
			SettingsPanelPage SettingsPage = new SettingsPanelPage("PDM Error codes", this, "information-pdm_error_codes", SettingsTab.TAB_INFORMATION);
			AddSettingsPage(SettingsPage, treeNodeParent);
			SettingsPage.CreatePageEvent += delegate
			{
				AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

				formGen.AddGroupBox("PDM Error codes");

				pdmErrorListGrid.AutoStretchColumnsToFitWidth = true;
				pdmErrorListGrid.SelectionMode = SourceGrid.GridSelectionMode.Row;
				pdmErrorListGrid.ColumnsCount = 4;
				pdmErrorListGrid.ClipboardMode = SourceGrid.ClipboardMode.Copy;
				pdmErrorListGrid.BorderStyle = BorderStyle.None;
				pdmErrorListGrid.Width = 612;
				pdmErrorListGrid.Height = 440;

				formGen.AddOneLineItem(pdmErrorListGrid, "", "");

				SourceGrid.Cells.Views.Cell HeaderModel = new SourceGrid.Cells.Views.Cell();
				HeaderModel.Background = new DevAge.Drawing.VisualElements.BackgroundSolid(Color.Gray);
				HeaderModel.Font = new Font(errorListGrid.Font, FontStyle.Underline | FontStyle.Bold);
				// The header is inserted at row 0, which is the row CEL_PDM_Codes_ClearList keeps.
				pdmErrorListGrid.Rows.Insert(0);
				pdmErrorListGrid[0, 0] = new SourceGrid.Cells.RowHeader("#");
				pdmErrorListGrid[0, 1] = new SourceGrid.Cells.RowHeader("State");
				pdmErrorListGrid[0, 2] = new SourceGrid.Cells.RowHeader("Description");
				pdmErrorListGrid[0, 3] = new SourceGrid.Cells.RowHeader("Help");
				pdmErrorListGrid[0, 0].View = HeaderModel;
				pdmErrorListGrid[0, 1].View = HeaderModel;
				pdmErrorListGrid[0, 2].View = HeaderModel;
				pdmErrorListGrid[0, 3].View = HeaderModel;

				// The fixed widths add up to 590 of the grid's 612 pixels, and the description
				// column gets the most space.
				pdmErrorListGrid.Columns[0].Width = 30;
				pdmErrorListGrid.Columns[1].Width = 120;
				pdmErrorListGrid.Columns[3].Width = 40;
				pdmErrorListGrid.Columns[2].Width = 400;

				FormGenButton ClearCodesBtn = new FormGenButton();
				ClearCodesBtn.Visible = true;
				ClearCodesBtn.BackColor = System.Drawing.Color.Transparent;
				ClearCodesBtn.Text = "Reset PDM codes";
				ClearCodesBtn.Width = 140;
				formGen.AddOneLineItem(ClearCodesBtn, "", "");
				ClearCodesBtn.Click += delegate (object sender, EventArgs e)
				{
					// The reset command is sent to the device only when communication is online.
					// The local list is cleared in either case.
					if (ecuComOnline)
					{
						AddGeneralPDMCommand(25502, 0, 0);
					}
					CEL_PDM_Codes_ClearList();
				};


				// Layout of PDMCELResultData: index 0 holds the number of current codes, index 1 a
				// refresh number, and the codes start at index 2. The entry count comes from the
				// realtime "Datapack PDM CEL" value.
				PDMCELDataEvent += delegate (object sender, EventArgs e)
				{
					List<int> newErrCodeList = new List<int>();

					ushort numEntires = (ushort)realtimeDataHandler["Datapack PDM CEL"].Value;
					if (numEntires != 0)
					{
						int firstSize = PDMCELResultData[0];
						int refreshNr = PDMCELResultData[1];
						for (int c = 0; c < numEntires; c++)
						{
							// The offset by 2 is to skip firsteSize and refreshNr
							if (c + 2 >= PDMCELResultData.Length)
								continue;

							// Entries at or beyond firstSize are stored codes and are tagged with
							// bit 256. Example: count 3 and data [1, r, 5, 7, 9] give the list [5,
							// 263, 265], meaning current code 5 and stored codes 7 and 9.
							if (c >= firstSize)
							{
								// Stored code
								newErrCodeList.Add(PDMCELResultData[c + 2] | (255 + 1));
							}
							else
							{
								// Current code
								newErrCodeList.Add(PDMCELResultData[c + 2]);
							}
						}
					}

					// Escape if we haven't updated the list
					bool updated = false;
					// The comparison is element by element and depends on order. A different count
					// alone already counts as an update.
					if (newErrCodeList.Count == pdmLastErrCodeList.Count)
					{
						for (int c = 0; c < pdmLastErrCodeList.Count; c++)
						{
							if (newErrCodeList[c] != pdmLastErrCodeList[c])
							{
								updated = true;
								break;
							}
						}
					}
					else
					{
						updated = true;
					}
					if (updated)
					{
						CEL_PDM_Codes_ClearList();
						pdmLastErrCodeList.Clear();
						pdmLastErrCodeList.AddRange(newErrCodeList);

						// An empty code list shows a single "No error codes" placeholder row
						// instead.
						if (newErrCodeList.Count == 0)
						{
							int row = pdmErrorListGrid.RowsCount;
							pdmErrorListGrid.Rows.Insert(row);
							pdmErrorListGrid[row, 0] = new SourceGrid.Cells.Cell("");
							pdmErrorListGrid[row, 1] = new SourceGrid.Cells.Cell("");
							pdmErrorListGrid[row, 2] = new SourceGrid.Cells.Cell("No error codes");
							pdmErrorListGrid[row, 3] = new SourceGrid.Cells.Cell("");
						}
						else
						{
							foreach (int c in newErrCodeList)
							{
								// Current codes (bit 256 clear) are listed first and stored codes
								// after them, both shown as the low 8 bits. A code of 0, stored or
								// current, is not listed.
								if ((c & (255 + 1)) == 0 && c != (255 + 1) && c != 0)
								{
									CEL_PDM_Codes_Add(c & 255, "Current code", Color.Black);
								}
							}
							foreach (int c in newErrCodeList)
							{
								if ((c & (255 + 1)) != 0 && c != (255 + 1) && c != 0)
								{
									CEL_PDM_Codes_Add(c & 255, "Stored code", Color.Gray);
								}
							}
						}
					}
				};
				formGen.ArangeControls();
			};
		}

		#endregion


		#region CAN Analyzer

		/// <summary>
		/// Copies exactly the size of CANAnalyzerPackageHWStruct from arr, starting at offset, into
		/// unmanaged memory and marshals it into the struct. arr must hold at least offset plus
		/// that size in bytes.
		/// </summary>
		static CANAnalyzerPackageStruct CANAnalyzerPackageFromBytes(ref byte[] arr, int offset)
		{
			CANAnalyzerPackageHWStruct str = new CANAnalyzerPackageHWStruct();

			int size = Marshal.SizeOf(str);
			IntPtr ptr = Marshal.AllocHGlobal(size);

			Marshal.Copy(arr, offset, ptr, size);

			str = (CANAnalyzerPackageHWStruct)Marshal.PtrToStructure(ptr, str.GetType());

			CANAnalyzerPackageStruct package = new CANAnalyzerPackageStruct();
			package.ID = str.ID;
			// The low 4 bits of Bits give the data length, capped at 8. Example: Bits 42 gives 42
			// & 15 = 10, which is capped to 8; bit 32 is set, so Out is true, while Bus2 and BSD1
			// stay false.
			int dataLen = (str.Bits & 15);
			if (dataLen > 8) dataLen = 8;

			package.Data = new byte[dataLen];
			for (int c = 0; c < package.Data.Length; c++)
			{
				package.Data[c] = str.Data[c];
			}
			package.Timestamp = (double)str.Timestamp / 1000000.0;
			if ((str.Bits & 16) != 0) package.Bus2 = true;
			if ((str.Bits & 32) != 0) package.Out = true;
			if ((str.Bits & 64) != 0) package.BSD1 = true;

			// The unmanaged buffer is freed only after every field has been copied into the
			// managed package.
			Marshal.FreeHGlobal(ptr);

			return package;
		}

		#endregion
	}
}
