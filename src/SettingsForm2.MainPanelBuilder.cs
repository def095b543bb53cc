/*
 * Builds settings pages for SettingsForm2: each nested builder lays controls onto its Page through
 * a SettingsLayout and binds each control to an entry of Host.SettingsHandler, looked up by a key
 * from StringLookup. The build methods use the (object, EventArgs) handler signature and never
 * read their arguments. A builder that has follow-up behaviour puts the controls that behaviour
 * needs into a context object, such as MainContext, ChannelContext3 or OutputMapUpdater. That
 * object's methods become the handlers, subscribed to setting-loaded, selection-committed,
 * realtime-update and loading-completed events. Each such handler is also invoked once directly at
 * the end of the build, so the page reflects the current settings without waiting for an event.
 * The row builders derive every setting key and title from their Index.
 */
using System;
using System.IO;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
	private sealed partial class MainPanelBuilder
	{
		/// <summary>
		/// Builds a top group of six selectors and two numeric inputs, then three column groups
		/// numbered 1, 2 and 3. Each column holds a text box, a display, two condition panels and a
		/// second display. The method then wires the handlers. All controls go onto one layout in
		/// call order, so moving a block moves it on the page.
		/// </summary>
		internal void BuildLayout(object e, EventArgs p)
		{
			// The context outlives this method and keeps the selectors and group handles that its
			// handler methods read later. Owner lets those handlers reach this builder, and
			// through it the Host.
			MainContext context = new MainContext();
			context.Owner = this;
			context.Outputs = new SettingsLayout(this.Page);
			context.Outputs.AddGroup(StringLookup.GetString(-766311339), false, false);
			// The integers passed to AddItem are the values stored in the bound setting; the text
			// is only what is shown. The same text key at value 0 also opens the Bank, Phase and
			// Group selectors.
			context.SpeedSelector = new SettingComboBox2();
			context.SpeedSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			context.SpeedSelector.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			context.SpeedSelector.AddItem(StringLookup.GetString(-766311412), 2, (ParameterSlot)null);
			// The same key is used again below to subscribe to this setting's SettingLoaded event,
			// so a change to one must be made to both.
			context.SpeedSelector.BindSetting(this.Host.SettingsHandler[StringLookup.GetString(-766311380)]);
			// The first control in the group uses the overload without an integer argument; the
			// rows after it go through CreateOneLineControl with an extra integer.
			context.Outputs.AddOneLineControl(context.SpeedSelector, StringLookup.GetString(-766311375), string.Empty, new Control[0]);
			EcuSettingInput input1 = new EcuSettingInput();
			input1.Bind(this.Host.SettingsHandler[StringLookup.GetString(-766311206)]);
			// The third string passed here is a second text shown with the input, which the
			// selectors leave as string.Empty.
			context.Outputs.CreateOneLineControl(input1, StringLookup.GetString(-766311175), StringLookup.GetString(-766119691), 1, new Control[0]);
			context.TypeSelector = new SettingComboBox2();
			context.TypeSelector.AddItem(StringLookup.GetString(-766311296), 0, (ParameterSlot)null);
			context.TypeSelector.AddItem(StringLookup.GetString(-766311277), 1, (ParameterSlot)null);
			context.TypeSelector.AddItem(StringLookup.GetString(-766311247), 2, (ParameterSlot)null);
			// TypeSelector is the only selector in this group with four values, 0 to 3.
			context.TypeSelector.AddItem(StringLookup.GetString(-766311087), 3, (ParameterSlot)null);
			context.TypeSelector.BindSetting(this.Host.SettingsHandler[StringLookup.GetString(-766311050)]);
			context.Outputs.CreateOneLineControl(context.TypeSelector, StringLookup.GetString(-766311152), string.Empty, 1, new Control[0]);
			context.BankSelector = new SettingComboBox2();
			context.BankSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			context.BankSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			context.BankSelector.BindSetting(this.Host.SettingsHandler[StringLookup.GetString(-766311132)]);
			// The label text key used here reappears as the title of the first condition panel in
			// every column, just as the Phase and Group labels reappear on the second condition
			// panel and the closing display.
			context.Outputs.CreateOneLineControl(context.BankSelector, StringLookup.GetString(-766310974), string.Empty, 1, new Control[0]);
			context.PhaseSelector = new SettingComboBox2();
			context.PhaseSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			context.PhaseSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			context.PhaseSelector.BindSetting(this.Host.SettingsHandler[StringLookup.GetString(-766310953)]);
			context.Outputs.CreateOneLineControl(context.PhaseSelector, StringLookup.GetString(-766310922), string.Empty, 1, new Control[0]);
			context.GroupSelector = new SettingComboBox2();
			context.GroupSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			context.GroupSelector.AddItem(StringLookup.GetString(-766311012), 1, (ParameterSlot)null);
			context.GroupSelector.AddItem(StringLookup.GetString(-766311002), 2, (ParameterSlot)null);
			context.GroupSelector.BindSetting(this.Host.SettingsHandler[StringLookup.GetString(-766310843)]);
			context.Outputs.CreateOneLineControl(context.GroupSelector, StringLookup.GetString(-766310809), string.Empty, 1, new Control[0]);
			context.ModeSelector = new SettingComboBox2();
			context.ModeSelector.AddItem(StringLookup.GetString(-766310908), 0, (ParameterSlot)null);
			// FillItems receives the field by ref, so any reassignment inside it lands in
			// context.ModeSelector. The item with value 0 is added before FillItems runs, and
			// binding happens only after filling.
			this.Host.ItemSource.FillItems(ref context.ModeSelector, StringLookup.GetString(-766310889));
			context.ModeSelector.BindSetting(this.Host.SettingsHandler[StringLookup.GetString(-766310854)]);
			context.Outputs.CreateOneLineControl(context.ModeSelector, StringLookup.GetString(-766310694), string.Empty, 1, new Control[0]);
			EcuSettingInput input2 = new EcuSettingInput();
			input2.Bind(this.Host.SettingsHandler[StringLookup.GetString(-766310679)]);
			// Unlike the rows above, which pass 1, this input passes 100 as its integer argument.
			context.Outputs.CreateOneLineControl(input2, StringLookup.GetString(-766310658), StringLookup.GetString(-766296420), 100, new Control[0]);
			// This AddGroup overload takes a group number and returns a handle, stored so
			// UpdateGroupTitles can reach the group later. The left, middle and right columns use
			// 1, 2 and 3.
			context.LeftTitleGroup = context.Outputs.AddGroup(StringLookup.GetString(-766310777), 1, false, false);
			SettingTextBox jumpBox1 = new SettingTextBox();
			jumpBox1.BindSetting(this.Host.SettingsHandler[StringLookup.GetString(-766310727)]);
			context.Outputs.CreateOneLineControl(jumpBox1, StringLookup.GetString(-766071907), string.Empty, 1, new Control[0]);
			// CreateSettingBinding builds a display control from a key and the shared layout, and
			// AddTableControl then places it with four strings and an integer.
			SettingsDisplayControl display1 = this.Host.CreateSettingBinding(StringLookup.GetString(-766056985), context.Outputs);
			// The integers passed to AddTableControl follow one pattern per column. For column n
			// they are n, 30+n, 20+n and 40+n, so the left column gets 1, 31, 21 and 41.
			context.Outputs.AddTableControl(display1, StringLookup.GetString(-766310589), StringLookup.GetString(-766310572), StringLookup.GetString(-766088011), StringLookup.GetString(-766310559), 1);
			// Each condition panel gets its secondary and primary settings, a realtime value
			// index, the realtime and settings handlers, display options tied to this layout, and
			// DefaultTheme as connectionInfo. All of these are set before the panel is added.
			EcuSettingPanel condition1 = new EcuSettingPanel();
			condition1.SetSecondarySetting(this.Host.SettingsHandler[StringLookup.GetString(-766310543)]);
			condition1.SetPrimarySetting(this.Host.SettingsHandler[StringLookup.GetString(-766310626)]);
			// GetIndex is resolved once at build time, so the panel keeps the index rather than
			// the realtime key. The first condition panel of each column uses this realtime key;
			// the second uses another.
			condition1.SetValueIndex(this.Host.RealtimeData[StringLookup.GetString(-766310597)].GetIndex());
			condition1.realtimeHandler = this.Host.RealtimeData;
			condition1.SetDisplayOptions(context.Outputs);
			condition1.settingsHandler = this.Host.SettingsHandler;
			condition1.connectionInfo = this.Host.DefaultTheme;
			// Condition panels go through the AddTableControl overload with three strings, while
			// displays use the one with four.
			context.Outputs.AddTableControl(condition1, StringLookup.GetString(-766310974), StringLookup.GetString(-766310461), StringLookup.GetString(-766065863), 31);
			EcuSettingPanel condition2 = new EcuSettingPanel();
			condition2.SetSecondarySetting(this.Host.SettingsHandler[StringLookup.GetString(-766310422)]);
			condition2.SetPrimarySetting(this.Host.SettingsHandler[StringLookup.GetString(-766310519)]);
			condition2.SetValueIndex(this.Host.RealtimeData[StringLookup.GetString(-766310505)].GetIndex());
			condition2.realtimeHandler = this.Host.RealtimeData;
			condition2.SetDisplayOptions(context.Outputs);
			condition2.settingsHandler = this.Host.SettingsHandler;
			condition2.connectionInfo = this.Host.DefaultTheme;
			context.Outputs.AddTableControl(condition2, StringLookup.GetString(-766310922), StringLookup.GetString(-766310461), StringLookup.GetString(-766310490), 21);
			SettingsDisplayControl display2 = this.Host.CreateSettingBinding(StringLookup.GetString(-766101486), context.Outputs);
			context.Outputs.AddTableControl(display2, StringLookup.GetString(-766310809), StringLookup.GetString(-766310479), StringLookup.GetString(-766088011), StringLookup.GetString(-766310330), 41);
			// The middle column repeats the left one with group 2 and its own setting keys; the
			// realtime keys of its condition panels match those of the left column.
			context.MiddleTitleGroup = context.Outputs.AddGroup(StringLookup.GetString(-766310313), 2, false, false);
			SettingTextBox jumpBox2 = new SettingTextBox();
			jumpBox2.BindSetting(this.Host.SettingsHandler[StringLookup.GetString(-766310391)]);
			context.Outputs.CreateOneLineControl(jumpBox2, StringLookup.GetString(-766071907), string.Empty, 2, new Control[0]);
			SettingsDisplayControl display3 = this.Host.CreateSettingBinding(StringLookup.GetString(-766057035), context.Outputs);
			context.Outputs.AddTableControl(display3, StringLookup.GetString(-766310589), StringLookup.GetString(-766310572), StringLookup.GetString(-766088011), StringLookup.GetString(-766310559), 2);
			EcuSettingPanel condition3 = new EcuSettingPanel();
			condition3.SetSecondarySetting(this.Host.SettingsHandler[StringLookup.GetString(-766310381)]);
			condition3.SetPrimarySetting(this.Host.SettingsHandler[StringLookup.GetString(-766310352)]);
			condition3.SetValueIndex(this.Host.RealtimeData[StringLookup.GetString(-766310597)].GetIndex());
			condition3.realtimeHandler = this.Host.RealtimeData;
			condition3.SetDisplayOptions(context.Outputs);
			condition3.settingsHandler = this.Host.SettingsHandler;
			condition3.connectionInfo = this.Host.DefaultTheme;
			context.Outputs.AddTableControl(condition3, StringLookup.GetString(-766310974), StringLookup.GetString(-766310461), StringLookup.GetString(-766065863), 32);
			EcuSettingPanel condition4 = new EcuSettingPanel();
			condition4.SetSecondarySetting(this.Host.SettingsHandler[StringLookup.GetString(-766310179)]);
			condition4.SetPrimarySetting(this.Host.SettingsHandler[StringLookup.GetString(-766310148)]);
			condition4.SetValueIndex(this.Host.RealtimeData[StringLookup.GetString(-766310505)].GetIndex());
			condition4.realtimeHandler = this.Host.RealtimeData;
			condition4.SetDisplayOptions(context.Outputs);
			condition4.settingsHandler = this.Host.SettingsHandler;
			condition4.connectionInfo = this.Host.DefaultTheme;
			context.Outputs.AddTableControl(condition4, StringLookup.GetString(-766310922), StringLookup.GetString(-766310461), StringLookup.GetString(-766310490), 22);
			SettingsDisplayControl display4 = this.Host.CreateSettingBinding(StringLookup.GetString(-766101053), context.Outputs);
			context.Outputs.AddTableControl(display4, StringLookup.GetString(-766310809), StringLookup.GetString(-766310479), StringLookup.GetString(-766088011), StringLookup.GetString(-766310330), 42);
			// The right column repeats the pattern with group 3.
			context.RightTitleGroup = context.Outputs.AddGroup(StringLookup.GetString(-766310246), 3, false, false);
			SettingTextBox jumpBox3 = new SettingTextBox();
			jumpBox3.BindSetting(this.Host.SettingsHandler[StringLookup.GetString(-766310212)]);
			context.Outputs.CreateOneLineControl(jumpBox3, StringLookup.GetString(-766071907), string.Empty, 3, new Control[0]);
			SettingsDisplayControl display5 = this.Host.CreateSettingBinding(StringLookup.GetString(-766056957), context.Outputs);
			context.Outputs.AddTableControl(display5, StringLookup.GetString(-766310589), StringLookup.GetString(-766310572), StringLookup.GetString(-766088011), StringLookup.GetString(-766310559), 3);
			EcuSettingPanel condition5 = new EcuSettingPanel();
			condition5.SetSecondarySetting(this.Host.SettingsHandler[StringLookup.GetString(-766310074)]);
			condition5.SetPrimarySetting(this.Host.SettingsHandler[StringLookup.GetString(-766310045)]);
			condition5.SetValueIndex(this.Host.RealtimeData[StringLookup.GetString(-766310597)].GetIndex());
			condition5.realtimeHandler = this.Host.RealtimeData;
			condition5.SetDisplayOptions(context.Outputs);
			condition5.settingsHandler = this.Host.SettingsHandler;
			condition5.connectionInfo = this.Host.DefaultTheme;
			context.Outputs.AddTableControl(condition5, StringLookup.GetString(-766310974), StringLookup.GetString(-766310461), StringLookup.GetString(-766065863), 33);
			EcuSettingPanel condition6 = new EcuSettingPanel();
			condition6.SetSecondarySetting(this.Host.SettingsHandler[StringLookup.GetString(-766310144)]);
			condition6.SetPrimarySetting(this.Host.SettingsHandler[StringLookup.GetString(-766310097)]);
			condition6.SetValueIndex(this.Host.RealtimeData[StringLookup.GetString(-766310505)].GetIndex());
			condition6.realtimeHandler = this.Host.RealtimeData;
			condition6.SetDisplayOptions(context.Outputs);
			condition6.settingsHandler = this.Host.SettingsHandler;
			condition6.connectionInfo = this.Host.DefaultTheme;
			context.Outputs.AddTableControl(condition6, StringLookup.GetString(-766310922), StringLookup.GetString(-766310461), StringLookup.GetString(-766310490), 23);
			SettingsDisplayControl display6 = this.Host.CreateSettingBinding(StringLookup.GetString(-766100748), context.Outputs);
			context.Outputs.AddTableControl(display6, StringLookup.GetString(-766310809), StringLookup.GetString(-766310479), StringLookup.GetString(-766088011), StringLookup.GetString(-766310330), 43);
			// OnLoadFileClick is hooked to the mode selector's value-changed event, which is
			// separate from the committed-selection hook below.
			context.ModeSelector.AddValueChanged(new EventHandler(context.OnLoadFileClick));
			// One delegate is shared by all of the following subscriptions, so OnOutputsLoaded is
			// the single place that reacts when any of the six selectors is loaded from settings
			// or committed by the user.
			EventHandler by = new EventHandler(context.OnOutputsLoaded);
			EventHandler updateTitles = new EventHandler(context.UpdateGroupTitles);
			// UpdateGroupTitles runs on every realtime update and reaches the three column groups
			// through the handles stored in context.
			this.Host.RealtimeData.UpdateEvent += updateTitles;
			// Setting-loaded events are taken from the handler entry under the same key each
			// selector was bound to. The committed-selection hooks cover changes made in the UI.
			this.Host.SettingsHandler[StringLookup.GetString(-766311380)].SettingLoaded += by;
			context.SpeedSelector.AddSelectionCommitted(by);
			context.ModeSelector.AddSelectionCommitted(by);
			this.Host.SettingsHandler[StringLookup.GetString(-766310854)].SettingLoaded += by;
			this.Host.SettingsHandler[StringLookup.GetString(-766311050)].SettingLoaded += by;
			context.TypeSelector.AddSelectionCommitted(by);
			this.Host.SettingsHandler[StringLookup.GetString(-766310953)].SettingLoaded += by;
			context.PhaseSelector.AddSelectionCommitted(by);
			this.Host.SettingsHandler[StringLookup.GetString(-766311132)].SettingLoaded += by;
			context.BankSelector.AddSelectionCommitted(by);
			this.Host.SettingsHandler[StringLookup.GetString(-766310843)].SettingLoaded += by;
			context.GroupSelector.AddSelectionCommitted(by);
			// LoadingCompleted also covers a full settings load. Right after it, the handler is
			// called once directly so the page's initial state is applied at build time.
			this.Host.SettingsHandler.LoadingCompleted += by;
			by(this.Host, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Builds and titles one indexed row page. The creator must set Page, Host and Index before
	/// either handler runs.
	/// </summary>
	private sealed class ItemRowBuilder
	{
		public DataPanel Page;
		public SettingsForm2 Host;
		/// <summary>
		/// Index is put into the group title and into every setting key of the row.
		/// </summary>
		public int Index;
		/// <summary>
		/// Renames the page to whatever Host.BuildSlotLabel returns for this row's Index.
		/// </summary>
		internal void UpdateValue(object e, EventArgs p)
		{
			this.Page.Rename(this.Host.BuildSlotLabel(this.Index));
		}
		/// <summary>
		/// Lays out one row with a text box, two two-value selectors and two numeric inputs, all
		/// bound to per-index settings.
		/// </summary>
		internal void BuildRow(object e, EventArgs p)
		{
			SettingsLayout layout = new SettingsLayout(this.Page);
			// The title is a looked-up text followed by the index digits, so Index 4 gives that
			// text plus "4".
			layout.AddGroup(StringLookup.GetString(-766369669) + this.Index.ToString(), false, false);
			SettingTextBox control = new SettingTextBox();
			// Each key is a shared prefix, then the index, then a per-field suffix, so Index 4
			// gives prefix + "4" + suffix.
			control.BindSetting(this.Host.SettingsHandler[StringLookup.GetString(-766369782) + this.Index.ToString() + StringLookup.GetString(-766299592)]);
			layout.AddOneLineControl(control, StringLookup.GetString(-766071907), string.Empty, new Control[0]);
			SettingComboBox2 comboBox = new SettingComboBox2();
			comboBox.AddItem(StringLookup.GetString(-766369768), 0, (ParameterSlot)null);
			comboBox.AddItem(StringLookup.GetString(-766369746), 1, (ParameterSlot)null);
			comboBox.BindSetting(this.Host.SettingsHandler[StringLookup.GetString(-766369782) + this.Index.ToString() + StringLookup.GetString(-766369740)]);
			layout.AddOneLineControl(comboBox, StringLookup.GetString(-766369600), string.Empty, new Control[0]);
			SettingComboBox2 comboBox2 = new SettingComboBox2();
			comboBox2.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			comboBox2.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			comboBox2.BindSetting(this.Host.SettingsHandler[StringLookup.GetString(-766369782) + this.Index.ToString() + StringLookup.GetString(-766369581)]);
			layout.AddOneLineControl(comboBox2, StringLookup.GetString(-766369553), string.Empty, new Control[0]);
			EcuSettingInput control2 = new EcuSettingInput();
			control2.Bind(this.Host.SettingsHandler[StringLookup.GetString(-766369782) + this.Index.ToString() + StringLookup.GetString(-766369653)]);
			// The numeric inputs use CreateOneLineControl with integer 1, while the text box and
			// selectors above use the overload without it.
			layout.CreateOneLineControl(control2, StringLookup.GetString(-766369639), string.Empty, 1, new Control[0]);
			EcuSettingInput control3 = new EcuSettingInput();
			control3.Bind(this.Host.SettingsHandler[StringLookup.GetString(-766369782) + this.Index.ToString() + StringLookup.GetString(-766369623)]);
			layout.CreateOneLineControl(control3, StringLookup.GetString(-766369625), string.Empty, 1, new Control[0]);
			// Relayout runs once, after every row has been added.
			layout.Relayout();
		}
	}

	/// <summary>
	/// Builds one indexed channel page. The creator sets Index, Host and Page before the page is
	/// built or relabelled.
	/// </summary>
	private sealed class ChannelRowBuilder
	{
		public int Index;
		public SettingsForm2 Host;
		public DataPanel Page;
		/// <summary>
		/// The label is a base text plus the index, and the row's name setting is appended only
		/// when it is non-empty. With Index 2 and a value of X, the result is base + "2" +
		/// separator + "X" + closing text.
		/// </summary>
		internal void UpdateLabel(object e, EventArgs p)
		{
			string text = StringLookup.GetString(-766365461) + this.Index.ToString();
			// This reads the same setting that the first text box in BuildChannelRow is bound to.
			// A null ValueString also passes the test, and concatenation treats it as empty,
			// leaving only the separator and closing text.
			if (this.Host.SettingsHandler[StringLookup.GetString(-766365441) + this.Index.ToString() + StringLookup.GetString(-766000347)].ValueString != string.Empty)
			{
				text = text + StringLookup.GetString(-765987775) + this.Host.SettingsHandler[StringLookup.GetString(-766365441) + this.Index.ToString() + StringLookup.GetString(-766000347)].ValueString + StringLookup.GetString(-766025061);
			}
			this.Page.Rename(text);
		}
		/// <summary>
		/// Builds the channel page in this order: basic fields, an action-style selector, an editor
		/// group, then five identical strategy groups, and finally the visibility wiring.
		/// </summary>
		internal void BuildChannelRow(object e, EventArgs p)
		{
			// ChannelContext3 holds the layout, the editor and the six selectors read by its
			// handler methods.
			ChannelContext3 context = new ChannelContext3();
			context.Owner = this;
			context.Layout = new SettingsLayout(this.Page);
			context.Layout.AddGroup(StringLookup.GetString(-766365461) + this.Index.ToString(), false, false);
			// The prefix is computed once, and every key in this method is the prefix followed by
			// a looked-up suffix.
			string prefix = StringLookup.GetString(-766365441) + this.Index.ToString();
			SettingTextBox control = new SettingTextBox();
			control.BindSetting(this.Host.SettingsHandler[prefix + StringLookup.GetString(-766000347)]);
			context.Layout.AddOneLineControl(control, StringLookup.GetString(-765988722), string.Empty, new Control[0]);
			SettingTextBox control2 = new SettingTextBox();
			control2.BindSetting(this.Host.SettingsHandler[prefix + StringLookup.GetString(-766366137)]);
			context.Layout.AddOneLineControl(control2, StringLookup.GetString(-766349493), string.Empty, new Control[0]);
			SettingComboBox2 comboBox = new SettingComboBox2();
			// The selector is handed to SettingsForm2.ConfigureStreamFields before it is bound,
			// unlike the others, which get their items here.
			SettingsForm2.ConfigureStreamFields(comboBox);
			comboBox.BindSetting(this.Host.SettingsHandler[prefix + StringLookup.GetString(-766352871)]);
			context.Layout.AddOneLineControl(comboBox, StringLookup.GetString(-766365557), string.Empty, new Control[0]);
			EcuSettingInput control3 = new EcuSettingInput();
			control3.Bind(this.Host.SettingsHandler[prefix + StringLookup.GetString(-766365549)]);
			context.Layout.AddOneLineControl(control3, StringLookup.GetString(-766365532), StringLookup.GetString(-766000775), new Control[0]);
			// There are 20 entries, with values 0 to 17 plus 254 and 255. The display order
			// differs from the value order, so the stored number, not the position in the list,
			// identifies a choice.
			context.ActionStyleSelector = new SettingComboBox2();
			context.ActionStyleSelector.AddItem(StringLookup.GetString(-766052996), 255, (ParameterSlot)null);
			context.ActionStyleSelector.AddItem(StringLookup.GetString(-766365366), 254, (ParameterSlot)null);
			context.ActionStyleSelector.AddItem(StringLookup.GetString(-766365347), 0, (ParameterSlot)null);
			context.ActionStyleSelector.AddItem(StringLookup.GetString(-766365353), 12, (ParameterSlot)null);
			context.ActionStyleSelector.AddItem(StringLookup.GetString(-766365343), 1, (ParameterSlot)null);
			context.ActionStyleSelector.AddItem(StringLookup.GetString(-766365315), 2, (ParameterSlot)null);
			context.ActionStyleSelector.AddItem(StringLookup.GetString(-766365429), 3, (ParameterSlot)null);
			context.ActionStyleSelector.AddItem(StringLookup.GetString(-766365413), 9, (ParameterSlot)null);
			context.ActionStyleSelector.AddItem(StringLookup.GetString(-766365399), 4, (ParameterSlot)null);
			context.ActionStyleSelector.AddItem(StringLookup.GetString(-766365401), 13, (ParameterSlot)null);
			// These two entries pass a Version parsed from a looked-up string instead of null. The
			// Version constructor throws on a malformed string, which would stop the build at this
			// point.
			context.ActionStyleSelector.AddItem(StringLookup.GetString(-766365387), 15, new Version(StringLookup.GetString(-766015100)));
			context.ActionStyleSelector.AddItem(StringLookup.GetString(-766365245), 5, (ParameterSlot)null);
			context.ActionStyleSelector.AddItem(StringLookup.GetString(-766365229), 16, new Version(StringLookup.GetString(-766015100)));
			context.ActionStyleSelector.AddItem(StringLookup.GetString(-766365213), 6, (ParameterSlot)null);
			context.ActionStyleSelector.AddItem(StringLookup.GetString(-766365195), 10, (ParameterSlot)null);
			context.ActionStyleSelector.AddItem(StringLookup.GetString(-766365305), 14, (ParameterSlot)null);
			context.ActionStyleSelector.AddItem(StringLookup.GetString(-766365271), 7, (ParameterSlot)null);
			context.ActionStyleSelector.AddItem(StringLookup.GetString(-766365253), 8, (ParameterSlot)null);
			context.ActionStyleSelector.AddItem(StringLookup.GetString(-766365105), 11, (ParameterSlot)null);
			context.ActionStyleSelector.AddItem(StringLookup.GetString(-766365099), 17, (ParameterSlot)null);
			context.ActionStyleSelector.BindSetting(this.Host.SettingsHandler[prefix + StringLookup.GetString(-766365083)]);
			context.Layout.AddOneLineControl(context.ActionStyleSelector, StringLookup.GetString(-766301285), string.Empty, new Control[0]);
			// The group title uses the same text key as the action-style entry with value 254.
			context.Layout.AddGroup(StringLookup.GetString(-766365366), false, false);
			// The editor starts at 800 by 600 with empty text before SetText runs.
			context.Editor = new CodeEditor
			{
				Width = 800,
				Height = 600,
				EditorText = string.Empty
			};
			// Path.GetDirectoryName returns the folder without a trailing separator, and the
			// looked-up suffix is joined to it by plain concatenation.
			context.Editor.SetText(Path.GetDirectoryName(Application.ExecutablePath) + StringLookup.GetString(-766365067));
			// Both action buttons pass null as their third argument.
			context.Editor.AddActionButton(StringLookup.GetString(-766365168), StringLookup.GetString(-766365147), null);
			context.Editor.AddActionButton(StringLookup.GetString(-766364961), StringLookup.GetString(-766364957), null);
			context.Editor.AddCompileRequested(new EventHandler(context.OnCompileRequested));
			// The editor is added with empty labels and integer 1001.
			context.Layout.CreateOneLineControl(context.Editor, string.Empty, string.Empty, 1001, new Control[0]);
			EventHandler settingChanged = new EventHandler(context.OnSettingChanged);
			// This handler listens to a setting that no control in this method is bound to, plus
			// the end of loading.
			this.Host.SettingsHandler[prefix + StringLookup.GetString(-766365006)].SettingChanged += settingChanged;
			this.Host.SettingsHandler.LoadingCompleted += settingChanged;
			// The first direct call happens while the StrategySelector fields of context are still
			// unassigned; only the controls created above exist at that point.
			settingChanged(this.Host, EventArgs.Empty);
			// The five strategy groups are identical apart from keys and integers. Group n uses
			// 99+n for the selector, 299+n for the channel selector and 199+n for the limit input,
			// so the first group gets 100, 300 and 200.
			context.Layout.AddGroup(StringLookup.GetString(-766364864), false, false);
			context.StrategySelector1 = new SettingComboBox2();
			context.StrategySelector1.AddItem(StringLookup.GetString(-766364835), 0, (ParameterSlot)null);
			context.StrategySelector1.AddItem(StringLookup.GetString(-766299319), 1, (ParameterSlot)null);
			context.StrategySelector1.BindSetting(this.Host.SettingsHandler[prefix + StringLookup.GetString(-766364820)]);
			context.Layout.CreateOneLineControl(context.StrategySelector1, StringLookup.GetString(-766364803), string.Empty, 100, new Control[0]);
			// Each ChannelSelector is given RealtimeData at construction and is then bound to a
			// setting.
			ChannelSelector channel1 = new ChannelSelector(this.Host.RealtimeData);
			channel1.Bind(this.Host.SettingsHandler[prefix + StringLookup.GetString(-766364915)]);
			context.Layout.CreateOneLineControl(channel1, StringLookup.GetString(-766364902), string.Empty, 300, new Control[0]);
			EcuSettingInput limit1 = new EcuSettingInput();
			limit1.Bind(this.Host.SettingsHandler[prefix + StringLookup.GetString(-766364885)]);
			context.Layout.CreateOneLineControl(limit1, StringLookup.GetString(-766364870), string.Empty, 200, new Control[0]);
			context.Layout.AddGroup(StringLookup.GetString(-766364725), false, false);
			context.StrategySelector2 = new SettingComboBox2();
			context.StrategySelector2.AddItem(StringLookup.GetString(-766364835), 0, (ParameterSlot)null);
			context.StrategySelector2.AddItem(StringLookup.GetString(-766299319), 1, (ParameterSlot)null);
			context.StrategySelector2.BindSetting(this.Host.SettingsHandler[prefix + StringLookup.GetString(-766364712)]);
			context.Layout.CreateOneLineControl(context.StrategySelector2, StringLookup.GetString(-766364803), string.Empty, 101, new Control[0]);
			ChannelSelector channel2 = new ChannelSelector(this.Host.RealtimeData);
			channel2.Bind(this.Host.SettingsHandler[prefix + StringLookup.GetString(-766364695)]);
			context.Layout.CreateOneLineControl(channel2, StringLookup.GetString(-766364698), string.Empty, 301, new Control[0]);
			EcuSettingInput limit2 = new EcuSettingInput();
			limit2.Bind(this.Host.SettingsHandler[prefix + StringLookup.GetString(-766364681)]);
			context.Layout.CreateOneLineControl(limit2, StringLookup.GetString(-766364794), string.Empty, 201, new Control[0]);
			context.Layout.AddGroup(StringLookup.GetString(-766364777), false, false);
			context.StrategySelector3 = new SettingComboBox2();
			context.StrategySelector3.AddItem(StringLookup.GetString(-766364835), 0, (ParameterSlot)null);
			context.StrategySelector3.AddItem(StringLookup.GetString(-766299319), 1, (ParameterSlot)null);
			context.StrategySelector3.BindSetting(this.Host.SettingsHandler[prefix + StringLookup.GetString(-766364764)]);
			context.Layout.CreateOneLineControl(context.StrategySelector3, StringLookup.GetString(-766364803), string.Empty, 102, new Control[0]);
			ChannelSelector channel3 = new ChannelSelector(this.Host.RealtimeData);
			channel3.Bind(this.Host.SettingsHandler[prefix + StringLookup.GetString(-766364747)]);
			context.Layout.CreateOneLineControl(channel3, StringLookup.GetString(-766364606), string.Empty, 302, new Control[0]);
			EcuSettingInput limit3 = new EcuSettingInput();
			limit3.Bind(this.Host.SettingsHandler[prefix + StringLookup.GetString(-766364589)]);
			context.Layout.CreateOneLineControl(limit3, StringLookup.GetString(-766364574), string.Empty, 202, new Control[0]);
			context.Layout.AddGroup(StringLookup.GetString(-766364557), false, false);
			context.StrategySelector4 = new SettingComboBox2();
			context.StrategySelector4.AddItem(StringLookup.GetString(-766364835), 0, (ParameterSlot)null);
			context.StrategySelector4.AddItem(StringLookup.GetString(-766299319), 1, (ParameterSlot)null);
			context.StrategySelector4.BindSetting(this.Host.SettingsHandler[prefix + StringLookup.GetString(-766364672)]);
			context.Layout.CreateOneLineControl(context.StrategySelector4, StringLookup.GetString(-766364803), string.Empty, 103, new Control[0]);
			ChannelSelector channel4 = new ChannelSelector(this.Host.RealtimeData);
			channel4.Bind(this.Host.SettingsHandler[prefix + StringLookup.GetString(-766364655)]);
			context.Layout.CreateOneLineControl(channel4, StringLookup.GetString(-766364626), string.Empty, 303, new Control[0]);
			EcuSettingInput limit4 = new EcuSettingInput();
			limit4.Bind(this.Host.SettingsHandler[prefix + StringLookup.GetString(-766364609)]);
			context.Layout.CreateOneLineControl(limit4, StringLookup.GetString(-766364466), string.Empty, 203, new Control[0]);
			context.Layout.AddGroup(StringLookup.GetString(-766364449), false, false);
			context.StrategySelector5 = new SettingComboBox2();
			context.StrategySelector5.AddItem(StringLookup.GetString(-766364835), 0, (ParameterSlot)null);
			context.StrategySelector5.AddItem(StringLookup.GetString(-766299319), 1, (ParameterSlot)null);
			context.StrategySelector5.BindSetting(this.Host.SettingsHandler[prefix + StringLookup.GetString(-766364436)]);
			context.Layout.CreateOneLineControl(context.StrategySelector5, StringLookup.GetString(-766364803), string.Empty, 104, new Control[0]);
			ChannelSelector channel5 = new ChannelSelector(this.Host.RealtimeData);
			channel5.Bind(this.Host.SettingsHandler[prefix + StringLookup.GetString(-766364419)]);
			context.Layout.CreateOneLineControl(channel5, StringLookup.GetString(-766364534), string.Empty, 304, new Control[0]);
			EcuSettingInput limit5 = new EcuSettingInput();
			limit5.Bind(this.Host.SettingsHandler[prefix + StringLookup.GetString(-766364517)]);
			context.Layout.CreateOneLineControl(limit5, StringLookup.GetString(-766364502), string.Empty, 204, new Control[0]);
			// UpdateVisibility is hooked to both the loaded and committed events of the
			// action-style selector and the five strategy selectors, and to LoadingCompleted. It
			// is then run once so the initial layout is applied.
			EventHandler refresh = new EventHandler(context.UpdateVisibility);
			context.ActionStyleSelector.GetSetting().SettingLoaded += refresh;
			context.ActionStyleSelector.AddSelectionCommitted(refresh);
			context.StrategySelector1.GetSetting().SettingLoaded += refresh;
			context.StrategySelector1.AddSelectionCommitted(refresh);
			context.StrategySelector2.GetSetting().SettingLoaded += refresh;
			context.StrategySelector2.AddSelectionCommitted(refresh);
			context.StrategySelector3.GetSetting().SettingLoaded += refresh;
			context.StrategySelector3.AddSelectionCommitted(refresh);
			context.StrategySelector4.GetSetting().SettingLoaded += refresh;
			context.StrategySelector4.AddSelectionCommitted(refresh);
			context.StrategySelector5.GetSetting().SettingLoaded += refresh;
			context.StrategySelector5.AddSelectionCommitted(refresh);
			this.Host.SettingsHandler.LoadingCompleted += refresh;
			refresh(this.Host, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Builds a second settings page with four groups. Its handler runs whenever any of five
	/// selectors is loaded or committed, and after all settings finish loading.
	/// </summary>
	private sealed class SecondaryPanelBuilder
	{
		public DataPanel Page;
		public SettingsForm2 Host;
		internal void BuildSecondaryLayout(object e, EventArgs p)
		{
			// OutputMapUpdater keeps the layout and the five selectors that its OnLoaded handler
			// reads. Context links back to this builder.
			OutputMapUpdater context = new OutputMapUpdater();
			context.Context = this;
			context.Outputs = new SettingsLayout(this.Page);
			context.Outputs.AddGroup(StringLookup.GetString(-766320596), false, false);
			context.ModeSelector = new SettingComboBox2();
			context.ModeSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			context.ModeSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			context.ModeSelector.BindSetting(this.Host.SettingsHandler[StringLookup.GetString(-766320589)]);
			context.Outputs.AddOneLineControl(context.ModeSelector, StringLookup.GetString(-766320417), string.Empty, new Control[0]);
			EcuSettingInput lengthInput = new EcuSettingInput();
			lengthInput.Bind(this.Host.SettingsHandler[StringLookup.GetString(-766320387)]);
			// Most rows in the first group pass integer 10, input1 passes 11, and the panel and
			// display below pass 100 and 101.
			context.Outputs.CreateOneLineControl(lengthInput, StringLookup.GetString(-766320487), StringLookup.GetString(-766000775), 10, new Control[0]);
			context.FirstSelector = new SettingComboBox2();
			context.FirstSelector.AddItem(StringLookup.GetString(-766320471), 0, (ParameterSlot)null);
			context.FirstSelector.AddItem(StringLookup.GetString(-766320450), 1, (ParameterSlot)null);
			context.FirstSelector.BindSetting(this.Host.SettingsHandler[StringLookup.GetString(-766320314)]);
			context.Outputs.CreateOneLineControl(context.FirstSelector, StringLookup.GetString(-766320283), string.Empty, 10, new Control[0]);
			EcuSettingInput input1 = new EcuSettingInput();
			input1.Bind(this.Host.SettingsHandler[StringLookup.GetString(-766320374)]);
			context.Outputs.CreateOneLineControl(input1, StringLookup.GetString(-766320362), StringLookup.GetString(-766119691), 11, new Control[0]);
			EcuSettingInput input2 = new EcuSettingInput();
			input2.Bind(this.Host.SettingsHandler[StringLookup.GetString(-766320346)]);
			context.Outputs.CreateOneLineControl(input2, StringLookup.GetString(-766320191), StringLookup.GetString(-766087857), 10, new Control[0]);
			EcuSettingInput input3 = new EcuSettingInput();
			input3.Bind(this.Host.SettingsHandler[StringLookup.GetString(-766320152)]);
			context.Outputs.CreateOneLineControl(input3, StringLookup.GetString(-766320142), StringLookup.GetString(-766087857), 10, new Control[0]);
			EcuSettingInput input4 = new EcuSettingInput();
			input4.Bind(this.Host.SettingsHandler[StringLookup.GetString(-766320231)]);
			context.Outputs.CreateOneLineControl(input4, StringLookup.GetString(-766320220), StringLookup.GetString(-766087857), 10, new Control[0]);
			context.SecondSelector = new SettingComboBox2();
			context.SecondSelector.AddItem(StringLookup.GetString(-766320052), 0, (ParameterSlot)null);
			context.SecondSelector.AddItem(StringLookup.GetString(-766320020), 1, (ParameterSlot)null);
			context.SecondSelector.BindSetting(this.Host.SettingsHandler[StringLookup.GetString(-766320016)]);
			context.Outputs.CreateOneLineControl(context.SecondSelector, StringLookup.GetString(-766320104), string.Empty, 10, new Control[0]);
			// This panel is configured in the same order as the condition panels of the main page.
			EcuSettingPanel control = new EcuSettingPanel();
			control.SetSecondarySetting(this.Host.SettingsHandler[StringLookup.GetString(-766320087)]);
			control.SetPrimarySetting(this.Host.SettingsHandler[StringLookup.GetString(-766319928)]);
			control.SetValueIndex(this.Host.RealtimeData[StringLookup.GetString(-766319913)].GetIndex());
			control.realtimeHandler = this.Host.RealtimeData;
			control.SetDisplayOptions(context.Outputs);
			control.settingsHandler = this.Host.SettingsHandler;
			control.connectionInfo = this.Host.DefaultTheme;
			context.Outputs.AddTableControl(control, StringLookup.GetString(-766319878), StringLookup.GetString(-766088011), StringLookup.GetString(-766319975), 100);
			SettingsDisplayControl display = this.Host.CreateSettingBinding(StringLookup.GetString(-766319977), context.Outputs);
			context.Outputs.AddTableControl(display, StringLookup.GetString(-766319878), StringLookup.GetString(-766088011), StringLookup.GetString(-766088011), StringLookup.GetString(-766310559), 101);
			// The rows of this group pass integer 301.
			context.Outputs.AddGroup(StringLookup.GetString(-766319946), false, false);
			context.FourthSelector = new SettingComboBox2();
			context.FourthSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			context.FourthSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			context.FourthSelector.BindSetting(this.Host.SettingsHandler[StringLookup.GetString(-766319781)]);
			context.Outputs.AddOneLineControl(context.FourthSelector, StringLookup.GetString(-766319771), string.Empty, new Control[0]);
			EcuSettingInput sendLengthInput = new EcuSettingInput();
			sendLengthInput.Bind(this.Host.SettingsHandler[StringLookup.GetString(-766319869)]);
			context.Outputs.CreateOneLineControl(sendLengthInput, StringLookup.GetString(-766319836), StringLookup.GetString(-766087857), 301, new Control[0]);
			EcuSettingInput sendIdInput = new EcuSettingInput();
			sendIdInput.Bind(this.Host.SettingsHandler[StringLookup.GetString(-766319666)]);
			context.Outputs.CreateOneLineControl(sendIdInput, StringLookup.GetString(-766319648), StringLookup.GetString(-766087857), 301, new Control[0]);
			EcuSettingInput receiveIdInput = new EcuSettingInput();
			receiveIdInput.Bind(this.Host.SettingsHandler[StringLookup.GetString(-766319733)]);
			context.Outputs.CreateOneLineControl(receiveIdInput, StringLookup.GetString(-766319698), StringLookup.GetString(-766319695), 301, new Control[0]);
			// The group title, the selector label and the display title below all use the same
			// text key. The display is added with integer 201.
			context.Outputs.AddGroup(StringLookup.GetString(-766319527), false, false);
			context.ThirdSelector = new SettingComboBox2();
			context.ThirdSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			context.ThirdSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			context.ThirdSelector.BindSetting(this.Host.SettingsHandler[StringLookup.GetString(-766319513)]);
			context.Outputs.AddOneLineControl(context.ThirdSelector, StringLookup.GetString(-766319527), string.Empty, new Control[0]);
			SettingsDisplayControl display2 = this.Host.CreateSettingBinding(StringLookup.GetString(-766319597), context.Outputs);
			context.Outputs.AddTableControl(display2, StringLookup.GetString(-766319527), StringLookup.GetString(-766000775), StringLookup.GetString(-766088011), StringLookup.GetString(-766310559), 201);
			// One delegate serves all five selectors, each hooked through its own committed event
			// and through the SettingLoaded event of the setting returned by GetSetting.
			EventHandler by = new EventHandler(context.OnLoaded);
			context.ModeSelector.AddSelectionCommitted(by);
			context.ModeSelector.GetSetting().SettingLoaded += by;
			context.FirstSelector.AddSelectionCommitted(by);
			context.FirstSelector.GetSetting().SettingLoaded += by;
			context.SecondSelector.AddSelectionCommitted(by);
			context.SecondSelector.GetSetting().SettingLoaded += by;
			context.ThirdSelector.AddSelectionCommitted(by);
			context.ThirdSelector.GetSetting().SettingLoaded += by;
			context.FourthSelector.AddSelectionCommitted(by);
			context.FourthSelector.GetSetting().SettingLoaded += by;
			this.Host.SettingsHandler.LoadingCompleted += by;
			// Relayout runs before the handler's first direct call, so that call sees the finished
			// layout.
			context.Outputs.Relayout();
			by(this.Host, EventArgs.Empty);
		}
	}

	private sealed partial class DashboardPageState
	{
		/// <summary>
		/// Per-page state: a layout builder, three selectors, a stored handler delegate and
		/// ProfileSettings, all public fields.
		/// </summary>
		public SettingsLayout Builder;
		public SettingComboBox2 HeaderPanel;
		public SettingComboBox2 FooterPanel;
		public SettingComboBox2 ButtonPanel;
		public EventHandler LoadedHandler;
		public ProfileSettings Options;
	}
}
