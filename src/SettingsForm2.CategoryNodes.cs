public sealed partial class SettingsForm2 : System.Windows.Forms.Form
{
    /// <summary>
    /// Builds a small button next to `control` and puts it on `panel`. A ButtonContext holds the
    /// anchor control, this form, the layout and the id, and every event handler wired here runs
    /// against that context. Clicking the button calls context.SetNameFromText. Each time the
    /// layout raises its changed event, context.PositionPopup runs, so the button's position is
    /// handled there rather than here.
    /// </summary>
    private void AddControlButton(System.Windows.Forms.Control control, DataPanel panel, SettingsLayout layout, int id)
    {
        // The context outlives this call because the button's Click handler and the layout's
        // changed handler are bound to its methods.
        SettingsForm2.ButtonContext context = new SettingsForm2.ButtonContext();
        context.Anchor = control;
        context.Owner = this;
        context.Layout = layout;
        context.Id = id;
        // The button stays hidden while it is sized and wired, and is shown only after it has been
        // added to the panel.
        context.Popup = new AutoSizeButton();
        context.Popup.Visible = false;
        context.Popup.BackColor = System.Drawing.Color.Transparent;
        context.Popup.Text = StringLookup.GetString(-766013323);
        context.Popup.Width = 80;
        context.Popup.Height = 22;
        // Both the button and the anchor get a boxed int 0 as Tag. Handlers that cast Tag back to
        // int depend on it being set before any event fires.
        context.Popup.Tag = (object)0;
        // SetNameFromText runs on the context, so it reaches the anchor, layout and id captured
        // above rather than anything passed in at click time.
        context.Popup.Click += new System.EventHandler(context.SetNameFromText);
        context.Anchor.Tag = (object)0;
        // This compares the exact runtime type, so a subclass of SettingComboBox2 does not match
        // and gets no source-setting handler.
        if (context.Anchor.GetType() == typeof(SettingComboBox2))
        {
            SettingsForm2.SectionHolder holder = new SettingsForm2.SectionHolder();
            holder.Host = context;
            holder.SourceSetting = context.Anchor as SettingComboBox2;
            // The SectionHolder is kept alive only by this subscription. Each change of the combo
            // box's underlying setting calls OnSourceChanged with the context reachable through
            // Host.
            holder.SourceSetting.GetSetting().SettingChanged += new System.EventHandler(holder.OnSourceChanged);
        }
        // The button must be in the panel's Controls before it is shown, otherwise it has no
        // parent to draw in.
        panel.Controls.Add((System.Windows.Forms.Control)context.Popup);
        context.Popup.Visible = true;
        // This handler is registered last, after the button exists and is parented, so
        // PositionPopup always finds a populated context.
        context.Layout.AddChangedHandler((System.EventHandler)context.PositionPopup);
    }

    /// <summary>
    /// Appends the index in decimal to a looked-up base name and returns CanOpenFile's answer
    /// unchanged. For index 3 the probed name is the base string followed by "3".
    /// </summary>
    private bool IsSettingPresent(int index)
    {
        bool present = this.CanOpenFile(StringLookup.GetString(-766449940) + index.ToString());
        return present;
    }

    /// <summary>
    /// Uses filter 255. That value is neither 0 nor 1, so on a non-GEN2 unit both Gen2Only and
    /// Gen2Extended catalog entries are left out. On a GEN2 unit both kinds fall through to the
    /// final branch and are listed.
    /// </summary>
    private void AddPageEntries(SettingComboBox2 comboBox, SettingsForm2.PageKind kind)
    {
        this.AddFilteredPageEntries(comboBox, kind, 255);
    }

    /// <summary>
    /// Fills a combo box with a leading placeholder item and then a sorted, filtered copy of
    /// PageCatalog.Entries. `kind` decides whether Shared and Hidden entries appear. `filter`
    /// decides whether entries marked for second-generation units appear when the connected unit is
    /// not GEN2: 0 admits Gen2Only, 1 admits Gen2Extended, and any other value admits neither.
    /// </summary>
    private void AddFilteredPageEntries(SettingComboBox2 comboBox, SettingsForm2.PageKind kind, int filter)
    {
        // The placeholder always has value 255 and no ParameterSlot. Only its text depends on
        // whether the page is Optional.
        if (kind == SettingsForm2.PageKind.Optional)
        {
            comboBox.AddItem(StringLookup.GetString(-766449924), 255, (ParameterSlot)null);
        }
        else
        {
            comboBox.AddItem(StringLookup.GetString(-766450033), 255, (ParameterSlot)null);
        }
        // Matching entries are collected first so they can be sorted by name before any of them
        // reach the combo box.
        System.Collections.Generic.List<ItemRegistry.RegistryEntry> list = new System.Collections.Generic.List<ItemRegistry.RegistryEntry>();
        foreach (ItemRegistry.RegistryEntry item in this.PageCatalog.Entries)
        {
            // Shared entries are listed only on Output, Input and Standard pages. Optional and any
            // other kinds skip them.
            if (item.Kind == ItemRegistry.EntryKind.Shared)
            {
                if (kind == SettingsForm2.PageKind.Output || kind == SettingsForm2.PageKind.Input || kind == SettingsForm2.PageKind.Standard)
                {
                    list.Add(item);
                }
            }
            else if (item.Kind == ItemRegistry.EntryKind.Hidden)
            {
                // Hidden entries are listed only on Standard pages.
                if (kind == SettingsForm2.PageKind.Standard)
                {
                    list.Add(item);
                }
            }
            else if (item.Kind == ItemRegistry.EntryKind.Gen2Only && !this.SettingsHandler.isGEN2)
            {
                // This branch is reached only for Gen2Only entries on a non-GEN2 unit. Such an
                // entry is kept only when the caller passed filter 0. On GEN2 units the else-if
                // above is false and the entry falls through to the unconditional add at the end.
                if (filter == 0)
                {
                    list.Add(item);
                }
            }
            else if (item.Kind == ItemRegistry.EntryKind.Gen2Extended && !this.SettingsHandler.isGEN2 && filter != 1)
            {
                // not available on this unit
            }
            else
            {
                // This branch catches every other kind. It also catches Gen2Only and Gen2Extended
                // entries on GEN2 units, and Gen2Extended entries on a non-GEN2 unit when filter
                // is 1, because the previous condition excludes filter 1.
                list.Add(item);
            }
        }
        // list2 is the same List object as `list`, so sorting it also orders the loop below that
        // iterates `list`.
        System.Collections.Generic.List<ItemRegistry.RegistryEntry> list2 = list;

        // The comparison delegate is created on first use and then stored in the static
        // DelegateCache.ChannelNameComparer field. Later calls reuse it instead of allocating a
        // new delegate.
        System.Comparison<ItemRegistry.RegistryEntry> comparison = SettingsForm2.DelegateCache.ChannelNameComparer;
        if (comparison == null)
        {
            comparison = new System.Comparison<ItemRegistry.RegistryEntry>(SettingsForm2.DelegateCache.Instance.CompareChannelNames);
            System.Comparison<ItemRegistry.RegistryEntry> cmp = comparison;
            SettingsForm2.DelegateCache.ChannelNameComparer = cmp;
        }
        list2.Sort(comparison);
        // Items are added in sorted order, after the placeholder that was added first.
        foreach (ItemRegistry.RegistryEntry item2 in list)
        {
            ParameterSlot slot = new ParameterSlot(null);
            // An entry with a null or empty DisplayName shows its FileName in the slot. For
            // example, DisplayName "" and FileName "A" gives slot text "A".
            slot.SetText(string.IsNullOrEmpty(item2.DisplayName) ? item2.FileName : item2.DisplayName);
            slot.SetKind(ParameterStore.ParameterCategory.DIN);
            // The combo box item text is always FileName and its value is the catalog Id, so the
            // display-name fallback affects only the attached slot.
            comboBox.AddItem(item2.FileName, item2.Id, slot);
        }
    }

    /// <summary>
    /// Subscribes CopyAllSettings to 72 settings and to the handler's LoadingCompleted event. So it
    /// runs after a full load and again whenever any one of those settings changes. The keys use
    /// 1-based numbers, for example 1 to 12 in the first group.
    /// </summary>
    private void BindSettingEvents()
    {
        // Settings are gathered first and subscribed afterwards, so a single delegate instance is
        // shared by every subscription.
        System.Collections.Generic.List<FenleLin.ECUCom.ECUSetting> list = new System.Collections.Generic.List<FenleLin.ECUCom.ECUSetting>();
        // 12 keys, each the prefix, the number 1–12 and the same suffix that BuildSettingLabel and
        // AddSettingNode use for item names.
        for (int idx = 0; idx < 12; idx++)
        {
            int i = idx + 1;
            list.Add(SettingsHandler[StringLookup.GetString(-766301262) + i.ToString() + StringLookup.GetString(-766000347)]);
        }
        // 24 numbers, with two keys each (two different suffixes), so this loop contributes 48
        // settings.
        for (int idx = 0; idx < 24; idx++)
        {
            int i = idx + 1;
            list.Add(SettingsHandler[StringLookup.GetString(-766482962) + i.ToString() + StringLookup.GetString(-766429165)]);
            list.Add(SettingsHandler[StringLookup.GetString(-766482962) + i.ToString() + StringLookup.GetString(-766482455)]);
        }
        // 12 more keys made of a prefix and the number only, with no suffix.
        for (int idx = 0; idx < 12; idx++)
        {
            int i = idx + 1;
            list.Add(SettingsHandler[StringLookup.GetString(-766385302) + i.ToString()]);
        }
        System.EventHandler handler = new System.EventHandler(this.CopyAllSettings);
        // LoadingCompleted is hooked as well as each setting, so the copy also runs after a bulk
        // load, not only after individual edits.
        this.SettingsHandler.LoadingCompleted += handler;
        foreach (FenleLin.ECUCom.ECUSetting item in list)
        {
            item.SettingChanged += handler;
        }
    }

    /// <summary>
    /// Adds fixed status items whose values 0, 1 and 2 match their positions. Value 3 is added as a
    /// fourth item only when includeLast is true, so callers that pass false get exactly three
    /// choices.
    /// </summary>
    private static void WriteStatusLines(SettingComboBox2 comboBox, bool includeLast)
    {
        comboBox.AddItem(StringLookup.GetString(-766350010), 0, (ParameterSlot)null);
        comboBox.AddItem(StringLookup.GetString(-766450008), 1, (ParameterSlot)null);
        comboBox.AddItem(StringLookup.GetString(-766449998), 2, (ParameterSlot)null);
        if (includeLast)
        {
            comboBox.AddItem(StringLookup.GetString(-766449839), 3, (ParameterSlot)null);
        }
    }

    /// <summary>
    /// Builds a tree label from `text`. If itemCode is non-zero, a name is appended in the form
    /// text + opener + name + closer. The name is taken first from the item's own name setting and,
    /// when that is empty, from the catalog display name of the channel's raw native-unit value.
    /// </summary>
    private string BuildSettingLabel(string text, int itemCode, int channelIndex)
    {
        // itemCode 0 means no item is attached, so the plain text is returned and no setting is
        // read.
        if (itemCode == 0)
        {
            return text;
        }
        string label;
        // The key is prefix + itemCode + suffix, the same key that AddSettingNode watches. For
        // example, itemCode 5 reads the fifth item's name setting.
        if (this.SettingsHandler[StringLookup.GetString(-766301262) + itemCode.ToString() + StringLookup.GetString(-766000347)].ValueString != string.Empty)
        {
            label = text + StringLookup.GetString(-765987775) + this.SettingsHandler[StringLookup.GetString(-766301262) + itemCode.ToString() + StringLookup.GetString(-766000347)].ValueString + StringLookup.GetString(-766025061);
        }
        else
        {
            // Reached only when the item name is empty. The channel setting's unscaled integer
            // value is looked up in PageCatalog, so the label follows whatever the channel is
            // currently set to.
            string unitText = this.PageCatalog.GetDisplayName(this.SettingsHandler[StringLookup.GetString(-766248378) + channelIndex.ToString()].ValueIntNoScaleNativeUnit);
            // An empty catalog name leaves the label as bare text instead of adding empty brackets
            // around nothing.
            if (unitText == string.Empty)
            {
                label = text;
            }
            else
            {
                label = text + StringLookup.GetString(-765987775) + unitText + StringLookup.GetString(-766025061);
            }
        }
        return label;
    }

    /// <summary>
    /// Adds one tree node for a channel-based setting. The holder object captures every parameter
    /// because the detail page is built only when the node is selected, and the label refresh runs
    /// only when the watched settings change. hasSecondaryRow and hasExtraRow are just stored for
    /// the detail page builder.
    /// </summary>
    private void AddSettingNode(System.Windows.Forms.TreeNode parentNode, string name, SettingsForm2.PageKind placement, int channelIndex, int itemCode, bool hasSecondaryRow, bool hasExtraRow, int offset)
    {
        SettingsForm2.ItemDetailPanelBuilder lambda = new SettingsForm2.ItemDetailPanelBuilder();
        lambda.Owner = this;
        lambda.ItemName = name;
        lambda.ItemCode = itemCode;
        lambda.ChannelIndex = channelIndex;
        lambda.Placement = placement;
        lambda.HasSecondaryRow = hasSecondaryRow;
        lambda.HasExtraRow = hasExtraRow;
        // Page group 12. The index starts at 930 for offset 1, so offset 4 gives 933. The label is
        // computed once here from the current setting values.
        lambda.PageHost = new DataPanel(this.BuildSettingLabel(lambda.ItemName, lambda.ItemCode, lambda.ChannelIndex), this, StringLookup.GetString(-766449894), 12, 930 + offset - 1);
        System.Windows.Forms.TreeNode node = this.AddChildTreeNode(lambda.PageHost, parentNode);
        // The binder works on the new node together with its parent. The switch below decides
        // what, if anything, it is bound to.
        SettingBinder binder = new SettingBinder(parentNode, node, false);
        // Only the channel indexes listed get a binding. Any other index leaves the binder
        // unbound.
        switch (lambda.ChannelIndex)
        {
            case 7:
            case 8:
            case 9:
            case 10:
                binder.BindSettingToValues(this.SettingsHandler[StringLookup.GetString(-766482923)], new int[] { 1, 172, 255 });
                break;
            case 24:
            case 25:
                binder.BindVersionUpdates(this.SettingsHandler, FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.PRO | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.RACE);
                break;
            case 26:
            case 27:
            case 30:
            case 31:
            case 32:
            case 33:
            case 34:
                binder.BindVersionUpdates(this.SettingsHandler, FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.PRO);
                break;
            case 21:
                binder.BindSettingToValues(this.SettingsHandler[StringLookup.GetString(-766154286)], new int[] { 12 });
                break;
        }
        // With itemCode 0 the label never showed a name, so nothing is watched. Otherwise
        // SendItemValue fires on changes to the same two settings that BuildSettingLabel reads.
        if (lambda.ItemCode != 0)
        {
            System.EventHandler handler = new System.EventHandler(lambda.SendItemValue);
            this.SettingsHandler[StringLookup.GetString(-766301262) + lambda.ItemCode.ToString() + StringLookup.GetString(-766000347)].SettingChanged += handler;
            this.SettingsHandler[StringLookup.GetString(-766248378) + lambda.ChannelIndex.ToString()].SettingChanged += handler;
        }
        // The detail page is not built here. BuildDetailPage runs when the panel asks for
        // selection, using the captured values.
        lambda.PageHost.AddSelectionRequested(new System.EventHandler(lambda.BuildDetailPage));
    }

    /// <summary>
    /// Adds a group node numbered `index`. The setting-key prefix is built once and serves both the
    /// panel title and the two watched settings, so all three refer to the same group number.
    /// </summary>
    private void AddGroupNode(System.Windows.Forms.TreeNode parentNode, int index, bool showFirstExtra, bool showSecondExtra, bool showThirdExtra)
    {
        SettingsForm2.EditorBuilder lambda = new SettingsForm2.EditorBuilder();
        lambda.Owner = this;
        lambda.Index = index;
        lambda.ShowFirstExtra = showFirstExtra;
        lambda.ShowSecondExtra = showSecondExtra;
        lambda.ShowThirdExtra = showThirdExtra;
        // Prefix is the same string that the two setting keys below start with, so title and
        // watched settings stay in step.
        lambda.Prefix = StringLookup.GetString(-766000783) + lambda.Index.ToString();
        // Page group 12. The index starts at 873 for group 1, so group 3 gives 875. The title
        // comes from the builder's AppendSuffix on the prefix.
        lambda.Page = new DataPanel(lambda.AppendSuffix(lambda.Prefix, lambda.Index), this, StringLookup.GetString(-766449857), 12, 873 + lambda.Index - 1);
        // Turns on the data log for this panel. The pair nodes do the same, but the setting nodes
        // do not.
        lambda.Page.SetHasDataLog(true);
        System.Windows.Forms.TreeNode node = this.AddChildTreeNode(lambda.Page, parentNode);
        SettingBinder binder = new SettingBinder(parentNode, node, false);
        // Groups 1–4, 5–6 and 7–8 are tied to progressively narrower sets of second-generation ECU
        // types. Any other group number gets no version binding.
        switch (lambda.Index)
        {
            case 1:
            case 2:
            case 3:
            case 4:
                binder.BindVersionUpdates(this.SettingsHandler, FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_ANY);
                break;
            case 5:
            case 6:
                binder.BindVersionUpdates(this.SettingsHandler, FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_PRO | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_RACE);
                break;
            case 7:
            case 8:
                binder.BindVersionUpdates(this.SettingsHandler, FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_PRO);
                break;
        }
        // OnCommit is shared by both subscriptions, so a change to either of the group's two
        // settings triggers it.
        System.EventHandler handler = new System.EventHandler(lambda.OnCommit);
        this.SettingsHandler[StringLookup.GetString(-766000783) + lambda.Index.ToString() + StringLookup.GetString(-766000347)].SettingChanged += handler;
        this.SettingsHandler[StringLookup.GetString(-766000783) + lambda.Index.ToString() + StringLookup.GetString(-766000331)].SettingChanged += handler;
        lambda.Page.AddSelectionRequested(new System.EventHandler(lambda.BuildEditor));
    }

    /// <summary>
    /// Adds a node for one row/column cell. The row decides the panel index and the bound setting.
    /// Row and column together decide the title and the two watched settings.
    /// </summary>
    private void AddPairNode(System.Windows.Forms.TreeNode parentNode, int row, int column)
    {
        SettingsForm2.PairNodeState lambda = new SettingsForm2.PairNodeState();
        lambda.Owner = this;
        lambda.RowIndex = row;
        lambda.ColumnIndex = column;
        // Only the row takes part in the index, so every column of row 2 gets index 947.
        int index = 946 + lambda.RowIndex - 1;
        lambda.Prefix = string.Format(StringLookup.GetString(-766449701), lambda.RowIndex, lambda.ColumnIndex);
        lambda.Container = new DataPanel(lambda.BuildDescription(lambda.Prefix), this, StringLookup.GetString(-766449894), 12, index);
        lambda.Container.SetHasDataLog(true);
        System.Windows.Forms.TreeNode node = this.AddChildTreeNode(lambda.Container, parentNode);
        SettingBinder binder = new SettingBinder(parentNode, node, false);
        // The bound setting is formatted with the row alone, so all columns in a row share one
        // condition with values 1, 2, 172 and 255.
        binder.BindSettingToValues(this.SettingsHandler[string.Format(StringLookup.GetString(-766482631), lambda.RowIndex)], new int[] { 1, 2, 172, 255 });
        System.EventHandler handler = new System.EventHandler(lambda.ShowHelpText);
        // These two keys are formatted with both row and column. ShowHelpText therefore reacts
        // only to this cell's own settings.
        this.SettingsHandler[string.Format(StringLookup.GetString(-766247266), lambda.RowIndex, lambda.ColumnIndex)].SettingChanged += handler;
        this.SettingsHandler[string.Format(StringLookup.GetString(-766247246), lambda.RowIndex, lambda.ColumnIndex)].SettingChanged += handler;
        lambda.Container.AddSelectionRequested(new System.EventHandler(lambda.OpenParameterDialog));
    }

    /// <summary>
    /// Adds a node tied to several PRO and second-generation ECU types, to three fuel settings and
    /// to realtime group 27. The panel contents are built on selection by BuildPanel.
    /// </summary>
    private void AddProNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.ColorPickerLauncher lambda = new SettingsForm2.ColorPickerLauncher();
        lambda.Form = this;
        lambda.View = new DataPanel(StringLookup.GetString(-766449690), this, StringLookup.GetString(-766449782), 14, 214);
        System.Windows.Forms.TreeNode node = this.AddChildTreeNode(lambda.View, parentNode);
        SettingBinder binder = new SettingBinder(parentNode, node, false);
        binder.BindVersionUpdates(this.SettingsHandler, FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.PRO
            | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_PRO | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_RACE | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_SPORT);
        binder.BindSettingsToValues(this.FuelSettings, new int[] { 123, 124, 125 });
        binder.AddRealtimeGroup(this.RealtimeData, 27);
        lambda.View.AddSelectionRequested(new System.EventHandler(lambda.BuildPanel));
    }

    /// <summary>
    /// Adds a node with no binder, so this method attaches no ECU-type or setting condition. Its
    /// rows are built on selection by BuildChannelRows.
    /// </summary>
    private void AddInfoNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.InfoNodeState lambda = new SettingsForm2.InfoNodeState();
        lambda.Form = this;
        lambda.Host = new DataPanel(StringLookup.GetString(-766449746), this, StringLookup.GetString(-766449589), 15, 215);
        this.AddChildTreeNode(lambda.Host, parentNode);
        lambda.Host.AddSelectionRequested(new System.EventHandler(lambda.BuildChannelRows));
    }

    /// <summary>
    /// Adds a node in page group 16, index 216. It uses the same AllSettings binding as the map,
    /// table, output and input nodes. The page is built on selection by BuildAdvancedPage.
    /// </summary>
    private void AddLimitNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.AdvancedPageBuilder lambda = new SettingsForm2.AdvancedPageBuilder();
        lambda.ParentForm = this;
        lambda.Owner = new DataPanel(StringLookup.GetString(-766261508), this, StringLookup.GetString(-766449542), 16, 216);
        System.Windows.Forms.TreeNode node = this.AddChildTreeNode(lambda.Owner, parentNode);
        SettingBinder binder = new SettingBinder(parentNode, node, false);
        binder.BindSettingsToValues(this.AllSettings, new int[] { 170, 171, 172, 170 });
        lambda.Owner.AddSelectionRequested(new System.EventHandler(lambda.BuildAdvancedPage));
    }

    /// <summary>
    /// Same pattern and binding as AddLimitNode, with page group 17, index 217, and BuildChartPage
    /// on selection.
    /// </summary>
    private void AddMapNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.ChartPageBuilder lambda = new SettingsForm2.ChartPageBuilder();
        lambda.Host = this;
        lambda.ParentHost = new DataPanel(StringLookup.GetString(-766260173), this, StringLookup.GetString(-766449617), 17, 217);
        System.Windows.Forms.TreeNode node = this.AddChildTreeNode(lambda.ParentHost, parentNode);
        SettingBinder binder = new SettingBinder(parentNode, node, false);
        binder.BindSettingsToValues(this.AllSettings, new int[] { 170, 171, 172, 170 });
        lambda.ParentHost.AddSelectionRequested(new System.EventHandler(lambda.BuildChartPage));
    }

    /// <summary>
    /// Shares page group 17 with the map node but uses index 218. The chart dialog opens on
    /// selection instead of a page being built.
    /// </summary>
    private void AddTableNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.ChartDialogHandler lambda = new SettingsForm2.ChartDialogHandler();
        lambda.Owner = this;
        lambda.DialogHost = new DataPanel(StringLookup.GetString(-766449456), this, StringLookup.GetString(-766449411), 17, 218);
        System.Windows.Forms.TreeNode node = this.AddChildTreeNode(lambda.DialogHost, parentNode);
        SettingBinder binder = new SettingBinder(parentNode, node, false);
        binder.BindSettingsToValues(this.AllSettings, new int[] { 170, 171, 172, 170 });
        lambda.DialogHost.AddSelectionRequested(new System.EventHandler(lambda.OpenChartDialog));
    }

    /// <summary>
    /// Page group 18, index 219. Unlike its neighbours it is bound to the single AllSettings value
    /// 203.
    /// </summary>
    private void AddCalibrationNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.CalibrationNodeState lambda = new SettingsForm2.CalibrationNodeState();
        lambda.Owner = this;
        lambda.Record = new DataPanel(StringLookup.GetString(-766449497), this, StringLookup.GetString(-766449342), 18, 219);
        System.Windows.Forms.TreeNode node = this.AddChildTreeNode(lambda.Record, parentNode);
        SettingBinder binder = new SettingBinder(parentNode, node, false);
        binder.BindSettingsToValues(this.AllSettings, new int[] { 203 });
        lambda.Record.AddSelectionRequested(new System.EventHandler(lambda.BuildSettingsPanel));
    }

    /// <summary>
    /// Same AllSettings binding as the limit node, in page group 18, index 220. Selection is
    /// handled by OnLoaded.
    /// </summary>
    private void AddOutputNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.ChartPanelBuilder lambda = new SettingsForm2.ChartPanelBuilder();
        lambda.Owner = this;
        lambda.ConnectionSource = new DataPanel(StringLookup.GetString(-766257921), this, StringLookup.GetString(-766449397), 18, 220);
        System.Windows.Forms.TreeNode node = this.AddChildTreeNode(lambda.ConnectionSource, parentNode);
        SettingBinder binder = new SettingBinder(parentNode, node, false);
        binder.BindSettingsToValues(this.AllSettings, new int[] { 170, 171, 172, 170 });
        lambda.ConnectionSource.AddSelectionRequested(new System.EventHandler(lambda.OnLoaded));
    }

    /// <summary>
    /// Same AllSettings binding, in page group 19, index 221. The general page is built on
    /// selection.
    /// </summary>
    private void AddInputNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.CurveEditorContext lambda = new SettingsForm2.CurveEditorContext();
        lambda.Form = this;
        lambda.Context = new DataPanel(StringLookup.GetString(-766449347), this, StringLookup.GetString(-766449189), 19, 221);
        System.Windows.Forms.TreeNode node = this.AddChildTreeNode(lambda.Context, parentNode);
        SettingBinder binder = new SettingBinder(parentNode, node, false);
        binder.BindSettingsToValues(this.AllSettings, new int[] { 170, 171, 172, 170 });
        lambda.Context.AddSelectionRequested(new System.EventHandler(lambda.BuildGeneralPage));
    }

    /// <summary>
    /// Page group 20, index 222. It carries three conditions: boost setting 90 plus two settings
    /// bound to predefined value sets from LookupTables.
    /// </summary>
    private void AddTuningNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.PageLayoutBuilder lambda = new SettingsForm2.PageLayoutBuilder();
        lambda.OwnerForm = this;
        lambda.Page = new DataPanel(StringLookup.GetString(-766257449), this, StringLookup.GetString(-766449274), 20, 222);
        System.Windows.Forms.TreeNode node = this.AddChildTreeNode(lambda.Page, parentNode);
        SettingBinder binder = new SettingBinder(parentNode, node, false);
        binder.BindSettingsToValues(this.BoostSettings, new int[] { 90 });
        binder.BindSettingToValues(this.SettingsHandler[StringLookup.GetString(-766120687)], LookupTables.SignalIds.SignalSubsets.Map4);
        binder.BindSettingToValues(this.SettingsHandler[StringLookup.GetString(-766120501)], LookupTables.TableCodes.UnitTables.Alt3);
        lambda.Page.AddSelectionRequested(new System.EventHandler(lambda.OnSetupClicked));
    }

    /// <summary>
    /// Index 223 in page group 20. No binder is created. The report layout is built on selection.
    /// </summary>
    private void AddLogNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.LogNodeState lambda = new SettingsForm2.LogNodeState();
        lambda.Owner = this;
        lambda.Host = new DataPanel(StringLookup.GetString(-766257016), this, StringLookup.GetString(-766449218), 20, 223);
        this.AddChildTreeNode(lambda.Host, parentNode);
        lambda.Host.AddSelectionRequested(new System.EventHandler(lambda.BuildReportLayout));
    }

    /// <summary>
    /// Index 224 in page group 20. No binder is created. OnStartup runs on selection.
    /// </summary>
    private void AddDiagnosticNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.DiagnosticNodeState lambda = new SettingsForm2.DiagnosticNodeState();
        lambda.Owner = this;
        lambda.Panel = new DataPanel(StringLookup.GetString(-766449062), this, StringLookup.GetString(-766449044), 20, 224);
        this.AddChildTreeNode(lambda.Panel, parentNode);
        lambda.Panel.AddSelectionRequested(new System.EventHandler(lambda.OnStartup));
    }

    /// <summary>
    /// Index 225. It is bound to the same setting as AddTuningNode's second binding, but with the
    /// single value TableCodes.Slot8.
    /// </summary>
    private void AddAlarmNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.AlarmNodeState lambda = new SettingsForm2.AlarmNodeState();
        lambda.Owner = this;
        lambda.ContentHost = new DataPanel(StringLookup.GetString(-766271395), this, StringLookup.GetString(-766449033), 20, 225);
        System.Windows.Forms.TreeNode node = this.AddChildTreeNode(lambda.ContentHost, parentNode);
        SettingBinder binder = new SettingBinder(parentNode, node, false);
        binder.BindSettingToValues(this.SettingsHandler[StringLookup.GetString(-766120501)], new int[] { LookupTables.TableCodes.Slot8 });
        lambda.ContentHost.AddSelectionRequested(new System.EventHandler(lambda.BuildLayout));
    }

    /// <summary>
    /// Index 226. No binder is created. The warning panel is built on selection.
    /// </summary>
    private void AddRaceNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.EcuContext3 lambda = new SettingsForm2.EcuContext3();
        lambda.Owner = this;
        lambda.Source = new DataPanel(StringLookup.GetString(-766449111), this, StringLookup.GetString(-766449093), 20, 226);
        this.AddChildTreeNode(lambda.Source, parentNode);
        lambda.Source.AddSelectionRequested(new System.EventHandler(lambda.BuildWarningPanel));
    }

    /// <summary>
    /// Index 227. It is bound to the same setting as the alarm node, with TableCodes.Slot1 instead
    /// of Slot8.
    /// </summary>
    private void AddSensorNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.FormLoadHandler lambda = new SettingsForm2.FormLoadHandler();
        lambda.Host = this;
        lambda.Store = new DataPanel(StringLookup.GetString(-766266023), this, StringLookup.GetString(-766448932), 20, 227);
        System.Windows.Forms.TreeNode node = this.AddChildTreeNode(lambda.Store, parentNode);
        SettingBinder binder = new SettingBinder(parentNode, node, false);
        binder.BindSettingToValues(this.SettingsHandler[StringLookup.GetString(-766120501)], new int[] { LookupTables.TableCodes.Slot1 });
        lambda.Store.AddSelectionRequested(new System.EventHandler(lambda.BuildLayout));
    }

    /// <summary>
    /// Index 228. No binder is created. The loading panel is built on selection.
    /// </summary>
    private void AddTimingNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.LoadingPanelBuilder lambda = new SettingsForm2.LoadingPanelBuilder();
        lambda.Owner = this;
        lambda.Page = new DataPanel(StringLookup.GetString(-766448904), this, StringLookup.GetString(-766449014), 20, 228);
        this.AddChildTreeNode(lambda.Page, parentNode);
        lambda.Page.AddSelectionRequested(new System.EventHandler(lambda.BuildLoadingPanel));
    }

    /// <summary>
    /// Index 229. The binding is the usual AllSettings list extended with 173 and 229.
    /// </summary>
    private void AddBoostNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.BoostNodeState lambda = new SettingsForm2.BoostNodeState();
        lambda.Owner = this;
        lambda.Container = new DataPanel(StringLookup.GetString(-766449003), this, StringLookup.GetString(-766448964), 20, 229);
        System.Windows.Forms.TreeNode node = this.AddChildTreeNode(lambda.Container, parentNode);
        SettingBinder binder = new SettingBinder(parentNode, node, false);
        binder.BindSettingsToValues(this.AllSettings, new int[] { 170, 171, 172, 170, 173, 229 });
        lambda.Container.AddSelectionRequested(new System.EventHandler(lambda.BuildCommonPanel));
    }

    /// <summary>
    /// Page group 21, index 230. This panel gets string.Empty as its third argument where the other
    /// nodes pass a looked-up string. It is bound to boost setting 29.
    /// </summary>
    private void AddShiftNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.RangeHost lambda = new SettingsForm2.RangeHost();
        lambda.Owner = this;
        lambda.Device = new DataPanel(StringLookup.GetString(-766448799), this, string.Empty, 21, 230);
        System.Windows.Forms.TreeNode node = this.AddChildTreeNode(lambda.Device, parentNode);
        SettingBinder binder = new SettingBinder(parentNode, node, false);
        binder.BindSettingsToValues(this.BoostSettings, new int[] { 29 });
        lambda.Device.AddSelectionRequested(new System.EventHandler(lambda.HandleReportLoad));
    }

    /// <summary>
    /// Page group 21, index 231, bound to boost setting 28.
    /// </summary>
    private void AddLaunchNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.LaunchNodeState lambda = new SettingsForm2.LaunchNodeState();
        lambda.Owner = this;
        lambda.Page = new DataPanel(StringLookup.GetString(-766276828), this, StringLookup.GetString(-766448887), 21, 231);
        System.Windows.Forms.TreeNode node = this.AddChildTreeNode(lambda.Page, parentNode);
        SettingBinder binder = new SettingBinder(parentNode, node, false);
        binder.BindSettingsToValues(this.BoostSettings, new int[] { 28 });
        lambda.Page.AddSelectionRequested(new System.EventHandler(lambda.BuildStatusPanel));
    }

    /// <summary>
    /// Maps modes 0–5 to their own looked-up names. Every other value, including negatives, gets
    /// the shared default name.
    /// </summary>
    private string GetModeName(int mode)
    {
        switch (mode)
        {
            case 0:
                return StringLookup.GetString(-766448833);
            case 1:
                return StringLookup.GetString(-766448689);
            case 2:
                return StringLookup.GetString(-766448688);
            case 3:
                return StringLookup.GetString(-766448671);
            case 4:
                return StringLookup.GetString(-766448653);
            case 5:
                return StringLookup.GetString(-766448764);
            default:
                return StringLookup.GetString(-766035343);
        }
    }

    /// <summary>
    /// Adds a node for mode `index`. The mode number drives the title, the page group, the panel
    /// index and the boost setting together. For example, index 2 gives page group 24, panel index
    /// 414 and boost setting 123.
    /// </summary>
    private void AddCellNode(System.Windows.Forms.TreeNode parentNode, int index)
    {
        SettingsForm2.CellNodeState lambda = new SettingsForm2.CellNodeState();
        lambda.Form = this;
        lambda.ItemIndex = index;
        // ItemKey is the 1-based form of the 0-based ItemIndex, for use by the holder's page
        // builder.
        lambda.ItemKey = lambda.ItemIndex + 1;
        // The title is the mode name plus a fixed suffix. An index above 5 therefore shows
        // GetModeName's default name.
        lambda.View = new DataPanel(this.GetModeName(lambda.ItemIndex) + StringLookup.GetString(-766276368), this, StringLookup.GetString(-766448747), 22 + lambda.ItemIndex, 412 + lambda.ItemIndex);
        System.Windows.Forms.TreeNode node = this.AddChildTreeNode(lambda.View, parentNode);
        SettingBinder binder = new SettingBinder(parentNode, node, false);
        binder.BindSettingsToValues(this.BoostSettings, new int[] { 121 + lambda.ItemIndex });
        // Only modes 0–3 get the extra Map2 signal condition. Modes 4, 5 and any higher index are
        // bound to their boost setting alone.
        if (lambda.ItemIndex == 0 || lambda.ItemIndex == 1 || lambda.ItemIndex == 2 || lambda.ItemIndex == 3)
        {
            binder.BindSettingToValues(this.SettingsHandler[StringLookup.GetString(-766120687)], LookupTables.SignalIds.SignalSubsets.Map2);
        }
        lambda.View.AddSelectionRequested(new System.EventHandler(lambda.BuildDetails));
    }

    /// <summary>
    /// Page group 29, index 232. No binder is created. The page is built on selection.
    /// </summary>
    private void AddFuelNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.FuelNodeState lambda = new SettingsForm2.FuelNodeState();
        lambda.Owner = this;
        lambda.Page = new DataPanel(StringLookup.GetString(-766276015), this, StringLookup.GetString(-766448571), 29, 232);
        this.AddChildTreeNode(lambda.Page, parentNode);
        lambda.Page.AddSelectionRequested(new System.EventHandler(lambda.BuildPage));
    }

    /// <summary>
    /// Page group 30, index 233. No binder is created. OnBuildSecondaryPage runs on selection.
    /// </summary>
    private void AddIgnitionNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.IgnitionNodeState lambda = new SettingsForm2.IgnitionNodeState();
        lambda.Owner = this;
        lambda.Host = new DataPanel(StringLookup.GetString(-766275040), this, StringLookup.GetString(-766448631), 30, 233);
        this.AddChildTreeNode(lambda.Host, parentNode);
        lambda.Host.AddSelectionRequested(new System.EventHandler(lambda.OnBuildSecondaryPage));
    }

    /// <summary>
    /// Page group 31, index 234. No binder is created. The settings layout is built on selection.
    /// </summary>
    private void AddStartupNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.FormLoadContext2 lambda = new SettingsForm2.FormLoadContext2();
        lambda.Owner = this;
        lambda.Model = new DataPanel(StringLookup.GetString(-766448582), this, StringLookup.GetString(-766448435), 31, 234);
        this.AddChildTreeNode(lambda.Model, parentNode);
        lambda.Model.AddSelectionRequested(new System.EventHandler(lambda.BuildSettingsLayout));
    }

    /// <summary>
    /// Page group 32, index 235. The holder keeps this form in Owner2, while Owner holds the
    /// DataPanel. The toolbar is built on selection.
    /// </summary>
    private void AddWheelNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.EcuContext lambda = new SettingsForm2.EcuContext();
        lambda.Owner2 = this;
        lambda.Owner = new DataPanel(StringLookup.GetString(-766448398), this, StringLookup.GetString(-766448481), 32, 235);
        this.AddChildTreeNode(lambda.Owner, parentNode);
        lambda.Owner.AddSelectionRequested(new System.EventHandler(lambda.BuildToolbar));
    }

    /// <summary>
    /// Page group 33, index 236. No binder is created. RunStatusUpdate runs on selection.
    /// </summary>
    private void AddCanNode(System.Windows.Forms.TreeNode parentNode)
    {
        SettingsForm2.CanNodeState lambda = new SettingsForm2.CanNodeState();
        lambda.owner = this;
        lambda.reporter = new DataPanel(StringLookup.GetString(-766271980), this, StringLookup.GetString(-766448290), 33, 236);
        this.AddChildTreeNode(lambda.reporter, parentNode);
        lambda.reporter.AddSelectionRequested(new System.EventHandler(lambda.RunStatusUpdate));
    }

    /// <summary>
    /// Adds a numbered channel row. `index` is 0-based and is shown and used in keys as index + 1.
    /// The panel index is supplied by the caller instead of being computed here.
    /// </summary>
    private void AddChannelNode(System.Windows.Forms.TreeNode parentNode, int index, int pageIndex)
    {
        SettingsForm2.ChannelNodeState lambda = new SettingsForm2.ChannelNodeState();
        lambda.owner = this;
        lambda.rowIndex = index + 1;
        // The page group is 188 + index. AddAuxNode uses the same formula, so channel and aux
        // nodes with the same index share a page group.
        lambda.panel = new DataPanel(StringLookup.GetString(-766271764) + lambda.rowIndex.ToString(), this, StringLookup.GetString(-766448382), 188 + index, pageIndex);
        this.AddChildTreeNode(lambda.panel, parentNode);
        // UpdateStatusText runs whenever this row's name setting changes. The key uses the 1-based
        // row number, so index 0 watches row 1.
        this.SettingsHandler[StringLookup.GetString(-766271758) + lambda.rowIndex.ToString() + StringLookup.GetString(-766000347)].SettingChanged += new System.EventHandler(lambda.UpdateStatusText);
        lambda.panel.AddSelectionRequested(new System.EventHandler(lambda.BuildRowEditor));
    }

    /// <summary>
    /// Same shape as AddChannelNode, but with its own title and setting prefix. UpdateEditLabel
    /// reacts to that aux entry's name setting.
    /// </summary>
    private void AddAuxNode(System.Windows.Forms.TreeNode parentNode, int index, int pageIndex)
    {
        SettingsForm2.AuxNodeState lambda = new SettingsForm2.AuxNodeState();
        lambda.Form = this;
        lambda.Index = index + 1;
        lambda.Host = new DataPanel(StringLookup.GetString(-766353290) + lambda.Index.ToString(), this, StringLookup.GetString(-766448328), 188 + index, pageIndex);
        this.AddChildTreeNode(lambda.Host, parentNode);
        this.SettingsHandler[StringLookup.GetString(-766353380) + lambda.Index.ToString() + StringLookup.GetString(-766000347)].SettingChanged += new System.EventHandler(lambda.UpdateEditLabel);
        lambda.Host.AddSelectionRequested(new System.EventHandler(lambda.BuildEditor));
    }

    /// <summary>
    /// Subscribes CopyMiscSettings to the six bank name settings and to LoadingCompleted. So it
    /// runs after a full load and after any single bank name changes.
    /// </summary>
    private void BindBankSettingEvents()
    {
        System.Collections.Generic.List<FenleLin.ECUCom.ECUSetting> list = new System.Collections.Generic.List<FenleLin.ECUCom.ECUSetting>();
        // The keys are 1-based, numbers 1 to 6. They match the keys that BuildIndexedLabel reads
        // and that AddBankNode watches for 0-based indexes 0–5.
        for (int idx = 1; idx <= 6; idx++)
        {
            list.Add(this.SettingsHandler[StringLookup.GetString(-766353230) + idx.ToString() + StringLookup.GetString(-766000347)]);
        }
        System.EventHandler handler = new System.EventHandler(this.CopyMiscSettings);
        // One delegate instance is used for the load event and all six settings.
        this.SettingsHandler.LoadingCompleted += handler;
        foreach (FenleLin.ECUCom.ECUSetting item in list)
        {
            item.SettingChanged += handler;
        }
    }

    /// <summary>
    /// The key prefix also serves as the visible label. An empty name setting gives just prefix +
    /// index. A non-empty one gives prefix + index + opener + name + closer.
    /// </summary>
    private string BuildIndexedLabel(int index)
    {
        string label;
        if (this.SettingsHandler[StringLookup.GetString(-766353230) + index.ToString() + StringLookup.GetString(-766000347)].ValueString != string.Empty)
        {
            label = StringLookup.GetString(-766353230) + index.ToString() + StringLookup.GetString(-765987775) + this.SettingsHandler[StringLookup.GetString(-766353230) + index.ToString() + StringLookup.GetString(-766000347)].ValueString + StringLookup.GetString(-766025061);
        }
        else
        {
            label = StringLookup.GetString(-766353230) + index.ToString();
        }
        return label;
    }

    /// <summary>
    /// Adds bank node `index` (0-based). The label and watched setting use the 1-based ItemIndex,
    /// while the page group (34 + index), panel index (887 + index) and boost pair use the 0-based
    /// value.
    /// </summary>
    private void AddBankNode(System.Windows.Forms.TreeNode parentNode, int index)
    {
        SettingsForm2.BankNodeState lambda = new SettingsForm2.BankNodeState();
        lambda.Form = this;
        lambda.ItemIndex = index + 1;
        // For index 0 this reads bank 1's name and creates page group 34, panel index 887.
        lambda.PanelHost = new DataPanel(this.BuildIndexedLabel(lambda.ItemIndex), this, StringLookup.GetString(-766448162), 34 + index, 887 + index);
        System.Windows.Forms.TreeNode node = this.AddChildTreeNode(lambda.PanelHost, parentNode);
        SettingBinder binder = new SettingBinder(parentNode, node, false);
        // Each bank from 0 to 5 is bound to its own pair of boost settings. Banks 3–5 jump to 153
        // and above instead of continuing from 19. Any other index gets no binding.
        if (index == 0)
            binder.BindSettingsToValues(this.BoostSettings, new int[] { 14, 15 });
        else if (index == 1)
            binder.BindSettingsToValues(this.BoostSettings, new int[] { 16, 17 });
        else if (index == 2)
            binder.BindSettingsToValues(this.BoostSettings, new int[] { 18, 19 });
        else if (index == 3)
            binder.BindSettingsToValues(this.BoostSettings, new int[] { 153, 154 });
        else if (index == 4)
            binder.BindSettingsToValues(this.BoostSettings, new int[] { 155, 156 });
        else if (index == 5)
            binder.BindSettingsToValues(this.BoostSettings, new int[] { 157, 158 });
        // ApplyIndexedValue runs when the same name setting that BuildIndexedLabel used for the
        // initial label changes.
        this.SettingsHandler[StringLookup.GetString(-766353230) + lambda.ItemIndex.ToString() + StringLookup.GetString(-766000347)].SettingChanged += new System.EventHandler(lambda.ApplyIndexedValue);
        lambda.PanelHost.AddSelectionRequested(new System.EventHandler(lambda.HandleItemLoad));
    }

    /// <summary>
    /// Returns a new 120×20 label with left-middle alignment and fixed text. The caller's tag is
    /// stored boxed so handlers can tell labels apart.
    /// </summary>
    private System.Windows.Forms.Label CreateCaptionLabel(int tag)
    {
        return new System.Windows.Forms.Label { Text = StringLookup.GetString(-765987975), Width = 120, Height = 20, TextAlign = System.Drawing.ContentAlignment.MiddleLeft, Tag = tag };
    }

    /// <summary>
    /// Returns a new dictionary on each call, so callers may change their copy. It maps error codes
    /// to looked-up descriptions.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, string> GetErrorDescriptions()
    {
        // The 33 codes are not contiguous, so 2, 26–30, 32–39 and 46–50 are absent. Use
        // TryGetValue, because indexing an absent code throws KeyNotFoundException. Add throws on
        // a duplicate key while this initializer runs, so every code listed must stay unique.
        return new System.Collections.Generic.Dictionary<int, string>
        {
            { 0, StringLookup.GetString(-766160180) },
            { 1, StringLookup.GetString(-766160360) },
            { 51, StringLookup.GetString(-766352749) },
            { 3, StringLookup.GetString(-766352569) },
            { 4, StringLookup.GetString(-766352536) },
            { 5, StringLookup.GetString(-766352523) },
            { 6, StringLookup.GetString(-766352624) },
            { 7, StringLookup.GetString(-766352585) },
            { 17, StringLookup.GetString(-766352428) },
            { 8, StringLookup.GetString(-766352497) },
            { 9, StringLookup.GetString(-766352467) },
            { 19, StringLookup.GetString(-766352308) },
            { 31, StringLookup.GetString(-766352313) },
            { 11, StringLookup.GetString(-766352284) },
            { 12, StringLookup.GetString(-766352372) },
            { 18, StringLookup.GetString(-766352363) },
            { 13, StringLookup.GetString(-766352345) },
            { 14, StringLookup.GetString(-766352178) },
            { 15, StringLookup.GetString(-766352170) },
            { 16, StringLookup.GetString(-766352135) },
            { 20, StringLookup.GetString(-766352243) },
            { 21, StringLookup.GetString(-766352235) },
            { 22, StringLookup.GetString(-766352195) },
            { 23, StringLookup.GetString(-766352059) },
            { 24, StringLookup.GetString(-766352019) },
            { 25, StringLookup.GetString(-766352011) },
            { 40, StringLookup.GetString(-766352099) },
            { 41, StringLookup.GetString(-766352065) },
            { 42, StringLookup.GetString(-766351919) },
            { 43, StringLookup.GetString(-766351885) },
            { 44, StringLookup.GetString(-766351979) },
            { 45, StringLookup.GetString(-766351945) },
            { 10, StringLookup.GetString(-766351767) },
        };
    }

    /// <summary>
    /// Adds a PDM port node in page group 166. Pdm1 gets panel index 237 and every other controller
    /// value gets 238. The controller is kept in the holder for BuildChannelPage.
    /// </summary>
    private void AddPdmPortNode(System.Windows.Forms.TreeNode parentNode, FenleLin.ECUCom.ECUSetting.ControllerId controller)
    {
        SettingsForm2.ChannelPageBuilder2 lambda = new SettingsForm2.ChannelPageBuilder2();
        lambda.Form = this;
        lambda.Channel = controller;
        int index = lambda.Channel == FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1 ? 237 : 238;
        lambda.Context = new DataPanel(StringLookup.GetString(-766352675), this, StringLookup.GetString(-766448134), 166, index);
        this.AddChildTreeNode(lambda.Context, parentNode);
        lambda.Context.AddSelectionRequested(new System.EventHandler(lambda.BuildChannelPage));
    }

    /// <summary>
    /// Same pattern, with index 239 for Pdm1 and 240 for any other controller. The table is built
    /// on selection.
    /// </summary>
    private void AddPdmRelayNode(System.Windows.Forms.TreeNode parentNode, FenleLin.ECUCom.ECUSetting.ControllerId controller)
    {
        SettingsForm2.DataHost lambda = new SettingsForm2.DataHost();
        lambda.Owner = this;
        lambda.Channel = controller;
        int index = lambda.Channel == FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1 ? 239 : 240;
        lambda.Session = new DataPanel(StringLookup.GetString(-766335384), this, StringLookup.GetString(-766448226), 166, index);
        this.AddChildTreeNode(lambda.Session, parentNode);
        lambda.Session.AddSelectionRequested(new System.EventHandler(lambda.BuildTable));
    }

    /// <summary>
    /// Same pattern, with index 247 for Pdm1 and 248 otherwise. The setting rows are built on
    /// selection.
    /// </summary>
    private void AddPdmFuseNode(System.Windows.Forms.TreeNode parentNode, FenleLin.ECUCom.ECUSetting.ControllerId controller)
    {
        SettingsForm2.LabelSource lambda = new SettingsForm2.LabelSource();
        lambda.owner = this;
        lambda.channelKey = controller;
        int index = lambda.channelKey == FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1 ? 247 : 248;
        lambda.host = new DataPanel(StringLookup.GetString(-766350742), this, StringLookup.GetString(-766448207), 166, index);
        this.AddChildTreeNode(lambda.host, parentNode);
        lambda.host.AddSelectionRequested(new System.EventHandler(lambda.BuildSettingRows));
    }

    /// <summary>
    /// Same pattern, with index 241 for Pdm1 and 242 otherwise. The settings labels are built on
    /// selection.
    /// </summary>
    private void AddPdmOutputNode(System.Windows.Forms.TreeNode parentNode, FenleLin.ECUCom.ECUSetting.ControllerId controller)
    {
        SettingsForm2.LabelsHost lambda = new SettingsForm2.LabelsHost();
        lambda.Owner = this;
        lambda.Key = controller;
        int index = lambda.Key == FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1 ? 241 : 242;
        lambda.Host = new DataPanel(StringLookup.GetString(-766448022), this, StringLookup.GetString(-766448015), 166, index);
        this.AddChildTreeNode(lambda.Host, parentNode);
        lambda.Host.AddSelectionRequested(new System.EventHandler(lambda.BuildSettingsLabels));
    }

    /// <summary>
    /// Labels module `index` of the given controller. Indexes from 7 upward are shown under a
    /// second prefix and renumbered from 1, so index 9 shows as second prefix + "3". A non-empty
    /// name setting is appended in the usual opener/closer form.
    /// </summary>
    private string BuildModuleLabel(int index, FenleLin.ECUCom.ECUSetting.ControllerId controller)
    {
        string result;
        // Renumbering changes only the visible text. The setting key below still uses the original
        // index, so index 9 reads module 9's name.
        if (index >= 7)
        {
            string prefix = StringLookup.GetString(-766448107);
            int number = index - 6;
            result = prefix + number.ToString();
        }
        else
        {
            result = StringLookup.GetString(-766448080) + index.ToString();
        }
        // The lookup passes the controller as well as the key, so Pdm1 and the other controller
        // each keep separate names for the same index.
        if (this.SettingsHandler[StringLookup.GetString(-766350417) + index.ToString() + StringLookup.GetString(-766299592), controller].ValueString != string.Empty)
        {
            result = result + StringLookup.GetString(-765987775) + this.SettingsHandler[StringLookup.GetString(-766350417) + index.ToString() + StringLookup.GetString(-766299592), controller].ValueString + StringLookup.GetString(-766025061);
        }
        return result;
    }
}
