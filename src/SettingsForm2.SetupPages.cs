/*
 * Builds the pages of a settings tree. Each Add... method creates a small context object, sets its
 * back-reference to this form, wraps a new DataPanel in it and adds that panel as a child node
 * under the given parent node. Most methods then pass setting indices, value lists or ECU types to
 * a SettingBinder made from the parent and the new node. Some also subscribe a context handler to
 * SettingChanged on a per-index name setting. Page controls are not built here: each method only
 * registers a context callback with the panel's AddSelectionRequested. Helper methods compose node
 * titles from a base string, an index and an optional user-entered name, and OnPollTick counts
 * down a polling budget while sending a command to the main ECU.
 */
using FenleLin.ECUCom;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
    /// <summary>
    /// Binds indices 87 to 90 in one call; most other page methods pass single indices in separate
    /// calls instead.
    /// </summary>
    private void AddIgnitionSetupPage(TreeNode parentNode)
    {
        // One context per page holds this form and its panel together, and the subscriptions below
        // target that context's methods. Owner and Panel are both set before any handler is
        // attached, so neither is unset when a handler runs.
        var context = new ConfigContext();
        context.Owner = this;
        context.Panel = new DataPanel(BuildLabelSeriesE(2), this, StringLookup.GetString(-766253046), 74, 288);
        // AddChildTreeNode returns the node created for the panel. The binder below needs both
        // that node and its parent.
        TreeNode node = AddChildTreeNode(context.Panel, parentNode);

        var triggerListNodeBuilder = new SettingBinder(parentNode, node, false);

        triggerListNodeBuilder.BindSettingsToValues(AllSettings, new[] { 87, 88, 89, 90 });

        // The setting is found in SettingsHandler by a string key from StringLookup. From then on,
        // every change to that setting calls the context's RefreshDisplayValue.
        SettingsHandler[StringLookup.GetString(-766336961)].SettingChanged += context.RefreshDisplayValue;

        // The method group is registered here, not invoked. BuildSettingsPage runs only when the
        // panel raises its selection request.
        context.Panel.AddSelectionRequested(context.BuildSettingsPage);
    }
    /// <summary>
    /// Follows the same steps as AddIgnitionSetupPage, but the third DataPanel argument is empty.
    /// Indices 163 and 164 go to the binder in two separate calls.
    /// </summary>
    private void AddInjectorPage(TreeNode parentNode)
    {
        var context = new PageOwner();
        context.Owner = this;
        context.Host = new DataPanel(BuildLabelSeriesD(1), this, string.Empty, 74, 289);
        TreeNode node = AddChildTreeNode(context.Host, parentNode);

        var injector2Builder = new SettingBinder(parentNode, node, false);

        injector2Builder.BindSettingsToValues(AllSettings, new[] { 163 });

        injector2Builder.BindSettingsToValues(AllSettings, new[] { 164 });

        SettingsHandler[StringLookup.GetString(-766172871)].SettingChanged += context.ApplySelection;

        context.Host.AddSelectionRequested(context.BuildPanel);
    }
    /// <summary>
    /// Mirrors AddInjectorPage with the title BuildLabelSeriesD(2), the numbers 75 and 290, and
    /// indices 165 and 166.
    /// </summary>
    private void AddBoostPage(TreeNode parentNode)
    {
        var context = new PageStateA03();
        context.Owner = this;
        context.Store = new DataPanel(BuildLabelSeriesD(2), this, string.Empty, 75, 290);
        TreeNode node = AddChildTreeNode(context.Store, parentNode);

        var injectors3Builder = new SettingBinder(parentNode, node, false);

        injectors3Builder.BindSettingsToValues(AllSettings, new[] { 165 });

        injectors3Builder.BindSettingsToValues(AllSettings, new[] { 166 });

        SettingsHandler[StringLookup.GetString(-766172799)].SettingChanged += context.UpdateValue;

        context.Store.AddSelectionRequested(context.BuildPageTwo);
    }
    /// <summary>
    /// Returns a base lookup string followed by setNo. If that set's name setting holds text, the
    /// text is appended between two further lookup strings. Example: setNo 2 with an empty name
    /// gives base + "2"; with a name, it gives base + "2" + first string + name + second string.
    /// </summary>
    private string BuildSettingKeyPrefix(int setNo)
    {
        var nameString = StringLookup.GetString(-766336288) + setNo.ToString();
        // The name-setting key is prefix + setNo + suffix, and it is built twice in this method.
        // Both copies must stay identical, and they must match the key AddCylinderPage subscribes
        // to.
        if (SettingsHandler[StringLookup.GetString(-766336272) + setNo.ToString() + StringLookup.GetString(-766299592)].ValueString != string.Empty)
        {
            nameString = nameString + StringLookup.GetString(-765987775) + SettingsHandler[StringLookup.GetString(-766336272) + setNo.ToString() + StringLookup.GetString(-766299592)].ValueString + StringLookup.GetString(-766025061);
        }
        return nameString;
    }
    /// <summary>
    /// The two numeric DataPanel arguments shift with the set number. For setNo 3 they are 76 + 3 -
    /// 1 = 78 and 914 + 3 - 1 = 916.
    /// </summary>
    private void AddCylinderPage(TreeNode parentNode, int setNo)
    {
        var context = new ControlRefs();
        context.Owner = this;
        context.Index = setNo;
        context.Source = new DataPanel(BuildSettingKeyPrefix(context.Index), this, StringLookup.GetString(-766253985), 76 + context.Index - 1, 914 + context.Index - 1);
        TreeNode node = AddChildTreeNode(context.Source, parentNode);

        var builder = new SettingBinder(parentNode, node, false);

        // Each set binds two indices. Sets 1 to 4 use consecutive pairs starting at 142, and set 5
        // binds 150 and 97. Any other value, including 0 or a negative number, falls to the else
        // branch and binds 98 and 99.
        if (context.Index == 1)
        {
            builder.BindSettingsToValues(AllSettings, new[] { 142 });
            builder.BindSettingsToValues(AllSettings, new[] { 143 });
        }
        else if (context.Index == 2)
        {
            builder.BindSettingsToValues(AllSettings, new[] { 144 });
            builder.BindSettingsToValues(AllSettings, new[] { 145 });
        }
        else if (context.Index == 3)
        {
            builder.BindSettingsToValues(AllSettings, new[] { 146 });
            builder.BindSettingsToValues(AllSettings, new[] { 147 });
        }
        else if (context.Index == 4)
        {
            builder.BindSettingsToValues(AllSettings, new[] { 148 });
            builder.BindSettingsToValues(AllSettings, new[] { 149 });
        }
        else if (context.Index == 5)
        {
            builder.BindSettingsToValues(AllSettings, new[] { 150 });
            builder.BindSettingsToValues(AllSettings, new[] { 97 });
        }
        else
        {
            builder.BindSettingsToValues(AllSettings, new[] { 98 });
            builder.BindSettingsToValues(AllSettings, new[] { 99 });
        }

        // Subscribes to the same name setting that BuildSettingKeyPrefix reads for this index.
        // UpdateValueText therefore runs whenever the text used in this node's title changes.
        SettingsHandler[StringLookup.GetString(-766336272) + context.Index.ToString() + StringLookup.GetString(-766299592)].SettingChanged += context.UpdateValueText;

        context.Source.AddSelectionRequested(context.BuildIndexedPanel);
    }
    /// <summary>
    /// Works like BuildSettingKeyPrefix but uses different key strings and has an else branch. When
    /// the name setting is empty, a fixed lookup string is appended after the number instead of the
    /// name.
    /// </summary>
    private string BuildCylinderKey(int setNo)
    {
        string nameString = string.Empty;
        nameString = StringLookup.GetString(-766454742) + setNo.ToString();
        if (SettingsHandler[StringLookup.GetString(-766335971) + setNo.ToString() + StringLookup.GetString(-766299592)].ValueString != string.Empty)
        {
            nameString = nameString + StringLookup.GetString(-765987775) + SettingsHandler[StringLookup.GetString(-766335971) + setNo.ToString() + StringLookup.GetString(-766299592)].ValueString + StringLookup.GetString(-766025061);
        }
        else
        {
            nameString += StringLookup.GetString(-766454724);
        }
        return nameString;
    }
    /// <summary>
    /// For index 2 the numeric DataPanel arguments are 76 + 2 - 1 = 77 and 928 + 2 - 1 = 929. Only
    /// indices 1 and 2 bind a setting (232 and 233). Any other index still gets a node and the
    /// SettingChanged subscription, but binds nothing.
    /// </summary>
    private void AddSecondaryCylinderPage(TreeNode parentNode, int overtakeSet)
    {
        var context = new IndexedPanelBuilder();
        context.Owner = this;
        context.Index = overtakeSet;
        context.Context = new DataPanel(BuildCylinderKey(context.Index), this, StringLookup.GetString(-766253985), 76 + context.Index - 1, 928 + context.Index - 1);
        TreeNode node = AddChildTreeNode(context.Context, parentNode);

        var builder = new SettingBinder(parentNode, node, false);

        if (context.Index == 1)
        {
            builder.BindSettingsToValues(AllSettings, new[] { 232 });
        }
        else if (context.Index == 2)
        {
            builder.BindSettingsToValues(AllSettings, new[] { 233 });
        }

        // The key is the same one BuildCylinderKey reads, so OnActivated follows changes to the
        // name shown in this node's title.
        SettingsHandler[StringLookup.GetString(-766335971) + context.Index.ToString() + StringLookup.GetString(-766299592)].SettingChanged += context.OnActivated;

        context.Context.AddSelectionRequested(context.BuildIndexedPanel);
    }
    /// <summary>
    /// KeyPrefix is assigned before the DataPanel is constructed with context.BuildSettingName. The
    /// same prefix is reused for the SettingChanged key below. For index 1 the numeric arguments
    /// are 90 and 793.
    /// </summary>
    private void AddPdmPage(TreeNode parentNode, int overtakeSet)
    {
        var context = new EcuStateHolder();
        context.OwnerForm = this;
        context.Index = overtakeSet;
        context.KeyPrefix = StringLookup.GetString(-766335609) + context.Index.ToString() + StringLookup.GetString(-766034436);
        context.Page = new DataPanel(context.BuildSettingName(context.Index), this, StringLookup.GetString(-766454582), 90 + context.Index - 1, 793 + context.Index - 1);
        TreeNode node = AddChildTreeNode(context.Page, parentNode);

        var builder = new SettingBinder(parentNode, node, false);

        // Only indices 1 and 2 bind a setting (242 and 243). Other values bind nothing.
        if (context.Index == 1)
        {
            builder.BindSettingsToValues(AllSettings, new[] { 242 });
        }
        else if (context.Index == 2)
        {
            builder.BindSettingsToValues(AllSettings, new[] { 243 });
        }

        // The subscribed key is KeyPrefix plus one more lookup suffix, so it depends on the index
        // baked into KeyPrefix above.
        SettingsHandler[context.KeyPrefix + StringLookup.GetString(-766335564)].SettingChanged += context.OnCommitClicked;
        context.Page.AddSelectionRequested(context.OnBuildSettingsPanel);
    }
    /// <summary>
    /// Channel n uses 76 + n - 1 and 922 + n - 1. For example, channel 4 gives 79 and 925.
    /// </summary>
    private void AddPairedPage(TreeNode parentNode, int set)
    {
        var context = new ChannelRowBuilder2();
        context.Owner = this;
        context.ChannelIndex = set;
        context.Session = new DataPanel(context.BuildDisplayName(context.ChannelIndex), this, StringLookup.GetString(-766253127), 76 + context.ChannelIndex - 1, 922 + context.ChannelIndex - 1);
        TreeNode node = AddChildTreeNode(context.Session, parentNode);

        var triggerListNodeBuilder = new SettingBinder(parentNode, node, false);

        // Channels 1 and 2 bind 191/193 and 192/194, and channels 3 and 4 bind 225/227 and
        // 226/228. Any other channel binds nothing but still gets a node and the name
        // subscription.
        if (context.ChannelIndex == 1)
        {
            triggerListNodeBuilder.BindSettingsToValues(AllSettings, new[] { 191 });
            triggerListNodeBuilder.BindSettingsToValues(AllSettings, new[] { 193 });
        }
        else if (context.ChannelIndex == 2)
        {
            triggerListNodeBuilder.BindSettingsToValues(AllSettings, new[] { 192 });
            triggerListNodeBuilder.BindSettingsToValues(AllSettings, new[] { 194 });
        }
        else if (context.ChannelIndex == 3)
        {
            triggerListNodeBuilder.BindSettingsToValues(AllSettings, new[] { 225 });
            triggerListNodeBuilder.BindSettingsToValues(AllSettings, new[] { 227 });
        }
        else if (context.ChannelIndex == 4)
        {
            triggerListNodeBuilder.BindSettingsToValues(AllSettings, new[] { 226 });
            triggerListNodeBuilder.BindSettingsToValues(AllSettings, new[] { 228 });
        }

        // PublishName runs on each change of this channel's name setting. The key is prefix +
        // channel number + suffix.
        SettingsHandler[StringLookup.GetString(-766334845) + context.ChannelIndex.ToString() + StringLookup.GetString(-766299592)].SettingChanged += context.PublishName;

        context.Session.AddSelectionRequested(context.BuildChannelPanel);
    }
    /// <summary>
    /// Same composition as BuildSettingKeyPrefix, but with its own base and key strings and a
    /// different key suffix. The name appears only when the setting's text is non-empty.
    /// </summary>
    private string BuildIndexedKey(int set)
    {
        string chgSensorTrigScreenName = StringLookup.GetString(-766333713) + set.ToString();
        if (SettingsHandler[StringLookup.GetString(-766333815) + set.ToString() + StringLookup.GetString(-766000347)].ValueString != string.Empty)
        {
            chgSensorTrigScreenName = chgSensorTrigScreenName + StringLookup.GetString(-765987775) + SettingsHandler[StringLookup.GetString(-766333815) + set.ToString() + StringLookup.GetString(-766000347)].ValueString + StringLookup.GetString(-766025061);
        }
        return chgSensorTrigScreenName;
    }
    /// <summary>
    /// The numeric DataPanel arguments are 76 + n - 1 and 551 + n - 1; channel 3 gives 78 and 553.
    /// </summary>
    private void AddIndexedPage2(TreeNode parentNode, int set)
    {
        var context = new ChannelPageHandler2();
        context.Owner = this;
        context.ChannelIndex = set;
        context.Context = new DataPanel(BuildIndexedKey(context.ChannelIndex), this, StringLookup.GetString(-766454557), 76 + context.ChannelIndex - 1, 551 + context.ChannelIndex - 1);
        TreeNode node = AddChildTreeNode(context.Context, parentNode);

        var chgSensorTrigScreenBuilder = new SettingBinder(parentNode, node, false);

        // Channels 1 to 4 map to indices 27 to 30 in order. The default case binds nothing, and
        // the method still continues to subscribe and register.
        switch (context.ChannelIndex)
        {
            case 1:
                chgSensorTrigScreenBuilder.BindSettingsToValues(AllSettings, new[] { 27 });
                break;
            case 2:
                chgSensorTrigScreenBuilder.BindSettingsToValues(AllSettings, new[] { 28 });
                break;
            case 3:
                chgSensorTrigScreenBuilder.BindSettingsToValues(AllSettings, new[] { 29 });
                break;
            case 4:
                chgSensorTrigScreenBuilder.BindSettingsToValues(AllSettings, new[] { 30 });
                break;
            default:
                break;
        }

        // This is the same key BuildIndexedKey checks, so OnValueChanged follows edits to the name
        // used in the title.
        SettingsHandler[StringLookup.GetString(-766333815) + context.ChannelIndex.ToString() + StringLookup.GetString(-766000347)].SettingChanged += context.OnValueChanged;

        context.Context.AddSelectionRequested(context.BuildChannelPage);
    }
    /// <summary>
    /// Adds one editor row to an existing SettingsLayout instead of adding a tree page. curveName
    /// is the key prefix: three controls each bind the setting named prefix + a fixed suffix. The
    /// group is created on the layout only when firstUse is true.
    /// </summary>
    private void AddSettingEditor(SettingsLayout lookupCurveScreen, string screenName, string curveName, int id, FenleLin.ECUCom.ECUSetting.ControllerId PDM, bool firstUse)
    {
        var editor = new PageStateA09();
        editor.Owner = this;
        editor.ItemKey = curveName;
        editor.Page = lookupCurveScreen;
        if (firstUse == true)
        {
            editor.Page.AddGroup(screenName, id, false, false);
        }
        // The channel selector reads from RealtimeData, and its SelectionMode comes from the
        // controller id passed in as PDM.
        editor.Channel = new ChannelSelector(RealtimeData);
        editor.Channel.SelectionMode = PDM;
        editor.Channel.Bind(SettingsHandler[editor.ItemKey + StringLookup.GetString(-766299515)]);

        editor.Mode = new SettingComboBox2();
        PopulateOptions(editor.Mode, false, false);
        editor.Mode.BindSetting(SettingsHandler[editor.ItemKey + StringLookup.GetString(-766299489)]);

        editor.Limit = new EcuSettingInput();
        editor.Limit.Bind(SettingsHandler[editor.ItemKey + StringLookup.GetString(-766299479)]);

        // The status label is red, left-centred and given lookup text. It becomes the channel
        // selector's description control below.
        editor.StatusLabel = new Label();
        editor.StatusLabel.Text = StringLookup.GetString(-766299464);
        editor.StatusLabel.ForeColor = System.Drawing.Color.Red;
        editor.StatusLabel.TextAlign = ContentAlignment.MiddleLeft;

        // The channel selector is the row's main control, and the mode combo box and limit input
        // are placed beside it on the same line, under the given id.
        editor.Page.CreateOneLineControl(editor.Channel, StringLookup.GetString(-766299319), string.Empty, id, new Control[] { editor.Mode, editor.Limit });
        editor.Page.SetDescriptionControl(editor.Channel, editor.StatusLabel);

        // Both handlers are kept in locals so the same delegate instances can be subscribed to
        // events and also invoked once at the end.
        EventHandler de = new EventHandler(editor.LinkAndClampValue);

        EventHandler changeDEDe = new EventHandler(editor.RefreshLinkedItem);

        // IsValid starts false, so the first handler calls below run with it false.
        editor.IsValid = false;

        // UpdateStatusLabel is attached to every realtime update but, unlike the two handlers
        // below, it is not invoked immediately.
        RealtimeData.UpdateEvent += new EventHandler(editor.UpdateStatusLabel);

        RealtimeData.ItemAvailabilityUpdateEvent += changeDEDe;
        // LinkAndClampValue reruns whenever the setting bound to the channel selector changes.
        SettingsHandler[editor.ItemKey + StringLookup.GetString(-766299515)].SettingChanged += de;

        // Both handlers run once with this form and EventArgs.Empty, so the editor reflects
        // current state without waiting for an event. RefreshLinkedItem runs first, then
        // LinkAndClampValue.
        changeDEDe.Invoke(this, System.EventArgs.Empty);
        de.Invoke(this, System.EventArgs.Empty);
    }
    /// <summary>
    /// Instead of setting indices, this page hands the binder all of SettingsHandler together with
    /// the GEN2_ANY ECU type.
    /// </summary>
    private void AddGen2Page(TreeNode parentNode)
    {
        var context = new PageStateA10();
        context.owner = this;
        context.reporter = new DataPanel(StringLookup.GetString(-766454626), this, StringLookup.GetString(-766454623), 79, 291);
        TreeNode node = AddChildTreeNode(context.reporter, parentNode);

        var generic2StructureBuilder = new SettingBinder(parentNode, node, false);

        generic2StructureBuilder.BindVersionUpdates(
            SettingsHandler,
            ECUSettingsHandler.ECUTypes.GEN2_ANY);

        context.reporter.AddSelectionRequested(context.OnOpenReport);
    }
    /// <summary>
    /// pid 3 gets one title suffix and every other pid gets another. The fourth DataPanel argument
    /// is 79 + pid - 1, and the fifth comes straight from insertionPoint.
    /// </summary>
    private void AddNumberedPdmPage(TreeNode parentNode, int pid, int insertionPoint)
    {
        var context = new LabelWriterScope();
        context.Index = pid;
        context.Owner = this;
        string pidName = StringLookup.GetString(-766331879) + context.Index.ToString();
        if (context.Index == 3) { pidName += StringLookup.GetString(-766454450); }
        else { pidName += StringLookup.GetString(-766454444); }

        context.Connection = new DataPanel(pidName, this, string.Empty, 79 + context.Index - 1, insertionPoint);
        TreeNode node = AddChildTreeNode(context.Connection, parentNode);

        var generic3StructureBuilder = new SettingBinder(parentNode, node, false);
        // Binds by ECU type PRO rather than by setting index.
        generic3StructureBuilder.BindVersionUpdates(
            SettingsHandler,
            ECUSettingsHandler.ECUTypes.PRO);

        context.Connection.AddSelectionRequested(context.WriteIndexedValue);
    }
    /// <summary>
    /// Binds indices 109, 156 and 230, plus one named setting against the value list
    /// LookupTables.SignalIds.SignalSubsets.Map10.
    /// </summary>
    private void AddPage109(TreeNode parentNode)
    {
        var context = new FormLayoutBuilder2();
        context.Owner = this;
        context.ConnectionSource = new DataPanel(StringLookup.GetString(-766331691), this, StringLookup.GetString(-766254593), 84, 293);
        TreeNode node = AddChildTreeNode(context.ConnectionSource, parentNode);

        var built2StructureBuilder = new SettingBinder(parentNode, node, false);

        built2StructureBuilder.BindSettingsToValues(AllSettings, new[] { 109, 156, 230 });

        built2StructureBuilder.BindSettingToValueList(SettingsHandler[StringLookup.GetString(-766120687)], LookupTables.SignalIds.SignalSubsets.Map10);

        context.ConnectionSource.AddSelectionRequested(context.OnLoaded);
    }
    /// <summary>
    /// RemainingPolls is decremented before it is checked. Once it reaches zero or below, the timer
    /// is disabled and nothing is sent on that tick. Example: starting at 3 with PollingActive
    /// true, ticks two and three leave 2 and 1 and send, and the next tick reaches 0 and stops, so
    /// at most N - 1 commands go out.
    /// </summary>
    public void OnPollTick(object sender, EventArgs e)
    {
        RemainingPolls--;
        if (0 >= RemainingPolls)
        {
            pollTimer.Enabled = false;
            return;
        }
        // When PollingActive is false, the tick still uses up one poll but sends nothing.
        if (PollingActive)
        {
            // Queues 4071 with two zero values and a null final argument to the main ECU, then
            // writes a console line for each send.
            QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, (ushort)4071, (ushort)0, (ushort)0, null);
            Console.WriteLine(StringLookup.GetString(-766454430));
        }
    }
    /// <summary>
    /// AddPage96, AddPage190, AddPage177, AddPage112 and AddPage178 share 84 as the fourth
    /// DataPanel argument and use consecutive fifth arguments from 294 to 298. Each one binds its
    /// own indices.
    /// </summary>
    private void AddPage96(TreeNode parentNode)
    {
        var context = new ButtonPageBuilder();
        context.Form = this;
        context.Host = new DataPanel(StringLookup.GetString(-766330681), this, StringLookup.GetString(-766454412), 84, 294);
        TreeNode node = AddChildTreeNode(context.Host, parentNode);

        var builder = new SettingBinder(parentNode, node, false);
        builder.BindSettingsToValues(AllSettings, new[] { 96 });

        context.Host.AddSelectionRequested(context.BuildTestPage);
    }
    private void AddPage190(TreeNode parentNode)
    {
        var context = new EcuPartHolder();
        context.Owner = this;
        context.Source = new DataPanel(StringLookup.GetString(-766454495), this, StringLookup.GetString(-766454326), 84, 295);
        TreeNode node = AddChildTreeNode(context.Source, parentNode);

        var builder = new SettingBinder(parentNode, node, false);
        builder.BindSettingsToValues(AllSettings, new[] { 190 });

        context.Source.AddSelectionRequested(context.BuildSettingsPanel);
    }
    private void AddPage177(TreeNode parentNode)
    {
        var context = new PageStateA15();
        context.Owner = this;
        context.Host = new DataPanel(StringLookup.GetString(-766454300), this, StringLookup.GetString(-766454387), 84, 296);
        TreeNode node = AddChildTreeNode(context.Host, parentNode);

        var builder = new SettingBinder(parentNode, node, false);
        builder.BindSettingsToValues(AllSettings, new[] { 177 });

        context.Host.AddSelectionRequested(context.BuildLayout);
    }
    private void AddPage112(TreeNode parentNode)
    {
        var context = new GaugeBuilder();
        context.Owner = this;
        context.Store = new DataPanel(StringLookup.GetString(-766172181), this, StringLookup.GetString(-766454344), 84, 297);
        TreeNode node = AddChildTreeNode(context.Store, parentNode);

        var builder = new SettingBinder(parentNode, node, false);
        builder.BindSettingsToValues(AllSettings, new[] { 112 });

        context.Store.AddSelectionRequested(context.BuildGaugePanel);
    }
    private void AddPage178(TreeNode parentNode)
    {
        var context = new DetailPageBuilder();
        context.Host = this;
        context.ParentHost = new DataPanel(StringLookup.GetString(-766345104), this, StringLookup.GetString(-766252967), 84, 298);
        TreeNode node = AddChildTreeNode(context.ParentHost, parentNode);

        var builder = new SettingBinder(parentNode, node, false);
        // Indices 178 and 179 go to the binder in a single call.
        builder.BindSettingsToValues(AllSettings, new[] { 178, 179 });

        context.ParentHost.AddSelectionRequested(context.BuildDetailPage);
    }
    /// <summary>
    /// SetTitle is called on the panel before it is added to the tree. Ten indices are bound in one
    /// call, and two named settings are bound to the value lists {1, 2} and {1}.
    /// </summary>
    private void AddGaugePage(TreeNode parentNode)
    {
        var context = new DeviceSectionBuilder();
        context.Owner = this;
        context.Page = new DataPanel(StringLookup.GetString(-766343374), this, StringLookup.GetString(-766454183), 85, 299);
        context.Page.SetTitle(StringLookup.GetString(-765988677));
        TreeNode node = AddChildTreeNode(context.Page, parentNode);

        var builder = new SettingBinder(parentNode, node, false);
        builder.BindSettingsToValues(AllSettings, new[] { 102, 103, 104, 105, 110, 111, 158, 175, 159, 176 });
        builder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766417153)], new[] { 1, 2 });
        builder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766341376)], new[] { 1 });

        context.Page.AddSelectionRequested(context.BuildDeviceSection);
    }
    /// <summary>
    /// Identical to AddGaugePage except that the first named setting is bound to value 2 only, not
    /// to 1 and 2.
    /// </summary>
    private void AddGaugeAltPage(TreeNode parentNode)
    {
        var context = new ConfigHost2();
        context.Owner = this;
        context.PageHost = new DataPanel(StringLookup.GetString(-766454160), this, StringLookup.GetString(-766454244), 85, 300);
        context.PageHost.SetTitle(StringLookup.GetString(-765988677));
        TreeNode node = AddChildTreeNode(context.PageHost, parentNode);

        var builder = new SettingBinder(parentNode, node, false);
        builder.BindSettingsToValues(AllSettings, new[] { 102, 103, 104, 105, 110, 111, 158, 175, 159, 176 });
        builder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766417153)], new[] { 2 });
        builder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766341376)], new[] { 1 });

        context.PageHost.AddSelectionRequested(context.BuildPageOne);
    }
    /// <summary>
    /// Binds only the first four indices of the gauge pages' list, 102 to 105.
    /// </summary>
    private void AddPage102(TreeNode parentNode)
    {
        var context = new PageStateA20();
        context.OwnerForm = this;
        context.Page = new DataPanel(StringLookup.GetString(-766454223), this, string.Empty, 86, 301);
        context.Page.SetTitle(StringLookup.GetString(-765988677));
        TreeNode node = AddChildTreeNode(context.Page, parentNode);

        var builder = new SettingBinder(parentNode, node, false);
        builder.BindSettingsToValues(AllSettings, new[] { 102, 103, 104, 105 });

        context.Page.AddSelectionRequested(context.OnBuildSetupPanel);
    }
    /// <summary>
    /// Binds indices 110 and 111, which also appear in the gauge pages' list.
    /// </summary>
    private void AddPage110(TreeNode parentNode)
    {
        var context = new FooterPanelBuilder();
        context.Form = this;
        context.Context = new DataPanel(StringLookup.GetString(-766158571), this, StringLookup.GetString(-766254703), 87, 302);
        context.Context.SetTitle(StringLookup.GetString(-765988677));
        TreeNode node = AddChildTreeNode(context.Context, parentNode);

        var builder = new SettingBinder(parentNode, node, false);
        builder.BindSettingsToValues(AllSettings, new[] { 110, 111 });

        context.Context.AddSelectionRequested(context.BuildFooterPanel);
    }
    /// <summary>
    /// Like AddGen2Page, this binds by the GEN2_ANY type, with the numbers 87 and 303.
    /// </summary>
    private void AddGen2AnyPage(TreeNode parentNode)
    {
        var context = new PageStateA22();
        context.Owner = this;
        context.Host = new DataPanel(StringLookup.GetString(-766352569), this, StringLookup.GetString(-766454054), 87, 303);
        TreeNode node = AddChildTreeNode(context.Host, parentNode);

        var boosterControlStructureBuilder = new SettingBinder(parentNode, node, false);
        boosterControlStructureBuilder.BindVersionUpdates(
            SettingsHandler,
            ECUSettingsHandler.ECUTypes.GEN2_ANY);

        context.Host.AddSelectionRequested(context.BuildPanels);
    }
    /// <summary>
    /// No binder is made for this node. One handler instance is attached to both SettingLoaded and
    /// SettingChanged of a single setting, so UpdateColumnAvailability runs when that setting is
    /// loaded and again when it is edited.
    /// </summary>
    private void AddLoadedPage(TreeNode parentNode)
    {
        var context = new ColumnAvailabilityUpdater();
        context.Owner = this;
        context.Context = new DataPanel(StringLookup.GetString(-766454021), this, StringLookup.GetString(-766454144), 88, 304);
        AddChildTreeNode(context.Context, parentNode);

        EventHandler availabilityHandler = new EventHandler(context.UpdateColumnAvailability);
        SettingsHandler[StringLookup.GetString(-766340780)].SettingLoaded += availabilityHandler;
        SettingsHandler[StringLookup.GetString(-766340780)].SettingChanged += availabilityHandler;

        context.Context.AddSelectionRequested(context.BuildLayout);
    }
    /// <summary>
    /// Linear scan that returns true at the first combo box whose bound setting's unscaled
    /// native-unit integer equals index. An empty list returns false.
    /// </summary>
    private bool HasMatchingValue(List<SettingComboBox2> list, int index)
    {
        foreach (var item in list)
        {
            if (item.GetSetting().ValueIntNoScaleNativeUnit == index)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Binds by a combination of four ECU type flags. The UpdateAvailability handler is stored in
    /// context.LoadedHandler so the same instance is used for every subscription below.
    /// </summary>
    private void AddMultiTypePage(TreeNode parentNode)
    {
        var context = new LayoutBuilder();
        context.Owner = this;
        context.Navigator = new DataPanel(StringLookup.GetString(-766454108), this, StringLookup.GetString(-766454090), 89, 305);
        TreeNode node = AddChildTreeNode(context.Navigator, parentNode);

        var sensorStructureBuilder = new SettingBinder(parentNode, node, false);

        sensorStructureBuilder.BindVersionUpdates(SettingsHandler, ECUSettingsHandler.ECUTypes.V1 | ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.GEN2_PRO);

        context.Navigator.AddSelectionRequested(context.BuildLayout);

        context.LoadedHandler = new EventHandler(context.UpdateAvailability);
        // The handler runs when SettingsHandler finishes loading. SubscribeSettingChanged is then
        // applied to each item in FuelSettings.
        SettingsHandler.LoadingCompleted += context.LoadedHandler;
        FuelSettings.ForEach(context.SubscribeSettingChanged);

        // index 0 to 11 gives the strings "1" to "12". Two named settings are hooked for each
        // number, which makes 24 SettingChanged subscriptions on top of the ones above.
        for (int index = 0; index < 12; index++)
        {
            var ind = (index + 1).ToString();
            SettingsHandler[StringLookup.GetString(-766417984) + ind + StringLookup.GetString(-766299450)].SettingChanged += context.LoadedHandler;
            SettingsHandler[StringLookup.GetString(-766197763) + ind + StringLookup.GetString(-766417849)].SettingChanged += context.LoadedHandler;
        }
    }
    /// <summary>
    /// AddPage, AddPage91, AddOtherPage91, AddPage92 to AddPage95, AddPage96Alt, AddPage99,
    /// AddPage162, AddPage100, AddPage33, AddPage171 and AddPage20 make no SettingBinder. They only
    /// add the node and register their builder callback.
    /// </summary>
    private void AddPage(TreeNode parentNode)
    {
        var context = new PageStateA25();
        context.OwnerForm = this;
        context.Page = new DataPanel(StringLookup.GetString(-766453912), this, StringLookup.GetString(-766453902), 90, 306);
        AddChildTreeNode(context.Page, parentNode);

        context.Page.AddSelectionRequested(context.OnPairSettingsChanged);
    }
    private void AddPage91(TreeNode parentNode)
    {
        var context = new ModeHost2();
        context.Owner = this;
        context.Container = new DataPanel(StringLookup.GetString(-766417305), this, StringLookup.GetString(-766453973), 91, 307);
        AddChildTreeNode(context.Container, parentNode);

        context.Container.AddSelectionRequested(context.OpenGroupDialog);
    }
    /// <summary>
    /// Shares the fourth argument 91 and the same third-argument string with AddPage91, and differs
    /// in title, fifth argument (308) and callback.
    /// </summary>
    private void AddOtherPage91(TreeNode parentNode)
    {
        var context = new PageStateA27();
        context.Owner = this;
        context.Record = new DataPanel(StringLookup.GetString(-766453824), this, StringLookup.GetString(-766453973), 91, 308);
        AddChildTreeNode(context.Record, parentNode);

        context.Record.AddSelectionRequested(context.BuildSecondaryPanel);
    }
    private void AddPage92(TreeNode parentNode)
    {
        var context = new EcuContext4();
        context.ParentForm = this;
        context.Source = new DataPanel(StringLookup.GetString(-766416273), this, StringLookup.GetString(-766453778), 92, 309);
        AddChildTreeNode(context.Source, parentNode);

        context.Source.AddSelectionRequested(context.BuildPage);
    }
    private void AddPage93(TreeNode parentNode)
    {
        var context = new FormLayoutBuilder();
        context.Owner = this;
        context.Item = new DataPanel(StringLookup.GetString(-766491106), this, StringLookup.GetString(-766453864), 93, 310);
        AddChildTreeNode(context.Item, parentNode);

        context.Item.AddSelectionRequested(context.OnFormLoad);
    }
    private void AddPage94(TreeNode parentNode)
    {
        var context = new PageStateA30();
        context.Owner = this;
        context.Panel = new DataPanel(StringLookup.GetString(-766453849), this, StringLookup.GetString(-766453682), 94, 311);
        AddChildTreeNode(context.Panel, parentNode);

        context.Panel.AddSelectionRequested(context.BuildSensorPage);
    }
    private void AddPage95(TreeNode parentNode)
    {
        var context = new EcuDataHolder();
        context.Host = this;
        context.Settings = new DataPanel(StringLookup.GetString(-766453640), this, StringLookup.GetString(-766453749), 95, 312);
        AddChildTreeNode(context.Settings, parentNode);

        context.Settings.AddSelectionRequested(context.BuildSettingsPage);
    }
    private void AddPage96Alt(TreeNode parentNode)
    {
        var context = new ActionPageBuilder();
        context.ParentForm = this;
        context.Source = new DataPanel(StringLookup.GetString(-766453728), this, StringLookup.GetString(-766453560), 96, 313);
        AddChildTreeNode(context.Source, parentNode);

        context.Source.AddSelectionRequested(context.BuildPage);
    }
    /// <summary>
    /// One named setting is bound to the values 1 and 255, and no index list is passed.
    /// </summary>
    private void AddPage97(TreeNode parentNode)
    {
        var context = new ConfigContext2();
        context.Owner = this;
        context.Host = new DataPanel(StringLookup.GetString(-766421110), this, StringLookup.GetString(-766453518), 97, 314);
        TreeNode node = AddChildTreeNode(context.Host, parentNode);

        var builder = new SettingBinder(parentNode, node, false);
        builder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766123069)], new[] { 1, 255 });

        context.Host.AddSelectionRequested(context.BuildPage);
    }
    /// <summary>
    /// Besides index 13, the binder gets a realtime group from RealtimeData with the number 60.
    /// </summary>
    private void AddPage97Alt(TreeNode parentNode)
    {
        var context = new OutputPanelBuilder();
        context.Owner = this;
        context.Context = new DataPanel(StringLookup.GetString(-766453609), this, StringLookup.GetString(-766453573), 97, 315);
        TreeNode node = AddChildTreeNode(context.Context, parentNode);

        var builder = new SettingBinder(parentNode, node, false);
        builder.BindSettingsToValues(AllSettings, new[] { 13 });
        builder.AddRealtimeGroup(RealtimeData, 60);

        context.Context.AddSelectionRequested(context.BuildOutputPanel);
    }
    /// <summary>
    /// Combines type-based binding (the same four flags as AddMultiTypePage) with indices 130 to
    /// 137 drawn from FuelSettings rather than AllSettings.
    /// </summary>
    private void AddPage98(TreeNode parentNode)
    {
        var context = new PageStateA35();
        context.Owner = this;
        context.Setting = new DataPanel(StringLookup.GetString(-766453411), this, StringLookup.GetString(-766453406), 98, 316);
        TreeNode node = AddChildTreeNode(context.Setting, parentNode);

        var builder = new SettingBinder(parentNode, node, false);
        builder.BindVersionUpdates(SettingsHandler, ECUSettingsHandler.ECUTypes.V1 | ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.GEN2_PRO);
        builder.BindSettingsToValues(FuelSettings, new[] { 130, 131, 132, 133, 134, 135, 136, 137 });

        context.Setting.AddSelectionRequested(context.BuildViewPanel);
    }
    private void AddPage99(TreeNode parentNode)
    {
        var context = new GridPageBuilder2();
        context.Owner = this;
        context.Context = new DataPanel(StringLookup.GetString(-766453499), this, StringLookup.GetString(-766453472), 99, 317);
        AddChildTreeNode(context.Context, parentNode);

        context.Context.AddSelectionRequested(context.BuildGridPage);
    }
    private void AddPage162(TreeNode parentNode)
    {
        var context = new ChartBuilder();
        context.Owner = this;
        context.Page = new DataPanel(StringLookup.GetString(-766453288), this, StringLookup.GetString(-766453278), 162, 318);
        AddChildTreeNode(context.Page, parentNode);

        context.Page.AddSelectionRequested(context.OnLoad);
    }
    /// <summary>
    /// The title is a base string plus the row number. The fourth argument is 160 + row with no
    /// minus one, so row 2 gives 162. Rows 1 and 2 bind FuelSettings indices 115 and 116, and other
    /// rows bind nothing.
    /// </summary>
    private void AddPdmOutputPage(TreeNode parentNode, int rowIndex, int insertionPoint)
    {
        var context = new PageStateA38();
        context.RowIndex = rowIndex;
        context.Owner = this;
        context.Context = new DataPanel(StringLookup.GetString(-766430214) + context.RowIndex.ToString(), this, StringLookup.GetString(-766453346), 160 + context.RowIndex, insertionPoint);
        TreeNode node = AddChildTreeNode(context.Context, parentNode);

        var builder = new SettingBinder(parentNode, node, false);
        if (context.RowIndex == 1)
        {
            builder.BindSettingsToValues(FuelSettings, new[] { 115 });
        }
        else if (context.RowIndex == 2)
        {
            builder.BindSettingsToValues(FuelSettings, new[] { 116 });
        }

        context.Context.AddSelectionRequested(context.BuildRow);
    }
    /// <summary>
    /// Builds one output page per controller and index. Pdm1 and Pdm2 each get their own key prefix
    /// and base number, and every other controller id, including MAINECU, uses 733 with no prefix.
    /// </summary>
    private void AddPdmChannelPage(TreeNode parentNode, ECUSetting.ControllerId ecuType, int index)
    {
        var args = new CommandArgs();
        args.ECUType = ecuType;
        args.Owner = this;
        args.Index = index;
        args.Key = StringLookup.GetString(-766453326) + args.Index.ToString();

        // The fifth argument becomes firstId + index - 1. For Pdm2 with index 2 that is 743 + 2 -
        // 1 = 744, and the fourth argument is 164 + 2 = 166.
        int firstId = 733;
        if (args.ECUType == ECUSetting.ControllerId.Pdm1)
        {
            firstId = 738;
        }
        else if (args.ECUType == ECUSetting.ControllerId.Pdm2)
        {
            firstId = 743;
        }

        // The prefix is added after the base key has taken the index, so the final key is the PDM
        // prefix + base + index.
        if (args.ECUType == ECUSetting.ControllerId.Pdm1)
        {
            args.Key = StringLookup.GetString(-766453160) + args.Key;
        }
        if (args.ECUType == ECUSetting.ControllerId.Pdm2)
        {
            args.Key = StringLookup.GetString(-766453163) + args.Key;
        }

        args.Connection = new DataPanel(args.Key, this, StringLookup.GetString(-766453150), 164 + args.Index, firstId + args.Index - 1);
        TreeNode node = AddChildTreeNode(args.Connection, parentNode);

        var builder = new SettingBinder(parentNode, node, false);
        // Any controller other than MAINECU reads from the PdmSettings entry chosen by
        // GetPDMIndexFromECUIndex, binding 2 or 3. MAINECU binds FuelSettings 229 or 230. Indices
        // other than 1 and 2 bind nothing in either branch.
        if (args.ECUType != ECUSetting.ControllerId.MAINECU)
        {
            if (args.Index == 1)
            {
                builder.BindSettingsToValues(PdmSettings[ECUSetting.GetPDMIndexFromECUIndex(args.ECUType)], new[] { 2 });
            }
            else if (args.Index == 2)
            {
                builder.BindSettingsToValues(PdmSettings[ECUSetting.GetPDMIndexFromECUIndex(args.ECUType)], new[] { 3 });
            }
        }
        else if (args.Index == 1)
        {
            builder.BindSettingsToValues(FuelSettings, new[] { 229 });
        }
        else if (args.Index == 2)
        {
            builder.BindSettingsToValues(FuelSettings, new[] { 230 });
        }

        // Name is set after the panel already exists. It stays empty for MAINECU and any other
        // controller apart from Pdm1 and Pdm2.
        args.Name = string.Empty;
        if (args.ECUType == ECUSetting.ControllerId.Pdm1)
        {
            args.Name = StringLookup.GetString(-766457510);
        }
        if (args.ECUType == ECUSetting.ControllerId.Pdm2)
        {
            args.Name = StringLookup.GetString(-766457514);
        }

        args.Connection.AddSelectionRequested(args.OnPageLoad);
    }
    /// <summary>
    /// Collects the four settings named by indices 1 to 4 with the same key that BuildCylinderLabel
    /// and AddCylinderPage2 use. One CopyBoostSettings delegate is attached to LoadingCompleted and
    /// to each of the four settings.
    /// </summary>
    private void HookCylinderSettings()
    {
        var settings = new List<ECUSetting>();
        for (int index = 1; index <= 4; index++)
        {
            settings.Add(SettingsHandler[StringLookup.GetString(-766429284) + index.ToString() + StringLookup.GetString(-766000347)]);
        }

        EventHandler handler = new EventHandler(CopyBoostSettings);
        SettingsHandler.LoadingCompleted += handler;
        foreach (ECUSetting setting in settings)
        {
            setting.SettingChanged += handler;
        }
    }
    /// <summary>
    /// Indices 1 to 4 each pick their own base string, and any other index keeps the default one.
    /// The user-entered name is appended between the two fixed lookup strings only when it is
    /// non-empty.
    /// </summary>
    private string BuildCylinderLabel(int index)
    {
        string name = StringLookup.GetString(-766034436);
        if (index == 1)
        {
            name = StringLookup.GetString(-766066637);
        }
        else if (index == 2)
        {
            name = StringLookup.GetString(-766066462);
        }
        else if (index == 3)
        {
            name = StringLookup.GetString(-766065600);
        }
        else if (index == 4)
        {
            name = StringLookup.GetString(-766066543);
        }
        if (SettingsHandler[StringLookup.GetString(-766429284) + index.ToString() + StringLookup.GetString(-766000347)].ValueString != string.Empty)
        {
            name = name + StringLookup.GetString(-765987775) + SettingsHandler[StringLookup.GetString(-766429284) + index.ToString() + StringLookup.GetString(-766000347)].ValueString + StringLookup.GetString(-766025061);
        }
        return name;
    }
    /// <summary>
    /// The numeric DataPanel arguments are 164 + index and 907 + index - 1, so index 4 gives 168
    /// and 910. Index 3 also binds a named setting to the value 1, and index 4 binds FuelSettings
    /// index 144.
    /// </summary>
    private void AddCylinderPage2(TreeNode parentNode, int index)
    {
        var context = new ItemPanelBuilder();
        context.OwnerForm = this;
        context.Index = index;
        context.Page = new DataPanel(BuildCylinderLabel(context.Index), this, StringLookup.GetString(-766453241), 164 + context.Index, 907 + context.Index - 1);
        TreeNode node = AddChildTreeNode(context.Page, parentNode);

        var builder = new SettingBinder(parentNode, node, false);
        if (context.Index == 1)
        {
            builder.BindSettingsToValues(FuelSettings, new[] { 117 });
        }
        else if (context.Index == 2)
        {
            builder.BindSettingsToValues(FuelSettings, new[] { 118 });
        }
        else if (context.Index == 3)
        {
            builder.BindSettingsToValues(FuelSettings, new[] { 119 });
            builder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766385468)], new[] { 1 });
        }
        else if (context.Index == 4)
        {
            builder.BindSettingsToValues(FuelSettings, new[] { 144 });
        }

        // OnIndexValueChanged follows the same name setting that BuildCylinderLabel reads for this
        // index.
        SettingsHandler[StringLookup.GetString(-766429284) + context.Index.ToString() + StringLookup.GetString(-766000347)].SettingChanged += context.OnIndexValueChanged;

        context.Page.AddSelectionRequested(context.OnBuildItemPanel);
    }
    private void AddPage100(TreeNode parentNode)
    {
        var context = new MenuBuilder();
        context.Owner = this;
        context.Host = new DataPanel(StringLookup.GetString(-766453197), this, StringLookup.GetString(-766453052), 100, 319);
        AddChildTreeNode(context.Host, parentNode);

        context.Host.AddSelectionRequested(context.BuildMenu);
    }
    private void AddPage33(TreeNode parentNode)
    {
        var context = new PageBuilder();
        context.Owner = this;
        context.Page = new DataPanel(StringLookup.GetString(-766428342), this, StringLookup.GetString(-766452998), 33, 320);
        AddChildTreeNode(context.Page, parentNode);

        context.Page.AddSelectionRequested(context.BuildPage);
    }
    private void AddPage171(TreeNode parentNode)
    {
        var context = new ContextMenuBuilder();
        context.OwnerForm = this;
        context.Page = new DataPanel(StringLookup.GetString(-766453097), this, StringLookup.GetString(-766453059), 171, 321);
        AddChildTreeNode(context.Page, parentNode);

        context.Page.AddSelectionRequested(context.OnBuildMenu);
    }
    /// <summary>
    /// The third DataPanel argument is empty, and the numbers 20 and 349 are passed as they are.
    /// </summary>
    private void AddPage20(TreeNode parentNode)
    {
        var context = new DialogBuilderHandler();
        context.Owner = this;
        context.Host = new DataPanel(StringLookup.GetString(-766452907), this, string.Empty, 20, 349);
        AddChildTreeNode(context.Host, parentNode);

        context.Host.AddSelectionRequested(context.BuildDialog);
    }
}
