/*
 * Shows and manages the settings pages behind the tuning tree view. Selecting a node defers to
 * HandleTreeViewAfterSelect, which finds the page by name and shows it. If that page's bit in the
 * "ECU Lock Bits" list is set and the password is not confirmed, a generated lock notice is shown
 * in its place. The right-click menu changes those lock bits, imports a page's settings from
 * another file, and assigns F2–F12 keys or Shortcuts-page entries, which UpdateTreeNodeName
 * renders into the node text. OnKeyDown maps F-keys, Ctrl combinations, P and F1 to navigation,
 * ECU commands, undo/redo, log pause and help.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom;
using TelveFen;
using FenleLin;
using System.Threading;
using CaltaVex;
using FenleLin.Controls.LogPlotControl;

namespace main 
{
	public partial class Main : Form 
	{
		/// <summary>
		/// Maps a help tag, often one carrying an instance name or number, to a shared help topic
		/// by substring test. The first matching branch wins, so a more specific pattern must stay
		/// above any shorter pattern it contains. A tag that matches nothing is passed on
		/// unchanged.
		/// </summary>
		private void DropdownSelectionShowHelp(string helpTag) 
		{
			if (helpTag.Contains("input_functions-auto_transmission_gear_selector"))
				helpTag = "input_functions-auto_transmission_gear_selector_x";
			else if (helpTag.Contains("input_functions-boost_target_switch_use_table"))
				helpTag = "input_functions-boost_target_switch_use_table_x";
			else if (helpTag.Contains("input_functions-speedsensor_wheelspeed"))
				helpTag = "input_functions-speedsensor_wheelspeed_sensors";
			else if (helpTag.Contains("input_functions-timer"))
				helpTag = "input_functions-timer-start_stop_reset";
			else if (helpTag.Contains("turbo_speed_sensor"))
				helpTag = "input_functions-turbo_speed_sensor";
			else if (helpTag.Contains("input_functions-vvt_cam_pos"))
				helpTag = "input_functions-vvt_cam_pos";
			else if (helpTag.Contains("input_functions-angle_logger"))
				helpTag = "input_functions-angle_logger";
			else if (helpTag.Contains("input_functions-pulse_output"))
				helpTag = "input_functions-pulse_output_x_trigger_input";
			else if (helpTag.Contains("input_functions-actuator"))
				helpTag = "input_functions-actuator_x_target_state";
			else if (helpTag.Contains("input_functions-nitrous_stage"))
				helpTag = "input_functions-nitrous_stage_x_activate";
			else if (helpTag.Contains("input_functions-rpm_limit,_use_secondary_mode"))
				helpTag = "input_functions-rpm_limit_use_secondary_mode";			
			else if (helpTag.Contains("input_functions-rpm_limit,_use_secondary_limit_rpm"))
				helpTag = "input_functions-rpm_limit_use_secondary_limit_rpm";
			else if (helpTag.Contains("input_functions-extra_fuel_") && helpTag.Contains("table_activation_switch"))
				helpTag = "input_functions-extra_fuel_x_table_activation_switch";
			else if (helpTag.Contains("input_functions-extra_ignition_") && helpTag.Contains("table_activation_switch"))
				helpTag = "input_functions-extra_ignition_x_table_activation_switch";
			else if (helpTag.Contains("input_functions-auto_transmission,_enable_wot_rpm_shift"))
				helpTag = "input_functions-auto_transmission_enable_wot_rpm_shift";
			else if (helpTag.Contains("input_functions-auto_transmission,_switch_to_2nd_shift_table"))
				helpTag = "input_functions-auto_transmission_switch_to_2nd_shift_table";
			else if (helpTag.Contains("input_functions-counter_"))
				helpTag = "input_functions-counters";
			else if (helpTag.Contains("input_functions-cruise_control,_abort"))
				helpTag = "input_functions-cruise_control_abort";
			else if (helpTag.Contains("input_functions-cruise_control,_accelerate"))
				helpTag = "input_functions-cruise_control_accelerate";
			else if (helpTag.Contains("input_functions-cruise_control,_decelerate"))
				helpTag = "input_functions-cruise_control_decelerate";			
			else if (helpTag.Contains("input_functions-cruise_control,_resume"))
				helpTag = "input_functions-cruise_control_resume";
			else if (helpTag.Contains("input_functions-cruise_control,_set"))
				helpTag = "input_functions-cruise_control_set";
			else if (helpTag.Contains("input_functions-cruise_control,_enable_switch"))
				helpTag = "input_functions-cruise_control_enable_switch";
			else if (helpTag.Contains("input_functions-launch_control_switch,_enable_stage"))
				helpTag = "input_functions-launch_control_switch_enable_stage_x";
			else if (helpTag.Contains("input_functions-logging,_reset_and_start_new_file"))
				helpTag = "input_functions-logging_reset_and_start_new_file";
			else if (helpTag.Contains("input_functions-logging,_run"))
				helpTag = "input_functions-logging_run";
			else if (helpTag.Contains("input_functions-rpm_limit,_enable_gp_limiter_"))
				helpTag = "input_functions-rpm_limit_enable_gp_limiter";
			else if (helpTag.Contains("input_functions-user_pid_"))
				helpTag = "input_functions-user_pid_enable_control";
			else if (helpTag.Contains("input_functions-external_lambda_1,_error"))
				helpTag = "input_functions-external_lambda_error";
			else if (helpTag.Contains("input_functions-external_lambda_2,_error"))
				helpTag = "input_functions-external_lambda_error";
			else if (helpTag.Contains("input_functions-external_lambda_1,_valid"))
				helpTag = "input_functions-external_lambda_valid";
			else if (helpTag.Contains("input_functions-external_lambda_2,_valid"))
				helpTag = "input_functions-external_lambda_valid";
			else if (helpTag.Contains("input_functions-pwm_input_frequency+duty"))
				helpTag = "input_functions-pwm_input_frequency_duty";
			else if (helpTag.Contains("input_functions-trigger,_home+cam_dual_sensor,_cam_sensor"))
				helpTag = "input_functions-trigger_dual_cam_plus_home_and_cam_sensor";
			else if (helpTag.Contains("input_functions-direct_ecu_output_control_"))
				helpTag = "input_functions-direct_ecu_output_control";
			else if (helpTag.Contains("input_functions-sent_protocol_input_"))
				helpTag = "input_functions-sent_protocol_input";
			else if (helpTag.Contains("input_functions-user_cut_table_"))
				helpTag = "input_functions-user_cut_table_enable";
			else if (helpTag.Contains("input_functions-fan_+_electric_waterpump_override_input"))
				helpTag = "input_functions-fan_and_electric_waterpump_override_input";
			else if (helpTag.Contains("input_functions-speed_limit_") && !helpTag.Contains("input_functions-speed_limit_reset"))
				helpTag = "input_functions-speed_limit_enable_or_set";
			else if (helpTag.Contains("input_functions-tachometer,_show_monitor_value_"))
				helpTag = "input_functions-tachometer_show_monitor_value";
			else if (helpTag.Contains("input_functions-tripmeter,_reset"))
				helpTag = "input_functions-tripmeter_reset";
			else if (helpTag.Contains("input_functions-wheel_setup,_use_setup_"))
				helpTag = "input_functions-wheel_setup_use_setup_x_when_active";
			else if (helpTag.Contains("input_functions-pwm_input_"))
				helpTag = "input_functions-pwm_input_frequency_duty";
			else if (helpTag.Contains("input_functions-can,_disable_tx"))
				helpTag = "input_functions-disable_all_tx";
			else if (helpTag.Contains("input_functions-virtual_fuel_tank_reset_level_or_reset_fuel_used"))
				helpTag = "input_functions-virtual_fuel_tank_reset_level";
			else if (helpTag.Contains("input_functions-advanced_warning_system,_enable_cut"))
				helpTag = "input_functions-advanced_warning_system_enable_cut";
			else if (helpTag.Contains("input_functions-advanced_warning_system,_enable"))
				helpTag = "input_functions-advanced_warning_system_enable";
			else if (helpTag.Contains("input_functions-egt_power_cut,_enable"))
				helpTag = "input_functions-egt_power_cut_enable";
			else if (helpTag.Contains("input_functions-lean_power_cut,_enable"))
				helpTag = "input_functions-lean_power_cut_enable";
			else if (helpTag.Contains("input_functions-trigger,_trigger_sensor"))
				helpTag = "input_functions-trigger_trigger_sensor";
			else if (helpTag.Contains("output_functions-user_frequency_or_duty"))
				helpTag = "output_functions-user_frequency_or_duty_x";
			else if (helpTag.Contains("output_functions-e-throttle_motor"))
				helpTag = "output_functions-ethrottle_motor";

			Debug.WriteLine("helptag: " + helpTag);

			// An empty tag opens nothing. Otherwise the topic file "<tag>.html" is opened from the
			// help provider's namespace.
			if(helpTag.Length >= 1)
				Help.ShowHelp(this, helpProvider.HelpNamespace, HelpNavigator.Topic, helpTag + ".html");
		}

		/// <summary>
		/// Stores how the selection happened, so a keyboard move does not steal focus from the tree
		/// later. The page switch is then queued with BeginInvoke, so it runs after this event
		/// handler returns.
		/// </summary>
		private void TreeView1AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			lastTreeView1Action = e.Action;
			this.BeginInvoke((MethodInvoker)(() =>
			{
				// When the queued call runs, it reads the tree's current SelectedNode, not e.Node.
				// Only nodes whose Tag is a string open a page.
				if (e.Node != null && e.Node.TreeView.SelectedNode != null && e.Node.TreeView.SelectedNode.Tag != null && e.Node.TreeView.SelectedNode.Tag is string)
					HandleTreeViewAfterSelect(e.Node.TreeView.SelectedNode.Tag as string);
			}));
		}

		/// <summary>
		/// Returns -1 when no page matches. GetPageLockState reports -1 as unlocked, and
		/// SetPageLockState ignores it.
		/// </summary>
		private int getLockIDForTreeViewTag(string name)
		{
			SettingsPanelPage pageFromName = getSettingsPanelPageFromName(name);
			if (pageFromName != null)
				return pageFromName.PageLockID;
			else
				return -1;
		}

		/// <summary>
		/// Returns the first page in settingsPanelList whose Name or Tag equals pageName. Pages
		/// with a null Name are skipped even if their Tag matches, and a null pageName returns
		/// null.
		/// </summary>
		public SettingsPanelPage getSettingsPanelPageFromName(string pageName)
		{
			if (pageName == null)
				return null;

			foreach (SettingsPanelPage page in settingsPanelList)
			{
				if (page.Name != null)
				{
					if (page.Name == pageName || (string)page.Tag == pageName)
					{
						return page;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Lock IDs 0–1023 map onto 64 list entries of 16 bits each. For example, ID 37 reads entry
		/// 37/16 = 2, bit 37%16 = 5. The result is false when the ECU lock feature is off or the ID
		/// is out of range.
		/// </summary>
		public bool GetPageLockState(int pageLockID)
		{
			if (!activteECULock)
				return false;
			if (0 > pageLockID)
				return false;
			if (pageLockID >= 1024)
				return false;

			int bitNum = (pageLockID % 16);
			int byteNum = (pageLockID / 16);

			if ((settingsHandler["ECU Lock Bits"].GetList().ValueIntNoScaleNativeUnit(byteNum) & (1 << bitNum)) != 0)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Does a read-modify-write of a single 16-bit entry, so the other pages' bits are kept.
		/// For example, entry value 0x0001 with ID 3 locked becomes 0x0009. Unlike
		/// GetPageLockState, it does not check activteECULock.
		/// </summary>
		private void SetPageLockState(int pageLockID, bool lockState)
		{
			if (0 > pageLockID)
				return;
			if (pageLockID >= 1024)
				return;

			int bitNum = (pageLockID % 16);
			int byteNum = (pageLockID / 16);

			int value = settingsHandler["ECU Lock Bits"].GetList().ValueIntNoScaleNativeUnit(byteNum);

			if (lockState)
				value |= (1 << bitNum);
			else
				value &= ~(1<<bitNum);

			settingsHandler["ECU Lock Bits"].GetList().SetValueIntNoScaleNativeUnit(byteNum, value);
		}

		/// <summary>
		/// Builds a new context menu on each right-click, and only when the ECU lock feature is
		/// active. The shortcut items therefore also depend on that flag. Lock and unlock items
		/// appear only on the main tree, and only when a lock password is set.
		/// </summary>
		private void TreeView1NodeMouseClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
		{
			if (!activteECULock)
				return;
			if (e.Button == MouseButtons.Right)
			{
				ContextMenuStrip strip = new ContextMenuStrip();
				if (settingsHandler["ECU Lock Password"].ValueString != "" && (string)e.Node.TreeView.Tag == "Main Tree")
				{
					ToolStripMenuItem lockMItem = new ToolStripMenuItem("Lock");
					lockMItem.Image = FenleLin.Properties.Resources.Lock_16;
					lockMItem.Click += delegate
					 {
						 // Marks every node that GetAllNodes returns for the clicked node. Nodes
						 // without a matching page yield -1 and are ignored by SetPageLockState.
						 List<TreeNode> subNodes = ECUStatic.GetAllNodes(e.Node);
						 foreach (TreeNode node in subNodes)
						 {
							 int lockid = getLockIDForTreeViewTag(node.Name);
							 SetPageLockState(lockid, true);
						 }
						 UpdateTreeViewNames();
						 // Selecting the first node and then the clicked one forces a real
						 // selection change. AfterSelect then fires and the page is shown again
						 // with its new lock state.
						 e.Node.TreeView.SelectedNode = e.Node.TreeView.Nodes[0];
						 e.Node.TreeView.SelectedNode = e.Node;
					 };
					strip.Items.Add(lockMItem);

					ToolStripMenuItem lockRemoveMItem = new ToolStripMenuItem("Remove Lock");
					lockRemoveMItem.Image = FenleLin.Properties.Resources.Unlock_16;
					lockRemoveMItem.Click += delegate
					 {
						 // Setting a lock needs no password, but removing one must pass
						 // ConfirmPasswordProtection first.
						 if (ConfirmPasswordProtection())
						 {
							 List<TreeNode> subNodes = ECUStatic.GetAllNodes(e.Node);
							 foreach (TreeNode node in subNodes)
							 {
								 int lockid = getLockIDForTreeViewTag(node.Name);
								 SetPageLockState(lockid, false);
							 }
							 UpdateTreeViewNames();
							 e.Node.TreeView.SelectedNode = e.Node.TreeView.Nodes[0];
							 e.Node.TreeView.SelectedNode = e.Node;
						 }
					 };
					strip.Items.Add(lockRemoveMItem);
				}

				if ((string)e.Node.TreeView.Tag == "Main Tree")
				{
					ToolStripMenuItem LoadTreeToolStripMenuItem;
					LoadTreeToolStripMenuItem = new ToolStripMenuItem("Load page/pages from another file...");
					LoadTreeToolStripMenuItem.Image = FenleLin.Properties.Resources.Open_Folder_16;
					LoadTreeToolStripMenuItem.Click += new System.EventHandler(LoadTreeFromFile_Click);
					strip.Items.Add(LoadTreeToolStripMenuItem);
				}

				// Only leaf nodes, which stand for single pages, get keyboard shortcuts.
				if (e.Node.Nodes.Count == 0)
				{
					ToolStripMenuItem setKeyBoardShortcut = new ToolStripMenuItem("Set Keyboard Shortcut");
					setKeyBoardShortcut.Image = FenleLin.Properties.Resources.Pin_2_16;

					bool thisNodeHasShortCut = false;
					Keys thisNodeExistingShortcutKey = Keys.None;

					// Offers F2 to F12, which is 11 keys, and ticks the key already mapped to this
					// node's tag.
					for (int i = 2; i <= 12; i++)
					{
						string keyString = "F" + i.ToString();
						ToolStripMenuItem keyBoardShortcutList = new ToolStripMenuItem(keyString);

						string valueString = "";
						if (settingsPageFKeysShortCutList.TryGetValue(KeyFromString(keyString), out valueString))
						{
							if (valueString == e.Node.Tag.ToString())
							{
								keyBoardShortcutList.Checked = true;
								thisNodeHasShortCut = true;
								thisNodeExistingShortcutKey = KeyFromString(keyString);
							}
						}

						// keyString is declared inside the loop, so each handler keeps its own
						// key. The handler removes the key's previous page and this node's old key
						// before adding. This keeps one page per key and one key per page, and
						// avoids a duplicate-key error from Add.
						keyBoardShortcutList.Click += delegate
					 {
						 settingsPageFKeysShortCutList.Remove(KeyFromString(keyString));
						 if (thisNodeHasShortCut)
							 settingsPageFKeysShortCutList.Remove(thisNodeExistingShortcutKey);

						 settingsPageFKeysShortCutList.Add(KeyFromString(keyString), e.Node.Tag.ToString());
						 UpdateTreeViewNames();
					 };

						setKeyBoardShortcut.DropDownItems.Add(keyBoardShortcutList);
					}

					if (thisNodeHasShortCut)
					{
						ToolStripMenuItem removeShortcutKey = new ToolStripMenuItem("Remove shortcut");
						removeShortcutKey.Image = FenleLin.Properties.Resources.unpin_2_16;
						removeShortcutKey.Click += delegate
						 {
							 settingsPageFKeysShortCutList.Remove(thisNodeExistingShortcutKey);
							 UpdateTreeViewNames();
						 };
						setKeyBoardShortcut.DropDownItems.Add(removeShortcutKey);
					}

					strip.Items.Add(setKeyBoardShortcut);
				}

				// Toggles the leaf's tag in the Shortcuts-page list. The menu shows "remove" when
				// the tag is already listed and "add" otherwise.
				if (e.Node.Nodes.Count == 0)
				{
					string thisTag = e.Node.Tag as string;

					if (settingsPageTabShortCutList.Contains(thisTag))
					{
						ToolStripMenuItem removeShortcut = new ToolStripMenuItem("Remove from Shortcuts page");
						removeShortcut.Image = FenleLin.Properties.Resources.unpin_2_16;
						removeShortcut.Click += delegate
						 {
							 Console.WriteLine("remove tag: " + thisTag.ToString());
							 settingsPageTabShortCutList.Remove(thisTag);
							 UpdateShortcutsTreeView();
						 };
						strip.Items.Add(removeShortcut);
					}
					else
					{
						ToolStripMenuItem addShortCut = new ToolStripMenuItem("Add to Shortcuts page");
						addShortCut.Image = FenleLin.Properties.Resources.Pin_2_16;
						addShortCut.Click += delegate
						{
							Console.WriteLine("add tag: " + thisTag.ToString());
							settingsPageTabShortCutList.Add(thisTag);
							UpdateShortcutsTreeView();
						};
						strip.Items.Add(addShortCut);
					}
				}

				strip.Show(e.Node.TreeView, e.X, e.Y);
			}
		}

		/// <summary>
		/// Gathers the setting names from every page under the selected node and passes them to the
		/// import dialog, so only those settings are offered for loading.
		/// </summary>
		private void LoadTreeFromFile_Click(object sender, EventArgs e)
		{
			if (treeView_ECUTuning.SelectedNode == null)
				return;

			List<TreeNode> subNodes = ECUStatic.GetAllNodes(treeView_ECUTuning.SelectedNode);
			List<string> settingsToShowInList = new List<string>();

			foreach (TreeNode subNode in subNodes)
			{
				// A node whose tag matches no page gets a null page here, which
				// FindAllSettingsOnPage turns into an empty list.
				SettingsPanelPage page = getSettingsPanelPageFromName(subNode.Tag.ToString());
				settingsToShowInList.AddRange(FindAllSettingsOnPage(page));
			}

			bool ok = settingsHandler.ImportNamedSettingsFromFileWithDialog(settingsToShowInList);
		}

		/// <summary>
		/// Lists the names of the settings bound to a page's controls, plus its extra settings. A
		/// page that is not yet created is created first, because its controls exist only
		/// afterwards. Names can repeat if two controls share a setting.
		/// </summary>
		private List<string> FindAllSettingsOnPage(SettingsPanelPage settingsPanelPage)
		{
			List<string> foundSettingNames = new List<string>();

			if (settingsPanelPage == null)
				return foundSettingNames;

			if (!settingsPanelPage.IsCreated)
			{
				settingsPanelPage.SendCreatePageEvent();
			}

			if (settingsPanelPage.FormGenerator == null)
			{
				return foundSettingNames;
			}


			foreach (SettingGUIBase setGui in settingsPanelPage.FormGenerator.SetGUIList)
			{
				foreach (Control ctrl in setGui.ControlList)
				{
					// Types are compared exactly, so controls of a derived type are not collected.
					if (ctrl.GetType() == typeof(LinkedCheckBox))
					{
						LinkedCheckBox linkedCheckBox = ctrl as LinkedCheckBox;
						foundSettingNames.Add(linkedCheckBox.Setting.Name);
					}
					else if (ctrl.GetType() == typeof(FenleLin.ECUGuiCtrl.LinkedComboBox))
					{
						FenleLin.ECUGuiCtrl.LinkedComboBox linkedCombo = ctrl as FenleLin.ECUGuiCtrl.LinkedComboBox;
						foundSettingNames.Add(linkedCombo.Setting.Name);
					}
					else if (ctrl.GetType() == typeof(LinkedTextBox))
					{
						LinkedTextBox linkedTxtBox = ctrl as LinkedTextBox;
						foundSettingNames.Add(linkedTxtBox.Setting.Name);
					}
					else if (ctrl.GetType() == typeof(LinkedNumericTextBox))
					{
						LinkedNumericTextBox linkedTxtBox = ctrl as LinkedNumericTextBox;
						foundSettingNames.Add(linkedTxtBox.Setting.Name);
					}
					else if (ctrl.GetType() == typeof(FenleLin.ECUGuiCtrl.LinkedRTSelectControl))
					{
						FenleLin.ECUGuiCtrl.LinkedRTSelectControl linkedRTSelect = ctrl as FenleLin.ECUGuiCtrl.LinkedRTSelectControl;
						foundSettingNames.Add(linkedRTSelect.Setting.Name);
					}
					else if (ctrl.GetType() == typeof(FenleLin.ECUGuiCtrl.LinkedOutputSelectControl))
					{
						FenleLin.ECUGuiCtrl.LinkedOutputSelectControl linkedRTSelect = ctrl as FenleLin.ECUGuiCtrl.LinkedOutputSelectControl;
						foundSettingNames.Add(linkedRTSelect.Setting.Name);
					}
					else if(ctrl.GetType() == typeof(FenleLin.ECUGuiCtrl.LinkedTableControllerDynamicTable))
					{
						FenleLin.ECUGuiCtrl.LinkedTableControllerDynamicTable linkedTableCtrl = ctrl as FenleLin.ECUGuiCtrl.LinkedTableControllerDynamicTable;
						foundSettingNames.Add(linkedTableCtrl.DynamicTableSetting.Name);
					}
					else if (ctrl.GetType() == typeof(FenleLin.ECUGuiCtrl.LinkedTableController))
					{
						// A table controller can contribute up to eight settings: the data table,
						// the interpolate mode, and the data source, values and size of each axis.
						// Any of these that are null are skipped.
						FenleLin.ECUGuiCtrl.LinkedTableController linkedTableCtrl = ctrl as FenleLin.ECUGuiCtrl.LinkedTableController;

						if(linkedTableCtrl.DataTableSettObj != null)
							foundSettingNames.Add(linkedTableCtrl.DataTableSettObj.Name);

						if (linkedTableCtrl.InterpolateModeSettObj != null)
							foundSettingNames.Add(linkedTableCtrl.InterpolateModeSettObj.Name);

						if (linkedTableCtrl.XAxisDataSourceSettObj != null)
							foundSettingNames.Add(linkedTableCtrl.XAxisDataSourceSettObj.Name);
						
						if (linkedTableCtrl.XAxisSettObj != null)
							foundSettingNames.Add(linkedTableCtrl.XAxisSettObj.Name);

						if (linkedTableCtrl.XAxisSizeSettObj != null)
							foundSettingNames.Add(linkedTableCtrl.XAxisSizeSettObj.Name);

						if (linkedTableCtrl.YAxisDataSourceSettObj != null)
							foundSettingNames.Add(linkedTableCtrl.YAxisDataSourceSettObj.Name);

						if (linkedTableCtrl.YAxisSettObj != null)
							foundSettingNames.Add(linkedTableCtrl.YAxisSettObj.Name);

						if (linkedTableCtrl.YAxisSizeSettObj != null)
							foundSettingNames.Add(linkedTableCtrl.YAxisSizeSettObj.Name);
					}
				}
			}

			foreach (ECUSetting set in settingsPanelPage.ExtraECUSettingsList)
			{
				foundSettingNames.Add(set.Name);
			}

			return foundSettingNames;
		}


		/// <summary>
		/// The TryParse result is ignored, so a string that does not parse returns default(Keys),
		/// which is Keys.None.
		/// </summary>
		private Keys KeyFromString(string str)
		{
			Keys key;
			Enum.TryParse(str, out key);
			return key;
		}

		/// <summary>
		/// This will make sure that all settings pages has been created, it will take a while and be async loading everything.
		/// </summary>
		public void CreateAllSettingsPages()
		{
			foreach (SettingsPanelPage page in settingsPanelList)
			{
				if (!page.IsCreated)
				{
					page.SendCreatePageEvent();
				}
			}
		}

		/// <summary>
		/// Shows the first page whose Name equals the key. Unlike getSettingsPanelPageFromName, it
		/// does not match on Tag. The tag is recorded even when no page matches.
		/// </summary>
		private void HandleTreeViewAfterSelect(string keyToSelect)
		{
			LastSelectedTreeViewNodeTag = keyToSelect;
			foreach (SettingsPanelPage page in settingsPanelList)
			{
				if (page.Name == keyToSelect)
				{
					SettingsPanelPage pageToShow = page;


					// A locked page is replaced by a newly built lock notice unless the password
					// is confirmed. The prompt therefore appears on each visit to a locked page.
					if (activteECULock)
					{
						if (GetPageLockState(pageToShow.PageLockID))
						{
							if (!ConfirmPasswordProtection())
							{
								pageToShow = CreateLockInfoPage();
							}
						}
					}

					panelSettingsContainer.Controls.Clear();

					if (!pageToShow.IsCreated)
					{
						pageToShow.SendCreatePageEvent();
					}

					pageToShow.Visible = true;
					gradientRubrikControl_mainRubrik.Text = pageToShow.DisplayName;
					gradientRubrikControl_mainRubrik.Invalidate();

					// Pages without their own help item fall back to the introduction topic, so
					// the help icon is always visible.
					if (pageToShow.HelpItemName.Length >= 1)
					{
						helpID = pageToShow.HelpItemName;
						pictureHelp.Visible = true;
						System.Diagnostics.Debug.WriteLine("Help available: " + helpID.ToString());
					}
					else
					{
						helpID = "fenlelin_introduction";
						pictureHelp.Visible = true;
						System.Diagnostics.Debug.WriteLine("Help NOT available, defaulting: " + helpID.ToString());
					}

					panelSettingsContainer.Controls.Add(pageToShow);
					// Setting FirstShown before ArangeControls makes the generator recalculate its
					// column layout for the container it was just added to.
					if (pageToShow.FormGenerator != null)
					{
						//Enforce a column update.
						pageToShow.FormGenerator.FirstShown = true;
						pageToShow.FormGenerator.ArangeControls();
					}

					//Keep a handle on the current settings panel page
					currentSettingsPage = pageToShow;

					//Select id the new page has a custom RT tab selected.
					SelectRTTabByName(pageToShow.AutoSelectRTTABName);

					UpdateExpandPanelSize();

					// After keyboard navigation the focus is left on the tree, so arrow keys keep
					// moving through pages.
					if (pageToShow.FocusCtrl != null && lastTreeView1Action != TreeViewAction.ByKeyboard)
					{
						pageToShow.FocusCtrl.Focus();
					}

					break;
				}
			}
		}

		/// <summary>
		/// Selects the live-data tab with the given name, or the first tab when none matches,
		/// including a null or empty name.
		/// </summary>
		private void SelectRTTabByName(string name)
		{
			foreach (TabPage page in fenleLinTabControl2.TabPages)
			{
				if (page.Name == name)
				{
					fenleLinTabControl2.SelectedTab = page;
					return;
				}
			}

			fenleLinTabControl2.SelectTab(0);
		}

		/// <summary>
		/// Builds a placeholder page that names the lock's dealer. It offers a password unlock and
		/// a full reset through AskToResetPassword, and is laid out once before it is returned.
		/// </summary>
		private SettingsPanelPage CreateLockInfoPage()
		{
			SettingsPanelPage lockInfoTemplatePage = new SettingsPanelPage("LOCKED", this);
			AutoFormGenerator autoFormGenerator = new AutoFormGenerator(lockInfoTemplatePage);

			autoFormGenerator.AddGroupBox("THIS PAGE IS LOCKED");

			Label label = new Label();
			label.Text = "This page has been locked by the tuner. The settings on this page can only be viewed or modified after entering the correct password.\n\rPlease contact the tuner for the password, FenleLin can not remove the password protection.\n\r\n\rThis lock is set by: " + settingsHandler["ECU Lock Dealer"].ValueString + "\n\r";
			label.AutoSize = true;
			autoFormGenerator.AddOneLineItem(label);

			FormGenButton unlockButton = new FormGenButton();
			unlockButton.Visible = false;
			unlockButton.BackColor = Color.Transparent;
			unlockButton.Text = "Unlock with the password...";
			unlockButton.Width = 200;
			autoFormGenerator.AddOneLineItem(unlockButton);


			unlockButton.Click += (sender, e) =>
			{
				if (ConfirmPasswordProtection())
				{
					// After the password is accepted, the same deselect-then-reselect step reloads
					// the real page in place of this notice.
					TreeNode selectedNode = treeView_ECUTuning.SelectedNode;
					treeView_ECUTuning.SelectedNode = treeView_ECUTuning.Nodes[0];
					treeView_ECUTuning.SelectedNode = selectedNode;
				}
			};

			autoFormGenerator.AddGroupBox("RESET SETTINGS AND REMOVE THE LOCK");

			Label label2 = new Label();
			label2.Text = "If the password can't be obtained, the only way to access this page is to reset all it's settings to the default values..\n\rPLEASE NOT THAT THIS WILL RESET THE TUNE AND ALL THE SETTINGS HAS TO BE RE-TUNED.";
			label2.AutoSize = true;
			autoFormGenerator.AddOneLineItem(label2);

			FormGenButton resetButton = new FormGenButton();
			resetButton.Visible = false;
			resetButton.BackColor = Color.Transparent;
			resetButton.Text = "Reset the ECU (ALL settings) to default and remove all locks..";
			resetButton.Width = 360;
			autoFormGenerator.AddOneLineItem(resetButton);


			resetButton.Click += (sender, e) =>
			{
				AskToResetPassword();
			};

			autoFormGenerator.ArangeControls();
			return lockInfoTemplatePage;
		}

		/// <summary>
		/// Searches depth-first and does not stop at a match. If several nodes carry the tag, the
		/// last one visited ends up selected.
		/// </summary>
		private void SelectNodeShortcut(KeyEventArgs e, KeyValuePair<Keys, string> shortCutPair, TreeNode node)
		{
			if (node == null)
				return;

			if (node.Tag != null)
			{
				if (node.Tag.Equals(shortCutPair.Value))
				{
					treeView_ECUTuning.SelectedNode = node;
					e.Handled = true;
				}
			}

			foreach (TreeNode subNode in node.Nodes)
			{
				SelectNodeShortcut(e, shortCutPair, subNode);
			}
		}

		/// <summary>
		/// Releasing any key while the start timer runs disarms it and sends command 0x0FE8 once.
		/// This ends the sequence armed by Ctrl+Shift+S.
		/// </summary>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (startCmdSendTimer.Enabled)
			{
				startCmdSendTimer.Enabled = false;
				AddGeneralECUCommand(0x0FE8, 0, 0);
			}
			base.OnKeyUp(e);
		}

		/// <summary>
		/// Each shortcut is tested on its own rather than as an else-if chain, so one key event can
		/// trigger several checks before base handling.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				treeView_ECUTuning.Focus();
			}

			if (e.KeyCode == Keys.P)
			{
				// Only a LinkedTextBox or a plain TextBox counts as typing. Other input controls
				// do not block the P shortcut.
				bool typingInTextBox = this.ActiveControl != null && (this.ActiveControl.GetType() == typeof(LinkedTextBox) || this.ActiveControl.GetType() == typeof(TextBox));
				if (!typingInTextBox)
				{
					Debug.WriteLine(this.ActiveControl);
				}

				// P toggles pause of the live log only while the first tab is shown and no text box
				// has focus; following the latest data is switched off while paused.
				if (fenleLinTabControl1.SelectedIndex == 0 && !typingInTextBox)
				{
					if (!realtimeLogCtrl.DisablePauseButton)
					{
						RealtimeDataPlotLogHandler data = realtimeLogCtrl.LogDataHandler as RealtimeDataPlotLogHandler;
						// The new pause state is the inverse of the current one. Following the
						// latest data is switched off before the freeze-frame update and SetPause.
						bool freezeData = !data.pause_;


						realtimeLogCtrl.FollowLatestData = !freezeData;

						realtimeLogCtrl.UpdateFreezeFrameData();
						realtimeLogCtrl.LogDataHandler.SetPause(freezeData);
					}
				}
			}

			// An F-key is compared against every stored mapping, and the matching page tag is
			// searched for through all top-level trees.
			foreach (KeyValuePair<Keys, string> shortCutPair in settingsPageFKeysShortCutList)
			{
				if (e.KeyCode == shortCutPair.Key)
				{
					foreach (TreeNode node in treeView_ECUTuning.Nodes)
					{
						SelectNodeShortcut(e, shortCutPair, node);
					}
				}
			}

			if (e.Control && e.KeyCode == Keys.K)
			{
				// Ctrl+K sends command 0x13EC only while the ECU connection is online. Offline,
				// the key is left unhandled.
				if (ecuComOnline)
				{
					AddGeneralECUCommand(0x13EC, 0, 0);
					e.Handled = true;
				}
			}

			if (e.Control && e.KeyCode == Keys.Z)
			{
				UndoCommand();
				e.Handled = true;
			}

			if (e.Control && e.KeyCode == Keys.R)
			{
				RedoCommand();
				e.Handled = true;
			}

			if (e.Control && e.KeyCode == Keys.Space)
			{
				realtimeLogCtrl.MarkCurrentRTData();
				tuneMarkerHandler.MarkCurrentRTData(realtimeDataHandler);
			}

			// Ctrl+Shift+S arms startCmdSendTimer with starterMsgCount 100, if keyboard start is
			// enabled. OnKeyUp disarms it when any key is released.
			if (e.Control && e.Shift && e.KeyCode == Keys.S && EnableKeyboardStartShortcut)
			{
				startCmdSendTimer.Enabled = true;
				starterMsgCount = 100;

				e.Handled = true;
			}

			// F1 opens the current page's help topic, or the table of contents when helpID is
			// empty.
			if (e.KeyCode == Keys.F1)
			{
				if (helpID.Length >= 1)
					Help.ShowHelp(this, helpProvider.HelpNamespace, HelpNavigator.Topic, helpID + ".html");
				else
					Help.ShowHelp(this, helpProvider.HelpNamespace, HelpNavigator.TableOfContents);
			}

			base.OnKeyDown(e);
		}


		/// <summary>
		/// Clears every page's difference flag and paints each page node and its ancestors white.
		/// </summary>
		public void UpdateTreeNodeColors_ClearAll()
		{
			TreeView1_AutoEndUpdateSet();


			foreach (SettingsPanelPage page in settingsPanelList)
			{
				page.compare_HasDifferences = false;
				SetNodeColorReverseRecursive(page.MyTreeNode, Color.White);
			}
		}
		/// <summary>
		/// Only paints yellow and never resets to white. Highlights stay until
		/// UpdateTreeNodeColors_ClearAll runs.
		/// </summary>
		public void UpdateTreeNodeColors()
		{
			TreeView1_AutoEndUpdateSet();

			foreach (SettingsPanelPage page in settingsPanelList)
			{
				if (page.compare_HasDifferences)
				{
					SetNodeColorReverseRecursive(page.MyTreeNode, Color.Yellow);
				}
			}
		}

		/// <summary>
		/// Walks up to the root, so a page with differences also highlights every group above it.
		/// </summary>
		private void SetNodeColorReverseRecursive(TreeNode node, Color color)
		{
			if (node != null)
			{
				node.ForeColor = color;
				if (node.Parent != null)
					SetNodeColorReverseRecursive(node.Parent, color);
			}
		}

		/// <summary>
		/// Tag holds the node's plain name, copied from Text on first use. The text is rebuilt from
		/// Tag each time, so decorations do not pile up. For example, tag "Fuel" mapped to F5 on a
		/// locked page gives "[L]Fuel (F5)".
		/// </summary>
		private void UpdateTreeNodeName(TreeNode treeNode)
		{
			if (treeNode.Tag == null)
				treeNode.Tag = treeNode.Text;

			TreeView1_AutoEndUpdateSet();

			treeNode.Text = treeNode.Tag as string;

			foreach (KeyValuePair<Keys, string> shortCutPair in settingsPageFKeysShortCutList)
			{
				if (shortCutPair.Value.Equals((string)treeNode.Tag))
				{
					treeNode.Text = (string)treeNode.Tag + " (" + shortCutPair.Key.ToString() + ")";
					break;
				}
			}

			if (GetPageLockState(((getLockIDForTreeViewTag(treeNode.Tag as string)))))
				treeNode.Text = "[L]" + treeNode.Text;
		}
	}
}
