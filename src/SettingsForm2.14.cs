/*
 * Builds pages of the settings navigation tree and holds the commands and checks those pages use.
 * Each page method creates a DataPanel and adds it as a child of the given tree node. Some pages
 * are laid out at once through a SettingsLayout. Others hand a small helper object (holding the
 * form and the panel) to the panel's selection-requested event, so their controls are built only
 * when the node is selected. Controls are bound to SettingsHandler entries looked up by name.
 * Other methods pack data into commands queued to the main ECU, pass checks to routines evaluated
 * through EncryptedResourceLoader's session, and run a timer-driven three-step sweep that writes
 * settings, sends a command and logs realtime values.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form {

    /// <summary>
    /// Builds the general page eagerly: two groups, each with a system combo and a reboot combo,
    /// all bound to different settings. The ECU-flags handler is subscribed to VersionUpdated and
    /// then also called once directly, so the page reflects the current version without waiting for
    /// the first event.
    /// </summary>
    private void BuildGeneralPage2(TreeNode node) {
        // The handler keeps the form and the layout, so its OnApplyEcuFlags callback can reach
        // both after this method returns.
        EcuTypeFlagsHandler handler = new EcuTypeFlagsHandler();
        handler.Owner = this;

        //General
        DataPanel general = new DataPanel(StringLookup.GetString(-766463063), this, StringLookup.GetString(-766452977), 101, 322);
        AddChildTreeNode(general, node);

        //System
        handler.Layout = new SettingsLayout(general);

        // AddGroup opens a new group; every control added after it belongs to that group until the
        // next AddGroup.
        handler.Layout.AddGroup(StringLookup.GetString(-766463056), false, false);

        SettingComboBox2 systemCombo = new SettingComboBox2();

        // The first two items carry a Version parsed from a looked-up string. The other four pass
        // null cast to ParameterSlot, which is needed to pick that AddItem overload, because a
        // bare null would be ambiguous.
        systemCombo.AddItem(StringLookup.GetString(-766462887), 4, new Version(StringLookup.GetString(-766096019)));
        systemCombo.AddItem(StringLookup.GetString(-766462872), 5, new Version(StringLookup.GetString(-766366570)));
        systemCombo.AddItem(StringLookup.GetString(-766462875), 3, (ParameterSlot)null);
        systemCombo.AddItem(StringLookup.GetString(-766462861), 1, (ParameterSlot)null);
        systemCombo.AddItem(StringLookup.GetString(-766359743), 0, (ParameterSlot)null);
        systemCombo.AddItem(StringLookup.GetString(-766359703), 2, (ParameterSlot)null);

        // Items are added before binding. The SettingsHandler indexer takes the setting's name,
        // here fetched through StringLookup.
        systemCombo.BindSetting(SettingsHandler[StringLookup.GetString(-766462975)]);

        handler.Layout.AddOneLineControl(systemCombo, StringLookup.GetString(-766462956), string.Empty);

        SettingComboBox2 rebootCombo = new SettingComboBox2();

        rebootCombo.AddItem(StringLookup.GetString(-765995513), 0, (ParameterSlot)null);
        rebootCombo.AddItem(StringLookup.GetString(-766462920), 1, (ParameterSlot)null);

        rebootCombo.BindSetting(SettingsHandler[StringLookup.GetString(-766207947)]);

        // CreateOneLineControl takes a trailing number that AddOneLineControl lacks. The values
        // 2000, 100 and 2001 are passed through as given.
        handler.Layout.CreateOneLineControl(rebootCombo, StringLookup.GetString(-766462760), string.Empty, 2000);
        handler.Layout.AddGroup(StringLookup.GetString(-766462752), false, false);

        // Repeats the system combo's six items and values exactly, but binds to another setting.
        // Editing one list without the other makes the two groups offer different choices.
        SettingComboBox2 gen2Combo = new SettingComboBox2();

        gen2Combo.AddItem(StringLookup.GetString(-766462887), 4, new Version(StringLookup.GetString(-766096019)));
        gen2Combo.AddItem(StringLookup.GetString(-766462872), 5, new Version(StringLookup.GetString(-766366570)));
        gen2Combo.AddItem(StringLookup.GetString(-766462875), 3, (ParameterSlot)null);
        gen2Combo.AddItem(StringLookup.GetString(-766462861), 1, (ParameterSlot)null);
        gen2Combo.AddItem(StringLookup.GetString(-766359743), 0, (ParameterSlot)null);
        gen2Combo.AddItem(StringLookup.GetString(-766359703), 2, (ParameterSlot)null);

        gen2Combo.BindSetting(SettingsHandler[StringLookup.GetString(-766462839)]);

        handler.Layout.CreateOneLineControl(gen2Combo, StringLookup.GetString(-766462820), string.Empty, 100);

        SettingComboBox2 gen2RebootCombo = new SettingComboBox2();

        gen2RebootCombo.AddItem(StringLookup.GetString(-765995513), 0, (ParameterSlot)null);
        gen2RebootCombo.AddItem(StringLookup.GetString(-766462920), 1, (ParameterSlot)null);

        gen2RebootCombo.BindSetting(SettingsHandler[StringLookup.GetString(-766207789)]);

        handler.Layout.CreateOneLineControl(gen2RebootCombo, StringLookup.GetString(-766462816), string.Empty, 2001);

        // The delegate is kept in a variable so the same instance is both subscribed and invoked.
        EventHandler versionUpdated = new EventHandler(handler.OnApplyEcuFlags);
        SettingsHandler.VersionUpdated += versionUpdated;

        // Relayout runs once all controls are added. Only then is the handler invoked, with the
        // form as sender and empty event args.
        handler.Layout.Relayout();
        versionUpdated.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Creates the panel and node now, but defers the page content. header.BuildLayout runs only
    /// when the panel raises its selection-requested event.
    /// </summary>
    private void AddAboutSection(TreeNode node) {
        HeaderClosure header = new HeaderClosure();
        header.Form = this;
        header.Context = new DataPanel(StringLookup.GetString(-766300788), this, StringLookup.GetString(-766462648), 102, 323);
        AddChildTreeNode(header.Context, node);

        header.Context.AddSelectionRequested(new EventHandler(header.BuildLayout));
    }

    private void AddVariantSection(TreeNode node) {
        AboutClosure about = new AboutClosure();
        about.Form = this;
        about.Context = new DataPanel(StringLookup.GetString(-766462634), this, StringLookup.GetString(-766462596), 102, 324);
        // The child node is kept because SettingBinder needs both it and the parent.
        TreeNode childNode = AddChildTreeNode(about.Context, node);

        SettingBinder binder = new SettingBinder(node, childNode, false);

        // Ties the node pair to one setting with the single allowed value 1, passed as an int
        // array.
        binder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766451720)], new int[] { 1 });

        // Page content is built lazily by about.BuildAboutPage on selection.
        about.Context.AddSelectionRequested(new EventHandler(about.BuildAboutPage));
    }

    private void AddEcuTypeSection(TreeNode node) {
        DiagnosticsPageLoader loader = new DiagnosticsPageLoader();
        loader.Owner = this;
        loader.Host = new DataPanel(StringLookup.GetString(-766168170), this, StringLookup.GetString(-766121565), 103, 325);
        TreeNode childNode = AddChildTreeNode(loader.Host, node);

        SettingBinder binder = new SettingBinder(node, childNode, false);

        // The seven ECUTypes flags are OR-ed into one mask, so the binder receives every listed
        // type at once. Removing a flag from this expression drops that type from the binding.
        binder.BindVersionUpdates(SettingsHandler, FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.V1 | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.PRO | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.RACE | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.SPORT | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_PRO | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_RACE | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_SPORT);

        // The diagnostics page is built only when the node is selected.
        loader.Host.AddSelectionRequested(new EventHandler(loader.BuildDiagnosticsPage));
    }

    private void AddLicenseSection(TreeNode node) {
        NotesDialogBuilder notes = new NotesDialogBuilder();
        notes.Owner = this;
        notes.Page = new DataPanel(StringLookup.GetString(-766490983), this, StringLookup.GetString(-766462693), 104, 326);
        AddChildTreeNode(notes.Page, node);

        // The notes dialog content is built on selection through notes.BuildNotesDialog.
        notes.Page.AddSelectionRequested(new EventHandler(notes.BuildNotesDialog));
    }

    /// <summary>
    /// Generic UI helper for selecting a name.
    /// </summary>
    public bool PromptForText(out string name, string inputlabel, string inputtitle) {
        SecureInputForm input = new SecureInputForm();
        input.SetTitle(inputlabel);
        input.SetPrompt(inputtitle);
        // Only DialogResult.OK counts as entry. Any other result leaves name as string.Empty and
        // returns false, so the out parameter is assigned on both paths.
        if (DialogShadowHelper.ShowShadowedDialog(input, null, 15, 0.5, 2, null, true) == DialogResult.OK) {
            name = input.EnteredText;
            return true;
        }
        name = string.Empty;
        return false;
    }

    /// <summary>
    /// An empty stored access code means no prompt and immediate success. Otherwise the user is
    /// prompted, and an exact, case-sensitive match returns true. A mismatch shows a message and
    /// returns false; a cancelled prompt returns false without a message.
    /// </summary>
    public bool ValidateAccessCode() {
        if (SettingsHandler[StringLookup.GetString(-766095127)].ValueString == string.Empty) return true;
        if (PromptForText(out string name, StringLookup.GetString(-766005487), StringLookup.GetString(-766005487))) {
            // The setting is read again after the dialog closes, so the comparison uses its value
            // at that moment.
            if (SettingsHandler[StringLookup.GetString(-766095127)].ValueString == name) {
                return true;
            } else {
                MessageBoxHelper.ShowMessage(StringLookup.GetString(-766462669), StringLookup.GetString(-766462499), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        return false;
    }

    /// <summary>
    /// Evaluates a routine, named through StringLookup, from the resource stream in the loader's
    /// session, with both strings as arguments. The object result is unboxed to bool, so a result
    /// of any other type makes the cast throw.
    /// </summary>
    public static bool ValidateKeyPair(string first, string second) {
        return (bool)EncryptedResourceLoader.GetSession().Evaluate(EncryptedResourceLoader.GetResourceStream(), StringLookup.GetString(-766095178), new object[] { first, second });
    }

    /// <summary>
    /// Same evaluation path with one argument; the result is cast to string.
    /// </summary>
    public static string ConvertLicenseText(string text) {
        return (string)EncryptedResourceLoader.GetSession().Evaluate(EncryptedResourceLoader.GetResourceStream(), StringLookup.GetString(-766005396), new object[] { text });
    }

    /// <summary>
    /// Passes the settings handler and the flag to the evaluated routine and unboxes its bool
    /// result.
    /// </summary>
    public static bool SendSettingsFlag(FenleLin.ECUCom.ECUSettingsHandler handler, bool flag) {
        return (bool)EncryptedResourceLoader.GetSession().Evaluate(EncryptedResourceLoader.GetResourceStream(), StringLookup.GetString(-766005368), new object[] { handler, flag });
    }

    /// <summary>
    /// The evaluated routine's result is unboxed to uint; a different boxed type throws at the
    /// cast.
    /// </summary>
    public static uint ParseIdentifier(string text) {
        return (uint)EncryptedResourceLoader.GetSession().Evaluate(EncryptedResourceLoader.GetResourceStream(), StringLookup.GetString(-766005356), new object[] { text });
    }

    /// <summary>
    /// Uses Execute rather than Evaluate, so no result is read; the form and the node are the
    /// arguments.
    /// </summary>
    void LogNodeSelection(TreeNode node) {
        EncryptedResourceLoader.GetSession().Execute(EncryptedResourceLoader.GetResourceStream(), StringLookup.GetString(-766005339), new object[] { this, node });
    }

    void SendCredentials(string user, string password) {
        // Either string longer than 16 characters makes the method return silently with nothing
        // sent. Encoding.ASCII writes one byte per character, so 16 characters always fit a
        // 16-byte half.
        if (user.Length > 16 || password.Length > 16) return;

        // Fixed layout: user in bytes 0–15 and password in bytes 16–31, each zero-padded. For
        // example, user "abc" fills bytes 0–2, and bytes 3–15 stay zero.
        byte[] by = new byte[32];
        byte[] userBytes = Encoding.ASCII.GetBytes(user);
        byte[] passwordBytes = Encoding.ASCII.GetBytes(password);

        Array.Copy(userBytes, 0, by, 0, userBytes.Length);
        Array.Copy(passwordBytes, 0, by, 16, passwordBytes.Length);

        // Queued to the main ECU as command 7002, with SetProgressSafe as the callback.
        QueueCommandWithData(FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, 7002, by, SetProgressSafe);
    }

    void SendNameString(ushort settingId, string text) {
        // Text longer than 16 characters is dropped without sending anything.
        if (text.Length > 16) return;

        byte[] by = Encoding.ASCII.GetBytes(text);
        // 18 bytes: the two-byte setting id first, then up to 16 ASCII bytes of text from offset
        // 2. Unused trailing bytes stay zero.
        byte[] buffer = new byte[18];

        AppUtilities.WriteLittleEndian(settingId, buffer, 0);
        Array.Copy(by, 0, buffer, 2, by.Length);
        // Queued to the main ECU as command 7001, with SetValueSafe as the callback.
        QueueCommandWithData(FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, 7001, buffer, SetValueSafe);
    }

    void ConfirmReset() {
        // The reset runs only on Yes; No leaves the settings untouched.
        if (MessageBoxHelper.ShowMessage(StringLookup.GetString(-766461066), StringLookup.GetString(-766460970), MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == DialogResult.Yes) ResetToDefaults();
    }

    void ResetToDefaults() {
        //Load default configs
        SettingsHandler.LoadSettingsFromFile(FenleLin.ECUCom.ECUSettingsHandler.GetDefaultFilePath(SettingsHandler.isGEN2), true, false, false);
        // Undo history is cleared, then the loaded values are applied to the UI, then a snapshot
        // is captured with true.
        ResetUndoHistory();
        ApplyLoadedSettings();
        CaptureSettingsSnapshot(true);

        TreeNode treenode_temp = navigationTree.SelectedNode;
        // Selecting the first root node and then the saved node makes the tree see a selection
        // change, which assigning the same node again would not. This lets the shown page redraw
        // with the new values.
        navigationTree.SelectedNode = navigationTree.Nodes[0];
        navigationTree.SelectedNode = treenode_temp;
    }

    /// <summary>
    /// Builds the overview page eagerly: version text, load-file and write-key buttons, a two-item
    /// combo with action buttons and eight setting inputs, a diagnostics button, and bold value
    /// labels. The labels and buttons are stored on the ActionHandlers2 instance, whose handlers
    /// are wired to form, panel, layout and SettingsHandler events.
    /// </summary>
    void BuildOverviewPanel(TreeNode node) {
        ActionHandlers2 handlers = new ActionHandlers2();
        handlers.Owner = this;

        // Every button made here starts hidden, transparent and 200 wide; nothing in this method
        // makes one visible.
        AutoSizeButton CreateHiddenButton(int textId) {
            AutoSizeButton button = new AutoSizeButton();
            button.Visible = false;
            button.BackColor = Color.Transparent;
            button.Text = StringLookup.GetString(textId);
            button.Width = 200;
            return button;
        }

        // Each value label starts with the same looked-up placeholder text and a bold copy of the
        // form's font.
        Label CreateValueLabel() {
            Label label = new Label();
            label.Text = StringLookup.GetString(-766035343);
            label.AutoSize = true;
            label.Font = new Font(Font, FontStyle.Bold);
            return label;
        }

        DataPanel overview = new DataPanel(StringLookup.GetString(-766460934), this, StringLookup.GetString(-766461049), 105, 328);
        // The node is stored in statusNode so other form code can reach this page's tree node.
        statusNode = AddChildTreeNode(overview, node);

        handlers.Layout = new SettingsLayout(overview);
        handlers.Layout.AddGroup(StringLookup.GetString(-766460853), false, false);

        Label versionLabel = new Label();

        versionLabel.ForeColor = Color.White;
        versionLabel.AutoSize = true;
        versionLabel.Text = StringLookup.GetString(-766460820) + Environment.NewLine + StringLookup.GetString(-766460898);

        handlers.Layout.AddOneLineControl(versionLabel, string.Empty, string.Empty);

        handlers.StatusLabel = new Label();

        handlers.StatusLabel.TextAlign = ContentAlignment.MiddleLeft;
        handlers.StatusLabel.Text = StringLookup.GetString(-766348145);
        handlers.StatusLabel.BackColor = Color.Transparent;
        handlers.StatusLabel.Width = 200;
        handlers.StatusLabel.ForeColor = Color.Orange;
        handlers.StatusLabel.Visible = false;

        AutoSizeButton loadFileButton = CreateHiddenButton(-766460677);

        // The status label is not added on its own row; it is passed as the trailing argument next
        // to the load-file button.
        handlers.Layout.AddOneLineControl(loadFileButton, string.Empty, string.Empty, handlers.StatusLabel);

        loadFileButton.Click += new EventHandler(handlers.OnLoadFileClick);

        // Wires the load, data-changed and layout-changed events to handlers so the page can react
        // after construction.
        AddSettingsApplied(new EventHandler(handlers.OnSettingsLoaded));
        overview.AddDataChanged(new EventHandler(handlers.OnVersionUpdated));
        handlers.Layout.AddChangedHandler(new EventHandler(handlers.OnLoadingCompleted));

        AutoSizeButton writeKeyButton = CreateHiddenButton(-766460769);
        handlers.Layout.CreateOneLineControl(writeKeyButton, string.Empty, string.Empty, 999);
        writeKeyButton.Click += new EventHandler(handlers.OnWriteKeyClick);

        handlers.Layout.AddGroup(StringLookup.GetString(-766460739), false, false);

        // The combo is stored on handlers because ApplyLoadedState reads it and is wired to its
        // events below.
        handlers.Panel = new SettingComboBox2();

        handlers.Panel.AddItem(StringLookup.GetString(-766013126), 0, (ParameterSlot)null);
        handlers.Panel.AddItem(StringLookup.GetString(-766013167), 1, (ParameterSlot)null);
        handlers.Panel.BindSetting(SettingsHandler[StringLookup.GetString(-766460590)]);
        handlers.Layout.AddOneLineControl(handlers.Panel, StringLookup.GetString(-766460551), string.Empty);

        Label infoLabel = new Label();

        infoLabel.ForeColor = Color.White;
        infoLabel.AutoSize = true;
        infoLabel.Text = StringLookup.GetString(-766460654) + Environment.NewLine + StringLookup.GetString(-766460463);

        handlers.Layout.CreateOneLineControl(infoLabel, string.Empty, string.Empty, 100);

        handlers.ConnectButton = CreateHiddenButton(-766460486);
        handlers.Layout.CreateOneLineControl(handlers.ConnectButton, string.Empty, string.Empty, 100);
        handlers.ConnectButton.Click += new EventHandler(handlers.OnConnectClick);

        handlers.StopButton = CreateHiddenButton(-766460350);
        handlers.Layout.CreateOneLineControl(handlers.StopButton, string.Empty, string.Empty, 100);
        // The StopButton field is wired to OnStartTimerClick; the separate local button below gets
        // OnStopClick.
        handlers.StopButton.Click += new EventHandler(handlers.OnStartTimerClick);

        AutoSizeButton stopButton = CreateHiddenButton(-766460311);
        handlers.Layout.CreateOneLineControl(stopButton, string.Empty, string.Empty, 100);
        stopButton.Click += new EventHandler(handlers.OnStopClick);

        // The prompt button exists only when allowUnlock is set; otherwise no row is created for
        // it.
        if (allowUnlock) {
            AutoSizeButton promptButton = CreateHiddenButton(-766460297);
            handlers.Layout.CreateOneLineControl(promptButton, string.Empty, string.Empty, 100);
            promptButton.Click += new EventHandler(handlers.OnPromptInput);
        }

        // Each key is used both to find the setting and as its row label, so every row is
        // captioned with the setting's name string.
        foreach (int settingKey in new int[] { -766460388, -766460383, -766460362, -766460197, -766460192, -766460171, -766460262, -766460241 }) {
            EcuSettingInput input = new EcuSettingInput();
            input.Bind(SettingsHandler[StringLookup.GetString(settingKey)]);
            handlers.Layout.CreateOneLineControl(input, StringLookup.GetString(settingKey), string.Empty, 100);
        }

        handlers.Layout.AddGroup(StringLookup.GetString(-766460236), false, false);

        AutoSizeButton diagnosticsButton = CreateHiddenButton(-766460067);
        handlers.Layout.AddOneLineControl(diagnosticsButton, string.Empty, string.Empty);
        diagnosticsButton.Click += new EventHandler(handlers.OnOpenDiagnostics);

        handlers.Layout.AddGroup(StringLookup.GetString(-766460059), false, false);

        handlers.FwVersionLabel = CreateValueLabel();
        handlers.Layout.AddOneLineControl(handlers.FwVersionLabel, StringLookup.GetString(-766348281), string.Empty);

        handlers.FwChecksumLabel = CreateValueLabel();
        handlers.Layout.AddOneLineControl(handlers.FwChecksumLabel, StringLookup.GetString(-766460147), string.Empty);

        handlers.HwUniqueIdLabel = CreateValueLabel();
        // This is the only value label with a mouse handler.
        handlers.HwUniqueIdLabel.MouseClick += new MouseEventHandler(handlers.OnCopyHardwareIdMouseUp);
        handlers.Layout.AddOneLineControl(handlers.HwUniqueIdLabel, StringLookup.GetString(-766348068), string.Empty);

        handlers.BootloaderLabel = CreateValueLabel();
        handlers.Layout.AddOneLineControl(handlers.BootloaderLabel, StringLookup.GetString(-766460139), string.Empty);

        handlers.KeysSetLabel = CreateValueLabel();
        handlers.Layout.CreateOneLineControl(handlers.KeysSetLabel, StringLookup.GetString(-766460098), string.Empty, 99);

        handlers.FeaturesLabel = CreateValueLabel();
        handlers.Layout.AddOneLineControl(handlers.FeaturesLabel, StringLookup.GetString(-766459955), string.Empty);

        handlers.CalibrationLabel = CreateValueLabel();
        handlers.Layout.AddOneLineControl(handlers.CalibrationLabel, StringLookup.GetString(-766459947), string.Empty);

        // These subscriptions to SettingsHandler are made each time the page is built.
        SettingsHandler.OnlineStatusChange += new EventHandler<bool>(handlers.UpdateKeyButtonState);
        SettingsHandler.VersionUpdated += new EventHandler(handlers.RefreshVersionInfo);

        // One delegate goes to four sources: the combo's committed selection, its bound setting's
        // load, a second setting's change, and loading completion. ApplyLoadedState therefore
        // reruns whenever any of them fires.
        EventHandler applyState = new EventHandler(handlers.ApplyLoadedState);
        handlers.Panel.AddSelectionCommitted(applyState);
        handlers.Panel.GetSetting().SettingLoaded += applyState;
        SettingsHandler[StringLookup.GetString(-766120648)].SettingChanged += applyState;
        SettingsHandler.LoadingCompleted += applyState;
    }

    public void OnEcuMessage(FenleLin.ECUCom.ECUSetting.ControllerId controller, string message) {
    }

    public void ApplyActivationCode(string code) {
        // Does nothing unless allowUnlock is set.
        if (!allowUnlock) return;

        // uint subtraction wraps around on underflow in the default unchecked context, so a code
        // smaller than the sum of the subtracted values gives a huge result and is rejected.
        uint value = AppUtilities.FromBase36String(code);
        value -= AppUtilities.FromBase36String(SettingsHandler.ecuVersion.hwSerial);
        value -= 2059059859u;

        // Only results 0–255 are accepted. Example: a code decoding to the serial's value plus
        // 2059059859 plus 7 leaves 7, so low is 7 and high is 0.
        if (value <= 255u) {
            ushort low = (ushort)value;
            // Within the accepted range, value >> 16 is always 0.
            ushort high = (ushort)(value >> 16);
            // Sends command 6691 to the main ECU with no callback, then shows the success message
            // at once.
            QueueCommandWithMask(FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, 6691, low, high, null);
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766459909), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }

        MessageBoxHelper.ShowMessage(StringLookup.GetString(-766459971), StringLookup.GetString(-765994915), MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }

    /// <summary>
    /// Three-step cycle selected by stepIndex. Step 0 writes offset and level, step 1 sends a
    /// command, and step 2 logs a line and raises the level. Each step restarts the timer with its
    /// own interval and advances or resets stepIndex.
    /// </summary>
    public void OnStepTimerTick(object sender, EventArgs e) {
        if (stepIndex == 0) {
            // Scales by 1000 and truncates, so the values must stay within 0–65.535 to fit a
            // ushort. For example, 1.25 becomes 1250 (0x04E2).
            ushort offset = (ushort)(sweepOffset * 1000d);
            ushort level = (ushort)(sweepLevel * 1000d);
            // BitConverter uses machine byte order. On a little-endian machine, byte [0] of 1250
            // is 0xE2 and byte [1] is 0x04, so each value is split over two settings.
            SettingsHandler[StringLookup.GetString(-766476161)].ValueIntNoScaleNativeUnit = BitConverter.GetBytes(offset)[0];
            SettingsHandler[StringLookup.GetString(-766476263)].ValueIntNoScaleNativeUnit = BitConverter.GetBytes(offset)[1];
            SettingsHandler[StringLookup.GetString(-766476253)].ValueIntNoScaleNativeUnit = BitConverter.GetBytes(level)[0];
            SettingsHandler[StringLookup.GetString(-766476083)].ValueIntNoScaleNativeUnit = BitConverter.GetBytes(level)[1];
            // Disabling before setting the interval and enabling again restarts the countdown,
            // here at 300.
            stepTimer.Enabled = false;
            stepTimer.Interval = 300d;
            stepTimer.Enabled = true;
            stepIndex++;
            return;
        }

        if (stepIndex == 1) {
            // Command 5030 with zero data goes to the main ECU, then a 500 wait follows before
            // sampling.
            QueueCommandWithMask(FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, 5030, 0, 0, null);
            stepTimer.Enabled = false;
            stepTimer.Interval = 500d;
            stepTimer.Enabled = true;
            stepIndex++;
            return;
        }

        if (stepIndex == 2) {
            string separator = StringLookup.GetString(-766004847);
            // Fields are level, offset and the two realtime values, joined by the looked-up
            // separator. The same line goes to the log file and the console.
            string line = string.Concat(new string[] {
                sweepLevel.ToString(),
                separator,
                sweepOffset.ToString(),
                separator,
                RealtimeData[StringLookup.GetString(-766482687)].GetValue().ToString(),
                separator,
                RealtimeData[StringLookup.GetString(-766482667)].GetValue().ToString()
            });
            logWriter.WriteLine(line);
            Console.WriteLine(line);
            stepTimer.Enabled = false;
            stepTimer.Interval = 50d;
            stepTimer.Enabled = true;
            // 0.1 has no exact binary form, so repeated sums drift slightly. The >= test, rather
            // than equality, is what ends the sweep.
            sweepLevel += 0.1;
            if (sweepLevel >= 5d) {
                // Turns off the timer re-armed just above, so no further tick uses the closed
                // writer.
                stepTimer.Enabled = false;
                logWriter.Close();
            }
            stepIndex = 0;
        }
    }

    /// <summary>
    /// The diagnostics panel has an empty description, and its content is built by builder.OnLoaded
    /// on selection.
    /// </summary>
    private void AddDiagnosticsNode(TreeNode node) {
        PanelBuilder builder = new PanelBuilder();
        builder.Owner = this;
        builder.ConnectionSource = new DataPanel(StringLookup.GetString(-766476073), this, string.Empty, 105, 377);
        AddChildTreeNode(builder.ConnectionSource, node);

        builder.ConnectionSource.AddSelectionRequested(new EventHandler(builder.OnLoaded));
    }

    private void AddLastSavedNode(TreeNode node) {
        ClockPanel clock = new ClockPanel();
        clock.Owner = this;

        DataPanel lastSaved = new DataPanel(StringLookup.GetString(-766476039), this, StringLookup.GetString(-766476148), 106, 329);
        // The node is stored in blinkingTreeNode so other form code can reach it.
        blinkingTreeNode = AddChildTreeNode(lastSaved, node);

        SettingsLayout layout = new SettingsLayout(lastSaved);

        // Content is added only when GetFlagHhg returns true; otherwise the page stays empty but
        // is still relaid out.
        if (GetFlagHhg()) {
            layout.AddGroup(StringLookup.GetString(-766476140), false, false);

            clock.TimeLabel = new Label();
            // DateTime.MinValue means no check has been recorded and selects the looked-up
            // fallback text; any other time is formatted in the current culture.
            clock.TimeText = ServerLauncher.lastCheckTime == DateTime.MinValue ? StringLookup.GetString(-766380022) : ServerLauncher.lastCheckTime.ToString(CultureInfo.CurrentCulture);

            // The label's prefix depends on whether the server is running when the page is built;
            // later changes come through clock.OnTick.
            if (ServerLauncher.serverRunning) {
                clock.TimeLabel.Text = StringLookup.GetString(-766380026) + clock.TimeText + StringLookup.GetString(-766025061);
            } else {
                clock.TimeLabel.Text = StringLookup.GetString(-766379975) + clock.TimeText + StringLookup.GetString(-766025061);
            }

            clock.TimeLabel.AutoSize = true;
            ServerLauncher.AddLaunchHandler(new EventHandler(clock.OnTick));
            layout.AddOneLineControl(clock.TimeLabel, string.Empty, string.Empty);

            clock.StatusLabel = new AutoSizeButton();
            clock.StatusLabel.Visible = false;
            clock.StatusLabel.BackColor = Color.Transparent;

            // The button's text is picked from the same running flag; the button starts hidden,
            // and clicks go to clock.OnRefresh.
            if (ServerLauncher.serverRunning) {
                clock.StatusLabel.Text = StringLookup.GetString(-766379809);
            } else {
                clock.StatusLabel.Text = StringLookup.GetString(-766379803);
            }

            clock.StatusLabel.AutoSize = true;
            layout.AddOneLineControl(clock.StatusLabel, string.Empty, string.Empty);
            clock.StatusLabel.Click += new EventHandler(clock.OnRefresh);
        }

        layout.Relayout();
    }
}
