/*
 * Builds several settings pages of SettingsForm2 and the small handlers behind them. Each scope
 * class carries the target DataPanel, the owning form and sometimes a ControllerId, and its Build
 * method has the EventHandler signature so it can be attached to an event. A Build method fills a
 * SettingsLayout with groups, combo boxes, inputs and table controls, each bound to an entry of
 * the owner's SettingsHandler found by a looked-up name. Most of them also create a state object
 * that holds the layout and the controls the page depends on. They then subscribe one of its
 * update methods to setting-loaded, selection-committed, loading-completed or version-updated
 * events and call it once at once, so the page matches the current values before any event fires.
 * The other members show a message for an error code, open a package file, toggle a group, refresh
 * a row of labels and queue a reset command.
 */
using FenleLin.ECUCom.ECUConnection;
using FenleLin.ECUCom.ECUSetting;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form {
	private sealed partial class SettingsContext
	{
		/// <summary>
		/// Has the EventHandler signature, so it can run from an event. Each call builds the page
		/// again on Connection. Controls are added in the order they are to appear, and groups are
		/// opened with AddGroup before their rows. The four combo boxes that UpdateGearLayout needs
		/// are kept on the scope object loc0. Inputs that nothing else reads stay in locals.
		/// </summary>
		internal void BuildSetupPanel(object e, EventArgs p)
		{
			// loc0 must be fully filled before the delegate at 104 is created and invoked.
			// UpdateGearLayout reads Layout and the four combo fields through this object, so any
			// field left unset would be null when it runs.
			ConnectionPanelScope loc0 = new ConnectionPanelScope();
			loc0.Context = this;
			loc0.Layout = new SettingsLayout(Connection);
			// The group flags are both false here. Some later groups use the overload that takes
			// an extra integer before the flags.
			loc0.Layout.AddGroup(StringLookup.GetString(-766319410), false, false);
			loc0.SequenceSetting = new SettingComboBox2();
			// AddItem pairs a caption with the integer written to the bound setting. A default
			// ParameterSlot is passed for every item in this file. Here the choices store 0, 1 and
			// 2.
			loc0.SequenceSetting.AddItem(StringLookup.GetString(-766160180), 0, default(ParameterSlot));
			loc0.SequenceSetting.AddItem(StringLookup.GetString(-766319391), 1, default(ParameterSlot));
			loc0.SequenceSetting.AddItem(StringLookup.GetString(-766319476), 2, default(ParameterSlot));
			// The SettingsHandler indexer resolves a setting by name. The same name is looked up
			// again at 105 to subscribe to SettingLoaded, so both lines must keep the same key.
			loc0.SequenceSetting.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766319455)]);
			// AddOneLineControl takes no trailing number, unlike the CreateOneLineControl calls
			// below. The empty string leaves the second caption blank.
			loc0.Layout.AddOneLineControl(loc0.SequenceSetting, StringLookup.GetString(-766319434), string.Empty, Array.Empty<Control>());
			// The trailing integers passed to AddGroup, CreateOneLineControl and AddTableControl
			// in this method (1, 2, 3, 21, 22, 31, 32, 41, 42) go straight to the layout. Nothing
			// in this method reads them back.
			loc0.Layout.AddGroup(StringLookup.GetString(-766319277), 1, false, false);
			EcuSettingInput loc2 = new EcuSettingInput();
			loc2.Bind(Form.SettingsHandler[StringLookup.GetString(-766319244)]);
			// Each EcuSettingInput is bound before it is placed, so the control already has its
			// setting when the layout receives it.
			loc0.Layout.CreateOneLineControl(loc2, StringLookup.GetString(-766319333), StringLookup.GetString(-766119699), 1, Array.Empty<Control>());
			EcuSettingInput loc3 = new EcuSettingInput();
			loc3.Bind(Form.SettingsHandler[StringLookup.GetString(-766319319)]);
			loc0.Layout.CreateOneLineControl(loc3, StringLookup.GetString(-766319308), StringLookup.GetString(-766087857), 1, Array.Empty<Control>());
			loc0.Layout.AddGroup(StringLookup.GetString(-766319161), false, false);
			// PrimarySetting is stored on loc0 rather than in a local because it is one of the
			// combo boxes whose commits and reloads trigger UpdateGearLayout.
			loc0.PrimarySetting = new SettingComboBox2();
			loc0.PrimarySetting.AddItem(StringLookup.GetString(-766319132), 0, default(ParameterSlot));
			loc0.PrimarySetting.AddItem(StringLookup.GetString(-766319231), 1, default(ParameterSlot));
			loc0.PrimarySetting.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766319186)]);
			loc0.Layout.CreateOneLineControl(loc0.PrimarySetting, StringLookup.GetString(-766319032), string.Empty, 1, Array.Empty<Control>());
			EcuSettingInput loc5 = new EcuSettingInput();
			loc5.Bind(Form.SettingsHandler[StringLookup.GetString(-766319016)]);
			loc0.Layout.CreateOneLineControl(loc5, StringLookup.GetString(-766319002), StringLookup.GetString(-766319094), 31, Array.Empty<Control>());
			EcuSettingInput loc6 = new EcuSettingInput();
			loc6.Bind(Form.SettingsHandler[StringLookup.GetString(-766319080)]);
			loc0.Layout.CreateOneLineControl(loc6, StringLookup.GetString(-766319066), StringLookup.GetString(-766318902), 31, Array.Empty<Control>());
			EcuSettingInput loc7 = new EcuSettingInput();
			loc7.Bind(Form.SettingsHandler[StringLookup.GetString(-766318886)]);
			loc0.Layout.CreateOneLineControl(loc7, StringLookup.GetString(-766318854), StringLookup.GetString(-766318963), 32, Array.Empty<Control>());
			EcuSettingInput loc8 = new EcuSettingInput();
			loc8.Bind(Form.SettingsHandler[StringLookup.GetString(-766318969)]);
			loc0.Layout.CreateOneLineControl(loc8, StringLookup.GetString(-766318937), StringLookup.GetString(-766318774), 32, Array.Empty<Control>());
			loc0.Layout.AddGroup(StringLookup.GetString(-766318778), false, false);
			// SecondarySetting is also kept on loc0. Its bound setting's SettingLoaded event is
			// subscribed at 108 through GetSetting, which returns the setting bound here.
			loc0.SecondarySetting = new SettingComboBox2();
			loc0.SecondarySetting.AddItem(StringLookup.GetString(-766308339), 0, default(ParameterSlot));
			loc0.SecondarySetting.AddItem(StringLookup.GetString(-766098867), 1, default(ParameterSlot));
			loc0.SecondarySetting.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766318737)]);
			loc0.Layout.CreateOneLineControl(loc0.SecondarySetting, StringLookup.GetString(-766318778), string.Empty, 1, Array.Empty<Control>());
			// loc9 and loc12 use the same two captions but bind to different settings. They stay
			// in locals, so changing them does not rerun UpdateGearLayout.
			SettingComboBox2 loc9 = new SettingComboBox2();
			loc9.AddItem(StringLookup.GetString(-766318834), 0, default(ParameterSlot));
			loc9.AddItem(StringLookup.GetString(-766318808), 1, default(ParameterSlot));
			loc9.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766016119)]);
			loc0.Layout.CreateOneLineControl(loc9, StringLookup.GetString(-766318632), string.Empty, 1, Array.Empty<Control>());
			// CreateSettingBinding on the form builds a display control for a named setting table
			// against this layout. AddTableControl then places it with its captions.
			SettingsDisplayControl loc10 = Form.CreateSettingBinding(StringLookup.GetString(-766318606), loc0.Layout);
			loc0.Layout.AddTableControl(loc10, StringLookup.GetString(-766318679), StringLookup.GetString(-766305992), string.Empty, string.Empty, 22);
			EcuSettingInput loc11 = new EcuSettingInput();
			loc11.Bind(Form.SettingsHandler[StringLookup.GetString(-766318524)]);
			loc0.Layout.CreateOneLineControl(loc11, StringLookup.GetString(-766318679), StringLookup.GetString(-766087857), 21, Array.Empty<Control>());
			SettingComboBox2 loc12 = new SettingComboBox2();
			loc12.AddItem(StringLookup.GetString(-766318834), 0, default(ParameterSlot));
			loc12.AddItem(StringLookup.GetString(-766318808), 1, default(ParameterSlot));
			loc12.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766016083)]);
			loc0.Layout.CreateOneLineControl(loc12, StringLookup.GetString(-766318491), string.Empty, 1, Array.Empty<Control>());
			SettingsDisplayControl loc13 = Form.CreateSettingBinding(StringLookup.GetString(-766318564), loc0.Layout);
			loc0.Layout.AddTableControl(loc13, StringLookup.GetString(-766318535), StringLookup.GetString(-766305992), string.Empty, string.Empty, 22);
			EcuSettingInput loc14 = new EcuSettingInput();
			loc14.Bind(Form.SettingsHandler[StringLookup.GetString(-766318383)]);
			loc0.Layout.CreateOneLineControl(loc14, StringLookup.GetString(-766318535), StringLookup.GetString(-766087857), 21, Array.Empty<Control>());
			loc0.Layout.AddGroup(StringLookup.GetString(-766318340), 1, false, false);
			// TertiarySetting is the fourth combo box kept on loc0 for the update handler.
			loc0.TertiarySetting = new SettingComboBox2();
			loc0.TertiarySetting.AddItem(StringLookup.GetString(-766318461), 0, default(ParameterSlot));
			loc0.TertiarySetting.AddItem(StringLookup.GetString(-766318445), 1, default(ParameterSlot));
			loc0.TertiarySetting.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766318428)]);
			loc0.Layout.CreateOneLineControl(loc0.TertiarySetting, StringLookup.GetString(-766318269), string.Empty, 1, Array.Empty<Control>());
			// The panel is configured completely before it is added at 90. It is given two bound
			// settings, a value index, the realtime handler, the layout as display options, the
			// settings handler and the form's DefaultTheme. The index comes from looking up a
			// realtime entry by name and calling GetIndex. That same name is passed again as a
			// caption argument at 90.
			EcuSettingPanel loc16 = new EcuSettingPanel();
			loc16.SetSecondarySetting(Form.SettingsHandler[StringLookup.GetString(-766318237)]);
			loc16.SetPrimarySetting(Form.SettingsHandler[StringLookup.GetString(-766318335)]);
			loc16.SetValueIndex(Form.RealtimeData[StringLookup.GetString(-766088011)].GetIndex());
			loc16.realtimeHandler = Form.RealtimeData;
			loc16.SetDisplayOptions(loc0.Layout);
			loc16.settingsHandler = Form.SettingsHandler;
			loc16.connectionInfo = Form.DefaultTheme;
			// This AddTableControl call uses the overload with one string fewer than the table
			// calls around it.
			loc0.Layout.AddTableControl(loc16, StringLookup.GetString(-766318304), StringLookup.GetString(-766318133), StringLookup.GetString(-766088011), 41);
			SettingsDisplayControl loc17 = Form.CreateSettingBinding(StringLookup.GetString(-766318104), loc0.Layout);
			loc0.Layout.AddTableControl(loc17, StringLookup.GetString(-766318304), StringLookup.GetString(-766318133), string.Empty, string.Empty, 42);
			EcuSettingInput loc18 = new EcuSettingInput();
			loc18.Bind(Form.SettingsHandler[StringLookup.GetString(-766318096)]);
			loc0.Layout.CreateOneLineControl(loc18, StringLookup.GetString(-766318180), StringLookup.GetString(-766318164), 2, Array.Empty<Control>());
			EcuSettingInput loc19 = new EcuSettingInput();
			loc19.Bind(Form.SettingsHandler[StringLookup.GetString(-766318003)]);
			loc0.Layout.CreateOneLineControl(loc19, StringLookup.GetString(-766317995), StringLookup.GetString(-766317958), 3, Array.Empty<Control>());
			loc0.Layout.AddGroup(StringLookup.GetString(-766318019), 1, false, false);
			SettingsDisplayControl loc20 = Form.CreateSettingBinding(StringLookup.GetString(-766056379), loc0.Layout);
			loc0.Layout.AddTableControl(loc20, StringLookup.GetString(-766317858), StringLookup.GetString(-766317828), StringLookup.GetString(-766088011), StringLookup.GetString(-766310559), 1);
			SettingsDisplayControl loc21 = Form.CreateSettingBinding(StringLookup.GetString(-766056401), loc0.Layout);
			loc0.Layout.AddTableControl(loc21, StringLookup.GetString(-766317923), StringLookup.GetString(-766317828), StringLookup.GetString(-766088011), StringLookup.GetString(-766310559), 1);
			// A single delegate instance is used for every subscription below. UpdateGearLayout
			// therefore runs after a reload of any of the four bound settings, after a commit in
			// any of the four combo boxes, and when the handler finishes loading.
			EventHandler loc22 = new EventHandler(loc0.UpdateGearLayout);
			// The sequence setting is reached through the handler by name rather than through
			// GetSetting. It is the same key that was bound at 23.
			Form.SettingsHandler[StringLookup.GetString(-766319455)].SettingLoaded += loc22;
			loc0.SequenceSetting.AddSelectionCommitted(loc22);
			loc0.SecondarySetting.AddSelectionCommitted(loc22);
			loc0.SecondarySetting.GetSetting().SettingLoaded += loc22;
			loc0.PrimarySetting.AddSelectionCommitted(loc22);
			loc0.PrimarySetting.GetSetting().SettingLoaded += loc22;
			loc0.TertiarySetting.AddSelectionCommitted(loc22);
			loc0.TertiarySetting.GetSetting().SettingLoaded += loc22;
			// LoadingCompleted is subscribed as well as the per-setting events. UpdateGearLayout
			// therefore also runs once after a full load, not only for single settings.
			Form.SettingsHandler.LoadingCompleted += loc22;
			// The handler is invoked once now, with the form as sender, so the layout reflects
			// current values without waiting for the first event.
			loc22.Invoke(Form, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Connection, Owner and ChannelType must be set before BuildConnectPanel or BrowseForFile
	/// runs. ChannelType is read only when a package is handed on in BrowseForFile.
	/// </summary>
	private sealed class ConnectMenuScope
	{
		public DataPanel Connection;
		public SettingsForm2 Owner;
		public ControllerId ChannelType;
		/// <summary>
		/// Builds a page with one group and a browse button. It then hooks
		/// ConnectPanelState.UpdatePanel to loading completion and runs it once.
		/// </summary>
		internal void BuildConnectPanel(object e, EventArgs p)
		{
			ConnectPanelState loc0 = new ConnectPanelState();
			loc0.Owner = this;
			loc0.Layout = new SettingsLayout(Connection);
			loc0.Layout.AddGroup(StringLookup.GetString(-766358443), false, false);
			// The button is created hidden. Nothing in this method makes it visible.
			AutoSizeButton loc1 = new AutoSizeButton();
			loc1.Visible = false;
			loc1.BackColor = Color.Transparent;
			loc1.Text = StringLookup.GetString(-766358847);
			loc1.Width = 200;
			loc0.Layout.CreateOneLineControl(loc1, string.Empty, string.Empty, 210, Array.Empty<Control>());
			// Click is routed to this scope's BrowseForFile, so the browse uses this scope's Owner
			// and ChannelType.
			loc1.Click += new EventHandler(BrowseForFile);
			EventHandler loc2 = new EventHandler(loc0.UpdatePanel);
			Owner.SettingsHandler.LoadingCompleted += loc2;
			loc2.Invoke(Owner, EventArgs.Empty);
		}

		/// <summary>
		/// Asks for a file, loads it with PackageLoader and checks its title against an expected
		/// string. A mismatch shows an information message. A match passes the loaded package, a
		/// new EcuTarget and ChannelType to the owner's connection dialog. If the dialog is
		/// cancelled or the file does not load, the method returns without any message.
		/// </summary>
		internal void BrowseForFile(object e, EventArgs p)
		{
			OpenFileDialog loc1 = new OpenFileDialog();
			loc1.Filter = StringLookup.GetString(-766347953);
			loc1.Title = StringLookup.GetString(-766347909);
			// A looked-up suffix is appended directly to the executable's folder. GetDirectoryName
			// returns that folder without a trailing separator.
			loc1.InitialDirectory = Path.GetDirectoryName(Application.ExecutablePath) + StringLookup.GetString(-766348026);
			if (loc1.ShowDialog() == DialogResult.OK)
			{
				PackageLoader loc2 = new PackageLoader();
				loc2.LoadFile(loc1.FileName);
				if (loc2.GetIsLoaded())
				{
					// GetTitle is compared only after GetIsLoaded returns true, so the title check
					// never runs on a package that failed to load.
					if (loc2.GetTitle() != StringLookup.GetString(-766358409))
					{
						MessageBoxHelper.ShowMessage(StringLookup.GetString(-766347999), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, default(StyledButton.ButtonStyle?), default(StyledButton.ButtonStyle?), default(StyledButton.ButtonStyle?));
					}
					else
					{
						// The PackageLoader instance is passed on, not the file name, so the
						// connection dialog works with content that is already loaded.
						Owner.ShowConnectionDialog(loc2, new EcuTarget(true, 9474u), ChannelType);
					}
				}
			}
		}
	}

	/// <summary>
	/// Owner and ErrorCode must be set before ShowErrorMessage is called.
	/// </summary>
	private sealed class ErrorReporter
	{
		public int ErrorCode;
		public SettingsForm2 Owner;
		/// <summary>
		/// A zero ErrorCode shows an information message (Asterisk icon). Any other value, negative
		/// ones included, shows an error message (Hand icon). Both boxes are modal and owned by
		/// Owner.
		/// </summary>
		internal void ShowErrorMessage()
		{
			ErrorReporter loc0 = this;
			if (loc0.ErrorCode == 0)
			{
				DialogResult loc1 = MessageBox.Show(loc0.Owner, StringLookup.GetString(-766384676), StringLookup.GetString(-766384895), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else
			{
				MessageBox.Show(loc0.Owner, StringLookup.GetString(-766384744), StringLookup.GetString(-765994915), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}
	}

	private sealed class ParameterPanelScope
	{
		public DataPanel Connection;

		public SettingsForm2 Owner;

		/// <summary>
		/// Builds the parameter page. The handler object keeps the layout in Mask and the two combo
		/// boxes its update method reads. The mode box, the inputs and the tables stay in locals.
		/// </summary>
		internal void BuildParameterPanel(object e, EventArgs p)
		{
			FileActionHandler handler = new FileActionHandler();
			handler.Owner = this;
			handler.Mask = new SettingsLayout(Connection);
			handler.Mask.AddGroup(StringLookup.GetString(-766308571), false, false);
			SettingComboBox2 modeBox = new SettingComboBox2();
			// This mode box stores the consecutive values 0 to 3. Nothing later in this method
			// reads it.
			modeBox.AddItem(StringLookup.GetString(-766308403), 0, default(ParameterSlot));
			modeBox.AddItem(StringLookup.GetString(-766308399), 1, default(ParameterSlot));
			modeBox.AddItem(StringLookup.GetString(-766308363), 2, default(ParameterSlot));
			modeBox.AddItem(StringLookup.GetString(-766308464), 3, default(ParameterSlot));
			modeBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766308423)]);
			handler.Mask.CreateOneLineControl(modeBox, StringLookup.GetString(-766308282), string.Empty, 1, Array.Empty<Control>());
			handler.EnableSetting = new SettingComboBox2();
			// EnableSetting starts with a single item that stores 0. The remaining choices are
			// appended by ParameterCatalog.AddOptions.
			handler.EnableSetting.AddItem(StringLookup.GetString(-766310908), 0, default(ParameterSlot));
			// The field is passed by ref, so AddOptions can replace the combo box instance.
			// BindSetting, placement and the subscriptions all come after this call so they act on
			// whatever instance it leaves.
			Owner.ParameterCatalog.AddOptions(ref handler.EnableSetting, StringLookup.GetString(-766310889));
			handler.EnableSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766308245)]);
			handler.Mask.CreateOneLineControl(handler.EnableSetting, StringLookup.GetString(-766310694), string.Empty, 1, Array.Empty<Control>());
			handler.OptionSetting = new SettingComboBox2();
			handler.OptionSetting.AddItem(StringLookup.GetString(-766308339), 0, default(ParameterSlot));
			handler.OptionSetting.AddItem(StringLookup.GetString(-766308327), 1, default(ParameterSlot));
			handler.OptionSetting.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766308330)]);
			handler.Mask.CreateOneLineControl(handler.OptionSetting, StringLookup.GetString(-766308300), string.Empty, 100, Array.Empty<Control>());
			handler.Mask.AddGroup(StringLookup.GetString(-766310658), false, false);
			EcuSettingInput firstInput = new EcuSettingInput();
			firstInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766308133)]);
			handler.Mask.CreateOneLineControl(firstInput, StringLookup.GetString(-766308122), StringLookup.GetString(-766296420), 101, Array.Empty<Control>());
			EcuSettingInput secondInput = new EcuSettingInput();
			secondInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766308221)]);
			handler.Mask.CreateOneLineControl(secondInput, StringLookup.GetString(-766308178), StringLookup.GetString(-766000232), 100, Array.Empty<Control>());
			SettingsDisplayControl firstTable = Owner.CreateSettingBinding(StringLookup.GetString(-766308170), handler.Mask);
			// The table captions repeat those of firstInput's row at 216. The same two looked-up
			// strings also supply the last two arguments of every table on this page.
			handler.Mask.AddTableControl(firstTable, StringLookup.GetString(-766308122), StringLookup.GetString(-766296420), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 102);
			handler.Mask.AddGroup(StringLookup.GetString(-766308009), false, false);
			EcuSettingInput thirdInput = new EcuSettingInput();
			thirdInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766307973)]);
			handler.Mask.CreateOneLineControl(thirdInput, StringLookup.GetString(-766308090), StringLookup.GetString(-766000775), 100, Array.Empty<Control>());
			EcuSettingInput fourthInput = new EcuSettingInput();
			fourthInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766308053)]);
			handler.Mask.CreateOneLineControl(fourthInput, StringLookup.GetString(-766308042), StringLookup.GetString(-766000775), 100, Array.Empty<Control>());
			handler.Mask.AddGroup(StringLookup.GetString(-766307899), false, false);
			SettingsDisplayControl secondTable = Owner.CreateSettingBinding(StringLookup.GetString(-766307859), handler.Mask);
			handler.Mask.AddTableControl(secondTable, StringLookup.GetString(-766307954), StringLookup.GetString(-766310572), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 102);
			SettingsDisplayControl thirdTable = Owner.CreateSettingBinding(StringLookup.GetString(-766307939), handler.Mask);
			handler.Mask.AddTableControl(thirdTable, StringLookup.GetString(-766307906), StringLookup.GetString(-766310572), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 102);
			// Only EnableSetting gets a value-changed handler, OnFileSelected. It is separate from
			// the handler shared below.
			handler.EnableSetting.AddValueChanged(new EventHandler(handler.OnFileSelected));
			// The same OnSettingChanged delegate is attached to both combo boxes' reloads and
			// commits and to LoadingCompleted, then called once directly at 241 with the owner as
			// sender.
			EventHandler eventHandler = new EventHandler(handler.OnSettingChanged);
			handler.EnableSetting.GetSetting().SettingLoaded += eventHandler;
			handler.EnableSetting.AddSelectionCommitted(eventHandler);
			handler.OptionSetting.GetSetting().SettingLoaded += eventHandler;
			handler.OptionSetting.AddSelectionCommitted(eventHandler);
			Owner.SettingsHandler.LoadingCompleted += eventHandler;
			eventHandler(Owner, EventArgs.Empty);
		}
	}
	private sealed class SettingsStatusUpdater
	{
		public SettingComboBox2 Panel;

		public SettingsLayout Writer;

		public CalibrationNodeState Parent;

		/// <summary>
		/// Returns at once while SettingsHandler.IsLoading is true, so no relayout happens in the
		/// middle of a load. After that, it shows group 10 when the raw value of Panel's bound
		/// setting is nonzero and hides it when the value is zero, then always calls Relayout.
		/// Example: a stored 2 shows the group and a stored 0 hides it.
		/// </summary>
		internal void UpdateSettingsStatus(object e, EventArgs p)
		{
			if (Parent.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			if (this.Panel.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				this.Writer.ShowGroup(10);
			}
			else
			{
				this.Writer.HideGroup(10);
			}
			this.Writer.Relayout();
		}
	}

	private sealed class ChannelNodeContext
	{
		public DataPanel Connection;
		public SettingsForm2 Owner;
		public ControllerId ChannelType;
		/// <summary>
		/// Every setting here is looked up with the two-key indexer, name and ChannelType, so the
		/// same page binds to a different controller's settings depending on ChannelType. Gauge and
		/// Limit are kept on the state object because OnSettingChanged reads them.
		/// </summary>
		internal void BuildDiagnosticsPanel(object e, EventArgs p)
		{
			DiagnosticsPanelState loc0 = new DiagnosticsPanelState();
			loc0.Page = this;
			loc0.Layout = new SettingsLayout(Connection);
			loc0.Layout.AddGroup(StringLookup.GetString(-766347822), false, false);
			SettingComboBox2 loc1 = new SettingComboBox2();
			loc1.AddItem(StringLookup.GetString(-766160360), 0, default(ParameterSlot));
			loc1.AddItem(StringLookup.GetString(-766347779), 1, default(ParameterSlot));
			loc1.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766347889), ChannelType]);
			loc0.Layout.AddOneLineControl(loc1, StringLookup.GetString(-766347863), string.Empty, Array.Empty<Control>());
			SettingComboBox2 loc2 = new SettingComboBox2();
			loc2.AddItem(StringLookup.GetString(-766160180), 0, default(ParameterSlot));
			loc2.AddItem(StringLookup.GetString(-766347852), 1, default(ParameterSlot));
			loc2.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766347667), ChannelType]);
			loc0.Layout.AddOneLineControl(loc2, StringLookup.GetString(-766347767), string.Empty, Array.Empty<Control>());
			SettingComboBox2 loc3 = new SettingComboBox2();
			loc3.AddItem(StringLookup.GetString(-766299448), 0, default(ParameterSlot));
			// Items carry explicit values that need not be consecutive. This box stores 0 or 204,
			// not a list position.
			loc3.AddItem(StringLookup.GetString(-766160180), 204, default(ParameterSlot));
			loc3.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766347755), ChannelType]);
			loc0.Layout.AddOneLineControl(loc3, StringLookup.GetString(-766347576), string.Empty, Array.Empty<Control>());
			SettingComboBox2 loc4 = new SettingComboBox2();
			loc4.AddItem(StringLookup.GetString(-766160180), 0, default(ParameterSlot));
			loc4.AddItem(StringLookup.GetString(-766299448), 1, default(ParameterSlot));
			loc4.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766347539), ChannelType]);
			loc0.Layout.AddOneLineControl(loc4, StringLookup.GetString(-766347535), string.Empty, Array.Empty<Control>());
			loc0.Layout.AddGroup(StringLookup.GetString(-766347624), false, false);
			SettingComboBox2 loc5 = new SettingComboBox2();
			loc5.AddItem(StringLookup.GetString(-766160180), 0, default(ParameterSlot));
			loc5.AddItem(StringLookup.GetString(-766347615), 1, default(ParameterSlot));
			loc5.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766347435), ChannelType]);
			loc0.Gauge = loc5;
			loc0.Layout.AddOneLineControl(loc5, StringLookup.GetString(-766347399), string.Empty, Array.Empty<Control>());
			SettingComboBox2 loc6 = new SettingComboBox2();
			loc6.AddItem(StringLookup.GetString(-766347506), 0, default(ParameterSlot));
			loc6.AddItem(StringLookup.GetString(-766347493), 1, default(ParameterSlot));
			loc6.AddItem(StringLookup.GetString(-766347478), 2, default(ParameterSlot));
			loc6.AddItem(StringLookup.GetString(-766347482), 3, default(ParameterSlot));
			// Item values here are 0, 1, 2, 3, 99 and 5, in that order. The bound setting receives
			// the value of the chosen item, so reordering the items does not change what is
			// stored.
			loc6.AddItem(StringLookup.GetString(-766347469), 99, default(ParameterSlot));
			loc6.AddItem(StringLookup.GetString(-766347323), 5, default(ParameterSlot));
			loc6.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766347295), ChannelType]);
			loc0.Limit = loc6;
			loc0.Layout.CreateOneLineControl(loc6, StringLookup.GetString(-766347384), string.Empty, 20, Array.Empty<Control>());
			EcuSettingInput loc7 = new EcuSettingInput();
			loc7.Bind(Owner.SettingsHandler[StringLookup.GetString(-766347351), ChannelType]);
			loc0.Layout.CreateOneLineControl(loc7, StringLookup.GetString(-766347340), StringLookup.GetString(-766087857), 21, Array.Empty<Control>());
			SettingComboBox2 loc8 = new SettingComboBox2();
			loc8.AddItem(StringLookup.GetString(-766160180), 0, default(ParameterSlot));
			loc8.AddItem(StringLookup.GetString(-766299448), 1, default(ParameterSlot));
			loc8.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766347169), ChannelType]);
			loc0.Layout.CreateOneLineControl(loc8, StringLookup.GetString(-766347167), StringLookup.GetString(-766347255), 20, Array.Empty<Control>());
			SettingComboBox2 loc9 = new SettingComboBox2();
			loc9.AddItem(StringLookup.GetString(-766160180), 0, default(ParameterSlot));
			loc9.AddItem(StringLookup.GetString(-766299448), 1, default(ParameterSlot));
			loc9.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766347215), ChannelType]);
			loc0.Layout.CreateOneLineControl(loc9, StringLookup.GetString(-766347068), StringLookup.GetString(-766347255), 20, Array.Empty<Control>());
			Label loc10 = new Label();
			loc10.ForeColor = Color.White;
			loc10.AutoSize = true;
			// Three looked-up strings are joined with Environment.NewLine, so the label spans
			// three lines. AutoSize lets it grow to fit.
			loc10.Text = StringLookup.GetString(-766347011) + Environment.NewLine + StringLookup.GetString(-766346924) + Environment.NewLine + StringLookup.GetString(-766346988);
			loc0.Layout.CreateOneLineControl(loc10, string.Empty, string.Empty, 20, Array.Empty<Control>());
			loc0.Layout.AddGroup(StringLookup.GetString(-766346788), false, false);
			SettingComboBox2 loc11 = new SettingComboBox2();
			loc11.AddItem(StringLookup.GetString(-766346769), 0, default(ParameterSlot));
			loc11.AddItem(StringLookup.GetString(-766346872), 68, default(ParameterSlot));
			loc11.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766346875), ChannelType]);
			loc0.Layout.AddOneLineControl(loc11, StringLookup.GetString(-766346836), string.Empty, Array.Empty<Control>());
			SettingComboBox2 loc12 = new SettingComboBox2();
			loc12.AddItem(StringLookup.GetString(-766346830), 0, default(ParameterSlot));
			loc12.AddItem(StringLookup.GetString(-766251309), 119, default(ParameterSlot));
			loc12.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766346664), ChannelType]);
			loc0.Layout.AddOneLineControl(loc12, StringLookup.GetString(-766346643), string.Empty, Array.Empty<Control>());
			Label loc13 = new Label();
			loc13.ForeColor = Color.White;
			loc13.AutoSize = true;
			loc13.Text = StringLookup.GetString(-766346630);
			loc0.Layout.AddOneLineControl(loc13, string.Empty, string.Empty, Array.Empty<Control>());
			// OnSettingChanged runs when either Limit's or Gauge's setting reloads or is
			// committed, when loading completes, and once immediately at 358.
			EventHandler loc14 = new EventHandler(loc0.OnSettingChanged);
			loc0.Limit.GetSetting().SettingLoaded += loc14;
			loc0.Limit.AddSelectionCommitted(loc14);
			loc0.Gauge.GetSetting().SettingLoaded += loc14;
			loc0.Gauge.AddSelectionCommitted(loc14);
			Owner.SettingsHandler.LoadingCompleted += loc14;
			loc14.Invoke(Owner, EventArgs.Empty);
		}
	}
	private sealed class DataContext
	{
		public DataPanel Connection;

		public SettingsForm2 Owner;

		/// <summary>
		/// Builds the log page. Unlike the other builders, it hooks LogPanelState.ApplyValue to
		/// VersionUpdated, not LoadingCompleted, then calls it once directly.
		/// </summary>
		internal void BuildLogPanel(object e, EventArgs p)
		{
			LogPanelState state = new LogPanelState();
			state.Context = this;
			state.MaskGroup = new SettingsLayout(Connection);
			state.MaskGroup.AddGroup(StringLookup.GetString(-766393230), false, false);
			EcuSettingInput firstInput = new EcuSettingInput();
			firstInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766393315)]);
			state.MaskGroup.AddOneLineControl(firstInput, StringLookup.GetString(-766393298), StringLookup.GetString(-766119691), Array.Empty<Control>());
			EcuSettingInput secondInput = new EcuSettingInput();
			secondInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766393290)]);
			state.MaskGroup.AddOneLineControl(secondInput, StringLookup.GetString(-766393128), StringLookup.GetString(-766119691), Array.Empty<Control>());
			state.MaskGroup.AddGroup(StringLookup.GetString(-766393119), false, false);
			EcuSettingInput thirdInput = new EcuSettingInput();
			thirdInput.Bind(Owner.SettingsHandler[StringLookup.GetString(-766393205)]);
			state.MaskGroup.AddOneLineControl(thirdInput, StringLookup.GetString(-766393185), StringLookup.GetString(-766262326), Array.Empty<Control>());
			state.MaskGroup.AddGroup(StringLookup.GetString(-766393178), 100, false, false);
			Label label = new Label();
			label.ForeColor = Color.White;
			label.AutoSize = true;
			label.Text = StringLookup.GetString(-766392995);
			state.MaskGroup.CreateOneLineControl(label, string.Empty, string.Empty, 100, Array.Empty<Control>());
			SettingComboBox2 modeBox = new SettingComboBox2();
			modeBox.AddItem(StringLookup.GetString(-766160180), 0, default(ParameterSlot));
			// This box stores 0, 2, 3 or 4. There is no item for 1.
			modeBox.AddItem(StringLookup.GetString(-766393069), 2, default(ParameterSlot));
			modeBox.AddItem(StringLookup.GetString(-766392888), 3, default(ParameterSlot));
			modeBox.AddItem(StringLookup.GetString(-766392864), 4, default(ParameterSlot));
			modeBox.BindSetting(Owner.SettingsHandler[StringLookup.GetString(-766392947)]);
			state.MaskGroup.CreateOneLineControl(modeBox, StringLookup.GetString(-766392918), string.Empty, 100, Array.Empty<Control>());
			state.MaskGroup.AddGroup(StringLookup.GetString(-766392755), 100, false, false);
			// The reset button is created hidden. Nothing in this method makes it visible.
			AutoSizeButton resetButton = new AutoSizeButton();
			resetButton.Visible = false;
			resetButton.BackColor = Color.Transparent;
			resetButton.Text = StringLookup.GetString(-766392736);
			resetButton.Width = 200;
			state.MaskGroup.CreateOneLineControl(resetButton, StringLookup.GetString(-766392720), string.Empty, 100, Array.Empty<Control>());
			resetButton.Click += new EventHandler(RequestReset);
			EventHandler eventHandler = new EventHandler(state.ApplyValue);
			Owner.SettingsHandler.VersionUpdated += eventHandler;
			eventHandler(Owner, EventArgs.Empty);
		}
		/// <summary>
		/// Queues a command to MAINECU only while the owner is polling. When polling is off, a
		/// click does nothing and shows nothing. The callback argument is
		/// default(Action&lt;int&gt;), so no completion callback is passed.
		/// </summary>
		internal void RequestReset(object e, EventArgs p)
		{
			if (Owner.PollingActive)
			{
				Owner.QueueCommandWithMask(ControllerId.MAINECU, 5202, 0, 0, default(Action<int>));
			}
		}
	}
	private sealed class LabelContext
	{
		public List<Label> Labels;
		public LabelsHost Host;

		/// <summary>
		/// Returns during loading. Otherwise it fills six labels from settings whose names are a
		/// looked-up prefix followed by the digits 3 to 8, keyed by Host.Key. Example: i = 3 writes
		/// the prefix+"3" setting's ValueString into Labels[0], and i = 8 writes into Labels[5].
		/// Labels must therefore hold at least six entries.
		/// </summary>
		internal void RefreshValueLabels(object e, EventArgs p)
		{
			if (Host.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			for (int i = 3; i <= 8; i++)
			{
				Labels[i - 3].Text = Host.Owner.SettingsHandler[StringLookup.GetString(-766351735) + i.ToString(), Host.Key].ValueString;
			}
		}
	}
	private sealed class LabelWriterScope
	{
		public DataPanel Connection;

		public int Index;

		public SettingsForm2 Owner;

		/// <summary>
		/// Each call creates a new SettingsLayout on Connection. It adds a group whose title ends
		/// with Index, and a table whose setting name is prefix + Index + suffix. Relayout is
		/// called last so the new rows are arranged.
		/// </summary>
		internal void WriteIndexedValue(object e, EventArgs p)
		{
			SettingsLayout loc0 = new SettingsLayout(Connection);
			loc0.AddGroup(StringLookup.GetString(-766331879) + this.Index.ToString(), false, false);
			SettingsDisplayControl loc1 = this.Owner.CreateSettingBinding(StringLookup.GetString(-766331858) + this.Index.ToString() + StringLookup.GetString(-766353337), loc0);
			loc0.AddTableControl(loc1, StringLookup.GetString(-766331842), StringLookup.GetString(-766331709), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914));
			loc0.Relayout();
		}
	}

	private sealed partial class DeviceState2
	{
		public DataPanel Connection;
		public SettingsForm2 Owner;
		public ControllerId ChannelType;
		/// <summary>
		/// Builds the readings page. Four bold labels start with the same placeholder text and are
		/// kept on the state object so its handlers can overwrite them. The firmware label starts
		/// hidden. Handlers are attached to the form's settings-applied event, the panel's
		/// data-changed event, the layout's changed event and VersionUpdated. UpdateVersionText is
		/// called once immediately.
		/// </summary>
		internal void BuildReadingsPanel(object e, EventArgs p)
		{
			ReadingsPanelState loc0 = new ReadingsPanelState();
			loc0.State = this;
			SettingsLayout loc1 = new SettingsLayout(Connection);
			loc1.AddGroup(StringLookup.GetString(-766348161), false, false);
			loc0.VersionLabel = new Label();
			loc0.VersionLabel.Text = StringLookup.GetString(-766035343);
			loc0.VersionLabel.AutoSize = true;
			// Each label gets its own Font built from the owner's font with Bold style.
			loc0.VersionLabel.Font = new Font(Owner.Font, FontStyle.Bold);
			loc1.CreateOneLineControl(loc0.VersionLabel, StringLookup.GetString(-766348281), string.Empty, 210, Array.Empty<Control>());
			loc0.RevisionLabel = new Label();
			loc0.RevisionLabel.Text = StringLookup.GetString(-766035343);
			loc0.RevisionLabel.AutoSize = true;
			loc0.RevisionLabel.Font = new Font(Owner.Font, FontStyle.Bold);
			loc1.CreateOneLineControl(loc0.RevisionLabel, StringLookup.GetString(-766348242), string.Empty, 210, Array.Empty<Control>());
			loc0.SerialLabel = new Label();
			loc0.SerialLabel.Text = StringLookup.GetString(-766035343);
			loc0.SerialLabel.AutoSize = true;
			loc0.SerialLabel.Font = new Font(Owner.Font, FontStyle.Bold);
			loc1.CreateOneLineControl(loc0.SerialLabel, StringLookup.GetString(-766348234), string.Empty, 210, Array.Empty<Control>());
			loc0.UniqueIdLabel = new Label();
			loc0.UniqueIdLabel.Text = StringLookup.GetString(-766035343);
			loc0.UniqueIdLabel.AutoSize = true;
			loc0.UniqueIdLabel.Font = new Font(Owner.Font, FontStyle.Bold);
			loc1.CreateOneLineControl(loc0.UniqueIdLabel, StringLookup.GetString(-766348068), string.Empty, 210, Array.Empty<Control>());
			loc1.AddGroup(StringLookup.GetString(-766348050), false, false);
			loc0.FirmwareLabel = new Label();
			loc0.FirmwareLabel.TextAlign = ContentAlignment.MiddleLeft;
			loc0.FirmwareLabel.Text = StringLookup.GetString(-766348145);
			loc0.FirmwareLabel.BackColor = Color.Transparent;
			loc0.FirmwareLabel.Width = 200;
			loc0.FirmwareLabel.ForeColor = Color.Orange;
			loc0.FirmwareLabel.Visible = false;
			AutoSizeButton loc2 = new AutoSizeButton();
			loc2.Visible = false;
			loc2.BackColor = Color.Transparent;
			loc2.Text = StringLookup.GetString(-766348117);
			loc2.Width = 200;
			// The hidden orange firmware label is not added by a separate call. It goes in through
			// the trailing control array of the button's CreateOneLineControl call.
			loc1.CreateOneLineControl(loc2, string.Empty, string.Empty, 210, new Control[] { loc0.FirmwareLabel });
			Owner.AddSettingsApplied(new EventHandler(loc0.OnFirmwareSettingChanged));
			Connection.AddDataChanged(new EventHandler(loc0.OnRevisionSettingChanged));
			loc1.AddChangedHandler(new EventHandler(loc0.OnSerialSettingChanged));
			// The button's Click goes to OnOpenFileClicked on this DeviceState2, not to the
			// ReadingsPanelState.
			loc2.Click += new EventHandler(this.OnOpenFileClicked);
			EventHandler eventHandler = new EventHandler(loc0.UpdateVersionText);
			Owner.SettingsHandler.VersionUpdated += eventHandler;
			eventHandler(Owner, EventArgs.Empty);
		}
	}
}
