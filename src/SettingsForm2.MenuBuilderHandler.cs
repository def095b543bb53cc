/*
 * Builds settings pages by placing selectors, numeric inputs and table controls into a
 * SettingsLayout, each bound to a setting fetched by key from the owning form's SettingsHandler.
 * It also holds event handlers that show or hide numbered layout groups according to the raw
 * values of those bound settings, and then call Relayout. Most of these handlers return early
 * while the settings handler reports IsLoading. A menu handler loads a stored configuration into
 * the settings. A per-row handler copies a realtime reading into an indexed setting and positions
 * that row's indicator button.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class FormContext
    {
        /// <summary>
        /// Fills the host panel and wires one refresh delegate to the five selectors held by the
        /// updater and to the end of bulk loading. The refresh also runs once at the end, so the
        /// indicators start from the current values.
        /// </summary>
        internal void BuildLayout( object sender, EventArgs e )
        {
            // Builds an input and binds it to the setting stored under the given key, so the
            // control reads and writes that setting directly.
            EcuSettingInput NewInput( string key )
            {
                EcuSettingInput input = new EcuSettingInput();
                input.Bind( Owner.SettingsHandler[ key ] );
                return input;
            }

            // Item values are the items' positions, so three items get the values 0, 1 and 2. The
            // setting is bound only after the items exist.
            SettingComboBox2 NewSelector( string key, params string[] items )
            {
                SettingComboBox2 selector = new SettingComboBox2();
                for ( int i = 0; i < items.Length; i++ )
                    selector.AddItem( items[ i ], i, (ParameterSlot)null );
                selector.BindSetting( Owner.SettingsHandler[ key ] );
                return selector;
            }

            // The updater keeps the layout and the selectors that its UpdateStatusIndicators
            // handler reads. Every selector it uses is assigned before the first refresh call at
            // the end of this method.
            StatusIndicatorUpdater updater = new StatusIndicatorUpdater();
            updater.Context  = this;
            // One SettingsLayout is created on Host and used for every control below; the local
            // variable is the same instance as updater.Notifier.
            updater.Notifier = new SettingsLayout( Host );
            SettingsLayout layout = updater.Notifier;

            // Each section below follows the same pattern: an AddGroup call, then the controls
            // added after it.
            layout.AddGroup( StringLookup.GetString( -766310004 ), false, false );
            updater.FirstSelector = NewSelector( StringLookup.GetString( -766309860 ),
                                                 StringLookup.GetString( -766309982 ),
                                                 StringLookup.GetString( -766309818 ),
                                                 StringLookup.GetString( -766309784 ) );
            layout.AddOneLineControl( updater.FirstSelector, StringLookup.GetString( -766309853 ), string.Empty, Array.Empty<Control>() );

            layout.AddGroup( StringLookup.GetString( -766309826 ), false, false );
            // This input is not stored on the updater, so the refresh handler never reads it.
            EcuSettingInput firstInput = NewInput( StringLookup.GetString( -766309681 ) );
            layout.CreateOneLineControl( firstInput, StringLookup.GetString( -766311175 ), StringLookup.GetString( -766119691 ), 112, Array.Empty<Control>() );
            // This selector is neither stored on the updater nor in the watched list, so
            // committing a choice here does not trigger the refresh.
            SettingComboBox2 plainSelector = NewSelector( StringLookup.GetString( -766309736 ),
                                                          StringLookup.GetString( -766309664 ),
                                                          StringLookup.GetString( -766309645 ) );
            layout.CreateOneLineControl( plainSelector, StringLookup.GetString( -766309698 ), string.Empty, 112, Array.Empty<Control>() );

            layout.AddGroup( StringLookup.GetString( -766309542 ), false, false );
            updater.ThirdSelector = NewSelector( StringLookup.GetString( -766309548 ),
                                                 StringLookup.GetString( -766160180 ),
                                                 StringLookup.GetString( -766299448 ) );
            layout.CreateOneLineControl( updater.ThirdSelector, StringLookup.GetString( -766309513 ), string.Empty, 99, Array.Empty<Control>() );
            EcuSettingInput thirdInputA = NewInput( StringLookup.GetString( -766309605 ) );
            layout.CreateOneLineControl( thirdInputA, StringLookup.GetString( -766309596 ), StringLookup.GetString( -766000775 ), 299, Array.Empty<Control>() );
            EcuSettingInput thirdInputB = NewInput( StringLookup.GetString( -766309583 ) );
            layout.CreateOneLineControl( thirdInputB, StringLookup.GetString( -766309414 ), StringLookup.GetString( -766000775 ), 299, Array.Empty<Control>() );
            EcuSettingInput thirdInputC = NewInput( StringLookup.GetString( -766309417 ) );
            layout.CreateOneLineControl( thirdInputC, StringLookup.GetString( -766309392 ), StringLookup.GetString( -766000775 ), 299, Array.Empty<Control>() );
            // Each table reuses the label and unit keys of the input created just above it with
            // the same label key. The layout is passed in as well.
            SettingsDisplayControl thirdTableA = Owner.CreateSettingBinding( StringLookup.GetString( -766309491 ), layout );
            layout.AddTableControl( thirdTableA, StringLookup.GetString( -766309596 ), StringLookup.GetString( -766000775 ), string.Empty, string.Empty, 399 );
            SettingsDisplayControl thirdTableB = Owner.CreateSettingBinding( StringLookup.GetString( -766309460 ), layout );
            layout.AddTableControl( thirdTableB, StringLookup.GetString( -766309414 ), StringLookup.GetString( -766000775 ), string.Empty, string.Empty, 399 );
            SettingsDisplayControl thirdTableC = Owner.CreateSettingBinding( StringLookup.GetString( -766309301 ), layout );
            layout.AddTableControl( thirdTableC, StringLookup.GetString( -766309392 ), StringLookup.GetString( -766000775 ), string.Empty, string.Empty, 399 );

            // No AddGroup precedes this selector, so it follows the third selector's controls in
            // the same section.
            updater.FourthSelector = NewSelector( StringLookup.GetString( -766309270 ),
                                                  StringLookup.GetString( -766160180 ),
                                                  StringLookup.GetString( -766299448 ) );
            layout.CreateOneLineControl( updater.FourthSelector, StringLookup.GetString( -766309260 ), string.Empty, 198, Array.Empty<Control>() );
            EcuSettingInput fourthInputA = NewInput( StringLookup.GetString( -766309331 ) );
            layout.CreateOneLineControl( fourthInputA, StringLookup.GetString( -766309174 ), StringLookup.GetString( -766000775 ), 199, Array.Empty<Control>() );
            EcuSettingInput fourthInputB = NewInput( StringLookup.GetString( -766309168 ) );
            layout.CreateOneLineControl( fourthInputB, StringLookup.GetString( -766309123 ), StringLookup.GetString( -766000775 ), 199, Array.Empty<Control>() );
            EcuSettingInput fourthInputC = NewInput( StringLookup.GetString( -766309245 ) );
            layout.CreateOneLineControl( fourthInputC, StringLookup.GetString( -766309216 ), StringLookup.GetString( -766000775 ), 199, Array.Empty<Control>() );

            layout.AddGroup( StringLookup.GetString( -766309194 ), false, false );
            // Four items, so this setting's selectable values are 0, 1 and 2.
            updater.FifthSelector = NewSelector( StringLookup.GetString( -766309111 ),
                                                 StringLookup.GetString( -766160180 ),
                                                 StringLookup.GetString( -766309050 ),
                                                 StringLookup.GetString( -766309020 ) );
            layout.CreateOneLineControl( updater.FifthSelector, StringLookup.GetString( -766309100 ), string.Empty, 99, Array.Empty<Control>() );
            SettingsDisplayControl fifthTable = Owner.CreateSettingBinding( StringLookup.GetString( -766309085 ), layout );
            layout.AddTableControl( fifthTable, StringLookup.GetString( -766309194 ), StringLookup.GetString( -766310572 ), string.Empty, string.Empty, 111 );

            layout.AddGroup( StringLookup.GetString( -766308923 ), false, false );
            EcuSettingInput secondInputA = NewInput( StringLookup.GetString( -766308884 ) );
            layout.CreateOneLineControl( secondInputA, StringLookup.GetString( -766308873 ), StringLookup.GetString( -766119691 ), 99, Array.Empty<Control>() );
            // The updater's "Second" selector is placed after the fifth one in the layout. Its
            // property names do not follow screen order.
            updater.SecondSelector = NewSelector( StringLookup.GetString( -766308951 ),
                                                  StringLookup.GetString( -766308986 ),
                                                  StringLookup.GetString( -766098867 ) );
            layout.CreateOneLineControl( updater.SecondSelector, StringLookup.GetString( -766308776 ), string.Empty, 66, Array.Empty<Control>() );
            EcuSettingInput secondInputB = NewInput( StringLookup.GetString( -766308762 ) );
            layout.CreateOneLineControl( secondInputB, StringLookup.GetString( -766308840 ), StringLookup.GetString( -766119691 ), 67, Array.Empty<Control>() );
            // This table shares its label and unit keys with secondInputB above.
            SettingsDisplayControl secondTable = Owner.CreateSettingBinding( StringLookup.GetString( -766308832 ), layout );
            layout.AddTableControl( secondTable, StringLookup.GetString( -766308840 ), StringLookup.GetString( -766119691 ), string.Empty, string.Empty, 68 );
            EcuSettingInput secondInputC = NewInput( StringLookup.GetString( -766308648 ) );
            layout.CreateOneLineControl( secondInputC, StringLookup.GetString( -766308612 ), StringLookup.GetString( -766119691 ), 77, Array.Empty<Control>() );
            EcuSettingInput secondInputD = NewInput( StringLookup.GetString( -766308732 ) );
            layout.CreateOneLineControl( secondInputD, StringLookup.GetString( -766308701 ), StringLookup.GetString( -766087857 ), 99, Array.Empty<Control>() );
            EcuSettingInput secondInputE = NewInput( StringLookup.GetString( -766308542 ) );
            layout.CreateOneLineControl( secondInputE, StringLookup.GetString( -766308499 ), StringLookup.GetString( -766296420 ), 99, Array.Empty<Control>() );

            layout.AddGroup( StringLookup.GetString( -766308599 ), false, false );
            // The final table is the only one given non-empty third and fourth text arguments.
            SettingsDisplayControl lastTable = Owner.CreateSettingBinding( StringLookup.GetString( -766056311 ), layout );
            layout.AddTableControl( lastTable, StringLookup.GetString( -766308599 ), StringLookup.GetString( -766310572 ), StringLookup.GetString( -766088011 ), StringLookup.GetString( -766308578 ), 1234 );

            // Creating the delegate once lets the same instance be attached to every event below.
            EventHandler refresh = updater.UpdateStatusIndicators;
            // These are all five selectors stored on the updater. plainSelector is left out on
            // purpose of wiring, as it is not tracked.
            SettingComboBox2[] watched = { updater.FirstSelector, updater.ThirdSelector, updater.FifthSelector, updater.SecondSelector, updater.FourthSelector };
            foreach ( SettingComboBox2 selector in watched )
            {
                // The refresh runs both when the bound setting raises SettingLoaded and when the
                // user commits a choice in the combo box.
                selector.GetSetting().SettingLoaded += refresh;
                selector.AddSelectionCommitted( refresh );
            }
            // The refresh also runs again after a whole load of the settings handler completes.
            Owner.SettingsHandler.LoadingCompleted += refresh;
            // Runs the refresh immediately with Owner as sender, so the indicators match the
            // values already present before any event fires.
            refresh( Owner, EventArgs.Empty );
        }
    }

    /// <summary>
    /// Holds the layout, five selector switches and the loader whose Form gives access to the
    /// settings handler. Its fields must all be set before UpdateItems runs.
    /// </summary>
    private sealed class ItemsUpdateHandler
    {
        public SettingsLayout   Layout;
        public SettingComboBox2 IgnitionSwitch;
        public SettingComboBox2 LimiterSwitch;
        public SettingComboBox2 BoostSwitch;
        public SettingComboBox2 ModeSwitch;
        public SettingComboBox2 SubModeSwitch;
        public MainPageLoader   Source;

        internal void UpdateItems( object sender, EventArgs e )
        {
            // While a load is in progress, the handler leaves visibility unchanged so that
            // half-loaded values do not drive it.
            if ( Source.Form.SettingsHandler.IsLoading )
                return;

            // Groups 21 and 31 start hidden and are re-shown only inside the non-zero ignition
            // branch, so a zero ignition value always leaves them hidden.
            Layout.HideGroup( 21 );
            Layout.HideGroup( 31 );
            // A raw value of 0 collapses the whole dependent tree: groups 1, 10, 11 and 12. For
            // example, ignition 1, mode 1 and sub-mode 0 show groups 1, 10 and 12 and hide 11.
            if ( IgnitionSwitch.GetSetting().ValueIntNoScaleNativeUnit == 0 )
            {
                Layout.HideGroup( 1 );
                Layout.HideGroup( 10 );
                Layout.HideGroup( 11 );
                Layout.HideGroup( 12 );
            }
            else
            {
                Layout.ShowGroup( 1 );
                // Only an exact 1 shows the group; a value of 2 leaves group 31 hidden.
                if ( LimiterSwitch.GetSetting().ValueIntNoScaleNativeUnit == 1 )
                    Layout.ShowGroup( 31 );
                if ( BoostSwitch.GetSetting().ValueIntNoScaleNativeUnit == 1 )
                    Layout.ShowGroup( 21 );
                if ( ModeSwitch.GetSetting().ValueIntNoScaleNativeUnit == 0 )
                {
                    Layout.HideGroup( 10 );
                    Layout.HideGroup( 11 );
                    Layout.HideGroup( 12 );
                }
                else
                {
                    Layout.ShowGroup( 10 );
                    // Groups 11 and 12 are exclusive: sub-mode 0 shows 12, and any other value
                    // shows 11.
                    if ( SubModeSwitch.GetSetting().ValueIntNoScaleNativeUnit == 0 )
                    {
                        Layout.HideGroup( 11 );
                        Layout.ShowGroup( 12 );
                    }
                    else
                    {
                        Layout.ShowGroup( 11 );
                        Layout.HideGroup( 12 );
                    }
                }
            }
            // The layout is recomputed once, after all show and hide calls are made.
            Layout.Relayout();
        }
    }

    /// <summary>
    /// Builds a small page of two selectors on Host, each bound to its own setting.
    /// </summary>
    private sealed class PageStateA22
    {
        public DataPanel     Host;
        public SettingsForm2 Owner;

        internal void BuildPanels( object sender, EventArgs e )
        {
            SettingsLayout layout = new SettingsLayout( Host );
            layout.AddGroup( StringLookup.GetString( -766341006 ), false, false );

            SettingComboBox2 first = new SettingComboBox2();
            // Here item values are given explicitly rather than taken from their positions.
            first.AddItem( StringLookup.GetString( -766341092 ), 0, (ParameterSlot)null );
            first.AddItem( StringLookup.GetString( -766352569 ), 1, (ParameterSlot)null );
            first.AddItem( StringLookup.GetString( -766341057 ), 2, (ParameterSlot)null );
            first.AddItem( StringLookup.GetString( -766340886 ), 3, (ParameterSlot)null );
            first.BindSetting( Owner.SettingsHandler[ StringLookup.GetString( -766340876 ) ] );
            layout.AddOneLineControl( first, StringLookup.GetString( -766340968 ), string.Empty, Array.Empty<Control>() );

            SettingComboBox2 second = new SettingComboBox2();
            // This selector offers the values 0, 2 and 3 only, with no item for 1. Its 2 and 3
            // items reuse the text keys of the first selector's 2 and 3 items.
            second.AddItem( StringLookup.GetString( -766052996 ), 0, (ParameterSlot)null );
            second.AddItem( StringLookup.GetString( -766341057 ), 2, (ParameterSlot)null );
            second.AddItem( StringLookup.GetString( -766340886 ), 3, (ParameterSlot)null );
            second.BindSetting( Owner.SettingsHandler[ StringLookup.GetString( -766340956 ) ] );
            layout.AddOneLineControl( second, StringLookup.GetString( -766340792 ), string.Empty, Array.Empty<Control>() );

            // Relayout runs after both controls have been added.
            layout.Relayout();
        }
    }

    /// <summary>
    /// One object per channel row. Index both names the row's setting and is compared against the
    /// range selector.
    /// </summary>
    private sealed class ChannelRow
    {
        public int             Index;
        public AutoSizeButton  Indicator;
        public EcuSettingInput AnchorControl;
        public EcuContext2     Context;

        /// <summary>
        /// Copies the current realtime reading into this row's setting, then raises its loaded
        /// event.
        /// </summary>
        internal void ApplyLinkedValue( object sender, EventArgs e )
        {
            SettingsForm2 form = Context.Context.Owner;
            // The key is a looked-up prefix followed by the row number; row 3 gives the prefix
            // followed by "3".
            string key = StringLookup.GetString( -766371286 ) + Index.ToString();
            form.SettingsHandler[ key ].ValueDouble = form.RealtimeData[ StringLookup.GetString( -766320639 ) ].GetValue();
            // Raising the loaded event lets SettingLoaded subscribers, such as bound controls and
            // refresh handlers, react as if the value had been loaded.
            form.SettingsHandler[ key ].SendLoadedEvent();
        }

        /// <summary>
        /// Shows the row's indicator only when the mode value is exactly 5 and the range value is
        /// at least this row's Index. With range 4, rows 0 through 4 are visible and row 5 is
        /// hidden.
        /// </summary>
        internal void PositionIndicator( object sender, EventArgs e )
        {
            bool visible = false;
            if ( Context.ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 5 )
            {
                if ( Context.RangeSelector.GetSetting().ValueIntNoScaleNativeUnit >= Index )
                    visible = true;
            }
            // The position is 140 pixels right of the anchor input's right edge at its top, mapped
            // through MaskGroup relative to the anchor. It is updated even when the indicator
            // stays hidden.
            Indicator.Location = Context.MaskGroup.GetControlLocation( new Point( AnchorControl.Right + 140, AnchorControl.Top ), AnchorControl );
            Indicator.Visible  = visible;
            // Brings the indicator to the front so it draws over neighbouring controls in the
            // layout.
            Indicator.BringToFront();
        }
    }

    /// <summary>
    /// Holds two toggles, a change handler to attach to settings, and the holder that reaches the
    /// form.
    /// </summary>
    private sealed class FormContext2
    {
        public SettingsLayout   Layout;
        public SettingComboBox2 ToggleA;
        public SettingComboBox2 ToggleB;
        public EventHandler     ChangeHandler;
        public ContextHolder2   Owner;

        /// <summary>
        /// Skips while loading. Otherwise groups 2 and 3 are reset to hidden, and 10 and 11 are set
        /// by ToggleB, before a single Relayout.
        /// </summary>
        internal void RefreshVisibility( object sender, EventArgs e )
        {
            if ( Owner.Form.SettingsHandler.IsLoading )
                return;

            Layout.HideGroup( 2 );
            Layout.HideGroup( 3 );
            List<ECUSetting> settings = Owner.Form.AllSettings;
            // Any scans every setting in AllSettings for the raw value 134; an empty list gives
            // false, so only the named setting decides. Either condition being true reveals groups
            // 2 and 3.
            if ( settings.Any( setting => setting.ValueIntNoScaleNativeUnit == 134 ) || Owner.Form.SettingsHandler[ StringLookup.GetString( -766368026 ) ].ValueIntNoScaleNativeUnit != 0 )
            {
                Layout.ShowGroup( 2 );
                Layout.ShowGroup( 3 );
                // A non-zero ToggleA hides group 3 again, leaving only group 2 from the pair.
                if ( ToggleA.GetSetting().ValueIntNoScaleNativeUnit != 0 )
                    Layout.HideGroup( 3 );
            }
            // This part is independent of the check above. Exactly one of groups 10 and 11 is
            // shown, chosen by whether ToggleB is non-zero.
            if ( ToggleB.GetSetting().ValueIntNoScaleNativeUnit != 0 )
            {
                Layout.ShowGroup( 10 );
                Layout.HideGroup( 11 );
            }
            else
            {
                Layout.HideGroup( 10 );
                Layout.ShowGroup( 11 );
            }
            Layout.Relayout();
        }

        /// <summary>
        /// Attaches the stored ChangeHandler to the setting's SettingChanged. ChangeHandler must
        /// already be assigned for this to have an effect.
        /// </summary>
        internal void Subscribe( ECUSetting setting )
        {
            setting.SettingChanged += ChangeHandler;
        }
    }

    private sealed class LayoutRefreshHandler
    {
        public SettingsLayout   Layout;
        public ModePanelBuilder Context;

        /// <summary>
        /// Only recomputes the layout, and does nothing while the settings handler is loading.
        /// </summary>
        internal void ApplyLayout( object sender, EventArgs e )
        {
            if ( Context.Owner.SettingsHandler.IsLoading )
                return;
            Layout.Relayout();
        }
    }

    /// <summary>
    /// Holds the main selector, the layout, the dependent selectors and the context whose Owner
    /// gives the settings handler and config store.
    /// </summary>
    private sealed class MenuBuilderHandler
    {
        public SettingComboBox2 MainSelector;
        public SettingsLayout   Layout;
        public SettingComboBox2 CapSelector;
        public SettingComboBox2 ModeSelector;
        public SettingComboBox2 RangeSelector;
        public SettingComboBox2 OptionSelector;
        public SettingComboBox2 TypeSelector;
        public SettingComboBox2 ZoneSelector;
        public SettingComboBox2 VariantSelector;
        public SettingComboBox2 ExtraSelector;
        public ConfigContext2   Context;

        /// <summary>
        /// A selected value of 0 loads nothing. Any other value is looked up in the config store,
        /// and the matching configuration is loaded over the current settings.
        /// </summary>
        internal void LoadPartialSettings( object sender, EventArgs e )
        {
            int selected = MainSelector.GetSelectedValue();
            if ( selected == 0 )
                return;

            ConfigInfo config = Context.Owner.ConfigStore.FindConfig( selected, StringLookup.GetString( -766190340 ) );
            if ( config != null )
            {
                // Two key/value string pairs, handed unchanged to the partial loader together with
                // the config's source.
                List<KeyValuePair<string, string>> replacements = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>( StringLookup.GetString( -766432080 ), StringLookup.GetString( -766431924 ) ),
                    new KeyValuePair<string, string>( StringLookup.GetString( -766431909 ), StringLookup.GetString( -766431894 ) )
                };
                Context.Owner.SettingsHandler.LoadPartialSettingsFromFile( config.Source, replacements );
                // This runs after the load, so a loaded value of 3 in this setting is lowered to
                // 2. Other values are kept as loaded.
                if ( Context.Owner.SettingsHandler[ StringLookup.GetString( -766432526 ) ].ValueIntNoScaleNativeUnit == 3 )
                    Context.Owner.SettingsHandler[ StringLookup.GetString( -766432526 ) ].ValueIntNoScaleNativeUnit = 2;
            }
            else
            {
                // No configuration matched, so an OK-only message with an asterisk icon names the
                // number that failed, for example 7, between two looked-up text pieces.
                MessageBoxHelper.ShowMessage( StringLookup.GetString( -766309939 ) + selected.ToString() + StringLookup.GetString( -766309911 ), string.Empty,
                                              MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty,
                                              null, null, null );
            }
        }

        /// <summary>
        /// Resets a fixed set of groups and then re-shows them from the selector values. Later
        /// steps deliberately override earlier ones, so their order matters.
        /// </summary>
        internal void UpdateLayout( object sender, EventArgs e )
        {
            if ( Context.Owner.SettingsHandler.IsLoading )
                return;

            // Baseline: group 21 is shown, and groups 2, 3, 4, 22, 23, 24, 25, 41, 61 and 62 are
            // hidden.
            Layout.HideGroup( 61 );
            Layout.HideGroup( 62 );
            Layout.HideGroup( 2 );
            Layout.HideGroup( 3 );
            Layout.HideGroup( 4 );
            Layout.HideGroup( 23 );
            Layout.HideGroup( 24 );
            Layout.HideGroup( 25 );
            Layout.ShowGroup( 21 );
            Layout.HideGroup( 22 );
            Layout.HideGroup( 41 );

            // Only a main value of 0 opens this branch. Any other value leaves groups 2, 3, 4,
            // 23–25, 41, 61 and 62 hidden.
            if ( MainSelector.GetSetting().ValueIntNoScaleNativeUnit == 0 )
            {
                Layout.ShowGroup( 2 );
                Layout.ShowGroup( 61 );
                if ( CapSelector.GetSetting().ValueIntNoScaleNativeUnit == 0 )
                    Layout.HideGroup( 62 );
                else
                    Layout.ShowGroup( 62 );

                // Exactly one of groups 3 and 4 appears: mode 0 selects 3, and any other value
                // selects 4.
                if ( ModeSelector.GetSetting().ValueIntNoScaleNativeUnit == 0 )
                    Layout.ShowGroup( 3 );
                else
                    Layout.ShowGroup( 4 );

                // Range 1 shows group 24, range 2 shows group 25, and every other value, including
                // 0 and 3, falls back to group 23.
                if ( RangeSelector.GetSetting().ValueIntNoScaleNativeUnit == 1 )
                    Layout.ShowGroup( 24 );
                else if ( RangeSelector.GetSetting().ValueIntNoScaleNativeUnit == 2 )
                    Layout.ShowGroup( 25 );
                else
                    Layout.ShowGroup( 23 );

                if ( OptionSelector.GetSetting().ValueIntNoScaleNativeUnit != 0 )
                    Layout.ShowGroup( 41 );
            }

            // Type 0 or 3 shows group 22 whatever the main value is.
            if ( TypeSelector.GetSetting().ValueIntNoScaleNativeUnit == 0 || TypeSelector.GetSetting().ValueIntNoScaleNativeUnit == 3 )
                Layout.ShowGroup( 22 );

            // This runs after the main branch, so these two flags hide groups 61 and 62 even when
            // that branch just showed them.
            if ( Context.Owner.SettingsHandler.isSTREET || Context.Owner.SettingsHandler.isMINI )
            {
                Layout.HideGroup( 61 );
                Layout.HideGroup( 62 );
            }

            Layout.HideGroup( 900 );
            // Group 900 is shown only for zone 2.
            if ( ZoneSelector.GetSetting().ValueIntNoScaleNativeUnit == 2 )
                Layout.ShowGroup( 900 );

            Layout.HideGroup( 1001 );
            if ( VariantSelector.GetSetting().ValueIntNoScaleNativeUnit == 0 )
                Layout.ShowGroup( 1001 );

            Layout.HideGroup( 901 );
            Layout.HideGroup( 902 );
            int zone = ZoneSelector.GetSetting().ValueIntNoScaleNativeUnit;
            // Zones 1 to 3 show group 901, and group 902 needs a non-zero extra value as well.
            // Zone 2 therefore shows 900, 901 and possibly 902, while zone 0 shows none of them.
            if ( zone == 1 || zone == 2 || zone == 3 )
            {
                Layout.ShowGroup( 901 );
                if ( ExtraSelector.GetSetting().ValueIntNoScaleNativeUnit != 0 )
                    Layout.ShowGroup( 902 );
            }

            Layout.HideGroup( 63 );
            // Group 63 follows the isGEN2 flag alone.
            if ( Context.Owner.SettingsHandler.isGEN2 )
                Layout.ShowGroup( 63 );

            Layout.Relayout();
        }
    }

    private sealed class RowsUpdateHandler
    {
        public SettingComboBox2 Selector;
        public SettingsLayout   Layout;
        public ChartBuilder     Context;

        /// <summary>
        /// Shows one of two group rows for each active channel and hides every row slot after the
        /// last active one. The row counter is shared by both loops.
        /// </summary>
        internal void UpdateRows( object sender, EventArgs e )
        {
            if ( Context.Owner.SettingsHandler.IsLoading )
                return;

            // Number of active rows. A value of 0 or less makes the first loop do nothing.
            int count = Context.Owner.SettingsHandler[ StringLookup.GetString( -766095579 ) ].ValueIntNoScaleNativeUnit;
            int row   = 0;
            // With a selector value of 0, row stays 0, so the trailing loop hides all twelve
            // slots, 101–112 and 201–212.
            if ( Selector.GetSetting().ValueIntNoScaleNativeUnit == 0 )
            {
                Layout.HideGroup( 1 );
            }
            else
            {
                Layout.ShowGroup( 1 );
                // For example, count 4 with selector 2 shows groups 201–204, hides 101–104, and
                // the trailing loop then hides 105–112 and 205–212.
                for ( ; row < count; row++ )
                {
                    // Selector 1 uses the 101-series groups and selector 2 the 201-series. Any
                    // other non-zero value shows group 1 but leaves the active rows as they were.
                    if ( Selector.GetSetting().ValueIntNoScaleNativeUnit == 1 )
                    {
                        Layout.ShowGroup( row + 101 );
                        Layout.HideGroup( row + 201 );
                    }
                    if ( Selector.GetSetting().ValueIntNoScaleNativeUnit == 2 )
                    {
                        Layout.HideGroup( row + 101 );
                        Layout.ShowGroup( row + 201 );
                    }
                }
            }
            // The trailing loop clears slots up to the fixed count of 12. When count is 12 or
            // more, it does not run.
            for ( ; row < 12; row++ )
            {
                Layout.HideGroup( row + 101 );
                Layout.HideGroup( row + 201 );
            }
            Layout.Relayout();
        }
    }

    private sealed class DialogBuilderHandler
    {
        public DataPanel     Host;
        public SettingsForm2 Owner;

        /// <summary>
        /// Builds a three-table page on Host and hands its layout to a CloseHandler. That handler's
        /// OnClosed then runs immediately and again after each completed settings load.
        /// </summary>
        internal void BuildDialog( object sender, EventArgs e )
        {
            CloseHandler closer = new CloseHandler();
            closer.Owner = this;
            closer.Mask  = new SettingsLayout( Host );
            closer.Mask.AddGroup( StringLookup.GetString( -766443107 ), false, false );

            // AutoSize lets the label take the width of its text; it is placed with empty label
            // and unit strings.
            Label note = new Label();
            note.AutoSize = true;
            note.Text     = StringLookup.GetString( -766443089 );
            closer.Mask.AddOneLineControl( note, string.Empty, string.Empty, Array.Empty<Control>() );

            closer.Mask.AddGroup( StringLookup.GetString( -766442693 ), false, false );
            // Each table is bound through Owner to its own setting and placed in the closer's
            // layout, with a last argument of 1.
            SettingsDisplayControl firstTable = Owner.CreateSettingBinding( StringLookup.GetString( -766442534 ), closer.Mask );
            closer.Mask.AddTableControl( firstTable, StringLookup.GetString( -766442623 ), StringLookup.GetString( -766000775 ), string.Empty, string.Empty, 1 );

            closer.Mask.AddGroup( StringLookup.GetString( -766442592 ), false, false );
            SettingsDisplayControl secondTable = Owner.CreateSettingBinding( StringLookup.GetString( -766442420 ), closer.Mask );
            closer.Mask.AddTableControl( secondTable, StringLookup.GetString( -766442378 ), StringLookup.GetString( -766000775 ), string.Empty, string.Empty, 1 );

            closer.Mask.AddGroup( StringLookup.GetString( -766442460 ), false, false );
            SettingsDisplayControl thirdTable = Owner.CreateSettingBinding( StringLookup.GetString( -766442299 ), closer.Mask );
            closer.Mask.AddTableControl( thirdTable, StringLookup.GetString( -766442355 ), StringLookup.GetString( -766000775 ), string.Empty, string.Empty, 1 );

            EventHandler onClosed = closer.OnClosed;
            // The delegate is stored in a local first, so the same instance is subscribed and then
            // invoked directly with Owner as sender.
            Owner.SettingsHandler.LoadingCompleted += onClosed;
            onClosed( Owner, EventArgs.Empty );
        }
    }

    private sealed partial class MainPageLoader
    {
        /// <summary>
        /// The panel this loader's controls are placed on.
        /// </summary>
        public DataPanel     Host;
        /// <summary>
        /// ItemsUpdateHandler reaches the settings handler through this field, so it must be set
        /// before that handler runs.
        /// </summary>
        public SettingsForm2 Form;
    }
}
