/*
 * Builds one settings page of SettingsForm2 and controls which of its row groups are visible.
 * BuildLayout creates an EcuContext2 that holds the shared SettingsLayout and selectors. It fills
 * the layout with combo boxes and numeric inputs, each bound to an entry of Owner.SettingsHandler,
 * and adds floating buttons to Navigator whose clicks write values back into settings. It ends by
 * wiring EcuContext2.RefreshLayout to the selectors' load and commit events and calling it once.
 * ConfigurationSender reads its own selectors, shows or hides numbered groups of another
 * SettingsLayout and relayouts, doing nothing while settings are still loading.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
	private sealed partial class ContextHolder3
	{
		/// <summary>
		/// Has an event-handler signature but ignores both arguments. Every setting is fetched
		/// through Owner.SettingsHandler's string indexer, so the handler must already hold those
		/// keys. Every selector stored on the context must exist before the wiring at the end,
		/// because that wiring calls GetSetting on each one.
		/// </summary>
		internal void BuildLayout(object e, EventArgs p)
		{
			// This one context is shared by the Label click handler and by every PageEntry and
			// ChannelRow made below, so they all reach the same layout and selectors.
			SettingsForm2.EcuContext2 context = new SettingsForm2.EcuContext2();
			context.Context = this;
			// The layout is hosted on Navigator, the same control that the floating buttons are
			// added to directly.
			context.MaskGroup = new SettingsLayout(this.Navigator);
			context.MaskGroup.AddGroup(StringLookup.GetString(-766261255), false, false);
			// The number passed with each item is the value the bound setting stores, not the list
			// position. Display order here is 2, 3, 1, 5, 4, 6, 0.
			context.VisibilitySelector = new SettingComboBox2();
			context.VisibilitySelector.AddItem(StringLookup.GetString(-766373385), 2, (ParameterSlot)null);
			context.VisibilitySelector.AddItem(StringLookup.GetString(-766373484), 3, (ParameterSlot)null);
			context.VisibilitySelector.AddItem(StringLookup.GetString(-766373449), 1, (ParameterSlot)null);
			context.VisibilitySelector.AddItem(StringLookup.GetString(-766373296), 5, (ParameterSlot)null);
			context.VisibilitySelector.AddItem(StringLookup.GetString(-766373280), 4, (ParameterSlot)null);
			context.VisibilitySelector.AddItem(StringLookup.GetString(-766373361), 6, (ParameterSlot)null);
			context.VisibilitySelector.AddItem(StringLookup.GetString(-766373334), 0, (ParameterSlot)null);
			// Changes to this selector later trigger RefreshLayout through the subscriptions at
			// the end of the method.
			context.VisibilitySelector.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766373178)]);
			context.MaskGroup.AddOneLineControl(context.VisibilitySelector, StringLookup.GetString(-766261125), string.Empty, new Control[0]);
			// Bound to the same settings key that the Label click handler writes to, so a value
			// computed there lands in this input's setting.
			context.Anchor = new EcuSettingInput();
			context.Anchor.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766373161)]);
			// 11 is the numeric id given to this row. The third argument is a second text shown
			// with the row.
			context.MaskGroup.CreateOneLineControl(context.Anchor, StringLookup.GetString(-766373124), StringLookup.GetString(-766119637), 11, new Control[0]);
			// A hidden, fixed 140x22 button placed straight into Navigator.Controls rather than
			// into a layout row. PositionLabel is hooked to layout changes further down.
			context.Label = new AutoSizeButton();
			context.Label.Visible = false;
			context.Label.BackColor = Color.Transparent;
			context.Label.Text = StringLookup.GetString(-766373243);
			context.Label.Width = 140;
			context.Label.Height = 22;
			this.Navigator.Controls.Add(context.Label);
			// Asks for confirmation, reads a realtime value and converts it according to the speed
			// unit. It stores the result only if that result lies in 1..65535. Every failure path
			// shows an error box and leaves the setting untouched.
			context.Label.Click += delegate(object sender, EventArgs args)
			{
				// The prompt text depends only on whether UnitSettings.SpeedUnit is MPH.
				string text = (UnitSettings.UnitsSpeed.MPH != UnitSettings.SpeedUnit) ? StringLookup.GetString(-766369976) : StringLookup.GetString(-766370068);
				if (MessageBoxHelper.ShowMessage(text, StringLookup.GetString(-766370027), MessageBoxButtons.OKCancel, MessageBoxIcon.Information, string.Empty, string.Empty, string.Empty, default(StyledButton.ButtonStyle?), default(StyledButton.ButtonStyle?), default(StyledButton.ButtonStyle?)) == DialogResult.OK)
				{
					// A reading of exactly 0.0 is rejected before any conversion. A tiny nonzero
					// reading passes this check but is caught by the lower bound below.
					if (this.Owner.RealtimeData[StringLookup.GetString(-766369988)].GetValue() == 0.0)
					{
						MessageBoxHelper.ShowMessage(StringLookup.GetString(-766369845), StringLookup.GetString(-766369913), MessageBoxButtons.OK, MessageBoxIcon.Error, string.Empty, string.Empty, string.Empty, default(StyledButton.ButtonStyle?), default(StyledButton.ButtonStyle?), default(StyledButton.ButtonStyle?));
					}
					else
					{
						// Multiplies the reading by 3600 and divides by 50, or by 48.28032 when
						// the unit is MPH. For a reading of 20 that gives 20*3600/50 = 1440, or
						// 20*3600/48.28032 ≈ 1491.3 in MPH.
						double num = (UnitSettings.UnitsSpeed.MPH != UnitSettings.SpeedUnit) ? (this.Owner.RealtimeData[StringLookup.GetString(-766369988)].GetValue() * 3600.0 / 50.0) : (this.Owner.RealtimeData[StringLookup.GetString(-766369988)].GetValue() * 3600.0 / 48.28032);
						// Accepts only 1 ≤ num ≤ 65535. For example, a reading of 0.01 gives 0.72
						// and a reading of 1000 gives 72000 (non-MPH), and both are refused. The
						// message embeds num using its default ToString formatting.
						if (num > 65535.0 || 1.0 > num)
						{
							MessageBoxHelper.ShowMessage(StringLookup.GetString(-766369900) + num.ToString() + StringLookup.GetString(-766369857), StringLookup.GetString(-766369913), MessageBoxButtons.OK, MessageBoxIcon.Error, string.Empty, string.Empty, string.Empty, default(StyledButton.ButtonStyle?), default(StyledButton.ButtonStyle?), default(StyledButton.ButtonStyle?));
						}
						else
						{
							// Stores the unrounded double in native units.
							this.Owner.SettingsHandler[StringLookup.GetString(-766373161)].ValueDoubleNativeUnit = num;
							// Notifies subscribers of this setting's loaded event that it now
							// holds the new value.
							this.Owner.SettingsHandler[StringLookup.GetString(-766373161)].SendLoadedEvent();
						}
					}
				}
			};
			// One of eleven change handlers on this layout: this one plus one per ChannelRow in
			// the loop below.
			context.MaskGroup.AddChangedHandler(new EventHandler(context.PositionLabel));
			// Opens a group with id 1, one of the ids ConfigurationSender-style code toggles with
			// SetGroupHidden.
			context.MaskGroup.AddGroup(StringLookup.GetString(-766373201), 1, false, false);
			// Stored values are 0, 1, 2, 4, 6, 12, 5 and 11. They are neither contiguous nor
			// sorted, so code comparing this setting must use these numbers.
			context.ModeSelector = new SettingComboBox2();
			context.ModeSelector.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			context.ModeSelector.AddItem(StringLookup.GetString(-766373194), 1, (ParameterSlot)null);
			context.ModeSelector.AddItem(StringLookup.GetString(-766373011), 2, (ParameterSlot)null);
			context.ModeSelector.AddItem(StringLookup.GetString(-766373093), 4, (ParameterSlot)null);
			context.ModeSelector.AddItem(StringLookup.GetString(-766372923), 6, (ParameterSlot)null);
			context.ModeSelector.AddItem(StringLookup.GetString(-766372982), 12, (ParameterSlot)null);
			context.ModeSelector.AddItem(StringLookup.GetString(-766372935), 5, (ParameterSlot)null);
			context.ModeSelector.AddItem(StringLookup.GetString(-766372754), 11, (ParameterSlot)null);
			context.ModeSelector.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766372840)]);
			context.MaskGroup.AddOneLineControl(context.ModeSelector, StringLookup.GetString(-766373201), string.Empty, new Control[0]);
			// Kept only as a local, not on the context, so changing it does not trigger
			// RefreshLayout from this method.
			SettingComboBox2 modeOption = new SettingComboBox2();
			modeOption.AddItem(StringLookup.GetString(-766372818), 0, (ParameterSlot)null);
			modeOption.AddItem(StringLookup.GetString(-766372801), 1, (ParameterSlot)null);
			modeOption.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766372653)]);
			context.MaskGroup.CreateOneLineControl(modeOption, StringLookup.GetString(-766372614), string.Empty, 2, new Control[0]);
			// Offers the values 3 to 7. CountSelector below reuses the same display strings for
			// the same numbers.
			context.IndexSelector = new SettingComboBox2();
			context.IndexSelector.AddItem(StringLookup.GetString(-766300408), 3, (ParameterSlot)null);
			context.IndexSelector.AddItem(StringLookup.GetString(-766300416), 4, (ParameterSlot)null);
			context.IndexSelector.AddItem(StringLookup.GetString(-766300392), 5, (ParameterSlot)null);
			context.IndexSelector.AddItem(StringLookup.GetString(-766300400), 6, (ParameterSlot)null);
			context.IndexSelector.AddItem(StringLookup.GetString(-766300376), 7, (ParameterSlot)null);
			context.IndexSelector.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766372712)]);
			context.MaskGroup.CreateOneLineControl(context.IndexSelector, StringLookup.GetString(-766277630), StringLookup.GetString(-766277613), 2, new Control[0]);
			// Creates seven entries, j = 1..7. Each gets an input, a hidden button and a row with
			// id 3001..3007.
			for (int j = 1; j <= 7; j++)
			{
				SettingsForm2.PageEntry entry = new SettingsForm2.PageEntry();
				// The entry keeps the shared context and its number so that OnButtonClick can
				// reach both later.
				entry.Context = context;
				entry.Number = j.ToString();
				EcuSettingInput entryInput = new EcuSettingInput();
				// The key is a shared base string followed by "1".."7", so all seven settings must
				// exist under those suffixed names.
				entryInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766372703) + entry.Number]);
				AutoSizeButton entryButton = new AutoSizeButton();
				entryButton.Visible = false;
				entryButton.BackColor = Color.Transparent;
				entryButton.Text = StringLookup.GetString(-766372682);
				entryButton.AutoSize = true;
				// The button starts hidden and auto-sizes to its text. Its click goes to this
				// entry's own OnButtonClick.
				entryButton.Click += new EventHandler(entry.OnButtonClick);
				int groupIndex = 3000 + j;
				// The button is passed as an extra control, so it is placed with this row instead
				// of being positioned separately like Label.
				entry.Context.MaskGroup.CreateOneLineControl(entryInput, StringLookup.GetString(-766260793) + entry.Number + StringLookup.GetString(-766260781), StringLookup.GetString(-766119630), groupIndex, new Control[] { entryButton });
			}
			// Opens a group with id 2000. Two more groups below reuse the same id.
			context.MaskGroup.AddGroup(StringLookup.GetString(-766372528), 2000, false, false);
			// A local three-value selector (0, 1, 2) with no RefreshLayout subscription.
			SettingComboBox2 groupOption = new SettingComboBox2();
			groupOption.AddItem(StringLookup.GetString(-766372509), 0, (ParameterSlot)null);
			groupOption.AddItem(StringLookup.GetString(-766372602), 1, (ParameterSlot)null);
			groupOption.AddItem(StringLookup.GetString(-766372552), 2, (ParameterSlot)null);
			groupOption.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766372409)]);
			context.MaskGroup.CreateOneLineControl(groupOption, StringLookup.GetString(-766372384), string.Empty, 2000, new Control[0]);
			// Values 2 to 7, placed on a row with its own id 2201 inside the 2000 group.
			context.CountSelector = new SettingComboBox2();
			context.CountSelector.AddItem(StringLookup.GetString(-766295616), 2, (ParameterSlot)null);
			context.CountSelector.AddItem(StringLookup.GetString(-766300408), 3, (ParameterSlot)null);
			context.CountSelector.AddItem(StringLookup.GetString(-766300416), 4, (ParameterSlot)null);
			context.CountSelector.AddItem(StringLookup.GetString(-766300392), 5, (ParameterSlot)null);
			context.CountSelector.AddItem(StringLookup.GetString(-766300400), 6, (ParameterSlot)null);
			context.CountSelector.AddItem(StringLookup.GetString(-766300376), 7, (ParameterSlot)null);
			context.CountSelector.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766372469)]);
			context.MaskGroup.CreateOneLineControl(context.CountSelector, StringLookup.GetString(-766277630), string.Empty, 2201, new Control[0]);
			EcuSettingInput value = new EcuSettingInput();
			value.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766372459)]);
			context.MaskGroup.CreateOneLineControl(value, StringLookup.GetString(-766372426), StringLookup.GetString(-766087857), 2000, new Control[0]);
			EcuSettingInput value2 = new EcuSettingInput();
			value2.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766372258)]);
			context.MaskGroup.CreateOneLineControl(value2, StringLookup.GetString(-766372226), StringLookup.GetString(-766087857), 2000, new Control[0]);
			// Second group with id 2000. Its six inputs carry ids 2100 to 2105.
			context.MaskGroup.AddGroup(StringLookup.GetString(-766372336), 2000, false, false);
			EcuSettingInput value3 = new EcuSettingInput();
			value3.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766372316)]);
			context.MaskGroup.CreateOneLineControl(value3, StringLookup.GetString(-766372147), StringLookup.GetString(-766299934), 2100, new Control[0]);
			EcuSettingInput value4 = new EcuSettingInput();
			value4.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766372138)]);
			context.MaskGroup.CreateOneLineControl(value4, StringLookup.GetString(-766372097), StringLookup.GetString(-766299934), 2101, new Control[0]);
			EcuSettingInput value5 = new EcuSettingInput();
			value5.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766372200)]);
			context.MaskGroup.CreateOneLineControl(value5, StringLookup.GetString(-766372191), StringLookup.GetString(-766299934), 2102, new Control[0]);
			EcuSettingInput value6 = new EcuSettingInput();
			value6.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766372022)]);
			context.MaskGroup.CreateOneLineControl(value6, StringLookup.GetString(-766372013), StringLookup.GetString(-766299934), 2103, new Control[0]);
			EcuSettingInput value7 = new EcuSettingInput();
			value7.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766371972)]);
			context.MaskGroup.CreateOneLineControl(value7, StringLookup.GetString(-766372091), StringLookup.GetString(-766299934), 2104, new Control[0]);
			EcuSettingInput value8 = new EcuSettingInput();
			value8.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766372050)]);
			context.MaskGroup.CreateOneLineControl(value8, StringLookup.GetString(-766372041), StringLookup.GetString(-766299934), 2105, new Control[0]);
			// Third group with id 2000. Its inputs reuse ids 2101 to 2105 from the rows just
			// above.
			context.MaskGroup.AddGroup(StringLookup.GetString(-766371888), 2000, false, false);
			EcuSettingInput input = new EcuSettingInput();
			input.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766371843)]);
			context.MaskGroup.CreateOneLineControl(input, StringLookup.GetString(-766371962), StringLookup.GetString(-766087857), 2101, new Control[0]);
			EcuSettingInput value15 = new EcuSettingInput();
			value15.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766371910)]);
			context.MaskGroup.CreateOneLineControl(value15, StringLookup.GetString(-766371773), StringLookup.GetString(-766087857), 2102, new Control[0]);
			EcuSettingInput value16 = new EcuSettingInput();
			value16.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766371737)]);
			context.MaskGroup.CreateOneLineControl(value16, StringLookup.GetString(-766371840), StringLookup.GetString(-766087857), 2103, new Control[0]);
			EcuSettingInput value17 = new EcuSettingInput();
			value17.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766371804)]);
			context.MaskGroup.CreateOneLineControl(value17, StringLookup.GetString(-766371635), StringLookup.GetString(-766087857), 2104, new Control[0]);
			EcuSettingInput value18 = new EcuSettingInput();
			value18.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766371615)]);
			context.MaskGroup.CreateOneLineControl(value18, StringLookup.GetString(-766371702), StringLookup.GetString(-766087857), 2105, new Control[0]);
			// Opens a group with id 1000, which shares that number with ConfigurationSender's
			// HideGroup(1000) call.
			context.MaskGroup.AddGroup(StringLookup.GetString(-766371666), 1000, false, false);
			// Values 4 to 10. Stored on the context because its changes drive RefreshLayout.
			context.RangeSelector = new SettingComboBox2();
			context.RangeSelector.AddItem(StringLookup.GetString(-766371520), 4, (ParameterSlot)null);
			context.RangeSelector.AddItem(StringLookup.GetString(-766371502), 5, (ParameterSlot)null);
			context.RangeSelector.AddItem(StringLookup.GetString(-766371484), 6, (ParameterSlot)null);
			context.RangeSelector.AddItem(StringLookup.GetString(-766371466), 7, (ParameterSlot)null);
			context.RangeSelector.AddItem(StringLookup.GetString(-766371560), 8, (ParameterSlot)null);
			context.RangeSelector.AddItem(StringLookup.GetString(-766371542), 9, (ParameterSlot)null);
			context.RangeSelector.AddItem(StringLookup.GetString(-766371524), 10, (ParameterSlot)null);
			context.RangeSelector.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766371378)]);
			context.MaskGroup.CreateOneLineControl(context.RangeSelector, StringLookup.GetString(-766371360), string.Empty, 1000, new Control[0]);
			// A local two-value selector (0, 1) that does not trigger RefreshLayout.
			SettingComboBox2 value19 = new SettingComboBox2();
			value19.AddItem(StringLookup.GetString(-766371332), 0, (ParameterSlot)null);
			value19.AddItem(StringLookup.GetString(-766371439), 1, (ParameterSlot)null);
			value19.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766371262)]);
			context.MaskGroup.CreateOneLineControl(value19, StringLookup.GetString(-766371226), string.Empty, 1000, new Control[0]);
			int num2;
			// Runs ten times. num2 takes the current index at the end of each pass, and the step
			// assigns num2 + 1, so the loop advances by exactly one like i++.
			for (int i = 1; i <= 10; i = num2 + 1)
			{
				SettingsForm2.ChannelRow row = new SettingsForm2.ChannelRow();
				row.Context = context;
				string prefix = string.Empty;
				row.Index = i;
				// Picks a display prefix per index. The string.Empty default is never used because
				// i stays within 1..10.
				switch (i)
				{
				case 1:
					prefix = StringLookup.GetString(-766371318);
					break;
				case 2:
					prefix = StringLookup.GetString(-766073375);
					break;
				case 3:
					prefix = StringLookup.GetString(-766277581);
					break;
				case 4:
					prefix = StringLookup.GetString(-766277438);
					break;
				case 5:
					prefix = StringLookup.GetString(-766277423);
					break;
				case 6:
					prefix = StringLookup.GetString(-766277408);
					break;
				case 7:
					prefix = StringLookup.GetString(-766277377);
					break;
				case 8:
					prefix = StringLookup.GetString(-766277490);
					break;
				case 9:
					prefix = StringLookup.GetString(-766277475);
					break;
				case 10:
					prefix = StringLookup.GetString(-766277460);
					break;
				}
				// Each row opens its own group with id 1001..1010, and all three of its inputs use
				// that same id.
				row.Context.MaskGroup.AddGroup(prefix + StringLookup.GetString(-766371299), 1000 + i, false, false);
				row.AnchorControl = new EcuSettingInput();
				// As with the page entries, keys are a base string plus the index "1".."10".
				row.AnchorControl.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766371286) + i.ToString()]);
				row.Context.MaskGroup.CreateOneLineControl(row.AnchorControl, prefix + StringLookup.GetString(-766371123), StringLookup.GetString(-766000775), 1000 + i, new Control[0]);
				// Built like Label: hidden, 140x22, added to Navigator directly. Its placement is
				// left to the row's PositionIndicator handler.
				row.Indicator = new AutoSizeButton();
				row.Indicator.Visible = false;
				row.Indicator.BackColor = Color.Transparent;
				row.Indicator.Text = StringLookup.GetString(-766371119);
				row.Indicator.Width = 140;
				row.Indicator.Height = 22;
				this.Navigator.Controls.Add(row.Indicator);
				EcuSettingInput value21 = new EcuSettingInput();
				value21.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766371079) + i.ToString()]);
				row.Context.MaskGroup.CreateOneLineControl(value21, prefix + StringLookup.GetString(-766371175), StringLookup.GetString(-766000775), 1000 + i, new Control[0]);
				EcuSettingInput value22 = new EcuSettingInput();
				value22.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766371158) + i.ToString()]);
				row.Context.MaskGroup.CreateOneLineControl(value22, prefix + StringLookup.GetString(-766370998), StringLookup.GetString(-766000775), 1000 + i, new Control[0]);
				// The handlers are bound to this row object, so each button acts on its own index
				// and controls.
				row.Indicator.Click += new EventHandler(row.ApplyLinkedValue);
				// Registered once per row, so every layout change calls all ten row handlers plus
				// PositionLabel.
				row.Context.MaskGroup.AddChangedHandler(new EventHandler(row.PositionIndicator));
				num2 = i;
			}
			context.MaskGroup.AddGroup(StringLookup.GetString(-766370981), false, false);
			// A two-value selector (0, 1). It shares its display strings with EnableSelector.
			context.FlagSelector = new SettingComboBox2();
			context.FlagSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			context.FlagSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			context.FlagSelector.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766370970)]);
			context.MaskGroup.AddOneLineControl(context.FlagSelector, StringLookup.GetString(-766371068), string.Empty, new Control[0]);
			context.MaskGroup.AddGroup(StringLookup.GetString(-766371035), false, false);
			EcuSettingInput value23 = new EcuSettingInput();
			value23.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766370864)]);
			// The five inputs here take ids 51 to 55, and the next group repeats the same five
			// ids.
			context.MaskGroup.CreateOneLineControl(value23, StringLookup.GetString(-766370820), StringLookup.GetString(-766087857), 51, new Control[0]);
			EcuSettingInput value24 = new EcuSettingInput();
			value24.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766370918)]);
			context.MaskGroup.CreateOneLineControl(value24, StringLookup.GetString(-766370906), StringLookup.GetString(-766087857), 52, new Control[0]);
			EcuSettingInput value25 = new EcuSettingInput();
			value25.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766370748)]);
			context.MaskGroup.CreateOneLineControl(value25, StringLookup.GetString(-766370720), StringLookup.GetString(-766087857), 53, new Control[0]);
			EcuSettingInput value26 = new EcuSettingInput();
			value26.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766370802)]);
			context.MaskGroup.CreateOneLineControl(value26, StringLookup.GetString(-766370774), StringLookup.GetString(-766087857), 54, new Control[0]);
			EcuSettingInput value27 = new EcuSettingInput();
			value27.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766370616)]);
			context.MaskGroup.CreateOneLineControl(value27, StringLookup.GetString(-766370604), StringLookup.GetString(-766087857), 55, new Control[0]);
			context.MaskGroup.AddGroup(StringLookup.GetString(-766370574), false, false);
			EcuSettingInput value28 = new EcuSettingInput();
			value28.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766370641)]);
			context.MaskGroup.CreateOneLineControl(value28, StringLookup.GetString(-766370483), StringLookup.GetString(-766087857), 51, new Control[0]);
			EcuSettingInput value29 = new EcuSettingInput();
			value29.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766370453)]);
			context.MaskGroup.CreateOneLineControl(value29, StringLookup.GetString(-766370551), StringLookup.GetString(-766087857), 52, new Control[0]);
			EcuSettingInput value30 = new EcuSettingInput();
			value30.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766370537)]);
			context.MaskGroup.CreateOneLineControl(value30, StringLookup.GetString(-766370507), StringLookup.GetString(-766087857), 53, new Control[0]);
			EcuSettingInput value31 = new EcuSettingInput();
			value31.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766370349)]);
			context.MaskGroup.CreateOneLineControl(value31, StringLookup.GetString(-766370319), StringLookup.GetString(-766087857), 54, new Control[0]);
			EcuSettingInput value32 = new EcuSettingInput();
			value32.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766370401)]);
			context.MaskGroup.CreateOneLineControl(value32, StringLookup.GetString(-766370371), StringLookup.GetString(-766087857), 55, new Control[0]);
			context.MaskGroup.AddGroup(StringLookup.GetString(-766370213), false, false);
			// Its setting also drives RefreshLayout. The header text is reused as this row's
			// label.
			context.EnableSelector = new SettingComboBox2();
			context.EnableSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			context.EnableSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			context.EnableSelector.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766370184)]);
			context.MaskGroup.AddOneLineControl(context.EnableSelector, StringLookup.GetString(-766370213), string.Empty, new Control[0]);
			EcuSettingInput value33 = new EcuSettingInput();
			value33.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766370290)]);
			// Both inputs in this block share id 4001.
			context.MaskGroup.CreateOneLineControl(value33, StringLookup.GetString(-766370285), string.Empty, 4001, new Control[0]);
			EcuSettingInput value34 = new EcuSettingInput();
			value34.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766370268)]);
			context.MaskGroup.CreateOneLineControl(value34, StringLookup.GetString(-766370103), StringLookup.GetString(-766370081), 4001, new Control[0]);
			// A single delegate instance for every subscription below, so RefreshLayout runs for
			// any of these triggers.
			EventHandler valueChanged = new EventHandler(context.RefreshLayout);
			// Each of the seven context selectors triggers a refresh both when a value is loaded
			// into its setting and when the user commits a choice.
			context.VisibilitySelector.GetSetting().SettingLoaded += valueChanged;
			context.VisibilitySelector.AddSelectionCommitted(valueChanged);
			context.ModeSelector.GetSetting().SettingLoaded += valueChanged;
			context.ModeSelector.AddSelectionCommitted(valueChanged);
			// Also refreshes once the handler finishes loading settings as a whole.
			this.Owner.SettingsHandler.LoadingCompleted += valueChanged;
			context.RangeSelector.GetSetting().SettingLoaded += valueChanged;
			context.RangeSelector.AddSelectionCommitted(valueChanged);
			context.CountSelector.GetSetting().SettingLoaded += valueChanged;
			context.CountSelector.AddSelectionCommitted(valueChanged);
			context.FlagSelector.GetSetting().SettingLoaded += valueChanged;
			context.FlagSelector.AddSelectionCommitted(valueChanged);
			context.IndexSelector.GetSetting().SettingLoaded += valueChanged;
			context.IndexSelector.AddSelectionCommitted(valueChanged);
			context.EnableSelector.GetSetting().SettingLoaded += valueChanged;
			context.EnableSelector.AddSelectionCommitted(valueChanged);
			// Lays out all rows before the first refresh.
			context.MaskGroup.Relayout();
			// Runs the refresh once right away, with Owner as sender, so visibility matches the
			// current values without waiting for any event.
			valueChanged(this.Owner, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Holds selectors and a layout that are assigned from outside. All six fields must be set
	/// before SendConfiguration runs, since it dereferences each without checks. Despite its name
	/// it only changes group visibility; nothing here transmits data.
	/// </summary>
	private sealed class ConfigurationSender
	{
		public SettingComboBox2 LoopModeSelector;

		/// <summary>
		/// The layout whose numbered groups SendConfiguration shows, hides and relayouts.
		/// </summary>
		public SettingsLayout CommandSender;

		public SettingComboBox2 SwapOrderSelector;

		public SettingComboBox2 Flag170Selector;

		public SettingComboBox2 ExtraSetSelector;

		public SettingComboBox2 OutputModeSelector;

		/// <summary>
		/// Provides ParentForm.SettingsHandler, which supplies the loading flag, a count setting
		/// and the ECU type and hardware revision.
		/// </summary>
		public SettingsForm2.EcuContext4 SettingsContext;

		/// <summary>
		/// Applies a fixed sequence of rules. Each rule first hides a range of groups and then
		/// shows the subset the current values allow, so groups from an earlier call never stay
		/// visible by mistake. It ends in one of three Relayout calls chosen by OutputModeSelector.
		/// </summary>
		internal void SendConfiguration(object e, EventArgs p)
		{
			// While settings are loading, it returns without changing any group or relayouting.
			if (this.SettingsContext.ParentForm.SettingsHandler.IsLoading)
			{
				return;
			}
			// This count sets how many of the numbered groups below can be shown.
			int valueIntNoScaleNativeUnit = this.SettingsContext.ParentForm.SettingsHandler[StringLookup.GetString(-766095579)].ValueIntNoScaleNativeUnit;
			int num = 0;
			// Only loop mode 4 shows groups. With a count of 3, groups 100 to 102 are shown, num
			// is left at 3, and the while loop hides 103 to 111. In any other mode num stays 0 and
			// all of 100 to 111 are hidden. A count of 12 or more shows that many groups and hides
			// none.
			if (this.LoopModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 4)
			{
				for (num = 0; num < valueIntNoScaleNativeUnit; num++)
				{
					this.CommandSender.ShowGroup(num + 100);
				}
			}
			while (num < 12)
			{
				this.CommandSender.HideGroup(num + 100);
				num++;
			}
			// Exactly one of 2001 and 2002 is visible: 2001 when the value is 0, and 2002 for any
			// other value.
			if (this.SwapOrderSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				this.CommandSender.ShowGroup(2001);
				this.CommandSender.HideGroup(2002);
			}
			else
			{
				this.CommandSender.HideGroup(2001);
				this.CommandSender.ShowGroup(2002);
			}
			// Group 200 is hidden first and shown again only for the exact value 170.
			this.CommandSender.HideGroup(200);
			if (this.Flag170Selector.GetSetting().ValueIntNoScaleNativeUnit == 170)
			{
				this.CommandSender.ShowGroup(200);
			}
			// Always hides 4001 to 4012. If ExtraSetSelector is nonzero, it then shows 4001 up to
			// 4000 + count, for example 4001 to 4005 for a count of 5.
			for (num = 1; num <= 12; num++)
			{
				this.CommandSender.HideGroup(4000 + num);
			}
			if (this.ExtraSetSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				for (num = 1; num <= valueIntNoScaleNativeUnit; num++)
				{
					this.CommandSender.ShowGroup(4000 + num);
				}
			}
			// Resets these three groups so that the rules below decide them from scratch.
			this.CommandSender.HideGroup(1000);
			this.CommandSender.HideGroup(1001);
			this.CommandSender.HideGroup(1233);
			// Shows 1233 only when hwRevision is at least 11 and ECUType contains none of the
			// GEN2_PRO, GEN2_RACE or GEN2_SPORT flag sets in full. Each test requires all bits of
			// a flag value, not just any overlap.
			if (this.SettingsContext.ParentForm.SettingsHandler.ecuVersion.hwRevision >= 11 && (this.SettingsContext.ParentForm.SettingsHandler.ECUType & ECUSettingsHandler.ECUTypes.GEN2_PRO) != ECUSettingsHandler.ECUTypes.GEN2_PRO && (this.SettingsContext.ParentForm.SettingsHandler.ECUType & ECUSettingsHandler.ECUTypes.GEN2_RACE) != ECUSettingsHandler.ECUTypes.GEN2_RACE && (this.SettingsContext.ParentForm.SettingsHandler.ECUType & ECUSettingsHandler.ECUTypes.GEN2_SPORT) != ECUSettingsHandler.ECUTypes.GEN2_SPORT)
			{
				this.CommandSender.ShowGroup(1233);
			}
			// Output mode 0 shows group 1 and hides group 2 through SetGroupHidden, and shows 1001
			// while 1000 stays hidden.
			if (this.OutputModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
			{
				this.CommandSender.SetGroupHidden(1, false);
				this.CommandSender.SetGroupHidden(2, true);
				this.CommandSender.ShowGroup(1001);
				this.CommandSender.Relayout();
				return;
			}
			// Mode 2 shows both 1000 and 1001 and hides groups 1 and 2 with HideGroup rather than
			// SetGroupHidden.
			if (this.OutputModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 2)
			{
				this.CommandSender.ShowGroup(1000);
				this.CommandSender.ShowGroup(1001);
				this.CommandSender.HideGroup(2);
				this.CommandSender.HideGroup(1);
				this.CommandSender.Relayout();
				return;
			}
			// Any other mode reverses mode 0 for groups 1 and 2 and leaves both 1000 and 1001
			// hidden.
			this.CommandSender.SetGroupHidden(1, true);
			this.CommandSender.SetGroupHidden(2, false);
			this.CommandSender.Relayout();
		}
	}

	private sealed partial class FormReferenceHolder
	{
		/// <summary>
		/// The DataPanel this holder is associated with.
		/// </summary>
		public DataPanel Host;

		/// <summary>
		/// The form this holder is associated with.
		/// </summary>
		public SettingsForm2 Owner;
	}
}
