/*
 * Builds the pages of a settings tree for an ECU configuration form and wires each page to the
 * form's settings. Most page methods follow one pattern: a small helper object gets a reference to
 * the form and a new DataPanel, the panel is attached under the given tree node, and a method of
 * the helper is subscribed to the panel's selection-requested event, so the page body is built in
 * that handler rather than here. BuildGeneralPage3 and BuildCylinderDetails instead create their
 * controls immediately and hook change events to handlers on a helper object. Several pages also
 * call SubscribeSettingChanges2, which copies 96 pairs of setting values into realtime-data names
 * and units. ShowScriptWindow opens a script editor whose events route through a handler object
 * and a timer.
 */
using Calvato.Collections;
using ECU3dViewControl;
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using FenleLin.ECUCom;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

public sealed partial class SettingsForm2 : Form
{
    /// <summary>
    /// Builds the general page in full, not on selection: a first group of two-choice toggles
    /// seeded from form state, a units group with six selectors seeded from UnitSettings, and a
    /// third group holding two hidden buttons. Every control is kept on one SettingsEventBinder so
    /// its handlers can read the other controls later.
    /// </summary>
    private void BuildGeneralPage3(TreeNode parent)
    {
        // The binder is the shared state for all handlers below, so every control it must reach
        // later is stored on it rather than in a local.
        SettingsEventBinder binder = new SettingsEventBinder();
        binder.Owner = this;
        // The panel is created first because both the tree node and the SettingsLayout need it;
        // the numeric arguments are passed through as given.
        binder.Panel = new DataPanel(StringLookup.GetString(-766476104), this, StringLookup.GetString(-766475955), 106, 330);
        AddChildTreeNode(binder.Panel, parent);
        // All rows below are added through this layout, which places them on the panel; Relayout
        // at the end arranges them once every row is in place.
        binder.Notifier = new SettingsLayout(binder.Panel);
        binder.Notifier.AddGroup(StringLookup.GetString(-766476104), false, false);
        // ToggleA gets its items, selection and handler, but unlike the toggles below it is never
        // passed to AddOneLineControl in this method.
        binder.ToggleA = new StringSettingItem();
        binder.ToggleA.AutoSize = true;
        binder.ToggleA.Visible = true;
        binder.ToggleA.AddItem(StringLookup.GetString(-766160180));
        binder.ToggleA.AddItem(StringLookup.GetString(-766299448));
        // The selected index is a boolean mapped to position: 1 when
        // HoverTooltip.IsContentEnabled() is true, 0 otherwise, so the order of the two AddItem
        // calls above decides which string means enabled.
        binder.ToggleA.SetSelectedIndex(HoverTooltip.IsContentEnabled() ? 1 : 0);
        // The handler is attached after SetSelectedIndex, so seeding the initial selection cannot
        // invoke it; the same order is kept for every toggle and selector below.
        binder.ToggleA.AddValueChanged(new EventHandler(binder.RequireFirstToggleOn));
        binder.ToggleB = new StringSettingItem();
        binder.ToggleB.SetDisplayName2(StringLookup.GetString(-766475911));
        binder.ToggleB.Width = 150;
        binder.ToggleB.Visible = true;
        binder.ToggleB.AddItem(StringLookup.GetString(-766476032));
        binder.ToggleB.AddItem(StringLookup.GetString(-765995936));
        // Only ViewMode 0 maps to index 0; any other value, including negatives or values above 1,
        // selects index 1.
        if (this.ViewMode == 0)
        {
            binder.ToggleB.SetSelectedIndex(0);
        }
        else
        {
            binder.ToggleB.SetSelectedIndex(1);
        }
        // The row label comes from the lookup table and the second text argument is empty, so this
        // row has no extra caption.
        binder.Notifier.AddOneLineControl(binder.ToggleB, StringLookup.GetString(-766475985), string.Empty, new Control[0]);
        // Each toggle has its own Apply handler on the binder, so a change to one toggle does not
        // run the handlers of the others.
        binder.ToggleB.AddValueChanged(new EventHandler(binder.ApplyToggleBState));
        binder.ToggleC = new StringSettingItem();
        binder.ToggleC.SetDisplayName2(StringLookup.GetString(-766475982));
        binder.ToggleC.Width = 150;
        binder.ToggleC.Visible = true;
        binder.ToggleC.AddItem(StringLookup.GetString(-766475811));
        binder.ToggleC.AddItem(StringLookup.GetString(-766299448));
        // IsLogging true selects index 1, false selects index 0, matching the pattern of ToggleB.
        if (this.IsLogging)
        {
            binder.ToggleC.SetSelectedIndex(1);
        }
        else
        {
            binder.ToggleC.SetSelectedIndex(0);
        }
        binder.Notifier.AddOneLineControl(binder.ToggleC, StringLookup.GetString(-766475780), string.Empty, new Control[0]);
        binder.ToggleC.AddValueChanged(new EventHandler(binder.ApplyToggleCState));
        binder.ToggleD = new StringSettingItem();
        binder.ToggleD.SetDisplayName2(StringLookup.GetString(-766475861));
        binder.ToggleD.Width = 150;
        binder.ToggleD.Visible = true;
        binder.ToggleD.AddItem(StringLookup.GetString(-766475845));
        binder.ToggleD.AddItem(StringLookup.GetString(-766475711));
        // IsTuningUnlocked maps the same way: true to index 1, false to index 0.
        if (IsTuningUnlocked)
        {
            binder.ToggleD.SetSelectedIndex(1);
        }
        else
        {
            binder.ToggleD.SetSelectedIndex(0);
        }
        binder.Notifier.AddOneLineControl(binder.ToggleD, StringLookup.GetString(-766475683), string.Empty, new Control[0]);
        binder.ToggleD.AddValueChanged(new EventHandler(binder.ApplyToggleDState));
        binder.ToggleE = new StringSettingItem();
        binder.ToggleE.SetDisplayName2(StringLookup.GetString(-766475666));
        binder.ToggleE.Width = 150;
        binder.ToggleE.Visible = true;
        binder.ToggleE.AddItem(StringLookup.GetString(-766160180));
        binder.ToggleE.AddItem(StringLookup.GetString(-766299448));
        // IsCompact true selects index 1; ToggleE uses the same two strings, in the same order, as
        // ToggleA.
        if (this.IsCompact)
        {
            binder.ToggleE.SetSelectedIndex(1);
        }
        else
        {
            binder.ToggleE.SetSelectedIndex(0);
        }
        binder.Notifier.AddOneLineControl(binder.ToggleE, StringLookup.GetString(-766475776), string.Empty, new Control[0]);
        binder.ToggleE.AddValueChanged(new EventHandler(binder.ApplyToggleEState));
        // ToggleF sets no Width or Visible, unlike the toggles above, and lists the same two
        // strings as ToggleE but in reverse order, so index 1 here shows the string that is index
        // 0 for ToggleE.
        binder.ToggleF = new StringSettingItem();
        binder.ToggleF.SetDisplayName2(StringLookup.GetString(-766475725));
        binder.ToggleF.AddItem(StringLookup.GetString(-766299448));
        binder.ToggleF.AddItem(StringLookup.GetString(-766160180));
        // IsGlobalFlagSet() true selects index 1; because of the reversed item order the displayed
        // string for true differs from ToggleE's string for true.
        if (IsGlobalFlagSet())
        {
            binder.ToggleF.SetSelectedIndex(1);
        }
        else
        {
            binder.ToggleF.SetSelectedIndex(0);
        }
        // The flag is reset before ToggleF's handler is attached, so ApplyToggleFState starts from
        // false each time the page is built.
        binder.sawUnauthorizedAccess = false;
        // Unlike the other toggles, this row passes a second looked-up string instead of
        // string.Empty, giving it an extra caption.
        binder.Notifier.AddOneLineControl(binder.ToggleF, StringLookup.GetString(-766475579), StringLookup.GetString(-766475546), new Control[0]);
        binder.ToggleF.AddValueChanged(new EventHandler(binder.ApplyToggleFState));
        // The help button is not added on its own; it is passed as the trailing control of the
        // warning label's row below, so both share one line.
        AutoSizeButton helpButton = new AutoSizeButton();
        helpButton.AutoSize = true;
        helpButton.Text = StringLookup.GetString(-766475613);
        helpButton.Click += new EventHandler(DelegateCache.Instance.OpenHelpLink);
        Label warningLabel = new Label();
        warningLabel.ForeColor = Color.Red;
        warningLabel.AutoSize = true;
        warningLabel.Text = StringLookup.GetString(-766475441);
        // CreateOneLineControl is used here instead of AddOneLineControl and takes an extra
        // integer argument of 1; the help button rides along in the control array.
        binder.Notifier.CreateOneLineControl(warningLabel, string.Empty, string.Empty, 1, new Control[] { helpButton });
        // Starts the units group; every selector in it uses SetSelectedIndex with an enum cast, so
        // each enum's numeric values must line up with the item order added here.
        binder.Notifier.AddGroup(StringLookup.GetString(-766475473), false, false);
        binder.UnitTemperatureSelector = new StringSettingItem();
        binder.UnitTemperatureSelector.SetDisplayName2(StringLookup.GetString(-766475467));
        binder.UnitTemperatureSelector.Width = 150;
        binder.UnitTemperatureSelector.Visible = true;
        binder.UnitTemperatureSelector.AddItem(StringLookup.GetString(-766475301));
        binder.UnitTemperatureSelector.AddItem(StringLookup.GetString(-766475286));
        // The cast means enum value 0 selects the first item and 1 the second; a value of 2 or
        // more would point past the two items added above.
        binder.UnitTemperatureSelector.SetSelectedIndex((int)UnitSettings.TemperatureUnit);
        binder.Notifier.AddOneLineControl(binder.UnitTemperatureSelector, StringLookup.GetString(-766089216), string.Empty, new Control[0]);
        binder.UnitPressureSelector = new StringSettingItem();
        binder.UnitPressureSelector.SetDisplayName2(StringLookup.GetString(-766475268));
        binder.UnitPressureSelector.Width = 150;
        binder.UnitPressureSelector.Visible = true;
        binder.UnitPressureSelector.AddItem(StringLookup.GetString(-766119314));
        binder.UnitPressureSelector.AddItem(StringLookup.GetString(-766119340));
        binder.UnitPressureSelector.AddItem(StringLookup.GetString(-766119334));
        // The pressure selector has three items, so UnitSettings.current must be 0, 1 or 2 to land
        // on one of them; for example 2 selects the third AddItem string.
        binder.UnitPressureSelector.SetSelectedIndex((int)UnitSettings.current);
        binder.Notifier.AddOneLineControl(binder.UnitPressureSelector, StringLookup.GetString(-766475377), string.Empty, new Control[0]);
        binder.UnitSpeedSelector = new StringSettingItem();
        binder.UnitSpeedSelector.SetDisplayName2(StringLookup.GetString(-766475362));
        binder.UnitSpeedSelector.Width = 150;
        binder.UnitSpeedSelector.Visible = true;
        binder.UnitSpeedSelector.AddItem(StringLookup.GetString(-766119206));
        binder.UnitSpeedSelector.AddItem(StringLookup.GetString(-766475346));
        binder.UnitSpeedSelector.AddItem(StringLookup.GetString(-766475336));
        binder.UnitSpeedSelector.SetSelectedIndex((int)UnitSettings.SpeedUnit);
        binder.Notifier.AddOneLineControl(binder.UnitSpeedSelector, StringLookup.GetString(-766272664), string.Empty, new Control[0]);
        binder.UnitVolumeSelector = new StringSettingItem();
        binder.UnitVolumeSelector.SetDisplayName2(StringLookup.GetString(-766475340));
        binder.UnitVolumeSelector.Width = 150;
        binder.UnitVolumeSelector.Visible = true;
        binder.UnitVolumeSelector.AddItem(StringLookup.GetString(-766475195));
        binder.UnitVolumeSelector.AddItem(StringLookup.GetString(-766475179));
        binder.UnitVolumeSelector.SetSelectedIndex((int)UnitSettings.VolumeUnit);
        binder.Notifier.AddOneLineControl(binder.UnitVolumeSelector, StringLookup.GetString(-766475162), string.Empty, new Control[0]);
        binder.UnitDisplaySelector = new StringSettingItem();
        binder.UnitDisplaySelector.SetDisplayName2(StringLookup.GetString(-766475149));
        binder.UnitDisplaySelector.Width = 150;
        binder.UnitDisplaySelector.Visible = true;
        binder.UnitDisplaySelector.AddItem(StringLookup.GetString(-766475258));
        binder.UnitDisplaySelector.AddItem(StringLookup.GetString(-766475243));
        binder.UnitDisplaySelector.SetSelectedIndex((int)UnitSettings.CurrentUnits);
        binder.Notifier.AddOneLineControl(binder.UnitDisplaySelector, StringLookup.GetString(-766475226), string.Empty, new Control[0]);
        binder.UnitConsumptionSelector = new StringSettingItem();
        binder.UnitConsumptionSelector.SetDisplayName2(StringLookup.GetString(-766475211));
        binder.UnitConsumptionSelector.Width = 150;
        binder.UnitConsumptionSelector.Visible = true;
        binder.UnitConsumptionSelector.AddItem(StringLookup.GetString(-766119348));
        binder.UnitConsumptionSelector.AddItem(StringLookup.GetString(-766119502));
        binder.UnitConsumptionSelector.SetSelectedIndex((int)UnitSettings.ConsumptionUnit);
        binder.Notifier.AddOneLineControl(binder.UnitConsumptionSelector, StringLookup.GetString(-766475045), string.Empty, new Control[0]);
        // One delegate serves all six unit selectors, so a change to any of them runs
        // ApplyUnitSelections, which can read every selector through the binder.
        EventHandler unitsChanged = new EventHandler(binder.ApplyUnitSelections);
        binder.UnitTemperatureSelector.AddValueChanged(unitsChanged);
        binder.UnitPressureSelector.AddValueChanged(unitsChanged);
        binder.UnitSpeedSelector.AddValueChanged(unitsChanged);
        binder.UnitVolumeSelector.AddValueChanged(unitsChanged);
        binder.UnitDisplaySelector.AddValueChanged(unitsChanged);
        binder.UnitConsumptionSelector.AddValueChanged(unitsChanged);
        // Third group; the two buttons below are created with Visible false, so this group shows
        // no visible buttons unless something sets them visible later.
        binder.Notifier.AddGroup(StringLookup.GetString(-766475038), false, false);
        AutoSizeButton exportButton = new AutoSizeButton();
        // Hidden at creation; the Click handler is still attached, so making the button visible
        // elsewhere is enough to enable export through ExportSettingsFile.
        exportButton.Visible = false;
        exportButton.BackColor = Color.Transparent;
        exportButton.Text = StringLookup.GetString(-766475107);
        exportButton.Width = 300;
        binder.Notifier.AddOneLineControl(exportButton, string.Empty, string.Empty, new Control[0]);
        exportButton.Click += new EventHandler(binder.ExportSettingsFile);
        AutoSizeButton importButton = new AutoSizeButton();
        importButton.Visible = false;
        importButton.BackColor = Color.Transparent;
        importButton.Text = StringLookup.GetString(-766474938);
        importButton.Width = 300;
        binder.Notifier.AddOneLineControl(importButton, string.Empty, string.Empty, new Control[0]);
        importButton.Click += new EventHandler(binder.ImportSettingsFile);
        // Two panel-level events are wired last, after all controls exist, so
        // SubscribeErrorHandlers and RefreshOnEvent can reach any control on the binder.
        binder.Panel.AddSelectionRequested(new EventHandler(binder.SubscribeErrorHandlers));
        binder.Panel.AddDataChanged(new EventHandler(binder.RefreshOnEvent));
        // Arranges the rows once after all groups and controls have been added.
        binder.Notifier.Relayout();
    }

