/*
 * Keeps user-given names of the extra fuel and ignition tables in step with realtime data items
 * and page titles, and builds the three extra fuel table pages. ExtraFuelIgnTablesHandleNames
 * copies the six table text names into realtime item user names whenever a name changes or loading
 * completes. Each page builder registers a tree page and retitles it when its text name changes.
 * On CreatePageEvent it builds the form: a description box, a function combo, the extra table and
 * a blending table. A shower handler shows the blending table only for the functions that use it,
 * re-evaluated on combo changes, setting loads and LoadingCompleted, and skipped while loading.
 */
using FenleLin.ECUCom;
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
		/// Collects the three fuel and three ignition name settings and subscribes one handler to
		/// each of them plus to LoadingCompleted; the names track nothing until this has been
		/// called.
		/// </summary>
		private void ExtraFuelIgnTablesHandleNames()
		{
			List < ECUSetting> Settings= new List<ECUSetting>();
			for (int i = 1; i <= 3; i++)
            {
				Settings.Add(settingsHandler["ExtraFuelTable " + i + " TextName"]);
				Settings.Add(settingsHandler["ExtraIgnTable " + i + " TextName"]);
			}

			// Skipped while settings load; LoadingCompleted runs it once loading ends, so each
			// realtime "Extra ... Table n {x}" item ends up with the current name before the
			// availability update is queued.
			EventHandler setRealTime = delegate (object sender, System.EventArgs e)
			{
				if (!settingsHandler.IsLoading)
				{
					for (int i = 1; i <= 3; i++)
					{
						 realtimeDataHandler["Extra Fuel Table " + i +" {x}"].UserName = settingsHandler["ExtraFuelTable " + i + " TextName"].ValueString;
						 realtimeDataHandler["Extra Ignition Table " + i + " {x}"].UserName = settingsHandler["ExtraIgnTable " + i + " TextName"].ValueString;
					}
					//update real time handlers
					realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();
				}
			};

			settingsHandler.LoadingCompleted += setRealTime;
			foreach (ECUSetting item in Settings)
            {
				item.SettingChanged += setRealTime;
            }
		}
		
		/// <summary>
		/// The title is "Extra Fuel table n", with the text name appended in parentheses when it is
		/// not empty; a name of "E85" for table 2 gives "Extra Fuel table 2 (E85)".
		/// </summary>
		private string GetExtraFuelPageName(int Nr)
		{
			string name = "";
			name = ("Extra Fuel table " + Nr);
			if (settingsHandler["ExtraFuelTable " + Nr + " Textname"].ValueString != "")
			{
				name = name + " (" + settingsHandler["ExtraFuelTable " + Nr + " Textname"].ValueString + ")";
			}
			return name;
		}
		/// <summary>
		/// Same scheme for ignition tables: with no name set, table 1 is titled just "Extra
		/// Ignition table 1".
		/// </summary>
		private string GetExtraIgnPageName(int Nr)
		{
			string name = "";
			name = ("Extra Ignition table " + Nr);
			if (settingsHandler["ExtraIgnTable " + Nr + " Textname"].ValueString != "")
			{
				name = name + " (" + settingsHandler["ExtraIgnTable " + Nr + " Textname"].ValueString + ")";
			}
			return name;
		}

		/// <summary>
		/// Page for extra fuel table 1. The title is computed now and recomputed whenever the
		/// table's text name changes, updating the node Tag, the page Name and the tree node.
		/// </summary>
		private void AddSettingsPage_ExtraFuelTable1Settings(TreeNode treeNodeParent)
		{
			SettingsPanelPage SettingsPage = new SettingsPanelPage(GetExtraFuelPageName(1), this, "settings-tuning-main_fuel_table", 43);
			TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);

			settingsHandler["ExtraFuelTable 1 TextName"].SettingChanged += delegate (object a, System.EventArgs b)
			{
				thisNode.Tag = GetExtraFuelPageName(1);
				SettingsPage.Name = thisNode.Tag as string;
				UpdateTreeNodeName(thisNode);
			};

			// The form is built only when the page is created, so formGen and Table1Func exist
			// only inside this handler and the closures below.
			SettingsPage.CreatePageEvent += delegate (object a, System.EventArgs b)
			{
				AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
				formGen.AddGroupBox("Extra fuel table 1");
				
				
					LinkedTextBox ecuDescription = new LinkedTextBox();
					ecuDescription.Link(settingsHandler["ExtraFuelTable 1 TextName"]);
					formGen.AddOneLineItem(ecuDescription, "Description");
					
					// Each option stores a function code; 141, 142 and 115 are the blending-table
					// variants the shower handler checks. Only table 1 also offers the secondary
					// injector codes 198 and 199.
					LinkedComboBox Table1Func = new LinkedComboBox();
					Table1Func.AddOption("No function", 0);
					Table1Func.AddOption("Add % to main fuel table", 111);
					Table1Func.AddOption("Add % to main fuel table when input active", 113);
					Table1Func.AddOption("Add % to main fuel table with blending table", 141);
					Table1Func.AddOption("Multiply % to main fuel table", 112);
					Table1Func.AddOption("Multiply % to main fuel table when input active", 114);
					Table1Func.AddOption("Multiply % to main fuel table with blending table", 142);
					Table1Func.AddOption("Multiply % to lambda table", 121);
					Table1Func.AddOption("Blend Main VE table to Extra table 1 with blending table", 115);
					Table1Func.AddOption("Secondary injector fuel amount (% of theoretically required)", 198);
					Table1Func.AddOption("Primary/secondary injector distribution (0% = primary, 100% = secondary", 199);
					Table1Func.Link(settingsHandler["Fuel extra table 1 func"]);
					formGen.AddOneLineItem(Table1Func, "Extra table 1 function", "", 10);

				// The extra table shares group 10 with the function combo, and the shower handler
				// never hides that group.
				LinkedTableControllerDynamicTable sParkTable = CreateLinkTableHelper("Extra Fuel Table 1", formGen);
				formGen.AddTableController(sParkTable, "Extra fuel table 1", "Adjustment (%)", "X", "Y", 10);
				
				formGen.AddGroupBox("Blending");
				// The blending table goes into group 1001, the only group toggled on this page.
				LinkedTableControllerDynamicTable sParkTable2 = CreateLinkTableHelper("Extra Fuel Table 1 Blend", formGen);
				formGen.AddTableController(sParkTable2, "Extra Fuel table 1 blending", "% of extra table to apply", "X", "Y", 1001);
				
				// Hides group 1001, then shows it again only for codes 141, 142 or 115; choosing
				// 111, for example, leaves the blending table hidden.
				EventHandler shower = delegate (object sender, System.EventArgs e)
				{
					if (settingsHandler.IsLoading)
						return;
					formGen.HideItemGroup(1001);
					if ((Table1Func.Setting.ValueIntNoScaleNativeUnit == 141) || (Table1Func.Setting.ValueIntNoScaleNativeUnit == 142) || (Table1Func.Setting.ValueIntNoScaleNativeUnit == 115))
						formGen.ShowItemGroup(1001);
					
					formGen.ArangeControls();
				};

				// Changes from the user and from loads both re-run the handler. LoadingCompleted
				// covers calls skipped during a load, and the direct call sets the initial layout.
				Table1Func.Setting.SettingLoaded += shower;
				Table1Func.SelectedIndexChanged += shower;

				settingsHandler.LoadingCompleted += shower;
				shower(this, System.EventArgs.Empty);
			};
		}
		/// <summary>
		/// Same layout as table 1, but bound to the table 2 settings and tables and without the
		/// secondary injector options.
		/// </summary>
		private void AddSettingsPage_ExtraFuelTable2Settings(TreeNode treeNodeParent)
		{
			SettingsPanelPage SettingsPage = new SettingsPanelPage(GetExtraFuelPageName(2), this, "settings-tuning-main_fuel_table", 44);
			TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);

			settingsHandler["ExtraFuelTable 2 TextName"].SettingChanged += delegate (object a, System.EventArgs b)
			{
				thisNode.Tag = GetExtraFuelPageName(2);
				SettingsPage.Name = thisNode.Tag as string;
				UpdateTreeNodeName(thisNode);
			};

			// As on table 1, the controls exist only after this event fires.
			SettingsPage.CreatePageEvent += delegate (object a, System.EventArgs b)
			{
				AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
				formGen.AddGroupBox("Extra fuel table 2");
				
				
					LinkedTextBox ecuDescription = new LinkedTextBox();
					ecuDescription.Link(settingsHandler["ExtraFuelTable 2 TextName"]);
					formGen.AddOneLineItem(ecuDescription, "Description");
					
					LinkedComboBox Table1Func = new LinkedComboBox();
					Table1Func.AddOption("No function", 0);
					Table1Func.AddOption("Add % to main fuel table", 111);
					Table1Func.AddOption("Add % to main fuel table when input active", 113);
					Table1Func.AddOption("Add % to main fuel table with blending table", 141);
					Table1Func.AddOption("Multiply % to main fuel table", 112);
					Table1Func.AddOption("Multiply % to main fuel table when input active", 114);
					Table1Func.AddOption("Multiply % to main fuel table with blending table", 142);
					Table1Func.AddOption("Multiply % to lambda table", 121);
					Table1Func.AddOption("Blend Main VE table to Extra table 2 with blending table", 115);
					Table1Func.Link(settingsHandler["Fuel extra table 2 func"]);
					formGen.AddOneLineItem(Table1Func, "Extra table 2 function", "", 10);

				LinkedTableControllerDynamicTable sParkTable = CreateLinkTableHelper("Extra Fuel Table 2", formGen);
				formGen.AddTableController(sParkTable, "Extra fuel table 2", "Adjustment (%)", "X", "Y", 10);
				
				formGen.AddGroupBox("Blending");
				LinkedTableControllerDynamicTable sParkTable2 = CreateLinkTableHelper("Extra Fuel Table 2 Blend", formGen);
				formGen.AddTableController(sParkTable2, "Extra Fuel table 2 blending", "% of extra table to apply", "X", "Y", 1001);
				
				// Same rule as table 1: the blending table is shown only for 141, 142 or 115.
				EventHandler shower = delegate (object sender, System.EventArgs e)
				{
					if (settingsHandler.IsLoading)
						return;
					formGen.HideItemGroup(1001);
					if ((Table1Func.Setting.ValueIntNoScaleNativeUnit == 141) || (Table1Func.Setting.ValueIntNoScaleNativeUnit == 142) || (Table1Func.Setting.ValueIntNoScaleNativeUnit == 115))
						formGen.ShowItemGroup(1001);
					
					formGen.ArangeControls();
				};

				Table1Func.Setting.SettingLoaded += shower;
				Table1Func.SelectedIndexChanged += shower;

				settingsHandler.LoadingCompleted += shower;
				shower(this, System.EventArgs.Empty);
			};
		}
		/// <summary>
		/// Same layout as table 2, bound to the table 3 settings and tables.
		/// </summary>
		private void AddSettingsPage_ExtraFuelTable3Settings(TreeNode treeNodeParent)
		{
			SettingsPanelPage SettingsPage = new SettingsPanelPage(GetExtraFuelPageName(3), this, "settings-tuning-main_fuel_table", 45);
			TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);

			settingsHandler["ExtraFuelTable 3 TextName"].SettingChanged += delegate (object a, System.EventArgs b)
			{
				thisNode.Tag = GetExtraFuelPageName(3);
				SettingsPage.Name = thisNode.Tag as string;
				UpdateTreeNodeName(thisNode);
			};

			// As on the other pages, the controls exist only after this event fires.
			SettingsPage.CreatePageEvent += delegate (object a, System.EventArgs b)
			{
				AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
				formGen.AddGroupBox("Extra fuel table 3");
				
				
					LinkedTextBox ecuDescription = new LinkedTextBox();
					ecuDescription.Link(settingsHandler["ExtraFuelTable 3 TextName"]);
					formGen.AddOneLineItem(ecuDescription, "Description");
					
					LinkedComboBox Table1Func = new LinkedComboBox();
					Table1Func.AddOption("No function", 0);
					Table1Func.AddOption("Add % to main fuel table", 111);
					Table1Func.AddOption("Add % to main fuel table when input active", 113);
					Table1Func.AddOption("Add % to main fuel table with blending table", 141);
					Table1Func.AddOption("Multiply % to main fuel table", 112);
					Table1Func.AddOption("Multiply % to main fuel table when input active", 114);
					Table1Func.AddOption("Multiply % to main fuel table with blending table", 142);
					Table1Func.AddOption("Multiply % to lambda table", 121);
					Table1Func.AddOption("Blend Main VE table to Extra table 3 with blending table", 115);
					Table1Func.Link(settingsHandler["Fuel extra table 3 func"]);
					formGen.AddOneLineItem(Table1Func, "Extra table 3 function", "", 10);

				LinkedTableControllerDynamicTable sParkTable = CreateLinkTableHelper("Extra Fuel Table 3", formGen);
				formGen.AddTableController(sParkTable, "Extra fuel table 3", "Adjustment (%)", "X", "Y", 10);
				
				formGen.AddGroupBox("Blending");
				LinkedTableControllerDynamicTable sParkTable2 = CreateLinkTableHelper("Extra Fuel Table 3 Blend", formGen);
				formGen.AddTableController(sParkTable2, "Extra Fuel table 3 blending", "% of extra table to apply", "X", "Y", 1001);
				
				// The blending table is shown only for codes 141, 142 or 115, and is otherwise
				// hidden before the controls are rearranged.
				EventHandler shower = delegate (object sender, System.EventArgs e)
				{
					if (settingsHandler.IsLoading)
						return;
					formGen.HideItemGroup(1001);
					if ((Table1Func.Setting.ValueIntNoScaleNativeUnit == 141) || (Table1Func.Setting.ValueIntNoScaleNativeUnit == 142) || (Table1Func.Setting.ValueIntNoScaleNativeUnit == 115))
						formGen.ShowItemGroup(1001);
					
					formGen.ArangeControls();
				};

				// Re-evaluated on user selection and on setting loads, then once directly so the
				// page opens in the correct state.
				Table1Func.Setting.SettingLoaded += shower;
				Table1Func.SelectedIndexChanged += shower;

				settingsHandler.LoadingCompleted += shower;
				shower(this, System.EventArgs.Empty);
			};
		}
	}
}
