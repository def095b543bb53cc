using System;


public sealed partial class SettingsForm2 : System.Windows.Forms.Form {

    private sealed partial class ConfigContext2 {
        internal void BuildPage(object sender, System.EventArgs e) {
            SettingsForm2.MenuBuilderHandler handler = new SettingsForm2.MenuBuilderHandler();
            handler.Context = this;
            handler.Layout = new SettingsLayout(Host);
            handler.Layout.AddGroup(StringLookup.GetString(-766303307), false, false);
            System.Windows.Forms.Label infoLabel = new System.Windows.Forms.Label();
            infoLabel.ForeColor = System.Drawing.Color.White;
            infoLabel.AutoSize = true;
            infoLabel.Text = StringLookup.GetString(-766433735);
            handler.Layout.AddOneLineControl(infoLabel, "", "", new System.Windows.Forms.Control[0]);
            handler.Layout.AddGroup(StringLookup.GetString(-766433501), false, false);
            handler.VariantSelector = new SettingComboBox2();
            handler.VariantSelector.AddItem(StringLookup.GetString(-766433341), 0, (ParameterSlot)null);
            handler.VariantSelector.AddItem(StringLookup.GetString(-766433303), 1, (ParameterSlot)null);
            handler.VariantSelector.AddItem(StringLookup.GetString(-766433366), 2, (ParameterSlot)null);
            handler.VariantSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766433173)]);
            handler.Layout.AddOneLineControl(handler.VariantSelector, StringLookup.GetString(-766433165), string.Empty, new System.Windows.Forms.Control[0]);
            EcuSettingInput variantInput = new EcuSettingInput();
            variantInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766433274)]);
            handler.Layout.CreateOneLineControl(variantInput, StringLookup.GetString(-766433237), StringLookup.GetString(-766433078), 1001, new System.Windows.Forms.Control[0]);
            handler.Layout.AddGroup(StringLookup.GetString(-766421103), false, false);
            handler.ZoneSelector = new SettingComboBox2();
            handler.ZoneSelector.AddItem(StringLookup.GetString(-766421087), 147, (ParameterSlot)null);
            handler.ZoneSelector.AddItem(StringLookup.GetString(-766421065), 90, (ParameterSlot)null);
            handler.ZoneSelector.AddItem(StringLookup.GetString(-766420904), 97, (ParameterSlot)null);
            handler.ZoneSelector.AddItem(StringLookup.GetString(-766420888), 102, (ParameterSlot)null);
            handler.ZoneSelector.AddItem(StringLookup.GetString(-766420871), 141, (ParameterSlot)null);
            handler.ZoneSelector.AddItem(StringLookup.GetString(-766420982), 64, (ParameterSlot)null);
            handler.ZoneSelector.AddItem(StringLookup.GetString(-766420961), 1, (ParameterSlot)null);
            handler.ZoneSelector.AddItem(StringLookup.GetString(-766420773), 3, (ParameterSlot)null);
            handler.ZoneSelector.AddItem(StringLookup.GetString(-766420857), 2, (ParameterSlot)null);
            handler.ZoneSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766433071)]);
            handler.Layout.AddOneLineControl(handler.ZoneSelector, StringLookup.GetString(-766433031), string.Empty, new System.Windows.Forms.Control[0]);
            SettingsDisplayControl zoneDisplay = Owner.CreateSettingBinding(StringLookup.GetString(-766433133), handler.Layout);
            handler.Layout.AddTableControl(zoneDisplay, StringLookup.GetString(-766420815), StringLookup.GetString(-766420635), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 900);
            handler.ExtraSelector = new SettingComboBox2();
            handler.ExtraSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            handler.ExtraSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            handler.ExtraSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766433093)]);
            handler.Layout.CreateOneLineControl(handler.ExtraSelector, StringLookup.GetString(-766420717), string.Empty, 901, new System.Windows.Forms.Control[0]);
            SettingsDisplayControl extraDisplay = Owner.CreateSettingBinding(StringLookup.GetString(-766432929), handler.Layout);
            handler.Layout.AddTableControl(extraDisplay, StringLookup.GetString(-766420515), StringLookup.GetString(-766420512), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 902);
            handler.Layout.AddGroup(StringLookup.GetString(-766432910), false, false);
            handler.MainSelector = new SettingComboBox2();
            handler.MainSelector.AddItem(StringLookup.GetString(-766310908), 0, (ParameterSlot)null);
            Owner.hga.qsk(ref handler.MainSelector, StringLookup.GetString(-766190340));
            handler.MainSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766433004)]);
            handler.Layout.AddOneLineControl(handler.MainSelector, StringLookup.GetString(-766211093), "", new System.Windows.Forms.Control[0]);
            handler.CapSelector = new SettingComboBox2();
            handler.CapSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            handler.CapSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            handler.CapSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766432975)]);
            handler.Layout.CreateOneLineControl(handler.CapSelector, StringLookup.GetString(-766420158), "", 61, new System.Windows.Forms.Control[0]);
            EcuSettingInput capInput1 = new EcuSettingInput();
            capInput1.Bind(Owner.SettingsHandler[StringLookup.GetString(-766432813)]);
            handler.Layout.CreateOneLineControl(capInput1, StringLookup.GetString(-766420216), StringLookup.GetString(-766201552), 62, new System.Windows.Forms.Control[0]);
            EcuSettingInput capInput2 = new EcuSettingInput();
            capInput2.Bind(Owner.SettingsHandler[StringLookup.GetString(-766432780)]);
            handler.Layout.CreateOneLineControl(capInput2, StringLookup.GetString(-766420170), StringLookup.GetString(-766000232), 63, new System.Windows.Forms.Control[0]);
            EcuSettingInput capInput3 = new EcuSettingInput();
            capInput3.Bind(Owner.SettingsHandler[StringLookup.GetString(-766432863)]);
            handler.Layout.CreateOneLineControl(capInput3, StringLookup.GetString(-766419970), StringLookup.GetString(-766201552), 62, new System.Windows.Forms.Control[0]);
            SettingComboBox2 firstCombo = new SettingComboBox2();
            firstCombo.AddItem(StringLookup.GetString(-766420095), 1, (ParameterSlot)null);
            firstCombo.AddItem(StringLookup.GetString(-766420051), 2, (ParameterSlot)null);
            firstCombo.AddItem(StringLookup.GetString(-766419894), 3, (ParameterSlot)null);
            firstCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766432702)]);
            handler.Layout.AddOneLineControl(firstCombo, StringLookup.GetString(-766419957), StringLookup.GetString(-766432667), new System.Windows.Forms.Control[0]);
            SettingComboBox2 secondCombo = new SettingComboBox2();
            secondCombo.AddItem(StringLookup.GetString(-766419751), 1, (ParameterSlot)null);
            secondCombo.AddItem(StringLookup.GetString(-766419737), 2, (ParameterSlot)null);
            secondCombo.AddItem(StringLookup.GetString(-766419834), 3, (ParameterSlot)null);
            secondCombo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766432726)]);
            handler.Layout.AddOneLineControl(secondCombo, StringLookup.GetString(-766419621), StringLookup.GetString(-766432561), new System.Windows.Forms.Control[0]);
            handler.Layout.AddGroup(StringLookup.GetString(-766419671), false, false);
            handler.RangeSelector = new SettingComboBox2();
            handler.RangeSelector.AddItem(StringLookup.GetString(-766419658), 0, (ParameterSlot)null);
            handler.RangeSelector.AddItem(StringLookup.GetString(-766419462), 1, (ParameterSlot)null);
            handler.RangeSelector.AddItem(StringLookup.GetString(-766419543), 2, (ParameterSlot)null);
            handler.RangeSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766432526)]);
            handler.Layout.CreateOneLineControl(handler.RangeSelector, StringLookup.GetString(-766419350), "", 2, new System.Windows.Forms.Control[0]);
            EcuSettingInput rangeInput = new EcuSettingInput();
            rangeInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766432600)]);
            handler.Layout.CreateOneLineControl(rangeInput, StringLookup.GetString(-766419350), StringLookup.GetString(-766419330), 23, new System.Windows.Forms.Control[0]);
            EcuSettingPanel rangePanel = new EcuSettingPanel();
            rangePanel.SetSecondarySetting(Owner.SettingsHandler[StringLookup.GetString(-766432578)]);
            rangePanel.SetPrimarySetting(Owner.SettingsHandler[StringLookup.GetString(-766432408)]);
            rangePanel.SetValueIndex(Owner.RealtimeData[StringLookup.GetString(-766432498)].uui());
            rangePanel.realtimeHandler = Owner.RealtimeData;
            rangePanel.SetDisplayOptions(handler.Layout);
            rangePanel.settingsHandler = Owner.SettingsHandler;
            rangePanel.connectionInfo = Owner.DefaultTheme;
            handler.Layout.AddTableControl(rangePanel, StringLookup.GetString(-766419350), StringLookup.GetString(-766419326), StringLookup.GetString(-766419306), 24);
            SettingsDisplayControl rangeDisplay = Owner.CreateSettingBinding(StringLookup.GetString(-766432468), handler.Layout);
            handler.Layout.AddTableControl(rangeDisplay, StringLookup.GetString(-766419350), StringLookup.GetString(-766419326), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 25);
            handler.TypeSelector = new SettingComboBox2();
            handler.TypeSelector.AddItem(StringLookup.GetString(-766419102), 0, (ParameterSlot)null);
            handler.TypeSelector.AddItem(StringLookup.GetString(-766419173), 3, (ParameterSlot)null);
            handler.TypeSelector.AddItem(StringLookup.GetString(-766419139), 1, (ParameterSlot)null);
            handler.TypeSelector.AddItem(StringLookup.GetString(-766418989), 2, (ParameterSlot)null);
            handler.TypeSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766432315)]);
            handler.Layout.CreateOneLineControl(handler.TypeSelector, StringLookup.GetString(-766435223), "", 21, new System.Windows.Forms.Control[0]);
            EcuSettingInput typeInput = new EcuSettingInput();
            typeInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766432269)]);
            handler.Layout.CreateOneLineControl(typeInput, StringLookup.GetString(-766435223), StringLookup.GetString(-766119340), 22, new System.Windows.Forms.Control[0]);
            handler.Layout.AddGroup(StringLookup.GetString(-766432355), false, false);
            handler.ModeSelector = new SettingComboBox2();
            handler.ModeSelector.AddItem(StringLookup.GetString(-766435297), 0, (ParameterSlot)null);
            handler.ModeSelector.AddItem(StringLookup.GetString(-766432322), 1, (ParameterSlot)null);
            handler.ModeSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766432146)]);
            handler.Layout.CreateOneLineControl(handler.ModeSelector, StringLookup.GetString(-766435074), "", 2, new System.Windows.Forms.Control[0]);
            EcuSettingPanel modePanel = new EcuSettingPanel();
            modePanel.SetSecondarySetting(Owner.SettingsHandler[StringLookup.GetString(-766432250)]);
            modePanel.SetPrimarySetting(Owner.SettingsHandler[StringLookup.GetString(-766432200)]);
            modePanel.SetValueIndex(Owner.RealtimeData[StringLookup.GetString(-766198092)].uui());
            modePanel.realtimeHandler = Owner.RealtimeData;
            modePanel.SetDisplayOptions(handler.Layout);
            modePanel.settingsHandler = Owner.SettingsHandler;
            modePanel.connectionInfo = Owner.DefaultTheme;
            handler.Layout.AddTableControl(modePanel, StringLookup.GetString(-766432039), StringLookup.GetString(-766432031), StringLookup.GetString(-766008677), 3);
            SettingsDisplayControl modeDisplay = Owner.CreateSettingBinding(StringLookup.GetString(-766108216), handler.Layout);
            handler.Layout.AddTableControl(modeDisplay, StringLookup.GetString(-766434954), StringLookup.GetString(-766415051), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 4);
            handler.OptionSelector = new SettingComboBox2();
            handler.OptionSelector.AddItem(StringLookup.GetString(-765999985), 0, (ParameterSlot)null);
            handler.OptionSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            handler.OptionSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766432011)]);
            handler.Layout.CreateOneLineControl(handler.OptionSelector, StringLookup.GetString(-766435039), "", 2, new System.Windows.Forms.Control[0]);
            SettingsDisplayControl optionDisplay = Owner.CreateSettingBinding(StringLookup.GetString(-766432109), handler.Layout);
            handler.Layout.AddTableControl(optionDisplay, StringLookup.GetString(-766434862), StringLookup.GetString(-766415051), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 41);
            handler.MainSelector.AddValueChanged(new System.EventHandler(handler.LoadPartialSettings));
            System.EventHandler updateHandler = new System.EventHandler(handler.UpdateLayout);
            handler.CapSelector.AddSelectionCommitted(updateHandler);
            Owner.SettingsHandler[StringLookup.GetString(-766432975)].SettingLoaded += updateHandler;
            handler.MainSelector.AddSelectionCommitted(updateHandler);
            Owner.SettingsHandler[StringLookup.GetString(-766433004)].SettingLoaded += updateHandler;
            handler.ModeSelector.AddSelectionCommitted(updateHandler);
            handler.ModeSelector.GetSetting().SettingLoaded += updateHandler;
            handler.RangeSelector.AddSelectionCommitted(updateHandler);
            handler.RangeSelector.GetSetting().SettingLoaded += updateHandler;
            handler.TypeSelector.AddSelectionCommitted(updateHandler);
            handler.TypeSelector.GetSetting().SettingLoaded += updateHandler;
            handler.VariantSelector.AddSelectionCommitted(updateHandler);
            handler.VariantSelector.GetSetting().SettingLoaded += updateHandler;
            handler.ZoneSelector.AddSelectionCommitted(updateHandler);
            handler.ZoneSelector.GetSetting().SettingLoaded += updateHandler;
            handler.ExtraSelector.AddSelectionCommitted(updateHandler);
            handler.ExtraSelector.GetSetting().SettingLoaded += updateHandler;
            handler.OptionSelector.AddSelectionCommitted(updateHandler);
            handler.OptionSelector.GetSetting().SettingLoaded += updateHandler;
            Owner.SettingsHandler.VersionUpdated += updateHandler;
            Owner.SettingsHandler.LoadingCompleted += updateHandler;
            updateHandler(this.Owner, System.EventArgs.Empty);
        }
    }

    private sealed class SettingPanelState {
        public SettingComboBox2 ValueControl;
        public SettingsLayout Layout;
        public SettingsForm2.LoadContext State;

        internal void OnValueChanged(object sender, System.EventArgs e) {
            if (this.State.OwnerForm.SettingsHandler.IsLoading) {
                return;
            }
            if (this.ValueControl.GetSetting().ValueIntNoScaleNativeUnit == 0) {
                this.Layout.HideGroup(2);
            }
            else {
                this.Layout.ShowGroup(2);
            }
            this.Layout.Relayout();
        }
    }

    private sealed class DiagnosticsPanelState {
        public SettingsLayout Layout;
        public SettingComboBox2 Gauge;
        public SettingComboBox2 Limit;
        public SettingsForm2.ChannelNodeContext Page;

        internal void OnSettingChanged(object sender, System.EventArgs e) {
            if (this.Page.Owner.SettingsHandler.IsLoading) {
                return;
            }
            this.Layout.HideGroup(20);
            this.Layout.HideGroup(21);
            if (this.Gauge.GetSetting().ValueIntNoScaleNativeUnit != 0) {
                this.Layout.ShowGroup(20);
                if (this.Limit.GetSetting().ValueIntNoScaleNativeUnit == 99) {
                    this.Layout.ShowGroup(21);
                }
            }
            this.Layout.Relayout();
        }
    }

    private sealed class ChannelPageBuilder3 {
        public DataPanel Host;
        public SettingsForm2 Owner;

        internal void BuildChannelPage(object sender, System.EventArgs e) {
            SettingsForm2.ChannelPageLayout layout = new SettingsForm2.ChannelPageLayout();
            layout.Loader = this;
            layout.Panel = new SettingsLayout(Host);
            layout.Panel.AddGroup(StringLookup.GetString(-766158409), false, false);
            layout.Combo = new SettingComboBox2();
            layout.Combo.AddItem(StringLookup.GetString(-766308986), 0, (ParameterSlot)null);
            layout.Combo.AddItem(StringLookup.GetString(-766307572), 1, (ParameterSlot)null);
            layout.Combo.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766324276)]);
            layout.Panel.AddOneLineControl(layout.Combo, StringLookup.GetString(-766324270), string.Empty, new System.Windows.Forms.Control[0]);
            EcuSettingInput firstInput = new EcuSettingInput();
            firstInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766324229)]);
            layout.Panel.CreateOneLineControl(firstInput, StringLookup.GetString(-766324352), StringLookup.GetString(-766299934), 10, new System.Windows.Forms.Control[0]);
            for (int index = 2; index < 8; index++) {
                int from = index - 1;
                int to = index;
                EcuSettingInput input = new EcuSettingInput();
                input.Bind(Owner.SettingsHandler[StringLookup.GetString(-766324330) + index.ToString()]);
                layout.Panel.CreateOneLineControl(input, from.ToString() + StringLookup.GetString(-766087734) + to.ToString() + StringLookup.GetString(-766324291), StringLookup.GetString(-766299934), 20, new System.Windows.Forms.Control[0]);
            }
            System.EventHandler stateHandler = new System.EventHandler(layout.OnStateChanged);
            layout.Combo.AddSelectionCommitted(stateHandler);
            layout.Combo.GetSetting().SettingLoaded += stateHandler;
            Owner.SettingsHandler.LoadingCompleted += stateHandler;
            stateHandler(this.Owner, System.EventArgs.Empty);
        }
    }

    private sealed partial class ActionHandlers2 {
        public SettingsForm2 Owner;
        public System.Windows.Forms.Label StatusLabel;
        public AutoSizeButton ConnectButton;
        public AutoSizeButton StopButton;
        public SettingsLayout Layout;
        public System.Windows.Forms.Label FwVersionLabel;
        public System.Windows.Forms.Label FwChecksumLabel;
        public System.Windows.Forms.Label HwUniqueIdLabel;
        public System.Windows.Forms.Label BootloaderLabel;
        public System.Windows.Forms.Label KeysSetLabel;
        public System.Windows.Forms.Label FeaturesLabel;
        public System.Windows.Forms.Label CalibrationLabel;
        public SettingComboBox2 Panel;

        internal void OnLoadFileClick(object sender, System.EventArgs e) {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Filter = StringLookup.GetString(-766347953);
            dialog.Title = StringLookup.GetString(-766347909);
            dialog.InitialDirectory = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + StringLookup.GetString(-766348026);
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                PackageLoader loader = new PackageLoader();
                loader.LoadFile(dialog.FileName);
                if (loader.GetIsLoaded()) {
                    if (this.Owner.SettingsHandler.isGEN2) {
                        if (loader.GetTitle() != StringLookup.GetString(-766055076)) {
                            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766384574), string.Empty, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
                            return;
                        }
                    }
                    else if (loader.GetTitle() != StringLookup.GetString(-766055182)) {
                        MessageBoxHelper.ShowMessage(StringLookup.GetString(-766384311), string.Empty, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
                        return;
                    }
                    this.Owner.ShowFirmwareDialog(loader, this.Owner.SettingsHandler.isGEN2, false);
                }
            }
        }

        internal void OnSettingsLoaded(object sender, System.EventArgs e) {
            this.UpdateStatusLabel();
        }

        internal void OnVersionUpdated(object sender, System.EventArgs e) {
            this.UpdateStatusLabel();
        }

        internal void OnLoadingCompleted(object sender, System.EventArgs e) {
            this.UpdateStatusLabel();
        }

        internal void UpdateStatusLabel() {
            this.StatusLabel.Visible = this.Owner.ecuUpdateNeeded;
        }

        internal void OnWriteKeyClick(object sender, System.EventArgs e) {
            if (this.Owner.SettingsHandler.isGEN2) {
                if (2 > this.Owner.SettingsHandler.ecuVersion.bootloaderVersion.Major) {
                    MessageBoxHelper.ShowMessage(StringLookup.GetString(-766384208), StringLookup.GetString(-765994915), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand, string.Empty, string.Empty, string.Empty, null, null, null);
                    return;
                }
            }
            else if (19590 > this.Owner.SettingsHandler.ecuVersion.fwVersion.Build) {
                MessageBoxHelper.ShowMessage(StringLookup.GetString(-766384002), StringLookup.GetString(-765994915), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand, string.Empty, string.Empty, string.Empty, null, null, null);
                return;
            }
            ValidatedInputDialog dialog = new ValidatedInputDialog();
            dialog.SetResultText((this.Owner.SettingsHandler.isGEN2 ? StringLookup.GetString(-766014895) : StringLookup.GetString(-766384070)) + this.Owner.SettingsHandler.ecuVersion.hwUniqueID + StringLookup.GetString(-766034436) + this.Owner.SettingsHandler.ecuVersion.hwSerial + StringLookup.GetString(-766034436) + this.Owner.SettingsHandler.ecuVersion.serialNumberChecksum);
            if (DialogShadowHelper.ShowShadowedDialog(dialog, this.Owner, 15, 0.5, 2, null, true) != System.Windows.Forms.DialogResult.OK) {
                return;
            }
            if (dialog.GetInput() == null) {
                return;
            }
            if (dialog.GetInput().Length != 96) {
                MessageBoxHelper.ShowMessage(StringLookup.GetString(-766384075), StringLookup.GetString(-765994915), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand, string.Empty, string.Empty, string.Empty, null, null, null);
                return;
            }
            byte[] data = new byte[48];
            for (int i = 0; i < 48; i++) {
                string pair = dialog.GetInput().Substring(i * 2, 2);
                if (!byte.TryParse(pair, System.Globalization.NumberStyles.HexNumber, null, out data[i])) {
                    MessageBoxHelper.ShowMessage(string.Format(StringLookup.GetString(-766383899), i * 2, pair), StringLookup.GetString(-765994915), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand, string.Empty, string.Empty, string.Empty, null, null, null);
                    return;
                }
            }
            this.Owner.QueueCommandWithData(FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, ((ushort)(6692)), data, null);
        }

        internal void OnStartTimerClick(object sender, System.EventArgs e) {
            if (this.Owner.PollingActive) {
                SettingsForm2.ErrorPopupTimer popup = new SettingsForm2.ErrorPopupTimer();
                this.StopButton.Enabled = false;
                this.Owner.QueueCommandWithMask(FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, ((ushort)(6667)), ((ushort)(0)), ((ushort)(0)), null);
                popup.Timer = new System.Windows.Forms.Timer();
                popup.Timer.Enabled = true;
                popup.Timer.Interval = 1500;
                popup.Timer.Tick += new System.EventHandler(popup.OnTick);
            }
        }

        internal void OnStopClick(object sender, System.EventArgs e) {
            if (this.Owner.PollingActive) {
                this.StopButton.Enabled = false;
                this.Owner.QueueCommandWithMask(FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, ((ushort)(6668)), ((ushort)(0)), ((ushort)(0)), null);
            }
        }

        internal void OnPromptInput(object sender, System.EventArgs e) {
            string code = DialogHelper.ShowInputDialog(StringLookup.GetString(-766383959), StringLookup.GetString(-766383780), null, null, null, false, null);
            if ((code.Length > 1)) {
                this.Owner.ApplyActivationCode(code);
            }
        }

        internal void OnOpenDiagnostics(object sender, System.EventArgs e) {
            new MemoryMapForm(this.Owner, this.Owner.SettingsHandler).Show();
        }

        internal void OnCopyHardwareIdMouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
            string hardwareId = Owner.SettingsHandler.ecuVersion.hwUniqueID;
            System.Windows.Forms.Clipboard.SetText(hardwareId);
            System.Windows.Forms.Control control = (sender as System.Windows.Forms.Control);
            this.Owner.infoToolTip.Show(StringLookup.GetString(-766383764) + hardwareId + StringLookup.GetString(-766383752), control, e.X, e.Y, 2000);
        }

        internal void UpdateKeyButtonState(object sender, bool e) {
            if ((this.Layout == null)) {
                return;
            }
            bool hidden = false;
            if (this.Owner.SettingsHandler.ecuVersion.hasKeysSet) {
                hidden = true;
            }
            if (!this.Owner.SettingsHandler.isGEN2) {
                hidden = true;
            }
            if (!this.Owner.SettingsHandler.IsOnline) {
                hidden = true;
            }
            this.Layout.SetGroupHidden(999, hidden);
            this.Layout.Relayout();
        }
    }
}