    /// <summary>
    /// Adds the diagnostics node; the page body is built by EcuCarrier.BuildSettingsPage when the
    /// panel raises its selection-requested event.
    /// </summary>
    private void BuildDiagnosticsPage2(TreeNode parent)
    {
        EcuCarrier carrier = new EcuCarrier();
        carrier.Form = this;
        carrier.Host = new DataPanel(StringLookup.GetString(-766379605), this, StringLookup.GetString(-766475007), 107, 331);
        AddChildTreeNode(carrier.Host, parent);
        // Subscribing instead of building now means nothing on this page exists until the panel is
        // first selected.
        carrier.Host.AddSelectionRequested(new EventHandler(carrier.BuildSettingsPage));
    }

    /// <summary>
    /// Refills a combo box with count numbered entries plus one trailing entry. The displayed
    /// number is one-based while the stored value is zero-based: for count 3 the entries show
    /// prefix plus 1, 2, 3 with values 0, 1, 2, then the final entry with value 255.
    /// </summary>
    private void AddNumberedColumns(SettingComboBox2 comboBox, int count)
    {
        // Clearing first lets the method be called again on the same box without duplicating
        // entries.
        comboBox.ClearItems();
        for (int i = 0; i < count; i++)
        {
            int number = i + 1;
            comboBox.AddItem(StringLookup.GetString(-766482420) + number.ToString(), i, (ParameterSlot)null);
        }
        // The final entry is added after the loop, so it is always last and is present even when
        // count is 0, in which case it is the only entry.
        comboBox.AddItem(StringLookup.GetString(-766052996), 255, (ParameterSlot)null);
    }

