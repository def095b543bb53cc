/*
 * Builds the settings pages of the form and keeps them in step with stored settings and live data.
 * Each Build method wraps a DataPanel in a SettingsLayout and adds groups of rows. Most rows hold
 * a combo box or input bound to an entry that Owner.SettingsHandler looks up by a key string. Each
 * Build method then puts its controls on a helper object, subscribes that object's callback to
 * load, selection or completion events, and calls it once directly so the page matches current
 * values right away. ChannelValueSync ties scale and range to a selected live-data item and shows
 * whether values match, and LoadingCompletedHandler re-lays out a layout once loading has
 * finished.
 */
using FenleLin.ECUCom;
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class ChannelContext7
    {
        /// <summary>
        /// Event-handler-shaped builder for one cylinder's page. Every per-cylinder key has the
        /// form Prefix + "Cyl" + Index + "&gt;" + name, so with Index 3 the first combo binds to a
        /// key ending in "Cyl3&gt;InflAct". Mode and Index decide which rows exist: several only
        /// appear when Mode is 0, and some also need Index to be at most 12 or at most 16.
        /// </summary>
        internal void BuildPage(object e, EventArgs p)
        {
            // The handler keeps the controls its later callbacks (RefreshValue, ShowUnavailable,
            // HandleLoad) use, so its fields must be set before the subscriptions near the end of
            // this method.
            SettingsFilterHandler handler = new SettingsFilterHandler();
            handler.Context = this;
            handler.Builder = new SettingsLayout(Page);
            // The group caption carries the cylinder number, e.g. "Cylinder 3".
            handler.Builder.AddGroup("Cylinder " + Index, false, false);
            handler.EcuTypeSetting = new SettingComboBox2();
            handler.EcuTypeSetting.AddItem("InjAngleTgt", 0, (ParameterSlot)null);
            handler.EcuTypeSetting.AddItem("InjTimingAction", 1, (ParameterSlot)null);
            // Items 2 and 3 are only offered when Mode is 0 and Index is 12 or lower; for Index 13
            // this combo lists only the values 0 and 1.
            if (Mode == 0) {
                if (12 >= Index) {
                    handler.EcuTypeSetting.AddItem("InjEndTooEarly", 2, (ParameterSlot)null);
                    handler.EcuTypeSetting.AddItem("InjPulseTooShortWithMinWidthEnabled", 3, (ParameterSlot)null);
                }
            }
            // Items are added before BindSetting. Every combo in this file is filled first, either
            // with AddItem or with a fill helper, and bound afterwards.
            handler.EcuTypeSetting.BindSetting(Owner.SettingsHandler[Prefix + "Cyl" + Index + ">InflAct"]);
            handler.Builder.AddOneLineControl(handler.EcuTypeSetting, "InjAngleTgt\nInjTimingAction", string.Empty, new Control[0]);
            // The sequence combo needs only Mode 0 and has no Index limit, unlike the rows guarded
            // further down.
            if (Mode == 0) {
                SettingComboBox2 sequenceCombo = new SettingComboBox2();
                sequenceCombo.AddItem("ChSeq", 0, (ParameterSlot)null);
                sequenceCombo.AddItem("InjPulseShort", 1, (ParameterSlot)null);
                sequenceCombo.BindSetting(Owner.SettingsHandler[Prefix + "Cyl" + Index + ">ValSeqNOPos"]);
                handler.Builder.CreateOneLineControl(sequenceCombo, "ChSeqNOPos\nInjPulseShort", string.Empty, 1, new Control[0]);
            }
            // The Pre input is added for every Mode and Index.
            EcuSettingInput preInput = new EcuSettingInput();
            preInput.nhs(true);
            preInput.Bind(Owner.SettingsHandler[Prefix + "Cyl" + Index + ">InjPre"]);
            handler.Builder.CreateOneLineControl(preInput, "Pre", string.Empty, 101, new Control[0]);
            // The Inv, Kill, valve-sequence and trigger-source rows share one guard: Mode 0 and
            // Index of 12 or lower.
            if (Mode == 0) {
                if (12 >= Index) {
                    EcuSettingInput invertInput = new EcuSettingInput();
                    invertInput.nhs(true);
                    invertInput.Bind(Owner.SettingsHandler[Prefix + "Cyl" + Index + ">InjInv"]);
                    handler.Builder.CreateOneLineControl(invertInput, "Inv", string.Empty, 112, new Control[0]);
                    EcuSettingInput killInput = new EcuSettingInput();
                    killInput.nhs(true);
                    killInput.Bind(Owner.SettingsHandler[Prefix + "Cyl" + Index + ">InjKill"]);
                    handler.Builder.CreateOneLineControl(killInput, "Kill", string.Empty, 113, new Control[0]);
                    // Item values run 0 to 7 and then jump to 255 for the off entry, so stored
                    // values are not one contiguous range.
                    SettingComboBox2 valveSequence = new SettingComboBox2();
                    valveSequence.AddItem("ValSeqNONeg", 0, (ParameterSlot)null);
                    valveSequence.AddItem("ValSeqNOPos", 1, (ParameterSlot)null);
                    valveSequence.AddItem("ValSeqCOPos", 2, (ParameterSlot)null);
                    valveSequence.AddItem("ValSeqCOSym", 3, (ParameterSlot)null);
                    valveSequence.AddItem("ValSeqCOPosSym", 4, (ParameterSlot)null);
                    valveSequence.AddItem("ValSeqNCNeg", 5, (ParameterSlot)null);
                    valveSequence.AddItem("ValSeqNCAlt", 6, (ParameterSlot)null);
                    valveSequence.AddItem("ValSeqCCNegPos", 7, (ParameterSlot)null);
                    valveSequence.AddItem("InjSeqOff", 255, (ParameterSlot)null);
                    // string.Concat with the int Index builds the same key as the + form above,
                    // e.g. "Cyl3>ValSeqReg".
                    valveSequence.BindSetting(Owner.SettingsHandler[string.Concat(Prefix, "Cyl", Index, ">ValSeqReg")]);
                    handler.Builder.CreateOneLineControl(valveSequence, "ValSeq", string.Empty, 102, new Control[0]);
                    // Display order here is not value order: the items are listed as 255, 100, 20,
                    // 10, 5, 2, and only the numeric values are stored.
                    SettingComboBox2 triggerSource = new SettingComboBox2();
                    triggerSource.AddItem("InjSeqOff", 255, (ParameterSlot)null);
                    triggerSource.AddItem("InjSeqUseCh", 100, (ParameterSlot)null);
                    triggerSource.AddItem("InjSeqUseTrigA", 20, (ParameterSlot)null);
                    triggerSource.AddItem("InjSeqUseTrigB", 10, (ParameterSlot)null);
                    triggerSource.AddItem("InjSeqUseCond", 5, (ParameterSlot)null);
                    triggerSource.AddItem("InjSeqUseChOff", 2, (ParameterSlot)null);
                    triggerSource.BindSetting(Owner.SettingsHandler[string.Concat(Prefix, "Cyl", Index, ">ValSeqTrig")]);
                    handler.Builder.CreateOneLineControl(triggerSource, "ValSeqTrigSrc", string.Empty, 102, new Control[0]);
                }
            }
            // From here on every group uses the AddGroup overload with the extra numeric argument
            // 1; only the first group of the page uses the shorter form.
            handler.Builder.AddGroup("Injection", 1, false, false);
            // ModeSetting stays on the handler because HandleLoad is subscribed to its load and
            // selection events below.
            handler.ModeSetting = new SettingComboBox2();
            handler.ModeSetting.AddItem("InjAngleTgt", 0, (ParameterSlot)null);
            handler.ModeSetting.AddItem("InjAngleTgt\nInjTimingAction", 1, (ParameterSlot)null);
            handler.ModeSetting.BindSetting(Owner.SettingsHandler[string.Concat(Prefix, "Cyl", Index, ">InjPred")]);
            handler.Builder.CreateOneLineControl(handler.ModeSetting, "Injection", string.Empty, 1, new Control[0]);
            EcuSettingInput minLengthInput = new EcuSettingInput();
            minLengthInput.Bind(Owner.SettingsHandler[Prefix + "Cyl" + Index + ">InjMinLen"]);
            // The minimum-length input binds to ">InjMinLen", the same key the minimum-duration
            // combo in the pulse group binds to.
            handler.Builder.CreateOneLineControl(minLengthInput, "MinWidth", "MinBetween", 1001, new Control[0]);
            // Both fields are cleared so the null checks before the event subscriptions decide
            // whether these combos get subscribed. They are only created when Index is 16 or lower
            // and Mode is 0.
            handler.OptionalSetting = null;
            handler.FourthCombo = null;
            // This guard uses 16, not 12, so cylinders 13 to 16 in Mode 0 get the open-loop
            // advance group but not the Inv and Kill rows.
            if (16 >= Index && Mode == 0) {
                handler.Builder.AddGroup("InjOlAdv", 1, false, false);
                handler.OptionalSetting = new SettingComboBox2();
                handler.OptionalSetting.AddItem("InjAngleTgt", 0, (ParameterSlot)null);
                handler.OptionalSetting.AddItem("InjPosAdv", 1, (ParameterSlot)null);
                handler.OptionalSetting.AddItem("InjOlAdv", 2, (ParameterSlot)null);
                handler.OptionalSetting.AddItem("InjPulseOlAdvAct", 17, (ParameterSlot)null);
                handler.OptionalSetting.AddItem("InjPulseOlAdvActC", 18, (ParameterSlot)null);
                // These keys do not use the "Cyl" + Index + ">" form. string.Format puts the index
                // at the end, e.g. Prefix + "InjOlAdvCh3".
                handler.OptionalSetting.BindSetting(Owner.SettingsHandler[string.Concat(Prefix, string.Format("InjOlAdvCh{0}", Index))]);
                handler.Builder.CreateOneLineControl(handler.OptionalSetting, "InjAngleTgt\nInjPosAdv\nInjOlAdv", string.Empty, 1, new Control[0]);
                EcuSettingInput olPulseInput = new EcuSettingInput();
                olPulseInput.Bind(Owner.SettingsHandler[string.Concat(Prefix, string.Format("InjOlAdvPulseCh{0}", Index))]);
                handler.Builder.CreateOneLineControl(olPulseInput, "InjPulse", string.Empty, 2001, new Control[0]);
                EcuSettingInput olAngleInput = new EcuSettingInput();
                olAngleInput.nhs(true);
                olAngleInput.Bind(Owner.SettingsHandler[string.Concat(Prefix, string.Format("InjOlAdvAngleCh{0}", Index))]);
                handler.Builder.CreateOneLineControl(olAngleInput, "InjAngle", string.Empty, 2001, new Control[0]);
                EcuSettingInput olPosInput = new EcuSettingInput();
                olPosInput.nhs(true);
                olPosInput.Bind(Owner.SettingsHandler[string.Concat(Prefix, string.Format("InjOlAdvPosCh{0}", Index))]);
                handler.Builder.CreateOneLineControl(olPosInput, "InjPos", string.Empty, 2001, new Control[0]);
                // A second set with the same five items binds to keys with a "C" before the index,
                // e.g. "InjOlAdvChC3". Its three inputs pass 2002 where the first set passed 2001.
                handler.FourthCombo = new SettingComboBox2();
                handler.FourthCombo.AddItem("InjAngleTgt", 0, (ParameterSlot)null);
                handler.FourthCombo.AddItem("InjPosAdv", 1, (ParameterSlot)null);
                handler.FourthCombo.AddItem("InjOlAdv", 2, (ParameterSlot)null);
                handler.FourthCombo.AddItem("InjPulseOlAdvAct", 17, (ParameterSlot)null);
                handler.FourthCombo.AddItem("InjPulseOlAdvActC", 18, (ParameterSlot)null);
                handler.FourthCombo.BindSetting(Owner.SettingsHandler[string.Concat(Prefix, string.Format("InjOlAdvChC{0}", Index))]);
                handler.Builder.CreateOneLineControl(handler.FourthCombo, "InjAngleTgt\nInjPosAdv\nInjOlAdv", string.Empty, 1, new Control[0]);
                EcuSettingInput olPulseInputC = new EcuSettingInput();
                olPulseInputC.Bind(Owner.SettingsHandler[string.Concat(Prefix, string.Format("InjOlAdvPulseChC{0}", Index))]);
                handler.Builder.CreateOneLineControl(olPulseInputC, "InjPulse", string.Empty, 2002, new Control[0]);
                EcuSettingInput olAngleInputC = new EcuSettingInput();
                olAngleInputC.nhs(true);
                olAngleInputC.Bind(Owner.SettingsHandler[string.Concat(Prefix, string.Format("InjOlAdvAngleChC{0}", Index))]);
                handler.Builder.CreateOneLineControl(olAngleInputC, "InjAngle", string.Empty, 2002, new Control[0]);
                EcuSettingInput olPosInputC = new EcuSettingInput();
                olPosInputC.nhs(true);
                olPosInputC.Bind(Owner.SettingsHandler[string.Concat(Prefix, string.Format("InjOlAdvPosChC{0}", Index))]);
                handler.Builder.CreateOneLineControl(olPosInputC, "InjPos", string.Empty, 2002, new Control[0]);
            }
            handler.Builder.AddGroup("InjPulse", 1, false, false);
            EcuSettingInput pulseInput = new EcuSettingInput();
            // The pulse row passes a second text, "InjPulse2", where most rows pass string.Empty.
            pulseInput.Bind(Owner.SettingsHandler[string.Concat(Prefix, "Cyl", Index, ">InjPulse")]);
            handler.Builder.CreateOneLineControl(pulseInput, "InjPulse", "InjPulse2", 1, new Control[0]);
            // Shares the ">InjMinLen" key with the input in the Injection group, so both controls
            // show the same stored setting.
            SettingComboBox2 minDurationCombo = new SettingComboBox2();
            minDurationCombo.AddItem("InjMinLenDur", 0, (ParameterSlot)null);
            minDurationCombo.AddItem("MissedPulseDuration", 1, (ParameterSlot)null);
            minDurationCombo.BindSetting(Owner.SettingsHandler[string.Concat(Prefix, "Cyl", Index, ">InjMinLen")]);
            handler.Builder.CreateOneLineControl(minDurationCombo, "MinimumDuration", string.Empty, 1, new Control[0]);
            SettingComboBox2 directPulseCombo = new SettingComboBox2();
            directPulseCombo.AddItem("DIPplyAct", 0, (ParameterSlot)null);
            directPulseCombo.AddItem("InjPWOff", 1, (ParameterSlot)null);
            directPulseCombo.AddItem("InjPWDI2Off", 2, (ParameterSlot)null);
            directPulseCombo.AddItem("InjPWLimit", 3, (ParameterSlot)null);
            directPulseCombo.AddItem("InjPWDINoAssign", 4, (ParameterSlot)null);
            directPulseCombo.AddItem("InjPWDIGrpOutOfRange", 5, (ParameterSlot)null);
            // Items 6 and 7 pass a Version object as the third AddItem argument; every other item
            // in this file passes null there.
            directPulseCombo.AddItem("InjPWDIGrp", 6, new Version("1.29.5251.18573"));
            directPulseCombo.AddItem("InjPWDISelOffset", 7, new Version("1.29.5251.18573"));
            directPulseCombo.BindSetting(Owner.SettingsHandler[string.Concat(Prefix, "Cyl", Index, ">DIPW")]);
            handler.Builder.CreateOneLineControl(directPulseCombo, "InjPWDirect", string.Empty, 1, new Control[0]);
            // The direct pulse input has the same guard as the Inv and Kill rows: Mode 0 and Index
            // of 12 or lower.
            if (Mode == 0 && 12 >= Index) {
                EcuSettingInput directPulseInput = new EcuSettingInput();
                directPulseInput.Bind(Owner.SettingsHandler[string.Concat(Prefix, "Cyl", Index, ">InjDIPW")]);
                directPulseInput.nhs(true);
                handler.Builder.CreateOneLineControl(directPulseInput, "InjPWDirect2", string.Empty, 1, new Control[0]);
            }
            handler.Builder.AddGroup("InjMap", 1, false, false);
            EcuSettingInput pulseChannelInput = new EcuSettingInput();
            pulseChannelInput.Bind(Owner.SettingsHandler[string.Concat(Prefix, "Cyl", Index, ">InjPulseCh")]);
            // Only this first pulse-channel row gets its second text from StringLookup by numeric
            // id; the C and AIPS rows pass string.Empty.
            handler.Builder.CreateOneLineControl(pulseChannelInput, "InjPulseCh", StringLookup.GetString(-766366412), 1, new Control[0]);
            EcuSettingInput pulseChannelInputC = new EcuSettingInput();
            pulseChannelInputC.Bind(Owner.SettingsHandler[string.Concat(Prefix, "Cyl", Index, ">InjPulseChC")]);
            handler.Builder.CreateOneLineControl(pulseChannelInputC, "InjPulseCh", string.Empty, 1, new Control[0]);
            EcuSettingInput pulseChannelAips = new EcuSettingInput();
            pulseChannelAips.Bind(Owner.SettingsHandler[string.Concat(Prefix, "Cyl", Index, ">InjPulseChAIPS")]);
            handler.Builder.CreateOneLineControl(pulseChannelAips, "InjPulseChAIPS", string.Empty, 1, new Control[0]);
            if (Mode == 0) {
                // The stop combo is filled by ConfigureStreamFields instead of explicit AddItem
                // calls, and it exists only in Mode 0.
                SettingComboBox2 stopCombo = new SettingComboBox2();
                SettingsForm2.ConfigureStreamFields(stopCombo);
                stopCombo.BindSetting(Owner.SettingsHandler[string.Concat(Prefix, "Cyl", Index, ">InjPulseStopCh")]);
                handler.Builder.CreateOneLineControl(stopCombo, "InjStop", string.Empty, 1, new Control[0]);
            }
            handler.Builder.AddGroup("Map", 1, false, false);
            SettingTextBox mapBox = new SettingTextBox();
            mapBox.BindSetting(Owner.SettingsHandler[string.Concat(Prefix, "Cyl", Index, ">InjMap")]);
            handler.Builder.CreateOneLineControl(mapBox, "Inj(DRPE)", string.Empty, 1, new Control[0]);
            SettingTextBox oldMapBox = new SettingTextBox();
            oldMapBox.BindSetting(Owner.SettingsHandler[string.Concat(Prefix, "Cyl", Index, ">InjOldMap")]);
            handler.Builder.CreateOneLineControl(oldMapBox, "Inj(oldDRPE)", string.Empty, 1, new Control[0]);
            // FifthCombo is created in every Mode but only filled, bound and placed when Mode is
            // 0, so handler.FifthCombo is never null after this line even when it is unbound.
            handler.FifthCombo = new SettingComboBox2();
            if (Mode == 0) {
                Owner.FillTableRows(handler.FifthCombo, ActuatorTable.OperandKind.DI0);
                handler.FifthCombo.BindSetting(Owner.SettingsHandler[string.Concat(Prefix, "Cyl", Index, ">DIMap")]);
                handler.Builder.CreateOneLineControl(handler.FifthCombo, "DI", string.Empty, 1, new Control[0]);
            }
            // The red "-Blind" label sits in the handler so its callbacks can reach it after the
            // page is built.
            handler.ValueLabel = new Label();
            handler.ValueLabel.TextAlign = ContentAlignment.MiddleLeft;
            handler.ValueLabel.AutoSize = true;
            handler.ValueLabel.Text = "-Blind";
            handler.ValueLabel.ForeColor = Color.Red;
            handler.Builder.CreateOneLineControl(handler.ValueLabel, "-", string.Empty, 1, new Control[0]);
            handler.Builder.AddGroup("Blind Mode", 1, false, false);
            // The blind input and the angle input further down both call nhs(true) before binding,
            // as the Pre, Inv and Kill inputs do.
            EcuSettingInput blindInput = new EcuSettingInput();
            blindInput.nhs(true);
            blindInput.Bind(Owner.SettingsHandler[string.Concat(Prefix, "Cyl", Index, ">InjPulseBlind")]);
            handler.Builder.CreateOneLineControl(blindInput, "Enabled", string.Empty, 1, new Control[0]);
            SettingComboBox2 blindSequence = new SettingComboBox2();
            blindSequence.AddItem("InjBlindSeq", 0, (ParameterSlot)null);
            blindSequence.AddItem("InjBlindTGDCyl", 1, (ParameterSlot)null);
            blindSequence.AddItem("InjBlindTGDLogLen", 2, (ParameterSlot)null);
            blindSequence.AddItem("InjBlindTGDPosOff", 3, (ParameterSlot)null);
            blindSequence.BindSetting(Owner.SettingsHandler[string.Concat(Prefix, "Cyl", Index, ">InjBlindTGD")]);
            handler.Builder.CreateOneLineControl(blindSequence, "SeqFromEvery", string.Empty, 1, new Control[0]);
            // The TGH combo's items depend on Mode: FillChoices when Mode is not 0, trigger-page
            // entries when Mode is 0. This one binds to "TGH[4]", and the angle group's combo
            // binds to "TGH[5]".
            SettingComboBox2 blindTgh = new SettingComboBox2();
            if (Mode != 0) {
                Owner.FillChoices(blindTgh);
            } else {
                Owner.AddPageEntries(blindTgh, SettingsForm2.PageKind.Triggers);
            }
            blindTgh.BindSetting(Owner.SettingsHandler[string.Concat(Prefix, "Cyl", Index, ">TGH[4]")]);
            handler.Builder.CreateOneLineControl(blindTgh, "TGH", string.Empty, 1, new Control[0]);
            handler.Builder.AddGroup("Angle", 1, false, false);
            EcuSettingInput angleInput = new EcuSettingInput();
            angleInput.nhs(true);
            angleInput.Bind(Owner.SettingsHandler[string.Concat(Prefix, "Cyl", Index, ">InjAngle")]);
            handler.Builder.CreateOneLineControl(angleInput, "Angle", string.Empty, 1, new Control[0]);
            // Reuses the four item labels and values of the blind sequence combo but binds to
            // ">InjAdv".
            SettingComboBox2 angleAdvance = new SettingComboBox2();
            angleAdvance.AddItem("InjBlindSeq", 0, (ParameterSlot)null);
            angleAdvance.AddItem("InjBlindTGDCyl", 1, (ParameterSlot)null);
            angleAdvance.AddItem("InjBlindTGDLogLen", 2, (ParameterSlot)null);
            angleAdvance.AddItem("InjBlindTGDPosOff", 3, (ParameterSlot)null);
            angleAdvance.BindSetting(Owner.SettingsHandler[string.Concat(Prefix, "Cyl", Index, ">InjAdv")]);
            handler.Builder.CreateOneLineControl(angleAdvance, "InjAdv_Chx", string.Empty, 1, new Control[0]);
            SettingComboBox2 angleTgh = new SettingComboBox2();
            if (Mode != 0) {
                Owner.FillChoices(angleTgh);
            } else {
                Owner.AddPageEntries(angleTgh, SettingsForm2.PageKind.Triggers);
            }
            angleTgh.BindSetting(Owner.SettingsHandler[string.Concat(Prefix, "Cyl", Index, ">TGH[5]")]);
            handler.Builder.CreateOneLineControl(angleTgh, "TGH", string.Empty, 1, new Control[0]);
            // These handlers go on the form-wide RealtimeData events. Each call of this method
            // adds another pair, and nothing here removes them.
            Owner.RealtimeData.UpdateEvent += new EventHandler(handler.RefreshValue);
            Owner.RealtimeData.DisconnectedEvent += new EventHandler(handler.ShowUnavailable);
            // One delegate instance is shared by every trigger. HandleLoad runs when
            // EcuTypeSetting or ModeSetting is loaded or changed by the user, when the optional
            // combos exist and fire, and on form-wide LoadingCompleted and VersionUpdated.
            EventHandler loadedHandler = new EventHandler(handler.HandleLoad);
            handler.EcuTypeSetting.GetSetting().SettingLoaded += loadedHandler;
            handler.EcuTypeSetting.AddSelectionCommitted(loadedHandler);
            handler.ModeSetting.GetSetting().SettingLoaded += loadedHandler;
            handler.ModeSetting.AddSelectionCommitted(loadedHandler);
            // These checks line up with the Index-16, Mode-0 guard that decides whether the two
            // combos were created.
            if (handler.OptionalSetting != null) {
                handler.OptionalSetting.GetSetting().SettingLoaded += loadedHandler;
                handler.OptionalSetting.AddSelectionCommitted(loadedHandler);
            }
            if (handler.FourthCombo != null) {
                handler.FourthCombo.GetSetting().SettingLoaded += loadedHandler;
                handler.FourthCombo.AddSelectionCommitted(loadedHandler);
            }
            Owner.SettingsHandler.LoadingCompleted += loadedHandler;
            Owner.SettingsHandler.VersionUpdated += loadedHandler;
            // A direct call with Owner as sender makes the page show the current state before any
            // event arrives.
            loadedHandler.Invoke(Owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Holds the controls for one channel block. Its public fields must be set by the creator
    /// before either callback runs, and Context.Source.State supplies the form, Channel and
    /// Channel2.
    /// </summary>
    private sealed class ChannelValueSync
    {
        public string Channel;

        public ChannelSelector Selector;

        public EcuSettingInput PrimaryBox;

        public EcuSettingInput SecondaryBox;

        public ChannelSelector IndexSource;

        public SettingComboBox2 Status;

        public bool LastState;

        public Label StatusLabel;

        public ChannelContext2 Context;

        /// <summary>
        /// Reads the block's selector setting and uses its raw integer as an index into
        /// RealtimeData. With State.Channel 2 and Channel "A", the key is "Cyl2&gt;CBlkASel",
        /// indexed further by Channel2.
        /// </summary>
        internal void SyncLinkedValues(object e, EventArgs p)
        {
            int itemIndex = Context.Source.State.Form.SettingsHandler["Cyl" + Context.Source.State.Channel.ToString() + ">CBlk" + Channel + "Sel", Context.Source.State.Channel2].ValueIntNoScaleNativeUnit;
            // When no live-data item sits at that index, the method returns at once and neither
            // box is rescaled or range-checked.
            if (Context.Source.State.Form.RealtimeData[itemIndex] == null)
            {
                return;
            }
            // The MapOut setting takes its scale and range from the selected live-data item, and
            // the selector's description shows that item's uty() text. The secondary branch passes
            // true instead of false.
            Context.Source.State.Form.SettingsHandler["Cyl" + Context.Source.State.Channel.ToString() + ">CBlk" + Channel + "MapOut", Context.Source.State.Channel2].LinkScaleAndRangeToRTDataItem(Context.Source.State.Form.RealtimeData[itemIndex], false);
            Context.Source.Builder.SetDescription(Selector, Context.Source.State.Form.RealtimeData[itemIndex].uty());
            // OnScaleChanged must run before the range check so nhv() and the limits use the new
            // scale.
            PrimaryBox.OnScaleChanged(Context.Source.State.Form, EventArgs.Empty);
            // Values outside MinVal..MaxVal after rescaling are reset to MinVal and announced with
            // SendLoadedEvent, e.g. range 0–100 with value 150 becomes 0. While the handler is
            // loading, the value is left as it is.
            if (PrimaryBox.nhv() > PrimaryBox.GetSetting().MaxVal || PrimaryBox.GetSetting().MinVal > PrimaryBox.nhv()) {
                if (!Context.Source.State.Form.SettingsHandler.IsLoading) {
                    PrimaryBox.GetSetting().ValueDouble = PrimaryBox.GetSetting().MinVal;
                    PrimaryBox.GetSetting().SendLoadedEvent();
                }
            }
            // SecondaryBox is optional. When it is null, only MapOut is linked and checked.
            if (SecondaryBox != null) {
                // Same steps as for the primary box, applied to the DIOffsetOut setting.
                Context.Source.State.Form.SettingsHandler["Cyl" + Context.Source.State.Channel.ToString() + ">CBlk" + Channel + "DIOffsetOut", Context.Source.State.Channel2].LinkScaleAndRangeToRTDataItem(Context.Source.State.Form.RealtimeData[itemIndex], true);
                Context.Source.Builder.SetDescription(SecondaryBox, Context.Source.State.Form.RealtimeData[itemIndex].uty());
                SecondaryBox.OnScaleChanged(Context.Source.State.Form, EventArgs.Empty);
                if (SecondaryBox.nhv() > SecondaryBox.GetSetting().MaxVal || SecondaryBox.GetSetting().MinVal > SecondaryBox.nhv()) {
                    if (!Context.Source.State.Form.SettingsHandler.IsLoading) {
                        SecondaryBox.GetSetting().ValueDouble = SecondaryBox.GetSetting().MinVal;
                        SecondaryBox.GetSetting().SendLoadedEvent();
                    }
                }
            }
        }

        /// <summary>
        /// Asks the form whether the current selector index, status value and box values fit
        /// together. The slot passed is Channel * 3 + Count, e.g. Channel 2 and Count 1 give 7.
        /// </summary>
        internal void RefreshStatus(object e, EventArgs p)
        {
            // Without an IndexSource the selected index stays 0.
            int selectedIndex = 0;
            double secondValue = 0;
            if (IndexSource != null)
            {
                selectedIndex = IndexSource.GetIndex();
            }
            // The secondary value is read only when Count is below 3 and otherwise stays 0.
            if (3 > Context.Count)
            {
                secondValue = SecondaryBox.nhv();
            }
            bool matches = Context.Source.State.Form.EvaluateCondition(Selector.GetIndex(), Status.GetSelectedValue(), PrimaryBox.nhv(), secondValue, Context.Source.State.Channel * 3 + Context.Count, selectedIndex);
            // The label is only rewritten when the result changes. LastState starts false, so a
            // first result of false leaves the label text and colour unchanged.
            if (matches != LastState)
            {
                if (matches)
                {
                    StatusLabel.Text = "Compatible with current value";
                    StatusLabel.ForeColor = Color.Lime;
                }
                else
                {
                    StatusLabel.Text = "Mismatch with current value";
                    StatusLabel.ForeColor = Color.Red;
                }
                LastState = matches;
            }
        }
    }

    /// <summary>
    /// Builds the page with firmware-update notes, logging options and one system option. Texts
    /// such as "lb_fw_update_care_05" are passed to the layout as they stand.
    /// </summary>
    private sealed class EcuContext3
    {
        public DataPanel Source;

        public SettingsForm2 Owner;

        internal void BuildWarningPanel(object e, EventArgs p)
        {
            ReloadWhenLoaded reload = new ReloadWhenLoaded();
            reload.Context = this;
            reload.Layout = new SettingsLayout(Source);
            reload.Layout.AddGroup("lb_fw_update_care_05", false, false);
            Label lab = new Label();
            lab.ForeColor = Color.Red;
            lab.AutoSize = true;
            lab.Text = "lb_inspectionNote_sy_06";
            reload.Layout.AddOneLineControl(lab, string.Empty, string.Empty, new Control[0]);
            reload.Layout.AddGroup("lb_logging_07", false, false);
            // CreateSettingBinding makes the display control. AddTableControl then attaches it
            // with a setting key, a description key, a table name and a plain-text description.
            SettingsDisplayControl lambdaDownsample = Owner.CreateSettingBinding("lb_lambdaDownsample_08", reload.Layout);
            reload.Layout.AddTableControl(lambdaDownsample, "LoggingLambdaDS", "lb_lambdaDownsample_descr_09", "MegaLogger3", "New, high-resolution logging", 1);
            SettingsDisplayControl connectDownsample = Owner.CreateSettingBinding("lb_lambdaDownsample_quavaviaConnect_10", reload.Layout);
            reload.Layout.AddTableControl(connectDownsample, "LoggingLambdaDSConnect", "lb_lambdaDownsample_quavaviaConnect_11", "MegaLogger3", "New, high-resolution logging", 1);
            reload.Layout.AddGroup("lb_system_12", false, false);
            SettingsDisplayControl compensation = Owner.CreateSettingBinding("lb_geoAdvanced_13", reload.Layout);
            reload.Layout.AddTableControl(compensation, "AdvTCompensation", "lb_geoAdvanced_descr_14", "Misc5", "Advanes injection/ignition-end timing\n    compensation based on intake manifold air temperature", 1);
            Label note = new Label();
            note.ForeColor = Color.Red;
            note.AutoSize = true;
            note.Text = "lb_careProvide_changeswithThinking_15";
            reload.Layout.AddOneLineControl(note, string.Empty, string.Empty, new Control[0]);
            // Unlike the cylinder page, this page reloads only on LoadingCompleted, plus the one
            // direct call below.
            EventHandler loadedHandler = new EventHandler(reload.ReloadWhenLoaded2);
            Owner.SettingsHandler.LoadingCompleted += loadedHandler;
            loadedHandler.Invoke(Owner, EventArgs.Empty);
        }
    }

    private sealed class ChangeSource
    {
        public DataPanel Source;

        public SettingsForm2 Owner;

        public ECUSetting.ControllerId Mode;

        /// <summary>
        /// The keys here use a "%d" placeholder and pass Mode as the second indexer argument
        /// instead of building "Cyl" + number strings.
        /// </summary>
        internal void BuildSettingPage(object e, EventArgs p)
        {
            EcuPageContext context = new EcuPageContext();
            context.Source = this;
            context.PanelBuilder = new SettingsLayout(Source);
            context.PanelBuilder.AddGroup("Cylinder Compensation", false, false);
            context.ToggleA = new SettingComboBox2();
            context.ToggleA.AddItem("InjAngleMode", 0, (ParameterSlot)null);
            context.ToggleA.AddItem("InjAngleCylOff", 1, (ParameterSlot)null);
            context.ToggleA.BindSetting(Owner.SettingsHandler["Cyl%dStrCom", Mode]);
            context.PanelBuilder.AddOneLineControl(context.ToggleA, "InjMode/Cyl%n", string.Empty, new Control[0]);
            EcuSettingInput misfireInput = new EcuSettingInput();
            // The misfire input and the misfire-rate input below both bind to "Cyl%dMisfRatPer".
            misfireInput.Bind(Owner.SettingsHandler["Cyl%dMisfRatPer", Mode]);
            context.PanelBuilder.AddOneLineControl(misfireInput, "Injection", "MinBetween", new Control[0]);
            EcuSettingInput misfireRateInput = new EcuSettingInput();
            misfireRateInput.Bind(Owner.SettingsHandler["Cyl%dMisfRatPer", Mode]);
            context.PanelBuilder.CreateOneLineControl(misfireRateInput, "Misfire", "MinBetween", 102, new Control[0]);
            context.ToggleB = new SettingComboBox2();
            context.ToggleB.AddItem("InjAngleTgt", 0, (ParameterSlot)null);
            // Item values skip 1: the list goes 0, 2, 3, 4.
            context.ToggleB.AddItem("Inj", 2, (ParameterSlot)null);
            context.ToggleB.AddItem("InjAngleTgtAir", 3, (ParameterSlot)null);
            context.ToggleB.AddItem("InjAngleTgtTFC", 4, (ParameterSlot)null);
            context.ToggleB.BindSetting(Owner.SettingsHandler["Cyl%dStrComAdd", Mode]);
            context.PanelBuilder.AddOneLineControl(context.ToggleB, "InjAngleTgt\nInj", string.Empty, new Control[0]);
            SettingComboBox2 tgdMode = new SettingComboBox2();
            tgdMode.AddItem("NormTGD", 0, (ParameterSlot)null);
            tgdMode.AddItem("SeqPsVsCyl1Phase", 1, (ParameterSlot)null);
            tgdMode.BindSetting(Owner.SettingsHandler["UseTgdAsSec", Mode]);
            context.PanelBuilder.CreateOneLineControl(tgdMode, "NormalTGD", string.Empty, 101, new Control[0]);
            EcuSettingInput tgdOverwrite = new EcuSettingInput();
            tgdOverwrite.Bind(Owner.SettingsHandler["TGDCyl1OffOverwrite", Mode]);
            context.PanelBuilder.CreateOneLineControl(tgdOverwrite, "TGDCyl1Overwrite", "TGDCyl1OffOverwrite", 1, new Control[0]);
            // SyncLimitFlags runs when ToggleA or ToggleB is loaded or changed by the user, on
            // LoadingCompleted, and once right away. Both toggles are stored on the context so it
            // can read them.
            EventHandler loadedHandler = new EventHandler(context.SyncLimitFlags);
            context.ToggleA.GetSetting().SettingLoaded += loadedHandler;
            context.ToggleA.AddSelectionCommitted(loadedHandler);
            context.ToggleB.GetSetting().SettingLoaded += loadedHandler;
            context.ToggleB.AddSelectionCommitted(loadedHandler);
            Owner.SettingsHandler.LoadingCompleted += loadedHandler;
            loadedHandler.Invoke(Owner, EventArgs.Empty);
        }
    }

    private sealed class LoadingCompletedHandler
    {
        public SettingsLayout Loader;

        public LayoutBuilderHandler Owner;

        /// <summary>
        /// Returns early while SettingsHandler is still loading, so Relayout runs only after
        /// loading has ended. The form is reached through Owner.Owner.
        /// </summary>
        internal void OnLoadingCompleted(object e, EventArgs p)
        {
            if (Owner.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            Loader.Relayout();
        }
    }

    private sealed partial class HostContext
    {
        /// <summary>
        /// The panel that hosts a page, kept together with the owning form.
        /// </summary>
        public DataPanel PageHost;

        public SettingsForm2 Owner;
    }
}
