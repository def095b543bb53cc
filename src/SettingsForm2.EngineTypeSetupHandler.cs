public sealed partial class SettingsForm2 : System.Windows.Forms.Form
{
  /// <summary>
  /// Builds the settings page for one indexed PDM channel; every field must be set before
  /// OnOpenPage runs, because it reads all of them.
  /// </summary>
  private sealed class IndexedPdmContext
  {
    public DataPanel Context;

    /// <summary>
    /// The channel number; it is formatted into the group title and placed in the middle of the
    /// combo box's setting key.
    /// </summary>
    public int Index;

    /// <summary>
    /// Chooses which rows appear: Pdm1 gets two extra combo entries and an extra group of three
    /// controls.
    /// </summary>
    public FenleLin.ECUCom.ECUSetting.ControllerId Model;

    public SettingsForm2 Owner;

    /// <summary>
    /// Put at the front of every setting key read here, so one method can serve several
    /// controllers' key sets.
    /// </summary>
    public string KeyPrefix;

    /// <summary>
    /// Lays out the page into Context and wires a LoadCompleteHandler to refresh it. The handler is
    /// both subscribed to LoadingCompleted and called once at the end, so the page is correct now
    /// and after later loads.
    /// </summary>
    internal void OnOpenPage(object e, System.EventArgs p)
    {
      SettingsForm2.LoadCompleteHandler handler = new SettingsForm2.LoadCompleteHandler();

      handler.view = this;

      handler.layout = new SettingsLayout(Context);

      handler.layout.AddGroup(string.Format(StringLookup.GetString(-766357323), Index), false, false);

      SettingComboBox2 comboBox = new SettingComboBox2();

      // The second argument is the stored setting value for the entry. The values are not
      // contiguous (0, 4, 6, 8, 12, 16, 18, 19), so the list position is not the stored value.
      comboBox.AddItem(StringLookup.GetString(-766052996), 0, default(ParameterSlot));

      comboBox.AddItem(StringLookup.GetString(-766357153), 4, default(ParameterSlot));

      comboBox.AddItem(StringLookup.GetString(-766357123), 6, default(ParameterSlot));

      comboBox.AddItem(StringLookup.GetString(-766357221), 8, default(ParameterSlot));

      comboBox.AddItem(StringLookup.GetString(-766357191), 12, default(ParameterSlot));

      comboBox.AddItem(StringLookup.GetString(-766357032), 16, default(ParameterSlot));

      comboBox.AddItem(StringLookup.GetString(-766357017), 18, default(ParameterSlot));

      comboBox.AddItem(StringLookup.GetString(-766357117), 19, default(ParameterSlot));

      // Pdm1 adds values 15 and 17 after 19, so its list is not in numeric order.
      if (Model == FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1)
      {
        comboBox.AddItem(StringLookup.GetString(-766357082), 15, default(ParameterSlot));

        comboBox.AddItem(StringLookup.GetString(-766356914), 17, default(ParameterSlot));
      }

      // The key is KeyPrefix, a looked-up text, Index and another looked-up text. With Index 3 the
      // number 3 sits between the two lookups.
      comboBox.BindSetting(Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766356887) + Index + StringLookup.GetString(-766356872)]);

      handler.layout.AddOneLineControl(comboBox, StringLookup.GetString(-766356981), string.Empty);

      if (Model == FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1)
      {
        SettingComboBox2 comboBox2 = new SettingComboBox2();

        // 65535 is the largest 16-bit unsigned value. It is offered as an entry beside 0, 60 and
        // 300.
        comboBox2.AddItem(StringLookup.GetString(-766160360), 65535, default(ParameterSlot));

        comboBox2.AddItem(StringLookup.GetString(-766356968), 0, default(ParameterSlot));

        comboBox2.AddItem(StringLookup.GetString(-766356939), 60, default(ParameterSlot));

        comboBox2.AddItem(StringLookup.GetString(-766356763), 300, default(ParameterSlot));

        comboBox2.BindSetting(Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766356843)]);

        handler.layout.AddOneLineControl(comboBox2, StringLookup.GetString(-766356802), string.Empty);

        EcuSettingInput input = new EcuSettingInput();

        input.Bind(Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766356666)]);

        handler.layout.AddOneLineControl(input, StringLookup.GetString(-766356635), StringLookup.GetString(-766356729));

        EcuSettingInput input2 = new EcuSettingInput();

        input2.Bind(Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766356718)]);

        handler.layout.AddOneLineControl(input2, StringLookup.GetString(-766356688), StringLookup.GetString(-766356729));
      }

      // Subscribing first and then invoking directly covers both cases: settings already loaded,
      // and settings loaded later.
      System.EventHandler value = new System.EventHandler(handler.RefreshWhenLoaded);

      Owner.SettingsHandler.LoadingCompleted += value;

      value(Owner, System.EventArgs.Empty);
    }
  }

  /// <summary>
  /// Builds a fixed, non-indexed setup page and hands the controls whose values decide visibility
  /// to a ChannelToggleHandler.
  /// </summary>
  private sealed class ChannelState
  {
    public DataPanel Context;

    public SettingsForm2 Owner;

    /// <summary>
    /// Creates three groups of combo boxes, bound displays and inputs, plus a reset button. The
    /// trailing numbers on table and one-line rows (201, 301 to 308, 501, 601, 1) tag rows so the
    /// toggle handler can address them by number. The method ends by wiring and running
    /// OnChannelChanged.
    /// </summary>
    internal void BuildSetupPage(object e, System.EventArgs p)
    {
      SettingsForm2.ChannelToggleHandler handler = new SettingsForm2.ChannelToggleHandler();

      handler.Channel = this;

      handler.Panel = new SettingsLayout(Context);

      handler.Panel.AddGroup(StringLookup.GetString(-766375723), false, false);

      // EnableBox, SecondBox and ThirdBox are stored on the handler rather than in locals because
      // OnChannelChanged reads them later.
      handler.EnableBox = new SettingComboBox2();

      handler.EnableBox.AddItem(StringLookup.GetString(-766311296), 0, default(ParameterSlot));

      handler.EnableBox.AddItem(StringLookup.GetString(-766375687), 1, default(ParameterSlot));

      handler.EnableBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766375805)]);

      handler.Panel.AddOneLineControl(handler.EnableBox, StringLookup.GetString(-766375769), string.Empty);

      SettingsDisplayControl item = Owner.CreateSettingBinding(StringLookup.GetString(-766092665), handler.Panel);

      handler.Panel.AddTableControl(item, StringLookup.GetString(-766375616), StringLookup.GetString(-766375598), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 201);

      // Adds eight numbered rows. Row i gets tag 300 + i, so i = 1 gives 301 and i = 8 gives 308.
      for (int i = 1; i <= 8; i++)
      {
        SettingsDisplayControl item2 = Owner.CreateSettingBinding(StringLookup.GetString(-766375558) + i + StringLookup.GetString(-766353337), handler.Panel);

        handler.Panel.AddTableControl(item2, StringLookup.GetString(-766376049) + i + StringLookup.GetString(-766375652), StringLookup.GetString(-766375598), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 300 + i);
      }

      handler.Panel.AddGroup(StringLookup.GetString(-766375633), false, false);

      handler.SecondBox = new SettingComboBox2();

      handler.SecondBox.AddItem(StringLookup.GetString(-766160180), 0, default(ParameterSlot));

      handler.SecondBox.AddItem(StringLookup.GetString(-766299448), 1, default(ParameterSlot));

      handler.SecondBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766375628)]);

      handler.Panel.AddOneLineControl(handler.SecondBox, StringLookup.GetString(-766375633), string.Empty);

      EcuSettingInput input = new EcuSettingInput();

      input.Bind(Owner.SettingsHandler[StringLookup.GetString(-766375447)]);

      // Three inputs share tag 501, so the handler can treat them as one unit.
      handler.Panel.CreateOneLineControl(input, StringLookup.GetString(-766375540), StringLookup.GetString(-766087857), 501);

      EcuSettingInput input2 = new EcuSettingInput();

      input2.Bind(Owner.SettingsHandler[StringLookup.GetString(-766375530)]);

      handler.Panel.CreateOneLineControl(input2, StringLookup.GetString(-766375348), StringLookup.GetString(-766272609), 501);

      EcuSettingInput input3 = new EcuSettingInput();

      input3.Bind(Owner.SettingsHandler[StringLookup.GetString(-766375339)]);

      handler.Panel.CreateOneLineControl(input3, StringLookup.GetString(-766375413), StringLookup.GetString(-766375404), 501);

      handler.Panel.AddGroup(StringLookup.GetString(-766375390), false, false);

      handler.ThirdBox = new SettingComboBox2();

      handler.ThirdBox.AddItem(StringLookup.GetString(-765987255), 0, default(ParameterSlot));

      handler.ThirdBox.AddItem(StringLookup.GetString(-766310908), 1, default(ParameterSlot));

      handler.ThirdBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766375371)]);

      handler.Panel.AddOneLineControl(handler.ThirdBox, StringLookup.GetString(-766375192), string.Empty);

      SettingsDisplayControl item3 = Owner.CreateSettingBinding(StringLookup.GetString(-766375181), handler.Panel);

      handler.Panel.AddTableControl(item3, StringLookup.GetString(-766375275), StringLookup.GetString(-766375239), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 601);

      handler.Panel.AddGroup(StringLookup.GetString(-766375074), false, false);

      EcuSettingInput input4 = new EcuSettingInput();

      input4.Bind(Owner.SettingsHandler[StringLookup.GetString(-766375068)]);

      handler.Panel.CreateOneLineControl(input4, StringLookup.GetString(-766348870), StringLookup.GetString(-766087857), 1);

      EcuSettingInput input5 = new EcuSettingInput();

      input5.Bind(Owner.SettingsHandler[StringLookup.GetString(-766375156)]);

      handler.Panel.CreateOneLineControl(input5, StringLookup.GetString(-765998144), StringLookup.GetString(-766375147), 1);

      // The reset button is added without a label and is 140 pixels wide. Its click goes to
      // OnResetClicked on this object, not on the handler.
      AutoSizeButton button = new AutoSizeButton();

      button.Visible = true;

      button.BackColor = System.Drawing.Color.Transparent;

      button.Text = StringLookup.GetString(-766375112);

      button.Width = 140;

      handler.Panel.AddOneLineControl(button, string.Empty, string.Empty);

      button.Click += new System.EventHandler(OnResetClicked);

      // A single delegate is attached to six sources: one setting's change event, and both the
      // load event and the commit event of each of the three combo boxes. Any of them re-evaluates
      // the page.
      System.EventHandler value = new System.EventHandler(handler.OnChannelChanged);

      Owner.SettingsHandler[StringLookup.GetString(-766095579)].SettingChanged += value;

      handler.EnableBox.GetSetting().SettingLoaded += value;

      handler.EnableBox.AddSelectionCommitted(value);

      handler.SecondBox.GetSetting().SettingLoaded += value;

      handler.SecondBox.AddSelectionCommitted(value);

      handler.ThirdBox.GetSetting().SettingLoaded += value;

      handler.ThirdBox.AddSelectionCommitted(value);

      // Called once by hand so the first display matches the current values before any event
      // fires.
      value(Owner, System.EventArgs.Empty);
    }

    /// <summary>
    /// Queues controller command 70 with both numeric arguments set to 0 for MAINECU. When polling
    /// is not active a click does nothing and nothing is queued.
    /// </summary>
    internal void OnResetClicked(object e, System.EventArgs p)
    {
      if (Owner.PollingActive)
      {
        Owner.QueueCommandWithMask(FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, 70, 0, 0, null);
      }
    }
  }

  /// <summary>
  /// Handles a file dropped on the form. It acts only when exactly one file is dropped; zero or
  /// several files are ignored. Being async void, it returns to the drag-drop caller at the first
  /// await.
  /// </summary>
  private async void HandleDroppedFile(object sender, System.Windows.Forms.DragEventArgs e)
  {
    // The FileDrop format yields an array of full paths.
    string[] array = (string[])e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop);

    if (array.Length == 1)
    {
      if (IsSettingsFile(array[0]))
      {
        // The second argument is true only when the current pressure unit is PSI.
        await LoadFileAsync(array[0], UnitSettings.current == UnitSettings.UnitsPressure.PSI);
      }
      else if (IsLogFile(array[0]))
      {
        LoadSettingsFile(array[0]);
      }
    }
  }

  /// <summary>
  /// Builds the page for one numbered channel, which includes a script editor, and renames the
  /// panel when the value it watches changes.
  /// </summary>
  private sealed class ChannelPageHandler2
  {
    public DataPanel Context;

    public SettingsForm2 Owner;

    public int ChannelIndex;

    /// <summary>
    /// Renames the panel to the key Owner builds from ChannelIndex, so the panel's name follows the
    /// channel.
    /// </summary>
    internal void OnValueChanged(object e, System.EventArgs p)
    {
      Context.Rename(Owner.BuildIndexedKey(ChannelIndex));
    }

    /// <summary>
    /// Builds the channel page into Context. The fields, selectors and script editor are stored on
    /// a ChannelPageState2, whose handlers are then wired. Each key is a looked-up text, then
    /// ChannelIndex, then a suffix text, so every channel's controls bind to their own settings.
    /// </summary>
    internal void BuildChannelPage(object e, System.EventArgs p)
    {
      SettingsForm2.ChannelPageState2 state = new SettingsForm2.ChannelPageState2();

      state.Owner = this;

      state.ItemList = new SettingsLayout(Context);

      state.ItemList.AddGroup(StringLookup.GetString(-766333713) + ChannelIndex, false, false);

      SettingTextBox textBox = new SettingTextBox();

      textBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766333815) + ChannelIndex + StringLookup.GetString(-766000347)]);

      state.ItemList.AddOneLineControl(textBox, StringLookup.GetString(-766071907), string.Empty);

      SettingComboBox2 comboBox = new SettingComboBox2();

      comboBox.AddItem(StringLookup.GetString(-766301270), 0, default(ParameterSlot));

      comboBox.AddItem(StringLookup.GetString(-766300574), 1, default(ParameterSlot));

      comboBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766333815) + ChannelIndex + StringLookup.GetString(-766299450)]);

      state.ItemList.AddOneLineControl(comboBox, StringLookup.GetString(-766299448), string.Empty);

      state.Selector = new SettingComboBox2();

      state.Selector.AddItem(StringLookup.GetString(-766333807), 0, default(ParameterSlot));

      state.Selector.AddItem(StringLookup.GetString(-766296557), 1, default(ParameterSlot));

      state.Selector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766333815) + ChannelIndex + StringLookup.GetString(-766369740)]);

      state.ItemList.AddOneLineControl(state.Selector, StringLookup.GetString(-766309853), string.Empty);

      EcuSettingInput input = new EcuSettingInput();

      input.Bind(Owner.SettingsHandler[StringLookup.GetString(-766333815) + ChannelIndex + StringLookup.GetString(-766334444)]);

      // This input is tagged 100, a number the state's handlers can use to show or hide it.
      state.ItemList.CreateOneLineControl(input, StringLookup.GetString(-766278117), StringLookup.GetString(-766296420), 100);

      // The third argument is true here and false for every other group on these pages.
      state.ItemList.AddGroup(StringLookup.GetString(-766333778), false, true);

      state.ScriptBox = new CodeEditor
      {
        Width = 700,
        Height = 450,
        EditorText = string.Empty
      };

      // Loads the editor with the text given by the executable's directory joined with a looked-up
      // string. The empty EditorText set in the initializer is replaced at once.
      state.ScriptBox.SetText(System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + StringLookup.GetString(-766365067));

      // Both action buttons are added with a null third argument.
      state.ScriptBox.AddActionButton(StringLookup.GetString(-766333622), StringLookup.GetString(-766333616), null);

      state.ScriptBox.AddActionButton(StringLookup.GetString(-766333513), StringLookup.GetString(-766333350), null);

      // The editor's compile request goes to state.RunScript.
      state.ScriptBox.AddCompileRequested(new System.EventHandler(state.RunScript));

      state.ItemList.CreateOneLineControl(state.ScriptBox, string.Empty, string.Empty, 1001);

      // ReadScriptResult runs when the channel's script-related setting changes, after every
      // settings load, and once right away.
      System.EventHandler value = new System.EventHandler(state.ReadScriptResult);

      Owner.SettingsHandler[StringLookup.GetString(-766333815) + ChannelIndex + StringLookup.GetString(-766365006)].SettingChanged += value;

      Owner.SettingsHandler.LoadingCompleted += value;

      value(Owner, System.EventArgs.Empty);

      // UpdateScriptState is wired apart from ReadScriptResult. It follows the Selector's load and
      // commit events as well as LoadingCompleted, and runs once so the editor starts in the right
      // state.
      System.EventHandler value2 = new System.EventHandler(state.UpdateScriptState);

      state.Selector.GetSetting().SettingLoaded += value2;

      state.Selector.AddSelectionCommitted(value2);

      Owner.SettingsHandler.LoadingCompleted += value2;

      value2(Owner, System.EventArgs.Empty);
    }
  }

  /// <summary>
  /// Holds the selectors that decide which groups of a page are shown. UpdateMenuItems turns their
  /// current values into show and hide calls on Builder.
  /// </summary>
  private sealed class ItemContext
  {
    public SettingsLayout Builder;

    public SettingComboBox2 ModeSelector;

    public SettingComboBox2 SecondarySelector;

    public SettingComboBox2 ThirdSelector;

    public System.Collections.Generic.List<SettingComboBox2> ExtraSelectors;

    public SettingsForm2.FormReferenceHolder Tracker;

    /// <summary>
    /// Returns at once while settings are loading, so half-loaded values cannot drive visibility;
    /// some call after loading must redo it. The mode value picks groups 1 and 10: mode 1 shows
    /// only 1, mode 2 shows both, and any other value hides both. Example: mode 2, secondary 0,
    /// third 5, extras [0, 1] shows groups 1, 10, 100, 20 and 1002.
    /// </summary>
    internal void UpdateMenuItems(object e, System.EventArgs p)
    {
      if (Tracker.Owner.SettingsHandler.IsLoading)
      {
        return;
      }

      if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 1)
      {
        Builder.ShowGroup(1);

        Builder.HideGroup(10);
      }
      else if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 2)
      {
        Builder.ShowGroup(1);

        Builder.ShowGroup(10);
      }
      else
      {
        Builder.HideGroup(1);

        Builder.HideGroup(10);
      }

      // Reset the dependent groups to hidden first, so each call starts from a known state and
      // only the current selections re-show them.
      Builder.HideGroup(100);

      Builder.HideGroup(101);

      Builder.HideGroup(20);

      // Only groups 1001 to 1003 are reset here.
      Builder.HideGroup(1001);

      Builder.HideGroup(1002);

      Builder.HideGroup(1003);

      // With mode 0 every dependent group stays hidden, whatever the other selectors hold.
      if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
      {
        // Exactly one of groups 100 and 101 is shown: 100 when the secondary value is 0, 101 for
        // any other value.
        if (SecondarySelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
        {
          Builder.ShowGroup(100);
        }
        else
        {
          Builder.ShowGroup(101);
        }

        if (ThirdSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
        {
          Builder.ShowGroup(20);
        }

        // Extra selector i controls group 1001 + i, so the first extra controls 1001 and the
        // second controls 1002.
        for (int i = 0; i < ExtraSelectors.Count; i++)
        {
          if (ExtraSelectors[i].GetSetting().ValueIntNoScaleNativeUnit != 0)
          {
            Builder.ShowGroup(1001 + i);
          }
        }
      }

      // Relayout runs after all show and hide calls, so the page is rearranged once per update.
      Builder.Relayout();
    }
  }

  /// <summary>
  /// Holds five selectors whose values decide which groups of a page are visible.
  /// RefreshVisibleItems applies the rules.
  /// </summary>
  private sealed class LayoutContext3
  {
    public SettingsLayout Builder;

    public SettingComboBox2 PrimarySelector;

    public SettingComboBox2 ModeSelector;

    public SettingComboBox2 TertiarySelector;

    public SettingComboBox2 FlagSelector;

    public SettingComboBox2 ExtraFlagSelector;

    public SettingsForm2.ExtendedPanelBuilder State;

    /// <summary>
    /// Skips work while loading. With the primary value non-zero, the mode value picks groups. Mode
    /// 0 shows 10, 11 and 111 and hides 12. Modes 3 to 7 show 10 and 12 and hide 11, and 111 stays
    /// hidden. Any other mode shows 10, 12 and 111. With the primary value zero, groups 10 to 12
    /// are hidden.
    /// </summary>
    internal void RefreshVisibleItems(object e, System.EventArgs p)
    {
      if (State.Owner.SettingsHandler.IsLoading)
      {
        return;
      }

      // Groups 111 and 800 are hidden before the branches, so they are shown only when a rule
      // below asks for them.
      Builder.HideGroup(111);

      Builder.HideGroup(800);

      if (PrimarySelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
      {
        if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 0)
        {
          Builder.ShowGroup(10);

          Builder.ShowGroup(11);

          Builder.HideGroup(12);

          Builder.ShowGroup(111);
        }
        else if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 3 || ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 4 || ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 5 || ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 6 || ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 7)
        {
          Builder.ShowGroup(10);

          Builder.HideGroup(11);

          Builder.ShowGroup(12);
        }
        else
        {
          Builder.ShowGroup(10);

          Builder.HideGroup(11);

          Builder.ShowGroup(12);

          Builder.ShowGroup(111);
        }
      }
      else
      {
        Builder.HideGroup(10);

        Builder.HideGroup(11);

        Builder.HideGroup(12);
      }

      Builder.HideGroup(13);

      // Group 13 needs both a mode of 3 to 7 and a non-zero primary value. Example: mode 5 with
      // primary 0 leaves 13 hidden.
      if ((ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 3 || ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 4 || ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 5 || ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 6 || ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 7) && PrimarySelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
      {
        Builder.ShowGroup(13);
      }

      // Group 800 depends only on mode 6 and does not check the primary value, so it can show
      // while groups 10 to 12 are hidden.
      if (ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 6)
      {
        Builder.ShowGroup(800);
      }

      Builder.HideGroup(15);

      // Group 15 appears only for tertiary value 3 together with a non-zero primary value.
      if (TertiarySelector.GetSetting().ValueIntNoScaleNativeUnit == 3 && PrimarySelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
      {
        Builder.ShowGroup(15);
      }

      Builder.HideGroup(25);

      // Group 25 shows when either flag selector is non-zero.
      if (FlagSelector.GetSetting().ValueIntNoScaleNativeUnit != 0 || ExtraFlagSelector.GetSetting().ValueIntNoScaleNativeUnit != 0)
      {
        Builder.ShowGroup(25);
      }

      Builder.Relayout();
    }
  }

  /// <summary>
  /// Shows one group per active item and swaps the extra control on the first item's row. The count
  /// comes from CountSelector and the per-item values from Selectors.
  /// </summary>
  private sealed class ListRefreshHandler
  {
    public SettingsLayout Builder;

    public SettingComboBox2 CountSelector;

    public System.Collections.Generic.List<SettingComboBox2> Selectors;

    public System.Collections.Generic.List<CaltaVex.SettingGUIOneLineControl> ControlList;

    public System.Collections.Generic.List<EcuSettingInput> PrimaryControls;

    public System.Collections.Generic.List<ChannelSelector> SecondaryControls;

    public SettingsForm2.DelayedValueSender State;

    /// <summary>
    /// Hides groups 1 to 5 and 10001 to 10003, then re-shows the active ones. Example: if
    /// GetCategoryCode returns 2, with Selectors[0] = 7 and Selectors[1] = 3, the shown groups are
    /// 1, 2 and 10001.
    /// </summary>
    internal void RefreshItems(object e, System.EventArgs p)
    {
      if (State.Form.SettingsHandler.IsLoading)
      {
        return;
      }

      Builder.HideGroup(1);

      Builder.HideGroup(2);

      Builder.HideGroup(3);

      Builder.HideGroup(4);

      Builder.HideGroup(5);

      Builder.HideGroup(10001);

      Builder.HideGroup(10002);

      Builder.HideGroup(10003);

      // The loop index is used on Selectors, and for i = 0 also on ControlList, PrimaryControls
      // and SecondaryControls, so Selectors must hold at least num entries and the other three at
      // least one.
      int num = SettingsForm2.GetCategoryCode(CountSelector.GetSetting().ValueIntNoScaleNativeUnit);

      for (int i = 0; i < num; i++)
      {
        Builder.ShowGroup(i + 1);

        // Values 6, 7, 14 and 15 show item i's secondary group, numbered 10001 + i.
        if (Selectors[i].GetSetting().ValueIntNoScaleNativeUnit == 6 || Selectors[i].GetSetting().ValueIntNoScaleNativeUnit == 7 || Selectors[i].GetSetting().ValueIntNoScaleNativeUnit == 14 || Selectors[i].GetSetting().ValueIntNoScaleNativeUnit == 15)
        {
          Builder.ShowGroup(i + 10000 + 1);
        }

        // Only the first item swaps its extra control. For values 8 to 20 inclusive the two
        // controls are passed in one order, and for any other value in the other order.
        if (i == 0)
        {
          if (Selectors[i].GetSetting().ValueIntNoScaleNativeUnit >= 8 && 20 >= Selectors[i].GetSetting().ValueIntNoScaleNativeUnit)
          {
            ControlList[i].ReplaceExtraControl(PrimaryControls[i], SecondaryControls[i]);
          }
          else
          {
            ControlList[i].ReplaceExtraControl(SecondaryControls[i], PrimaryControls[i]);
          }
        }
      }

      Builder.Relayout();
    }
  }

  /// <summary>
  /// Edits the two calibration tables of one sensor channel. The tables can be filled from a
  /// calibration dialog, from linear or three-point interpolation, or from two live readings. Each
  /// path writes the lists in place and then calls SendLoadedEvent on both settings so the bound
  /// controls redraw.
  /// </summary>
  private sealed class EngineTypeSetupHandler
  {
    public SettingsForm2 Owner;

    public int ChannelIndex;

    public string KeyPrefix;

    public int Index;

    /// <summary>
    /// Live readings captured by the two capture buttons. Null means that end has not been captured
    /// yet.
    /// </summary>
    public double? FirstValue;

    public double? SecondValue;

    public SettingComboBox2 ApplySelector;

    public SettingComboBox2 EngineTypeSelector;

    public SettingsLayout Builder;

    public bool ForceGen2;

    public SettingComboBox2 FirstSelector;

    public SettingComboBox2 SecondSelector;

    public SettingComboBox2 MiscSelector;

    public SettingComboBox2 FourthSelector;

    public EcuSettingInput FirstBox;

    public EcuSettingInput SecondBox;

    /// <summary>
    /// Subtracts the live reading of channel ChannelIndex from the offset setting, then raises the
    /// loaded event so the display shows the new value. Example: stored 1.2 with a live reading of
    /// 0.2 becomes 1.0. It does nothing when no realtime entry exists for that channel.
    /// </summary>
    internal void OnOffsetChanged(object e, System.EventArgs p)
    {
      if (Owner.RealtimeData[ChannelIndex] != null)
      {
        Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766430422)].ValueDoubleNativeUnit -= Owner.RealtimeData[ChannelIndex].usx();

        Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766430422)].SendLoadedEvent();
      }
    }

    /// <summary>
    /// After the dialog returns OK, it sets one setting to 0 and copies 18 calibration points.
    /// Temperatures go into the first table, and resistances go through
    /// ConvertSensorValueToTemperature into the second. The loop writes indices 0 to 17, so both
    /// tables need at least 18 entries. A cancelled dialog leaves everything unchanged.
    /// </summary>
    internal void OnEditValues(object e, System.EventArgs p)
    {
      ThermistorCalibrationForm dialog = new ThermistorCalibrationForm();

      if (DialogShadowHelper.ShowShadowedDialog(dialog, null, 15, 0.5, 2, null, true) == System.Windows.Forms.DialogResult.OK)
      {
        Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766352871)].ValueIntNoScaleNativeUnit = 0;

        Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766352871)].SendLoadedEvent();

        for (int i = 0; i < 18; i++)
        {
          Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483275)].GetList().SetScaledValue(i, dialog.Temperatures[i]);

          Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483112)].GetList().SetScaledValue(i, AppUtilities.ConvertSensorValueToTemperature(dialog.Resistances[i]));
        }

        Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483275)].SendLoadedEvent();

        Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483112)].SendLoadedEvent();
      }
    }

    /// <summary>
    /// Seeds the dialog with the first and last entries of both tables, so the user edits the
    /// current endpoints. Both bottom entries are read at the first table's last index, so the
    /// tables are treated as equal in length.
    /// </summary>
    internal void OnInterpolateLinear(object e, System.EventArgs p)
    {
      RealtimeValueDialog2 dialog = new RealtimeValueDialog2();

      EcuTable list = Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483275)].GetList();

      dialog.SetTopLeft(list[0]);

      dialog.SetBottomLeft(list[list.GetLength() - 1]);

      EcuTable list2 = Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483112)].GetList();

      dialog.SetTopRight(list2[0]);

      dialog.SetBottomRight(list2[list.GetLength() - 1]);

      dialog.SetRealtimeHandler(Owner.RealtimeData);

      dialog.SelectedIndex = Index;

      dialog.SetRange(Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483275)].MinVal, Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483275)].MaxVal);

      if (DialogShadowHelper.ShowShadowedDialog(dialog, null, 15, 0.5, 2, null, true) == System.Windows.Forms.DialogResult.OK)
      {
        double num;

        double num2;

        double num3;

        double num4;

        // Orders the endpoints so the second table is filled from its smaller right-hand value to
        // its larger one. Whichever row holds the smaller right value supplies the start values
        // num and num2, and the other row supplies the end values num3 and num4.
        if (dialog.GetTopRight() > dialog.GetBottomRight())
        {
          num3 = dialog.GetTopLeft();

          num = dialog.GetBottomLeft();

          num4 = dialog.GetTopRight();

          num2 = dialog.GetBottomRight();
        }
        else
        {
          num = dialog.GetTopLeft();

          num3 = dialog.GetBottomLeft();

          num2 = dialog.GetTopRight();

          num4 = dialog.GetBottomRight();
        }

        int i;

        // Linear fill: entry i = num + i * (num3 - num) / (length - 1). With 5 entries from 0 to
        // 100 this gives 0, 25, 50, 75 and 100. The divisor is zero for a one-entry table, so the
        // tables need at least two entries.
        for (i = 0; i < list.GetLength(); i++)
        {
          list[i] = (double)i * (num3 - num) / (double)(list.GetLength() - 1) + num;

          list2[i] = (double)i * (num4 - num2) / (double)(list.GetLength() - 1) + num2;
        }

        Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483275)].SendLoadedEvent();

        Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483112)].SendLoadedEvent();
      }
    }

    /// <summary>
    /// Same seeding as the linear path, but the dialog also supplies middle values, so the first
    /// table follows a three-point curve over an evenly spaced second table.
    /// </summary>
    internal void OnInterpolateCurve(object e, System.EventArgs p)
    {
      RealtimeValueDialog dialog = new RealtimeValueDialog();

      EcuTable list = Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483275)].GetList();

      dialog.SetUpperLeftValue(list[0]);

      dialog.SetLowerLeftValue(list[list.GetLength() - 1]);

      EcuTable list2 = Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483112)].GetList();

      dialog.SetUpperRightValue(list2[0]);

      dialog.SetLowerRightValue(list2[list.GetLength() - 1]);

      dialog.SetDataHandler(Owner.RealtimeData);

      dialog.ChannelIndex = Index;

      dialog.SetBounds(Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483275)].MinVal, Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483275)].MaxVal);

      if (DialogShadowHelper.ShowShadowedDialog(dialog, null, 15, 0.5, 2, null, true) == System.Windows.Forms.DialogResult.OK)
      {
        double num5;

        double num6;

        double num7;

        double num8;

        double num9;

        double num10;

        // Orders the three point pairs so that x runs from num8 to num10. The middle pair, num9
        // and num6, keeps its place in either branch.
        if (dialog.GetUpperRightValue() > dialog.GetLowerRightValue())
        {
          num7 = dialog.GetUpperLeftValue();

          num6 = dialog.GetMiddleLeftValue();

          num5 = dialog.GetLowerLeftValue();

          num10 = dialog.GetUpperRightValue();

          num9 = dialog.GetMiddleRightValue();

          num8 = dialog.GetLowerRightValue();
        }
        else
        {
          num5 = dialog.GetUpperLeftValue();

          num6 = dialog.GetMiddleLeftValue();

          num7 = dialog.GetLowerLeftValue();

          num8 = dialog.GetUpperRightValue();

          num9 = dialog.GetMiddleRightValue();

          num10 = dialog.GetLowerRightValue();
        }

        double[] xPoints = new double[3]
        {
          num8,
          num9,
          num10
        };

        double[] yPoints = new double[3]
        {
          num5,
          num6,
          num7
        };

        // The flag makes the snap below happen only once. The first evenly spaced sample past the
        // middle x is replaced by the middle x itself, so the curve's middle point is an exact
        // table entry. Example: 5 entries from 0 to 100 with middle 30 give x = 0, 25, 30, 75, 100
        // instead of 0, 25, 50, 75, 100.
        bool flag = false;

        for (int i = 0; i < list.GetLength(); i++)
        {
          double xin = (double)i * (num10 - num8) / (double)(list.GetLength() - 1) + num8;

          if (!flag && xin > num9)
          {
            xin = num9;

            flag = true;
          }

          // The second table stores the x values and the first stores the values interpolated from
          // them, so the two lists stay paired index by index.
          list[i] = GraphicsHelpers.InterpolateTable(xin, xPoints, yPoints);

          list2[i] = xin;
        }

        Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483275)].SendLoadedEvent();

        Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483112)].SendLoadedEvent();
      }
    }

    /// <summary>
    /// Stores the live reading of the channel chosen by Index as one end of the range, then
    /// rebuilds the tables at once. The second end may still be missing.
    /// </summary>
    internal void OnFirstCaptured(object e, System.EventArgs p)
    {
      FirstValue = Owner.RealtimeData[Index].usx();

      ApplyCapturedRange();
    }

    internal void OnSecondCaptured(object e, System.EventArgs p)
    {
      SecondValue = Owner.RealtimeData[Index].usx();

      ApplyCapturedRange();
    }

    /// <summary>
    /// Each caller sets one of the two values before calling, so at least one is non-null here. A
    /// missing end is replaced by NearestEndpoint of the second table for the other reading. The
    /// range is then ordered into a minimum and a maximum, and the table runs descending when the
    /// first reading is the larger. Example: first 4.5 and second 0.5 give the range 0.5 to 4.5
    /// with descending true.
    /// </summary>
    internal void ApplyCapturedRange()
    {
      (EcuTable item, EcuTable item2) = GetAxisLists();

      System.Nullable<double> nullable = FirstValue;

      double num = nullable ?? SettingsForm2.NearestEndpoint(item2, SecondValue.Value);

      nullable = SecondValue;

      double num2 = nullable ?? SettingsForm2.NearestEndpoint(item2, FirstValue.Value);

      double num3 = System.Math.Min(num, num2);

      double num4 = System.Math.Max(num, num2);

      bool descending = num > num2;

      SettingsForm2.FillAxisValues(item, item2, num3, num4, descending);

      Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483275)].SendLoadedEvent();

      Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483112)].SendLoadedEvent();
    }

    /// <summary>
    /// Returns the two tables in the order the interpolation paths use: the first table, then the
    /// second.
    /// </summary>
    internal (EcuTable, EcuTable) GetAxisLists()
    {
      (EcuTable item, EcuTable item2) result = (item: Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483275)].GetList(), item2: Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483112)].GetList());

      return result;
    }

    /// <summary>
    /// A selected value of 0 means no action. For any other value, it sets one setting to 0, raises
    /// its loaded event, and passes six settings and the selection to Owner.LoadSetting.
    /// </summary>
    internal void OnApplyAll(object e, System.EventArgs p)
    {
      if (ApplySelector.GetSelectedValue() != 0)
      {
        Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766352871)].ValueIntNoScaleNativeUnit = 0;

        Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766352871)].SendLoadedEvent();

        FenleLin.ECUCom.ECUSetting setting = Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483112)];

        FenleLin.ECUCom.ECUSetting setting2 = Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483275)];

        FenleLin.ECUCom.ECUSetting setting3 = Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766429165)];

        FenleLin.ECUCom.ECUSetting setting4 = Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766349633)];

        FenleLin.ECUCom.ECUSetting setting5 = Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766483091)];

        // Same key as the setting set to 0 just above, so LoadSetting receives it already cleared.
        FenleLin.ECUCom.ECUSetting setting6 = Owner.SettingsHandler[KeyPrefix + StringLookup.GetString(-766352871)];

        Owner.LoadSetting(setting, setting2, setting3, setting4, setting5, setting6, ApplySelector.GetSelectedValue());
      }
    }
  }
}