    /// <summary>
    /// Adds the sensor node; ProfileSettings.BuildSensorPage builds the page when the panel is
    /// selected.
    /// </summary>
    private void BuildSensorPage(TreeNode parent)
    {
        ProfileSettings profile = new ProfileSettings();
        profile.OwnerForm = this;
        profile.PageHost = new DataPanel(StringLookup.GetString(-766378992), this, StringLookup.GetString(-766474946), 108, 332);
        AddChildTreeNode(profile.PageHost, parent);
        profile.PageHost.AddSelectionRequested(new EventHandler(profile.BuildSensorPage));
    }

    /// <summary>
    /// Adds the logging node; DataContext.BuildLogPanel builds the page when the panel is selected.
    /// </summary>
    private void BuildLoggingPage(TreeNode parent)
    {
        DataContext context = new DataContext();
        context.Owner = this;
        context.Connection = new DataPanel(StringLookup.GetString(-766394566), this, StringLookup.GetString(-766474774), 108, 1024);
        AddChildTreeNode(context.Connection, parent);
        context.Connection.AddSelectionRequested(new EventHandler(context.BuildLogPanel));
    }

    /// <summary>
    /// Opens a script editor for one channel. The editor is given a path built from the
    /// executable's folder, the form's log items, a title and index from the channel number, and
    /// the script text currently stored in that channel's setting; its events are then routed to a
    /// ScriptTransferHandler.
    /// </summary>
    private void ShowScriptWindow(int channelIndex, string fileName)
    {
        ScriptTransferHandler handler = new ScriptTransferHandler();
        handler.Form = this;
        handler.ChannelIndex = channelIndex;
        handler.FileName = fileName;
        // Channel indexes above 4 return before any window is created; the check does not bound
        // the index from below.
        if (handler.ChannelIndex > 4)
        {
            return;
        }
        handler.Provider = new EditorForm();
        // The path is the executable's directory with a looked-up string appended directly, so
        // that string must supply its own leading separator.
        handler.Provider.SetDocumentText(Path.GetDirectoryName(Application.ExecutablePath) + StringLookup.GetString(-766365067));
        handler.Provider.SetErrors(LogItems);
        handler.Provider.SetTitle(string.Format(StringLookup.GetString(-766474866), handler.ChannelIndex));
        handler.Provider.SetScriptIndex(handler.ChannelIndex);
        string source;
        // The setting is found by formatting the channel index into a looked-up key; GetScriptText
        // fills source through its out parameter, and that text seeds the editor.
        this.SettingsHandler[string.Format(StringLookup.GetString(-766392801), handler.ChannelIndex)].UserScript.GetScriptText(out source);
        handler.Provider.SetSourceText(source);
        // The timer is created with a 400 ms interval but not started here; its Tick runs
        // StopAndRequestScript on the handler.
        handler.ScriptTimer = new System.Windows.Forms.Timer();
        handler.ScriptTimer.Interval = 400;
        handler.ScriptTimer.Tick += new EventHandler(handler.StopAndRequestScript);
        // Editor events map to handler methods: help opens a file, apply requests the script, save
        // sends it, and the compiled event delivers the resulting bytes to OnScriptReceived.
        handler.Provider.AddHelpRequested(new EventHandler(handler.OpenFile));
        handler.Provider.AddApplyRequested(new EventHandler(handler.RequestScript));
        handler.Provider.AddSaved(new EventHandler(handler.SendScript));
        handler.Provider.AddCompiled(new EventHandler<byte[]>(handler.OnScriptReceived));
        // Show is non-modal, so this method returns while the editor stays open and the handler
        // lives on through the subscribed delegates.
        handler.Provider.Show();
    }

