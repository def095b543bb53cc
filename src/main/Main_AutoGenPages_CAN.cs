/*
 * Builds settings-tree pages for configurable CAN output messages and for CAN test messages. Each
 * method registers its page at once but creates the controls only when the page's CreatePageEvent
 * fires, and links every control to a named setting in settingsHandler. Controls are placed in
 * numbered item groups. A local shower handler then hides or shows those groups from the current
 * setting values. Shower runs once after the page is built, and again on combo changes,
 * per-setting loads and the handler's LoadingCompleted, skipping any call made while settings are
 * still loading.
 */
using FenleLin.ECUCom;
using static FenleLin.ECUCom.ECUSetting;
using FenleLin.ECUGuiCtrl;
using CaltaVex;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace main
{
    partial class Main
	{ 
		/// <summary>
		/// Adds one CAN output value page under treeNodeParent for the given controller.
		/// canOutputIndex is zero based, while page titles and setting names use the one-based
		/// logicNumber, so index 0 reads the "CANOutVal 1 ..." settings.
		/// </summary>
		private void AddSettingsPage_CANUserOututValue(TreeNode treeNodeParent, ControllerId ecuIndex, int canOutputIndex)
		{
			int logicNumber = canOutputIndex + 1;
			SettingsPanelPage SettingsPage = new SettingsPanelPage(GetUserCANOutPageName(logicNumber, ecuIndex), this, "settings-can-outputs", 162);
			TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);

			// Setting names for Pdm1 carry the "PDM1 " prefix, e.g. "PDM1 CANOutVal 1 Rate"; for
			// any other controller the prefix stays empty and the plain names are used.
			string settingNamePrefix = "";
			if (ecuIndex == ControllerId.Pdm1)
				settingNamePrefix = "PDM1 ";
			else
			{
				// Only non-Pdm1 pages follow the user text name: when it changes, the node's Tag
				// and the page Name get the recomputed title and the tree node is refreshed.
				settingsHandler["CanOut Textname " + logicNumber].SettingChanged += delegate (object a, System.EventArgs b)
				{
					thisNode.Tag = GetUserCANOutPageName(logicNumber, ecuIndex);
					SettingsPage.Name = thisNode.Tag as string;
					UpdateTreeNodeName(thisNode);
				};
			}

			// Control creation is deferred to this event, so the controls and the closures over
			// formGen and the combos exist only once the page is created.
			SettingsPage.CreatePageEvent += delegate (object a, System.EventArgs b)
			{
				AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
				formGen.AddGroupBox("CAN output Value " + logicNumber);
				
				LinkedComboBox EnableCombo = new LinkedComboBox();
				EnableCombo.AddOption("Disabled", 0);
				EnableCombo.AddOption("Enable", 1);
				EnableCombo.Link(settingsHandler[settingNamePrefix + "CANOutVal " + logicNumber + " Enable"]);
				formGen.AddOneLineItem(EnableCombo, "Enable");

				// The description box and the bus selector appear only for MAINECU; other
				// controllers get neither control.
				if (ecuIndex == ControllerId.MAINECU)
				{
					LinkedTextBox ecuDescription = new LinkedTextBox();
					ecuDescription.Link(settingsHandler["CanOut Textname " + logicNumber]);
					formGen.AddOneLineItem(ecuDescription, "Description");
				}

				if (ecuIndex == ControllerId.MAINECU)
				{
					LinkedComboBox Combo = new LinkedComboBox();
					Combo.AddOption("CAN 1", 0);
					Combo.AddOption("CAN 2", 1);
					Combo.Link(settingsHandler[settingNamePrefix + "CANOutVal " + logicNumber + " Bus"]);
					formGen.AddOneLineItem(Combo, "CAN Bus");
				}


				LinkedComboBox MessageIDCombo = new LinkedComboBox();
				MessageIDCombo.AddOption("Standard", 0);
				MessageIDCombo.AddOption("Extended", 1);
				MessageIDCombo.Link(settingsHandler[settingNamePrefix + "CANOutVal " + logicNumber + " MsgIDType"]);
				formGen.AddOneLineItem(MessageIDCombo, "CAN Message ID Type");

				LinkedNumericTextBox ECU1MessageIDEdit = new LinkedNumericTextBox();
				ECU1MessageIDEdit.Hexadecimal = true;
				ECU1MessageIDEdit.Link(settingsHandler[settingNamePrefix + "CANOutVal " + logicNumber + " MsgID"]);
				formGen.AddOneLineItem(ECU1MessageIDEdit, "CAN Message ID");

				// Stored values are codes that are not in rate order: choosing 1Hz writes 5, while
				// 10Hz writes 0.
				LinkedComboBox RateCombo = new LinkedComboBox();
				RateCombo.AddOption("1Hz", 5);
				RateCombo.AddOption("5Hz", 4);
				RateCombo.AddOption("10Hz", 0);
				RateCombo.AddOption("20Hz", 1);
				RateCombo.AddOption("50Hz", 2);
				RateCombo.AddOption("100Hz", 3);
				RateCombo.AddOption("200Hz", 6);
				RateCombo.Link(settingsHandler[settingNamePrefix + "CANOutVal " + logicNumber + " Rate"]);
				formGen.AddOneLineItem(RateCombo, "Message rate");

				LinkedComboBox ByteOrderCombo = new LinkedComboBox();
				ByteOrderCombo.AddOption("Little endian", 0);
				ByteOrderCombo.AddOption("Big endian", 1);
				ByteOrderCombo.Link(settingsHandler[settingNamePrefix + "CANOutVal " + logicNumber + " ByteOrder"]);
				formGen.AddOneLineItem(ByteOrderCombo, "Endian");

				// MAINECU allows up to 8 values per message, other controllers up to 6.
				LinkedComboBox ValueCountCombo = new LinkedComboBox();
				ValueCountCombo.AddOption("1", 1);
				ValueCountCombo.AddOption("2", 2);
				ValueCountCombo.AddOption("3", 3);
				ValueCountCombo.AddOption("4", 4);
				ValueCountCombo.AddOption("5", 5);
				ValueCountCombo.AddOption("6", 6);
				if (ecuIndex == ControllerId.MAINECU)
				{
				ValueCountCombo.AddOption("7", 7);
				ValueCountCombo.AddOption("8", 8);
				}
				ValueCountCombo.Link(settingsHandler[settingNamePrefix + "CANOutVal " + logicNumber + " ValueCount"]);
				formGen.AddOneLineItem(ValueCountCombo, "Values in this package");
				
				// Kept in creation order so TypeComboBoxes[i] belongs to data value i+1, which the
				// shower handler relies on when it indexes by i.
				List<LinkedComboBox> TypeComboBoxes = new List<LinkedComboBox>();

				int countOfItems = 8;
				if (ecuIndex != ControllerId.MAINECU)
					countOfItems = 6;

				// Each data value i gets item groups 100*i (type), 100*i+1 (fixed value) and
				// 100*i+2 (variable, offset, multiplier and divider); data value 3, for example,
				// uses 300, 301 and 302.
				for (int i = 1; i <= countOfItems; i++)
				{
					formGen.AddGroupBox("Data value " + i,1);
					LinkedComboBox TypeCombo = new LinkedComboBox();
					TypeCombo.AddOption("Variable - signed 8 bit", 0);
					TypeCombo.AddOption("Variable - unsigned 8 bit", 1);
					
					// Values 7 and 8 offer only the 8-bit types, both as a variable and as a fixed
					// value.
					if (i <= 6)
					{
					TypeCombo.AddOption("Variable - signed 16 bit", 2);
					TypeCombo.AddOption("Variable - unsigned 16 bit", 3);
					TypeCombo.AddOption("Variable - signed 32 bit", 4);
					TypeCombo.AddOption("Variable - unsigned 32 bit", 5);
					}
			
					// Fixed-value types use codes 10 and above, which the shower handler uses to
					// tell them from the variable types (0 to 5).
					TypeCombo.AddOption("Fixed value - signed 8 bit", 10);
					TypeCombo.AddOption("Fixed value - unsigned 8 bit", 11);
					
					if (i <= 6)
					{
					TypeCombo.AddOption("Fixed value - signed 16 bit", 12);
					TypeCombo.AddOption("Fixed value - unsigned 16 bit", 13);
					TypeCombo.AddOption("Fixed value - signed 32 bit", 14);
					TypeCombo.AddOption("Fixed value - unsigned 32 bit", 15);
					}

					TypeCombo.Link(settingsHandler[settingNamePrefix + "CANOutVal " + logicNumber + " " + i + " ValueType"]);
					formGen.AddOneLineItem(TypeCombo, "Type", "", 100 * i);
					TypeComboBoxes.Add(TypeCombo);


			
					LinkedNumericTextBox ValNr2FixedEdit = new LinkedNumericTextBox();
					ValNr2FixedEdit.Link(settingsHandler[settingNamePrefix + "CANOutVal " + logicNumber + " " + i + " FixedValue"]);
					formGen.AddOneLineItem(ValNr2FixedEdit, "Value", "", 100 * i + 1);

					LinkedRTSelectControl ConstEdit = new LinkedRTSelectControl(realtimeDataHandler);
					// For Pdm1 the variable picker is limited to PDM items.
					ConstEdit.ShowOnlyPDMItems = ecuIndex == ControllerId.Pdm1;
					ConstEdit.Link(settingsHandler[settingNamePrefix + "CANOutVal " + logicNumber + " " + i + " ValSrcIndex"]);
					formGen.AddOneLineItem(ConstEdit, "Variable" , "", 100 * i + 2);

					LinkedNumericTextBox ValOffsetEdit = new LinkedNumericTextBox();
					ValOffsetEdit.Link(settingsHandler[settingNamePrefix + "CANOutVal " + logicNumber + " " + i + " ValOffset"]);
					formGen.AddOneLineItem(ValOffsetEdit, "Offset", "Output = (Indata*Multiplier/Divider) + Offset", 100 * i + 2);
					
					LinkedNumericTextBox ValMultEdit = new LinkedNumericTextBox();
					ValMultEdit.Link(settingsHandler[settingNamePrefix + "CANOutVal " + logicNumber + " " + i + " ValMult"]);
					formGen.AddOneLineItem(ValMultEdit, "Multiplier", "", 100 * i + 2);

					LinkedNumericTextBox ValDivEdit = new LinkedNumericTextBox();
					ValDivEdit.Link(settingsHandler[settingNamePrefix + "CANOutVal " + logicNumber + " " + i + " ValDiv"]);
					formGen.AddOneLineItem(ValDivEdit, "Divider", "", 100 * i + 2);
					
				}


				// Recomputes visibility: data values up to the selected count are shown, and the
				// rest have all three groups hidden. With count 2 and value 1 typed 11 (fixed),
				// groups 100 and 101 are shown and 102 is hidden, while groups 300 to 802 are
				// hidden. ArangeControls then lays out whatever remains visible.
				EventHandler shower = delegate (object sender, System.EventArgs e)
				{
					// While settings are loading the values may be incomplete; LoadingCompleted
					// re-runs this handler afterwards.
					if (settingsHandler.IsLoading)
						return;
						
					//loop through all items
					int count = ValueCountCombo.Setting.ValueIntNoScaleNativeUnit;
					for (int i = 0; i < 8; i++)
					{
						//show or hide main frame depenent on number of values
						if (count > i)
						{
							formGen.ShowItemGroup((i + 1) * 100);
							
							//show or hide fixed value editing panel and variable name depending on combo
							if (TypeComboBoxes[i].Setting.ValueIntNoScaleNativeUnit >= 10)
							{
							
							formGen.ShowItemGroup((i + 1) * 100 + 1);
							formGen.HideItemGroup((i + 1) * 100 + 2);
							
							}
							else
							{
							
							formGen.HideItemGroup((i + 1) * 100 + 1);
							formGen.ShowItemGroup((i + 1) * 100 + 2);
							
							}
							
								
							
						}
						else
						{
							formGen.HideItemGroup((i+1) * 100);
							formGen.HideItemGroup((i + 1) * 100+1);
							formGen.HideItemGroup((i + 1) * 100 + 2);
						}
							
					}
					formGen.ArangeControls();
				};

					// Any change of the count or of a type, whether by the user or by a load,
					// re-evaluates visibility.
					ValueCountCombo.Setting.SettingLoaded += shower;
					ValueCountCombo.SelectedIndexChanged += shower;

					foreach (LinkedComboBox TypeComboBox in TypeComboBoxes)
					{
						TypeComboBox.Setting.SettingLoaded += shower;
						TypeComboBox.SelectedIndexChanged += shower;
					}

						settingsHandler.LoadingCompleted += shower;
					// Initial call so the page opens with the layout that matches the current
					// values.
					shower(this, System.EventArgs.Empty);
				};
		}

		/// <summary>
		/// Adds the page for one test package. Unlike the value pages it has no controller choice
		/// and always uses the unprefixed "CANOutTest n ..." settings.
		/// </summary>
		private void AddSettingsPage_CANTestOutut(TreeNode treeNodeParent,int canOutputIndex)
		{
			int logicNumber = canOutputIndex + 1;
			string pageName = "CAN Test Output " + logicNumber;
			SettingsPanelPage SettingsPage = new SettingsPanelPage(pageName, this, "settings-can-tools-test_output", 162);
			TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);

			SettingsPage.CreatePageEvent += delegate (object a, System.EventArgs b)
			{
				AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
				formGen.AddGroupBox("CAN Test Output package " + logicNumber);
				
				LinkedComboBox RateCombo = new LinkedComboBox();
				// Manual (255) is the only rate for which the send button group 10 becomes
				// visible.
				RateCombo.AddOption("Manual", 255);
				RateCombo.AddOption("1Hz", 5);
				RateCombo.AddOption("5Hz", 4);
				RateCombo.AddOption("10Hz", 0);
				RateCombo.AddOption("20Hz", 1);
				RateCombo.AddOption("50Hz", 2);
				RateCombo.AddOption("100Hz", 3);
				RateCombo.AddOption("200Hz", 6);
				RateCombo.Link(settingsHandler["CANOutTest " + logicNumber + " Rate"]);
				formGen.AddOneLineItem(RateCombo, "Auto send");

				// Despite the variable name, this combo links the Bus setting.
				LinkedComboBox ByteOrderCombo = new LinkedComboBox();
				ByteOrderCombo.AddOption("CAN 1", 0);
				ByteOrderCombo.AddOption("CAN 2", 1);
				ByteOrderCombo.Link(settingsHandler["CANOutTest " + logicNumber + " Bus"]);
				formGen.AddOneLineItem(ByteOrderCombo, "CAN Bus");


				LinkedComboBox MessageIDCombo = new LinkedComboBox();
				MessageIDCombo.AddOption("Standard", 0);
				MessageIDCombo.AddOption("Extended", 1);
				MessageIDCombo.Link(settingsHandler["CANOutTest " + logicNumber + " MsgIDType"]);
				formGen.AddOneLineItem(MessageIDCombo, "CAN Message ID Type");

				LinkedNumericTextBox ECU1MessageIDEdit = new LinkedNumericTextBox();
				ECU1MessageIDEdit.Hexadecimal = true;
				ECU1MessageIDEdit.Link(settingsHandler["CANOutTest " + logicNumber + " MsgID"]);
				formGen.AddOneLineItem(ECU1MessageIDEdit, "CAN Message ID");

				formGen.AddGroupBox("Data");
				LinkedNumericTextBox LengthEdit = new LinkedNumericTextBox();
				LengthEdit.Link(settingsHandler["CANOutTest " + logicNumber + " Length"]);
				formGen.AddOneLineItem(LengthEdit, "Length");

				// Data bytes D0 to D7 sit in groups 101 to 108, so the shower handler can show
				// just the first Length bytes.
				for (int i = 1; i <= 8; i++)
				{
					LinkedNumericTextBox Byte = new LinkedNumericTextBox();
					Byte.Hexadecimal = true;
					Byte.Link(settingsHandler["CANOutTest " + logicNumber + " Data " + i]);
					formGen.AddOneLineItem(Byte, "D" + (i - 1), "", 100 + i);
				}
				formGen.AddGroupBox("Send");
				
				FormGenButton SendButton = new FormGenButton();
				SendButton.Visible = true;
				SendButton.BackColor = System.Drawing.Color.Transparent;
				SendButton.Text = "Send package";
				SendButton.Width = 140;
				formGen.AddOneLineItem(SendButton, "", "",10);
				// The click queues a command only while the ECU connection is online, and
				// otherwise does nothing. The command id is 5030 plus the zero-based index, e.g.
				// 5031 for package 2.
				SendButton.Click += delegate (object sender, System.EventArgs e)
				{
					if (ecuComOnline)  
					{ 
						AddGeneralECUCommand((ushort)(5030+canOutputIndex), 0, 0);
					}
				};
				
				
				// With Length 3, groups 101 to 103 (D0 to D2) are shown and 104 to 108 are hidden;
				// a Length of 0 or less hides all bytes, and 8 or more shows all of them.
				EventHandler shower = delegate (object sender, System.EventArgs e)
				{
					if (settingsHandler.IsLoading)
						return;
						
						int maxLen = LengthEdit.Setting.ValueIntNoScaleNativeUnit;
					//loop through all items
					
					for (int i = 1; i <= 8; i++)
					{
						if (maxLen >= i)
						{
							formGen.ShowItemGroup(100 + i);
						}
						else
						{
							formGen.HideItemGroup(100 + i);
						}
					}
					
					// Hidden first and shown again only for Manual, so any other rate leaves the
					// button hidden.
					formGen.HideItemGroup(10);
					if (RateCombo.Setting.ValueIntNoScaleNativeUnit == 255)
					formGen.ShowItemGroup(10);
					
					formGen.ArangeControls();
				};

				RateCombo.Setting.SettingLoaded += shower;
				RateCombo.SelectedIndexChanged += shower;
				// Length is a text box, so it reacts to the setting's SettingChanged rather than
				// to a selection event.
				LengthEdit.Setting.SettingChanged += shower;

				settingsHandler.LoadingCompleted += shower;
				shower(this, System.EventArgs.Empty);
			};
		}
	}
}
