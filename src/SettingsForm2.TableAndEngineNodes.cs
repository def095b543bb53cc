public sealed partial class SettingsForm2 : System.Windows.Forms.Form
{
    /// <summary>
    /// Each node-adding method here follows the same order: create a helper object whose Owner is
    /// this form, give it a new DataPanel, insert that panel under parentNode with
    /// AddChildTreeNode, and then subscribe a helper method to the panel's selection-requested
    /// event. This one adds no SettingBinder, unlike the others. The panel's contents come from
    /// handler.BuildStatusPanel when that event fires, not during this call.
    /// </summary>
    private void AddGeneralNode(System.Windows.Forms.TreeNode parentNode)
    {
        var handler = new LayoutBuilderHandler { Owner = this };
        // The two trailing numbers (121, 351) are passed through as given to the DataPanel
        // constructor. The other node methods pass their own pairs in the same positions.
        handler.Context = new DataPanel(StringLookup.GetString(-766472731), this, StringLookup.GetString(-766472818), 121, 351);
        AddChildTreeNode(handler.Context, parentNode);
        handler.Context.AddSelectionRequested(new System.EventHandler(handler.BuildStatusPanel));
    }

    /// <summary>
    /// index picks both the panel numbers and the setting values this node is bound to. Only 1 to 4
    /// reach a BindSettingsToValues call. Any other index still gets a node and panel but no
    /// binding.
    /// </summary>
    private void AddTableNode(System.Windows.Forms.TreeNode parentNode, int index, string title)
    {
        var context = new ItemContext2 { Form = this, ItemIndex = index };
        // Both numbers are offset by index - 1. For example, index 3 gives 121 + 2 = 123 and 402 +
        // 2 = 404, and index 1 gives 121 and 402.
        context.Source = new DataPanel(title, this, StringLookup.GetString(-766472800), 121 + context.ItemIndex - 1, 402 + context.ItemIndex - 1);
        context.Source.SetTitle(StringLookup.GetString(-765988542));
        var node = AddChildTreeNode(context.Source, parentNode);
        // The binder receives the parent node and the newly added node. The false flag is used by
        // every binder in this document.
        var binder = new SettingBinder(parentNode, node, false);
        // The index-to-values mapping is not in numeric order. Index 1 gets {31, 32}, 3 gets {33,
        // 34}, 2 gets {35, 36} and 4 gets {37, 38}. AddInjectionNode binds the union for indices 1
        // and 3, and AddIgnitionNode2 binds the union for 2 and 4.
        if (context.ItemIndex == 1)
        {
            binder.BindSettingsToValues(AllSettings, new System.Int32[] { 31, 32 });
        }
        if (context.ItemIndex == 3)
        {
            binder.BindSettingsToValues(AllSettings, new System.Int32[] { 33, 34 });
        }
        if (context.ItemIndex == 2)
        {
            binder.BindSettingsToValues(AllSettings, new System.Int32[] { 35, 36 });
        }
        if (context.ItemIndex == 4)
        {
            binder.BindSettingsToValues(AllSettings, new System.Int32[] { 37, 38 });
        }
        // Building the page is left to context.BuildPage. The ItemContext2 instance carries Form
        // and ItemIndex, so the handler knows which of the four tables it serves.
        context.Source.AddSelectionRequested(new System.EventHandler(context.BuildPage));
    }

    private void AddInjectionNode(System.Windows.Forms.TreeNode parentNode)
    {
        var refresher = new BindingRefresher { Owner = this };
        // Uses the same second panel string and title as AddTableNode, with fixed numbers 125 and
        // 352.
        refresher.Page = new DataPanel(StringLookup.GetString(-766472623), this, StringLookup.GetString(-766472800), 125, 352);
        refresher.Page.SetTitle(StringLookup.GetString(-765988542));
        var node = AddChildTreeNode(refresher.Page, parentNode);
        var binder = new SettingBinder(parentNode, node, false);
        // {31, 32, 33, 34} is exactly the combined value set of table nodes 1 and 3. Changing
        // either place means checking the other.
        binder.BindSettingsToValues(AllSettings, new System.Int32[] { 31, 32, 33, 34 });
        refresher.Page.AddSelectionRequested(new System.EventHandler(refresher.OnRefresh));
    }

    private void AddIgnitionNode2(System.Windows.Forms.TreeNode parentNode)
    {
        var exporter = new SettingsExporter { Owner = this };
        // Fixed numbers 126 and 353. The title string is shared with the table and injection
        // pages.
        exporter.PageHost = new DataPanel(StringLookup.GetString(-766472586), this, StringLookup.GetString(-766472800), 126, 353);
        exporter.PageHost.SetTitle(StringLookup.GetString(-765988542));
        var node = AddChildTreeNode(exporter.PageHost, parentNode);
        var binder = new SettingBinder(parentNode, node, false);
        // {35, 36, 37, 38} is the combined value set of table nodes 2 and 4.
        binder.BindSettingsToValues(AllSettings, new System.Int32[] { 35, 36, 37, 38 });
        exporter.PageHost.AddSelectionRequested(new System.EventHandler(exporter.ExportSettings));
    }

    /// <summary>
    /// Appends one item per ChartData returned for a single name lookup, using its description as
    /// text and its rank as value. No leading entry is inserted, so the box holds only what the
    /// lookup returns. comboBox is passed by ref, but the method only calls AddItem on it and never
    /// reassigns it.
    /// </summary>
    private void CopyPageItems(ref SettingComboBox2 comboBox)
    {
        ChartData profile;
        // The List enumerator is a struct and is walked with MoveNext directly. An empty result
        // adds nothing.
        System.Collections.Generic.List<ChartData>.Enumerator enumerator = tuneData.FindByName(StringLookup.GetString(-766300721)).GetEnumerator();
        while (enumerator.MoveNext()) {
            profile = enumerator.Current;
            comboBox.AddItem(profile.GetDescription(), profile.GetRank(), (ParameterSlot)null);
        }
    }

    /// <summary>
    /// Same pattern as the other node adders. The difference is that the binder is tied to
    /// SettingsHandler with the GEN1_ANY ECU type value instead of to setting values.
    /// </summary>
    private void AddSettingsNode(System.Windows.Forms.TreeNode parentNode)
    {
        var builder = new ChannelSetupBuilder { Owner = this };
        builder.Host = new DataPanel(StringLookup.GetString(-766472660), this, StringLookup.GetString(-766472504), 127, 354);
        var node = AddChildTreeNode(builder.Host, parentNode);
        var binder = new SettingBinder(parentNode, node, false);
        binder.BindVersionUpdates(SettingsHandler, FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN1_ANY);
        builder.Host.AddSelectionRequested(new System.EventHandler(builder.BuildLayout));
    }

    /// <summary>
    /// Copies one stored profile, looked up by number, into two 18-slot setting lists. It then
    /// raises the loaded event on each. If no profile has that number, or the profile is not
    /// cumulative, it shows a message with the number appended and changes nothing.
    /// </summary>
    private void LoadTable(FenleLin.ECUCom.ECUSetting primaryValues, FenleLin.ECUCom.ECUSetting secondaryValues, System.Int32 number)
    {
        ChartData profile;
        profile = tuneData.FindByNumber(number);
        if (ReferenceEquals(profile, null))
        {
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766472490) + number.ToString(), System.String.Empty, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.String.Empty, System.String.Empty, System.String.Empty, default(System.Nullable<StyledButton.ButtonStyle>), default(System.Nullable<StyledButton.ButtonStyle>), default(System.Nullable<StyledButton.ButtonStyle>));
            return;
        }
        // Non-cumulative profiles are rejected here. LoadSetting accepts them through its
        // per-index assignment branch.
        if (!profile.IsCumulative())
        {
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766472571) + number.ToString(), System.String.Empty, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.String.Empty, System.String.Empty, System.String.Empty, default(System.Nullable<StyledButton.ButtonStyle>), default(System.Nullable<StyledButton.ButtonStyle>), default(System.Nullable<StyledButton.ButtonStyle>));
            return;
        }
        // The fixed bound of 18 assumes that both profile arrays and both target lists have at
        // least 18 entries. A shorter array or list would throw inside the loop.
        for (System.Int32 i = (0); i < (18); i++)
        {
            // The secondary list is written through qpt, while the primary list uses the indexer.
            // LoadSetting's cumulative branch uses the same pairing.
            secondaryValues.GetList().qpt(i, profile.GetSecondaryValues()[i]);
            primaryValues.GetList()[i] = profile.GetPrimaryValues()[i];
        }
        // The loaded events are raised only after all 18 slots of both lists are written, so
        // listeners never see a half-copied table.
        primaryValues.SendLoadedEvent();
        secondaryValues.SendLoadedEvent();
    }

    /// <summary>
    /// Extends LoadTable. It also copies the profile's limit, label prefix and step, and accepts
    /// both cumulative and non-cumulative profiles. extraSetting is never written, only told it was
    /// loaded. Events are raised after every value is in place, and a warning follows if any
    /// non-zero secondary value reads back as zero.
    /// </summary>
    private void LoadSetting(
        FenleLin.ECUCom.ECUSetting primaryValues,
        FenleLin.ECUCom.ECUSetting secondaryValues,
        FenleLin.ECUCom.ECUSetting extraSetting,
        FenleLin.ECUCom.ECUSetting prefixSetting,
        FenleLin.ECUCom.ECUSetting stepSetting,
        FenleLin.ECUCom.ECUSetting limitSetting,
        System.Int32 number
    )
    {
        ChartData profile;
        System.Int32 i;
        System.Int32 j;
        System.Boolean allStored;
        profile = tuneData.FindByNumber(number);
        // An unknown number shows the same message as LoadTable and returns before anything is
        // written, including the limit.
        if (ReferenceEquals(profile, null))
        {
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766472490) + number.ToString(), System.String.Empty, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.String.Empty, System.String.Empty, System.String.Empty, default(System.Nullable<StyledButton.ButtonStyle>), default(System.Nullable<StyledButton.ButtonStyle>), default(System.Nullable<StyledButton.ButtonStyle>));
            return;
        }
        // The limit is written and announced before the table copy. So it is applied even if the
        // later steps warn.
        limitSetting.ValueIntNoScaleNativeUnit = profile.GetLimit();
        limitSetting.SendLoadedEvent();
        // Starts true. Only the non-cumulative branch can clear it, so cumulative profiles never
        // trigger the final warning.
        allStored = (true);
        if (profile.IsCumulative())
        {
            for (j = (0); j < (18); j++)
            {
                secondaryValues.GetList().qpt(j, profile.GetSecondaryValues()[j]);
                primaryValues.GetList()[j] = profile.GetPrimaryValues()[j];
            }
        }
        else
        {
            for (i = (0); i < (18); i++)
            {
                // Each secondary value is assigned, then read back on the next lines. For example,
                // if the profile holds 5 at slot i but the list reads 0 afterwards, allStored
                // becomes false. A stored 0 that was already 0 in the profile does not count.
                secondaryValues.GetList()[i] = profile.GetSecondaryValues()[i];
                primaryValues.GetList()[i] = profile.GetPrimaryValues()[i];
                if (secondaryValues.GetList()[i] == 0 && profile.GetSecondaryValues()[i] != 0)
                {
                    allStored = (false);
                }
            }
        }
        // Prefix and step are set after the table copy but before any loaded event. Listeners on
        // the table events therefore already see the new prefix and step.
        prefixSetting.ValueString = profile.GetLabelPrefix();
        stepSetting.ValueIntNoScaleNativeUnit = profile.GetStep();
        primaryValues.SendLoadedEvent();
        secondaryValues.SendLoadedEvent();
        extraSetting.SendLoadedEvent();
        prefixSetting.SendLoadedEvent();
        stepSetting.SendLoadedEvent();
        // The warning is shown only after all loaded events have fired. The values that did store
        // stay in place.
        if (!allStored)
        {
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766472523), System.String.Empty, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.String.Empty, System.String.Empty, System.String.Empty, default(System.Nullable<StyledButton.ButtonStyle>), default(System.Nullable<StyledButton.ButtonStyle>), default(System.Nullable<StyledButton.ButtonStyle>));
        }
    }

    /// <summary>
    /// Fills a combo box with the actuator table's entries, filtered by the requested operand kind.
    /// Input accepts entries marked Input or Both, and Output accepts Output or Both. Any other
    /// kind passes every entry through, because neither filter applies.
    /// </summary>
    private void FillTableRows(SettingComboBox2 comboBox, ActuatorTable.OperandKind kind)
    {
        ActuatorTable.ActuatorEntry entry;
        System.Collections.Generic.List<ActuatorTable.ActuatorEntry>.Enumerator enumerator = mapDataSource.Entries.GetEnumerator();
        while (enumerator.MoveNext())
        {
            entry = enumerator.Current;
            // Worked case: with kind Input, an entry of kind Output fails both inequality tests,
            // so it is skipped. An entry of kind Both passes.
            if (ActuatorTable.OperandKind.Input == kind && entry.Kind != ActuatorTable.OperandKind.Both && entry.Kind != ActuatorTable.OperandKind.Input)
            {
                continue;
            }
            if (kind == ActuatorTable.OperandKind.Output && entry.Kind != ActuatorTable.OperandKind.Both && entry.Kind != ActuatorTable.OperandKind.Output)
            {
                continue;
            }
            // Each item carries its own ParameterSlot. Its text falls back to entry.Name when
            // Description is null or empty, and its category is always AIN.
            var slot = new ParameterSlot(null);
            slot.SetText(System.String.IsNullOrEmpty(entry.Description) ? entry.Name : entry.Description);
            slot.SetKind(ParameterStore.ParameterCategory.AIN);
            // The item value is entry.Code, which is what the bound setting stores. BuildValueText
            // later turns that code back into a description through mapDataSource.
            comboBox.AddItem(entry.Name, entry.Code, slot);
        }
    }

    /// <summary>
    /// Always puts a first item with value 0 at the top. With singleList it then adds the profiles
    /// from one name lookup in lookup order. Otherwise it merges three lookups and orders them
    /// through the cached selector, so the order depends on that selector and not on the lookup
    /// order.
    /// </summary>
    private void FillSettingNames(SettingComboBox2 comboBox, System.Boolean singleList)
    {
        ChartData profile;
        comboBox.AddItem(StringLookup.GetString(-766300711), 0, (ParameterSlot)null);
        if (singleList)
        {
            System.Collections.Generic.List<ChartData>.Enumerator enumerator = tuneData.FindByName(StringLookup.GetString(-766300721)).GetEnumerator();
            while (enumerator.MoveNext())
            {
                profile = enumerator.Current;
                comboBox.AddItem(profile.GetDescription(), profile.GetRank(), (ParameterSlot)null);
            }
        }
        else
        {
            // The list returned by the first lookup receives the other two groups through
            // AddRange. A profile returned by more than one lookup would appear more than once.
            System.Collections.Generic.List<ChartData> profiles = tuneData.FindByName(StringLookup.GetString(-766475377));
            profiles.AddRange(tuneData.FindByName(StringLookup.GetString(-766089216)));
            profiles.AddRange(tuneData.FindByName(StringLookup.GetString(-766300721)));
            // The key selector delegate is created once and stored in
            // DelegateCache.ItemTextSelector on first use. Later calls reuse it. OrderBy is a
            // stable sort, so profiles with equal keys keep their merged order.
            System.Collections.Generic.List<ChartData>.Enumerator sorted = System.Linq.Enumerable.ToList(
                System.Linq.Enumerable.OrderBy(profiles, DelegateCache.ItemTextSelector ?? (DelegateCache.ItemTextSelector = DelegateCache.Instance.ItemText))
            ).GetEnumerator();
            while (sorted.MoveNext())
            {
                ChartData item = sorted.Current;
                comboBox.AddItem(item.GetDescription(), item.GetRank(), (ParameterSlot)null);
            }
        }
    }

    /// <summary>
    /// Builds one channel's settings section into layout. The section has name, optional source and
    /// page selectors, type and apply choices, value inputs, edit, interpolate and capture buttons,
    /// two linked table panels, and range limits. Every control binds to a setting whose key starts
    /// with handler.KeyPrefix. After the controls exist it wires refresh and link handlers to
    /// selection, load and version events, and runs each handler once so the section matches
    /// current values.
    /// </summary>
    private void AddEngineTypeSettings(SettingsLayout layout, DataPanel page, System.Int32 number, ActuatorTable.OperandKind kind, System.String keyPrefix, System.String title, FenleLin.ECUCom.ECUSetting watchedSetting, System.Int32 index, System.Int32 channelIndex)
    {
        var handler = new EngineTypeSetupHandler();
        handler.Owner = this;
        handler.ChannelIndex = channelIndex;
        handler.Index = index;
        handler.Builder = layout;
        // The full key prefix is keyPrefix, a separator string and the number. For example,
        // keyPrefix P and number 3 give P, the separator, then 3. BuildValueText and AddValueNode
        // rebuild the same prefix to reach these settings.
        handler.KeyPrefix = keyPrefix + StringLookup.GetString(-766034436) + number.ToString();
        // ForceGen2 is decided purely by a string prefix test on keyPrefix. Nothing else in this
        // method reads it.
        handler.ForceGen2 = keyPrefix.StartsWith(StringLookup.GetString(-766472344));
        handler.Builder.AddGroup(StringLookup.GetString(-766350699), false, false);
        System.EventHandler refreshHandler;
        SettingComboBox2 outputTypeBox;
        EcuSettingPanel firstPanel;
        AutoSizeButton offsetButton;
        EcuSettingPanel secondPanel;
        AutoSizeButton editButton;
        AutoSizeButton linearButton;
        AutoSizeButton curveButton;
        AutoSizeButton firstCaptureButton;
        AutoSizeButton secondCaptureButton;
        System.EventHandler linkHandler;
        // The extra header line is added only for Input sections.
        if (ActuatorTable.OperandKind.Input == kind)
        {
            var headerLabel = new System.Windows.Forms.Label();
            headerLabel.ForeColor = System.Drawing.Color.White;
            headerLabel.AutoSize = true;
            headerLabel.Text = StringLookup.GetString(-766472347);
            handler.Builder.CreateOneLineControl(headerLabel, System.String.Empty, System.String.Empty, 501);
        }
        handler.Builder.AddGroup(title, false, false);
        var nameBox = new SettingTextBox();
        nameBox.BindSetting(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766429165)]);
        handler.Builder.CreateOneLineControl(nameBox, StringLookup.GetString(-766071907), System.String.Empty, (0));
        // Both selectors start null. They are created together, and only inside the next block, so
        // a non-null FirstSelector always implies a non-null SecondSelector. The event wiring near
        // the end depends on that.
        handler.FirstSelector = (null);
        handler.SecondSelector = (null);
        // The source and page controls are added only for five specific key prefixes, and only
        // when a page is supplied. These are the same five labels that AddValueNode treats
        // specially. With a null page this whole block is skipped, even for those prefixes.
        if (((keyPrefix == StringLookup.GetString(-766494151)) || (keyPrefix == StringLookup.GetString(-766472202)) || (keyPrefix == StringLookup.GetString(-766472295)) || (keyPrefix == StringLookup.GetString(-766472276)) || (keyPrefix == StringLookup.GetString(-766472257))) && !ReferenceEquals(page, null))
        {
            handler.FirstSelector = new SettingComboBox2();
            // The first item has the same text in both cases, but its value differs: 0 for Output
            // and 1 otherwise. The second item is always 2, and BuildValueText checks for that
            // value.
            if (kind == ActuatorTable.OperandKind.Output)
            {
                handler.FirstSelector.AddItem(StringLookup.GetString(-766350252), 0, (ParameterSlot)null);
            }
            else
            {
                handler.FirstSelector.AddItem(StringLookup.GetString(-766350252), 1, (ParameterSlot)null);
            }
            handler.FirstSelector.AddItem(StringLookup.GetString(-766248086), 2, (ParameterSlot)null);
            handler.FirstSelector.BindSetting(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766482455)]);
            handler.Builder.CreateOneLineControl(handler.FirstSelector, StringLookup.GetString(-766350330), System.String.Empty, (0));
            var modeBox = new SettingComboBox2();
            modeBox.AddItem(StringLookup.GetString(-766248315), 0, (ParameterSlot)null);
            modeBox.AddItem(StringLookup.GetString(-766472126), 1, (ParameterSlot)null);
            modeBox.BindSetting(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766248266)]);
            handler.Builder.CreateOneLineControl(modeBox, StringLookup.GetString(-766248124), System.String.Empty, (502));
            handler.Builder.AddGroup(StringLookup.GetString(-766350114), false, false);
            var sourceBox = new SettingComboBox2();
            sourceBox.AddItem(StringLookup.GetString(-766248402), 0, (ParameterSlot)null);
            sourceBox.AddItem(StringLookup.GetString(-766248242), 1, (ParameterSlot)null);
            sourceBox.BindSetting(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766472089)]);
            handler.Builder.CreateOneLineControl(sourceBox, StringLookup.GetString(-766472185), System.String.Empty, (10000));
            var firstPageBox = new SettingComboBox2();
            AddPageEntries(firstPageBox, PageKind.Channels);
            firstPageBox.BindSetting(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766472150)]);
            handler.Builder.CreateOneLineControl(firstPageBox, StringLookup.GetString(-766301285), System.String.Empty, (10000));
            // Each page box gets a companion control button tied to the page and layout. The
            // number passed matches the one given to CreateOneLineControl for that box (10000 or
            // 12000).
            AddControlButton(firstPageBox, page, handler.Builder, 10000);
            var secondPageBox = new SettingComboBox2();
            AddPageEntries(secondPageBox, PageKind.Channels);
            secondPageBox.BindSetting(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766472137)]);
            handler.Builder.CreateOneLineControl(secondPageBox, StringLookup.GetString(-766248323), System.String.Empty, (12000));
            AddControlButton(secondPageBox, page, handler.Builder, 12000);
            handler.SecondSelector = new SettingComboBox2();
            // WriteStatusLines fills the second selector's items before it is bound. Filling
            // before binding is the order used for every combo box here.
            WriteStatusLines(handler.SecondSelector, true);
            handler.SecondSelector.BindSetting(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766471979)]);
            handler.Builder.CreateOneLineControl(handler.SecondSelector, StringLookup.GetString(-766248430), System.String.Empty, (11000));
        }
        handler.Builder.AddGroup(StringLookup.GetString(-766350252), false, false);
        handler.EngineTypeSelector = new SettingComboBox2();
        // Items come from FillTableRows with the same kind, so only compatible actuator entries
        // can be chosen.
        FillTableRows(handler.EngineTypeSelector, kind);
        handler.EngineTypeSelector.BindSetting(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766417900)]);
        handler.Builder.CreateOneLineControl(handler.EngineTypeSelector, StringLookup.GetString(-766301285), System.String.Empty, (40));
        handler.ApplySelector = new SettingComboBox2();
        // false gives the merged and sorted profile list, with the value-0 entry first.
        FillSettingNames(handler.ApplySelector, false);
        handler.ApplySelector.BindSetting(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766471952)]);
        handler.Builder.CreateOneLineControl(handler.ApplySelector, StringLookup.GetString(-766261094), System.String.Empty, (1));
        outputTypeBox = new SettingComboBox2();
        // The item values (255, then 4 to 67) are stored as they are into the bound setting. They
        // are not contiguous, so code that reads this setting must expect exactly these values.
        outputTypeBox.AddItem(StringLookup.GetString(-765999985), 255, (ParameterSlot)null);
        outputTypeBox.AddItem(StringLookup.GetString(-766472050), 4, (ParameterSlot)null);
        outputTypeBox.AddItem(StringLookup.GetString(-766472040), 8, (ParameterSlot)null);
        outputTypeBox.AddItem(StringLookup.GetString(-766472045), 16, (ParameterSlot)null);
        outputTypeBox.AddItem(StringLookup.GetString(-766268785), 32, (ParameterSlot)null);
        outputTypeBox.AddItem(StringLookup.GetString(-766268767), 64, (ParameterSlot)null);
        outputTypeBox.AddItem(StringLookup.GetString(-766472018), 65, (ParameterSlot)null);
        outputTypeBox.AddItem(StringLookup.GetString(-766472006), 66, (ParameterSlot)null);
        outputTypeBox.AddItem(StringLookup.GetString(-766472010), 67, (ParameterSlot)null);
        outputTypeBox.BindSetting(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766276140)]);
        handler.Builder.CreateOneLineControl(outputTypeBox, StringLookup.GetString(-766377756), System.String.Empty, (100));
        var streamBox = new SettingComboBox2();
        ConfigureStreamFields(streamBox);
        streamBox.BindSetting(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766352871)]);
        handler.Builder.CreateOneLineControl(streamBox, StringLookup.GetString(-766352874), System.String.Empty, (2));
        // The offset button starts hidden. It is placed as an extra control on FirstBox's line,
        // and its click goes to handler.OnOffsetChanged.
        offsetButton = new AutoSizeButton();
        offsetButton.Visible = false;
        offsetButton.BackColor = System.Drawing.Color.Transparent;
        offsetButton.Text = StringLookup.GetString(-766471870);
        offsetButton.Width = 100;
        offsetButton.Height = 22;
        offsetButton.Click += new System.EventHandler(handler.OnOffsetChanged);
        handler.FirstBox = new EcuSettingInput();
        handler.FirstBox.Bind(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766430422)]);
        handler.Builder.CreateOneLineControl(handler.FirstBox, StringLookup.GetString(-766417631), System.String.Empty, (3), offsetButton);
        handler.MiscSelector = new SettingComboBox2();
        handler.MiscSelector.AddItem(StringLookup.GetString(-766471853), 0, (ParameterSlot)null);
        handler.MiscSelector.AddItem(StringLookup.GetString(-766089216), 1, (ParameterSlot)null);
        handler.MiscSelector.AddItem(StringLookup.GetString(-766471923), 2, (ParameterSlot)null);
        handler.MiscSelector.AddItem(StringLookup.GetString(-766471744), 3, (ParameterSlot)null);
        handler.MiscSelector.BindSetting(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766483091)]);
        handler.Builder.CreateOneLineControl(handler.MiscSelector, StringLookup.GetString(-766471805), System.String.Empty, (10));
        var noteBox = new SettingTextBox();
        noteBox.BindSetting(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766349633)]);
        handler.Builder.CreateOneLineControl(noteBox, StringLookup.GetString(-766349493), System.String.Empty, (90));
        handler.Builder.AddGroup(StringLookup.GetString(-766373124), false, false);
        editButton = new AutoSizeButton();
        editButton.BackColor = System.Drawing.Color.Transparent;
        editButton.Text = StringLookup.GetString(-766484107);
        editButton.Width = 160;
        editButton.Height = 22;
        handler.Builder.CreateOneLineControl(editButton, StringLookup.GetString(-766484196), System.String.Empty, (11));
        // Click handlers are attached after the control is placed. Each handler method lives on
        // the shared EngineTypeSetupHandler, which holds references to the selectors and boxes it
        // needs.
        editButton.Click += new System.EventHandler(handler.OnEditValues);
        linearButton = new AutoSizeButton();
        linearButton.BackColor = System.Drawing.Color.Transparent;
        linearButton.Text = StringLookup.GetString(-766471789);
        linearButton.Width = 120;
        linearButton.Height = 22;
        curveButton = new AutoSizeButton();
        curveButton.BackColor = System.Drawing.Color.Transparent;
        curveButton.Text = StringLookup.GetString(-766471747);
        curveButton.Width = 120;
        curveButton.Height = 22;
        handler.Builder.CreateOneLineControl(linearButton, StringLookup.GetString(-766471609), System.String.Empty, (13), curveButton);
        linearButton.Click += new System.EventHandler(handler.OnInterpolateLinear);
        curveButton.Click += new System.EventHandler(handler.OnInterpolateCurve);
        firstCaptureButton = new AutoSizeButton();
        firstCaptureButton.BackColor = System.Drawing.Color.Transparent;
        firstCaptureButton.Text = StringLookup.GetString(-766471577);
        firstCaptureButton.Width = 120;
        firstCaptureButton.Height = 22;
        secondCaptureButton = new AutoSizeButton();
        secondCaptureButton.BackColor = System.Drawing.Color.Transparent;
        secondCaptureButton.Text = StringLookup.GetString(-766471670);
        secondCaptureButton.Width = 120;
        secondCaptureButton.Height = 22;
        handler.Builder.CreateOneLineControl(firstCaptureButton, StringLookup.GetString(-766471649), System.String.Empty, (14), secondCaptureButton);
        // Both captured values are cleared before the capture buttons are wired, so the first
        // click always starts from an empty pair.
        handler.FirstValue = (default(System.Nullable<System.Double>));
        handler.SecondValue = (default(System.Nullable<System.Double>));
        firstCaptureButton.Click += new System.EventHandler(handler.OnFirstCaptured);
        secondCaptureButton.Click += new System.EventHandler(handler.OnSecondCaptured);
        // The two panels use the same two setting keys with primary and secondary swapped. The
        // first panel uses ChannelIndex as its value index and shows markers. The second uses
        // Index and leaves markers at their default.
        firstPanel = new EcuSettingPanel();
        firstPanel.SetSecondarySetting(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766483275)]);
        firstPanel.SetPrimarySetting(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766483112)]);
        firstPanel.SetValueIndex(handler.ChannelIndex);
        firstPanel.SetShowMarkers(true);
        firstPanel.realtimeHandler = RealtimeData;
        firstPanel.SetDisplayOptions(handler.Builder);
        firstPanel.settingsHandler = SettingsHandler;
        handler.Builder.AddTableControl(firstPanel, StringLookup.GetString(-766471643), StringLookup.GetString(-766089198), StringLookup.GetString(-766484061), (11));
        secondPanel = new EcuSettingPanel();
        secondPanel.SetSecondarySetting(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766483112)]);
        secondPanel.SetPrimarySetting(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766483275)]);
        secondPanel.realtimeHandler = RealtimeData;
        secondPanel.SetDisplayOptions(handler.Builder);
        secondPanel.settingsHandler = SettingsHandler;
        secondPanel.SetValueIndex(handler.Index);
        handler.Builder.AddTableControl(secondPanel, StringLookup.GetString(-766471484), StringLookup.GetString(-766471431), StringLookup.GetString(-766008677), (12));
        handler.Builder.AddGroup(StringLookup.GetString(-766471543), false, false);
        handler.FourthSelector = new SettingComboBox2();
        handler.FourthSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
        handler.FourthSelector.AddItem(StringLookup.GetString(-766471521), 1, (ParameterSlot)null);
        handler.FourthSelector.AddItem(StringLookup.GetString(-766393907), 2, (ParameterSlot)null);
        handler.FourthSelector.AddItem(StringLookup.GetString(-766471516), 3, (ParameterSlot)null);
        handler.FourthSelector.BindSetting(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766483074)]);
        handler.Builder.CreateOneLineControl(handler.FourthSelector, StringLookup.GetString(-766471543), System.String.Empty, (101));
        var lowBox = new EcuSettingInput();
        lowBox.Bind(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766483195)]);
        handler.Builder.CreateOneLineControl(lowBox, StringLookup.GetString(-766484241), StringLookup.GetString(-766205634), (200));
        var highBox = new EcuSettingInput();
        highBox.Bind(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766483154)]);
        handler.Builder.CreateOneLineControl(highBox, StringLookup.GetString(-766484308), StringLookup.GetString(-766205634), (200));
        handler.SecondBox = new EcuSettingInput();
        handler.SecondBox.Bind(SettingsHandler[handler.KeyPrefix + StringLookup.GetString(-766483145)]);
        handler.Builder.CreateOneLineControl(handler.SecondBox, StringLookup.GetString(-766484120), System.String.Empty, (210));
        // Value-changed handlers are attached only now, after every control is bound. Binding
        // during construction therefore does not trigger OnApplyAll or ApplyEngineTypeDefaults.
        handler.ApplySelector.AddValueChanged(new System.EventHandler(handler.OnApplyAll));
        handler.EngineTypeSelector.AddValueChanged(new System.EventHandler(handler.ApplyEngineTypeDefaults));
        // One delegate instance is shared by every refresh trigger: selection commits, the
        // optional selectors' loaded events, the watched setting, version updates and loading
        // completion.
        refreshHandler = new System.EventHandler(handler.RefreshVisibleParameters);
        handler.EngineTypeSelector.AddSelectionCommitted(refreshHandler);
        handler.ApplySelector.AddSelectionCommitted(refreshHandler);
        handler.MiscSelector.AddSelectionCommitted(refreshHandler);
        handler.FourthSelector.AddSelectionCommitted(refreshHandler);
        // Checking FirstSelector alone is enough because SecondSelector is created in the same
        // block. This avoids reaching GetSetting on a null selector when the source block was
        // skipped.
        if (!ReferenceEquals(handler.FirstSelector, null))
        {
            handler.FirstSelector.GetSetting().SettingLoaded += refreshHandler;
            handler.FirstSelector.AddSelectionCommitted(refreshHandler);
            handler.SecondSelector.GetSetting().SettingLoaded += refreshHandler;
            handler.SecondSelector.AddSelectionCommitted(refreshHandler);
        }
        // watchedSetting is optional. A null means no external setting triggers refresh.
        if (!ReferenceEquals(watchedSetting, null))
        {
            watchedSetting.SettingChanged += refreshHandler;
        }
        SettingsHandler.VersionUpdated += refreshHandler;
        SettingsHandler.LoadingCompleted += refreshHandler;
        // Called once immediately so visibility reflects current values before any event fires.
        refreshHandler(this, System.EventArgs.Empty);
        // Relinks realtime data when the note text or the misc choice changes, or when loading
        // completes. It is also invoked once right away.
        linkHandler = new System.EventHandler(handler.LinkRealtimeData);
        noteBox.GetSetting().SettingChanged += linkHandler;
        handler.MiscSelector.GetSetting().SettingChanged += linkHandler;
        SettingsHandler.LoadingCompleted += linkHandler;
        linkHandler(this, System.EventArgs.Empty);
    }

    /// <summary>
    /// Builds a node caption from text. If the channel's name setting is non-empty, that name is
    /// appended between two wrapper strings. Otherwise the engine-type description from
    /// mapDataSource is appended, unless the source setting exists and equals 2. An empty name and
    /// empty description leave text unchanged.
    /// </summary>
    private System.String BuildValueText(System.String text, System.String keyPrefix, System.Int32 number)
    {
        System.String result;
        result = text;
        // The key suffixes used here match the name box, the FirstSelector and the
        // EngineTypeSelector bound in AddEngineTypeSettings. So the caption reflects what those
        // controls store.
        if (SettingsHandler[keyPrefix + StringLookup.GetString(-766034436) + number.ToString() + StringLookup.GetString(-766429165)].ValueString != System.String.Empty)
        {
            result = (result + (StringLookup.GetString(-765987775) + (SettingsHandler[keyPrefix + StringLookup.GetString(-766034436) + number.ToString() + StringLookup.GetString(-766429165)].ValueString + StringLookup.GetString(-766025061))));
        }
        else if (
            ReferenceEquals(SettingsHandler[keyPrefix + StringLookup.GetString(-766034436) + number.ToString() + StringLookup.GetString(-766482455)], null) ||
            (SettingsHandler[keyPrefix + StringLookup.GetString(-766034436) + number.ToString() + StringLookup.GetString(-766482455)].ValueIntNoScaleNativeUnit != 2)
        )
        {
            System.String description;
            description = mapDataSource.GetDescription(SettingsHandler[keyPrefix + StringLookup.GetString(-766034436) + number.ToString() + StringLookup.GetString(-766417900)].ValueIntNoScaleNativeUnit);
            // An empty description from mapDataSource adds nothing, so no empty wrapper is
            // appended.
            if (description != System.String.Empty)
            {
                result = (result + (StringLookup.GetString(-765987775) + (description + StringLookup.GetString(-766025061))));
            }
        }
        return result;
    }

    /// <summary>
    /// Adds a tree node for one channel, identified by label and id. It computes the panel number,
    /// captions the node with BuildValueText, and restricts the node through a binder chosen by
    /// label. It then subscribes handler.SaveValue to the version update and to this channel's
    /// name, engine-type and optional source settings.
    /// </summary>
    private void AddValueNode(System.Windows.Forms.TreeNode parentNode, ActuatorTable.OperandKind kind, System.String name, System.String label, System.Int32 id, System.String unit, System.Int32 minimum, System.Int32 maximum)
    {
        System.Int32 baseNumber;
        System.Int32 offset;
        System.EventHandler saveHandler;
        System.String pageKey = (StringLookup.GetString(-766471356));
        // Defaults are base 994 and offset = id, so an unmatched label gives 994 + id.
        baseNumber = ((994));
        offset = (id);
        if (label == StringLookup.GetString(-766494151))
        {
            baseNumber = ((994));
        }
        else if (label == StringLookup.GetString(-766492911))
        {
            baseNumber = ((1020));
        }
        else if (label == StringLookup.GetString(-766492692))
        {
            baseNumber = ((530));
        }
        else if (label == StringLookup.GetString(-766472202))
        {
            // For these four labels the offset is zeroed, so the panel number is fixed at 511 to
            // 514 whatever id is. By contrast, the label at 465 with id 3 gives 1023.
            offset = ((0));
            baseNumber = ((511));
        }
        else if (label == StringLookup.GetString(-766472295))
        {
            offset = ((0));
            baseNumber = ((512));
        }
        else if (label == StringLookup.GetString(-766472276))
        {
            offset = ((0));
            baseNumber = ((513));
        }
        else if (label == StringLookup.GetString(-766472257))
        {
            offset = ((0));
            baseNumber = ((514));
        }
        else if (label == StringLookup.GetString(-766508669))
        {
            baseNumber = ((465));
        }
        else if (label == StringLookup.GetString(-766508183))
        {
            baseNumber = ((470));
        }
        var handler = new SettingsActionHandler();
        handler.Owner = this;
        handler.Name = name;
        handler.Label = label;
        handler.Id = id;
        handler.Kind = kind;
        handler.Unit = unit;
        handler.Minimum = minimum;
        handler.Maximum = maximum;
        // The panel number is baseNumber + offset. The caption is the name plus the channel's
        // stored name or type description.
        handler.Page = new DataPanel(BuildValueText(name, label, id), this, pageKey, 137, baseNumber + offset);
        var node = AddChildTreeNode(handler.Page, parentNode);
        var binder = new SettingBinder(parentNode, node, false);
        if (label == StringLookup.GetString(-766494151))
        {
            // Ids not listed (for example 3, 4 or anything above 24) reach no case, so no version
            // binding is applied for them. Higher ids are bound to progressively smaller sets of
            // ECU types, down to GEN2_PRO alone for 23 and 24.
            switch (id)
            {
                case (1):
                case (2):
                    binder.BindVersionUpdates(
                        SettingsHandler,
                        (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.V1) |
                        (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.PRO) |
                        (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.STREET) |
                        (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.RACE) |
                        (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.SPORT) |
                        (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_PRO) |
                        (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_RACE) |
                        (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_SPORT)
                    );
                    break;
                case (5):
                case (6):
                case (7):
                case (8):
                    binder.BindVersionUpdates(
                        SettingsHandler,
                        (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.PRO) |
                        (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.RACE) |
                        (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.SPORT) |
                        (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_PRO) |
                        (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_RACE) |
                        (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_SPORT)
                    );
                    break;
                case (9):
                case (10):
                case (11):
                case (12):
                    binder.BindVersionUpdates(
                        SettingsHandler,
                        (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.PRO) |
                        (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_PRO) |
                        (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_RACE) |
                        (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_SPORT)
                    );
                    break;
                case (13):
                case (14):
                case (15):
                case (16):
                    binder.BindVersionUpdates(
                        SettingsHandler,
                        (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.PRO) |
                        (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_PRO) |
                        (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_RACE)
                    );
                    break;
                case (17):
                case (18):
                case (19):
                case (20):
                case (21):
                case (22):
                    binder.BindVersionUpdates(SettingsHandler, (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.PRO) | (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_PRO));
                    break;
                case (23):
                case (24):
                    binder.BindVersionUpdates(SettingsHandler, (FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_PRO));
                    break;
            }
        }
        else if ((label == StringLookup.GetString(-766508183)) || (label == StringLookup.GetString(-766508669)))
        {
            // Both labels bind to the same setting with the same allowed values {1, 172, 255}. The
            // four fixed-number labels below add 2 to that set, each with its own setting.
            binder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766482923)], new System.Int32[] { 1, 172, 255 });
        }
        else if (label == StringLookup.GetString(-766472202))
        {
            binder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766162166)], new System.Int32[] { 1, 2, 172, 255 });
        }
        else if (label == StringLookup.GetString(-766472295))
        {
            binder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766162146)], new System.Int32[] { 1, 2, 172, 255 });
        }
        else if (label == StringLookup.GetString(-766472276))
        {
            binder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766162142)], new System.Int32[] { 1, 2, 172, 255 });
        }
        else if (label == StringLookup.GetString(-766472257))
        {
            binder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766162122)], new System.Int32[] { 1, 2, 172, 255 });
        }
        else if (label == StringLookup.GetString(-766492911))
        {
            // This label is restricted through a predicate instead of a value list.
            // handler.IsFlagSupported decides for the given setting.
            binder.BindSettingToVersionPredicate(SettingsHandler, SettingsHandler[StringLookup.GetString(-766099295)], new System.Func<FenleLin.ECUCom.ECUSetting, System.Boolean>(handler.IsFlagSupported));
        }
        else if (label == StringLookup.GetString(-766492692))
        {
            binder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766251252)], new System.Int32[] { 1, 2, 172, 255 });
        }
        // One SaveValue delegate serves every trigger below.
        saveHandler = new System.EventHandler(handler.SaveValue);
        SettingsHandler.VersionUpdated += saveHandler;
        // The name and engine-type settings are subscribed without a null check, so both must
        // exist for this label and id. A null here would make += throw a NullReferenceException.
        SettingsHandler[label + StringLookup.GetString(-766034436) + id.ToString() + StringLookup.GetString(-766429165)].SettingChanged += saveHandler;
        SettingsHandler[label + StringLookup.GetString(-766034436) + id.ToString() + StringLookup.GetString(-766417900)].SettingChanged += saveHandler;
        // The source setting may be absent, so it is looked up and checked before subscribing.
        if (!ReferenceEquals(SettingsHandler[label + StringLookup.GetString(-766034436) + id.ToString() + StringLookup.GetString(-766482455)], null)) {
            SettingsHandler[label + StringLookup.GetString(-766034436) + id.ToString() + StringLookup.GetString(-766482455)].SettingChanged += saveHandler;
        }
        // The page's contents come from handler.ExportSettings when the panel raises its
        // selection-requested event.
        handler.Page.AddSelectionRequested(new System.EventHandler(handler.ExportSettings));
    }

    /// <summary>
    /// Returns false for a fixed list of seventeen ids, including 0, and true for every other id.
    /// For example, 101 gives false and 104 gives true.
    /// </summary>
    private System.Boolean IsEditableId(System.Int32 id)
    {
        return !((id == 101) || (id == 102) || (id == 120) || (id == 201) || (id == 202) || (id == 203) || (id == 204) || (id == 205) || (id == 206) || (id == 103) || (id == 117) || (id == 118) || (id == 119) || (id == 229) || (id == 230) || (id == 144) || (id == 0));
    }

    /// <summary>
    /// Returns true only for the sixteen ids added below. A new HashSet is built on every call, so
    /// adding an id means adding another Add line.
    /// </summary>
    private static System.Boolean IsTrackedId(System.Int32 id)
    {
        var ids = new System.Collections.Generic.HashSet<System.Int32>();
        ids.Add(121);
        ids.Add(160);
        ids.Add(166);
        ids.Add(130);
        ids.Add(131);
        ids.Add(132);
        ids.Add(133);
        ids.Add(134);
        ids.Add(135);
        ids.Add(136);
        ids.Add(137);
        ids.Add(113);
        ids.Add(154);
        ids.Add(165);
        ids.Add(122);
        ids.Add(159);
        var contains = ids.Contains(id);
        return contains;
    }
}
