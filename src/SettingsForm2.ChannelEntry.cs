/*
 * Builds and updates several settings pages of the form. Each builder class creates a
 * SettingsLayout on a DataPanel and adds grouped rows of inputs, combo boxes and tables bound to
 * named settings of the owner's SettingsHandler. Where a state object is created, one handler is
 * attached to setting-loaded, selection-committed and loading-completed events and then called
 * once, so the page starts in the right state. BuildChannelList and ChannelPageState show or hide
 * groups and set a status label from setting values and ECU events, and they do nothing while
 * settings are still loading. ChannelEntry turns one table row into text by column index and
 * provides static hex, decimal and binary conversions.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : System.Windows.Forms.Form
{
    private sealed partial class CommandContext
    {
        /// <summary>
        /// Sets which layout groups are visible from the current setting values, then runs Relayout
        /// once at the end. It first hides every group it might show, so the result depends only on
        /// the values it reads and not on earlier calls.
        /// </summary>
        internal void BuildChannelList(object sender, EventArgs e)
        {
            // While settings are still loading, the values it reads may be incomplete. Without
            // this check the groups would briefly follow stale values.
            if (Host.Form.SettingsHandler.IsLoading)
            {
                return;
            }
            // The number of channel groups to show. It is not clamped here, so a value above 16
            // shows group ids beyond those hidden by the loops below.
            int channelCount = Host.Form.SettingsHandler[StringLookup.GetString(-766095579)].ValueIntNoScaleNativeUnit;
            // Group ids 10 through 25 are the first set of 16 channel groups.
            for (int i = 0; i < 16; i++)
            {
                Builder.HideGroup(i + 10);
            }
            // Group ids 110 through 125 are the second set of 16 channel groups, offset by 100
            // from the first.
            for (int i = 0; i < 16; i++)
            {
                Builder.HideGroup(i + 10 + 100);
            }
            // Group 2 is visible by default, and only mode 5 hides it again below.
            Builder.ShowGroup(2);
            // Mode 0 shows the first set of groups. For example, with channelCount 3 it shows
            // groups 10, 11 and 12. Any mode other than 0 or 5 leaves both sets hidden and only
            // group 2 shown.
            if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
            {
                for (int i = 0; i < channelCount; i++)
                {
                    Builder.ShowGroup(i + 10);
                }
            }
            else if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 5)
            {
                // Mode 5 replaces group 2 with the second set. With channelCount 3 it shows groups
                // 110, 111 and 112.
                Builder.HideGroup(2);
                for (int i = 0; i < channelCount; i++)
                {
                    Builder.ShowGroup(i + 10 + 100);
                }
            }
            // Groups 5001 and 5002 are switched together by a single setting. They show for any
            // nonzero value.
            Builder.HideGroup(5001);
            Builder.HideGroup(5002);
            if (Host.Form.SettingsHandler[StringLookup.GetString(-766373591)].ValueIntNoScaleNativeUnit != 0)
            {
                Builder.ShowGroup(5001);
                Builder.ShowGroup(5002);
            }
            // Group 6001 is shared by two flags. It shows if either flag is nonzero, while 6002
            // and 6003 each follow only their own flag.
            Builder.HideGroup(6001);
            Builder.HideGroup(6002);
            Builder.HideGroup(6003);
            if (Host.Form.SettingsHandler[StringLookup.GetString(-766123069)].ValueIntNoScaleNativeUnit != 0)
            {
                Builder.ShowGroup(6001);
                Builder.ShowGroup(6002);
            }
            if (Host.Form.SettingsHandler[StringLookup.GetString(-766431970)].ValueIntNoScaleNativeUnit != 0)
            {
                Builder.ShowGroup(6001);
                Builder.ShowGroup(6003);
            }
            // Relayout runs only once, after all show and hide calls, so positions are worked out
            // from the final set of visible groups.
            Builder.Relayout();
        }
    }

    /// <summary>
    /// One row of a channel table. Format turns its fields into the text of each column, and the
    /// static helpers convert entered text between hex, decimal and binary forms.
    /// </summary>
    private sealed class ChannelEntry
    {
        /// <summary>
        /// Shown in column 2. Values above 4095 use a different format string from smaller values.
        /// </summary>
        public uint Offset;
        /// <summary>
        /// Shown in column 4, formatted with the invariant culture.
        /// </summary>
        public double Scale;
        /// <summary>
        /// Shown in column 14, with the same format string and culture as Scale.
        /// </summary>
        public double Ratio;
        /// <summary>
        /// Shown in column 3 as a plain decimal number.
        /// </summary>
        public uint Count;
        /// <summary>
        /// Column 5 shows its length. Columns 6 to 13 show its first eight bytes, one byte per
        /// column.
        /// </summary>
        public byte[] Data;
        /// <summary>
        /// Only affects column 0, and only when IsLocked is false.
        /// </summary>
        public bool IsPending;
        /// <summary>
        /// Picks between the two texts of column 1.
        /// </summary>
        public bool IsActive;
        /// <summary>
        /// Takes precedence over IsPending in column 0.
        /// </summary>
        public bool IsLocked;

        /// <summary>
        /// Returns the text for one column. Columns outside 0 to 14, and byte columns with no
        /// matching byte, give an empty string rather than an error.
        /// </summary>
        public string Format(int column, SettingsForm2.DisplayFormat format)
        {
            switch (column)
            {
                // Locked is checked first, so a row that is both locked and pending shows the
                // locked text.
                case 0:
                    if (IsLocked)
                    {
                        return StringLookup.GetString(-766064301);
                    }
                    if (IsPending)
                    {
                        return StringLookup.GetString(-766367799);
                    }
                    return StringLookup.GetString(-766367939);
                case 1:
                    if (IsActive)
                    {
                        return StringLookup.GetString(-766480093);
                    }
                    return StringLookup.GetString(-766480067);
                // The offset is formatted first and then, for decimal display, parsed back with
                // ParseHex. This means the chosen format string must produce text that ParseHex
                // can read, or int.Parse throws.
                case 2:
                    string text;
                    if (Offset > 4095u)
                    {
                        text = string.Format(StringLookup.GetString(-766348509), Offset);
                    }
                    else
                    {
                        text = string.Format(StringLookup.GetString(-766480074), Offset);
                    }
                    if (format == SettingsForm2.DisplayFormat.Decimal)
                    {
                        text = ParseHex(text);
                    }
                    return text;
                case 3:
                    return Count.ToString();
                case 4:
                    return Scale.ToString(StringLookup.GetString(-766479931), CultureInfo.InvariantCulture);
                case 5:
                    // A null Data gives an empty cell instead of a zero length.
                    return Data != null ? Data.Length.ToString() : string.Empty;
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                    // Column 6 maps to byte 0 and column 13 to byte 7. With a 3-byte Data, columns
                    // 9 to 13 stay empty.
                    int index = column - 6;
                    if (Data != null && index >= 0 && index < Data.Length)
                    {
                        byte value = Data[index];
                        switch (format)
                        {
                            // Pads to eight digits, so a value of 5 shows as 00000101.
                            case SettingsForm2.DisplayFormat.Binary:
                                return Convert.ToString(value, 2).PadLeft(8, '0');
                            case SettingsForm2.DisplayFormat.Decimal:
                                return value.ToString();
                            case SettingsForm2.DisplayFormat.Hex:
                            // Hex is also the fallback for any other DisplayFormat value.
                            default:
                                return value.ToString(StringLookup.GetString(-766084940));
                        }
                    }
                    return string.Empty;
                case 14:
                    return Ratio.ToString(StringLookup.GetString(-766479931), CultureInfo.InvariantCulture);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Removes the looked-up prefix wherever it appears, reads the rest as hexadecimal and
        /// returns it as decimal text. For example, 1A becomes 26. Text that is not hex, or that is
        /// too large for an int, makes int.Parse throw.
        /// </summary>
        public static string ParseHex(string text)
        {
            return int.Parse(text.Replace(StringLookup.GetString(-766055151), string.Empty), NumberStyles.HexNumber).ToString();
        }

        /// <summary>
        /// Text that already starts with the prefix is returned unchanged. Other text is read as a
        /// decimal int and reformatted by the int overload below. Text that cannot be parsed gives
        /// an empty string.
        /// </summary>
        public static string NormalizeNumber(string text)
        {
            if (text.StartsWith(StringLookup.GetString(-766055151)))
            {
                return text;
            }
            int value;
            if (int.TryParse(text, out value))
            {
                return NormalizeNumber(value);
            }
            return string.Empty;
        }

        /// <summary>
        /// Works like NormalizeNumber, but parsed decimal text is reformatted by FormatDecimal
        /// instead of the threshold-based formats.
        /// </summary>
        public static string NormalizeUnsigned(string text)
        {
            if (text.StartsWith(StringLookup.GetString(-766055151)))
            {
                return text;
            }
            int value;
            if (int.TryParse(text, out value))
            {
                return FormatDecimal(value);
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads base-2 text into an int. For example, 101 gives 5. A digit other than 0 or 1, or
        /// more than 32 digits, makes Convert.ToInt32 throw.
        /// </summary>
        public static string BinaryToDecimal(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            return Convert.ToInt32(text, 2).ToString();
        }

        /// <summary>
        /// Null or empty text is returned as it is, not turned into an empty string. More than
        /// eight binary digits, or a value above 255, makes Convert.ToByte throw.
        /// </summary>
        public static string BinaryToByteText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return Convert.ToByte(text, 2).ToString(StringLookup.GetString(-766084940));
        }

        /// <summary>
        /// The same 4095 threshold as column 2 of Format picks between two format strings. Keeping
        /// the two in line keeps typed and displayed offsets consistent.
        /// </summary>
        public static string NormalizeNumber(int value)
        {
            if (value > 4095)
            {
                return string.Format(StringLookup.GetString(-766348509), value);
            }
            return string.Format(StringLookup.GetString(-766480074), value);
        }

        public static string FormatDecimal(int value)
        {
            return string.Format(StringLookup.GetString(-766479906), value);
        }

        /// <summary>
        /// Expands each hex digit into four binary digits. For example, A3 becomes 10100011.
        /// Leading zero digits are kept, so 0F becomes 00001111.
        /// </summary>
        public static string HexToBinary(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }
            text = text.Trim();
            // The prefix match ignores case. When it matches, exactly two characters are removed.
            if (text.StartsWith(StringLookup.GetString(-766055151), StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(2);
            }
            // A second looked-up string is removed everywhere before the digits are checked, so it
            // may appear between digits.
            text = text.Replace(StringLookup.GetString(-766034436), string.Empty);
            // Each hex digit becomes four characters, so this capacity fits the result without
            // growing.
            StringBuilder builder = new StringBuilder(text.Length * 4);
            foreach (char c in text)
            {
                int nibble;
                if (c >= '0' && c <= '9')
                {
                    nibble = c - '0';
                }
                else if (c >= 'a' && c <= 'f')
                {
                    nibble = c - 'a' + 10;
                }
                else if (c >= 'A' && c <= 'F')
                {
                    nibble = c - 'A' + 10;
                }
                else
                {
                    // Any character that is not a hex digit stops the conversion with an exception
                    // instead of being skipped.
                    throw new ArgumentException(string.Format(StringLookup.GetString(-766479893), c));
                }
                builder.Append(Convert.ToString(nibble, 2).PadLeft(4, '0'));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Only accepts decimal 0 to 255. For example, 5 gives 00000101. Values such as 256 or -1
        /// fail byte.TryParse and give an empty string.
        /// </summary>
        public static string DecimalToByteBinary(string text)
        {
            byte value;
            if (byte.TryParse(text, out value))
            {
                return Convert.ToString(value, 2).PadLeft(8, '0');
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns true only when at least one hex digit is left after an optional prefix and every
        /// remaining character is a hex digit. A bare prefix, blank text, or text with spaces gives
        /// false.
        /// </summary>
        public static bool IsHexText(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            if (text.StartsWith(StringLookup.GetString(-766055151), StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(2);
            }
            if (text.Length == 0)
            {
                return false;
            }
            foreach (char c in text)
            {
                bool isHex = (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
                if (!isHex)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Builds one numbered page section. Its group title and the names of both bound settings are
    /// formed by appending Index to looked-up text.
    /// </summary>
    private sealed class NumberedContext
    {
        public DataPanel Page;
        public int Index;
        public SettingsForm2 Owner;

        /// <summary>
        /// Only lays out the controls. Nothing here reacts to later setting changes.
        /// </summary>
        internal void BuildRow(object sender, EventArgs e)
        {
            SettingsLayout layout = new SettingsLayout(Page);
            layout.AddGroup(StringLookup.GetString(-766369430) + Index.ToString(), false, false);
            EcuSettingInput firstInput = new EcuSettingInput();
            firstInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766369420) + Index.ToString()]);
            layout.AddOneLineControl(firstInput, StringLookup.GetString(-766369507), string.Empty, Array.Empty<Control>());
            EcuSettingInput secondInput = new EcuSettingInput();
            secondInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766369473) + Index.ToString()]);
            layout.AddOneLineControl(secondInput, StringLookup.GetString(-766369317), StringLookup.GetString(-766369299), Array.Empty<Control>());
            layout.Relayout();
        }
    }

    private sealed class SettingsPageBuilder
    {
        public DataPanel Page;
        public SettingsForm2 Owner;

        /// <summary>
        /// Builds the page, then connects CustomPageState.OnSettingChanged so the state can react
        /// when the first combo box's setting changes.
        /// </summary>
        internal void BuildSettingsPage(object sender, EventArgs e)
        {
            SettingsForm2.CustomPageState state = new SettingsForm2.CustomPageState();
            // The state keeps a link back to this builder, along with the layout and combo box it
            // needs later.
            state.Owner = this;
            state.Mask = new SettingsLayout(Page);
            state.Mask.AddGroup(StringLookup.GetString(-766404959), false, false);
            state.Setting = new SettingComboBox2();
            // Each AddItem call pairs a caption with the integer stored in the bound setting. Here
            // the two entries store 0 and 1.
            state.Setting.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            state.Setting.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            state.Setting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766383560)]);
            state.Mask.AddOneLineControl(state.Setting, StringLookup.GetString(-766404939), string.Empty, Array.Empty<Control>());

            SettingComboBox2 secondBox = new SettingComboBox2();
            secondBox.AddItem(StringLookup.GetString(-766404784), 0, (ParameterSlot)null);
            secondBox.AddItem(StringLookup.GetString(-766404765), 1, (ParameterSlot)null);
            secondBox.AddItem(StringLookup.GetString(-766404750), 2, (ParameterSlot)null);
            secondBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766404834)]);
            state.Mask.CreateOneLineControl(secondBox, StringLookup.GetString(-766271544), string.Empty, 10, Array.Empty<Control>());

            SettingComboBox2 thirdBox = new SettingComboBox2();
            thirdBox.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            thirdBox.AddItem(StringLookup.GetString(-766395466), 1, (ParameterSlot)null);
            thirdBox.AddItem(StringLookup.GetString(-766404808), 2, (ParameterSlot)null);
            thirdBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766404639)]);
            state.Mask.CreateOneLineControl(thirdBox, StringLookup.GetString(-766395382), string.Empty, 10, Array.Empty<Control>());

            // Starts a group created with the number 10, and the rows after it are created with
            // numbers 10 and 12, so the handler can address them through the layout.
            state.Mask.AddGroup(StringLookup.GetString(-766404722), 10, false, false);
            EcuSettingInput input = new EcuSettingInput();
            input.Bind(Owner.SettingsHandler[StringLookup.GetString(-766404691)]);
            state.Mask.CreateOneLineControl(input, StringLookup.GetString(-766406008), StringLookup.GetString(-766000775), 10, Array.Empty<Control>());

            state.Mask.AddGroup(StringLookup.GetString(-766404530), 12, false, false);
            SettingsDisplayControl table = Owner.CreateSettingBinding(StringLookup.GetString(-766106831), state.Mask);
            state.Mask.AddTableControl(table, StringLookup.GetString(-766404521), StringLookup.GetString(-766405731), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 10);

            // One handler serves three triggers: a committed selection, a reload of that setting,
            // and the end of loading. It is called once straight away so the first display matches
            // the current values before any event fires.
            EventHandler handler = new EventHandler(state.OnSettingChanged);
            state.Setting.AddSelectionCommitted(handler);
            Owner.SettingsHandler[StringLookup.GetString(-766383560)].SettingLoaded += handler;
            Owner.SettingsHandler.LoadingCompleted += handler;
            handler(Owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Builds a status panel with one input and three two-way combo boxes.
    /// </summary>
    private sealed class LaunchNodeState
    {
        public DataPanel Page;
        public SettingsForm2 Owner;

        /// <summary>
        /// Unlike the other builders, this one reacts only to the end of loading. A selection
        /// change alone does not trigger the handler.
        /// </summary>
        internal void BuildStatusPanel(object sender, EventArgs e)
        {
            SettingsForm2.ConfigPanelState state = new SettingsForm2.ConfigPanelState();
            state.Source = this;
            state.Panel = new SettingsLayout(Page);
            state.Panel.AddGroup(StringLookup.GetString(-766276828), false, false);

            EcuSettingInput input = new EcuSettingInput();
            input.Bind(Owner.SettingsHandler[StringLookup.GetString(-766276662)]);
            state.Panel.CreateOneLineControl(input, StringLookup.GetString(-766276631), StringLookup.GetString(-766087857), 1, Array.Empty<Control>());

            SettingComboBox2 firstBox = new SettingComboBox2();
            firstBox.AddItem(StringLookup.GetString(-766276617), 0, (ParameterSlot)null);
            firstBox.AddItem(StringLookup.GetString(-766276699), 1, (ParameterSlot)null);
            firstBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766276527)]);
            state.Panel.CreateOneLineControl(firstBox, StringLookup.GetString(-766276496), string.Empty, 1, Array.Empty<Control>());

            SettingComboBox2 secondBox = new SettingComboBox2();
            secondBox.AddItem(StringLookup.GetString(-766277086), 0, (ParameterSlot)null);
            secondBox.AddItem(StringLookup.GetString(-766276900), 1, (ParameterSlot)null);
            secondBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766276602)]);
            state.Panel.CreateOneLineControl(secondBox, StringLookup.GetString(-766248163), string.Empty, 1, Array.Empty<Control>());

            SettingComboBox2 thirdBox = new SettingComboBox2();
            thirdBox.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
            thirdBox.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
            thirdBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766276576)]);
            state.Panel.CreateOneLineControl(thirdBox, StringLookup.GetString(-766276414), string.Empty, 1, Array.Empty<Control>());

            EventHandler handler = new EventHandler(state.OnLoadingCheck);
            Owner.SettingsHandler.LoadingCompleted += handler;
            // Calls the handler once at build time so the panel reflects values that are already
            // loaded.
            handler(Owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Builds the editor for one indexed entry. Every bound setting name is a shared looked-up
    /// prefix, then Index, then a field-specific suffix.
    /// </summary>
    private sealed class EditorBuilder
    {
        /// <summary>
        /// The ShowFirstExtra, ShowSecondExtra and ShowThirdExtra flags decide whether each
        /// optional combo box is added to the editor.
        /// </summary>
        public SettingsForm2 Owner;
        public DataPanel Page;
        public string Prefix;
        public int Index;
        public bool ShowFirstExtra;
        public bool ShowSecondExtra;
        public bool ShowThirdExtra;

        /// <summary>
        /// Returns text with a bracketed label appended. The entry's name setting is used when it
        /// is not empty. Otherwise the name of the page picked by the page setting is used. If
        /// neither gives text, the input is returned unchanged.
        /// </summary>
        internal string AppendSuffix(string text, int index)
        {
            if (Owner.SettingsHandler[StringLookup.GetString(-766000783) + index.ToString() + StringLookup.GetString(-766000347)].ValueString != string.Empty)
            {
                text = text + StringLookup.GetString(-765987775) + Owner.SettingsHandler[StringLookup.GetString(-766000783) + index.ToString() + StringLookup.GetString(-766000347)].ValueString + StringLookup.GetString(-766025061);
            }
            else
            {
                // Turns the stored page number into a name through PageCatalog. An empty result
                // means no suffix is added.
                string pageName = Owner.PageCatalog.GetPageName(Owner.SettingsHandler[StringLookup.GetString(-766000783) + index.ToString() + StringLookup.GetString(-766000331)].ValueIntNoScaleNativeUnit);
                if (pageName != string.Empty)
                {
                    text = text + StringLookup.GetString(-765987775) + pageName + StringLookup.GetString(-766025061);
                }
            }
            return text;
        }

        /// <summary>
        /// Renames the page from the same name and page settings that BuildEditor binds its name
        /// and page boxes to, so the title follows those fields.
        /// </summary>
        internal void OnCommit(object sender, EventArgs e)
        {
            Page.Rename(AppendSuffix(Prefix, Index));
        }

        internal void BuildEditor(object sender, EventArgs e)
        {
            SettingsForm2.EditorState state = new SettingsForm2.EditorState();
            state.Context = this;
            state.GridManager = new SettingsLayout(Page);
            // The group title is Prefix plus a looked-up suffix, so editors built with different
            // Prefix values have distinct headings.
            state.GridManager.AddGroup(string.Concat(Prefix, StringLookup.GetString(-766248522)), false, false);

            SettingTextBox nameBox = new SettingTextBox();
            nameBox.BindSetting(Owner.SettingsHandler[string.Concat(StringLookup.GetString(-766000783), Index.ToString(), StringLookup.GetString(-766000347))]);
            state.GridManager.CreateOneLineControl(nameBox, StringLookup.GetString(-766071907), string.Empty, 1, Array.Empty<Control>());

            SettingComboBox2 pageBox = new SettingComboBox2();
            // Fills the page list from the owner using the default PageKind, so the values it
            // stores are the page numbers that AppendSuffix looks up later.
            Owner.AddPageEntries(pageBox, default(SettingsForm2.PageKind));
            pageBox.BindSetting(Owner.SettingsHandler[string.Concat(StringLookup.GetString(-766000783), Index.ToString(), StringLookup.GetString(-766000331))]);
            state.GridManager.CreateOneLineControl(pageBox, StringLookup.GetString(-766301285), string.Empty, 1, Array.Empty<Control>());
            // Adds the owner's button next to the page box. It receives the page and layout so it
            // can act on this editor.
            Owner.AddControlButton(pageBox, Page, state.GridManager, 1);

            SettingComboBox2 typeBox = new SettingComboBox2();
            typeBox.AddItem(StringLookup.GetString(-766248146), 0, (ParameterSlot)null);
            typeBox.AddItem(StringLookup.GetString(-766247988), 1, (ParameterSlot)null);
            typeBox.BindSetting(Owner.SettingsHandler[string.Concat(StringLookup.GetString(-766000783), Index.ToString(), StringLookup.GetString(-766000661))]);
            state.GridManager.CreateOneLineControl(typeBox, StringLookup.GetString(-766248206), string.Empty, 1, Array.Empty<Control>());

            state.GridManager.AddGroup(StringLookup.GetString(-766247958), false, false);
            state.ModeSetting = new SettingComboBox2();
            state.ModeSetting.AddItem(StringLookup.GetString(-766248086), 0, (ParameterSlot)null);
            state.ModeSetting.AddItem(StringLookup.GetString(-766247937), 1, (ParameterSlot)null);
            // The third entry stores 10, not 2. Code that reads this setting must compare against
            // 0, 1 and 10.
            state.ModeSetting.AddItem(StringLookup.GetString(-766248043), 10, (ParameterSlot)null);
            state.ModeSetting.BindSetting(Owner.SettingsHandler[string.Concat(StringLookup.GetString(-766000783), Index.ToString(), StringLookup.GetString(-766000882))]);
            state.GridManager.CreateOneLineControl(state.ModeSetting, StringLookup.GetString(-766248163), string.Empty, 1, Array.Empty<Control>());

            SettingComboBox2 sourceBox = new SettingComboBox2();
            sourceBox.AddItem(StringLookup.GetString(-766248315), 0, (ParameterSlot)null);
            sourceBox.AddItem(StringLookup.GetString(-766248274), 1, (ParameterSlot)null);
            sourceBox.BindSetting(Owner.SettingsHandler[string.Concat(StringLookup.GetString(-766000783), Index.ToString(), StringLookup.GetString(-766247859))]);
            state.GridManager.CreateOneLineControl(sourceBox, StringLookup.GetString(-766248124), string.Empty, 500, Array.Empty<Control>());

            // Optional boxes are added only when the matching flag is set. When a flag is false,
            // that setting has no control on this page at all.
            if (ShowFirstExtra)
            {
                SettingComboBox2 firstExtraBox = new SettingComboBox2();
                firstExtraBox.AddItem(StringLookup.GetString(-766247854), 0, (ParameterSlot)null);
                firstExtraBox.AddItem(StringLookup.GetString(-766247839), 1, (ParameterSlot)null);
                firstExtraBox.BindSetting(Owner.SettingsHandler[string.Concat(StringLookup.GetString(-766000783), Index.ToString(), StringLookup.GetString(-766247824))]);
                state.GridManager.CreateOneLineControl(firstExtraBox, StringLookup.GetString(-766247929), string.Empty, 1, Array.Empty<Control>());
            }
            if (ShowSecondExtra)
            {
                SettingComboBox2 secondExtraBox = new SettingComboBox2();
                secondExtraBox.AddItem(StringLookup.GetString(-766247892), 0, (ParameterSlot)null);
                secondExtraBox.AddItem(StringLookup.GetString(-766247883), 1, (ParameterSlot)null);
                secondExtraBox.AddItem(StringLookup.GetString(-766247715), 2, (ParameterSlot)null);
                secondExtraBox.BindSetting(Owner.SettingsHandler[string.Concat(StringLookup.GetString(-766000783), Index.ToString(), StringLookup.GetString(-766247706))]);
                state.GridManager.CreateOneLineControl(secondExtraBox, StringLookup.GetString(-766247797), string.Empty, 500, Array.Empty<Control>());
            }
            if (ShowThirdExtra)
            {
                SettingComboBox2 thirdExtraBox = new SettingComboBox2();
                thirdExtraBox.AddItem(StringLookup.GetString(-766247792), 0, (ParameterSlot)null);
                thirdExtraBox.AddItem(StringLookup.GetString(-766247605), 1, (ParameterSlot)null);
                thirdExtraBox.BindSetting(Owner.SettingsHandler[string.Concat(StringLookup.GetString(-766000783), Index.ToString(), StringLookup.GetString(-766247559))]);
                state.GridManager.CreateOneLineControl(thirdExtraBox, StringLookup.GetString(-766247668), StringLookup.GetString(-766247655), 1, Array.Empty<Control>());
            }

            state.GridManager.AddGroup(StringLookup.GetString(-766247643), false, false);
            // The channel, mode and option boxes are kept on the state because UpdateSettingStates
            // reads them when it runs.
            state.ChannelSetting = new SettingComboBox2();
            state.ChannelSetting.AddItem(StringLookup.GetString(-766247476), 0, (ParameterSlot)null);
            state.ChannelSetting.AddItem(StringLookup.GetString(-766247467), 1, (ParameterSlot)null);
            state.ChannelSetting.BindSetting(Owner.SettingsHandler[string.Concat(StringLookup.GetString(-766000783), Index.ToString(), StringLookup.GetString(-766000870))]);
            state.GridManager.CreateOneLineControl(state.ChannelSetting, StringLookup.GetString(-766247429), string.Empty, 500, Array.Empty<Control>());

            EcuSettingInput firstInput = new EcuSettingInput();
            firstInput.Bind(Owner.SettingsHandler[string.Concat(StringLookup.GetString(-766000783), Index.ToString(), StringLookup.GetString(-766000834))]);
            state.GridManager.CreateOneLineControl(firstInput, StringLookup.GetString(-766247548), StringLookup.GetString(-766247520), 501, Array.Empty<Control>());

            EcuSettingInput secondInput = new EcuSettingInput();
            secondInput.Bind(Owner.SettingsHandler[string.Concat(StringLookup.GetString(-766000783), Index.ToString(), StringLookup.GetString(-766000700))]);
            state.GridManager.CreateOneLineControl(secondInput, StringLookup.GetString(-766247340), StringLookup.GetString(-766205634), 501, Array.Empty<Control>());

            state.OptionSetting = new SettingComboBox2();
            state.OptionSetting.AddItem(StringLookup.GetString(-766247311), 0, (ParameterSlot)null);
            state.OptionSetting.AddItem(StringLookup.GetString(-766247394), 1, (ParameterSlot)null);
            state.OptionSetting.BindSetting(Owner.SettingsHandler[string.Concat(StringLookup.GetString(-766000783), Index.ToString(), StringLookup.GetString(-766247361))]);
            state.GridManager.CreateOneLineControl(state.OptionSetting, StringLookup.GetString(-766247226), string.Empty, 600, Array.Empty<Control>());

            // The table's setting name uses the same prefix, Index and suffix scheme as the other
            // fields of this entry.
            SettingsDisplayControl table = Owner.CreateSettingBinding(string.Concat(StringLookup.GetString(-766000783), Index.ToString(), StringLookup.GetString(-766247186)), state.GridManager);
            state.GridManager.AddTableControl(table, StringLookup.GetString(-766247178), StringLookup.GetString(-766205634), string.Empty, string.Empty, 601);

            // The same handler is attached to the load and commit events of the mode, channel and
            // option settings, plus the end of loading. It is then called once so the editor
            // reflects current values immediately.
            EventHandler handler = new EventHandler(state.UpdateSettingStates);
            state.ModeSetting.GetSetting().SettingLoaded += handler;
            state.ModeSetting.AddSelectionCommitted(handler);
            state.ChannelSetting.GetSetting().SettingLoaded += handler;
            state.ChannelSetting.AddSelectionCommitted(handler);
            state.OptionSetting.GetSetting().SettingLoaded += handler;
            state.OptionSetting.AddSelectionCommitted(handler);
            Owner.SettingsHandler.LoadingCompleted += handler;
            handler(Owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Builds a section with two tables, a two-way selector and two inputs. The selector drives
    /// DeviceState.OnLoaded.
    /// </summary>
    private sealed class DeviceSectionBuilder
    {
        public DataPanel Page;
        public SettingsForm2 Owner;

        internal void BuildDeviceSection(object sender, EventArgs e)
        {
            SettingsForm2.DeviceState state = new SettingsForm2.DeviceState();
            state.Context = this;
            state.MaskGroup = new SettingsLayout(Page);
            state.MaskGroup.AddGroup(StringLookup.GetString(-766343374), false, false);

            SettingsDisplayControl firstTable = Owner.CreateSettingBinding(StringLookup.GetString(-766109612), state.MaskGroup);
            state.MaskGroup.AddTableControl(firstTable, StringLookup.GetString(-766343216), StringLookup.GetString(-766278493), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 3);

            state.Selector = new SettingComboBox2();
            state.Selector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            state.Selector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            state.Selector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766343194)]);
            // The selector is stored on the state so the handler can read it. It is also the only
            // control whose events are attached below.
            state.MaskGroup.CreateOneLineControl(state.Selector, StringLookup.GetString(-766343268), string.Empty, 3, Array.Empty<Control>());

            SettingsDisplayControl secondTable = Owner.CreateSettingBinding(StringLookup.GetString(-766343261), state.MaskGroup);
            state.MaskGroup.AddTableControl(secondTable, StringLookup.GetString(-766343080), StringLookup.GetString(-766343072), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 21);

            EcuSettingInput firstInput = new EcuSettingInput();
            firstInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766343056)]);
            state.MaskGroup.CreateOneLineControl(firstInput, StringLookup.GetString(-766343139), StringLookup.GetString(-766088011), 3, Array.Empty<Control>());

            EcuSettingInput secondInput = new EcuSettingInput();
            secondInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766343134)]);
            state.MaskGroup.CreateOneLineControl(secondInput, StringLookup.GetString(-766342973), StringLookup.GetString(-766088011), 3, Array.Empty<Control>());

            // Attached to the selector's reload and commit and to the end of loading, then called
            // once for the initial state.
            EventHandler handler = new EventHandler(state.OnLoaded);
            state.Selector.GetSetting().SettingLoaded += handler;
            state.Selector.AddSelectionCommitted(handler);
            Owner.SettingsHandler.LoadingCompleted += handler;
            handler(Owner, EventArgs.Empty);
        }
    }

    private sealed class DiagnosticsSectionBuilder
    {
        public DataPanel Page;
        public SettingsForm2 Owner;

        /// <summary>
        /// Lays out seven bound inputs under one group and runs Relayout once. No handler is
        /// attached, so nothing on this section updates as values change.
        /// </summary>
        internal void BuildDiagnosticsSection(object sender, EventArgs e)
        {
            SettingsLayout layout = new SettingsLayout(Page);
            layout.AddGroup(StringLookup.GetString(-766324156), false, false);

            EcuSettingInput firstInput = new EcuSettingInput();
            firstInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766324115)]);
            layout.AddOneLineControl(firstInput, StringLookup.GetString(-766324216), StringLookup.GetString(-766000775), Array.Empty<Control>());

            EcuSettingInput secondInput = new EcuSettingInput();
            secondInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766324208)]);
            layout.AddOneLineControl(secondInput, StringLookup.GetString(-766324185), StringLookup.GetString(-766299934), Array.Empty<Control>());

            EcuSettingInput thirdInput = new EcuSettingInput();
            thirdInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766324020)]);
            layout.AddOneLineControl(thirdInput, StringLookup.GetString(-766324013), StringLookup.GetString(-766299934), Array.Empty<Control>());

            EcuSettingInput fourthInput = new EcuSettingInput();
            fourthInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766323976)]);
            layout.AddOneLineControl(fourthInput, StringLookup.GetString(-766320191), StringLookup.GetString(-766087857), Array.Empty<Control>());

            EcuSettingInput fifthInput = new EcuSettingInput();
            fifthInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766324096)]);
            layout.AddOneLineControl(fifthInput, StringLookup.GetString(-766318778), StringLookup.GetString(-766087857), Array.Empty<Control>());

            EcuSettingInput sixthInput = new EcuSettingInput();
            sixthInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766324064)]);
            layout.AddOneLineControl(sixthInput, StringLookup.GetString(-766324042), string.Empty, Array.Empty<Control>());

            EcuSettingInput seventhInput = new EcuSettingInput();
            seventhInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766323876)]);
            layout.AddOneLineControl(seventhInput, StringLookup.GetString(-766323870), string.Empty, Array.Empty<Control>());

            layout.Relayout();
        }
    }

    /// <summary>
    /// Shared by the handlers of one channel page. StatusLabel shows the module's reported build,
    /// and Builder is laid out again after settings are refreshed.
    /// </summary>
    private sealed class ChannelPageState
    {
        public Label StatusLabel;
        public SettingsLayout Builder;
        public SettingsForm2.ChannelContext6 ValueContext;

        /// <summary>
        /// Updates the status label only for events about this page's channel, and only while its
        /// parent is visible. Events of any other argument type are ignored.
        /// </summary>
        internal void OnEcuSettingsChanged(object sender, EventArgs e)
        {
            if (!ValueContext.ParentHost.Visible)
            {
                return;
            }
            ECUSettingsHandler.EcuSettingsArgs args = e as ECUSettingsHandler.EcuSettingsArgs;
            if (args == null)
            {
                return;
            }
            if (args.Module == ValueContext.Channel)
            {
                // A build of 65535 takes the red branch, which shows the module name plus
                // looked-up text instead of a number.
                if (args.Version.Build == 65535)
                {
                    StatusLabel.ForeColor = Color.Red;
                    StatusLabel.Text = SettingsForm2.GetExpModuleName(ValueContext.Channel) + StringLookup.GetString(-766358463);
                    return;
                }
                // Any other build is shown as a plain number in green.
                StatusLabel.ForeColor = Color.LimeGreen;
                StatusLabel.Text = args.Version.Build.ToString();
            }
        }

        /// <summary>
        /// Lays out again only after loading has finished, so the layout is not recomputed for
        /// every setting loaded along the way.
        /// </summary>
        internal void OnSettingsRefresh(object sender, EventArgs e)
        {
            if (ValueContext.Host.SettingsHandler.IsLoading)
            {
                return;
            }
            Builder.Relayout();
        }
    }

    private static class TextRotation
    {
        /// <summary>
        /// Replaces each ASCII letter with the one 13 places further along, wrapping within its
        /// case, and leaves every other character as it is. For example, a becomes n and N becomes
        /// A. Applying it twice gives back the original text.
        /// </summary>
        public static string RotateLetters(string text)
        {
            char[] chars = text.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                int c = chars[i];
                if (c >= 'a' && c <= 'z')
                {
                    // Letters after m move back 13 and the rest move forward 13, so the result
                    // stays between a and z.
                    c = c > 'm' ? c - 13 : c + 13;
                }
                else if (c >= 'A' && c <= 'Z')
                {
                    c = c > 'M' ? c - 13 : c + 13;
                }
                chars[i] = (char)c;
            }
            return new string(chars);
        }
    }

    private sealed partial class ConfigHost
    {
        /// <summary>
        /// Owner carries refreshCount, which both handlers below increase.
        /// </summary>
        public SettingsForm2 Owner;
        public SettingsLayout Builder;
        public DataPanel Host;
        public SourceGrid.Grid Grid;

        /// <summary>
        /// Logs the counter and then refreshes rows, even while settings are loading. The
        /// post-increment logs the value from before the increase, so the first call logs 0 when
        /// the counter starts at 0.
        /// </summary>
        internal void OnCounterStep(object sender, EventArgs e)
        {
            Console.WriteLine(string.Format(StringLookup.GetString(-766301243), Owner.refreshCount++));
            RefreshRows();
        }

        /// <summary>
        /// Does the same as OnCounterStep, but skips both the log and the refresh while settings
        /// are loading, so the counter does not move during a load.
        /// </summary>
        internal void OnCounterChanged(object sender, EventArgs e)
        {
            if (Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            Console.WriteLine(string.Format(StringLookup.GetString(-766301243), Owner.refreshCount++));
            RefreshRows();
        }
    }
}