    /// <summary>
    /// Keeps 96 realtime-data entries in step with 96 pairs of settings: for each number from 1 to
    /// 96 one setting supplies the entry's name and another its unit. A single handler runs on any
    /// change and after loading completes.
    /// </summary>
    private void SubscribeSettingChanges2()
    {
        List<ECUSetting> settings = new List<ECUSetting>();
        // Collects 192 settings, two per number; for number 5 the keys are the shared prefix plus
        // "5" plus each of the two suffixes.
        for (int i = 0; i < 96; i++)
        {
            int number = i + 1;
            settings.Add(this.SettingsHandler[StringLookup.GetString(-766474849) + number.ToString() + StringLookup.GetString(-766000347)]);
            settings.Add(this.SettingsHandler[StringLookup.GetString(-766474849) + number.ToString() + StringLookup.GetString(-766366137)]);
        }
        // The handler ignores the sender and always refreshes all 96 entries, not just the one
        // that changed.
        EventHandler handler = (sender, args) =>
        {
            // Skipping while IsLoading avoids a refresh for each setting during a load;
            // LoadingCompleted below triggers one full refresh instead.
            if (!this.SettingsHandler.IsLoading)
            {
                for (int number = 1; number <= 96; number++)
                {
                    // The realtime key uses a different prefix and suffix from the setting key,
                    // but the same number, so entry 7 takes its name from setting pair 7.
                    this.RealtimeData[StringLookup.GetString(-765499125) + number.ToString() + StringLookup.GetString(-766197880)].SetName(this.SettingsHandler[StringLookup.GetString(-766474849) + number.ToString() + StringLookup.GetString(-766000347)].ValueString);
                    this.RealtimeData[StringLookup.GetString(-765499125) + number.ToString() + StringLookup.GetString(-766197880)].SetUnit(this.SettingsHandler[StringLookup.GetString(-766474849) + number.ToString() + StringLookup.GetString(-766366137)].ValueString);
                }
                // Queued once after the loop, so listeners get a single update for all 96 entries
                // instead of 96 separate ones.
                this.RealtimeData.QueSendItemAvailabilityUpdateEvent();
            }
        };
        // Each call of this method builds its own list and delegate and subscribes them, so the
        // work above repeats for every subscription present.
        this.SettingsHandler.LoadingCompleted += handler;
        foreach (ECUSetting setting in settings)
        {
            setting.SettingChanged += handler;
        }
    }

    /// <summary>
    /// Adds the ignition node; the prefix is stored on the holder before the panel is created
    /// because the same string is both the panel's second argument and input to BuildRows later.
    /// </summary>
    private void BuildIgnitionPage(TreeNode parent)
    {
        ParentFormHolder holder = new ParentFormHolder();
        holder.Owner = this;
        holder.Prefix = StringLookup.GetString(-766474841);
        holder.Record = new DataPanel(StringLookup.GetString(-766474681), this, holder.Prefix, 108, 950);
        AddChildTreeNode(holder.Record, parent);
        // Subscribes the name and unit sync before the page's own handler, so realtime entries are
        // updated even if this page is never opened.
        SubscribeSettingChanges2();
        holder.Record.AddSelectionRequested(new EventHandler(holder.BuildRows));
    }

    /// <summary>
    /// Adds the fuel node with the same sync subscription; Host.BuildTimeTablePage builds the page
    /// on selection.
    /// </summary>
    private void BuildFuelPage(TreeNode parent)
    {
        Host host = new Host();
        host.Form = this;
        host.Context = new DataPanel(StringLookup.GetString(-766301085), this, StringLookup.GetString(-766474647), 108, 951);
        AddChildTreeNode(host.Context, parent);
        SubscribeSettingChanges2();
        host.Context.AddSelectionRequested(new EventHandler(host.BuildTimeTablePage));
    }

