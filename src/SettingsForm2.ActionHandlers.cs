/*
 * Event handlers for a settings form that read and write entries in the owner's SettingsHandler
 * and show or hide numbered layout groups. Each small class holds the controls, layout builder and
 * owner reference its handlers need in public fields, which must be set before any handler runs;
 * its methods have the EventHandler signature. Most visibility handlers return early while the
 * settings handler is loading, hide every group they govern, re-show the ones the current values
 * call for, and end with Relayout. Several click handlers gate their writes behind
 * SendSettingsFlag or ValidateAccessCode and follow string writes with SendLoadedEvent.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
	private sealed partial class GridBindingState
	{
		/// <summary>
		/// Sizes the visible group and channel rows to the ECU type: 12 groups and 16 channels by
		/// default, 8 and 8 when all GEN2_RACE flag bits are set, 6 and 6 for GEN2_SPORT. Race is
		/// tested first, so a type carrying both flag sets gets 8.
		/// </summary>
		internal void UpdateOutputs(object sender, EventArgs e)
		{
			if (Context.owner.SettingsHandler.IsLoading)
			{
				return;
			}
			int groupCount = 12;
			int channelCount = 16;
			if ((Context.owner.SettingsHandler.ECUType & ECUSettingsHandler.ECUTypes.GEN2_RACE) == ECUSettingsHandler.ECUTypes.GEN2_RACE)
			{
				groupCount = 8;
				channelCount = 8;
			}
			else if ((Context.owner.SettingsHandler.ECUType & ECUSettingsHandler.ECUTypes.GEN2_SPORT) == ECUSettingsHandler.ECUTypes.GEN2_SPORT)
			{
				groupCount = 6;
				channelCount = 6;
			}
			// Groups are numbered 101 to 112, and each shows only when its 1-based index is within
			// groupCount. For example, GEN2_SPORT shows 101 to 106 and hides 107 to 112.
			for (int i = 1; i <= 12; i++)
			{
				Controller.SetGroupVisible(i + 100, groupCount >= i);
			}
			for (int i = 1; i <= 16; i++)
			{
				// Channel rows are numbered 201 to 216. A row shows when it is within channelCount
				// and SettingsCatalog.IsSupportedId returns false for the id held in that
				// channel's setting, whose name is formatted with the 1-based index i.
				bool visible = channelCount >= i && !SettingsCatalog.IsSupportedId(Context.owner.SettingsHandler[string.Format(StringLookup.GetString(-766331810), i)].ValueIntNoScaleNativeUnit);
				Controller.SetGroupVisible(i + 200, visible);
				if (visible)
				{
					// Takes the first candidate whose Index, cast to uint, equals the channel's
					// stored id. It labels that channel's switch with a prefix string plus the
					// candidate's text; ChannelSwitches is 0-based, hence i - 1.
					SettingDescriptor descriptor = CandidateList.FirstOrDefault((SettingDescriptor t) => (uint)t.Index == Context.owner.SettingsHandler[string.Format(StringLookup.GetString(-766331810), i)].ValueIntNoScaleNativeUnit);
					Controller.SetDescription(ChannelSwitches[i - 1], StringLookup.GetString(-766331784) + descriptor.GetText());
				}
			}
			// Groups 1300 and 1301 start hidden. Hardware revision 2 or later shows 1300, and
			// shows 1301 only when groupCount exceeds 6. So GEN2_SPORT (6) never shows 1301, while
			// the default (12) and GEN2_RACE (8) do.
			Controller.HideGroup(1300);
			Controller.HideGroup(1301);
			if (Context.owner.SettingsHandler.ecuVersion.hwRevision >= 2)
			{
				Controller.ShowGroup(1300);
				Controller.SetGroupVisible(1301, groupCount > 6);
			}
			Controller.Relayout();
		}
	}

	/// <summary>
	/// Click handlers for the credential, name and value buttons, plus RefreshStatus, which redraws
	/// a status label and groups 100, 200 and 300.
	/// </summary>
	private sealed class ActionHandlers
	{
		public SettingsForm2 Owner;

		/// <summary>
		/// Label that RefreshStatus rewrites with a prefix and the current value of one string
		/// setting.
		/// </summary>
		public Label StatusLabel;

		/// <summary>
		/// Layout whose groups 100, 200 and 300 RefreshStatus toggles.
		/// </summary>
		public SettingsLayout Builder;

		/// <summary>
		/// Runs only when SendSettingsFlag, asked to warn about changed firmware, returns true. It
		/// opens a CredentialsForm preloaded with the enable flag, the stored secret and the
		/// hardware unique id, and writes the results back only on OK.
		/// </summary>
		internal void OnImportClick(object sender, EventArgs e)
		{
			if (SettingsForm2.SendSettingsFlag(Owner.SettingsHandler, promptChangedFWWarning: true))
			{
				CredentialsForm credentialsForm = new CredentialsForm();
				// The enable flag uses 2 for enabled and 1 for disabled, as written back on OK;
				// OnClearClick writes 0.
				credentialsForm.SetSecretEnabled(Owner.SettingsHandler[StringLookup.GetString(-766095162)].ValueIntNoScaleNativeUnit == 2);
				credentialsForm.SetSecret(Owner.SettingsHandler[StringLookup.GetString(-766385196)].ValueString);
				credentialsForm.SetStoredSecret(Owner.SettingsHandler.ecuVersion.hwUniqueID);
				if (DialogShadowHelper.ShowShadowedDialog(credentialsForm) == DialogResult.OK)
				{
					Owner.SettingsHandler[StringLookup.GetString(-766095162)].ValueIntNoScaleNativeUnit = (credentialsForm.IsSecretEnabled() ? 2u : 1u);
					// The password is stored after ConvertLicenseText, while CurrentPassword below
					// keeps the raw text. Each string write here is followed by SendLoadedEvent
					// for that setting.
					Owner.SettingsHandler[StringLookup.GetString(-766385160)].ValueString = SettingsForm2.ConvertLicenseText(credentialsForm.Password);
					Owner.SettingsHandler[StringLookup.GetString(-766385160)].SendLoadedEvent();
					Owner.SettingsHandler[StringLookup.GetString(-766385280)].ValueString = credentialsForm.UserName;
					Owner.SettingsHandler[StringLookup.GetString(-766385280)].SendLoadedEvent();
					// An unchecked secret box stores an empty string instead of whatever the form
					// holds.
					if (credentialsForm.IsSecretEnabled())
					{
						Owner.SettingsHandler[StringLookup.GetString(-766385196)].ValueString = credentialsForm.GetSecret();
					}
					else
					{
						Owner.SettingsHandler[StringLookup.GetString(-766385196)].ValueString = string.Empty;
					}
					// The numeric id is parsed from GetSecret() whatever the checkbox state, so a
					// disabled secret still updates this value.
					Owner.SettingsHandler[StringLookup.GetString(-766385258)].ValueIntNoScaleNativeUnit = (uint)SettingsForm2.ParseIdentifier(credentialsForm.GetSecret());
					SettingsForm2.CurrentPassword = credentialsForm.Password;
				}
			}
		}

		/// <summary>
		/// Does nothing when no password is stored. Otherwise, once SendSettingsFlag approves, it
		/// resets the enable flag to 0, empties the password and CurrentPassword, zeroes one ECU
		/// table, shows an information message and calls UpdateAll.
		/// </summary>
		internal void OnClearClick(object sender, EventArgs e)
		{
			if (Owner.SettingsHandler[StringLookup.GetString(-766385160)].ValueString == string.Empty)
			{
				return;
			}
			if (SettingsForm2.SendSettingsFlag(Owner.SettingsHandler, promptChangedFWWarning: true))
			{
				Owner.SettingsHandler[StringLookup.GetString(-766095162)].ValueIntNoScaleNativeUnit = 0u;
				Owner.SettingsHandler[StringLookup.GetString(-766385160)].ValueString = string.Empty;
				Owner.SettingsHandler[StringLookup.GetString(-766385160)].SendLoadedEvent();
				SettingsForm2.CurrentPassword = string.Empty;
				EcuTable list = Owner.SettingsHandler[StringLookup.GetString(-766385222)].GetList();
				// Writes 0.0 into each index from 0 to GetLength() - 1; a zero-length table is
				// left unchanged.
				for (int i = 0; i < list.GetLength(); i++)
				{
					list[i] = 0.0;
				}
				MessageBoxHelper.ShowMessage(StringLookup.GetString(-766385074), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
				Owner.UpdateAll();
			}
		}

		/// <summary>
		/// Stores Crc32.Compute over every byte of the password's ASCII encoding in a checksum
		/// setting. Encoding.ASCII turns non-ASCII characters into '?', so passwords that differ
		/// only in those characters give the same bytes.
		/// </summary>
		internal void OnChecksumClick(object sender, EventArgs e)
		{
			if (SettingsForm2.SendSettingsFlag(Owner.SettingsHandler, promptChangedFWWarning: true))
			{
				byte[] bytes = global::System.Text.Encoding.ASCII.GetBytes(Owner.SettingsHandler[StringLookup.GetString(-766385160)].ValueString);
				Owner.SettingsHandler[StringLookup.GetString(-766385056)].ValueIntNoScaleNativeUnit = Crc32.Compute(bytes, bytes.Length);
			}
		}

		internal void OnValidateClick(object sender, EventArgs e)
		{
			if (SettingsForm2.SendSettingsFlag(Owner.SettingsHandler, promptChangedFWWarning: true))
			{
				// Zero is the checksum value that RefreshStatus tests against before showing group
				// 300.
				Owner.SettingsHandler[StringLookup.GetString(-766385056)].ValueIntNoScaleNativeUnit = 0u;
			}
		}

		internal void OnResetClick(object sender, EventArgs e)
		{
			Owner.ConfirmReset();
		}

		/// <summary>
		/// After ValidateAccessCode passes, asks for text in a SecureInputForm that uses one lookup
		/// string as both title and prompt. On OK it stores the text in a string setting and raises
		/// SendLoadedEvent.
		/// </summary>
		internal void OnPickNameClick(object sender, EventArgs e)
		{
			if (Owner.ValidateAccessCode())
			{
				SecureInputForm inputForm = new SecureInputForm();
				inputForm.SetTitle(StringLookup.GetString(-766385033));
				inputForm.SetPrompt(StringLookup.GetString(-766385033));
				if (DialogShadowHelper.ShowShadowedDialog(inputForm) == DialogResult.OK)
				{
					Owner.SettingsHandler[StringLookup.GetString(-766095127)].ValueString = inputForm.EnteredText;
					Owner.SettingsHandler[StringLookup.GetString(-766095127)].SendLoadedEvent();
				}
			}
		}

		/// <summary>
		/// After ValidateAccessCode passes, edits one double setting in a ValueInputDialog seeded
		/// with its current value. On OK it stores the dialog's result and raises SendLoadedEvent.
		/// </summary>
		internal void OnEditValueClick(object sender, EventArgs e)
		{
			if (Owner.ValidateAccessCode())
			{
				ValueInputDialog valueDialog = new ValueInputDialog();
				valueDialog.SetDisplayValue(Owner.SettingsHandler[StringLookup.GetString(-766385136)].ValueDouble);
				valueDialog.SetMaxLimit(0.0);
				valueDialog.SetMinLimit(20000.0);
				if (DialogShadowHelper.ShowShadowedDialog(valueDialog) == DialogResult.OK)
				{
					Owner.SettingsHandler[StringLookup.GetString(-766385136)].ValueDouble = valueDialog.GetResult();
					Owner.SettingsHandler[StringLookup.GetString(-766385136)].SendLoadedEvent();
				}
			}
		}

		/// <summary>
		/// Shows three prompts in turn, and &amp;&amp; short-circuits, so cancelling one skips the
		/// rest. The third entry must equal the second exactly, by ordinal string comparison. A
		/// mismatch shows a message and sends nothing; a match passes the first two entries to
		/// SendCredentials.
		/// </summary>
		internal void OnSaveClick(object sender, EventArgs e)
		{
			if (Owner.PromptForText(out var bluetoothName, StringLookup.GetString(-766005487), StringLookup.GetString(-766385117)) && Owner.PromptForText(out var bluetoothPIN, StringLookup.GetString(-766005487), StringLookup.GetString(-766384918)) && Owner.PromptForText(out var text, StringLookup.GetString(-766005487), StringLookup.GetString(-766384909)))
			{
				if (text != bluetoothPIN)
				{
					MessageBox.Show(StringLookup.GetString(-766385006));
				}
				else
				{
					Owner.SendCredentials(bluetoothName, bluetoothPIN);
				}
			}
		}

		/// <summary>
		/// Prompts for one text, then for a number seeded from the double setting that
		/// OnEditValueClick edits. On OK it sends the number cast to ushort together with the text,
		/// then stores the uncast result in a second double setting. The cast drops any fraction,
		/// so 1234.7 is sent as 1234.
		/// </summary>
		internal void OnSendClick(object sender, EventArgs e)
		{
			if (Owner.PromptForText(out var ssid, StringLookup.GetString(-766005487), StringLookup.GetString(-766005487)))
			{
				ValueInputDialog valueDialog = new ValueInputDialog();
				valueDialog.SetDisplayValue(Owner.SettingsHandler[StringLookup.GetString(-766385136)].ValueDouble);
				valueDialog.SetMaxLimit(0.0);
				valueDialog.SetMinLimit(20000.0);
				if (DialogShadowHelper.ShowShadowedDialog(valueDialog) == DialogResult.OK)
				{
					Owner.SendNameString((ushort)valueDialog.GetResult(), ssid);
					Owner.SettingsHandler[StringLookup.GetString(-766384971)].ValueDouble = valueDialog.GetResult();
					Owner.SettingsHandler[StringLookup.GetString(-766384971)].SendLoadedEvent();
				}
			}
		}

		/// <summary>
		/// Rewrites the status label with a prefix and the setting that OnImportClick fills with
		/// the user name, then recomputes groups 100, 200 and 300.
		/// </summary>
		internal void RefreshStatus(object sender, EventArgs e)
		{
			StatusLabel.Text = StringLookup.GetString(-766384815) + Owner.SettingsHandler[StringLookup.GetString(-766385280)].ValueString;
			// The label update above runs even while loading; only the group toggling waits.
			if (Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			Builder.HideGroup(300);
			// Group 100 needs a stored password and firmware minor version 157 or higher; group
			// 300 additionally needs a nonzero checksum, or else the second value in range below.
			if (Owner.SettingsHandler[StringLookup.GetString(-766385160)].ValueString == string.Empty)
			{
				Builder.HideGroup(100);
			}
			else if (Owner.SettingsHandler.ecuVersion.fwVersion.Minor >= 157)
			{
				Builder.ShowGroup(100);
				if (Owner.SettingsHandler[StringLookup.GetString(-766385056)].ValueIntNoScaleNativeUnit != 0)
				{
					Builder.ShowGroup(300);
				}
			}
			else
			{
				Builder.HideGroup(300);
				Builder.HideGroup(100);
			}
			Builder.HideGroup(200);
			// Group 200 shows only when the first double setting lies strictly between 100 and
			// 18000, so the values 100 and 18000 themselves keep it hidden. The same test on the
			// second setting can show group 300 even when the password branch left it hidden.
			if (Owner.SettingsHandler[StringLookup.GetString(-766385136)].ValueDouble > 100.0 && 18000.0 > Owner.SettingsHandler[StringLookup.GetString(-766385136)].ValueDouble)
			{
				Builder.ShowGroup(200);
			}
			if (Owner.SettingsHandler[StringLookup.GetString(-766384971)].ValueDouble > 100.0 && 18000.0 > Owner.SettingsHandler[StringLookup.GetString(-766384971)].ValueDouble)
			{
				Builder.ShowGroup(300);
			}
			Builder.Relayout();
		}
	}

	private sealed class PageContext
	{
		public SettingsLayout Builder;

		public SettingComboBox2 PrimarySwitch;

		public SettingComboBox2 SecondarySwitch;

		public PageBuilder Owner;

		/// <summary>
		/// Group 100 follows PrimarySwitch. Within it, 110 needs the shared setting to equal
		/// exactly 1, and 200 needs SecondarySwitch to be nonzero. With PrimarySwitch at 0 all
		/// three stay hidden whatever the others hold. Owner.Owner reaches the form's
		/// SettingsHandler through the PageBuilder.
		/// </summary>
		internal void ApplyState(object sender, EventArgs e)
		{
			if (Owner.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			Builder.HideGroup(100);
			Builder.HideGroup(110);
			Builder.HideGroup(200);
			if (PrimarySwitch.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				Builder.ShowGroup(100);
				if (Owner.Owner.SettingsHandler[StringLookup.GetString(-766085610)].ValueIntNoScaleNativeUnit == 1)
				{
					Builder.ShowGroup(110);
				}
				if (SecondarySwitch.GetSetting().ValueIntNoScaleNativeUnit != 0)
				{
					Builder.ShowGroup(200);
				}
			}
			Builder.Relayout();
		}
	}

	private sealed class SettingDialogLauncher
	{
		public DataPanel Target;

		public SettingsForm2 Owner;

		public int Index;

		/// <summary>
		/// Renames Target to the label that BuildLabelSeriesB produces for Index.
		/// </summary>
		internal void OnTargetChanged(object sender, EventArgs e)
		{
			Target.Rename(Owner.BuildLabelSeriesB(Index));
		}

		/// <summary>
		/// Adds to Target a group titled with Index, then a text box, a two-item combo box (values
		/// 0 and 111) and a table control, each bound to a setting whose name is formatted with
		/// Index. The ConditionalItemHandler keeps this launcher as Host, along with the new layout
		/// and combo box.
		/// </summary>
		internal void OpenSettingDialog(object sender, EventArgs e)
		{
			ConditionalItemHandler handler = new ConditionalItemHandler();
			handler.Host = this;
			handler.Builder = new SettingsLayout(Target);
			handler.Builder.AddGroup(string.Format(StringLookup.GetString(-766376529), Index), warningLabel: false, limitedAvailability: false);
			SettingTextBox textBox = new SettingTextBox();
			textBox.BindSetting(Owner.SettingsHandler[string.Format(StringLookup.GetString(-766376370), Index)]);
			handler.Builder.AddOneLineControl(textBox, StringLookup.GetString(-766071907), string.Empty);
			handler.Setting = new SettingComboBox2();
			handler.Setting.AddItem(StringLookup.GetString(-766362986), 0, (ParameterSlot)null);
			handler.Setting.AddItem(StringLookup.GetString(-766377691), 111, (ParameterSlot)null);
			handler.Setting.BindSetting(Owner.SettingsHandler[string.Format(StringLookup.GetString(-766376337), Index)]);
			handler.Builder.CreateOneLineControl(handler.Setting, string.Format(StringLookup.GetString(-766376434), Index), string.Empty, 10);
			SettingsDisplayControl control = Owner.CreateSettingBinding(string.Format(StringLookup.GetString(-766376415), Index), handler.Builder);
			handler.Builder.AddTableControl(control, string.Format(StringLookup.GetString(-766376529), Index), StringLookup.GetString(-766377272), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 10);
			// One delegate instance is subscribed to the combo setting's SettingLoaded, to
			// committed selections and to LoadingCompleted. It is then invoked once, so the
			// initial state applies without waiting for an event.
			EventHandler value = handler.UpdateItemState;
			handler.Setting.GetSetting().SettingLoaded += value;
			handler.Setting.AddSelectionCommitted(value);
			Owner.SettingsHandler.LoadingCompleted += value;
			value(Owner, EventArgs.Empty);
		}
	}

	private sealed class BoostControlUpdater
	{
		public SettingComboBox2 Selector;

		public SettingsLayout Builder;

		public TableGraph Slider;

		public ChartDialogHandler Context;

		/// <summary>
		/// When Selector is nonzero, shows group 10 and sets the graph's visible series to
		/// (seriesCount - 1) * 2: 6 normally, and 8 when a mode setting equals 4. A zero selector
		/// hides group 10 and leaves the graph's series count unchanged.
		/// </summary>
		internal void OnSelectorChanged(object sender, EventArgs e)
		{
			if (Context.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			if (Selector.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				Builder.ShowGroup(10);
				int seriesCount = 4;
				if (Context.Owner.SettingsHandler[StringLookup.GetString(-766261402)].ValueIntNoScaleNativeUnit == 4)
				{
					seriesCount = 5;
				}
				Slider.SetVisibleSeries((seriesCount - 1) * 2);
			}
			else
			{
				Builder.HideGroup(10);
			}
			Builder.Relayout();
		}
	}

	private sealed class OutputGroupUpdater
	{
		public SettingsLayout Builder;

		public SettingComboBox2 FirstSwitch;

		public SettingComboBox2 SecondSwitch;

		public SettingComboBox2 ThirdSwitch;

		public AdvancedPanelBuilder Context;

		/// <summary>
		/// Group 1 needs FirstSwitch to be nonzero. Within it, 101 follows SecondSwitch, and
		/// exactly one of 21 (ThirdSwitch 0) or 22 (any other value) shows. All four are hidden
		/// first, so none stays visible once FirstSwitch returns to 0.
		/// </summary>
		internal void OnStateChanged(object sender, EventArgs e)
		{
			if (Context.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			Builder.HideGroup(1);
			Builder.HideGroup(101);
			Builder.HideGroup(21);
			Builder.HideGroup(22);
			if (FirstSwitch.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				Builder.ShowGroup(1);
				if (SecondSwitch.GetSetting().ValueIntNoScaleNativeUnit != 0)
				{
					Builder.ShowGroup(101);
				}
				if (ThirdSwitch.GetSetting().ValueIntNoScaleNativeUnit == 0)
				{
					Builder.ShowGroup(21);
				}
				else
				{
					Builder.ShowGroup(22);
				}
			}
			Builder.Relayout();
		}
	}

	private sealed class DialogState
	{
		public AutoSizeButton TopControl;

		public SettingsLayout Builder;

		public EcuSettingInput TopAnchor;

		public AutoSizeButton BottomControl;

		public EcuSettingInput BottomAnchor;

		public SettingComboBox2 SwitchA;

		public SettingComboBox2 SwitchB;

		public SettingComboBox2 SwitchC;

		public SettingComboBox2 SwitchD;

		public SettingComboBox2 SwitchE;

		public SettingComboBox2 SwitchF;

		public SettingComboBox2 VisibilitySwitch;

		public ChannelSetupBuilder Context;

		/// <summary>
		/// Places each button 50 pixels right of its anchor input's right edge, level with the
		/// anchor's top, using a point converted by GetControlLocation relative to that anchor.
		/// BringToFront then raises the button above overlapping siblings.
		/// </summary>
		internal void PositionControls(object sender, EventArgs e)
		{
			TopControl.Location = Builder.GetControlLocation(new Point(TopAnchor.Right + 50, TopAnchor.Top), TopAnchor);
			TopControl.BringToFront();
			BottomControl.Location = Builder.GetControlLocation(new Point(BottomAnchor.Right + 50, BottomAnchor.Top), BottomAnchor);
			BottomControl.BringToFront();
		}

		/// <summary>
		/// Loads a table from two settings for SwitchA's selected value, skipping 0, 254 and 255,
		/// which UpdateVisibility handles as separate cases.
		/// </summary>
		internal void OnFirstSwitchChanged(object sender, EventArgs e)
		{
			if ((uint)SwitchA.GetSelectedValue() != 0 && (uint)SwitchA.GetSelectedValue() != 254 && (uint)SwitchA.GetSelectedValue() != 255)
			{
				Context.Owner.LoadTable(Context.Owner.SettingsHandler[StringLookup.GetString(-766483513)], Context.Owner.SettingsHandler[StringLookup.GetString(-766483676)], SwitchA.GetSelectedValue());
			}
		}

		/// <summary>
		/// Same as above for SwitchB, with its own pair of settings.
		/// </summary>
		internal void OnSecondSwitchChanged(object sender, EventArgs e)
		{
			if ((uint)SwitchB.GetSelectedValue() != 0 && (uint)SwitchB.GetSelectedValue() != 254 && (uint)SwitchB.GetSelectedValue() != 255)
			{
				Context.Owner.LoadTable(Context.Owner.SettingsHandler[StringLookup.GetString(-766484004)], Context.Owner.SettingsHandler[StringLookup.GetString(-766484167)], SwitchB.GetSelectedValue());
			}
		}

		/// <summary>
		/// Does not check IsLoading, so it also runs mid-load. SwitchA picks groups: 254 shows 21,
		/// 255 shows none, 0 shows 2 and 20, and any other value shows 20.
		/// </summary>
		internal void UpdateVisibility(object sender, EventArgs e)
		{
			Builder.HideGroup(20);
			Builder.HideGroup(21);
			Builder.HideGroup(2);
			if (SwitchA.GetSelectedValue() == 254)
			{
				Builder.ShowGroup(21);
			}
			else if ((uint)SwitchA.GetSelectedValue() != 255)
			{
				if (SwitchA.GetSelectedValue() == 0)
				{
					Builder.ShowGroup(2);
					Builder.ShowGroup(20);
				}
				else
				{
					Builder.ShowGroup(20);
				}
			}
			// SwitchB sets the hidden flags of groups 1, 3 and 11: 0 shows 1 and 3, 255 hides all
			// three, 254 shows 3 and 11, and any other value shows only 3.
			if (SwitchB.GetSelectedValue() == 0)
			{
				Builder.SetGroupHidden(1, false);
				Builder.SetGroupHidden(3, false);
				Builder.SetGroupHidden(11, true);
			}
			else if ((uint)SwitchB.GetSelectedValue() == 255)
			{
				Builder.SetGroupHidden(1, true);
				Builder.SetGroupHidden(3, true);
				Builder.SetGroupHidden(11, true);
			}
			else if ((uint)SwitchB.GetSelectedValue() == 254)
			{
				Builder.SetGroupHidden(1, true);
				Builder.SetGroupHidden(3, false);
				Builder.SetGroupHidden(11, false);
			}
			else
			{
				Builder.SetGroupHidden(1, true);
				Builder.SetGroupHidden(3, false);
				Builder.SetGroupHidden(11, true);
			}
			// Groups 601 and 201 belong to SwitchB, and 600 and 200 to SwitchA. Each pair stays
			// off when its switch is 255. Beyond that, 201 needs SwitchC equal to 2, and 200 needs
			// SwitchD equal to 2.
			Builder.HideGroup(200);
			Builder.HideGroup(201);
			Builder.HideGroup(600);
			Builder.HideGroup(601);
			if ((uint)SwitchB.GetSelectedValue() != 255)
			{
				Builder.ShowGroup(601);
				if (SwitchC.GetSelectedValue() == 2)
				{
					Builder.ShowGroup(201);
				}
			}
			if ((uint)SwitchA.GetSelectedValue() != 255)
			{
				Builder.ShowGroup(600);
				if (SwitchD.GetSelectedValue() == 2)
				{
					Builder.ShowGroup(200);
				}
			}
			// Groups 301/302 (SwitchB with SwitchE) and 401/402 (SwitchA with SwitchF) need
			// hardware revision 11 or later and the switch not set to 254 or 255. The second group
			// of each pair then needs its setting equal to 1.
			if (SwitchB.GetSelectedValue() != 254 && (uint)SwitchB.GetSelectedValue() != 255 && Context.Owner.SettingsHandler.ecuVersion.hwRevision >= 11)
			{
				Builder.ShowGroup(301);
				Builder.HideGroup(302);
				if (SwitchE.GetSetting().ValueIntNoScaleNativeUnit == 1)
				{
					Builder.ShowGroup(302);
				}
			}
			else
			{
				Builder.HideGroup(301);
				Builder.HideGroup(302);
			}
			if (SwitchA.GetSelectedValue() != 254 && (uint)SwitchA.GetSelectedValue() != 255 && Context.Owner.SettingsHandler.ecuVersion.hwRevision >= 11)
			{
				Builder.ShowGroup(401);
				Builder.HideGroup(402);
				if (SwitchF.GetSetting().ValueIntNoScaleNativeUnit == 1)
				{
					Builder.ShowGroup(402);
				}
			}
			else
			{
				Builder.HideGroup(401);
				Builder.HideGroup(402);
			}
			// VisibilitySwitch at 0 shows group 1111 together with both buttons placed by
			// PositionControls; any other value hides all three.
			if (VisibilitySwitch.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				Builder.ShowGroup(1111);
				BottomControl.Visible = true;
				TopControl.Visible = true;
			}
			else
			{
				Builder.HideGroup(1111);
				BottomControl.Visible = false;
				TopControl.Visible = false;
			}
			Builder.Relayout();
		}
	}

	private sealed class ToggleGroupUpdater
	{
		public SettingsForm2 Owner;

		public SettingsLayout Builder;

		public SettingComboBox2 ModeSwitch;

		public SettingComboBox2 OptionSwitch;

		/// <summary>
		/// Group 12 follows ModeSwitch alone. Groups 20 and 21 depend on the same shared setting
		/// that PageContext checks, which must equal 1; 21 also needs OptionSwitch to be nonzero.
		/// </summary>
		internal void OnStateChanged(object sender, EventArgs e)
		{
			if (Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			Builder.HideGroup(12);
			if (ModeSwitch.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				Builder.ShowGroup(12);
			}
			bool enabled = Owner.SettingsHandler[StringLookup.GetString(-766085610)].ValueIntNoScaleNativeUnit == 1;
			Builder.HideGroup(20);
			Builder.HideGroup(21);
			if (enabled)
			{
				Builder.ShowGroup(20);
				if (OptionSwitch.GetSetting().ValueIntNoScaleNativeUnit != 0)
				{
					Builder.ShowGroup(21);
				}
			}
			Builder.Relayout();
		}
	}

	private sealed class ChannelGroupUpdater
	{
		public SettingsLayout Builder;

		public SettingComboBox2 SwitchOne;

		public SettingComboBox2 SwitchTwo;

		public SettingComboBox2 SwitchThree;

		public SettingComboBox2 SwitchFour;

		public SettingComboBox2 SwitchFive;

		public SettingComboBox2 SwitchSix;

		public SettingComboBox2 SwitchSeven;

		public SettingComboBox2 SwitchEight;

		public SettingComboBox2 SwitchNine;

		public SettingComboBox2 SwitchTen;

		public ChannelPageBuilder Context;

		/// <summary>
		/// Hides all thirteen groups it governs, then re-shows them from ten switches. Nested
		/// groups show only when the switch of their parent group is set.
		/// </summary>
		internal void OnModeChanged(object sender, EventArgs e)
		{
			if (Context.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			Builder.HideGroup(11);
			Builder.HideGroup(21);
			Builder.HideGroup(31);
			Builder.HideGroup(32);
			Builder.HideGroup(33);
			Builder.HideGroup(41);
			Builder.HideGroup(51);
			Builder.HideGroup(52);
			Builder.HideGroup(22);
			Builder.HideGroup(101);
			Builder.HideGroup(102);
			Builder.HideGroup(120);
			Builder.HideGroup(133);
			if (SwitchOne.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				Builder.ShowGroup(133);
			}
			// Exactly one of 101 and 102 is always shown: 102 when SwitchTwo is 1, and 101 for any
			// other value, including 0.
			if (SwitchTwo.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				Builder.ShowGroup(102);
			}
			else
			{
				Builder.ShowGroup(101);
			}
			// With SwitchThree at 1, shows group 31 plus exactly one of 33 (SwitchFour 1) or 32
			// (any other value).
			if (SwitchThree.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				Builder.ShowGroup(31);
				if (SwitchFour.GetSetting().ValueIntNoScaleNativeUnit == 1)
				{
					Builder.ShowGroup(33);
				}
				else
				{
					Builder.ShowGroup(32);
				}
			}
			if (SwitchFive.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				Builder.ShowGroup(120);
			}
			// Within group 11, SwitchSeven picks 51 for 1, 52 for 2 and neither otherwise. These
			// parent tests are == 1, so a value of 2 on SwitchSix or SwitchEight keeps its group
			// hidden, unlike the != 0 tests on SwitchOne, SwitchFive and SwitchTen.
			if (SwitchSix.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				Builder.ShowGroup(11);
				if (SwitchSeven.GetSetting().ValueIntNoScaleNativeUnit == 1)
				{
					Builder.ShowGroup(51);
				}
				else if (SwitchSeven.GetSetting().ValueIntNoScaleNativeUnit == 2)
				{
					Builder.ShowGroup(52);
				}
			}
			if (SwitchEight.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				Builder.ShowGroup(21);
				if (SwitchNine.GetSetting().ValueIntNoScaleNativeUnit == 1)
				{
					Builder.ShowGroup(22);
				}
			}
			if (SwitchTen.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				Builder.ShowGroup(41);
			}
			Builder.Relayout();
		}
	}

	private sealed class SensorGroupUpdater
	{
		public SettingsLayout Builder;

		public SettingComboBox2 FirstSwitch;

		public SettingComboBox2 SecondSwitch;

		public SensorPageContext Context;

		/// <summary>
		/// Group 100 needs a shared setting to be nonzero, and 101 within it needs FirstSwitch
		/// equal to 1; 200 follows SecondSwitch.
		/// </summary>
		internal void OnRefresh(object sender, EventArgs e)
		{
			if (Context.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			Builder.HideGroup(100);
			Builder.HideGroup(101);
			if (Context.Owner.SettingsHandler[StringLookup.GetString(-766401617)].ValueIntNoScaleNativeUnit != 0)
			{
				Builder.ShowGroup(100);
				if (FirstSwitch.GetSetting().ValueIntNoScaleNativeUnit == 1)
				{
					Builder.ShowGroup(101);
				}
			}
			Builder.HideGroup(200);
			if (SecondSwitch.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				Builder.ShowGroup(200);
			}
			// For indexes 1 and 2, group 1000+i shows when the setting formatted with i is
			// nonzero, and 1010+i also needs a second formatted setting to be nonzero. For
			// example, i = 2 governs groups 1002 and 1012.
			for (int i = 1; i <= 2; i++)
			{
				Builder.HideGroup(1000 + i);
				Builder.HideGroup(1010 + i);
				if (Context.Owner.SettingsHandler[string.Format(StringLookup.GetString(-766397542), i)].ValueIntNoScaleNativeUnit != 0)
				{
					Builder.ShowGroup(1000 + i);
					if (Context.Owner.SettingsHandler[string.Format(StringLookup.GetString(-766397291), i)].ValueIntNoScaleNativeUnit != 0)
					{
						Builder.ShowGroup(1010 + i);
					}
				}
			}
			Builder.Relayout();
		}
	}

	/// <summary>
	/// Predicates that compare items against TargetSetting: two match settings with an equal Name,
	/// and one matches chart data whose rank equals the setting's unscaled integer value.
	/// </summary>
	private sealed class SettingNameFilter
	{
		public ECUSetting TargetSetting;

		public ConfigHost Context;

		internal bool MatchesSettingName(ECUSetting setting)
		{
			return setting.Name == TargetSetting.Name;
		}

		internal bool MatchesSettingLabel(ECUSetting setting)
		{
			return setting.Name == TargetSetting.Name;
		}

		internal bool MatchesSettingValue(ChartData data)
		{
			return data.GetRank() == TargetSetting.ValueIntNoScaleNativeUnit;
		}
	}

	private sealed class TreeSelectionSync
	{
		public TreeNode TargetNode;

		public SettingNameFilter Filter;

		/// <summary>
		/// Selects TargetNode in the owner form's navigation tree, reached through
		/// Filter.Context.Owner; a null node leaves the current selection unchanged.
		/// </summary>
		internal void OnSelectionRequested(object sender, EventArgs e)
		{
			if (TargetNode != null)
			{
				Filter.Context.Owner.navigationTree.SelectedNode = TargetNode;
			}
		}
	}

	private sealed partial class FormContext
	{
		public DataPanel Host;

		public SettingsForm2 Owner;
	}
}
