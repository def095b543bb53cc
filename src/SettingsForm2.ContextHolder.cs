/*
 * Builds two settings pages at runtime. Each page is made of combo boxes, numeric inputs and table
 * panels, each bound to a named entry in a settings handler and appended row by row to a
 * SettingsLayout under group headings. BuildPage and BuildAdvancedPage each create a fresh state
 * object, OutputMaskHandler or AdvancedContext, that keeps the layout and the selectors other rows
 * depend on. Each method then hooks one refresh handler to those selectors' commit events, to each
 * selector's bound SettingLoaded event and to the handler's LoadingCompleted event, and calls it
 * once so the page starts consistent. ValueEditor.EditValue and EditAdvancedValue take a number
 * from a SizeInputForm dialog, write it into one setting and raise that setting's loaded event.
 * All visible text and every setting key come from StringLookup by integer key.
 */
#pragma warning disable
#pragma warning disable CS1591 
#pragma warning disable CS8981
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
#pragma warning disable CS0169
    private sealed partial class ContextHolder
    {
        /// <summary>
        /// Has the (object, EventArgs) event-handler shape so it can be attached to an event, and
        /// ignores both arguments. Rows appear in the order the statements run, so moving a block
        /// moves its row on the page. The selectors that must stay reachable after this method
        /// returns are stored on the state object; every other control is a local that only the
        /// layout keeps.
        /// </summary>
        internal void BuildPage(object e, EventArgs p)
        {
            // A new state object is made on each call, so building the page twice gives two
            // independent sets of selectors. The handlers hooked to events at the end are bound to
            // this instance, so those event sources keep it alive.
            OutputMaskHandler state = new OutputMaskHandler();
            // Gives the state object a reference back to this holder, so its handlers can reach
            // the holder's members after BuildPage has returned.
            state.Context = this;
            // Every group and row below is appended to this one layout, which is created over
            // Model and stored on the state so that later handlers can reach it.
            state.OutputMask = new SettingsLayout(Model);
            // AddGroup opens a heading section for the rows that follow it. Every call on this
            // page passes doubleLine and shownew as false.
            state.OutputMask.AddGroup(StringLookup.GetString(-766303307), doubleLine: false, shownew: false);
            // A plain label with white text and automatic sizing. It is added through
            // AddOneLineControl with two empty strings, not through CreateOneLineControl, so it
            // takes no trailing integer.
            Label infoLabel = new Label();
            infoLabel.ForeColor = Color.White;
            infoLabel.AutoSize = true;
            infoLabel.Text = StringLookup.GetString(-766401794);
            state.OutputMask.AddOneLineControl(infoLabel, string.Empty, string.Empty);
            state.OutputMask.AddGroup(StringLookup.GetString(-766316183), doubleLine: false, shownew: false);
            // Each AddItem pairs a lookup text with an integer. BindSetting then ties the box to
            // the handler entry whose name the lookup returns, and the indexer is keyed by that
            // string.
            SettingComboBox2 optionBox1 = new SettingComboBox2();
            optionBox1.AddItem(StringLookup.GetString(-766160180), 0);
            optionBox1.AddItem(StringLookup.GetString(-766299448), 1);
            optionBox1.AddItem(StringLookup.GetString(-766401544), 2);
            optionBox1.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766341376)]);
            // CreateOneLineControl takes the control, a caption text, a second text (empty here)
            // and a trailing integer. The integer varies across rows on this page (1, 2, 11, 21 to
            // 24, 111, 401) and is passed on unchanged.
            state.OutputMask.CreateOneLineControl(optionBox1, StringLookup.GetString(-766401657), string.Empty, 1);
            // Uses the same three item texts and values as optionBox1 but binds to a different
            // setting key.
            SettingComboBox2 optionBox2 = new SettingComboBox2();
            optionBox2.AddItem(StringLookup.GetString(-766160180), 0);
            optionBox2.AddItem(StringLookup.GetString(-766299448), 1);
            optionBox2.AddItem(StringLookup.GetString(-766401544), 2);
            optionBox2.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766401617)]);
            state.OutputMask.CreateOneLineControl(optionBox2, StringLookup.GetString(-766401614), string.Empty, 1);
            // Three choices valued 0 to 2, with their own item texts.
            SettingComboBox2 optionBox3 = new SettingComboBox2();
            optionBox3.AddItem(StringLookup.GetString(-766160360), 0);
            optionBox3.AddItem(StringLookup.GetString(-766401446), 1);
            optionBox3.AddItem(StringLookup.GetString(-766401425), 2);
            optionBox3.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766401409)]);
            state.OutputMask.CreateOneLineControl(optionBox3, StringLookup.GetString(-766401530), string.Empty, 1);
            // A two-choice box. Unlike the boxes above, its row passes a non-empty second text to
            // CreateOneLineControl.
            SettingComboBox2 optionBox4 = new SettingComboBox2();
            optionBox4.AddItem(StringLookup.GetString(-766013126), 0);
            optionBox4.AddItem(StringLookup.GetString(-766401498), 1);
            optionBox4.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766401340)]);
            state.OutputMask.CreateOneLineControl(optionBox4, StringLookup.GetString(-766401308), StringLookup.GetString(-766401401), 1);
            state.OutputMask.AddGroup(StringLookup.GetString(-766401360), doubleLine: false, shownew: false);
            // Numeric inputs are bound with Bind rather than BindSetting. Most of their rows share
            // the second text keyed -766000775.
            EcuSettingInput valueInput1 = new EcuSettingInput();
            valueInput1.Bind(Owner.SettingsHandler[StringLookup.GetString(-766401209)]);
            state.OutputMask.CreateOneLineControl(valueInput1, StringLookup.GetString(-766401173), StringLookup.GetString(-766000775), 1);
            state.OutputMask.AddGroup(StringLookup.GetString(-766401167), doubleLine: false, shownew: false);
            // Kept on the state because LoadPartialSettings, hooked below, belongs to that object.
            // The box starts with one fixed item valued 0, and FillOptions then adds entries from
            // the option list named by the lookup.
            state.ModeSelector = new SettingComboBox2();
            state.ModeSelector.AddItem(StringLookup.GetString(-766310908), 0);
            // FillOptions receives the field by ref, so it may replace the instance. BindSetting,
            // CreateOneLineControl and AddValueChanged all read state.ModeSelector after this
            // call, which makes them act on whatever instance the field then holds.
            Owner.OptionLists.FillOptions(ref state.ModeSelector, StringLookup.GetString(-766401262));
            state.ModeSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766401248)]);
            state.OutputMask.CreateOneLineControl(state.ModeSelector, StringLookup.GetString(-766401227), string.Empty, 1);
            // LoadPartialSettings is hooked through AddValueChanged only. This selector is not one
            // of those wired to the refresh handler at the end.
            state.ModeSelector.AddValueChanged(state.LoadPartialSettings);
            state.OutputMask.AddGroup(StringLookup.GetString(-766401084), doubleLine: false, shownew: false);
            // FuelSelector is one of the state-held selectors that trigger the refresh handler
            // once it is wired up at the end of the method.
            state.FuelSelector = new SettingComboBox2();
            state.FuelSelector.AddItem(StringLookup.GetString(-765987668), 0);
            state.FuelSelector.AddItem(StringLookup.GetString(-766272444), 1);
            state.FuelSelector.AddItem(StringLookup.GetString(-766334336), 2);
            state.FuelSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766401044)]);
            state.OutputMask.CreateOneLineControl(state.FuelSelector, StringLookup.GetString(-766401035), string.Empty, 1);
            EcuSettingInput valueInput2 = new EcuSettingInput();
            valueInput2.Bind(Owner.SettingsHandler[StringLookup.GetString(-766401148)]);
            // Three consecutive inputs share trailing value 24, unlike the value 1 used by most
            // rows in this group.
            state.OutputMask.CreateOneLineControl(valueInput2, StringLookup.GetString(-766312365), StringLookup.GetString(-766000775), 24);
            EcuSettingInput valueInput3 = new EcuSettingInput();
            valueInput3.Bind(Owner.SettingsHandler[StringLookup.GetString(-766401131)]);
            state.OutputMask.CreateOneLineControl(valueInput3, StringLookup.GetString(-766312444), StringLookup.GetString(-766000775), 24);
            EcuSettingInput valueInput4 = new EcuSettingInput();
            valueInput4.Bind(Owner.SettingsHandler[StringLookup.GetString(-766401114)]);
            state.OutputMask.CreateOneLineControl(valueInput4, StringLookup.GetString(-766312395), StringLookup.GetString(-766000775), 24);
            // Two two-choice boxes follow, each with its own item texts and setting key.
            SettingComboBox2 optionBox5 = new SettingComboBox2();
            optionBox5.AddItem(StringLookup.GetString(-765999915), 0);
            optionBox5.AddItem(StringLookup.GetString(-765999890), 1);
            optionBox5.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766401097)]);
            state.OutputMask.CreateOneLineControl(optionBox5, StringLookup.GetString(-766400930), string.Empty, 1);
            SettingComboBox2 optionBox6 = new SettingComboBox2();
            optionBox6.AddItem(StringLookup.GetString(-765995800), 0);
            optionBox6.AddItem(StringLookup.GetString(-765995936), 1);
            optionBox6.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766400904)]);
            state.OutputMask.CreateOneLineControl(optionBox6, StringLookup.GetString(-766401012), string.Empty, 1);
            EcuSettingInput valueInput5 = new EcuSettingInput();
            valueInput5.Bind(Owner.SettingsHandler[StringLookup.GetString(-766400996)]);
            state.OutputMask.CreateOneLineControl(valueInput5, StringLookup.GetString(-766308873), StringLookup.GetString(-766000775), 1);
            EcuSettingInput valueInput6 = new EcuSettingInput();
            valueInput6.Bind(Owner.SettingsHandler[StringLookup.GetString(-766400977)]);
            state.OutputMask.CreateOneLineControl(valueInput6, StringLookup.GetString(-766299265), StringLookup.GetString(-766000775), 1);
            // This input's row uses second text -766296420, where the inputs around it use
            // -766000775.
            EcuSettingInput valueInput7 = new EcuSettingInput();
            valueInput7.Bind(Owner.SettingsHandler[StringLookup.GetString(-766400972)]);
            state.OutputMask.CreateOneLineControl(valueInput7, StringLookup.GetString(-766278117), StringLookup.GetString(-766296420), 1);
            state.OutputMask.AddGroup(StringLookup.GetString(-766400825), doubleLine: false, shownew: false);
            // IgnitionSelector and BoostSelector are kept on the state so the refresh handler can
            // be attached to them later in this method.
            state.IgnitionSelector = new SettingComboBox2();
            state.IgnitionSelector.AddItem(StringLookup.GetString(-766400774), 0);
            state.IgnitionSelector.AddItem(StringLookup.GetString(-766400874), 1);
            state.IgnitionSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766400677)]);
            // Rows in this group use trailing values 2, 22 and 21 instead of 1.
            state.OutputMask.CreateOneLineControl(state.IgnitionSelector, StringLookup.GetString(-766400670), string.Empty, 2);
            state.BoostSelector = new SettingComboBox2();
            state.BoostSelector.AddItem(StringLookup.GetString(-766301270), 0);
            state.BoostSelector.AddItem(StringLookup.GetString(-766300574), 1);
            state.BoostSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766400650)]);
            state.OutputMask.CreateOneLineControl(state.BoostSelector, StringLookup.GetString(-766400747), string.Empty, 22);
            EcuSettingInput valueInput8 = new EcuSettingInput();
            valueInput8.Bind(Owner.SettingsHandler[StringLookup.GetString(-766400574)]);
            state.OutputMask.CreateOneLineControl(valueInput8, StringLookup.GetString(-766400529), StringLookup.GetString(-766000775), 21);
            EcuSettingInput valueInput9 = new EcuSettingInput();
            valueInput9.Bind(Owner.SettingsHandler[StringLookup.GetString(-766400524)]);
            state.OutputMask.CreateOneLineControl(valueInput9, StringLookup.GetString(-766400616), StringLookup.GetString(-766000775), 2);
            EcuSettingInput valueInput10 = new EcuSettingInput();
            valueInput10.Bind(Owner.SettingsHandler[StringLookup.GetString(-766400599)]);
            state.OutputMask.CreateOneLineControl(valueInput10, StringLookup.GetString(-766400579), StringLookup.GetString(-766000775), 2);
            EcuSettingInput valueInput11 = new EcuSettingInput();
            valueInput11.Bind(Owner.SettingsHandler[StringLookup.GetString(-766400434)]);
            state.OutputMask.CreateOneLineControl(valueInput11, StringLookup.GetString(-766400430), StringLookup.GetString(-766000775), 2);
            state.OutputMask.AddGroup(StringLookup.GetString(-766400413), doubleLine: false, shownew: false);
            // CreateSettingBinding builds a display control for the named setting against this
            // layout. AddTableControl then adds it with a caption, a shared second text
            // (-766400467), two empty strings and trailing value 23.
            SettingsDisplayControl tableControl1 = Owner.CreateSettingBinding(StringLookup.GetString(-766400505), state.OutputMask);
            state.OutputMask.AddTableControl(tableControl1, StringLookup.GetString(-766309596), StringLookup.GetString(-766400467), string.Empty, string.Empty, 23);
            SettingsDisplayControl tableControl2 = Owner.CreateSettingBinding(StringLookup.GetString(-766400452), state.OutputMask);
            state.OutputMask.AddTableControl(tableControl2, StringLookup.GetString(-766309414), StringLookup.GetString(-766400467), string.Empty, string.Empty, 23);
            SettingsDisplayControl tableControl3 = Owner.CreateSettingBinding(StringLookup.GetString(-766400318), state.OutputMask);
            state.OutputMask.AddTableControl(tableControl3, StringLookup.GetString(-766309392), StringLookup.GetString(-766400467), string.Empty, string.Empty, 23);
            state.OutputMask.AddGroup(StringLookup.GetString(-766400280), doubleLine: false, shownew: false);
            // SpeedSelector offers three choices valued 0 to 2 and is stored on the state for the
            // refresh wiring.
            state.SpeedSelector = new SettingComboBox2();
            state.SpeedSelector.AddItem(StringLookup.GetString(-765987255), 0);
            state.SpeedSelector.AddItem(StringLookup.GetString(-766400257), 1);
            state.SpeedSelector.AddItem(StringLookup.GetString(-766400368), 2);
            state.SpeedSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766400347)]);
            state.OutputMask.CreateOneLineControl(state.SpeedSelector, StringLookup.GetString(-766400188), string.Empty, 1);
            // This panel is configured by hand instead of through CreateSettingBinding. It is
            // given a secondary and a primary setting, an index taken from the named real-time
            // entry via GetIndex, the real-time and settings handlers, the layout and
            // Owner.DefaultTheme.
            EcuSettingPanel settingPanel1 = new EcuSettingPanel();
            settingPanel1.SetSecondarySetting(Owner.SettingsHandler[StringLookup.GetString(-766400160)]);
            settingPanel1.SetPrimarySetting(Owner.SettingsHandler[StringLookup.GetString(-766400254)]);
            // Reads Owner.RealtimeData by name while the page is being built, so that entry must
            // already be present when BuildPage runs.
            settingPanel1.SetValueIndex(Owner.RealtimeData[StringLookup.GetString(-766400220)].GetIndex());
            settingPanel1.realtimeHandler = Owner.RealtimeData;
            settingPanel1.SetDisplayOptions(state.OutputMask);
            settingPanel1.settingsHandler = Owner.SettingsHandler;
            settingPanel1.connectionInfo = Owner.DefaultTheme;
            // Uses the five-argument AddTableControl overload. Its caption reuses the key of the
            // group heading opened above (-766400280).
            state.OutputMask.AddTableControl(settingPanel1, StringLookup.GetString(-766400280), StringLookup.GetString(-766400062), StringLookup.GetString(-766400046), 31);
            // The next two tables share the panel's second text (-766400062) and use trailing
            // value 32 instead of 31.
            SettingsDisplayControl tableControl4 = Owner.CreateSettingBinding(StringLookup.GetString(-766400003), state.OutputMask);
            state.OutputMask.AddTableControl(tableControl4, StringLookup.GetString(-766400098), StringLookup.GetString(-766400062), string.Empty, string.Empty, 32);
            SettingsDisplayControl tableControl5 = Owner.CreateSettingBinding(StringLookup.GetString(-766400079), state.OutputMask);
            state.OutputMask.AddTableControl(tableControl5, StringLookup.GetString(-766399918), StringLookup.GetString(-766400062), string.Empty, string.Empty, 32);
            state.OutputMask.AddGroup(StringLookup.GetString(-766399883), doubleLine: false, shownew: false);
            // ShiftSelector gets only one fixed item valued 0, and unlike ModeSelector no
            // FillOptions call adds more.
            state.ShiftSelector = new SettingComboBox2();
            state.ShiftSelector.AddItem(StringLookup.GetString(-766363019), 0);
            state.ShiftSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766007022)]);
            state.OutputMask.CreateOneLineControl(state.ShiftSelector, StringLookup.GetString(-766399942), string.Empty, 1);
            // Reuses the first two item texts from optionBox1, valued 0 and 1. Its row and the
            // LimiterSelector row use trailing value 111.
            SettingComboBox2 optionBox7 = new SettingComboBox2();
            optionBox7.AddItem(StringLookup.GetString(-766160180), 0);
            optionBox7.AddItem(StringLookup.GetString(-766299448), 1);
            optionBox7.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766006983)]);
            state.OutputMask.CreateOneLineControl(optionBox7, StringLookup.GetString(-766399805), string.Empty, 111);
            // LimiterSelector offers three choices valued 0 to 2 and is kept on the state for the
            // refresh wiring.
            state.LimiterSelector = new SettingComboBox2();
            state.LimiterSelector.AddItem(StringLookup.GetString(-766399763), 0);
            state.LimiterSelector.AddItem(StringLookup.GetString(-766399753), 1);
            state.LimiterSelector.AddItem(StringLookup.GetString(-766098867), 2);
            state.LimiterSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766006835)]);
            state.OutputMask.CreateOneLineControl(state.LimiterSelector, StringLookup.GetString(-766399856), string.Empty, 111);
            // Three inputs with trailing value 11 follow the limiter selector.
            EcuSettingInput valueInput12 = new EcuSettingInput();
            valueInput12.Bind(Owner.SettingsHandler[StringLookup.GetString(-766399816)]);
            state.OutputMask.CreateOneLineControl(valueInput12, StringLookup.GetString(-766399666), StringLookup.GetString(-766000775), 11);
            EcuSettingInput valueInput13 = new EcuSettingInput();
            valueInput13.Bind(Owner.SettingsHandler[StringLookup.GetString(-766399638)]);
            state.OutputMask.CreateOneLineControl(valueInput13, StringLookup.GetString(-766399632), StringLookup.GetString(-766000775), 11);
            EcuSettingInput valueInput14 = new EcuSettingInput();
            valueInput14.Bind(Owner.SettingsHandler[StringLookup.GetString(-766399716)]);
            state.OutputMask.CreateOneLineControl(valueInput14, StringLookup.GetString(-766399710), StringLookup.GetString(-766000775), 11);
            // Built the same way as settingPanel1 but with its own two settings and real-time
            // entry. It is added with trailing value 12.
            EcuSettingPanel settingPanel2 = new EcuSettingPanel();
            settingPanel2.SetSecondarySetting(Owner.SettingsHandler[StringLookup.GetString(-766399538)]);
            settingPanel2.SetPrimarySetting(Owner.SettingsHandler[StringLookup.GetString(-766399511)]);
            settingPanel2.SetValueIndex(Owner.RealtimeData[StringLookup.GetString(-766399499)].GetIndex());
            settingPanel2.realtimeHandler = Owner.RealtimeData;
            settingPanel2.SetDisplayOptions(state.OutputMask);
            settingPanel2.settingsHandler = Owner.SettingsHandler;
            settingPanel2.connectionInfo = Owner.DefaultTheme;
            state.OutputMask.AddTableControl(settingPanel2, StringLookup.GetString(-766399594), StringLookup.GetString(-766399559), StringLookup.GetString(-766399421), 12);
            // Shares caption and second text with settingPanel2's row and uses trailing value 13.
            SettingsDisplayControl tableControl6 = Owner.CreateSettingBinding(StringLookup.GetString(-766399384), state.OutputMask);
            state.OutputMask.AddTableControl(tableControl6, StringLookup.GetString(-766399594), StringLookup.GetString(-766399559), string.Empty, string.Empty, 13);
            state.OutputMask.AddGroup(StringLookup.GetString(-766399369), doubleLine: false, shownew: false);
            // The first item is valued 0, and the remaining items carry the integers written
            // beside them rather than their list positions.
            SettingComboBox2 optionBox8 = new SettingComboBox2();
            optionBox8.AddItem(StringLookup.GetString(-766160180), 0);
            optionBox8.AddItem(StringLookup.GetString(-766311971), 30);
            optionBox8.AddItem(StringLookup.GetString(-766295616), 30);
            optionBox8.AddItem(StringLookup.GetString(-766300408), 20);
            optionBox8.AddItem(StringLookup.GetString(-766300416), 10);
            optionBox8.AddItem(StringLookup.GetString(-766300392), 8);
            optionBox8.AddItem(StringLookup.GetString(-766300400), 6);
            optionBox8.AddItem(StringLookup.GetString(-766300376), 4);
            optionBox8.AddItem(StringLookup.GetString(-766311956), 2);
            optionBox8.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766399469)]);
            state.OutputMask.CreateOneLineControl(optionBox8, StringLookup.GetString(-766399432), string.Empty, 1);
            // Repeats optionBox8's item list exactly but binds to a different setting key.
            SettingComboBox2 optionBox9 = new SettingComboBox2();
            optionBox9.AddItem(StringLookup.GetString(-766160180), 0);
            optionBox9.AddItem(StringLookup.GetString(-766311971), 30);
            optionBox9.AddItem(StringLookup.GetString(-766295616), 30);
            optionBox9.AddItem(StringLookup.GetString(-766300408), 20);
            optionBox9.AddItem(StringLookup.GetString(-766300416), 10);
            optionBox9.AddItem(StringLookup.GetString(-766300392), 8);
            optionBox9.AddItem(StringLookup.GetString(-766300400), 6);
            optionBox9.AddItem(StringLookup.GetString(-766300376), 4);
            optionBox9.AddItem(StringLookup.GetString(-766311956), 2);
            optionBox9.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766399281)]);
            state.OutputMask.CreateOneLineControl(optionBox9, StringLookup.GetString(-766399276), string.Empty, 1);
            // AuxSelector is kept on the state for the refresh wiring. The two inputs after it use
            // trailing value 401.
            state.AuxSelector = new SettingComboBox2();
            state.AuxSelector.AddItem(StringLookup.GetString(-766399237), 0);
            state.AuxSelector.AddItem(StringLookup.GetString(-766399332), 1);
            state.AuxSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766399157)]);
            state.OutputMask.CreateOneLineControl(state.AuxSelector, StringLookup.GetString(-766399149), string.Empty, 1);
            EcuSettingInput valueInput15 = new EcuSettingInput();
            valueInput15.Bind(Owner.SettingsHandler[StringLookup.GetString(-766399108)]);
            state.OutputMask.CreateOneLineControl(valueInput15, StringLookup.GetString(-766399229), StringLookup.GetString(-766000775), 401);
            EcuSettingInput valueInput16 = new EcuSettingInput();
            valueInput16.Bind(Owner.SettingsHandler[StringLookup.GetString(-766399196)]);
            state.OutputMask.CreateOneLineControl(valueInput16, StringLookup.GetString(-766399029), StringLookup.GetString(-766000775), 401);
            // The last groups hold plain numeric inputs, all with trailing value 1. Two of them
            // use second text -766087857.
            state.OutputMask.AddGroup(StringLookup.GetString(-766158698), doubleLine: false, shownew: false);
            EcuSettingInput valueInput17 = new EcuSettingInput();
            valueInput17.Bind(Owner.SettingsHandler[StringLookup.GetString(-766398996)]);
            state.OutputMask.CreateOneLineControl(valueInput17, StringLookup.GetString(-766398989), StringLookup.GetString(-766000775), 1);
            EcuSettingInput valueInput18 = new EcuSettingInput();
            valueInput18.Bind(Owner.SettingsHandler[StringLookup.GetString(-766399085)]);
            state.OutputMask.CreateOneLineControl(valueInput18, StringLookup.GetString(-766399046), StringLookup.GetString(-766000775), 1);
            state.OutputMask.AddGroup(StringLookup.GetString(-766398886), doubleLine: false, shownew: false);
            EcuSettingInput valueInput19 = new EcuSettingInput();
            valueInput19.Bind(Owner.SettingsHandler[StringLookup.GetString(-766398867)]);
            state.OutputMask.CreateOneLineControl(valueInput19, StringLookup.GetString(-766398968), StringLookup.GetString(-766087857), 1);
            EcuSettingInput valueInput20 = new EcuSettingInput();
            valueInput20.Bind(Owner.SettingsHandler[StringLookup.GetString(-766398959)]);
            state.OutputMask.CreateOneLineControl(valueInput20, StringLookup.GetString(-766398916), StringLookup.GetString(-766087857), 1);
            EcuSettingInput valueInput21 = new EcuSettingInput();
            valueInput21.Bind(Owner.SettingsHandler[StringLookup.GetString(-766398779)]);
            state.OutputMask.CreateOneLineControl(valueInput21, StringLookup.GetString(-766398728), StringLookup.GetString(-766000775), 1);
            // One delegate instance is created and reused for every subscription below, so each
            // event calls the same ApplyOutputMask on this page's state.
            EventHandler refreshHandler = state.ApplyOutputMask;
            // Each selector is hooked twice: AddSelectionCommitted for a choice made in the box,
            // and SettingLoaded for a value that arrives in the bound setting itself, such as
            // through SendLoadedEvent.
            state.FuelSelector.AddSelectionCommitted(refreshHandler);
            // GetSetting is called after BindSetting has run above, so it refers to the setting
            // this box was bound to.
            state.FuelSelector.GetSetting().SettingLoaded += refreshHandler;
            state.LimiterSelector.AddSelectionCommitted(refreshHandler);
            state.LimiterSelector.GetSetting().SettingLoaded += refreshHandler;
            state.IgnitionSelector.AddSelectionCommitted(refreshHandler);
            state.IgnitionSelector.GetSetting().SettingLoaded += refreshHandler;
            state.SpeedSelector.AddSelectionCommitted(refreshHandler);
            state.SpeedSelector.GetSetting().SettingLoaded += refreshHandler;
            state.BoostSelector.AddSelectionCommitted(refreshHandler);
            state.BoostSelector.GetSetting().SettingLoaded += refreshHandler;
            state.ShiftSelector.AddSelectionCommitted(refreshHandler);
            state.ShiftSelector.GetSetting().SettingLoaded += refreshHandler;
            state.AuxSelector.AddSelectionCommitted(refreshHandler);
            state.AuxSelector.GetSetting().SettingLoaded += refreshHandler;
            // A full load of settings also triggers a refresh, in addition to the per-setting
            // SettingLoaded events. A single load can therefore run the handler several times.
            Owner.SettingsHandler.LoadingCompleted += refreshHandler;
            // Runs the handler once now, with Owner as sender, so the page matches current values
            // before any of the events above has fired.
            refreshHandler(Owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Holds what one button-driven value edit needs: the setting key to write, the caption button,
    /// the layout and input used to place that button, and the host whose Owner exposes the
    /// settings handler.
    /// </summary>
    private sealed class ValueEditor
    {
        /// <summary>
        /// Name of the settings-handler entry that EditValue overwrites.
        /// </summary>
        public string ValueKey;

        /// <summary>
        /// Button that PlaceLabel moves beside Anchor.
        /// </summary>
        public AutoSizeButton Caption;

        /// <summary>
        /// Layout whose GetControlLocation turns the point computed in PlaceLabel into the button's
        /// location.
        /// </summary>
        public SettingsLayout Builder;

        public EcuSettingInput Anchor;

        /// <summary>
        /// Gives EditValue access to Owner.SettingsHandler through Host.Owner.
        /// </summary>
        public FuelNodeState Host;

        /// <summary>
        /// Shows a SizeInputForm through DialogShadowHelper.ShowShadowedDialog with a null second
        /// argument, 15 and 0.5. Only an OK result changes anything, so any other result leaves the
        /// setting as it was.
        /// </summary>
        internal void EditValue(object e, EventArgs p)
        {
            SizeInputForm dialog = new SizeInputForm();
            if (DialogShadowHelper.ShowShadowedDialog(dialog, null, 15, 0.5) == DialogResult.OK)
            {
                // Writes the dialog's Result as a double and then raises the setting's loaded
                // event. Handlers subscribed to SettingLoaded, like the refresh handlers in
                // BuildPage, therefore see the new value. Both lines look the key up separately.
                Host.Owner.SettingsHandler[ValueKey].ValueDouble = dialog.Result;
                Host.Owner.SettingsHandler[ValueKey].SendLoadedEvent();
            }
        }

        /// <summary>
        /// Places the caption 50 scaled units to the right of Anchor's right edge, level with its
        /// top. For example, if ScaleInt(50) returns 75, an anchor with Right 200 and Top 40 gives
        /// Point(275, 40), which is then passed to GetControlLocation with the anchor.
        /// </summary>
        internal void PlaceLabel(object e, EventArgs p)
        {
            Caption.Location = Builder.GetControlLocation(new Point(Anchor.Right + ScaleManager.ScaleInt(50), Anchor.Top), Anchor);
            // Brings the button to the front of the z-order so other controls in the same
            // container do not cover it.
            Caption.BringToFront();
        }
    }

    /// <summary>
    /// Builds the advanced page on a DataPanel and edits one of its settings through a button. It
    /// pairs the panel (Owner), which is both the layout base and the button's container, with
    /// ParentForm, which supplies SettingsHandler.
    /// </summary>
    private sealed class AdvancedPageBuilder
    {
        public DataPanel Owner;

        public SettingsForm2 ParentForm;

        /// <summary>
        /// Follows the same pattern as BuildPage. It makes a fresh AdvancedContext, fills its
        /// layout, keeps four selectors plus the anchor input and button on the state, and wires
        /// RefreshPanelVisibility at the end.
        /// </summary>
        internal void BuildAdvancedPage(object e, EventArgs p)
        {
            AdvancedContext state = new AdvancedContext();
            state.Context = this;
            state.Notifier = new SettingsLayout(Owner);
            state.Notifier.AddGroup(StringLookup.GetString(-766261508), doubleLine: false, shownew: false);
            state.ThirdSelector = new SettingComboBox2();
            state.ThirdSelector.AddItem(StringLookup.GetString(-766261629), 0);
            state.ThirdSelector.AddItem(StringLookup.GetString(-766261592), 1);
            state.ThirdSelector.AddItem(StringLookup.GetString(-766261571), 2);
            state.ThirdSelector.AddItem(StringLookup.GetString(-766261440), 3);
            state.ThirdSelector.AddItem(StringLookup.GetString(-766261421), 4);
            state.ThirdSelector.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766261402)]);
            // Rows here mix AddOneLineControl, which takes no trailing integer, and
            // CreateOneLineControl, which does (10, 30 and 101 to 106 on this page).
            state.Notifier.AddOneLineControl(state.ThirdSelector, StringLookup.GetString(-766172020), string.Empty);
            SettingComboBox2 optionBox1 = new SettingComboBox2();
            optionBox1.AddItem(StringLookup.GetString(-766261503), 0);
            optionBox1.AddItem(StringLookup.GetString(-766261442), 1);
            optionBox1.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766261298)]);
            state.Notifier.AddOneLineControl(optionBox1, StringLookup.GetString(-766261272), string.Empty);
            state.Notifier.AddGroup(StringLookup.GetString(-766261255), doubleLine: false, shownew: false);
            state.FirstSelector = new SettingComboBox2();
            state.FirstSelector.AddItem(StringLookup.GetString(-766261364), 0);
            state.FirstSelector.AddItem(StringLookup.GetString(-766261315), 1);
            state.FirstSelector.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766261153)]);
            state.Notifier.AddOneLineControl(state.FirstSelector, StringLookup.GetString(-766261125), string.Empty);
            EcuSettingInput valueInput1 = new EcuSettingInput();
            valueInput1.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766261234)]);
            state.Notifier.CreateOneLineControl(valueInput1, StringLookup.GetString(-766261208), string.Empty, 10);
            // Anchor is bound to key -766261196, the same key EditAdvancedValue writes. The button
            // created next therefore edits the value this input shows.
            state.Anchor = new EcuSettingInput();
            state.Anchor.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766261196)]);
            state.Notifier.CreateOneLineControl(state.Anchor, StringLookup.GetString(-766261034), StringLookup.GetString(-766086325), 10);
            // A transparent button with a fixed 120 by 22 pixel size. It is added straight to
            // Owner.Controls rather than as a layout row, so the layout does not place it.
            // AddChangedHandler registers state.PositionPanel with the layout for that purpose.
            state.Panel = new AutoSizeButton();
            state.Panel.BackColor = Color.Transparent;
            state.Panel.Text = StringLookup.GetString(-766261001);
            state.Panel.Width = 120;
            state.Panel.Height = 22;
            Owner.Controls.Add(state.Panel);
            // A click runs EditAdvancedValue on this builder, not a method of the state object.
            state.Panel.Click += EditAdvancedValue;
            state.Notifier.AddChangedHandler(state.PositionPanel);
            SettingComboBox2 optionBox2 = new SettingComboBox2();
            optionBox2.AddItem(StringLookup.GetString(-766261094), 0);
            optionBox2.AddItem(StringLookup.GetString(-766261097), 1);
            optionBox2.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766261064)]);
            state.Notifier.AddOneLineControl(optionBox2, StringLookup.GetString(-766260903), string.Empty);
            state.Notifier.AddGroup(StringLookup.GetString(-766260894), doubleLine: false, shownew: false);
            // FourthSelector is kept on the state for the refresh wiring. The numbered inputs that
            // follow it are built in a loop.
            state.FourthSelector = new SettingComboBox2();
            state.FourthSelector.AddItem(StringLookup.GetString(-766260876), 0);
            state.FourthSelector.AddItem(StringLookup.GetString(-766260992), 1);
            state.FourthSelector.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766260963)]);
            state.Notifier.AddOneLineControl(state.FourthSelector, StringLookup.GetString(-766260894), string.Empty);
            // Runs for index 1 to 6 and creates six inputs. Each setting key is the lookup text
            // with the index appended, and each caption is prefix, index, suffix. For index 3 the
            // key ends in "3" and the trailing value is 103, so the six rows carry 101 to 106.
            for (int index = 1; index < 7; index++)
            {
                EcuSettingInput channelInput = new EcuSettingInput();
                channelInput.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766260932) + index.ToString()]);
                state.Notifier.CreateOneLineControl(channelInput, StringLookup.GetString(-766260793) + index.ToString() + StringLookup.GetString(-766260781), string.Empty, 100 + index);
            }

            state.Notifier.AddGroup(StringLookup.GetString(-766260768), doubleLine: false, shownew: false);
            // SecondSelector reuses BoostSelector's first item text from the main page for value
            // 0.
            state.SecondSelector = new SettingComboBox2();
            state.SecondSelector.AddItem(StringLookup.GetString(-766301270), 0);
            state.SecondSelector.AddItem(StringLookup.GetString(-766260854), 1);
            state.SecondSelector.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766260828)]);
            state.Notifier.AddOneLineControl(state.SecondSelector, StringLookup.GetString(-766260665), string.Empty);
            // The only box here whose values start at 1 (1 to 4) with no item valued 0. Its item
            // texts partly match those of optionBox8 and optionBox9 on the main page.
            SettingComboBox2 optionBox3 = new SettingComboBox2();
            optionBox3.AddItem(StringLookup.GetString(-766083571), 1);
            optionBox3.AddItem(StringLookup.GetString(-766295616), 2);
            optionBox3.AddItem(StringLookup.GetString(-766300408), 3);
            optionBox3.AddItem(StringLookup.GetString(-766300416), 4);
            optionBox3.BindSetting(ParentForm.SettingsHandler[StringLookup.GetString(-766260610)]);
            state.Notifier.CreateOneLineControl(optionBox3, StringLookup.GetString(-766260710), string.Empty, 30);
            state.Notifier.AddGroup(StringLookup.GetString(-766260692), doubleLine: false, shownew: false);
            // Two inputs added without a trailing integer. Both use second text -766087857, the
            // same text used on the main page.
            EcuSettingInput valueInput2 = new EcuSettingInput();
            valueInput2.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766260682)]);
            state.Notifier.AddOneLineControl(valueInput2, StringLookup.GetString(-766260499), StringLookup.GetString(-766087857));
            EcuSettingInput valueInput3 = new EcuSettingInput();
            valueInput3.Bind(ParentForm.SettingsHandler[StringLookup.GetString(-766260597)]);
            state.Notifier.AddOneLineControl(valueInput3, StringLookup.GetString(-766260572), StringLookup.GetString(-766087857));
            // As on the main page, one delegate serves every commit, SettingLoaded and
            // LoadingCompleted subscription. It is then invoked once with ParentForm as sender so
            // the page starts consistent.
            EventHandler refreshHandler = state.RefreshPanelVisibility;
            state.ThirdSelector.AddSelectionCommitted(refreshHandler);
            state.ThirdSelector.GetSetting().SettingLoaded += refreshHandler;
            state.FirstSelector.AddSelectionCommitted(refreshHandler);
            state.FirstSelector.GetSetting().SettingLoaded += refreshHandler;
            state.FourthSelector.AddSelectionCommitted(refreshHandler);
            state.FourthSelector.GetSetting().SettingLoaded += refreshHandler;
            state.SecondSelector.AddSelectionCommitted(refreshHandler);
            state.SecondSelector.GetSetting().SettingLoaded += refreshHandler;
            ParentForm.SettingsHandler.LoadingCompleted += refreshHandler;
            refreshHandler(ParentForm, EventArgs.Empty);
        }

        /// <summary>
        /// Same flow as ValueEditor.EditValue, but with a fixed key that matches the Anchor
        /// binding. On OK it stores the dialog's Result and raises the loaded event so subscribers
        /// see the new value. Any other dialog result changes nothing.
        /// </summary>
        internal void EditAdvancedValue(object e, EventArgs p)
        {
            SizeInputForm dialog = new SizeInputForm();
            if (DialogShadowHelper.ShowShadowedDialog(dialog, null, 15, 0.5) == DialogResult.OK)
            {
                ParentForm.SettingsHandler[StringLookup.GetString(-766261196)].ValueDouble = dialog.Result;
                ParentForm.SettingsHandler[StringLookup.GetString(-766261196)].SendLoadedEvent();
            }
        }
    }

    private sealed partial class EcuContext
    {
        /// <summary>
        /// Pairs a DataPanel with an owning SettingsForm2, the same two kinds of reference
        /// AdvancedPageBuilder holds as Owner and ParentForm.
        /// </summary>
        public DataPanel Owner;

        public SettingsForm2 Owner2;
    }
#pragma warning restore CS0169
}
