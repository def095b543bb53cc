public sealed partial class SettingsForm2 : System.Windows.Forms.Form {
    /// <summary>
    /// Keep amount within 0..1 so each channel stays within 0..255 before the byte cast. For
    /// example, R 0 to 200 at 0.25 gives 50. The result is always fully opaque, because alpha is
    /// not blended.
    /// </summary>
    private System.Drawing.Color BlendColors(System.Drawing.Color from, System.Drawing.Color to, float amount) {
        byte red = (byte)(from.R + (to.R - from.R) * amount);
        byte green = (byte)(from.G + (to.G - from.G) * amount);
        byte blue = (byte)(from.B + (to.B - from.B) * amount);
        return System.Drawing.Color.FromArgb(red, green, blue);
    }
    /// <summary>
    /// Only the focused control is checked. Selection is blocked while its grid or editor is
    /// editing, or while a focused input holds an invalid value.
    /// </summary>
    private bool CanChangeSelection() {
        System.Windows.Forms.Control active = this.ActiveControl;
        SettingsDisplayControl display = active as SettingsDisplayControl;
        if (display != null) {
            return !display.SettingsGrid.IsEditing();
        }
        EcuSettingPanel panel = active as EcuSettingPanel;
        if (panel != null) {
            return !panel.valueEditor.IsEditing();
        }
        EcuSettingInput input = active as EcuSettingInput;
        if (input != null && !input.IsValid()) {
            return false;
        }
        return true;
    }
    public void SelectNodeByName(string name) {
        if (!CanChangeSelection()) {
            System.Media.SystemSounds.Beep.Play();
            return;
        }
        // There is no break, so when several nodes share the name the last match in enumeration
        // order ends up selected.
        foreach (System.Windows.Forms.TreeNode node in AppUtilities.GetAllNodes((System.Windows.Forms.TreeView)navigationTree)) {
            if (node == null) {
                continue;
            }
            if (node.Name.Equals(name)) {
                navigationTree.SelectedNode = node;
            }
        }
    }
    public void SelectNodeByTag(string tag) {
        if (!CanChangeSelection()) {
            System.Media.SystemSounds.Beep.Play();
            return;
        }
        foreach (System.Windows.Forms.TreeNode node in AppUtilities.GetAllNodes((System.Windows.Forms.TreeView)navigationTree)) {
            if (node == null) {
                continue;
            }
            // A non-string Tag converts to null, so a null tag argument matches every node whose
            // Tag is null or not a string.
            if (node.Tag as string == tag) {
                navigationTree.SelectedNode = node;
            }
        }
    }
    public void HandlePendingSelection(object sender, System.EventArgs e) {
        if (pendingNodeSelect) {
            SelectNodeByName(StringLookup.GetString(-766490516));
        }
    }
    /// <summary>
    /// While a previous capture is still pending, the buffers are left untouched so they are not
    /// replaced before they have been used.
    /// </summary>
    private void CaptureSettingsSnapshot(bool reconnect) {
        if (pendingCommandSend) {
            return;
        }
        UpdateStatusDisplay((ConnectionState2)3);
        // Each buffer is sized from the handler's memory-area size for its controller, and a fresh
        // array is allocated on every capture.
        ecuSettingsBuffer = new byte[SettingsHandler.ECUMemAreaSize];
        pdm1Command = new byte[SettingsHandler.PDMMemAreaSize];
        pdm2Command = new byte[SettingsHandler.PDMMemAreaSize];
        SettingsHandler.SaveSettingsToDataBuffer(FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, ecuSettingsBuffer);
        SettingsHandler.SaveSettingsToDataBuffer(FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1, pdm1Command);
        SettingsHandler.SaveSettingsToDataBuffer(FenleLin.ECUCom.ECUSetting.ControllerId.Pdm2, pdm2Command);
        pendingCommandSend = true;
        reconnectPending = reconnect;
        UpdateStatusDisplay((ConnectionState2)3);
    }
    /// <summary>
    /// When a reconnect is pending, a 1500 ms timer is started, and the state object holds both the
    /// form and the timer for the tick handler. Otherwise the status returns to connected.
    /// </summary>
    private void StartReconnectTimer() {
        ReconnectTimerState state = new ReconnectTimerState();
        state.Owner = this;
        if (reconnectPending) {
            UpdateStatusDisplay((ConnectionState2)4);
            state.Timer = new System.Windows.Forms.Timer();
            state.Timer.Interval = 1500;
            state.Timer.Tick += new System.EventHandler(state.HandleTick);
            state.Timer.Enabled = true;
            return;
        }
        UpdateStatusDisplay((ConnectionState2)1);
    }
    /// <summary>
    /// This is a lock-free add: if another thread changed settingsApplied between the read and the
    /// swap, CompareExchange returns the newer value and the loop retries with it.
    /// </summary>
    public void AddSettingsApplied(System.EventHandler handler) {
        System.EventHandler current = settingsApplied;
        System.EventHandler previous;
        do {
            previous = current;
            System.EventHandler combined = (System.EventHandler)System.Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref settingsApplied, combined, previous);
        } while ((object)current != (object)previous);
    }
    /// <summary>
    /// This uses the same retry loop as the add. Removing a handler that is not subscribed leaves
    /// the list as it was.
    /// </summary>
    public void RemoveSettingsApplied(System.EventHandler handler) {
        System.EventHandler current = settingsApplied;
        System.EventHandler previous;
        do {
            previous = current;
            System.EventHandler remaining = (System.EventHandler)System.Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref settingsApplied, remaining, previous);
        } while ((object)current != (object)previous);
    }
    private void RunStartupChecks() {
        System.Console.WriteLine(StringLookup.GetString(-766490498));
        if (!statusWorker.IsBusy) {
            statusWorker.RunWorkerAsync();
        }
        PackageLoader firmware = SettingsHandler.isGEN2 ? gen2Firmware : gen1Firmware;
        ecuUpdateNeeded = false;
        isSecondPanelHighlighted = false;
        isThirdPanelHighlighted = false;
        // An update counts as needed only when the package is newer and its Build number differs
        // by more than one. For example, package 2.1.5 against device 2.1.3 qualifies, but 2.1.4
        // does not. A newer major or minor with the same build number does not qualify either.
        if (firmware.GetIsLoaded() && (firmware.GetFormatVersion() > SettingsHandler.ecuVersion.fwVersion && System.Math.Abs(firmware.GetFormatVersion().Build - SettingsHandler.ecuVersion.fwVersion.Build) > 1)) {
            ecuUpdateNeeded = true;
            // The automatic update runs once and then the flag is cleared, so later checks fall
            // back to prompting.
            if (AutoUpdateOnce) {
                ShowFirmwareDialog(firmware, SettingsHandler.isGEN2, false);
                AutoUpdateOnce = false;
            } else if (!SkipUpdatePrompt && !promptedSerials.Contains(SettingsHandler.ecuVersion.hwSerial)) {
                promptDialog = new MessageDialog(StringLookup.GetString(-766003793), FenleLin.ECUCom.ECUSetting.ControllerId.ANY);
                DialogShadowHelper.ShowShadowedDialog(promptDialog, this, 15, 0.5, 2, null, true);
                // Result 0 opens the updater and returns at once, skipping the PDM checks and the
                // settings reconciliation below. Result 3 returns without recording the serial, so
                // the same device is asked again next time. Any other result records the serial,
                // so this session never asks about it again.
                if ((int)promptDialog.Result == 0) {
                    System.Console.WriteLine(StringLookup.GetString(-766490584));
                    ShowFirmwareDialog(firmware, SettingsHandler.isGEN2, false);
                    return;
                }
                if (promptDialog.Result == (MessageDialog.PromptResult)3) {
                    System.Console.WriteLine(StringLookup.GetString(-766490428));
                    return;
                }
                if (!promptedSerials.Contains(SettingsHandler.ecuVersion.hwSerial)) {
                    promptedSerials.Add(SettingsHandler.ecuVersion.hwSerial);
                }
            }
        }
        // One PDM package is compared against each PDM's own version, and each PDM is checked only
        // when it is enabled.
        if (pdmFirmware.GetIsLoaded()) {
            if (IsEnabledForBoth(FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1)) {
                System.Console.WriteLine(StringLookup.GetString(-766490380));
                if (pdmFirmware.GetFormatVersion() > SettingsHandler.pdm1Version.fwVersion && System.Math.Abs(pdmFirmware.GetFormatVersion().Build - SettingsHandler.pdm1Version.fwVersion.Build) > 1) {
                    System.Console.WriteLine(StringLookup.GetString(-766490491));
                    isSecondPanelHighlighted = true;
                    if (!promptedSerials.Contains(SettingsHandler.pdm1Version.hwSerial)) {
                        promptDialog = new MessageDialog(StringLookup.GetString(-766490458), FenleLin.ECUCom.ECUSetting.ControllerId.ANY);
                        DialogShadowHelper.ShowShadowedDialog(promptDialog, this, 15, 0.5, 2, null, true);
                        if ((int)promptDialog.Result == 0) {
                            System.Console.WriteLine(StringLookup.GetString(-766490295));
                            ShowPdmUpdateDialog(pdmFirmware, FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1);
                            return;
                        }
                        if (promptDialog.Result == (MessageDialog.PromptResult)3) {
                            System.Console.WriteLine(StringLookup.GetString(-766490428));
                            return;
                        }
                        if (!promptedSerials.Contains(SettingsHandler.pdm1Version.hwSerial)) {
                            promptedSerials.Add(SettingsHandler.pdm1Version.hwSerial);
                        }
                    }
                }
            }
            if (IsEnabledForBoth(FenleLin.ECUCom.ECUSetting.ControllerId.Pdm2)) {
                System.Console.WriteLine(StringLookup.GetString(-766490276));
                if (pdmFirmware.GetFormatVersion() > SettingsHandler.pdm2Version.fwVersion && System.Math.Abs(pdmFirmware.GetFormatVersion().Build - SettingsHandler.pdm2Version.fwVersion.Build) > 1) {
                    System.Console.WriteLine(StringLookup.GetString(-766490259));
                    isThirdPanelHighlighted = true;
                    if (!promptedSerials.Contains(SettingsHandler.pdm2Version.hwSerial)) {
                        promptDialog = new MessageDialog(StringLookup.GetString(-766490354), FenleLin.ECUCom.ECUSetting.ControllerId.ANY);
                        DialogShadowHelper.ShowShadowedDialog(promptDialog, this, 15, 0.5, 2, null, true);
                        if ((int)promptDialog.Result == 0) {
                            System.Console.WriteLine(StringLookup.GetString(-766490351));
                            ShowPdmUpdateDialog(pdmFirmware, FenleLin.ECUCom.ECUSetting.ControllerId.Pdm2);
                            return;
                        }
                        if (promptDialog.Result == (MessageDialog.PromptResult)3) {
                            System.Console.WriteLine(StringLookup.GetString(-766490428));
                            return;
                        }
                        if (!promptedSerials.Contains(SettingsHandler.pdm2Version.hwSerial)) {
                            promptedSerials.Add(SettingsHandler.pdm2Version.hwSerial);
                        }
                    }
                }
            }
        }
        System.Console.WriteLine(StringLookup.GetString(-766490332));
        UpdateStatusDisplay((ConnectionState2)1);
        // With prompts suppressed, the current settings are captured for sending, with reconnect,
        // and no question is asked.
        if (SuppressPrompts) {
            CaptureSettingsSnapshot(true);
            SettingsChanged = true;
        } else {
            bool matchesBaseline = BaselineSettings.CompareIsEqual(SettingsHandler);
            bool matchesDefault = SettingsHandler.CompareToDefaultIsEqual();
            // The user is asked only when the current settings match neither the baseline nor the
            // defaults. Otherwise the baseline is taken over silently in the else branch.
            if (!matchesBaseline && !matchesDefault) {
                versionPrompt = new UpdateDialog(AppUtilities.GetMajorMinorVersion(), SettingsHandler.ecuVersion.fwVersionNoBuild, System.Version.Parse(StringLookup.GetString(-766016226)));
                try {
                    foreach (LogPlotForm plot in ChildWindows) {
                        if (!plot.IsDisposed) {
                            plot.SendToBack();
                        }
                    }
                } catch (System.Exception) {
                }
                // Under these conditions the remind-later option is disabled and a hover text
                // explains why.
                if (new System.Version(StringLookup.GetString(-766003586)) > BaselineSettings.ecuVersion.fwVersionNoBuild && !SendSettingsFlag(SettingsHandler, false) && SettingsHandler[StringLookup.GetString(-766095162)].ValueIntNoScaleNativeUnit != 0) {
                    versionPrompt.SetRemindLaterBlocked(true);
                    versionPrompt.SetHoverText(StringLookup.GetString(-766490151));
                }
                DialogShadowHelper.ShowShadowedDialog(versionPrompt, this, 15, 0.5, 2, null, true);
                UpdateDialog.UpdateChoice choice = versionPrompt.Result;
                // Choice 0 backs up the current settings and then replaces them with the baseline.
                // Choice 1 backs up the baseline and keeps the current settings, capturing them
                // for sending.
                if ((int)choice == 0) {
                    string backupFolder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), StringLookup.GetString(-766003793), StringLookup.GetString(-766490039));
                    // CreateDirectory does nothing when the folder already exists.
                    try {
                        System.IO.Directory.CreateDirectory(backupFolder);
                    } catch (System.Exception) {
                    }
                    System.DateTime now = System.DateTime.Now;
                    // The name carries only year through minute, so two backups made within the
                    // same minute get the same path.
                    string backupFile = string.Format(backupFolder + StringLookup.GetString(-766490031), now.Year, now.Month, now.Day, now.Hour, now.Minute);
                    SettingsHandler.SaveSettingsToFile(backupFile, false);
                    ShowAdvancedMenu = false;
                    SettingsHandler.ImportSettings(BaselineSettings);
                    ApplyLoadedSettings();
                    SettingsChanged = true;
                    ResetUndoHistory();
                } else if (choice == (UpdateDialog.UpdateChoice)1) {
                    string backupFolder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), StringLookup.GetString(-766003793), StringLookup.GetString(-766490039));
                    try {
                        System.IO.Directory.CreateDirectory(backupFolder);
                    } catch (System.Exception) {
                    }
                    System.DateTime now = System.DateTime.Now;
                    string backupFile = string.Format(backupFolder + StringLookup.GetString(-766490079), now.Year, now.Month, now.Day, now.Hour, now.Minute);
                    BaselineSettings.SaveSettingsToFile(backupFile, false);
                    CaptureSettingsSnapshot(true);
                    SettingsChanged = true;
                } else if (choice == (UpdateDialog.UpdateChoice)2) {
                    SetDialogSuppressed(false);
                } else if (choice == (UpdateDialog.UpdateChoice)3) {
                    // This returns before settingsApplied is raised, so subscribers are not
                    // notified on this choice.
                    return;
                }
            } else {
                // The baseline is imported and undo history cleared before the settings are
                // applied to the UI.
                SettingsHandler.ImportSettings(BaselineSettings);
                ResetUndoHistory();
                ApplyLoadedSettings();
                SettingsChanged = true;
            }
        }
        if (settingsApplied != null) {
            settingsApplied.Invoke(null, System.EventArgs.Empty);
        }
    }
    private void ApplyLoadedSettings() {
        SettingsHandler.SendLoadedEventForAllUpdatedSettings();
        UpdateAll();
    }
    private string GetPdmStatusText() {
        bool pdm1Enabled = IsEnabledForBoth(FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1);
        bool pdm2Enabled = IsEnabledForBoth(FenleLin.ECUCom.ECUSetting.ControllerId.Pdm2);
        // The non-short-circuit & is harmless here because both flags are already computed.
        if (pdm1Enabled & pdm2Enabled) {
            return StringLookup.GetString(-766489857);
        }
        if (pdm1Enabled) {
            return StringLookup.GetString(-766489980);
        }
        if (pdm2Enabled) {
            return StringLookup.GetString(-766489962);
        }
        return StringLookup.GetString(-766055182);
    }
    /// <summary>
    /// Every UI change goes through InvokeOnUiThread, so this may be called from worker threads.
    /// State values 0 to 4 each set a colour and a text; any other value only refreshes the overlay
    /// and the display.
    /// </summary>
    private void UpdateStatusDisplay(ConnectionState2 state) {
        switch (state) {
        case (ConnectionState2)0:
            AppUtilities.InvokeOnUiThread(StatusLabel, new System.Windows.Forms.MethodInvoker(ShowIdleStatus));
            AppUtilities.InvokeOnUiThread(StatusLabel, new System.Windows.Forms.MethodInvoker(() => StatusLabel.Text = StringLookup.GetString(-765500308)));
            break;
        case (ConnectionState2)1:
            AppUtilities.InvokeOnUiThread(StatusLabel, new System.Windows.Forms.MethodInvoker(() => StatusLabel.SetGradientColor(System.Drawing.Color.GreenYellow)));
            AppUtilities.InvokeOnUiThread(StatusLabel, new System.Windows.Forms.MethodInvoker(() => StatusLabel.Text = GetPdmStatusText() + StringLookup.GetString(-765500294)));
            break;
        case (ConnectionState2)3:
            AppUtilities.InvokeOnUiThread(StatusLabel, new System.Windows.Forms.MethodInvoker(ShowWarningStatus));
            AppUtilities.InvokeOnUiThread(StatusLabel, new System.Windows.Forms.MethodInvoker(ShowStatusText));
            break;
        case (ConnectionState2)2:
            AppUtilities.InvokeOnUiThread(StatusLabel, new System.Windows.Forms.MethodInvoker(ShowErrorStatus));
            AppUtilities.InvokeOnUiThread(StatusLabel, new System.Windows.Forms.MethodInvoker(ShowDisconnectedText));
            break;
        case (ConnectionState2)4:
            AppUtilities.InvokeOnUiThread(StatusLabel, new System.Windows.Forms.MethodInvoker(() => StatusLabel.SetGradientColor(System.Drawing.Color.GreenYellow)));
            AppUtilities.InvokeOnUiThread(StatusLabel, new System.Windows.Forms.MethodInvoker(() => StatusLabel.Text = StringLookup.GetString(-765500396)));
            break;
        }
        UpdateOverlayVisibility();
        AppUtilities.InvokeOnUiThread(this, new System.Windows.Forms.MethodInvoker(RefreshDisplay));
    }
    public bool IsDialogSuppressed() {
        return dialogSuppressed;
    }
    public void SetDialogSuppressed(bool suppressed) {
        dialogSuppressed = suppressed;
    }
    /// <summary>
    /// A null target is ignored and the previous target stays active.
    /// </summary>
    public void SetActiveTarget(ItemDescriptor target) {
        if (target != null) {
            activeTarget = target;
            EcuLog.LogDebug(StringLookup.GetString(-766489928) + target.GetLabel() + StringLookup.GetString(-766035059));
        }
    }
    private void HandleKeyEvent(object sender, System.Windows.Forms.KeyEventArgs e) {
    }
    public void ShowGen2Dialog() {
        ShowFirmwareDialog(gen2Firmware, true, true);
    }
    public bool IsDialogVisible() {
        // Returns false when no dialog has been created or it has been disposed.
        if (activeDialog == null || activeDialog.IsDisposed) {
            return false;
        }
        return activeDialog.Visible;
    }
    /// <summary>
    /// Gen2 packages use FirmwareUpdateForm and other packages use FirmwareFlasher. The dialog
    /// closes itself on finish when prompts are suppressed or confirmation is skipped.
    /// </summary>
    private void ShowFirmwareDialog(PackageLoader firmware, bool isGen2, bool skipConfirm) {
        if (isGen2) {
            activeDialog = new FirmwareUpdateForm(this, activeTarget);
        } else {
            activeDialog = new FirmwareFlasher(this, activeTarget);
        }
        activeDialog.SetConnection(firmware);
        activeDialog.CloseOnFinish = SuppressPrompts | skipConfirm;
        activeDialog.SkipConfirm = skipConfirm;
        if (RealtimeData[StringLookup.GetString(-766088011)].GetValue() != 0d) {
            if (SettingsHandler.ecuVersion.fwVersionNoBuild >= System.Version.Parse(StringLookup.GetString(-766489778))) {
                activeDialog.VerboseLog = true;
            }
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766489767), StringLookup.GetString(-766489838), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand, string.Empty, string.Empty, string.Empty, null, null, null);
        }
        // This is always true, so dialog suppression is cleared while the dialog runs and is set
        // again once it closes.
        bool suppressAfterDialog = true;
        if (IsDialogSuppressed()) {
            SetDialogSuppressed(false);
        }
        // The dialog waits until polling stops, pumping messages every 100 ms so the UI stays
        // responsive, and restarts the refresh worker whenever it is idle. The dialog is shown
        // only after PollingActive turns false; if it never does, this loop never exits.
        while (PollingActive) {
            if (!backgroundRefreshWorker.IsBusy) {
                backgroundRefreshWorker.RunWorkerAsync();
            }
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(100);
        }
        DialogShadowHelper.ShowShadowedDialog(activeDialog, this, 15, 0.5, 2, null, true);
        if (suppressAfterDialog) {
            SetDialogSuppressed(true);
        }
    }
    private void ShowPdmUpdateDialog(PackageLoader firmware, FenleLin.ECUCom.ECUSetting.ControllerId controller) {
        PdmUpdateDialog dialog = new PdmUpdateDialog(this, activeTarget);
        dialog.SetTarget(controller);
        dialog.SetPdmTarget(controller == FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1 ? FenleLin.ECUCom.ECUConnection.EcuTarget.Pdm1 : FenleLin.ECUCom.ECUConnection.EcuTarget.Pdm2);
        dialog.SetConnection(firmware);
        bool suppressAfterDialog = true;
        if (IsDialogSuppressed()) {
            SetDialogSuppressed(false);
        }
        while (PollingActive) {
            if (!backgroundRefreshWorker.IsBusy) {
                backgroundRefreshWorker.RunWorkerAsync();
            }
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(100);
        }
        DialogShadowHelper.ShowShadowedDialog(dialog, this, 15, 0.5, 2, null, true);
        if (suppressAfterDialog) {
            SetDialogSuppressed(true);
        }
    }
    private void ShowConnectionDialog(PackageLoader firmware, FenleLin.ECUCom.ECUConnection.EcuTarget target, FenleLin.ECUCom.ECUSetting.ControllerId controller) {
        ConnectionDialog dialog = new ConnectionDialog(this, activeTarget, controller);
        dialog.SetConnectionTarget(target);
        dialog.SetConnection(firmware);
        bool suppressAfterDialog = true;
        if (IsDialogSuppressed()) {
            SetDialogSuppressed(false);
        }
        while (PollingActive) {
            if (!backgroundRefreshWorker.IsBusy) {
                backgroundRefreshWorker.RunWorkerAsync();
            }
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(100);
        }
        // Unlike the other update dialogs, this one is shown with no owner form.
        DialogShadowHelper.ShowShadowedDialog(dialog, null, 15, 0.5, 2, null, true);
        if (suppressAfterDialog) {
            SetDialogSuppressed(true);
        }
    }
    private void OnPrimaryActionClick(object sender, System.EventArgs e) {
        OnLoggingTick(null, null);
    }
    private void OnSecondaryActionClick(object sender, System.EventArgs e) {
        HideOverlayButtons(null, null);
    }
    private void OnRequest4003Click(object sender, System.EventArgs e) {
        QueueCommandWithMask(FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, (ushort)4003, (ushort)0, (ushort)0, (System.Action<int>)null);
    }
    private void OnRequest4004Click(object sender, System.EventArgs e) {
        QueueCommandWithMask(FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, (ushort)4004, (ushort)0, (ushort)0, (System.Action<int>)null);
    }
    private void OnWatchMouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
        ShowWatchWindow();
    }
    /// <summary>
    /// Any existing watch window is closed first, so at most one is open at a time.
    /// </summary>
    private void ShowWatchWindow() {
        if (floatingWatchWindow != null && !floatingWatchWindow.Disposing && !floatingWatchWindow.IsDisposed) {
            floatingWatchWindow.Close();
        }
        floatingWatchWindow = new SampleChartForm(Logger);
        floatingWatchWindow.BindMessageItems(LogItems);
        floatingWatchWindow.Samples = loopTimes;
        System.Windows.Forms.Form anchor = null;
        // The window is placed next to whichever owned form has focus, falling back to this form.
        foreach (System.Windows.Forms.Form owned in OwnedForms) {
            if ((object)owned != (object)floatingWatchWindow) {
                if (owned.ContainsFocus) {
                    anchor = owned;
                    break;
                }
            }
        }
        if (anchor == null) {
            anchor = this;
        }
        System.Drawing.Rectangle workingArea = System.Windows.Forms.Screen.FromControl(anchor).WorkingArea;
        floatingWatchWindow.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
        System.Drawing.Size size = floatingWatchWindow.Size;
        System.Drawing.Rectangle bounds = anchor.Bounds;
        int spaceRight = workingArea.Right - bounds.Right;
        int spaceLeft = bounds.Left - workingArea.Left;
        // The window prefers the right side, then the left, and needs at least 300 px of free
        // space to use either. Otherwise it is centred over the anchor.
        bool fitsRight = spaceRight >= 300;
        bool fitsLeft = spaceLeft >= 300;
        System.Drawing.Point location;
        if (fitsRight) {
            int x = bounds.Right;
            int y = bounds.Top;
            // Clamping keeps the window on screen even if it then overlaps the anchor. For
            // example, with a working-area right edge of 1920, an anchor right edge of 1500 (420
            // free, so it fits) and a window 600 wide, x becomes 1320 rather than 1500.
            x = System.Math.Min(x, workingArea.Right - size.Width);
            y = System.Math.Max(y, workingArea.Top);
            y = System.Math.Min(y, workingArea.Bottom - size.Height);
            location = new System.Drawing.Point(x, y);
        } else if (fitsLeft) {
            int x = bounds.Left - size.Width;
            int y = bounds.Top;
            x = System.Math.Max(x, workingArea.Left);
            y = System.Math.Max(y, workingArea.Top);
            y = System.Math.Min(y, workingArea.Bottom - size.Height);
            location = new System.Drawing.Point(x, y);
        } else {
            int x = bounds.Left + (bounds.Width - size.Width) / 2;
            int y = bounds.Top + (bounds.Height - size.Height) / 2;
            x = System.Math.Max(x, workingArea.Left);
            x = System.Math.Min(x, workingArea.Right - size.Width);
            y = System.Math.Max(y, workingArea.Top);
            y = System.Math.Min(y, workingArea.Bottom - size.Height);
            location = new System.Drawing.Point(x, y);
        }
        floatingWatchWindow.Location = location;
        floatingWatchWindow.Show(this);
        // Show moves activation to the new window, so focus is handed back to the anchor that had
        // it.
        if ((object)anchor != (object)this) {
            anchor.BringToFront();
            anchor.Focus();
        }
    }
    /// <summary>
    /// LogItems is static, so items added here are shared by every instance of the form.
    /// </summary>
    public static void AddWatchItem(StatusMessage item) {
        LogItems.Add(item);
    }
    /// <summary>
    /// Returns null when the user declines to open a file from a newer version, true once the
    /// settings are loaded, and false when the file does not exist or the load is cancelled.
    /// </summary>
    public System.Nullable<bool> LoadSettingsFile(string path) {
        if (System.IO.File.Exists(path)) {
            System.Version fileVersion = FenleLin.ECUCom.ECUSettingsHandler.GetSoftwareVFromFile(path);
            if (fileVersion > AppUtilities.GetMajorMinorVersion()) {
                if (MessageBoxHelper.ShowMessage(StringLookup.GetString(-766491563), StringLookup.GetString(-766491514), System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information, string.Empty, string.Empty, string.Empty, null, null, null) != System.Windows.Forms.DialogResult.OK) {
                    return null;
                }
            }
            if (PollingActive) {
                // This is always false here, so the prompt shows OK/Cancel, and any answer other
                // than Cancel loads the file.
                bool showThirdButton = false;
                System.Windows.Forms.DialogResult choice = MessageBoxHelper.ShowMessage(
                    StringLookup.GetString(-766489511),
                    StringLookup.GetString(-766489420),
                    showThirdButton ? System.Windows.Forms.MessageBoxButtons.YesNoCancel : System.Windows.Forms.MessageBoxButtons.OKCancel,
                    System.Windows.Forms.MessageBoxIcon.Information,
                    showThirdButton ? StringLookup.GetString(-766489246) : StringLookup.GetString(-766489258),
                    showThirdButton ? StringLookup.GetString(-766489230) : StringLookup.GetString(-765985226),
                    showThirdButton ? StringLookup.GetString(-765985226) : string.Empty,
                    (StyledButton.ButtonStyle)1,
                    (StyledButton.ButtonStyle)(showThirdButton ? 3 : 2),
                    (StyledButton.ButtonStyle)2);
                if (choice != System.Windows.Forms.DialogResult.Cancel) {
                    SettingsHandler.LoadSettingsFromFile(path, true, false, false);
                    ResetUndoHistory();
                    // Files saved before this version also need their tables rebuilt from the
                    // file.
                    if (System.Version.Parse(StringLookup.GetString(-765994658)) > fileVersion) {
                        SettingsTableLoader tableLoader = new SettingsTableLoader();
                        tableLoader.SetSettingsHandler(SettingsHandler);
                        tableLoader.LoadSettingsAndBuildTables(path);
                    }
                    SettingsHandler.PostLoadSettingsCorrections();
                    // When complete-save encryption is forced, selection jumps to the first tree
                    // node.
                    if (SettingsHandler.GetForceCompleteSaveEncryption()) {
                        navigationTree.SelectedNode = navigationTree.Nodes[0];
                    }
                    ApplyLoadedSettings();
                    // While polling, the loaded settings are captured for sending with reconnect;
                    // the offline branch below does not capture them.
                    CaptureSettingsSnapshot(true);
                    return true;
                }
            } else {
                // The file is first loaded into a separate handler so it can be compared with the
                // current settings before anything is overwritten. That handler needs the realtime
                // data and the item definitions before the file is read.
                FenleLin.ECUCom.ECUSettingsHandler loaded = new FenleLin.ECUCom.ECUSettingsHandler();
                loaded.RTDataHandler = RealtimeData;
                loaded.LoadItemsFromXMLFile();
                loaded.SendLoadedEventForAllUpdatedSettings();
                loaded.LoadSettingsFromFile(path, false, false, false);
                bool cancelled = false;
                bool isEqual = loaded.CompareIsEqual(SettingsHandler);
                bool isDefault = loaded.CompareToDefaultIsEqual();
                bool hasMissing = loaded.CheckForMissingSettingsComparedTo(SettingsHandler);
                if (!isEqual) {
                    if (!isDefault) {
                        System.Windows.Forms.DialogResult answer = DialogShadowHelper.ShowShadowedDialog(new ConfirmDialog(hasMissing), null, 15, 0.5, 2, null, true);
                        // No cancels the load. Yes resets the current settings to the stored
                        // defaults for the file's generation, and saves those as the defaults,
                        // before the file is applied. Any other answer applies the file without
                        // the reset.
                        if (answer == System.Windows.Forms.DialogResult.No) {
                            cancelled = true;
                        }
                        if (answer == System.Windows.Forms.DialogResult.Yes) {
                            bool isGen2 = loaded.isGEN2;
                            SettingsHandler.LoadSettingsFromFile(FenleLin.ECUCom.ECUSettingsHandler.GetDefaultFilePath(isGen2), false, false, false);
                            SettingsHandler.SaveCurrentAsDefaultSettings();
                        }
                    }
                }
                if (!cancelled) {
                    SettingsHandler.LoadSettingsFromFile(path, false, false, false);
                    ResetUndoHistory();
                    if (System.Version.Parse(StringLookup.GetString(-765994658)) > fileVersion) {
                        SettingsTableLoader tableLoader = new SettingsTableLoader();
                        tableLoader.SetSettingsHandler(SettingsHandler);
                        tableLoader.LoadSettingsAndBuildTables(path);
                    }
                    SettingsHandler.PostLoadSettingsCorrections();
                    RefreshVersionState(false);
                    if (SettingsHandler.GetForceCompleteSaveEncryption()) {
                        navigationTree.SelectedNode = navigationTree.Nodes[0];
                    }
                    ApplyLoadedSettings();
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// The menu is offered only when the advanced menu is enabled; otherwise Save As opens
    /// directly.
    /// </summary>
    private void ShowImportExportMenu(object sender, System.EventArgs e) {
        if (ShowAdvancedMenu) {
            System.Windows.Forms.ContextMenuStrip menu = new System.Windows.Forms.ContextMenuStrip();
            System.Windows.Forms.ToolStripMenuItem saveItem = new System.Windows.Forms.ToolStripMenuItem();
            saveItem.Text = StringLookup.GetString(-766032572);
            saveItem.Image = ImageResources.GetBitmap73();
            saveItem.Click += new System.EventHandler(OnSaveSettingsClick);
            System.Windows.Forms.ToolStripMenuItem saveAsItem = new System.Windows.Forms.ToolStripMenuItem();
            saveAsItem.Text = StringLookup.GetString(-766489313);
            saveAsItem.Image = ImageResources.GetBitmap74();
            saveAsItem.Click += (object itemSender, System.EventArgs itemArgs) => SaveSettingsAs();
            menu.Items.Add(saveItem);
            menu.Items.Add(saveAsItem);
            menu.Show(menuButton, new System.Drawing.Point(0, 0));
            return;
        }
        SaveSettingsAs();
    }
    private void SaveSettingsAs() {
        System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
        // The file filter depends on whether complete-save encryption is forced.
        if (SettingsHandler.GetForceCompleteSaveEncryption()) {
            dialog.Filter = StringLookup.GetString(-766489312);
        } else {
            dialog.Filter = StringLookup.GetString(-766094691);
        }
        dialog.Title = StringLookup.GetString(-766489097);
        // An empty file name is treated like a cancel and nothing is saved.
        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && dialog.FileName != string.Empty) {
            SettingsHandler.SaveSettingsToFile(dialog.FileName, true);
        }
    }
    private void OnResumeDialogs(object sender, System.EventArgs e) {
        SetDialogSuppressed(false);
    }
    /// <summary>
    /// This starts DeferredActionMachine as an async void method. Its exceptions go to the
    /// synchronization context, not to the event source.
    /// </summary>
    [System.Runtime.CompilerServices.AsyncStateMachine(typeof(DeferredActionMachine))]
    private void OnDeferredAction(object sender, System.EventArgs e) {
        DeferredActionMachine machine = default(DeferredActionMachine);
        machine.Builder = System.Runtime.CompilerServices.AsyncVoidMethodBuilder.Create();
        machine.Owner = this;
        machine.State = -1;
        machine.Builder.Start<DeferredActionMachine>(ref machine);
    }
    /// <summary>
    /// A single primary entry with no secondary entries is always selected, replacing any current
    /// target. Otherwise the first primary entry is taken only when no target is set yet. A false
    /// result leaves the target unchanged.
    /// </summary>
    private bool TrySelectSingleTarget() {
        if (ecuSelector.GetPrimaryEntries().Count == 1 && ecuSelector.GetSecondaryEntries().Count == 0) {
            SetActiveTarget(ecuSelector.GetPrimaryEntries()[0]);
            return true;
        }
        if (activeTarget == null && ecuSelector.GetPrimaryEntries().Count > 0) {
            SetActiveTarget(ecuSelector.GetPrimaryEntries()[0]);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Handlers are attached before Start, so any event raised once the selector runs reaches them.
    /// </summary>
    private void InitializeEcuSelector() {
        ecuSelector = new EcuLogDownloader(SettingsHandler);
        ecuSelector.SetEnabled(!IsGlobalFlagSet());
        ecuSelector.AddLogChanged(new System.EventHandler<ResultEventArgs>(OnSettingsLoaded));
        ecuSelector.AddFaulted(new System.EventHandler<FailureEventArgs>(OnSettingsError));
        ecuSelector.Start();
        connectionPanel = new SpinnerContextMenu(ecuSelector);
        connectionPanel.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(OnMenuDropDownClosed);
        connectionPanel.AddItemClicked(new System.EventHandler<SourceEventArgs>(OnSelectionChangedAsync));
    }
}
