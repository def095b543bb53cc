/*
 * Builds several pages of the settings form by creating setting controls, binding each one to an
 * entry of the owner form's SettingsHandler, and adding it to a SettingsLayout on a DataPanel.
 * Each builder class gets its page and owner form through public fields, which must be set before
 * its EventHandler-shaped build method runs. The build method puts the layout and key combo boxes
 * on a small state object. It then attaches one EventHandler to those combos' SettingLoaded and
 * selection-committed events and to the handler's LoadingCompleted event, and calls it once
 * directly. Several updater classes show or hide layout groups, or refresh texts, and return early
 * while the handler reports IsLoading. A struct state machine opens a log plot window and
 * completes when that window's log load finishes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using FenleLin.ECUCom.ECUSetting;
using CaltaVex;

public sealed partial class SettingsForm2 : Form
{
	private sealed partial class ControlNameUpdater
	{
		/// <summary>
		/// Uses 1-based indices: element 0 of the first group gets the key for 1, and element 15
		/// gets the key for 16. The same applies to the 12 extra rows. UpdateTexts follows each
		/// assignment so the shown text matches the new name. The lists must hold at least 16 and
		/// 12 entries, or indexing throws.
		/// </summary>
		internal void OnLoadedRefreshNames(object e, EventArgs p)
		{
			for (int i = 0; i < 16; i++)
			{
				this.FirstGroupControls[i].NameString = this.Names.Owner.BuildSettingKey(i + 1);
				this.FirstGroupControls[i].UpdateTexts();
			}
			for (int j = 0; j < 12; j++)
			{
				this.OneLineRowsExtra[j].NameString = this.Names.Owner.BuildEnabledKey(j + 1);
				this.OneLineRowsExtra[j].UpdateTexts();
			}
		}
	}

	/// <summary>
	/// Handler that moves the selection in the owner's navigation tree, reaching the tree through
	/// Host.Context.Owner.
	/// </summary>
	private sealed class TreeNodeSelector
	{
		public TreeNode TargetNode;

		public SettingsForm2.SettingNameFilter Host;

		internal void OnNodeSelected(object e, EventArgs p)
		{
			// With a null TargetNode the current tree selection is left as it is.
			if (this.TargetNode != null)
			{
				this.Host.Context.Owner.navigationTree.SelectedNode = this.TargetNode;
			}
		}
	}

	/// <summary>
	/// Builds one channel's settings page and keeps its caption current. Every field must be
	/// assigned before either handler is raised.
	/// </summary>
	private sealed class ChannelPanelBuilder
	{
		public DataPanel ParentPage;

		public SettingsForm2 OwnerForm;

		public int ChannelIndex;

		public ControllerId ECUType;

		/// <summary>
		/// Prepended to the setting keys built in OnPanelOpened. The pressure-type key and the
		/// average-selector key are built without it.
		/// </summary>
		public string KeyPrefix;

		/// <summary>
		/// Renames the page with the label BuildPdmLabel produces for this channel and ECU type, so
		/// the caption follows the bound value.
		/// </summary>
		internal void OnValueChanged(object e, EventArgs p)
		{
			this.ParentPage.Rename(this.OwnerForm.BuildPdmLabel(this.ChannelIndex, this.ECUType));
		}

		/// <summary>
		/// Most keys follow one pattern: KeyPrefix, a shared looked-up segment, ChannelIndex as
		/// decimal text, then a per-setting suffix. For channel 3 that is prefix, segment, "3" and
		/// the suffix. The CellHandler keeps the layout and the combos whose changes must update
		/// the page.
		/// </summary>
		internal void OnPanelOpened(object e, EventArgs p)
		{
			SettingsForm2.CellHandler handler = new SettingsForm2.CellHandler();
			handler.Owner = this;
			handler.Builder = new SettingsLayout(this.ParentPage);
			// The group title is a looked-up string with the channel number appended as text.
			handler.Builder.AddGroup(StringLookup.GetString(-766364252) + this.ChannelIndex.ToString(), false, false);
			SettingComboBox2 lowPressCombo = new SettingComboBox2();
			lowPressCombo.AddItem(StringLookup.GetString(-766160180), 0, null);
			lowPressCombo.AddItem(StringLookup.GetString(-766300574), 1, null);
			lowPressCombo.BindSetting(this.OwnerForm.SettingsHandler[this.KeyPrefix + StringLookup.GetString(-766364084) + this.ChannelIndex.ToString() + StringLookup.GetString(-766299450)]);
			handler.Builder.AddOneLineControl(lowPressCombo, StringLookup.GetString(-766300574), string.Empty, new Control[0]);
			// The pressure-type text box and the next combo are added only for MAINECU, so other
			// ECU types get a shorter list of rows.
			if (this.ECUType == ControllerId.MAINECU)
			{
				SettingTextBox pressTypeBox = new SettingTextBox();
				pressTypeBox.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766364067) + this.ChannelIndex.ToString()]);
				handler.Builder.AddOneLineControl(pressTypeBox, StringLookup.GetString(-766071907), string.Empty, new Control[0]);
			}
			if (this.ECUType == ControllerId.MAINECU)
			{
				SettingComboBox2 ignOnCombo = new SettingComboBox2();
				ignOnCombo.AddItem(StringLookup.GetString(-766367939), 0, null);
				ignOnCombo.AddItem(StringLookup.GetString(-766367799), 1, null);
				ignOnCombo.BindSetting(this.OwnerForm.SettingsHandler[this.KeyPrefix + StringLookup.GetString(-766364084) + this.ChannelIndex.ToString() + StringLookup.GetString(-766367803)]);
				handler.Builder.AddOneLineControl(ignOnCombo, StringLookup.GetString(-766367792), string.Empty, new Control[0]);
			}
			SettingComboBox2 devEnableCombo = new SettingComboBox2();
			devEnableCombo.AddItem(StringLookup.GetString(-765987668), 0, null);
			devEnableCombo.AddItem(StringLookup.GetString(-766364060), 1, null);
			devEnableCombo.BindSetting(this.OwnerForm.SettingsHandler[this.KeyPrefix + StringLookup.GetString(-766364084) + this.ChannelIndex.ToString() + StringLookup.GetString(-766364045)]);
			handler.Builder.AddOneLineControl(devEnableCombo, StringLookup.GetString(-766364156), string.Empty, new Control[0]);
			EcuSettingInput devInput = new EcuSettingInput();
			// Hex mode makes this input show and accept its value in hexadecimal.
			devInput.SetHexMode(true);
			devInput.Bind(this.OwnerForm.SettingsHandler[this.KeyPrefix + StringLookup.GetString(-766364084) + this.ChannelIndex.ToString() + StringLookup.GetString(-766367762)]);
			handler.Builder.AddOneLineControl(devInput, StringLookup.GetString(-766367749), string.Empty, new Control[0]);
			SettingComboBox2 deviationCombo = new SettingComboBox2();
			deviationCombo.AddItem(StringLookup.GetString(-766366793), 0, null);
			deviationCombo.AddItem(StringLookup.GetString(-766366629), 1, null);
			deviationCombo.BindSetting(this.OwnerForm.SettingsHandler[this.KeyPrefix + StringLookup.GetString(-766364084) + this.ChannelIndex.ToString() + StringLookup.GetString(-766366612)]);
			handler.Builder.AddOneLineControl(deviationCombo, StringLookup.GetString(-766366595), string.Empty, new Control[0]);
			// Setting, Setting2 and Settings live on the handler rather than in locals because
			// they are the controls whose events are wired to OnCellsChanged at the end. Setting
			// offers values 1 to 6, and 7 and 8 only for MAINECU.
			handler.Setting = new SettingComboBox2();
			handler.Setting.AddItem(StringLookup.GetString(-766083571), 1, null);
			handler.Setting.AddItem(StringLookup.GetString(-766295616), 2, null);
			handler.Setting.AddItem(StringLookup.GetString(-766300408), 3, null);
			handler.Setting.AddItem(StringLookup.GetString(-766300416), 4, null);
			handler.Setting.AddItem(StringLookup.GetString(-766300392), 5, null);
			handler.Setting.AddItem(StringLookup.GetString(-766300400), 6, null);
			if (this.ECUType == ControllerId.MAINECU)
			{
				handler.Setting.AddItem(StringLookup.GetString(-766300376), 7, null);
				handler.Setting.AddItem(StringLookup.GetString(-766300384), 8, null);
			}
			handler.Setting.BindSetting(this.OwnerForm.SettingsHandler[this.KeyPrefix + StringLookup.GetString(-766364084) + this.ChannelIndex.ToString() + StringLookup.GetString(-766364114)]);
			handler.Builder.AddOneLineControl(handler.Setting, StringLookup.GetString(-766364112), string.Empty, new Control[0]);
			// Item order is not value order: 5, 4, 0, 1, 2, 3, 6, then for MAINECU 133, 132, 128
			// to 131, 134 and 100, followed by per-channel entries.
			handler.Setting2 = new SettingComboBox2();
			handler.Setting2.AddItem(StringLookup.GetString(-766367374), 5, null);
			handler.Setting2.AddItem(StringLookup.GetString(-766367476), 4, null);
			handler.Setting2.AddItem(StringLookup.GetString(-766367482), 0, null);
			handler.Setting2.AddItem(StringLookup.GetString(-766367471), 1, null);
			handler.Setting2.AddItem(StringLookup.GetString(-766367444), 2, null);
			handler.Setting2.AddItem(StringLookup.GetString(-766363939), 3, null);
			handler.Setting2.AddItem(StringLookup.GetString(-766363927), 6, null);
			if (this.ECUType == ControllerId.MAINECU)
			{
				handler.Setting2.AddItem(StringLookup.GetString(-766363931), 133, null);
				handler.Setting2.AddItem(StringLookup.GetString(-766364026), 132, null);
				handler.Setting2.AddItem(StringLookup.GetString(-766363993), 128, null);
				handler.Setting2.AddItem(StringLookup.GetString(-766363815), 129, null);
				handler.Setting2.AddItem(StringLookup.GetString(-766363781), 130, null);
				handler.Setting2.AddItem(StringLookup.GetString(-766363875), 131, null);
				handler.Setting2.AddItem(StringLookup.GetString(-766363856), 134, null);
				handler.Setting2.AddItem(StringLookup.GetString(-766363693), 100, null);
				// Adds 200 + i for each channel 1 to 10 except this one. ChannelIndex 4 gets 201,
				// 202, 203 and 205 to 210, which is nine items. A ChannelIndex outside 1 to 10
				// gets all ten.
				for (int i = 1; i <= 10; i++)
				{
					if (this.ChannelIndex != i)
					{
						handler.Setting2.AddItem(string.Format(StringLookup.GetString(-766363660), i), 200 + i, null);
					}
				}
			}
			handler.Setting2.BindSetting(this.OwnerForm.SettingsHandler[this.KeyPrefix + StringLookup.GetString(-766364084) + this.ChannelIndex.ToString() + StringLookup.GetString(-766276232)]);
			handler.Builder.AddOneLineControl(handler.Setting2, StringLookup.GetString(-766363743), string.Empty, new Control[0]);
			if (this.ECUType == ControllerId.MAINECU)
			{
				// Uses the form's RealtimeData and tag 10000, a tag no other row here uses. Unlike
				// the per-zone selectors, its SelectionMode is not set.
				ChannelSelector averageSelector = new ChannelSelector(this.OwnerForm.RealtimeData);
				averageSelector.Bind(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766364084) + this.ChannelIndex.ToString() + StringLookup.GetString(-766363724)]);
				handler.Builder.CreateOneLineControl(averageSelector, StringLookup.GetString(-766363578), string.Empty, 10000, new Control[0]);
			}
			handler.Settings = new List<SettingComboBox2>();
			// MAINECU gets 8 zones and other types get 6. Zones 7 and 8 therefore exist only for
			// MAINECU.
			int num = (this.ECUType == ControllerId.MAINECU) ? 8 : 6;
			for (int j = 1; j <= num; j++)
			{
				handler.Builder.AddGroup(StringLookup.GetString(-766363539) + j.ToString(), 1, false, false);
				SettingComboBox2 zoneCombo = new SettingComboBox2();
				zoneCombo.AddItem(StringLookup.GetString(-766363521), 0, null);
				zoneCombo.AddItem(StringLookup.GetString(-766363619), 1, null);
				// The option list shrinks as j grows. Zones 1 to 6 get all fourteen values, 0 to 5
				// and 10 to 15. Zone 7 gets 0 to 3, 10 and 11. Zone 8 gets 0, 1, 10 and 11.
				if (j <= 7)
				{
					zoneCombo.AddItem(StringLookup.GetString(-766363587), 2, null);
					zoneCombo.AddItem(StringLookup.GetString(-766363428), 3, null);
				}
				if (j <= 6)
				{
					zoneCombo.AddItem(StringLookup.GetString(-766363395), 4, null);
					zoneCombo.AddItem(StringLookup.GetString(-766363492), 5, null);
				}
				zoneCombo.AddItem(StringLookup.GetString(-766363459), 10, null);
				zoneCombo.AddItem(StringLookup.GetString(-766363298), 11, null);
				if (j <= 6)
				{
					zoneCombo.AddItem(StringLookup.GetString(-766363279), 12, null);
					zoneCombo.AddItem(StringLookup.GetString(-766363373), 13, null);
					zoneCombo.AddItem(StringLookup.GetString(-766363337), 14, null);
					zoneCombo.AddItem(StringLookup.GetString(-766363159), 15, null);
				}
				// Zone keys add a second looked-up segment and the zone number j after the
				// channel, so zone 2 of channel 3 reads prefix, segment, "3", zone segment, "2",
				// suffix.
				zoneCombo.BindSetting(this.OwnerForm.SettingsHandler[this.KeyPrefix + StringLookup.GetString(-766364084) + this.ChannelIndex.ToString() + StringLookup.GetString(-766034436) + j.ToString() + StringLookup.GetString(-766366397)]);
				// Tags are derived from the zone number. For zone 3 the combo gets 300, the
				// max-pressure input 301, and the selector and the three inputs after it all share
				// 302.
				handler.Builder.CreateOneLineControl(zoneCombo, StringLookup.GetString(-766366380), string.Empty, 100 * j, new Control[0]);
				// Only the zone combos go into Settings, since those are the only per-zone
				// controls whose changes are wired to OnCellsChanged.
				handler.Settings.Add(zoneCombo);
				EcuSettingInput maxPressInput = new EcuSettingInput();
				maxPressInput.Bind(this.OwnerForm.SettingsHandler[this.KeyPrefix + StringLookup.GetString(-766364084) + this.ChannelIndex.ToString() + StringLookup.GetString(-766034436) + j.ToString() + StringLookup.GetString(-766363251)]);
				handler.Builder.CreateOneLineControl(maxPressInput, StringLookup.GetString(-766200107), string.Empty, 100 * j + 1, new Control[0]);
				ChannelSelector maxPressSelector = new ChannelSelector(this.OwnerForm.RealtimeData);
				// The per-zone selector gets this ECU type as its SelectionMode, which the
				// channel-average selector above does not.
				maxPressSelector.SelectionMode = this.ECUType;
				maxPressSelector.Bind(this.OwnerForm.SettingsHandler[this.KeyPrefix + StringLookup.GetString(-766364084) + this.ChannelIndex.ToString() + StringLookup.GetString(-766034436) + j.ToString() + StringLookup.GetString(-766363233)]);
				handler.Builder.CreateOneLineControl(maxPressSelector, StringLookup.GetString(-766299319), string.Empty, 100 * j + 2, new Control[0]);
				EcuSettingInput startTimeInput = new EcuSettingInput();
				startTimeInput.Bind(this.OwnerForm.SettingsHandler[this.KeyPrefix + StringLookup.GetString(-766364084) + this.ChannelIndex.ToString() + StringLookup.GetString(-766034436) + j.ToString() + StringLookup.GetString(-766366442)]);
				handler.Builder.CreateOneLineControl(startTimeInput, StringLookup.GetString(-766366425), StringLookup.GetString(-766363230), 100 * j + 2, new Control[0]);
				EcuSettingInput maxPressTimeInput = new EcuSettingInput();
				maxPressTimeInput.Bind(this.OwnerForm.SettingsHandler[this.KeyPrefix + StringLookup.GetString(-766364084) + this.ChannelIndex.ToString() + StringLookup.GetString(-766034436) + j.ToString() + StringLookup.GetString(-766366224)]);
				handler.Builder.CreateOneLineControl(maxPressTimeInput, StringLookup.GetString(-766366321), string.Empty, 100 * j + 2, new Control[0]);
				EcuSettingInput bufferInput = new EcuSettingInput();
				bufferInput.Bind(this.OwnerForm.SettingsHandler[this.KeyPrefix + StringLookup.GetString(-766364084) + this.ChannelIndex.ToString() + StringLookup.GetString(-766034436) + j.ToString() + StringLookup.GetString(-766366320)]);
				handler.Builder.CreateOneLineControl(bufferInput, StringLookup.GetString(-766366290), string.Empty, 100 * j + 2, new Control[0]);
			}
			// One delegate is subscribed to every source that can change the page: loaded and
			// committed events of Setting, Setting2 and each zone combo, plus the handler's
			// LoadingCompleted. It is then invoked once with the owner form, so the first layout
			// reflects the current values without waiting for an event.
			EventHandler eventHandler = new EventHandler(handler.OnCellsChanged);
			handler.Setting.GetSetting().SettingLoaded += eventHandler;
			handler.Setting.AddSelectionCommitted(eventHandler);
			handler.Setting2.GetSetting().SettingLoaded += eventHandler;
			handler.Setting2.AddSelectionCommitted(eventHandler);
			foreach (SettingComboBox2 combo in handler.Settings)
			{
				combo.GetSetting().SettingLoaded += eventHandler;
				combo.AddSelectionCommitted(eventHandler);
			}
			this.OwnerForm.SettingsHandler.LoadingCompleted += eventHandler;
			eventHandler(this.OwnerForm, System.EventArgs.Empty);
		}
	}

	/// <summary>
	/// Holds the layout and the two combos whose values control groups 100 and 101.
	/// </summary>
	private sealed class FormLoadContext
	{
		public SettingsLayout Layout;

		public SettingComboBox2 FirstSetting;

		public SettingComboBox2 SecondSetting;

		public SettingsForm2.FormLoadHandler Host;

		/// <summary>
		/// Returns at once while the settings handler is loading. Both groups are hidden first so a
		/// stale state never lingers, then each is shown by its own test. Value 1 in the first
		/// combo shows 100 and value 0 in the second shows 101, so both, either or neither may end
		/// up visible. Relayout runs last to reposition the rows.
		/// </summary>
		internal void OnSettingLoaded(object e, EventArgs p)
		{
			if (this.Host.Host.SettingsHandler.IsLoading)
			{
				return;
			}
			this.Layout.HideGroup(100);
			this.Layout.HideGroup(101);
			if (this.FirstSetting.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				this.Layout.ShowGroup(100);
			}
			if (this.SecondSetting.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				this.Layout.ShowGroup(101);
			}
			this.Layout.Relayout();
		}
	}

	private sealed class ModeSettingsUpdater
	{
		public SettingsLayout Layout;

		public SettingComboBox2 Setting;

		public SettingsForm2.ModeHost Host;

		/// <summary>
		/// Skipped while loading. Group 1001 is hidden, then shown again only when the raw value is
		/// 141, 142 or 115, and any other value leaves it hidden.
		/// </summary>
		internal void OnModeLoaded(object e, EventArgs p)
		{
			if (this.Host.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			this.Layout.HideGroup(1001);
			if (this.Setting.GetSetting().ValueIntNoScaleNativeUnit == 141 || this.Setting.GetSetting().ValueIntNoScaleNativeUnit == 142 || this.Setting.GetSetting().ValueIntNoScaleNativeUnit == 115)
			{
				this.Layout.ShowGroup(1001);
			}
			this.Layout.Relayout();
		}
	}

	private sealed class LabelVisibilityUpdater
	{
		public List<Label> Labels;

		public List<EcuSettingInput> ValueBoxes;

		public List<SettingComboBox2> ValueSettings;

		public SettingsForm2.DataHost DataHost;

		/// <summary>
		/// While not loading, sets label i to the ValueString of the key formed from a looked-up
		/// string plus i + 1, read for DataHost.Channel. Label 0 shows entry 1 and label 19 shows
		/// entry 20, so Labels needs at least 20 entries.
		/// </summary>
		internal void OnTextRefresh(object e, EventArgs p)
		{
			if (!this.DataHost.Owner.SettingsHandler.IsLoading)
			{
				for (int i = 0; i < 20; i++)
				{
					int num = i + 1;
					this.Labels[i].Text = this.DataHost.Owner.SettingsHandler[StringLookup.GetString(-766351735) + num.ToString(), this.DataHost.Channel].ValueString;
				}
			}
		}

		/// <summary>
		/// Each value box is shown only while the combo at the same index has a nonzero raw value.
		/// The loop length comes from ValueSettings, so ValueBoxes must be at least as long.
		/// </summary>
		internal void OnVisibilityRefresh(object e, EventArgs p)
		{
			if (this.DataHost.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			for (int i = 0; i < this.ValueSettings.Count; i++)
			{
				this.ValueBoxes[i].Visible = (this.ValueSettings[i].GetSetting().ValueIntNoScaleNativeUnit != 0);
			}
		}
	}

	private sealed class ContextMenuBuilder
	{
		public DataPanel Page;

		public SettingsForm2 OwnerForm;

		/// <summary>
		/// Builds a group with two transparent buttons. The first sizes to its text, and the second
		/// has a fixed width of 140. Click handlers are attached after each button is added, and
		/// Relayout runs once both are in.
		/// </summary>
		internal void OnBuildMenu(object e, EventArgs p)
		{
			SettingsLayout layout = new SettingsLayout(this.Page);
			layout.AddGroup(StringLookup.GetString(-766443211), false, false);
			AutoSizeButton learnButton = new AutoSizeButton();
			learnButton.Visible = true;
			learnButton.BackColor = Color.Transparent;
			learnButton.Text = StringLookup.GetString(-766443045);
			learnButton.AutoSize = true;
			layout.AddOneLineControl(learnButton, string.Empty, string.Empty, new Control[0]);
			learnButton.Click += this.OnFirstItemClick;
			AutoSizeButton zeroButton = new AutoSizeButton();
			zeroButton.Visible = true;
			zeroButton.BackColor = Color.Transparent;
			zeroButton.Text = StringLookup.GetString(-766443009);
			zeroButton.Width = 140;
			layout.AddOneLineControl(zeroButton, string.Empty, string.Empty, new Control[0]);
			zeroButton.Click += this.OnSecondItemClick;
			layout.Relayout();
		}

		/// <summary>
		/// Does nothing unless the owner form's polling is active. Otherwise it queues command 0x45
		/// for MAINECU with zero arguments and no callback.
		/// </summary>
		internal void OnFirstItemClick(object e, EventArgs p)
		{
			if (!this.OwnerForm.PollingActive)
			{
				return;
			}
			this.OwnerForm.QueueCommandWithMask(ControllerId.MAINECU, 0x45, 0, 0, null);
		}

		/// <summary>
		/// Same guard as the first button. It queues command 71 for MAINECU.
		/// </summary>
		internal void OnSecondItemClick(object e, EventArgs p)
		{
			if (!this.OwnerForm.PollingActive)
			{
				return;
			}
			this.OwnerForm.QueueCommandWithMask(ControllerId.MAINECU, 71, 0, 0, null);
		}
	}

	private sealed class ItemPanelBuilder
	{
		public DataPanel Page;

		public SettingsForm2 OwnerForm;

		public int Index;

		/// <summary>
		/// Renames the page with the label BuildCylinderLabel produces for this index.
		/// </summary>
		internal void OnIndexValueChanged(object e, EventArgs p)
		{
			this.Page.Rename(this.OwnerForm.BuildCylinderLabel(this.Index));
		}

		/// <summary>
		/// Keys here start with a looked-up string followed by Index as text. The count combo
		/// offers 3 to 16, and its value feeds ApplyRange.
		/// </summary>
		internal void OnBuildItemPanel(object e, EventArgs p)
		{
			SettingsForm2.PanelState state = new SettingsForm2.PanelState();
			state.Holder = this;
			state.RangeOutput = new SettingsLayout(this.Page);
			state.RangeOutput.AddGroup(StringLookup.GetString(-766429200), false, false);
			SettingTextBox pressTypeBox = new SettingTextBox();
			pressTypeBox.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766429284) + this.Index.ToString() + StringLookup.GetString(-766299592)]);
			state.RangeOutput.AddOneLineControl(pressTypeBox, StringLookup.GetString(-766071907), string.Empty, new Control[0]);
			state.CountSetting = new SettingComboBox2();
			state.CountSetting.AddItem(StringLookup.GetString(-766300408), 3, null);
			state.CountSetting.AddItem(StringLookup.GetString(-766300416), 4, null);
			state.CountSetting.AddItem(StringLookup.GetString(-766300392), 5, null);
			state.CountSetting.AddItem(StringLookup.GetString(-766300400), 6, null);
			state.CountSetting.AddItem(StringLookup.GetString(-766300376), 7, null);
			state.CountSetting.AddItem(StringLookup.GetString(-766300384), 8, null);
			state.CountSetting.AddItem(StringLookup.GetString(-766300360), 9, null);
			state.CountSetting.AddItem(StringLookup.GetString(-766300368), 10, null);
			state.CountSetting.AddItem(StringLookup.GetString(-766071628), 11, null);
			state.CountSetting.AddItem(StringLookup.GetString(-766300215), 12, null);
			state.CountSetting.AddItem(StringLookup.GetString(-766300222), 13, null);
			state.CountSetting.AddItem(StringLookup.GetString(-766300197), 14, null);
			state.CountSetting.AddItem(StringLookup.GetString(-766300204), 15, null);
			state.CountSetting.AddItem(StringLookup.GetString(-766300179), 16, null);
			state.CountSetting.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766429284) + this.Index.ToString() + StringLookup.GetString(-766429678)]);
			state.RangeOutput.AddOneLineControl(state.CountSetting, StringLookup.GetString(-766429277), string.Empty, new Control[0]);
			EcuSettingInput integrationInput = new EcuSettingInput();
			integrationInput.Bind(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766429284) + this.Index.ToString() + StringLookup.GetString(-766271498)]);
			state.RangeOutput.AddOneLineControl(integrationInput, StringLookup.GetString(-766429112), StringLookup.GetString(-766087857), new Control[0]);
			// Only the page with Index 3 gets the extra group of 16 position boxes. Their keys are
			// a looked-up string plus 1 to 16, without Index, and their tags are 101 to 116.
			if (this.Index == 3)
			{
				state.RangeOutput.AddGroup(StringLookup.GetString(-766429103), false, false);
				for (int i = 1; i <= 16; i++)
				{
					SettingTextBox positionBox = new SettingTextBox();
					positionBox.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766429063) + i.ToString()]);
					state.RangeOutput.CreateOneLineControl(positionBox, StringLookup.GetString(-766429177) + i.ToString() + StringLookup.GetString(-766429165), string.Empty, 100 + i, new Control[0]);
				}
			}
			state.RangeOutput.AddGroup(StringLookup.GetString(-766429137), false, false);
			// Each of the 16 rows combines an input, bound to the per-row key, with a capture
			// button. Its tag is 100 + j, so row 5 is tagged 105. On the Index 3 page these tags
			// repeat those of the position boxes.
			for (int j = 1; j <= 16; j++)
			{
				// A new ItemHandler per row gives each button its own key. A single shared object
				// would leave every button acting on the last row's key.
				SettingsForm2.ItemHandler itemHandler = new SettingsForm2.ItemHandler();
				itemHandler.Host = state;
				int num = 100 + j;
				itemHandler.SettingKey = StringLookup.GetString(-766429284) + this.Index.ToString() + StringLookup.GetString(-766429122) + j.ToString();
				AutoSizeButton captureButton = new AutoSizeButton();
				captureButton.BackColor = Color.Transparent;
				captureButton.Text = StringLookup.GetString(-766428978);
				captureButton.Width = 140;
				captureButton.Height = 22;
				captureButton.Click += new EventHandler(itemHandler.OnIndexChanged);
				EcuSettingInput peakTimeInput = new EcuSettingInput();
				peakTimeInput.Bind(this.OwnerForm.SettingsHandler[itemHandler.SettingKey]);
				itemHandler.Host.RangeOutput.CreateOneLineControl(peakTimeInput, StringLookup.GetString(-766428952) + j.ToString() + StringLookup.GetString(-766206463), StringLookup.GetString(-766205634), num, new Control[]
				{
					captureButton
				});
			}
			// ApplyRange is wired to the count combo and to LoadingCompleted, then run once so the
			// initial rows match the stored count.
			EventHandler eventHandler = new EventHandler(state.ApplyRange);
			state.CountSetting.GetSetting().SettingLoaded += eventHandler;
			state.CountSetting.AddSelectionCommitted(eventHandler);
			this.OwnerForm.SettingsHandler.LoadingCompleted += eventHandler;
			eventHandler(this.OwnerForm, System.EventArgs.Empty);
		}
	}

	/// <summary>
	/// State machine that opens a log plot window and waits for its log to load, driven through
	/// AsyncTaskMethodBuilder.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	private struct AsyncLoadState : IAsyncStateMachine
	{
		/// <summary>
		/// 0 means waiting on pendingAwaiter, -1 means resumed, and -2 means finished. Any value
		/// other than 0 starts the work from the beginning.
		/// </summary>
		public int StateIndex;

		public AsyncTaskMethodBuilder Builder;

		public SettingsForm2 Owner;

		public string WindowTitle;

		public bool ReadOnly;

		private TaskAwaiter pendingAwaiter;

		/// <summary>
		/// On the first pass it creates and shows the window and starts OpenLogAsync. If that task
		/// is still running, it stores state 0 and the awaiter and returns, and the builder calls
		/// MoveNext again on completion. GetResult rethrows any failure of the task, which the
		/// catch hands to SetException.
		/// </summary>
		void IAsyncStateMachine.MoveNext()
		{
			try
			{
				TaskAwaiter taskAwaiter;
				if (this.StateIndex != 0)
				{
					// The token source goes to the window, and only its token is passed to
					// OpenLogAsync.
					CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
					CancellationToken token = cancellationTokenSource.Token;
					LogPlotForm cursControlForm = new LogPlotForm(this.Owner.RealtimeData, this.Owner.SettingsHandler, this.Owner, cancellationTokenSource);
					cursControlForm.SavedSettings = SettingsForm2.Logger;
					cursControlForm.LogFilePath = this.WindowTitle;
					cursControlForm.Logger = this.Owner.DefaultTheme;
					cursControlForm.Channels = this.Owner.DataSet;
					cursControlForm.SetLoadingSaved(this.ReadOnly);
					cursControlForm.Show();
					cursControlForm.BringToFront();
					// Registering the window and its FormClosed handler lets the owner track open
					// child windows.
					this.Owner.ChildWindows.Add(cursControlForm);
					cursControlForm.FormClosed += this.Owner.OnChildFormClosed;
					taskAwaiter = cursControlForm.OpenLogAsync(token).GetAwaiter();
					if (!taskAwaiter.IsCompleted)
					{
						this.StateIndex = 0;
						// The awaiter is saved before AwaitUnsafeOnCompleted, because the builder
						// resumes from a boxed copy of this struct and needs the field already
						// set.
						this.pendingAwaiter = taskAwaiter;
						this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, AsyncLoadState>(ref taskAwaiter, ref this);
						return;
					}
				}
				else
				{
					taskAwaiter = this.pendingAwaiter;
					// The field is cleared once read, so the finished state machine holds no
					// awaiter.
					this.pendingAwaiter = default(TaskAwaiter);
					this.StateIndex = -1;
				}
				taskAwaiter.GetResult();
			}
			catch (Exception exception)
			{
				this.StateIndex = -2;
				this.Builder.SetException(exception);
				return;
			}
			this.StateIndex = -2;
			this.Builder.SetResult();
		}

		/// <summary>
		/// Forwards to the builder, which keeps the boxed state machine it resumes later.
		/// </summary>
		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine e)
		{
			this.Builder.SetStateMachine(e);
		}
	}

	private sealed class LoadContext
	{
		public DataPanel Page;

		public SettingsForm2 OwnerForm;

		/// <summary>
		/// Builds a page with an input, a three-value combo (0, 1, 2) and a test-mode input tagged
		/// 2. OnValueChanged is wired to the combo and to LoadingCompleted, then called once so the
		/// page starts in step with the stored value.
		/// </summary>
		internal void OnBuildSettingsPanel(object e, EventArgs p)
		{
			SettingsForm2.SettingPanelState panelState = new SettingsForm2.SettingPanelState();
			panelState.State = this;
			panelState.Layout = new SettingsLayout(this.Page);
			panelState.Layout.AddGroup(StringLookup.GetString(-766321961), false, false);
			EcuSettingInput enableInput = new EcuSettingInput();
			enableInput.Bind(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766321936)]);
			panelState.Layout.AddOneLineControl(enableInput, StringLookup.GetString(-766345992), StringLookup.GetString(-766087857), new Control[0]);
			panelState.Layout.AddGroup(StringLookup.GetString(-766346099), false, false);
			panelState.ValueControl = new SettingComboBox2();
			panelState.ValueControl.AddItem(StringLookup.GetString(-766301270), 0, null);
			panelState.ValueControl.AddItem(StringLookup.GetString(-766322023), 1, null);
			panelState.ValueControl.AddItem(StringLookup.GetString(-766322000), 2, null);
			panelState.ValueControl.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766321833)]);
			panelState.Layout.AddOneLineControl(panelState.ValueControl, StringLookup.GetString(-766345899), string.Empty, new Control[0]);
			EcuSettingInput testModeInput = new EcuSettingInput();
			testModeInput.Bind(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766321908)]);
			panelState.Layout.CreateOneLineControl(testModeInput, StringLookup.GetString(-766345651), StringLookup.GetString(-766018744), 2, new Control[0]);
			EventHandler eventHandler = new EventHandler(panelState.OnValueChanged);
			panelState.ValueControl.GetSetting().SettingLoaded += eventHandler;
			panelState.ValueControl.AddSelectionCommitted(eventHandler);
			this.OwnerForm.SettingsHandler.LoadingCompleted += eventHandler;
			eventHandler(this.OwnerForm, System.EventArgs.Empty);
		}
	}

	private sealed class DisplayPanelBuilder
	{
		public DataPanel Page;

		public SettingsForm2 Owner;

		public ControllerId ECUType;

		/// <summary>
		/// Keys here are looked up together with ECUType. The three inputs all share tag 1.
		/// OnLoaded is wired only to LoadingCompleted, not to the filter combo's events, and is
		/// also called once right away.
		/// </summary>
		internal void OnBuildDisplayPanel(object e, EventArgs p)
		{
			SettingsForm2.BoundPanel boundPanel = new SettingsForm2.BoundPanel();
			boundPanel.Host = this;
			SettingsLayout layout = new SettingsLayout(this.Page);
			boundPanel.Layout = layout;
			boundPanel.Layout.AddGroup(StringLookup.GetString(-766346481), false, false);
			SettingComboBox2 filterCombo = new SettingComboBox2();
			filterCombo.AddItem(StringLookup.GetString(-766346475), 0, null);
			filterCombo.AddItem(StringLookup.GetString(-766346436), 1, null);
			filterCombo.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766346300), this.ECUType]);
			layout.AddOneLineControl(filterCombo, StringLookup.GetString(-766346260), string.Empty, new Control[0]);
			EcuSettingInput stepInput = new EcuSettingInput();
			stepInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766346357), this.ECUType]);
			layout.CreateOneLineControl(stepInput, StringLookup.GetString(-766346349), StringLookup.GetString(-766087857), 1, new Control[0]);
			EcuSettingInput hiPassInput = new EcuSettingInput();
			hiPassInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766346320), this.ECUType]);
			layout.CreateOneLineControl(hiPassInput, StringLookup.GetString(-766346160), StringLookup.GetString(-766087857), 1, new Control[0]);
			EcuSettingInput hiPassIInput = new EcuSettingInput();
			hiPassIInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766346117), this.ECUType]);
			layout.CreateOneLineControl(hiPassIInput, StringLookup.GetString(-766346212), StringLookup.GetString(-766087857), 1, new Control[0]);
			EventHandler eventHandler = new EventHandler(boundPanel.OnLoaded);
			this.Owner.SettingsHandler.LoadingCompleted += eventHandler;
			eventHandler(this.Owner, System.EventArgs.Empty);
		}
	}

	private sealed partial class CommandArgs
	{
		public DataPanel Connection;

		public string Key;

		public ControllerId ECUType;

		public SettingsForm2 Owner;

		public string Name;

		public int Index;
	}
}
