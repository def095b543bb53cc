/*
 * Builds WinForms settings pages from bound rows and keeps their visibility in step with selector
 * values. Each of the two builders creates a SettingsLayout and adds grouped rows whose controls
 * are bound to entries of the owner's SettingsHandler. It then hooks a refresh handler to the
 * selectors' SettingLoaded and selection-committed events and calls that handler once, so the page
 * starts out matching the current values. Small nested classes hold the state the handlers need:
 * the layout, the selectors and the form. Two of them skip work while SettingsHandler.IsLoading is
 * true. ChannelPageHandler keeps button and label references for navigating by tag and for placing
 * a header beside an anchor input.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
  private sealed partial class PageLayoutBuilder2
  {
    /// <summary>
    /// Builds a page of six groups on a layout over ConfigSource. Each selector and input is bound
    /// to a SettingsHandler entry right after it is created and before it is added to the layout.
    /// </summary>
    internal void BuildPageLayout(object sender, EventArgs e)
    {
      // The four combo boxes are stored on the updater rather than in locals, unlike the plain
      // inputs. This lets the single updater object that receives the events below carry them.
      OptionVisibilityUpdater updater = new OptionVisibilityUpdater();
      updater.Context = this;
      updater.Layout = new SettingsLayout(ConfigSource);
      updater.Layout.AddGroup(StringLookup.GetString(-766314880), false, false);
      updater.ModeSelector = new SettingComboBox2();
      // The second argument is the value the item stands for. The third is an optional
      // ParameterSlot that is null for every item on this page.
      updater.ModeSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
      updater.ModeSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
      updater.ModeSelector.AddItem(StringLookup.GetString(-766300545), 2, (ParameterSlot)null);
      updater.ModeSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766314859)]);
      // The first row uses AddOneLineControl. Every later row uses CreateOneLineControl, which
      // takes an extra integer: 1 for most rows, and 201, 202, 12 and 101 for some.
      updater.Layout.AddOneLineControl(updater.ModeSelector, StringLookup.GetString(-766314817), string.Empty, Array.Empty<Control>());
      updater.Layout.AddGroup(StringLookup.GetString(-766314661), false, false);
      EventHandler handler;
      EcuSettingInput firstInput = new EcuSettingInput();
      firstInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766314649)]);
      updater.Layout.CreateOneLineControl(firstInput, StringLookup.GetString(-766278899), StringLookup.GetString(-766119691), 1, Array.Empty<Control>());
      EcuSettingInput secondInput = new EcuSettingInput();
      secondInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766314750)]);
      updater.Layout.CreateOneLineControl(secondInput, StringLookup.GetString(-766278154), StringLookup.GetString(-766299934), 1, Array.Empty<Control>());
      EcuSettingInput thirdInput = new EcuSettingInput();
      thirdInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766314707)]);
      updater.Layout.CreateOneLineControl(thirdInput, StringLookup.GetString(-766257890), StringLookup.GetString(-766000775), 1, Array.Empty<Control>());
      updater.Layout.AddGroup(StringLookup.GetString(-766314552), false, false);
      updater.TypeSelector = new SettingComboBox2();
      updater.TypeSelector.AddItem(StringLookup.GetString(-766273922), 0, (ParameterSlot)null);
      updater.TypeSelector.AddItem(StringLookup.GetString(-766314529), 1, (ParameterSlot)null);
      updater.TypeSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766314526)]);
      updater.Layout.CreateOneLineControl(updater.TypeSelector, StringLookup.GetString(-766314624), string.Empty, 1, Array.Empty<Control>());
      EcuSettingInput fourthInput = new EcuSettingInput();
      fourthInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766314601)]);
      // These two rows carry 201 and 202 where their neighbours carry 1. Numbers of this kind are
      // what ShowGroup and HideGroup take in ChannelItemUpdater below.
      updater.Layout.CreateOneLineControl(fourthInput, StringLookup.GetString(-766314575), string.Empty, 201, Array.Empty<Control>());
      EcuSettingInput fifthInput = new EcuSettingInput();
      fifthInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766314430)]);
      updater.Layout.CreateOneLineControl(fifthInput, StringLookup.GetString(-766314394), StringLookup.GetString(-766314495), 202, Array.Empty<Control>());
      updater.Layout.AddGroup(StringLookup.GetString(-766314439), false, false);
      updater.SourceSelector = new SettingComboBox2();
      // Reuses the first two labels of the mode selector, with the same values 0 and 1.
      updater.SourceSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
      updater.SourceSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
      updater.SourceSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766314302)]);
      updater.Layout.CreateOneLineControl(updater.SourceSelector, StringLookup.GetString(-766314271), string.Empty, 1, Array.Empty<Control>());
      EcuSettingInput sixthInput = new EcuSettingInput();
      sixthInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766314249)]);
      updater.Layout.CreateOneLineControl(sixthInput, StringLookup.GetString(-766314348), StringLookup.GetString(-766087857), 12, Array.Empty<Control>());
      updater.Layout.AddGroup(StringLookup.GetString(-766314305), false, false);
      EcuSettingInput seventhInput = new EcuSettingInput();
      seventhInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766314171)]);
      updater.Layout.CreateOneLineControl(seventhInput, StringLookup.GetString(-766314131), StringLookup.GetString(-766087857), 1, Array.Empty<Control>());
      updater.Layout.AddGroup(StringLookup.GetString(-766315418), false, false);
      updater.ChannelSelector = new SettingComboBox2();
      updater.ChannelSelector.AddItem(StringLookup.GetString(-766315511), 0, (ParameterSlot)null);
      updater.ChannelSelector.AddItem(StringLookup.GetString(-766315489), 1, (ParameterSlot)null);
      updater.ChannelSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766314125)]);
      updater.Layout.CreateOneLineControl(updater.ChannelSelector, StringLookup.GetString(-766315308), string.Empty, 1, Array.Empty<Control>());
      EcuSettingInput eighthInput = new EcuSettingInput();
      eighthInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766314212)]);
      updater.Layout.CreateOneLineControl(eighthInput, StringLookup.GetString(-766315387), StringLookup.GetString(-766000775), 1, Array.Empty<Control>());
      EcuSettingInput ninthInput = new EcuSettingInput();
      ninthInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766314204)]);
      updater.Layout.CreateOneLineControl(ninthInput, StringLookup.GetString(-766315185), StringLookup.GetString(-766315158), 101, Array.Empty<Control>());
      // A single delegate instance is shared by all eight subscriptions. A load or a user commit
      // on any of the four selectors therefore runs the same refresh.
      handler = new EventHandler(updater.UpdateVisibility);
      updater.SourceSelector.GetSetting().SettingLoaded += handler;
      updater.SourceSelector.AddSelectionCommitted(handler);
      updater.ChannelSelector.GetSetting().SettingLoaded += handler;
      updater.ChannelSelector.AddSelectionCommitted(handler);
      updater.ModeSelector.GetSetting().SettingLoaded += handler;
      updater.ModeSelector.AddSelectionCommitted(handler);
      updater.TypeSelector.GetSetting().SettingLoaded += handler;
      updater.TypeSelector.AddSelectionCommitted(handler);
      // Relayout runs first, then the handler is invoked directly with Owner as sender. This way
      // visibility reflects the values already present instead of waiting for the first event.
      updater.Layout.Relayout();
      handler(Owner, EventArgs.Empty);
    }
  }

  /// <summary>
  /// Relayouts Panel when it is notified, except while Host.Form.SettingsHandler.IsLoading is true.
  /// That skip avoids one relayout per setting during a bulk load.
  /// </summary>
  private sealed class ChannelContext5
  {
    public SettingsLayout Panel;
    public Host Host;

    internal void OnSettingsLoaded(object sender, EventArgs e)
    {
      // Returning early here means a setting loaded mid-load does not trigger layout work. Some
      // later, non-loading notification has to do it instead.
      if (Host.Form.SettingsHandler.IsLoading)
      {
        return;
      }
      Panel.Relayout();
    }
  }

  /// <summary>
  /// Owner supplies the settings, the realtime data, the theme and the table bindings for the
  /// calibration page. Container is the parent handed to its SettingsLayout.
  /// </summary>
  private sealed class CalibrationPageState
  {
    public DataPanel Container;
    public SettingsForm2 Owner;
    public double Scale;
    public string Title;

    /// <summary>
    /// Builds the calibration page: a header group with primary and version selectors, a mode group
    /// with a source selector, a ratio input, a setting panel and a table, and then three numbered
    /// groups. Each numbered group holds a text box, a table, an off/on style selector and a second
    /// table.
    /// </summary>
    internal void BuildChannelLayout(object sender, EventArgs e)
    {
      ChannelPageState3 state = new ChannelPageState3();
      // Host points back at this object, which gives ChannelPageState3 access to Owner and
      // Container.
      state.Host = this;
      state.Layout = new SettingsLayout(Container);
      state.Layout.AddGroup(StringLookup.GetString(-766307763), false, false);
      state.PrimarySetting = new SettingComboBox2();
      state.PrimarySetting.AddItem(StringLookup.GetString(-766307729), 0, (ParameterSlot)null);
      state.PrimarySetting.AddItem(StringLookup.GetString(-766311277), 1, (ParameterSlot)null);
      state.PrimarySetting.AddItem(StringLookup.GetString(-766311247), 2, (ParameterSlot)null);
      state.PrimarySetting.AddItem(StringLookup.GetString(-766311087), 3, (ParameterSlot)null);
      state.PrimarySetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766307716)]);
      state.Layout.AddOneLineControl(state.PrimarySetting, StringLookup.GetString(-766311152), string.Empty, Array.Empty<Control>());
      EventHandler loadedHandler;
      EcuSettingPanel settingPanel;
      SettingComboBox2 versionSelector = new SettingComboBox2();
      versionSelector.AddItem(StringLookup.GetString(-766307813), 0, (ParameterSlot)null);
      // Stored values need not be contiguous: this list maps its three items to 0, 187 and 188.
      versionSelector.AddItem(StringLookup.GetString(-766307788), 187, (ParameterSlot)null);
      // Only this item passes a non-null third argument: a Version parsed from a looked-up string.
      versionSelector.AddItem(StringLookup.GetString(-766307589), 188, new Version(StringLookup.GetString(-766017115)));
      versionSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766307675)]);
      state.Layout.AddOneLineControl(versionSelector, StringLookup.GetString(-766307490), string.Empty, Array.Empty<Control>());
      state.Layout.AddGroup(StringLookup.GetString(-766307461), false, false);
      state.ModeSetting = new SettingComboBox2();
      // The value 255 is listed first, ahead of 0, 1 and 2. The item order shown therefore differs
      // from the numeric order of the values.
      state.ModeSetting.AddItem(StringLookup.GetString(-766160180), 255, (ParameterSlot)null);
      state.ModeSetting.AddItem(StringLookup.GetString(-766308339), 0, (ParameterSlot)null);
      state.ModeSetting.AddItem(StringLookup.GetString(-766307572), 1, (ParameterSlot)null);
      state.ModeSetting.AddItem(StringLookup.GetString(-766098867), 2, (ParameterSlot)null);
      state.ModeSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766307555)]);
      state.Layout.AddOneLineControl(state.ModeSetting, StringLookup.GetString(-766307522), string.Empty, Array.Empty<Control>());
      SettingComboBox2 sourceSelector = new SettingComboBox2();
      sourceSelector.AddItem(StringLookup.GetString(-766307390), 0, (ParameterSlot)null);
      sourceSelector.AddItem(StringLookup.GetString(-766307346), 1, (ParameterSlot)null);
      sourceSelector.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766307441)]);
      // The rows of this group carry 664, 662, 661 and 663, in that order, rather than the small
      // numbers used elsewhere.
      state.Layout.CreateOneLineControl(sourceSelector, StringLookup.GetString(-766307424), string.Empty, 664, Array.Empty<Control>());
      EcuSettingInput ratioInput = new EcuSettingInput();
      ratioInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766307403)]);
      state.Layout.CreateOneLineControl(ratioInput, StringLookup.GetString(-766307243), StringLookup.GetString(-766307214), 662, Array.Empty<Control>());
      // The panel gets its two settings, a value index, the realtime and settings handlers, the
      // theme and the display options before AddTableControl puts it on the page.
      settingPanel = new EcuSettingPanel();
      settingPanel.SetSecondarySetting(Owner.SettingsHandler[StringLookup.GetString(-766307305)]);
      settingPanel.SetPrimarySetting(Owner.SettingsHandler[StringLookup.GetString(-766307128)]);
      // The index comes from the uui() result of one RealtimeData entry, read once at build time.
      settingPanel.SetValueIndex(Owner.RealtimeData[StringLookup.GetString(-766310505)].uui());
      settingPanel.realtimeHandler = Owner.RealtimeData;
      settingPanel.SetDisplayOptions(state.Layout);
      settingPanel.settingsHandler = Owner.SettingsHandler;
      settingPanel.connectionInfo = Owner.DefaultTheme;
      state.Layout.AddTableControl(settingPanel, StringLookup.GetString(-766307095), StringLookup.GetString(-766307214), StringLookup.GetString(-766307087), 661);
      SettingTextBox firstText, secondText, thirdText;
      // CreateSettingBinding receives state.Layout as well as a setting name, so each table it
      // returns is tied to this page's layout.
      SettingsDisplayControl firstTable = Owner.CreateSettingBinding(StringLookup.GetString(-766307188), state.Layout);
      state.Layout.AddTableControl(firstTable, StringLookup.GetString(-766307243), StringLookup.GetString(-766307214), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 663);
      // This AddGroup overload takes a group number (1, 2 or 3 in the three blocks). Its return
      // value is kept on state as GroupOne, GroupTwo or GroupThree.
      state.GroupOne = state.Layout.AddGroup(StringLookup.GetString(-766307168), 1, false, false);
      firstText = new SettingTextBox();
      firstText.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766310727)]);
      // Each numbered block's text box uses the same caption id, and its integer matches the
      // block's number: 1, 2 or 3.
      state.Layout.CreateOneLineControl(firstText, StringLookup.GetString(-766071907), string.Empty, 1, Array.Empty<Control>());
      SettingsDisplayControl secondTable = Owner.CreateSettingBinding(StringLookup.GetString(-766113862), state.Layout);
      // Table integers follow the block: 1, 11 and 101 in the first block, 2 and 21 in the second,
      // 3 and 31 in the third.
      state.Layout.AddTableControl(secondTable, StringLookup.GetString(-766307147), StringLookup.GetString(-766306992), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1);
      // All four of these selectors share the same two labels with values 0 and 1, and each one is
      // kept on state.
      state.BoostSetting = new SettingComboBox2();
      state.BoostSetting.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
      state.BoostSetting.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
      state.BoostSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766306946)]);
      state.Layout.CreateOneLineControl(state.BoostSetting, StringLookup.GetString(-766307051), string.Empty, 1, Array.Empty<Control>());
      SettingsDisplayControl thirdTable = Owner.CreateSettingBinding(StringLookup.GetString(-766307024), state.Layout);
      state.Layout.AddTableControl(thirdTable, StringLookup.GetString(-766306864), StringLookup.GetString(-766306942), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 11);
      state.ShiftSetting = new SettingComboBox2();
      state.ShiftSetting.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
      state.ShiftSetting.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
      state.ShiftSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766306898)]);
      state.Layout.CreateOneLineControl(state.ShiftSetting, StringLookup.GetString(-766306745), string.Empty, 1, Array.Empty<Control>());
      SettingsDisplayControl fourthTable = Owner.CreateSettingBinding(StringLookup.GetString(-766306716), state.Layout);
      state.Layout.AddTableControl(fourthTable, StringLookup.GetString(-766306810), StringLookup.GetString(-766306942), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 101);
      state.GroupTwo = state.Layout.AddGroup(StringLookup.GetString(-766306614), 2, false, false);
      secondText = new SettingTextBox();
      secondText.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766310391)]);
      state.Layout.CreateOneLineControl(secondText, StringLookup.GetString(-766071907), string.Empty, 2, Array.Empty<Control>());
      SettingsDisplayControl fifthTable = Owner.CreateSettingBinding(StringLookup.GetString(-766113519), state.Layout);
      state.Layout.AddTableControl(fifthTable, StringLookup.GetString(-766306593), StringLookup.GetString(-766306992), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 2);
      state.TimingSetting = new SettingComboBox2();
      state.TimingSetting.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
      state.TimingSetting.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
      state.TimingSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766306566)]);
      state.Layout.CreateOneLineControl(state.TimingSetting, StringLookup.GetString(-766306671), string.Empty, 2, Array.Empty<Control>());
      SettingsDisplayControl sixthTable = Owner.CreateSettingBinding(StringLookup.GetString(-766306628), state.Layout);
      state.Layout.AddTableControl(sixthTable, StringLookup.GetString(-766306468), StringLookup.GetString(-766306942), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 21);
      state.GroupThree = state.Layout.AddGroup(StringLookup.GetString(-766306546), 3, false, false);
      thirdText = new SettingTextBox();
      thirdText.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766310212)]);
      state.Layout.CreateOneLineControl(thirdText, StringLookup.GetString(-766071907), string.Empty, 3, Array.Empty<Control>());
      SettingsDisplayControl seventhTable = Owner.CreateSettingBinding(StringLookup.GetString(-766113144), state.Layout);
      state.Layout.AddTableControl(seventhTable, StringLookup.GetString(-766306541), StringLookup.GetString(-766306498), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 3);
      state.LimitSetting = new SettingComboBox2();
      state.LimitSetting.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
      state.LimitSetting.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
      state.LimitSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766306339)]);
      state.Layout.CreateOneLineControl(state.LimitSetting, StringLookup.GetString(-766306316), string.Empty, 3, Array.Empty<Control>());
      SettingsDisplayControl eighthTable = Owner.CreateSettingBinding(StringLookup.GetString(-766306401), state.Layout);
      state.Layout.AddTableControl(eighthTable, StringLookup.GetString(-766306369), StringLookup.GetString(-766306942), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 31);
      // Two handlers are wired. OnLoaded reacts to settings. OnModeChanged reacts to realtime
      // updates.
      loadedHandler = new EventHandler(state.OnLoaded);
      EventHandler modeChangedHandler = new EventHandler(state.OnModeChanged);
      // OnModeChanged runs on every realtime UpdateEvent, whether or not any setting changed.
      Owner.RealtimeData.UpdateEvent += modeChangedHandler;
      // PrimarySetting, ModeSetting and the four block selectors are each wired twice, for load
      // and for user commit. The version and source selectors are not wired.
      state.PrimarySetting.GetSetting().SettingLoaded += loadedHandler;
      state.PrimarySetting.AddSelectionCommitted(loadedHandler);
      state.ModeSetting.GetSetting().SettingLoaded += loadedHandler;
      state.ModeSetting.AddSelectionCommitted(loadedHandler);
      state.BoostSetting.GetSetting().SettingLoaded += loadedHandler;
      state.BoostSetting.AddSelectionCommitted(loadedHandler);
      state.ShiftSetting.GetSetting().SettingLoaded += loadedHandler;
      state.ShiftSetting.AddSelectionCommitted(loadedHandler);
      state.TimingSetting.GetSetting().SettingLoaded += loadedHandler;
      state.TimingSetting.AddSelectionCommitted(loadedHandler);
      state.LimitSetting.GetSetting().SettingLoaded += loadedHandler;
      state.LimitSetting.AddSelectionCommitted(loadedHandler);
      // LoadingCompleted adds one more OnLoaded call after a full settings load, on top of the
      // per-setting SettingLoaded calls.
      Owner.SettingsHandler.LoadingCompleted += loadedHandler;
      // The direct call brings the page into line with the values present at build time.
      loadedHandler(Owner, EventArgs.Empty);
    }
  }

  /// <summary>
  /// Shows or hides numbered groups of Encoder from EnableCheck, ExtendedCheck and a channel count
  /// read from the settings. Channel n (counted from 0) uses group 11+n, and its extended part uses
  /// group 201+n.
  /// </summary>
  private sealed class ChannelItemUpdater
  {
    public SettingComboBox2 EnableCheck;
    public SettingsLayout Encoder;
    public SettingComboBox2 ExtendedCheck;
    public AddPageState Context;

    internal void UpdateChannelItems(object sender, EventArgs e)
    {
      // Nothing changes while settings are loading. The groups only move once a later call arrives
      // with IsLoading false.
      if (Context.Form.SettingsHandler.IsLoading)
      {
        return;
      }
      // Any non-zero raw value counts as enabled.
      if (EnableCheck.GetSetting().ValueIntNoScaleNativeUnit != 0)
      {
        int num = 0;
        // The count is re-read from SettingsHandler on every pass. For example, a count of 3 shows
        // groups 11, 12 and 13, and shows or hides groups 201, 202 and 203 depending on
        // ExtendedCheck.
        while (num < Context.Form.SettingsHandler[StringLookup.GetString(-766300186)].ValueIntNoScaleNativeUnit)
        {
          Encoder.ShowGroup(num + 11);
          if (ExtendedCheck.GetSetting().ValueIntNoScaleNativeUnit != 0)
          {
            Encoder.ShowGroup(num + 201);
          }
          else
          {
            Encoder.HideGroup(num + 201);
          }
          num++;
        }
        // Continues from where the first loop stopped and hides up to index 15. With a count of 3
        // this hides 14 to 26 and 204 to 216. With a count of 16 or more this loop does nothing.
        // With a count of 0 or less, all sixteen pairs are hidden here.
        while (num < 16)
        {
          Encoder.HideGroup(num + 11);
          Encoder.HideGroup(num + 201);
          num++;
        }
        // Groups 1 and 2 follow the same rule as the per-channel pairs: group 1 whenever enabled,
        // group 2 only when ExtendedCheck is also non-zero.
        Encoder.ShowGroup(1);
        if (ExtendedCheck.GetSetting().ValueIntNoScaleNativeUnit != 0)
        {
          Encoder.ShowGroup(2);
        }
        else
        {
          Encoder.HideGroup(2);
        }
      }
      else
      {
        // When disabled, groups 1 and 2 and all sixteen channel pairs are hidden, whatever the
        // count is.
        Encoder.HideGroup(1);
        Encoder.HideGroup(2);
        int num2 = 0;
        while (num2 < 16)
        {
          Encoder.HideGroup(num2 + 11);
          Encoder.HideGroup(num2 + 201);
          num2++;
        }
      }
      // A single Relayout after all Show and Hide calls applies the changes together.
      Encoder.Relayout();
    }
  }

  private sealed partial class ChannelPageHandler
  {
    /// <summary>
    /// The two tag buttons carry node names in their Tag. HeaderPanel is placed next to
    /// AnchorControl inside LayoutPanel.
    /// </summary>
    public AutoSizeButton FirstTagSource;
    public AutoSizeButton SecondTagSource;
    public AutoSizeButton HeaderPanel;
    public SettingsLayout LayoutPanel;
    public EcuSettingInput AnchorControl;
    public SettingComboBox2 FirstOption;
    public SettingComboBox2 SecondOption;
    public SettingComboBox2 EnableSelector;
    public SettingComboBox2 FourthOption;
    public SettingComboBox2 FifthOption;
    public Label FirstCaption;
    public Label SecondCaption;
    public SettingComboBox2 LayoutSelector;
    public SettingComboBox2 ExtraFlagSelector;
    public SettingComboBox2 EighthOption;
    public SettingComboBox2 CountSelector;
    public SettingComboBox2 SubCountSelector;
    public SettingComboBox2 EleventhOption;
    /// <summary>
    /// Its Owner provides SelectNodeByName, which both tag handlers use for navigation.
    /// </summary>
    public FormLayoutBuilder DataSource;

    internal void OnFirstTagChanged(object sender, EventArgs e)
    {
      // The "as" cast yields null for a missing or non-string Tag, and in that case nothing is
      // selected.
      string nodeName = FirstTagSource.Tag as string;
      if (nodeName != null)
      {
        DataSource.Owner.SelectNodeByName(nodeName);
      }
    }

    internal void OnSecondTagChanged(object sender, EventArgs e)
    {
      // Same rule as the first button: only a string Tag leads to a SelectNodeByName call.
      string nodeName = SecondTagSource.Tag as string;
      if (nodeName != null)
      {
        DataSource.Owner.SelectNodeByName(nodeName);
      }
    }

    internal void PositionTagLabel(object sender, EventArgs e)
    {
      // Right and Top are in the anchor's parent coordinates. For example, an anchor with Right
      // 300 and Top 40 gives the point (350, 40), which GetControlLocation then resolves together
      // with AnchorControl.
      HeaderPanel.Location = LayoutPanel.GetControlLocation(new Point(AnchorControl.Right + 50, AnchorControl.Top), AnchorControl);
      // Brings HeaderPanel to the front of its parent's z-order, so it is drawn above sibling
      // controls it may overlap.
      HeaderPanel.BringToFront();
    }
  }
}