    /// <summary>
    /// Adds the boost node with the same sync subscription; ControlListLoader.BuildChannelPages
    /// builds the page on selection.
    /// </summary>
    private void BuildBoostPage(TreeNode parent)
    {
        ControlListLoader loader = new ControlListLoader();
        loader.Form = this;
        loader.Store = new DataPanel(StringLookup.GetString(-766474724), this, StringLookup.GetString(-766474717), 108, 333);
        AddChildTreeNode(loader.Store, parent);
        SubscribeSettingChanges2();
        loader.Store.AddSelectionRequested(new EventHandler(loader.BuildChannelPages));
    }

    /// <summary>
    /// Adds the timing node with the same sync subscription;
    /// BuildChannelGridHandler.OnBuildChannelGrid builds the page on selection.
    /// </summary>
    private void BuildTimingPage(TreeNode parent)
    {
        BuildChannelGridHandler handler = new BuildChannelGridHandler();
        handler.Form = this;
        handler.Page = new DataPanel(StringLookup.GetString(-766474519), this, StringLookup.GetString(-766474512), 108, 952);
        AddChildTreeNode(handler.Page, parent);
        SubscribeSettingChanges2();
        handler.Page.AddSelectionRequested(new EventHandler(handler.OnBuildChannelGrid));
    }

    /// <summary>
    /// Adds the idle node; DeviceContext.OnBuildPage builds the page on selection.
    /// </summary>
    private void BuildIdlePage(TreeNode parent)
    {
        DeviceContext context = new DeviceContext();
        context.Owner = this;
        context.Host = new DataPanel(StringLookup.GetString(-766391901), this, StringLookup.GetString(-766474578), 110, 334);
        AddChildTreeNode(context.Host, parent);
        context.Host.AddSelectionRequested(new EventHandler(context.OnBuildPage));
    }

    /// <summary>
    /// Adds the launch node; DeviceHost.BuildLayout builds the page on selection.
    /// </summary>
    private void BuildLaunchPage(TreeNode parent)
    {
        DeviceHost host = new DeviceHost();
        host.Form = this;
        host.Container = new DataPanel(StringLookup.GetString(-766390287), this, StringLookup.GetString(-766474407), 111, 335);
        AddChildTreeNode(host.Container, parent);
        host.Container.AddSelectionRequested(new EventHandler(host.BuildLayout));
    }

    /// <summary>
    /// Adds the shift node; the panel title is set before the node is added, and
    /// ExtraPageBuilder.OnExtraLoad builds the page on selection.
    /// </summary>
    private void BuildShiftPage(TreeNode parent)
    {
        ExtraPageBuilder builder = new ExtraPageBuilder();
        builder.Owner = this;
        builder.Connection = new DataPanel(StringLookup.GetString(-766310597), this, StringLookup.GetString(-766474382), 112, 336);
        // The same title string is used for the shift, traction, CAN and alarm panels.
        builder.Connection.SetTitle(StringLookup.GetString(-765988516));
        AddChildTreeNode(builder.Connection, parent);
        builder.Connection.AddSelectionRequested(new EventHandler(builder.OnExtraLoad));
    }

    /// <summary>
    /// Adds the traction node with the shared title; DetailsBuilder.BuildDetailsLayout builds the
    /// page on selection.
    /// </summary>
    private void BuildTractionPage(TreeNode parent)
    {
        DetailsBuilder builder = new DetailsBuilder();
        builder.Owner = this;
        builder.Navigator = new DataPanel(StringLookup.GetString(-766474451), this, StringLookup.GetString(-766474446), 113, 337);
        builder.Navigator.SetTitle(StringLookup.GetString(-765988516));
        AddChildTreeNode(builder.Navigator, parent);
        builder.Navigator.AddSelectionRequested(new EventHandler(builder.BuildDetailsLayout));
    }

    /// <summary>
    /// Adds the CAN node with the shared title; ContextHolder.BuildPage builds the page on
    /// selection.
    /// </summary>
    private void BuildCanPage(TreeNode parent)
    {
        ContextHolder holder = new ContextHolder();
        holder.Owner = this;
        holder.Model = new DataPanel(StringLookup.GetString(-766316183), this, StringLookup.GetString(-766474262), 114, 338);
        holder.Model.SetTitle(StringLookup.GetString(-765988516));
        AddChildTreeNode(holder.Model, parent);
        holder.Model.AddSelectionRequested(new EventHandler(holder.BuildPage));
    }

    /// <summary>
    /// Adds the alarm node with the shared title; AlarmPageBuilder.BuildPage builds the page on
    /// selection.
    /// </summary>
    private void BuildAlarmPage(TreeNode parent)
    {
        AlarmPageBuilder builder = new AlarmPageBuilder();
        builder.Owner = this;
        builder.Page = new DataPanel(StringLookup.GetString(-766474364), this, StringLookup.GetString(-766474325), 115, 339);
        builder.Page.SetTitle(StringLookup.GetString(-765988516));
        AddChildTreeNode(builder.Page, parent);
        builder.Page.AddSelectionRequested(new EventHandler(builder.BuildPage));
    }

    /// <summary>
    /// Adds the map node; MainPageLoader.BuildPageLayout builds the page on selection.
    /// </summary>
    private void BuildMapPage(TreeNode parent)
    {
        MainPageLoader loader = new MainPageLoader();
        loader.Form = this;
        loader.Host = new DataPanel(StringLookup.GetString(-766397132), this, StringLookup.GetString(-766474171), 116, 340);
        AddChildTreeNode(loader.Host, parent);
        loader.Host.AddSelectionRequested(new EventHandler(loader.BuildPageLayout));
    }

    /// <summary>
    /// Adds the trigger node and ties it to one entry of FuelSettings through a SettingBinder
    /// before the page body exists.
    /// </summary>
    private void BuildTriggerPage(TreeNode parent)
    {
        ControlPanelBuilder builder = new ControlPanelBuilder();
        builder.Form = this;
        builder.Page = new DataPanel(StringLookup.GetString(-766474120), this, StringLookup.GetString(-766474230), 117, 341);
        TreeNode treeNode = AddChildTreeNode(builder.Page, parent);
        // The binder needs the tree node returned by AddChildTreeNode, so it can only be created
        // after the node is added.
        SettingBinder binder = new SettingBinder(parent, treeNode, false);
        binder.BindSettingsToValues(this.FuelSettings, new int[]
        {
            161
        });
        builder.Page.AddSelectionRequested(new EventHandler(builder.OnBuildControlPanel));
    }

