/*
 * Several nested helper classes build settings pages on a DataPanel host and keep them in step
 * with named settings held by the form's SettingsHandler. Each page builder binds combo boxes and
 * inputs to settings. It then registers a refresh or apply handler on selection commits,
 * SettingLoaded and LoadingCompleted, and calls that handler once so the page starts out matching
 * the current values. Each layout handler hides its numbered groups and then shows the ones the
 * current values select. All of them skip this while the handler reports loading, and all of them
 * finish with Relayout. Smaller pieces hold a press-and-hold test button driving a poll timer,
 * tree node prefix matching and device version labels.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
	private sealed partial class ControlSet
	{
		/// <summary>
		/// Every conditional group is hidden first, then shown again only if its whole chain of
		/// nested conditions holds. For example, FirstSelector 1, ChannelEnable 1 and ChannelMode
		/// 255 leave groups 2 and 9 visible and 29 hidden.
		/// </summary>
		internal void RefreshDisplayItems(object sender, EventArgs e)
		{
			// During a bulk load this returns without touching the layout, so the groups keep
			// their previous visibility until a later call.
			if (Context.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			Layout.HideGroup(2);
			Layout.HideGroup(9);
			Layout.HideGroup(29);
			Layout.HideGroup(10);
			Layout.HideGroup(11);
			Layout.HideGroup(20);
			Layout.HideGroup(1020);
			Layout.HideGroup(1021);
			Layout.HideGroup(2020);
			Layout.HideGroup(2021);
			Layout.HideGroup(2030);
			// Every show below is nested under FirstSelector, so a value of 0 leaves all eleven
			// groups hidden.
			if (FirstSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				Layout.ShowGroup(2);
				if (ChannelEnableSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
				{
					Layout.ShowGroup(9);
					if (ChannelModeSetting.GetSetting().ValueIntNoScaleNativeUnit != 255)
					{
						Layout.ShowGroup(29);
					}
				}
				// FifthSelector chooses between the 20xx and 10xx variants. With FourthSelector 1,
				// FifthSelector 0 and PairAlt 1, groups 20, 1020 and 1021 are shown.
				if (FourthSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
				{
					Layout.ShowGroup(20);
					if (FifthSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
					{
						Layout.ShowGroup(2020);
					}
					else
					{
						Layout.ShowGroup(1020);
					}
					if (PairOutputSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
					{
						Layout.ShowGroup(2030);
					}
					if (PairAltSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
					{
						if (FifthSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
						{
							Layout.ShowGroup(2021);
						}
						else
						{
							Layout.ShowGroup(1021);
						}
					}
				}
			}
			// This is reached on every non-loading path, so the hide/show changes above always get
			// laid out.
			Layout.Relayout();
		}
	}

	private sealed class EcuCarrier
	{
		public DataPanel Host;

		public SettingsForm2 Form;

		/// <summary>
		/// The OutputListHandler keeps the controls the later refresh needs, such as the reference
		/// input, the placed button, the value selectors and the mode selector. Rows are added to
		/// the layout in the order they appear here.
		/// </summary>
		internal void BuildSettingsPage(object sender, EventArgs e)
		{
			OutputListHandler handler = new OutputListHandler();
			handler.EcuSource = this;
			handler.ParameterList = new SettingsLayout(Host);
			handler.ParameterList.AddGroup(StringLookup.GetString(-766379605), false, false);
			SettingComboBox2 modeCombo = new SettingComboBox2();
			modeCombo.AddItem(StringLookup.GetString(-766379599), 0, (ParameterSlot)null);
			modeCombo.AddItem(StringLookup.GetString(-766379449), 1, (ParameterSlot)null);
			modeCombo.AddItem(StringLookup.GetString(-766379411), 2, (ParameterSlot)null);
			modeCombo.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766422723)]);
			handler.ParameterList.AddOneLineControl(modeCombo, StringLookup.GetString(-766379398), string.Empty, Array.Empty<Control>());
			SettingComboBox2 countCombo = new SettingComboBox2();
			countCombo.AddItem(StringLookup.GetString(-766083571), 1, (ParameterSlot)null);
			countCombo.AddItem(StringLookup.GetString(-766295616), 2, (ParameterSlot)null);
			countCombo.AddItem(StringLookup.GetString(-766300408), 3, (ParameterSlot)null);
			countCombo.AddItem(StringLookup.GetString(-766300416), 4, (ParameterSlot)null);
			countCombo.AddItem(StringLookup.GetString(-766300392), 5, (ParameterSlot)null);
			countCombo.AddItem(StringLookup.GetString(-766300400), 6, (ParameterSlot)null);
			countCombo.AddItem(StringLookup.GetString(-766379508), 7, (ParameterSlot)null);
			countCombo.AddItem(StringLookup.GetString(-766300384), 8, (ParameterSlot)null);
			countCombo.AddItem(StringLookup.GetString(-766379480), 9, (ParameterSlot)null);
			countCombo.AddItem(StringLookup.GetString(-766300368), 10, (ParameterSlot)null);
			countCombo.AddItem(StringLookup.GetString(-766379468), 11, (ParameterSlot)null);
			countCombo.AddItem(StringLookup.GetString(-766300215), 12, (ParameterSlot)null);
			countCombo.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766095579)]);
			handler.ParameterList.AddOneLineControl(countCombo, StringLookup.GetString(-766379311), string.Empty, Array.Empty<Control>());
			// The reference input is kept on the handler rather than in a local, so
			// PositionControlBeside and RefreshOutputList can reach it after this method returns.
			handler.ReferenceControl = new EcuSettingInput();
			handler.ReferenceControl.Bind(Form.SettingsHandler[StringLookup.GetString(-766379290)]);
			handler.ParameterList.AddOneLineControl(handler.ReferenceControl, StringLookup.GetString(-766379382), StringLookup.GetString(-765994889), Array.Empty<Control>());
			handler.PlacedControl = new AutoSizeButton();
			handler.PlacedControl.BackColor = Color.Transparent;
			handler.PlacedControl.Text = StringLookup.GetString(-766379372);
			handler.PlacedControl.Width = 120;
			handler.PlacedControl.Height = 22;
			// The button goes straight into Host rather than into a layout row. Its position is
			// therefore left to PositionControlBeside, which is registered as the layout's changed
			// handler below.
			Host.Controls.Add(handler.PlacedControl);
			// EditValue writes to the same setting key that the reference input is bound to, so a
			// dialog result shows up in that input.
			handler.PlacedControl.Click += EditValue;
			handler.ParameterList.AddChangedHandler(handler.PositionControlBeside);
			EcuSettingInput offsetInput = new EcuSettingInput();
			offsetInput.Bind(Form.SettingsHandler[StringLookup.GetString(-766379330)]);
			handler.ParameterList.AddOneLineControl(offsetInput, StringLookup.GetString(-766379195), StringLookup.GetString(-766299934), Array.Empty<Control>());
			handler.ParameterList.AddGroup(StringLookup.GetString(-766379168), false, false);
			// There are twelve selectors, each with default 255. Each is bound to a setting named
			// by a fixed prefix plus a 1-based number, and its row number is i + 10. For i = 0
			// that gives suffix "1" and row 10, and i = 11 gives suffix "12" and row 21.
			handler.ValueSelectors = new SettingComboBox2[12];
			for (int i = 0; i < 12; i++)
			{
				handler.ValueSelectors[i] = new SettingComboBox2();
				handler.ValueSelectors[i].SetDefaultValue(255);
				Form.AddNumberedColumns(handler.ValueSelectors[i], 12);
				string settingName = StringLookup.GetString(-766095413) + (i + 1).ToString();
				handler.ValueSelectors[i].BindSetting(Form.SettingsHandler[settingName]);
				// The generated setting name also serves as the row's label text.
				handler.ParameterList.CreateOneLineControl(handler.ValueSelectors[i], settingName, string.Empty, i + 10, Array.Empty<Control>());
			}
			handler.ParameterList.AddGroup(StringLookup.GetString(-766379149), false, false);
			handler.ModeSelector = new SettingComboBox2();
			handler.ModeSelector.AddItem(StringLookup.GetString(-766379258), 0, (ParameterSlot)null);
			// The mode selector offers only the values 0 and 172.
			handler.ModeSelector.AddItem(StringLookup.GetString(-766379232), 172, (ParameterSlot)null);
			handler.ModeSelector.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766379064)]);
			handler.ParameterList.AddOneLineControl(handler.ModeSelector, StringLookup.GetString(-766379056), string.Empty, Array.Empty<Control>());
			Label noteLabel = new Label();
			noteLabel.ForeColor = Color.White;
			noteLabel.AutoSize = true;
			noteLabel.Text = StringLookup.GetString(-766379009);
			// The note label takes number 100, and the input loop below numbers its rows 100 + i,
			// so the first input also uses 100 and the last uses 111.
			handler.ParameterList.CreateOneLineControl(noteLabel, string.Empty, string.Empty, 100, Array.Empty<Control>());
			for (int i = 0; i < 12; i++)
			{
				int number = i + 1;
				EcuSettingInput input = new EcuSettingInput();
				input.Bind(Form.SettingsHandler[StringLookup.GetString(-766378925) + number.ToString()]);
				handler.ParameterList.CreateOneLineControl(input, StringLookup.GetString(-766414484) + number.ToString() + StringLookup.GetString(-766378905), string.Empty, 100 + i, Array.Empty<Control>());
			}
			// The one refresh delegate is attached to the count combo and the mode selector, both
			// by commit and by SettingLoaded, and to LoadingCompleted. The initial call brings the
			// page in line with values already loaded.
			EventHandler refresh = handler.RefreshOutputList;
			countCombo.AddSelectionCommitted(refresh);
			Form.SettingsHandler[StringLookup.GetString(-766095579)].SettingLoaded += refresh;
			handler.ModeSelector.AddSelectionCommitted(refresh);
			handler.ModeSelector.GetSetting().SettingLoaded += refresh;
			Form.SettingsHandler.LoadingCompleted += refresh;
			refresh(Form, EventArgs.Empty);
		}

		/// <summary>
		/// The dialog is seeded with the setting's MaxVal. On OK the result is stored as a double
		/// and SendLoadedEvent is raised so SettingLoaded listeners update. Any other result leaves
		/// the setting unchanged.
		/// </summary>
		internal void EditValue(object sender, EventArgs e)
		{
			CapacityDialog dialog = new CapacityDialog(Form.SettingsHandler[StringLookup.GetString(-766379290)].MaxVal);
			if (DialogShadowHelper.ShowShadowedDialog(dialog, null, 15, 0.5, 2, null, true) == DialogResult.OK)
			{
				Form.SettingsHandler[StringLookup.GetString(-766379290)].ValueDouble = dialog.Result;
				Form.SettingsHandler[StringLookup.GetString(-766379290)].SendLoadedEvent();
			}
		}
	}

	/// <summary>
	/// The checks run in a fixed order. A suppressed dialog with an active target is first
	/// un-suppressed, and nothing else happens. Otherwise a successful single-target selection sets
	/// suppression. Only when neither applies is the menu shown at the cursor, converted to this
	/// form's client coordinates.
	/// </summary>
	private async void ToggleConnectionMenu()
	{
		if (IsDialogSuppressed() && activeTarget != null)
		{
			SetDialogSuppressed(false);
			return;
		}
		if (TrySelectSingleTarget())
		{
			SetDialogSuppressed(true);
			return;
		}
		Point point = PointToClient(Control.MousePosition);
		connectionPanel.ShowMenu(this, point);
	}

	private sealed class ButtonPageBuilder
	{
		public DataPanel Host;

		public SettingsForm2 Form;

		/// <summary>
		/// This builds two groups: a selector, a mode combo, two inputs and an enable combo, then a
		/// test button. ApplyLoadedState is wired to the selector's loads and commits and to
		/// LoadingCompleted.
		/// </summary>
		internal void BuildTestPage(object sender, EventArgs e)
		{
			LoadedStateHandler handler = new LoadedStateHandler();
			handler.Parent = this;
			handler.Page = new SettingsLayout(Host);
			handler.Page.AddGroup(StringLookup.GetString(-766330681), false, false);
			handler.Selector = new SettingComboBox2();
			handler.Selector.AddItem(StringLookup.GetString(-766330653), 0, (ParameterSlot)null);
			handler.Selector.AddItem(StringLookup.GetString(-766330752), 1, (ParameterSlot)null);
			handler.Selector.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766330705)]);
			handler.Page.AddOneLineControl(handler.Selector, StringLookup.GetString(-766330698), string.Empty, Array.Empty<Control>());
			SettingComboBox2 modeCombo = new SettingComboBox2();
			modeCombo.AddItem(StringLookup.GetString(-765999985), 0, (ParameterSlot)null);
			modeCombo.AddItem(StringLookup.GetString(-766330535), 1, (ParameterSlot)null);
			modeCombo.AddItem(StringLookup.GetString(-766330517), 2, (ParameterSlot)null);
			modeCombo.AddItem(StringLookup.GetString(-766330498), 3, (ParameterSlot)null);
			modeCombo.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766330599)]);
			handler.Page.AddOneLineControl(modeCombo, StringLookup.GetString(-766330587), string.Empty, Array.Empty<Control>());
			EcuSettingInput firstInput = new EcuSettingInput();
			firstInput.Bind(Form.SettingsHandler[StringLookup.GetString(-766330424)]);
			handler.Page.AddOneLineControl(firstInput, StringLookup.GetString(-766330415), StringLookup.GetString(-766299934), Array.Empty<Control>());
			EcuSettingInput secondInput = new EcuSettingInput();
			secondInput.Bind(Form.SettingsHandler[StringLookup.GetString(-766330395)]);
			// Unlike its neighbours, this input is added with CreateOneLineControl and row number
			// 1.
			handler.Page.CreateOneLineControl(secondInput, StringLookup.GetString(-766334952), StringLookup.GetString(-766087857), 1, Array.Empty<Control>());
			SettingComboBox2 enableCombo = new SettingComboBox2();
			enableCombo.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			enableCombo.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			enableCombo.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766330481)]);
			handler.Page.AddOneLineControl(enableCombo, StringLookup.GetString(-766330456), string.Empty, Array.Empty<Control>());
			handler.Page.AddGroup(StringLookup.GetString(-766330447), false, false);
			AutoSizeButton testButton = new AutoSizeButton();
			testButton.BackColor = Color.Transparent;
			testButton.Text = StringLookup.GetString(-766330300);
			testButton.Width = 140;
			handler.Page.AddOneLineControl(testButton, StringLookup.GetString(-766330300), string.Empty, Array.Empty<Control>());
			// The button works on press and release rather than Click, so the action lasts exactly
			// as long as the button is held.
			testButton.MouseDown += OnButtonMouseDown;
			testButton.MouseUp += OnButtonMouseUp;
			EventHandler apply = handler.ApplyLoadedState;
			handler.Selector.GetSetting().SettingLoaded += apply;
			handler.Selector.AddSelectionCommitted(apply);
			Form.SettingsHandler.LoadingCompleted += apply;
			// Relayout runs before the first apply call, so the page is laid out once even if
			// apply changes nothing.
			handler.Page.Relayout();
			apply(Form, EventArgs.Empty);
		}

		/// <summary>
		/// Each press enables the poll timer and resets RemainingPolls to 100, restarting the count
		/// even if a previous press had used part of it.
		/// </summary>
		internal void OnButtonMouseDown(object sender, MouseEventArgs e)
		{
			Form.pollTimer.Enabled = true;
			Form.RemainingPolls = 100;
		}

		/// <summary>
		/// Release stops polling and queues command 4072 to the main ECU with zero arguments, so
		/// every press is followed by that command.
		/// </summary>
		internal void OnButtonMouseUp(object sender, MouseEventArgs e)
		{
			Form.pollTimer.Enabled = false;
			Form.QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 4072, 0, 0, null);
		}
	}

	private sealed class NodeMatcher
	{
		public string Prefix;

		/// <summary>
		/// The node must start with Prefix (ordinal) and either end there or continue with a space.
		/// With Prefix "Out", "Out" and "Out 3" match, while "Output" does not.
		/// </summary>
		internal bool MatchesPrefix(TreeNode node)
		{
			if (!node.Text.StartsWith(Prefix, StringComparison.Ordinal))
			{
				return false;
			}
			if (node.Text.Length == Prefix.Length)
			{
				return true;
			}
			return node.Text[Prefix.Length] == ' ';
		}
	}

	private sealed class ReadingsPanelState
	{
		public Label FirmwareLabel;

		public Label VersionLabel;

		public Label RevisionLabel;

		public Label SerialLabel;

		public Label UniqueIdLabel;

		public DeviceState2 State;

		internal void OnFirmwareSettingChanged(object sender, EventArgs e)
		{
			UpdateLabelVisibility();
		}

		internal void OnRevisionSettingChanged(object sender, EventArgs e)
		{
			UpdateLabelVisibility();
		}

		internal void OnSerialSettingChanged(object sender, EventArgs e)
		{
			UpdateLabelVisibility();
		}

		/// <summary>
		/// Only FirmwareLabel is affected. Pdm1 follows the second-panel highlight flag and Pdm2
		/// follows the third. Any other channel type leaves its visibility as it was.
		/// </summary>
		internal void UpdateLabelVisibility()
		{
			if (State.ChannelType == ECUSetting.ControllerId.Pdm1)
			{
				FirmwareLabel.Visible = State.Owner.isSecondPanelHighlighted;
			}
			else if (State.ChannelType == ECUSetting.ControllerId.Pdm2)
			{
				FirmwareLabel.Visible = State.Owner.isThirdPanelHighlighted;
			}
		}

		/// <summary>
		/// Pdm1 reads pdm1Version. Every other channel type, not only Pdm2, reads pdm2Version. The
		/// unique-id label gets a fixed prefix string ahead of the id.
		/// </summary>
		internal void UpdateVersionText(object sender, EventArgs e)
		{
			if (State.ChannelType == ECUSetting.ControllerId.Pdm1)
			{
				VersionLabel.Text = State.Owner.SettingsHandler.pdm1Version.fwVersion.ToString();
				RevisionLabel.Text = State.Owner.SettingsHandler.pdm1Version.hwRevision.ToString();
				SerialLabel.Text = State.Owner.SettingsHandler.pdm1Version.hwSerial;
				UniqueIdLabel.Text = StringLookup.GetString(-766055151) + State.Owner.SettingsHandler.pdm1Version.hwUniqueID;
			}
			else
			{
				VersionLabel.Text = State.Owner.SettingsHandler.pdm2Version.fwVersion.ToString();
				RevisionLabel.Text = State.Owner.SettingsHandler.pdm2Version.hwRevision.ToString();
				SerialLabel.Text = State.Owner.SettingsHandler.pdm2Version.hwSerial;
				UniqueIdLabel.Text = StringLookup.GetString(-766055151) + State.Owner.SettingsHandler.pdm2Version.hwUniqueID;
			}
		}
	}

	private sealed class PresetMenuHandler
	{
		public DataPanel Host;

		public SettingsForm2 Form;

		/// <summary>
		/// Cylinder blocks 1 to 4 each get their own group header, and a single Relayout at the end
		/// lays out all four at once.
		/// </summary>
		internal void BuildPresetMenu(object sender, EventArgs e)
		{
			SettingsLayout layout = new SettingsLayout(Host);
			layout.AddGroup(StringLookup.GetString(-766404490), false, false);
			Form.BuildCylinderDetails(layout, 1);
			layout.AddGroup(StringLookup.GetString(-766404562), false, false);
			Form.BuildCylinderDetails(layout, 2);
			layout.AddGroup(StringLookup.GetString(-766404409), false, false);
			Form.BuildCylinderDetails(layout, 3);
			layout.AddGroup(StringLookup.GetString(-766404353), false, false);
			Form.BuildCylinderDetails(layout, 4);
			layout.Relayout();
		}
	}

	private sealed class InfoNodeState
	{
		public DataPanel Host;

		public SettingsForm2 Form;

		/// <summary>
		/// This builds six channel blocks that share one ConfigHolder. Block i uses RegisterIndex i
		/// + 10, so 10 to 15, and that number serves as both the page combo's row number and the
		/// control button's index.
		/// </summary>
		internal void BuildChannelRows(object sender, EventArgs e)
		{
			ConfigHolder holder = new ConfigHolder();
			holder.Config = this;
			holder.Builder = new SettingsLayout(Host);
			holder.Builder.AddGroup(StringLookup.GetString(-766262101), false, false);
			Label warningLabel = new Label();
			warningLabel.ForeColor = Color.Red;
			warningLabel.AutoSize = true;
			warningLabel.Text = StringLookup.GetString(-766262090);
			holder.Builder.AddOneLineControl(warningLabel, string.Empty, string.Empty, Array.Empty<Control>());
			int i = 0;
			while (i < 6)
			{
				RegisterValueHandler handler = new RegisterValueHandler();
				handler.ItemOwner = holder;
				int number = i + 1;
				handler.RegisterIndex = i + 10;
				handler.ItemOwner.Builder.AddGroup(StringLookup.GetString(-766261908) + number.ToString(), false, false);
				handler.EnabledSelector = new SettingComboBox2();
				// The value 255 comes first, followed by 0 to 9.
				handler.EnabledSelector.AddItem(StringLookup.GetString(-766160180), 255, (ParameterSlot)null);
				handler.EnabledSelector.AddItem(StringLookup.GetString(-766261903), 0, (ParameterSlot)null);
				handler.EnabledSelector.AddItem(StringLookup.GetString(-766261986), 1, (ParameterSlot)null);
				handler.EnabledSelector.AddItem(StringLookup.GetString(-766261957), 2, (ParameterSlot)null);
				handler.EnabledSelector.AddItem(StringLookup.GetString(-766261800), 3, (ParameterSlot)null);
				handler.EnabledSelector.AddItem(StringLookup.GetString(-766261787), 4, (ParameterSlot)null);
				handler.EnabledSelector.AddItem(StringLookup.GetString(-766261886), 5, (ParameterSlot)null);
				handler.EnabledSelector.AddItem(StringLookup.GetString(-766261841), 6, (ParameterSlot)null);
				handler.EnabledSelector.AddItem(StringLookup.GetString(-766261684), 7, (ParameterSlot)null);
				handler.EnabledSelector.AddItem(StringLookup.GetString(-766261655), 8, (ParameterSlot)null);
				handler.EnabledSelector.AddItem(StringLookup.GetString(-766261642), 9, (ParameterSlot)null);
				handler.EnabledSelector.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766261740) + number.ToString()]);
				handler.ItemOwner.Builder.AddOneLineControl(handler.EnabledSelector, StringLookup.GetString(-766261709), string.Empty, Array.Empty<Control>());
				SettingComboBox2 pageCombo = new SettingComboBox2();
				Form.AddPageEntries(pageCombo, PageKind.Registers);
				pageCombo.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766261538) + number.ToString()]);
				handler.ItemOwner.Builder.CreateOneLineControl(pageCombo, StringLookup.GetString(-766298333), string.Empty, handler.RegisterIndex, Array.Empty<Control>());
				Form.AddControlButton(pageCombo, Host, handler.ItemOwner.Builder, handler.RegisterIndex);
				EventHandler apply = handler.ApplyRegisterValue;
				// Only this channel's own enable setting triggers its apply on load, but
				// LoadingCompleted collects one apply handler per channel, six in all.
				Form.SettingsHandler[StringLookup.GetString(-766261740) + number.ToString()].SettingLoaded += apply;
				handler.EnabledSelector.AddSelectionCommitted(apply);
				Form.SettingsHandler.LoadingCompleted += apply;
				// Each channel is applied right away, so its initial state matches the loaded
				// values.
				apply(Form, EventArgs.Empty);
				i++;
			}
		}
	}

	private sealed class ButtonColumn
	{
		public int Index;

		public CommandContext Owner;

		/// <summary>
		/// Queues command 4052 to the main ECU, with this column's Index as the argument.
		/// </summary>
		internal void ResetSetting(object sender, EventArgs e)
		{
			Owner.Host.Form.QueueCommand(ECUSetting.ControllerId.MAINECU, 4052, Index, null);
		}
	}

	private sealed class TreeSelectionHandler2
	{
		public TreeNode Node;

		public SettingNameFilter Context;

		/// <summary>
		/// A null node is ignored, leaving the current tree selection as it is.
		/// </summary>
		internal void SelectTreeNode(object sender, EventArgs e)
		{
			if (Node != null)
			{
				Context.Context.Owner.navigationTree.SelectedNode = Node;
			}
		}
	}

	private sealed class TableContext
	{
		public SettingComboBox2 ToggleSetting;

		public SettingsLayout Layout;

		public BankNodeContext Context;

		/// <summary>
		/// Group 2 is visible only when the toggle setting is non-zero. During loading this skips
		/// and leaves the layout untouched.
		/// </summary>
		internal void UpdateToggle(object sender, EventArgs e)
		{
			if (Context.Form.SettingsHandler.IsLoading)
			{
				return;
			}
			if (ToggleSetting.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				Layout.HideGroup(2);
			}
			else
			{
				Layout.ShowGroup(2);
			}
			Layout.Relayout();
		}
	}

	private sealed class ColorPanelContext
	{
		public SettingsLayout Layout;

		public SettingComboBox2 ModeSetting;

		public ColorPickerLauncher Context;

		/// <summary>
		/// Groups 99, 100 and 200 are hidden first. In GEN2 mode only 200 is shown. Otherwise 99 is
		/// shown, plus 100 for mode 0 or 200 for any other mode, so mode 3 gives 99 and 200.
		/// </summary>
		internal void UpdateModeLayout(object sender, EventArgs e)
		{
			if (Context.Form.SettingsHandler.IsLoading)
			{
				return;
			}
			Layout.HideGroup(99);
			Layout.HideGroup(100);
			Layout.HideGroup(200);
			if (Context.Form.SettingsHandler.isGEN2)
			{
				Layout.ShowGroup(200);
			}
			else
			{
				Layout.ShowGroup(99);
				if (ModeSetting.GetSetting().ValueIntNoScaleNativeUnit == 0)
				{
					Layout.ShowGroup(100);
				}
				else
				{
					Layout.ShowGroup(200);
				}
			}
			Layout.Relayout();
		}
	}

	private sealed class ConnectionPanelScope
	{
		public SettingsLayout Layout;

		public SettingComboBox2 PrimarySetting;

		public SettingComboBox2 SequenceSetting;

		public SettingComboBox2 SecondarySetting;

		public SettingComboBox2 TertiarySetting;

		public SettingsContext Context;

		/// <summary>
		/// PrimarySetting chooses 31 or 32. Sequence 1 shows 1 and 2, and sequence 2 shows 1 and 3.
		/// Any other sequence hides 1 to 3 and also 31 and 32, overriding the primary choice.
		/// Groups 21, 22, 41 and 42 appear only for a non-zero sequence, so sequence 0 leaves all
		/// of these groups hidden.
		/// </summary>
		internal void UpdateGearLayout(object sender, EventArgs e)
		{
			if (Context.Form.SettingsHandler.IsLoading)
			{
				return;
			}
			Layout.HideGroup(31);
			Layout.HideGroup(32);
			if (PrimarySetting.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				Layout.ShowGroup(31);
			}
			else
			{
				Layout.ShowGroup(32);
			}
			if (SequenceSetting.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				Layout.ShowGroup(1);
				Layout.ShowGroup(2);
				Layout.HideGroup(3);
			}
			else if (SequenceSetting.GetSetting().ValueIntNoScaleNativeUnit == 2)
			{
				Layout.ShowGroup(1);
				Layout.HideGroup(2);
				Layout.ShowGroup(3);
			}
			else
			{
				Layout.HideGroup(1);
				Layout.HideGroup(2);
				Layout.HideGroup(3);
				Layout.HideGroup(31);
				Layout.HideGroup(32);
			}
			// These four are reset here rather than at the top, so each call recomputes them from
			// the current sequence, secondary and tertiary values.
			Layout.HideGroup(21);
			Layout.HideGroup(22);
			Layout.HideGroup(41);
			Layout.HideGroup(42);
			if (SequenceSetting.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				if (SecondarySetting.GetSetting().ValueIntNoScaleNativeUnit == 0)
				{
					Layout.ShowGroup(21);
				}
				else
				{
					Layout.ShowGroup(22);
				}
				if (TertiarySetting.GetSetting().ValueIntNoScaleNativeUnit == 0)
				{
					Layout.ShowGroup(41);
				}
				else
				{
					Layout.ShowGroup(42);
				}
			}
			Layout.Relayout();
		}
	}

	private sealed partial class SettingsContext
	{
		public DataPanel Connection;

		public SettingsForm2 Form;
	}
}
