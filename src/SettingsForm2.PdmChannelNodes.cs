/*
 * Builds child nodes of the settings tree for the Pdm1 and Pdm2 controllers, expanders,
 * exhaust-temperature inputs, slots, channels and several fixed groups, and wires setting-change
 * events to handlers. Most Add methods follow the same steps. They fill a small context object
 * with this form and their arguments, then build a DataPanel from lookup text and numbers. They
 * attach the panel under the parent with AddChildTreeNode and usually bind the new node to
 * settings through a SettingBinder. Last, they register a context method with
 * AddSelectionRequested so the page is built only when selected. The Subscribe methods attach one
 * handler to SettingsHandler.LoadingCompleted and to each collected setting's SettingChanged, so
 * it runs after a load and on every later change. The Build label methods append a setting's text
 * between two lookup strings only when that text is non-empty, and the nodes re-subscribe to the
 * same setting keys.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
    private void AddPdmChannelNode(TreeNode e, ECUSetting.ControllerId p)
    {
        ChangeSource context = new ChangeSource { Owner = this, Mode = p };
        // The page number is 255 only for Pdm1; every other controller value, not just Pdm2, gets
        // 256.
        context.Source = new DataPanel(StringLookup.GetString(-766458067), this, StringLookup.GetString(-766458057), 166, (p == ECUSetting.ControllerId.Pdm1) ? 255 : 256);
        TreeNode treeNode = AddChildTreeNode(context.Source, e);
        // Binding uses the primary settings collection at the index GetPDMIndexFromECUIndex gives
        // for p, entries 111 and 110.
        new SettingBinder(e, treeNode, false).BindSettingsToValues(PdmSettingsPrimary[ECUSetting.GetPDMIndexFromECUIndex(p)], new int[2] { 111, 110 });
        // The selection handler is registered after context.Source is assigned, because the
        // context reads that panel when BuildSettingPage runs later.
        context.Source.AddSelectionRequested(context.BuildSettingPage);
    }

    private void AddPdmSecondaryChannelNode(TreeNode e, ECUSetting.ControllerId p)
    {
        ChannelHost context = new ChannelHost { Owner = this, Target = p };
        // Secondary counterpart of the channel node: page 261 for Pdm1, 262 otherwise, and binding
        // to secondary entry 17 instead of primary entries.
        context.Page = new DataPanel(StringLookup.GetString(-766457874), this, StringLookup.GetString(-766458057), 166, (p == ECUSetting.ControllerId.Pdm1) ? 261 : 262);
        TreeNode treeNode = AddChildTreeNode(context.Page, e);
        new SettingBinder(e, treeNode, false).BindSettingsToValues(PdmSettingsSecondary[ECUSetting.GetPDMIndexFromECUIndex(p)], new int[1] { 17 });
        context.Page.AddSelectionRequested(context.OnClick);
    }

    private void AddPdmFlagNode(TreeNode e, ECUSetting.ControllerId p)
    {
        ButtonGroupBuilder context = new ButtonGroupBuilder { Owner = this, Mode = p };
        // Page 263 for Pdm1 and 264 otherwise; the node is then bound to primary entries 131 and
        // 134.
        context.Device = new DataPanel(StringLookup.GetString(-766457976), this, StringLookup.GetString(-766457960), 166, (p == ECUSetting.ControllerId.Pdm1) ? 263 : 264);
        TreeNode treeNode = AddChildTreeNode(context.Device, e);
        new SettingBinder(e, treeNode, false).BindSettingsToValues(PdmSettingsPrimary[ECUSetting.GetPDMIndexFromECUIndex(p)], new int[2] { 131, 134 });
        context.Device.AddSelectionRequested(context.HandleButtonGroupLoad);
    }

    private void AddPdmSecondaryFlagNode(TreeNode e, ECUSetting.ControllerId p)
    {
        PdmSecondaryFlagContext context = new PdmSecondaryFlagContext { Owner = this, Category = p };
        // Page 265 for Pdm1 and 266 otherwise, bound to secondary entry 16.
        context.Container = new DataPanel(StringLookup.GetString(-766360627), this, StringLookup.GetString(-766457947), 166, (p == ECUSetting.ControllerId.Pdm1) ? 265 : 266);
        TreeNode treeNode = AddChildTreeNode(context.Container, e);
        new SettingBinder(e, treeNode, false).BindSettingsToValues(PdmSettingsSecondary[ECUSetting.GetPDMIndexFromECUIndex(p)], new int[1] { 16 });
        context.Container.AddSelectionRequested(context.OpenValueEditor);
    }

    private void AddBasicSettingNode(TreeNode e)
    {
        BasicSettingContext context = new BasicSettingContext { Owner = this };
        // Unlike the per-controller nodes, this one has a fixed page number 379 and binds a single
        // named setting to the value list {1}.
        context.Panel = new DataPanel(StringLookup.GetString(-766457763), this, StringLookup.GetString(-766457733), 166, 379);
        TreeNode treeNode = AddChildTreeNode(context.Panel, e);
        new SettingBinder(e, treeNode, false).BindSettingToValues(SettingsHandler[StringLookup.GetString(-766119869)], new int[1] { 1 });
        context.Panel.AddSelectionRequested(context.OpenPage);
    }

    /// <summary>
    /// p is 1-based: it is formatted into the label and into the bound setting's key, and it
    /// offsets the page number from 883.
    /// </summary>
    private void AddExpanderNode(TreeNode e, int p)
    {
        ChannelContext6 context = new ChannelContext6 { Host = this, ChannelIndex = p };
        // Page number is 883 + p - 1, so p = 1 gives 883 and p = 4 gives 886.
        context.ParentHost = new DataPanel(string.Format(StringLookup.GetString(-766457838), p), this, StringLookup.GetString(-766457805), 166, 883 + p - 1);
        TreeNode treeNode = AddChildTreeNode(context.ParentHost, e);
        new SettingBinder(e, treeNode, false).BindSettingToValues(SettingsHandler[string.Format(StringLookup.GetString(-766482631), p)], new int[1] { 1 });
        // This default is what remains when p is outside 1 to 4, since none of the branches below
        // match then.
        context.Channel = ECUSetting.ControllerId.EXP1;
        if (p == 1)
        {
            context.Channel = ECUSetting.ControllerId.EXP1;
        }
        else if (p == 2)
        {
            context.Channel = ECUSetting.ControllerId.EXP2;
        }
        else if (p == 3)
        {
            context.Channel = ECUSetting.ControllerId.EXP3;
        }
        else if (p == 4)
        {
            context.Channel = ECUSetting.ControllerId.EXP4;
        }

        // Channel must be settled before this registration, because BuildChannelPage reads it from
        // the context when the node is selected.
        context.ParentHost.AddSelectionRequested(context.BuildChannelPage);
    }

    private void AddExhaustTempNode(TreeNode e, int p)
    {
        ConnectMenuScope context = new ConnectMenuScope { Owner = this };
        // Page number is 895 + p - 1, so p = 1 gives 895 and p = 2 gives 896. No SettingBinder is
        // created here and the returned node is not kept.
        context.Connection = new DataPanel(string.Format(StringLookup.GetString(-766457619), p), this, StringLookup.GetString(-766457805), 166, 895 + p - 1);
        AddChildTreeNode(context.Connection, e);
        // Any p other than 1 or 2 keeps Egt1.
        context.ChannelType = ECUSetting.ControllerId.Egt1;
        if (p == 1)
        {
            context.ChannelType = ECUSetting.ControllerId.Egt1;
        }
        else if (p == 2)
        {
            context.ChannelType = ECUSetting.ControllerId.Egt2;
        }

        context.Connection.AddSelectionRequested(context.BuildConnectPanel);
    }

    /// <summary>
    /// Returns a count for a code: 4, 6, 8, 12 and 15 map to themselves; 16, 17 and 19 map to 15;
    /// 18 maps to 12; any other code, such as 5, gives 0.
    /// </summary>
    public static int ConvertCodeToBitCount(int e)
    {
        switch (e)
        {
            case 4:
                return 4;
            case 15:
                return 15;
            case 16:
                return 15;
            case 17:
                return 15;
            case 18:
                return 12;
            case 19:
                return 15;
            case 6:
                return 6;
            case 8:
                return 8;
            case 12:
                return 12;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Companion to ConvertCodeToBitCount for the two codes it treats specially: 18 gives 4, 19
    /// gives 2, and every other code gives 0.
    /// </summary>
    public static int GetRecordTypeCode(int e)
    {
        switch (e)
        {
            case 18:
                return 4;
            case 19:
                return 2;
            default:
                return 0;
        }
    }

    private void AddAuxSettingNode(TreeNode e)
    {
        AuxSettingContext context = new AuxSettingContext { Owner = this };
        // Page 380 with the same -766457688 setting that AddIndexedPdmNode binds, here to the
        // values {1, 2}.
        context.Panel = new DataPanel(StringLookup.GetString(-766358383), this, StringLookup.GetString(-766457720), 166, 380);
        TreeNode treeNode = AddChildTreeNode(context.Panel, e);
        new SettingBinder(e, treeNode, false).BindSettingToValues(SettingsHandler[StringLookup.GetString(-766457688)], new int[2] { 1, 2 });
        context.Panel.AddSelectionRequested(context.BuildDashboard);
    }

    /// <summary>
    /// Creates one indexed node for controller p and group t, and returns the new node. The page
    /// number, key prefix and label all depend on p, and the binding depends on t.
    /// </summary>
    private TreeNode AddIndexedPdmNode(TreeNode e, ECUSetting.ControllerId p, int t)
    {
        IndexedPdmContext context = new IndexedPdmContext { Index = t, Model = p, Owner = this };
        // Page bases sit 21 apart per controller: 595/616 for other controllers, 637/658 for Pdm1,
        // 679/700 for Pdm2; t = 1 takes the first, any other t the second, so Pdm2 with t = 2
        // gives 700.
        int pdmStart = (t == 1) ? 595 : 616;
        if (p == ECUSetting.ControllerId.Pdm1)
        {
            pdmStart = (t == 1) ? 637 : 658;
        }
        else if (p == ECUSetting.ControllerId.Pdm2)
        {
            pdmStart = (t == 1) ? 679 : 700;
        }

        if (p == ECUSetting.ControllerId.Pdm1)
        {
            context.KeyPrefix = StringLookup.GetString(-766096435);
        }
        else if (p == ECUSetting.ControllerId.Pdm2)
        {
            context.KeyPrefix = StringLookup.GetString(-766096424);
        }
        else
        {
            context.KeyPrefix = StringLookup.GetString(-766457666);
        }

        // The label embeds t between two lookup strings and then, for Pdm1 or Pdm2 only, gets a
        // controller-specific prefix.
        string text = StringLookup.GetString(-766457524) + t + StringLookup.GetString(-766356495);
        if (p == ECUSetting.ControllerId.Pdm1)
        {
            text = StringLookup.GetString(-766457510) + text;
        }
        else if (p == ECUSetting.ControllerId.Pdm2)
        {
            text = StringLookup.GetString(-766457514) + text;
        }

        context.Context = new DataPanel(text, this, StringLookup.GetString(-766457502), 166, pdmStart);
        TreeNode node = AddChildTreeNode(context.Context, e);
        // t = 2 makes the node depend on value 2 alone, while t = 1 and any other t bind to both 1
        // and 2.
        if (t == 2)
        {
            new SettingBinder(e, node, false).BindSettingToValues(SettingsHandler[StringLookup.GetString(-766457688)], new int[1] { 2 });
        }
        else
        {
            new SettingBinder(e, node, false).BindSettingToValues(SettingsHandler[StringLookup.GetString(-766457688)], new int[2] { 1, 2 });
        }

        context.Context.AddSelectionRequested(context.OnOpenPage);
        return node;
    }

    /// <summary>
    /// Builds the display text used as the DataPanel label in AddFilteredIndexedNode: a lookup
    /// string plus e, prefixed for Pdm1 or Pdm2. The text gets the bracketed value of the setting
    /// keyed by p and e when that value is non-empty.
    /// </summary>
    private string BuildPdmSettingKey(int e, int p, ECUSetting.ControllerId t)
    {
        string text = StringLookup.GetString(-766356509) + e;
        if (t == ECUSetting.ControllerId.Pdm1)
        {
            text = StringLookup.GetString(-766457510) + text;
        }

        if (t == ECUSetting.ControllerId.Pdm2)
        {
            text = StringLookup.GetString(-766457514) + text;
        }

        // This is the same setting key that AddFilteredIndexedNode subscribes SendOutput to, so
        // the label's value part and that handler follow one setting.
        if (SettingsHandler[StringLookup.GetString(-766356981) + p + StringLookup.GetString(-766034436) + e + StringLookup.GetString(-766299592)].ValueString != string.Empty)
        {
            text = text + StringLookup.GetString(-765987775) + SettingsHandler[StringLookup.GetString(-766356981) + p + StringLookup.GetString(-766034436) + e + StringLookup.GetString(-766299592)].ValueString +
                StringLookup.GetString(-766025061);
        }

        // Only group 2 gets this extra lookup string at the end; group 1 and any other p do not.
        if (p == 2)
        {
            text += StringLookup.GetString(-766034436);
        }

        return text;
    }

    /// <summary>
    /// q selects the group block and t the position inside it, while p selects the controller's
    /// block of page numbers and key prefixes.
    /// </summary>
    private void AddFilteredIndexedNode(TreeNode e, ECUSetting.ControllerId p, int t, int q)
    {
        ChannelSource context = new ChannelSource { Owner = this, PageId = q, Mode = p, Index = t };
        // Same base table as AddIndexedPdmNode, but here indexed by q; the page is the base plus
        // t, so Pdm1, q = 1, t = 3 gives 637 + 3 = 640.
        int pdmStart = (q == 1) ? 595 : 616;
        if (p == ECUSetting.ControllerId.Pdm1)
        {
            pdmStart = (q == 1) ? 637 : 658;
        }
        else if (p == ECUSetting.ControllerId.Pdm2)
        {
            pdmStart = (q == 1) ? 679 : 700;
        }

        // The prefix embeds q between controller-specific and separator lookup strings, so each
        // group of each controller reads its own settings.
        if (p == ECUSetting.ControllerId.Pdm1)
        {
            context.KeyPrefix = StringLookup.GetString(-766457572) + q + StringLookup.GetString(-766034436);
        }
        else if (p == ECUSetting.ControllerId.Pdm2)
        {
            context.KeyPrefix = StringLookup.GetString(-766457553) + q + StringLookup.GetString(-766034436);
        }
        else
        {
            context.KeyPrefix = StringLookup.GetString(-766457550) + q + StringLookup.GetString(-766034436);
        }

        context.Device = new DataPanel(BuildPdmSettingKey(t, q, p), this, StringLookup.GetString(-766457502), 166, pdmStart + t);
        TreeNode node = AddChildTreeNode(context.Device, e);
        // Instead of a fixed value list, visibility of the binding is decided by the context's
        // IsAboveThreshold predicate over the setting at KeyPrefix plus a suffix.
        new SettingBinder(e, node, false).BindSettingToPredicate(SettingsHandler[context.KeyPrefix + StringLookup.GetString(-766356527)], new Func<ECUSetting, bool>(context.IsAboveThreshold));
        // Subscribes to the per-channel setting whose value BuildPdmSettingKey shows in the label.
        SettingsHandler[StringLookup.GetString(-766356981) + q + StringLookup.GetString(-766034436) + t + StringLookup.GetString(-766299592)].SettingChanged += context.SendOutput;
        context.Device.AddSelectionRequested(context.HandleLoad);
    }

    /// <summary>
    /// Same construction as BuildPdmSettingKey but with different lookup strings for the base text
    /// and the setting key; its key matches the one AddReplacedSettingNode subscribes to.
    /// </summary>
    private string BuildAltSettingKey(int e, int p, ECUSetting.ControllerId t)
    {
        string text = StringLookup.GetString(-766354691) + e;
        if (t == ECUSetting.ControllerId.Pdm1)
        {
            text = StringLookup.GetString(-766457510) + text;
        }

        if (t == ECUSetting.ControllerId.Pdm2)
        {
            text = StringLookup.GetString(-766457514) + text;
        }

        if (SettingsHandler[StringLookup.GetString(-766354804) + p + StringLookup.GetString(-766034436) + e + StringLookup.GetString(-766299592)].ValueString != string.Empty)
        {
            text = text + StringLookup.GetString(-765987775) + SettingsHandler[StringLookup.GetString(-766354804) + p + StringLookup.GetString(-766034436) + e + StringLookup.GetString(-766299592)].ValueString +
                StringLookup.GetString(-766025061);
        }

        if (p == 2)
        {
            text += StringLookup.GetString(-766034436);
        }

        return text;
    }

    /// <summary>
    /// Mirrors AddFilteredIndexedNode with the alternate label and setting keys, and with page
    /// numbers shifted up by 15 within each block.
    /// </summary>
    private void AddReplacedSettingNode(TreeNode e, ECUSetting.ControllerId p, int t, int q)
    {
        ChannelRowBuilder3 context = new ChannelRowBuilder3 { Form = this, GroupNumber = q, SettingDescriptor = p, ChannelNumber = t };
        int pdmStart = (q == 1) ? 595 : 616;
        if (p == ECUSetting.ControllerId.Pdm1)
        {
            pdmStart = (q == 1) ? 637 : 658;
        }
        else if (p == ECUSetting.ControllerId.Pdm2)
        {
            pdmStart = (q == 1) ? 679 : 700;
        }

        // The +15 shift means Pdm2, q = 2, t = 1 gives 700 + 15 + 1 = 716 instead of 701.
        pdmStart = pdmStart + 15;
        if (p == ECUSetting.ControllerId.Pdm1)
        {
            context.SettingPrefix = StringLookup.GetString(-766457572) + q + StringLookup.GetString(-766034436);
        }
        else if (p == ECUSetting.ControllerId.Pdm2)
        {
            context.SettingPrefix = StringLookup.GetString(-766457553) + q + StringLookup.GetString(-766034436);
        }
        else
        {
            context.SettingPrefix = StringLookup.GetString(-766457550) + q + StringLookup.GetString(-766034436);
        }

        // String.Replace swaps every occurrence of the first lookup string; if it does not occur,
        // KeyPrefix ends up equal to SettingPrefix.
        context.KeyPrefix = context.SettingPrefix.Replace(StringLookup.GetString(-766457524), StringLookup.GetString(-766457384));
        context.ParentPanel = new DataPanel(BuildAltSettingKey(t, q, p), this, StringLookup.GetString(-766457502), 166, pdmStart + t);
        TreeNode node = AddChildTreeNode(context.ParentPanel, e);
        // The predicate binding uses SettingPrefix, not the derived KeyPrefix.
        new SettingBinder(e, node, false).BindSettingToPredicate(SettingsHandler[context.SettingPrefix + StringLookup.GetString(-766356527)], new Func<ECUSetting, bool>(context.MatchesSetting));
        SettingsHandler[StringLookup.GetString(-766354804) + q + StringLookup.GetString(-766034436) + t + StringLookup.GetString(-766299592)].SettingChanged += context.NotifyValueChanged;
        context.ParentPanel.AddSelectionRequested(context.ShowChannelDialog);
    }

    private void AddFilterNode(TreeNode e)
    {
        ChannelGridBuilder context = new ChannelGridBuilder { Owner = this };
        context.Panel = new DataPanel(StringLookup.GetString(-766457362), this, StringLookup.GetString(-766457356), 166, 381);
        TreeNode treeNode = AddChildTreeNode(context.Panel, e);
        // Binds against the Map6 subset from LookupTables rather than a literal value array; page
        // 381.
        new SettingBinder(e, treeNode, false).BindSettingToValueList(SettingsHandler[StringLookup.GetString(-766120687)], LookupTables.SignalIds.SignalSubsets.Map6);
        context.Panel.AddSelectionRequested(context.BuildChannelGrid);
    }

    private void AddListNode(TreeNode e)
    {
        ListContext context = new ListContext { Owner = this };
        // Unlike its neighbours this panel gets an empty second string and 37 instead of 166; page
        // 382, bound to BoostSettings entries 81 and 82.
        context.Panel = new DataPanel(StringLookup.GetString(-766457430), this, string.Empty, 37, 382);
        TreeNode treeNode = AddChildTreeNode(context.Panel, e);
        new SettingBinder(e, treeNode, false).BindSettingsToValues(BoostSettings, new int[2] { 81, 82 });
        context.Panel.AddSelectionRequested(context.OpenPage);
    }

    /// <summary>
    /// Watches the six slot settings keyed 1 to 6, the same keys that BuildSlotLabel and
    /// AddSlotNode use. CopyCurveSettings runs after a load and whenever any of them changes.
    /// Adding a delegate twice makes it fire twice, so a second call would double every run.
    /// </summary>
    private void SubscribeSlotSettings()
    {
        List<ECUSetting> list = new List<ECUSetting>();
        for (int i = 1; i <= 6; i++)
        {
            list.Add(SettingsHandler[StringLookup.GetString(-766369782) + i + StringLookup.GetString(-766000347)]);
        }

        EventHandler val = CopyCurveSettings;
        SettingsHandler.LoadingCompleted += val;
        foreach (ECUSetting item in list)
        {
            item.SettingChanged += val;
        }
    }

    /// <summary>
    /// e is the 1-based slot number; the slot's setting text is appended only when non-empty.
    /// </summary>
    private string BuildSlotLabel(int e)
    {
        string text = StringLookup.GetString(-766369669) + e;
        if (SettingsHandler[StringLookup.GetString(-766369782) + e + StringLookup.GetString(-766000347)].ValueString != string.Empty)
        {
            text = text + StringLookup.GetString(-765987775) + SettingsHandler[StringLookup.GetString(-766369782) + e + StringLookup.GetString(-766000347)].ValueString + StringLookup.GetString(-766025061);
        }

        return text;
    }

    /// <summary>
    /// p is 0-based and Index is p + 1, so p = 2 gives label number 3, panel numbers 40 and 899,
    /// and BoostSettings entries 142, 143 and 141.
    /// </summary>
    private void AddSlotNode(TreeNode e, int p)
    {
        ItemRowBuilder context = new ItemRowBuilder { Host = this, Index = p + 1 };
        context.Page = new DataPanel(BuildSlotLabel(context.Index), this, StringLookup.GetString(-766485845), 38 + p, 897 + p);
        TreeNode node = AddChildTreeNode(context.Page, e);
        SettingBinder binder = new SettingBinder(e, node, false);
        // Only p from 0 to 5 gets a binding; any other p leaves the node unbound.
        switch (p)
        {
            case 0:
                binder.BindSettingsToValues(BoostSettings, new int[3] { 36, 37, 35 });
                break;
            case 1:
                binder.BindSettingsToValues(BoostSettings, new int[3] { 39, 40, 38 });
                break;
            case 2:
                binder.BindSettingsToValues(BoostSettings, new int[3] { 142, 143, 141 });
                break;
            case 3:
                binder.BindSettingsToValues(BoostSettings, new int[3] { 145, 146, 144 });
                break;
            case 4:
                binder.BindSettingsToValues(BoostSettings, new int[3] { 148, 149, 147 });
                break;
            case 5:
                binder.BindSettingsToValues(BoostSettings, new int[3] { 151, 152, 150 });
                break;
        }

        // The same key BuildSlotLabel reads, so UpdateValue hears each change to the value shown
        // in the label.
        SettingsHandler[StringLookup.GetString(-766369782) + context.Index + StringLookup.GetString(-766000347)].SettingChanged += context.UpdateValue;
        context.Page.AddSelectionRequested(context.BuildRow);
    }

    /// <summary>
    /// Per-controller version of the slot subscription: the two-argument indexer reads the six
    /// settings for controller p. A fresh AvailabilityBroadcaster is created on each call, so each
    /// call adds its own handler.
    /// </summary>
    private void SubscribeChannelSettings(ECUSetting.ControllerId p)
    {
        AvailabilityBroadcaster context = new AvailabilityBroadcaster { Host = this, Channel = p };
        List<ECUSetting> list = new List<ECUSetting>();
        for (int i = 1; i <= 6; i++)
        {
            list.Add(SettingsHandler[StringLookup.GetString(-766369465) + i + StringLookup.GetString(-766000347), p]);
        }

        EventHandler val = context.BroadcastAvailability;
        SettingsHandler.LoadingCompleted += val;
        foreach (ECUSetting item in list)
        {
            item.SettingChanged += val;
        }
    }

    /// <summary>
    /// Like BuildSlotLabel, but the value is read from controller p's copy of the setting.
    /// </summary>
    private string BuildLabelWithValue(int e, ECUSetting.ControllerId p)
    {
        string text = StringLookup.GetString(-766457411) + e;
        if (SettingsHandler[StringLookup.GetString(-766369465) + e + StringLookup.GetString(-766000347), p].ValueString != string.Empty)
        {
            text = text + StringLookup.GetString(-765987775) + SettingsHandler[StringLookup.GetString(-766369465) + e + StringLookup.GetString(-766000347), p].ValueString + StringLookup.GetString(-766025061);
        }

        return text;
    }

    /// <summary>
    /// t is 0-based; Pdm1 uses pages 572 + t and every other controller 584 + t.
    /// </summary>
    private void AddPdmLabelNode(TreeNode e, ECUSetting.ControllerId p, int t)
    {
        PdmLabelContext context = new PdmLabelContext { Host = this, Target = p, Index = t + 1 };
        int pdmStart = ((p == ECUSetting.ControllerId.Pdm1) ? 572 : 584);
        context.Settings = new DataPanel(BuildLabelWithValue(context.Index, p), this, StringLookup.GetString(-766485845), 38 + t, pdmStart + t);
        TreeNode node = AddChildTreeNode(context.Settings, e);
        // Three entries per item from three blocks spaced six apart: t = 5 gives 155, 161 and 167.
        // For t from 0 to 5 the blocks do not overlap; t = 6 would reach 156, the start of the
        // second block.
        new SettingBinder(e, node, false).BindSettingsToValues(PdmSettingsPrimary[ECUSetting.GetPDMIndexFromECUIndex(p)], new int[3] { 150 + t, 156 + t, 162 + t });
        // Listens to the same controller-specific setting BuildLabelWithValue displays.
        SettingsHandler[StringLookup.GetString(-766369465) + context.Index + StringLookup.GetString(-766000347), p].SettingChanged += context.ApplyValue;
        context.Settings.AddSelectionRequested(context.BuildItemPanel);
    }

    private void AddNumberedNode(TreeNode e, int p)
    {
        NumberedContext context = new NumberedContext { Owner = this, Index = p + 1 };
        // Page numbers 355 + p sit just below the 357 + p of AddIndexedItemNode; only p = 0 and 1
        // get a binding below (entries 113 and 114).
        context.Page = new DataPanel(StringLookup.GetString(-766369430) + context.Index, this, string.Empty, 40 + p, 355 + p);
        TreeNode node = AddChildTreeNode(context.Page, e);
        SettingBinder binder = new SettingBinder(e, node, false);
        switch (p)
        {
            case 0:
                binder.BindSettingsToValues(BoostSettings, new int[1] { 113 });
                break;
            case 1:
                binder.BindSettingsToValues(BoostSettings, new int[1] { 114 });
                break;
        }

        context.Page.AddSelectionRequested(context.BuildRow);
    }

    /// <summary>
    /// Copies one setting's text into two realtime items and queues an availability update whenever
    /// that setting changes or a load completes. It then has both items' availability follow
    /// BoostSettings entry 207.
    /// </summary>
    private void SubscribeAvailabilityUpdates()
    {
        List<ECUSetting> list = new List<ECUSetting>();
        list.Add(SettingsHandler[StringLookup.GetString(-766369362)]);
        EventHandler eH = delegate
        {
            // While SettingsHandler is loading, individual change events are ignored here, so a
            // load does not push a burst of updates.
            if (SettingsHandler.IsLoading)
            {
                return;
            }

            RealtimeData[StringLookup.GetString(-766457280)].SetTextValue(SettingsHandler[StringLookup.GetString(-766369362)].ValueString);
            RealtimeData[StringLookup.GetString(-766457257)].SetTextValue(SettingsHandler[StringLookup.GetString(-766369362)].ValueString);
            // The event is queued only after both text values are set, so the update carries both
            // new values.
            RealtimeData.QueSendItemAvailabilityUpdateEvent();
        };
        SettingsHandler.LoadingCompleted += eH;
        foreach (ECUSetting item in list)
        {
            item.SettingChanged += eH;
        }

        // Both trackers use the resolution of their own realtime item and watch entry 207, the
        // entry AddAvailabilityNode binds its node to.
        new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766457280)].GetResolution()).Track(BoostSettings, new int[1] { 207 });
        new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766457257)].GetResolution()).Track(BoostSettings, new int[1] { 207 });
    }

    private void AddAvailabilityNode(TreeNode e)
    {
        AvailabilityContext context = new AvailabilityContext { Owner = this };
        context.SourceContext = new DataPanel(StringLookup.GetString(-766369395), this, StringLookup.GetString(-766457231), 40, 359);
        TreeNode treeNode = AddChildTreeNode(context.SourceContext, e);
        new SettingBinder(e, treeNode, false).BindSettingsToValues(BoostSettings, new int[1] { 207 });
        // Subscriptions happen as part of node creation, so calling AddAvailabilityNode more than
        // once would register the handler and trackers again.
        SubscribeAvailabilityUpdates();
        context.SourceContext.AddSelectionRequested(context.OnOpenDialog);
    }

    /// <summary>
    /// Collects eight named settings, runs CopyConfigSettings after a load and on each change, and
    /// sets up eight trackers. Four trackers watch BoostSettings entry 131 and four watch entry
    /// 132, in alternating pairs.
    /// </summary>
    private void SubscribeFlagSettings()
    {
        List<ECUSetting> list = new List<ECUSetting>();
        list.Add(SettingsHandler[StringLookup.GetString(-766457291)]);
        list.Add(SettingsHandler[StringLookup.GetString(-766457122)]);
        list.Add(SettingsHandler[StringLookup.GetString(-766457113)]);
        list.Add(SettingsHandler[StringLookup.GetString(-766457216)]);
        list.Add(SettingsHandler[StringLookup.GetString(-766457175)]);
        list.Add(SettingsHandler[StringLookup.GetString(-766457166)]);
        list.Add(SettingsHandler[StringLookup.GetString(-766456997)]);
        list.Add(SettingsHandler[StringLookup.GetString(-766456988)]);
        EventHandler eH = CopyConfigSettings;
        SettingsHandler.LoadingCompleted += eH;
        foreach (ECUSetting item in list)
        {
            item.SettingChanged += eH;
        }

        // Entries 131 and 132 are the same ones AddIndexedItemNode binds for p = 0 and p = 1.
        new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766457075)].GetResolution()).Track(BoostSettings, new int[1] { 131 });
        new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766457071)].GetResolution()).Track(BoostSettings, new int[1] { 131 });
        new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766457051)].GetResolution()).Track(BoostSettings, new int[1] { 132 });
        new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766456887)].GetResolution()).Track(BoostSettings, new int[1] { 132 });
        new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766456867)].GetResolution()).Track(BoostSettings, new int[1] { 131 });
        new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766456862)].GetResolution()).Track(BoostSettings, new int[1] { 131 });
        new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766456841)].GetResolution()).Track(BoostSettings, new int[1] { 132 });
        new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766456932)].GetResolution()).Track(BoostSettings, new int[1] { 132 });
    }

    private void AddIndexedItemNode(TreeNode e, int p)
    {
        IndexedItemContext context = new IndexedItemContext { Owner = this, Index = p + 1 };
        // p = 1 gives label number 2 and panel numbers 41 and 358.
        context.Panel = new DataPanel(StringLookup.GetString(-766369208) + context.Index, this, StringLookup.GetString(-766456927), 40 + p, 357 + p);
        TreeNode treeNode = AddChildTreeNode(context.Panel, e);
        SettingBinder binder = new SettingBinder(e, treeNode, false);
        switch (p)
        {
            case 0:
                binder.BindSettingsToValues(BoostSettings, new int[1] { 131 });
                break;
            case 1:
                binder.BindSettingsToValues(BoostSettings, new int[1] { 132 });
                break;
        }

        context.Panel.AddSelectionRequested(context.OnRowBuilt);
    }

    private void AddGroupNode(TreeNode e, int p)
    {
        GroupContext2 context = new GroupContext2 { OwnerForm = this, Index = p + 1 };
        // Every group shares page number 292 whatever p is; only p = 0 gets a binding below (entry
        // 139).
        context.PageHost = new DataPanel(StringLookup.GetString(-766456617) + context.Index, this, StringLookup.GetString(-766456591), 40 + p, 292);
        TreeNode treeNode = AddChildTreeNode(context.PageHost, e);
        SettingBinder binder = new SettingBinder(e, treeNode, false);
        switch (p)
        {
            case 0:
                binder.BindSettingsToValues(BoostSettings, new int[1] { 139 });
                break;
        }

        idt();
        context.PageHost.AddSelectionRequested(context.BuildLimitPage);
    }

    /// <summary>
    /// Subscribes CopyMapSettings to 180 settings: 36 channels with three suffixed keys each (108),
    /// plus 12 numbered items under two prefixes with the same three suffixes (72). All numbers are
    /// 1-based.
    /// </summary>
    private void SubscribeAllChannelSettings()
    {
        List<ECUSetting> list = new List<ECUSetting>();
        for (int e = 0; e < 36; e++)
        {
            int num = e + 1;
            string text = StringLookup.GetString(-766367955);
            // These unprefixed keys are the ones BuildChannelLabel and AddChannelNode read for
            // controllers other than Pdm1 and Pdm2, whose prefix is empty.
            list.Add(SettingsHandler[text + num + StringLookup.GetString(-766000347)]);
            list.Add(SettingsHandler[text + num + StringLookup.GetString(-766366137)]);
            list.Add(SettingsHandler[text + num + StringLookup.GetString(-766299450)]);
        }

        for (int e = 0; e < 12; e++)
        {
            int num = e + 1;
            string text = StringLookup.GetString(-766456684);
            list.Add(SettingsHandler[text + num + StringLookup.GetString(-766000347)]);
            list.Add(SettingsHandler[text + num + StringLookup.GetString(-766366137)]);
            list.Add(SettingsHandler[text + num + StringLookup.GetString(-766299450)]);
            text = StringLookup.GetString(-766456647);
            list.Add(SettingsHandler[text + num + StringLookup.GetString(-766000347)]);
            list.Add(SettingsHandler[text + num + StringLookup.GetString(-766366137)]);
            list.Add(SettingsHandler[text + num + StringLookup.GetString(-766299450)]);
        }

        EventHandler eu = CopyMapSettings;
        SettingsHandler.LoadingCompleted += eu;
        foreach (ECUSetting item in list)
        {
            item.SettingChanged += eu;
        }
    }

    /// <summary>
    /// The prefix is empty unless p is Pdm1 or Pdm2, so other controllers read the unprefixed
    /// channel setting; the base text is chosen from three lookup strings by controller.
    /// </summary>
    private string BuildChannelLabel(int e, ECUSetting.ControllerId p)
    {
        string text = string.Empty;
        string text2 = string.Empty;
        if (p == ECUSetting.ControllerId.Pdm1)
        {
            text2 = StringLookup.GetString(-766457510);
        }

        if (p == ECUSetting.ControllerId.Pdm2)
        {
            text2 = StringLookup.GetString(-766457514);
        }

        // Pdm1 and Pdm2 each have their own base string; every other controller falls through to
        // the third.
        text = ((p == ECUSetting.ControllerId.Pdm1) ? (StringLookup.GetString(-766456498) + e) : ((p != ECUSetting.ControllerId.Pdm2) ? (StringLookup.GetString(-766368096) + e) : (StringLookup.GetString(-766456470) + e)));
        if (SettingsHandler[text2 + StringLookup.GetString(-766367955) + e + StringLookup.GetString(-766000347)].ValueString != string.Empty)
        {
            text = text + StringLookup.GetString(-765987775) + SettingsHandler[text2 + StringLookup.GetString(-766367955) + e + StringLookup.GetString(-766000347)].ValueString + StringLookup.GetString(-766025061);
        }

        return text;
    }

    /// <summary>
    /// t is 0-based; the page number is a controller base plus t: 475 by default, 515 for Pdm1, 535
    /// for Pdm2, so Pdm2 with t = 4 gives 539. No SettingBinder is created for this node.
    /// </summary>
    private void AddChannelNode(TreeNode e, ECUSetting.ControllerId p, int t)
    {
        ChannelContext7 context = new ChannelContext7 { Owner = this, Mode = p, Index = t + 1 };
        int num = 475;
        if (p == ECUSetting.ControllerId.Pdm1)
        {
            num = 515;
        }
        else if (p == ECUSetting.ControllerId.Pdm2)
        {
            num = 535;
        }

        context.Page = new DataPanel(BuildChannelLabel(context.Index, p), this, StringLookup.GetString(-766456458), 42, num + t);
        AddChildTreeNode(context.Page, e);
        // Prefix is built with the same rules as text2 in BuildChannelLabel, so ApplySetting
        // listens to exactly the setting whose value the label shows.
        context.Prefix = string.Empty;

        if (p == ECUSetting.ControllerId.Pdm1)
        {
            context.Prefix = StringLookup.GetString(-766457510);
        }

        if (p == ECUSetting.ControllerId.Pdm2)
        {
            context.Prefix = StringLookup.GetString(-766457514);
        }

        SettingsHandler[context.Prefix + StringLookup.GetString(-766367955) + context.Index + StringLookup.GetString(-766000347)].SettingChanged += new EventHandler(context.ApplySetting);
        context.Page.AddSelectionRequested(context.BuildPage);
    }

    /// <summary>
    /// Static helper that only touches the combo box passed in. It sets default value 0, which
    /// matches the value of the second item, and adds four items with values 101, 0, 102 and 103
    /// and no ParameterSlot.
    /// </summary>
    private static void ConfigureStreamFields(SettingComboBox2 e)
    {
        e.SetDefaultValue(0);
        e.AddItem(StringLookup.GetString(-766456560), 101, (ParameterSlot)null);
        e.AddItem(StringLookup.GetString(-766456518), 0, (ParameterSlot)null);
        e.AddItem(StringLookup.GetString(-766456360), 102, (ParameterSlot)null);
        e.AddItem(StringLookup.GetString(-766456345), 103, (ParameterSlot)null);
    }
}