    /// <summary>
    /// Adds the advanced fuel node and ties it to entries from three setting collections plus one
    /// keyed setting, all before the page is built on selection.
    /// </summary>
    private void BuildAdvancedFuelPage(TreeNode parent)
    {
        FormHolder holder = new FormHolder();
        holder.Owner = this;
        holder.Setting = new DataPanel(StringLookup.GetString(-766395396), this, StringLookup.GetString(-766474196), 117, 342);
        TreeNode treeNode = AddChildTreeNode(holder.Setting, parent);
        SettingBinder binder = new SettingBinder(parent, treeNode, false);
        binder.BindSettingsToValues(this.AllSettings, new int[]
        {
            169,
            168,
            158
        });
        binder.BindSettingsToValues(this.BoostSettings, new int[]
        {
            62
        });
        binder.BindSettingsToValues(this.FuelSettings, new int[]
        {
            161
        });
        // Unlike the index lists above, this binds a single setting looked up by key to the
        // UnitTables.Alt6 table code.
        binder.BindSettingToValues(this.SettingsHandler[StringLookup.GetString(-766120501)], LookupTables.TableCodes.UnitTables.Alt6);
        holder.Setting.AddSelectionRequested(new EventHandler(holder.BuildUnitMenu));
    }

    /// <summary>
    /// Adds the advanced boost node bound to two BoostSettings and two FuelSettings entries;
    /// ConnectionContext.OnLoaded builds the page on selection.
    /// </summary>
    private void BuildAdvancedBoostPage(TreeNode parent)
    {
        ConnectionContext context = new ConnectionContext();
        context.Owner = this;
        context.ConnectionSource = new DataPanel(StringLookup.GetString(-766474044), this, StringLookup.GetString(-766474007), 117, 343);
        TreeNode treeNode = AddChildTreeNode(context.ConnectionSource, parent);
        SettingBinder binder = new SettingBinder(parent, treeNode, false);
        binder.BindSettingsToValues(this.BoostSettings, new int[]
        {
            112,
            115
        });
        binder.BindSettingsToValues(this.FuelSettings, new int[]
        {
            114,
            127
        });
        context.ConnectionSource.AddSelectionRequested(new EventHandler(context.OnLoaded));
    }

    /// <summary>
    /// Adds the warning node; StatusPanelBuilder.HandleStatusPanelLoad builds the page on
    /// selection.
    /// </summary>
    private void BuildWarningPage(TreeNode parent)
    {
        StatusPanelBuilder builder = new StatusPanelBuilder();
        builder.Owner = this;
        builder.Device = new DataPanel(StringLookup.GetString(-766474098), this, StringLookup.GetString(-766474092), 118, 344);
        AddChildTreeNode(builder.Device, parent);
        builder.Device.AddSelectionRequested(new EventHandler(builder.HandleStatusPanelLoad));
    }

    /// <summary>
    /// Adds one cylinder page per call. The index is one-based and drives the panel title suffix,
    /// the panel's numeric argument and which AllSettings entry the node is bound to.
    /// </summary>
    private void BuildCylinderPage(TreeNode parent, int index)
    {
        ChannelPageBuilder builder = new ChannelPageBuilder();
        builder.Owner = this;
        builder.Index = index;
        // The prefix is the decimal index, so index 3 appends "3" to the panel title.
        builder.Prefix = builder.Index.ToString();
        // The last argument counts up from 406: index 1 gives 406 and index 6 gives 411.
        builder.Connection = new DataPanel(StringLookup.GetString(-766474061) + builder.Prefix, this, StringLookup.GetString(-766473896), 118, 406 + builder.Index - 1);
        TreeNode node = AddChildTreeNode(builder.Connection, parent);
        SettingBinder binder = new SettingBinder(parent, node, false);
        // Only indexes 1 to 6 bind a setting; any other index still gets a panel and node but no
        // binding. The bound entries are not consecutive: 1 and 2 map to 136 and 137, 3 to 6 map
        // to 180 to 183.
        if (builder.Index == 1)
        {
            binder.BindSettingsToValues(this.AllSettings, new int[] { 136 });
        }
        else if (builder.Index == 2)
        {
            binder.BindSettingsToValues(this.AllSettings, new int[] { 137 });
        }
        else if (builder.Index == 3)
        {
            binder.BindSettingsToValues(this.AllSettings, new int[] { 180 });
        }
        else if (builder.Index == 4)
        {
            binder.BindSettingsToValues(this.AllSettings, new int[] { 181 });
        }
        else if (builder.Index == 5)
        {
            binder.BindSettingsToValues(this.AllSettings, new int[] { 182 });
        }
        else if (builder.Index == 6)
        {
            binder.BindSettingsToValues(this.AllSettings, new int[] { 183 });
        }
        // The page body comes from ChannelPageBuilder.OnChannelLoad on selection, with the index
        // already stored on the builder.
        builder.Connection.AddSelectionRequested(new EventHandler(builder.OnChannelLoad));
    }

    /// <summary>
    /// Adds the vehicle node; ContextHost.BuildPage builds the page on selection.
    /// </summary>
    private void BuildVehiclePage(TreeNode parent)
    {
        ContextHost host = new ContextHost();
        host.Owner = this;
        host.Panel = new DataPanel(StringLookup.GetString(-766407499), this, StringLookup.GetString(-766473882), 118, 345);
        AddChildTreeNode(host.Panel, parent);
        host.Panel.AddSelectionRequested(new EventHandler(host.BuildPage));
    }

    /// <summary>
    /// Adds the data log node; PageHost.OnSettingsLoaded builds the page on selection.
    /// </summary>
    private void BuildDataLogPage(TreeNode parent)
    {
        PageHost host = new PageHost();
        host.Form = this;
        host.Page = new DataPanel(StringLookup.GetString(-766407372), this, StringLookup.GetString(-766473981), 118, 346);
        AddChildTreeNode(host.Page, parent);
        host.Page.AddSelectionRequested(new EventHandler(host.OnSettingsLoaded));
    }

    /// <summary>
    /// Creates a display control for the setting named by prefix plus a fixed suffix, wired to the
    /// form's realtime data, settings handler, theme and layout, with its table shown. The caller
    /// is responsible for placing the returned control.
    /// </summary>
    private SettingsDisplayControl CreateSettingBinding(string prefix, SettingsLayout layout)
    {
        SettingsDisplayControl display = new SettingsDisplayControl();
        // The lookup key is prefix plus a looked-up suffix, so callers pass only the varying part.
        display.CurrentSetting = this.SettingsHandler[prefix + StringLookup.GetString(-766055342)];
        display.RealtimeData = this.RealtimeData;
        display.SetSelectedRecord(layout);
        display.SettingsHandler = this.SettingsHandler;
        display.DataSource = this.DefaultTheme;
        display.ConfigSource = this.DefaultLayout;
        display.SetShowTable(true);
        return display;
    }

    /// <summary>
    /// Adds the calibration node; ExtendedPanelBuilder.BuildPanel builds the page on selection.
    /// </summary>
    private void BuildCalibrationPage(TreeNode parent)
    {
        ExtendedPanelBuilder builder = new ExtendedPanelBuilder();
        builder.Owner = this;
        builder.Host = new DataPanel(StringLookup.GetString(-766059219), this, StringLookup.GetString(-766473947), 119, 347);
        AddChildTreeNode(builder.Host, parent);
        builder.Host.AddSelectionRequested(new EventHandler(builder.BuildPanel));
    }

    /// <summary>
    /// Adds the export node; DisplayPanelBuilder2.BuildDisplayPanel builds the page on selection.
    /// </summary>
    private void BuildExportPage(TreeNode parent)
    {
        DisplayPanelBuilder2 builder = new DisplayPanelBuilder2();
        builder.Owner = this;
        builder.PageHost = new DataPanel(StringLookup.GetString(-766473768), this, StringLookup.GetString(-766473758), 119, 348);
        TreeNode treeNode = AddChildTreeNode(builder.PageHost, parent);
        new SettingBinder(parent, treeNode, false);
        builder.PageHost.AddSelectionRequested(new EventHandler(builder.BuildDisplayPanel));
    }

    /// <summary>
    /// Adds the protection node bound to AllSettings entry 168, the same entry the advanced fuel
    /// page also binds.
    /// </summary>
    private void BuildProtectionPage(TreeNode parent)
    {
        SettingsPageBuilder builder = new SettingsPageBuilder();
        builder.Owner = this;
        builder.Page = new DataPanel(StringLookup.GetString(-766404959), this, StringLookup.GetString(-766473837), 119, 327);
        TreeNode treeNode = AddChildTreeNode(builder.Page, parent);
        SettingBinder binder = new SettingBinder(parent, treeNode, false);
        binder.BindSettingsToValues(this.AllSettings, new int[]
        {
            168
        });
        builder.Page.AddSelectionRequested(new EventHandler(builder.BuildSettingsPage));
    }

    /// <summary>
    /// Adds one block of rows to an existing layout for a numbered item: two two-choice combos, a
    /// long sub-mode list, three numeric inputs, another two-choice combo, a fourth input and a
    /// final combo. Every setting key is a prefix plus the offset plus a suffix, so offset 2 reads
    /// the keys for item 2.
    /// </summary>
    private void BuildCylinderDetails(SettingsLayout layout, int offset)
    {
        ItemLayoutBuilder builder = new ItemLayoutBuilder();
        builder.Layout = layout;
        builder.Offset = offset;
        // ModeSelector and SubModeSelector are stored on the builder because OnLayoutChanged reads
        // them; the other controls stay local.
        builder.ModeSelector = new SettingComboBox2();
        builder.ModeSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
        builder.ModeSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
        // Binding after the items are added lets the combo present the setting's value through the
        // item values 0 and 1 set above.
        builder.ModeSelector.BindSetting(this.SettingsHandler[StringLookup.GetString(-766473797) + builder.Offset.ToString() + StringLookup.GetString(-766299450)]);
        builder.Layout.AddOneLineControl(builder.ModeSelector, StringLookup.GetString(-766473655), string.Empty, new Control[0]);
        SettingComboBox2 comboBox = new SettingComboBox2();
        comboBox.AddItem(StringLookup.GetString(-766248086), 0, (ParameterSlot)null);
        comboBox.AddItem(StringLookup.GetString(-766473642), 1, (ParameterSlot)null);
        comboBox.BindSetting(this.SettingsHandler[StringLookup.GetString(-766473797) + builder.Offset.ToString() + StringLookup.GetString(-766473602)]);
        // From here rows use CreateOneLineControl with an integer of 10, 20 or 30 plus the offset;
        // the numbers follow each row as written.
        builder.Layout.CreateOneLineControl(comboBox, StringLookup.GetString(-765986396), string.Empty, 10 + builder.Offset, new Control[0]);
        builder.SubModeSelector = new SettingComboBox2();
        // Items are listed in display order, not value order: the first three carry values 0, 21
        // and 12, and values run up to 62.
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473716), 0, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473699), 21, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766426566), 12, (ParameterSlot)null);
        // Some items pass a Version built from a looked-up string as the third argument instead of
        // a null ParameterSlot, so those items carry version data the others do not.
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766426421), 55, new Version(StringLookup.GetString(-766015100)));
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473665), 1, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766426377), 10, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473532), 45, new Version(StringLookup.GetString(-766344913)));
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766426440), 29, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766426366), 31, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473514), 48, new Version(StringLookup.GetString(-766344579)));
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766426003), 46, new Version(StringLookup.GetString(-766344579)));
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766426103), 38, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766426093), 7, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766426055), 59, new Version(StringLookup.GetString(-766016056)));
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766425920), 20, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473476), 30, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766425883), 11, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473594), 47, new Version(StringLookup.GetString(-766344579)));
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473557), 18, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473399), 51, new Version(StringLookup.GetString(-766005057)));
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766425947), 49, new Version(StringLookup.GetString(-766256989)));
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473382), 2, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473374), 44, new Version(StringLookup.GetString(-766344913)));
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473462), 6, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473437), 22, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766411853), 16, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766425556), 17, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473271), 54, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766411684), 14, new Version(StringLookup.GetString(-766016214)));
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766344345), 41, new Version(StringLookup.GetString(-766344289)));
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766424992), 3, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473251), 15, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766425691), 27, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473248), 23, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473334), 4, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766343844), 53, new Version(StringLookup.GetString(-766302084)));
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766411830), 52, new Version(StringLookup.GetString(-766344852)));
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473327), 56, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766425218), 39, new Version(StringLookup.GetString(-766413170)));
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766425304), 36, new Version(StringLookup.GetString(-766016214)));
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473309), 42, new Version(StringLookup.GetString(-766344289)));
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766411518), 43, new Version(StringLookup.GetString(-766344913)));
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766411230), 19, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473124), 24, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766425289), 37, new Version(StringLookup.GetString(-766016214)));
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766425213), 40, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766425196), 26, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766425179), 25, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766425015), 28, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766424996), 50, new Version(StringLookup.GetString(-766017115)));
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473090), 8, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473203), 5, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766424894), 13, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766425357), 9, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473188), 57, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473183), 58, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766473162), 60, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766472997), 61, (ParameterSlot)null);
        builder.SubModeSelector.AddItem(StringLookup.GetString(-766472992), 62, (ParameterSlot)null);
        // The sub-mode setting is bound only after all items are added, so every stored value has
        // its item in place when the binding starts.
        builder.SubModeSelector.BindSetting(this.SettingsHandler[StringLookup.GetString(-766473797) + builder.Offset.ToString() + StringLookup.GetString(-766472971)]);
        builder.Layout.CreateOneLineControl(builder.SubModeSelector, StringLookup.GetString(-766473084), string.Empty, 10 + builder.Offset, new Control[0]);
        // Each EcuSettingInput is bound to its own keyed setting before it is placed, so the row
        // shows the current value when added.
        EcuSettingInput input = new EcuSettingInput();
        input.Bind(this.SettingsHandler[StringLookup.GetString(-766473797) + builder.Offset.ToString() + StringLookup.GetString(-766430422)]);
        builder.Layout.CreateOneLineControl(input, StringLookup.GetString(-766366425), StringLookup.GetString(-766414825), 10 + builder.Offset, new Control[0]);
        EcuSettingInput input2 = new EcuSettingInput();
        input2.Bind(this.SettingsHandler[StringLookup.GetString(-766473797) + builder.Offset.ToString() + StringLookup.GetString(-766276458)]);
        builder.Layout.CreateOneLineControl(input2, StringLookup.GetString(-766276424), StringLookup.GetString(-766473067), 20 + builder.Offset, new Control[0]);
        EcuSettingInput input3 = new EcuSettingInput();
        input3.Bind(this.SettingsHandler[StringLookup.GetString(-766473797) + builder.Offset.ToString() + StringLookup.GetString(-766276140)]);
        builder.Layout.CreateOneLineControl(input3, StringLookup.GetString(-766262573), string.Empty, 10 + builder.Offset, new Control[0]);
        SettingComboBox2 comboBox2 = new SettingComboBox2();
        comboBox2.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
        comboBox2.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
        comboBox2.BindSetting(this.SettingsHandler[StringLookup.GetString(-766473797) + builder.Offset.ToString() + StringLookup.GetString(-766473030)]);
        builder.Layout.CreateOneLineControl(comboBox2, StringLookup.GetString(-766472882), string.Empty, 10 + builder.Offset, new Control[0]);
        EcuSettingInput input4 = new EcuSettingInput();
        input4.Bind(this.SettingsHandler[StringLookup.GetString(-766473797) + builder.Offset.ToString() + StringLookup.GetString(-766472850)]);
        builder.Layout.CreateOneLineControl(input4, StringLookup.GetString(-766472848), string.Empty, 30 + builder.Offset, new Control[0]);
        SettingComboBox2 comboBox3 = new SettingComboBox2();
        comboBox3.AddItem(StringLookup.GetString(-765986108), 0, (ParameterSlot)null);
        comboBox3.AddItem(StringLookup.GetString(-766298536), 1, (ParameterSlot)null);
        // This key uses a different prefix from the rows above, so this combo reads a setting from
        // another key family for the same offset.
        comboBox3.BindSetting(this.SettingsHandler[StringLookup.GetString(-765988542) + builder.Offset.ToString() + StringLookup.GetString(-766334546)]);
        builder.Layout.CreateOneLineControl(comboBox3, StringLookup.GetString(-766472935), string.Empty, 10 + builder.Offset, new Control[0]);
        // One delegate covers four triggers: a user commit on either selector and a SettingLoaded
        // on either of their two settings, so the layout stays correct after user edits and after
        // a settings load.
        EventHandler eventHandler = new EventHandler(builder.OnLayoutChanged);
        builder.ModeSelector.AddSelectionCommitted(eventHandler);
        // Subscribing to SettingLoaded on the setting itself covers values that change without the
        // combo being touched.
        this.SettingsHandler[StringLookup.GetString(-766473797) + builder.Offset.ToString() + StringLookup.GetString(-766299450)].SettingLoaded += eventHandler;
        builder.SubModeSelector.AddSelectionCommitted(eventHandler);
        this.SettingsHandler[StringLookup.GetString(-766473797) + builder.Offset.ToString() + StringLookup.GetString(-766472971)].SettingLoaded += eventHandler;
        // Called once at the end so the layout matches the current values right away, without
        // waiting for a commit or load.
        eventHandler(this, EventArgs.Empty);
    }

    /// <summary>
    /// Adds the security node; the panel title uses the same looked-up string as the key prefix of
    /// the last combo in BuildCylinderDetails, and PresetMenuHandler.BuildPresetMenu builds the
    /// page on selection.
    /// </summary>
    private void BuildSecurityPage(TreeNode parent)
    {
        PresetMenuHandler handler = new PresetMenuHandler();
        handler.Form = this;
        handler.Host = new DataPanel(StringLookup.GetString(-766472928), this, StringLookup.GetString(-766472754), 120, 350);
        handler.Host.SetTitle(StringLookup.GetString(-765988542));
        AddChildTreeNode(handler.Host, parent);
        handler.Host.AddSelectionRequested(new EventHandler(handler.BuildPresetMenu));
    }
}
