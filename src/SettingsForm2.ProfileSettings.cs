/*
 * Builds settings pages for SettingsForm2 from small nested helper classes. Each builder method
 * creates a SettingsLayout on its DataPanel and adds groups and combo, input and table rows bound
 * to entries of the owner's SettingsHandler. It then attaches one EventHandler to setting-load,
 * selection-commit and loading-completed events and calls it once, so the page starts out matching
 * the current values. The updater classes hold a layout plus the controls they read; on each event
 * they return early while the handler is loading, then show or hide numbered groups and relayout.
 * Two helpers queue ECU commands through the owner form, and one passes a tree node's string tag
 * to the form's log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using FenleLin;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
	private sealed partial class HostContext
	{
		/// <summary>
		/// Builds the page on PageHost from top to bottom. It adds a unit selector, two inputs and
		/// a combo, two table groups separated by an explanatory label, two EcuSettingPanel tables
		/// of eight settings each, and a button that queues a command. The refresh handler is
		/// attached only after every control exists, and is then run once by hand.
		/// </summary>
		internal void BuildPage(object e, System.EventArgs p)
		{
			// pageState stays reachable after this call through the delegates subscribed at the
			// end, so the layout and unit combo it holds remain available to UpdateUnitLabels.
			SettingsForm2.PageState2 pageState = new SettingsForm2.PageState2();
			pageState.units = this;
			pageState.layout = new SettingsLayout(this.PageHost);
			pageState.layout.AddGroup(StringLookup.GetString(-766374965), false, false);
			pageState.unitSetting = new SettingComboBox2();
			// The second AddItem argument is the stored value for each entry: 0, 1 and 2 here, in
			// the same order as the display strings.
			pageState.unitSetting.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			pageState.unitSetting.AddItem(StringLookup.GetString(-766374945), 1, (ParameterSlot)null);
			pageState.unitSetting.AddItem(StringLookup.GetString(-766375027), 2, (ParameterSlot)null);
			pageState.unitSetting.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766375018)]);
			pageState.layout.AddOneLineControl(pageState.unitSetting, StringLookup.GetString(-766300574), string.Empty, System.Array.Empty<System.Windows.Forms.Control>());
			// Plain EcuSettingInput rows go through CreateOneLineControl, which also takes a unit
			// text and a number (100 here, 1 for the next input), unlike the AddOneLineControl
			// call used for the unit selector.
			EcuSettingInput input = new EcuSettingInput();
			input.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766374988)]);
			pageState.layout.CreateOneLineControl(input, StringLookup.GetString(-766374830), StringLookup.GetString(-765993970), 100, System.Array.Empty<System.Windows.Forms.Control>());
			EcuSettingInput input2 = new EcuSettingInput();
			input2.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766374785)]);
			pageState.layout.CreateOneLineControl(input2, StringLookup.GetString(-766374882), StringLookup.GetString(-765993970), 1, System.Array.Empty<System.Windows.Forms.Control>());
			SettingComboBox2 combo = new SettingComboBox2();
			combo.AddItem(StringLookup.GetString(-766374875), 0, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766374858), 1, (ParameterSlot)null);
			combo.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766374696)]);
			pageState.layout.CreateOneLineControl(combo, StringLookup.GetString(-766374684), string.Empty, 1, System.Array.Empty<System.Windows.Forms.Control>());
			pageState.layout.AddGroup(StringLookup.GetString(-766374773), false, false);
			// CreateSettingBinding receives the layout as well as the key, so the returned table
			// control is built against this page's layout before AddTableControl places it.
			SettingsDisplayControl table = this.Owner.CreateSettingBinding(StringLookup.GetString(-766093120), pageState.layout);
			pageState.layout.AddTableControl(table, StringLookup.GetString(-766374764), StringLookup.GetString(-766374747), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1);
			pageState.layout.AddGroup(StringLookup.GetString(-766374580), false, false);
			System.Windows.Forms.Label label = new System.Windows.Forms.Label();
			// The label text is two looked-up strings joined by the platform newline, and AutoSize
			// lets the label grow to fit both lines.
			label.Text = string.Concat(StringLookup.GetString(-766374571), System.Environment.NewLine, StringLookup.GetString(-766374594));
			label.AutoSize = true;
			pageState.layout.CreateOneLineControl(label, string.Empty, string.Empty, 1, System.Array.Empty<System.Windows.Forms.Control>());
			SettingsDisplayControl table2 = this.Owner.CreateSettingBinding(StringLookup.GetString(-766092808), pageState.layout);
			pageState.layout.AddTableControl(table2, StringLookup.GetString(-766374520), StringLookup.GetString(-766374501), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1);
			pageState.layout.AddGroup(StringLookup.GetString(-766374494), false, false);
			// Each EcuSettingPanel gets eight settings by key through its eight setters, then the
			// realtime data source, the layout, the editor mode, the settings handler and the
			// owner's DefaultTheme. panel2 repeats the same sequence with its own eight keys.
			EcuSettingPanel panel = new EcuSettingPanel();
			panel.SetSecondarySetting(this.Owner.SettingsHandler[StringLookup.GetString(-766374477)]);
			panel.SetThirdSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766374316)]);
			panel.SetPrimarySetting(this.Owner.SettingsHandler[StringLookup.GetString(-766374283)]);
			panel.SetFourthSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766374380)]);
			panel.SetFifthSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766374199)]);
			panel.SetSixthSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766374162)]);
			panel.SetSeventhSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766374257)]);
			panel.SetEighthSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766374240)]);
			panel.realtimeHandler = this.Owner.RealtimeData;
			panel.SetDisplayOptions(pageState.layout);
			panel.SetEditorMode(ValueTableGrid.DefaultKind.Normal);
			panel.settingsHandler = this.Owner.SettingsHandler;
			panel.connectionInfo = this.Owner.DefaultTheme;
			// The two panels get numbers 200 and 201, and the button row below reuses 200.
			pageState.layout.AddTableControl(panel, StringLookup.GetString(-766374054), StringLookup.GetString(-766374747), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 200);
			EcuSettingPanel panel2 = new EcuSettingPanel();
			panel2.SetSecondarySetting(this.Owner.SettingsHandler[StringLookup.GetString(-766374135)]);
			panel2.SetThirdSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766374101)]);
			panel2.SetPrimarySetting(this.Owner.SettingsHandler[StringLookup.GetString(-766373939)]);
			panel2.SetFourthSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766373907)]);
			panel2.SetFifthSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766374013)]);
			panel2.SetSixthSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766373959)]);
			panel2.SetSeventhSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766373797)]);
			panel2.SetEighthSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766373763)]);
			panel2.realtimeHandler = this.Owner.RealtimeData;
			panel2.SetDisplayOptions(pageState.layout);
			panel2.SetEditorMode(ValueTableGrid.DefaultKind.Normal);
			panel2.settingsHandler = this.Owner.SettingsHandler;
			panel2.connectionInfo = this.Owner.DefaultTheme;
			pageState.layout.AddTableControl(panel2, StringLookup.GetString(-766373848), StringLookup.GetString(-766374747), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 201);
			// The Width of 140 is set directly on the button; the transparent background is the
			// same colour MouseHighlightHandler restores on release.
			AutoSizeButton button = new AutoSizeButton();
			button.Visible = true;
			button.BackColor = System.Drawing.Color.Transparent;
			button.Text = StringLookup.GetString(-766373671);
			button.Width = 140;
			pageState.layout.CreateOneLineControl(button, StringLookup.GetString(-766351395), string.Empty, 200, System.Array.Empty<System.Windows.Forms.Control>());
			// A click goes to SendResetCommand, which does nothing unless the owner is polling.
			button.Click += new System.EventHandler(this.SendResetCommand);
			// One delegate instance is shared by four sources: the unit setting loading, the user
			// committing a unit choice, a second keyed setting changing, and the whole handler
			// finishing a load. Every path therefore ends in the same UpdateUnitLabels refresh.
			EventHandler eventHandler = new System.EventHandler(pageState.UpdateUnitLabels);
			pageState.unitSetting.GetSetting().SettingLoaded += eventHandler;
			pageState.unitSetting.AddSelectionCommitted(eventHandler);
			this.Owner.SettingsHandler[StringLookup.GetString(-766373654)].SettingChanged += eventHandler;
			this.Owner.SettingsHandler.LoadingCompleted += eventHandler;
			// The page is laid out once here. The handler is then called directly, with the owner
			// form as sender, so the labels reflect the current values without waiting for any
			// event.
			pageState.layout.Relayout();
			eventHandler(this.Owner, System.EventArgs.Empty);
		}

		/// <summary>
		/// Passes 73, 0, 0 and null to QueueCommandWithMask for the main ECU, but only while the
		/// owner's PollingActive is true; otherwise the button click has no effect.
		/// </summary>
		internal void SendResetCommand(object e, System.EventArgs p)
		{
			if (this.Owner.PollingActive)
			{
				this.Owner.QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 73, 0, 0, null);
			}
		}
	}

	/// <summary>
	/// Builds the page for one numbered item on a given controller: an enable selector and eight
	/// sub-item rows whose setting keys all embed CylinderIndex. Every lookup also passes Target to
	/// the settings indexer.
	/// </summary>
	private sealed class CylinderTablePageLoader
	{
		/// <summary>
		/// DataPanel on which the page's SettingsLayout is created.
		/// </summary>
		public DataPanel PageHost;

		/// <summary>
		/// Number written into the group title and into every setting key. For example, 3 gives
		/// keys of the form prefix, then "3", then suffix.
		/// </summary>
		public int CylinderIndex;

		public SettingsForm2 OwnerForm;

		/// <summary>
		/// Controller passed with every key lookup and to AddSettingEditor; Pdm2 also switches the
		/// prefix of the editor key.
		/// </summary>
		public ECUSetting.ControllerId Target;

		internal void BuildCylinderPage(object e, System.EventArgs p)
		{
			// pageState keeps the enable combo and the list of eight item combos, so
			// OnSettingChanged can read them when events fire.
			SettingsForm2.EcuSettingPageState pageState = new SettingsForm2.EcuSettingPageState();
			pageState.Owner = this;
			pageState.Mask = new SettingsLayout(this.PageHost);
			// string.Concat over an object array turns CylinderIndex into decimal text, so index 3
			// appends "3" to the looked-up title.
			pageState.Mask.AddGroup(string.Concat(new object[]
			{
				StringLookup.GetString(-766364296),
				this.CylinderIndex
			}), false, false);
			pageState.EnableSetting = new SettingComboBox2();
			pageState.EnableSetting.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			pageState.EnableSetting.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			// The key is a prefix, the index and a suffix joined together, and the indexer also
			// receives Target.
			pageState.EnableSetting.BindSetting(this.OwnerForm.SettingsHandler[string.Concat(new object[]
			{
				StringLookup.GetString(-766364278),
				this.CylinderIndex,
				StringLookup.GetString(-766299450)
			}), this.Target]);
			pageState.Mask.AddOneLineControl(pageState.EnableSetting, StringLookup.GetString(-766300574), string.Empty, System.Array.Empty<System.Windows.Forms.Control>());
			pageState.ItemSettings = new System.Collections.Generic.List<SettingComboBox2>();
			// Exactly eight sub-items, numbered 0 to 7. Each gets its own titled group, a combo
			// with stored values 0, 1 and 2, and a setting editor.
			for (int i = 0; i < 8; i++)
			{
				pageState.Mask.AddGroup(string.Concat(StringLookup.GetString(-766364389), i), false, false);
				SettingComboBox2 combo = new SettingComboBox2();
				combo.AddItem(StringLookup.GetString(-766364394), 0, (ParameterSlot)null);
				combo.AddItem(StringLookup.GetString(-766364379), 1, (ParameterSlot)null);
				combo.AddItem(StringLookup.GetString(-766364364), 2, (ParameterSlot)null);
				combo.BindSetting(this.OwnerForm.SettingsHandler[string.Concat(new object[]
				{
					StringLookup.GetString(-766364278),
					this.CylinderIndex,
					StringLookup.GetString(-766364199),
					i,
					StringLookup.GetString(-766299450)
				}), this.Target]);
				// Row numbers step by ten per sub-item: the combo takes i*10+10 and its editor
				// i*10+11. So i = 2 gives 30 and 31, and the last item, i = 7, gives 80 and 81,
				// and no two items share a number.
				pageState.Mask.CreateOneLineControl(combo, StringLookup.GetString(-766364203), string.Empty, i * 10 + 10, System.Array.Empty<System.Windows.Forms.Control>());
				// Kept in ItemSettings so the loop after this one can subscribe the shared handler
				// to every item combo.
				pageState.ItemSettings.Add(combo);
				// The two branches differ only in the looked-up prefix of the editor key. For Pdm2
				// a different prefix string goes in front of the index and the sub-item number,
				// and every other argument is the same.
				if (this.Target == ECUSetting.ControllerId.Pdm2)
				{
					this.OwnerForm.AddSettingEditor(pageState.Mask, StringLookup.GetString(-766364187), string.Concat(new object[]
					{
						StringLookup.GetString(-766364257),
						this.CylinderIndex,
						StringLookup.GetString(-766364199),
						i
					}), i * 10 + 11, this.Target, false);
				}
				else
				{
					this.OwnerForm.AddSettingEditor(pageState.Mask, StringLookup.GetString(-766364187), string.Concat(new object[]
					{
						StringLookup.GetString(-766364278),
						this.CylinderIndex,
						StringLookup.GetString(-766364199),
						i
					}), i * 10 + 11, this.Target, false);
				}
			}
			// One handler instance is attached to the enable combo and all eight item combos (both
			// load and commit) and to LoadingCompleted. It is then called once so the page starts
			// out matching the current values.
			EventHandler eventHandler = new System.EventHandler(pageState.OnSettingChanged);
			pageState.EnableSetting.GetSetting().SettingLoaded += eventHandler;
			pageState.EnableSetting.AddSelectionCommitted(eventHandler);
			foreach (SettingComboBox2 current in pageState.ItemSettings)
			{
				current.GetSetting().SettingLoaded += eventHandler;
				current.AddSelectionCommitted(eventHandler);
			}
			this.OwnerForm.SettingsHandler.LoadingCompleted += eventHandler;
			eventHandler(this.OwnerForm, System.EventArgs.Empty);
		}
	}

	/// <summary>
	/// Shows group 1001 only when the bound setting's raw value is 141, 142 or 115, and hides it
	/// for any other value. Nothing changes while the settings handler is loading.
	/// </summary>
	private sealed class FuelSettingUpdater
	{
		public SettingsLayout PageBuilder;

		public SettingComboBox2 Editor;

		/// <summary>
		/// Gives access to the owner form through LoadState.Owner, which is used here only to check
		/// IsLoading.
		/// </summary>
		public SettingsForm2.ItemPageBuilder LoadState;

		internal void OnSettingsChanged(object e, System.EventArgs p)
		{
			// Returning during a load leaves visibility as it was until a later event runs this
			// method again.
			if (this.LoadState.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			// The group is hidden first and shown only on a match, so it ends hidden for every
			// unlisted value. For example, 141 shows it and 0 leaves it hidden.
			this.PageBuilder.HideGroup(1001);
			// ValueIntNoScaleNativeUnit is compared as a raw integer, so these constants are in
			// the setting's unscaled native unit.
			if (this.Editor.GetSetting().ValueIntNoScaleNativeUnit == 141)
			{
				this.PageBuilder.ShowGroup(1001);
			}
			else if (this.Editor.GetSetting().ValueIntNoScaleNativeUnit == 142 || this.Editor.GetSetting().ValueIntNoScaleNativeUnit == 115)
			{
				this.PageBuilder.ShowGroup(1001);
			}
			this.PageBuilder.Relayout();
		}
	}

	/// <summary>
	/// Shows group 11 when the first switch is non-zero and group 21 when the second is, each on
	/// its own. For example, values 1 and 0 show 11 and hide 21.
	/// </summary>
	private sealed class IgnitionSettingUpdater
	{
		public SettingsLayout PageBuilder;

		public SettingComboBox2 PrimarySwitch;

		public SettingComboBox2 SecondarySwitch;

		public SettingsForm2.ConfigLoadState LoadState;

		/// <summary>
		/// Skipped entirely while the owner's settings handler is loading, just like the other
		/// updaters.
		/// </summary>
		internal void OnIgnitionChanged(object e, System.EventArgs p)
		{
			if (this.LoadState.Form.SettingsHandler.IsLoading)
			{
				return;
			}
			// Both groups are hidden up front, so a switch that reads zero leaves its group hidden
			// after the checks below.
			this.PageBuilder.HideGroup(11);
			this.PageBuilder.HideGroup(21);
			if (this.PrimarySwitch.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				this.PageBuilder.ShowGroup(11);
			}
			if (this.SecondarySwitch.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				this.PageBuilder.ShowGroup(21);
			}
			this.PageBuilder.Relayout();
		}
	}

	/// <summary>
	/// Drives group 10 from one switch and groups 101 to 106 from a count chosen by another
	/// looked-up setting.
	/// </summary>
	private sealed class GeneralPage
	{
		public SettingComboBox2 Switch;

		public SettingsLayout PageBuilder;

		public SettingsForm2.CurveEditorContext LoadState;

		/// <summary>
		/// Returns without changes while the settings handler is loading. Otherwise group 10
		/// follows Switch: any non-zero value shows it and zero hides it.
		/// </summary>
		internal void OnShiftLightChanged(object e, System.EventArgs p)
		{
			if (this.LoadState.Form.SettingsHandler.IsLoading)
			{
				return;
			}
			if (this.Switch.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				this.PageBuilder.ShowGroup(10);
			}
			else
			{
				this.PageBuilder.HideGroup(10);
			}
			// Number of the groups 101 onwards to show: 4 by default, 5 only when the looked-up
			// setting reads exactly 4.
			int num = 4;
			if (this.LoadState.Form.SettingsHandler[StringLookup.GetString(-766261402)].ValueIntNoScaleNativeUnit == 4)
			{
				num = 5;
			}
			// Groups 101 to 100+num are shown and the rest up to 106 are hidden. With num = 5,
			// groups 101 to 105 show and 106 hides; 106 stays hidden for both possible values of
			// num.
			for (int i = 1; i <= 6; i++)
			{
				if (num >= i)
				{
					this.PageBuilder.ShowGroup(100 + i);
				}
				else
				{
					this.PageBuilder.HideGroup(100 + i);
				}
			}
			this.PageBuilder.Relayout();
		}
	}

	/// <summary>
	/// Carries the TreeView event args and the owner form to SelectNode.
	/// </summary>
	private sealed class TreeActionContext
	{
		public TreeViewEventArgs Args;

		public SettingsForm2 OwnerForm;

		/// <summary>
		/// Logs the tag of the tree's currently selected node, which is read through the TreeView
		/// and not from Args.Node directly. Every link in the chain is null-checked and the tag
		/// must be a string; otherwise nothing happens.
		/// </summary>
		internal void SelectNode()
		{
			if (this.Args.Node != null && this.Args.Node.TreeView != null && this.Args.Node.TreeView.SelectedNode != null && this.Args.Node.TreeView.SelectedNode.Tag != null && this.Args.Node.TreeView.SelectedNode.Tag is string)
			{
				this.OwnerForm.LogMessage(this.Args.Node.TreeView.SelectedNode.Tag as string);
			}
		}
	}

	/// <summary>
	/// Builds a numbered page whose two enable combos use keys built from Index, while the mode
	/// selector, its input and table, and a final combo use fixed keys.
	/// </summary>
	private sealed class GroupContext2
	{
		/// <summary>
		/// DataPanel on which this page's SettingsLayout is created.
		/// </summary>
		public DataPanel PageHost;

		/// <summary>
		/// Number written into the page title and into the keys of the two enable combos.
		/// </summary>
		public int Index;

		public SettingsForm2 OwnerForm;

		internal void BuildLimitPage(object e, System.EventArgs p)
		{
			SettingsForm2.TablePageState pageState = new SettingsForm2.TablePageState();
			pageState.Owner = this;
			pageState.Mask = new SettingsLayout(this.PageHost);
			pageState.Mask.AddGroup(string.Concat(new object[]
			{
				StringLookup.GetString(-766369208),
				this.Index
			}), false, false);
			pageState.Mask.AddGroup(StringLookup.GetString(-766368300), false, false);
			SettingComboBox2 combo = new SettingComboBox2();
			combo.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			// Both enable combos share the prefix and Index but take different suffixes, so each
			// Index has its own pair of settings.
			combo.BindSetting(this.OwnerForm.SettingsHandler[string.Concat(new object[]
			{
				StringLookup.GetString(-766368261),
				this.Index,
				StringLookup.GetString(-766368267)
			})]);
			pageState.Mask.AddOneLineControl(combo, StringLookup.GetString(-766368377), string.Empty, System.Array.Empty<System.Windows.Forms.Control>());
			pageState.Mask.AddGroup(StringLookup.GetString(-766368346), false, false);
			SettingComboBox2 combo2 = new SettingComboBox2();
			combo2.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			combo2.BindSetting(this.OwnerForm.SettingsHandler[string.Concat(new object[]
			{
				StringLookup.GetString(-766368261),
				this.Index,
				StringLookup.GetString(-766368329)
			})]);
			pageState.Mask.AddOneLineControl(combo2, StringLookup.GetString(-766368167), string.Empty, System.Array.Empty<System.Windows.Forms.Control>());
			pageState.ModeSetting = new SettingComboBox2();
			pageState.ModeSetting.AddItem(StringLookup.GetString(-766273922), 0, (ParameterSlot)null);
			pageState.ModeSetting.AddItem(StringLookup.GetString(-766098867), 1, (ParameterSlot)null);
			// The mode key does not include Index, so every page built by this class binds the
			// same mode setting. Its changes are the only control events wired to OnSettingChanged
			// here.
			pageState.ModeSetting.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766368136)]);
			pageState.Mask.AddOneLineControl(pageState.ModeSetting, StringLookup.GetString(-766368226), string.Empty, System.Array.Empty<System.Windows.Forms.Control>());
			EcuSettingInput input = new EcuSettingInput();
			input.Bind(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766368221)]);
			// The input and the table get numbers 21 and 22, while the other rows on this page are
			// added without a number.
			pageState.Mask.CreateOneLineControl(input, StringLookup.GetString(-766368226), StringLookup.GetString(-766205634), 21, System.Array.Empty<System.Windows.Forms.Control>());
			SettingsDisplayControl table = this.OwnerForm.CreateSettingBinding(StringLookup.GetString(-766368054), pageState.Mask);
			pageState.Mask.AddTableControl(table, StringLookup.GetString(-766368226), StringLookup.GetString(-766368020), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 22);
			pageState.Mask.AddGroup(StringLookup.GetString(-766062343), false, false);
			SettingComboBox2 combo3 = new SettingComboBox2();
			combo3.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			combo3.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766368026)]);
			pageState.Mask.AddOneLineControl(combo3, StringLookup.GetString(-766368126), string.Empty, System.Array.Empty<System.Windows.Forms.Control>());
			// The shared handler is attached to the mode combo's load and commit events and to
			// LoadingCompleted, then invoked once with the owner form as sender.
			EventHandler eventHandler = new System.EventHandler(pageState.OnSettingChanged);
			pageState.ModeSetting.GetSetting().SettingLoaded += eventHandler;
			pageState.ModeSetting.AddSelectionCommitted(eventHandler);
			this.OwnerForm.SettingsHandler.LoadingCompleted += eventHandler;
			eventHandler(this.OwnerForm, System.EventArgs.Empty);
		}
	}

	/// <summary>
	/// Builds a large page of combo selectors and numeric inputs and sends every visibility update
	/// through one stored handler, ApplyVisibility.
	/// </summary>
	private sealed class ProfileSettings
	{
		public DataPanel PageHost;

		public SettingsForm2 OwnerForm;

		internal void BuildSensorPage(object e, System.EventArgs p)
		{
			// DashboardPageState holds the builder, the three combos whose values ApplyVisibility
			// may read (HeaderPanel, FooterPanel and ButtonPanel), and the stored delegate.
			SettingsForm2.DashboardPageState pageState = new SettingsForm2.DashboardPageState();
			pageState.Options = this;
			pageState.Builder = new SettingsLayout(this.PageHost);
			pageState.Builder.AddGroup(StringLookup.GetString(-766378992), false, false);
			System.Windows.Forms.Label label = new System.Windows.Forms.Label();
			// White text is set only on this label; the other label in this file keeps the default
			// colour.
			label.ForeColor = System.Drawing.Color.White;
			label.AutoSize = true;
			label.Text = StringLookup.GetString(-766378950);
			pageState.Builder.AddOneLineControl(label, string.Empty, string.Empty, System.Array.Empty<System.Windows.Forms.Control>());
			pageState.HeaderPanel = new SettingComboBox2();
			// Entries are listed with stored values 0, 4, 8, 16, 32, 64, 65, 67 and 66, so list
			// position and stored value differ, and 67 comes before 66.
			pageState.HeaderPanel.AddItem(StringLookup.GetString(-766378817), 0, (ParameterSlot)null);
			pageState.HeaderPanel.AddItem(StringLookup.GetString(-766378664), 4, (ParameterSlot)null);
			pageState.HeaderPanel.AddItem(StringLookup.GetString(-766378648), 8, (ParameterSlot)null);
			pageState.HeaderPanel.AddItem(StringLookup.GetString(-766378632), 16, (ParameterSlot)null);
			pageState.HeaderPanel.AddItem(StringLookup.GetString(-766378743), 32, (ParameterSlot)null);
			pageState.HeaderPanel.AddItem(StringLookup.GetString(-766378726), 64, (ParameterSlot)null);
			pageState.HeaderPanel.AddItem(StringLookup.GetString(-766378709), 65, (ParameterSlot)null);
			pageState.HeaderPanel.AddItem(StringLookup.GetString(-766378699), 67, (ParameterSlot)null);
			pageState.HeaderPanel.AddItem(StringLookup.GetString(-766378519), 66, (ParameterSlot)null);
			pageState.HeaderPanel.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766378506)]);
			pageState.Builder.AddOneLineControl(pageState.HeaderPanel, StringLookup.GetString(-766378596), string.Empty, System.Array.Empty<System.Windows.Forms.Control>());
			// Same values as the header combo up to 64, but with an extra entry storing 2 and
			// without 65 to 67.
			SettingComboBox2 combo = new SettingComboBox2();
			combo.AddItem(StringLookup.GetString(-766378817), 0, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766378589), 2, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766378664), 4, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766378648), 8, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766378632), 16, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766378743), 32, (ParameterSlot)null);
			combo.AddItem(StringLookup.GetString(-766378726), 64, (ParameterSlot)null);
			combo.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766378573)]);
			pageState.Builder.AddOneLineControl(combo, StringLookup.GetString(-766378407), string.Empty, System.Array.Empty<System.Windows.Forms.Control>());
			SettingComboBox2 combo2 = new SettingComboBox2();
			combo2.AddItem(StringLookup.GetString(-766378817), 0, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766378664), 4, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766378648), 8, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766378632), 16, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766378743), 32, (ParameterSlot)null);
			combo2.AddItem(StringLookup.GetString(-766378726), 64, (ParameterSlot)null);
			combo2.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766378400)]);
			pageState.Builder.AddOneLineControl(combo2, StringLookup.GetString(-766378378), string.Empty, System.Array.Empty<System.Windows.Forms.Control>());
			// The first of several four- and three-entry selectors whose stored values simply
			// count up from 0.
			SettingComboBox2 combo3 = new SettingComboBox2();
			combo3.AddItem(StringLookup.GetString(-765999985), 0, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-765999974), 1, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-765999980), 2, (ParameterSlot)null);
			combo3.AddItem(StringLookup.GetString(-765999967), 3, (ParameterSlot)null);
			combo3.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766378467)]);
			pageState.Builder.AddOneLineControl(combo3, StringLookup.GetString(-766378463), string.Empty, System.Array.Empty<System.Windows.Forms.Control>());
			SettingComboBox2 combo4 = new SettingComboBox2();
			combo4.AddItem(StringLookup.GetString(-765986108), 0, (ParameterSlot)null);
			combo4.AddItem(StringLookup.GetString(-765999980), 1, (ParameterSlot)null);
			combo4.AddItem(StringLookup.GetString(-766378443), 2, (ParameterSlot)null);
			combo4.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766378301)]);
			pageState.Builder.AddOneLineControl(combo4, StringLookup.GetString(-766378263), string.Empty, System.Array.Empty<System.Windows.Forms.Control>());
			SettingComboBox2 combo5 = new SettingComboBox2();
			combo5.AddItem(StringLookup.GetString(-765986108), 0, (ParameterSlot)null);
			combo5.AddItem(StringLookup.GetString(-765999980), 1, (ParameterSlot)null);
			combo5.AddItem(StringLookup.GetString(-766378443), 2, (ParameterSlot)null);
			combo5.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766378241)]);
			pageState.Builder.AddOneLineControl(combo5, StringLookup.GetString(-766378363), string.Empty, System.Array.Empty<System.Windows.Forms.Control>());
			SettingComboBox2 combo6 = new SettingComboBox2();
			combo6.AddItem(StringLookup.GetString(-765999985), 0, (ParameterSlot)null);
			combo6.AddItem(StringLookup.GetString(-766378325), 1, (ParameterSlot)null);
			combo6.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766378313)]);
			pageState.Builder.AddOneLineControl(combo6, StringLookup.GetString(-766378148), string.Empty, System.Array.Empty<System.Windows.Forms.Control>());
			SettingComboBox2 combo7 = new SettingComboBox2();
			combo7.AddItem(StringLookup.GetString(-765999985), 0, (ParameterSlot)null);
			combo7.AddItem(StringLookup.GetString(-765999974), 1, (ParameterSlot)null);
			combo7.AddItem(StringLookup.GetString(-765999980), 2, (ParameterSlot)null);
			combo7.AddItem(StringLookup.GetString(-765999967), 3, (ParameterSlot)null);
			combo7.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766378119)]);
			// Created with number 201, unlike the neighbouring rows, which are added without one.
			pageState.Builder.CreateOneLineControl(combo7, StringLookup.GetString(-766378235), string.Empty, 201, System.Array.Empty<System.Windows.Forms.Control>());
			// This AddGroup overload takes an extra integer, 2, before the two flags, and the
			// table that follows is also given 2.
			pageState.Builder.AddGroup(StringLookup.GetString(-766378182), 2, false, false);
			SettingsDisplayControl table = this.OwnerForm.CreateSettingBinding(StringLookup.GetString(-766378021), pageState.Builder);
			pageState.Builder.AddTableControl(table, StringLookup.GetString(-766377988), StringLookup.GetString(-766378108), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 2);
			pageState.Builder.AddGroup(StringLookup.GetString(-766378089), false, false);
			SettingComboBox2 combo8 = new SettingComboBox2();
			combo8.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			combo8.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			combo8.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766378049)]);
			pageState.Builder.AddOneLineControl(combo8, StringLookup.GetString(-766394302), string.Empty, System.Array.Empty<System.Windows.Forms.Control>());
			SettingComboBox2 combo9 = new SettingComboBox2();
			combo9.AddItem(StringLookup.GetString(-766013126), 0, (ParameterSlot)null);
			// This combo and the next two offer only 0 or 170 as stored values.
			combo9.AddItem(StringLookup.GetString(-766394272), 170, (ParameterSlot)null);
			combo9.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766394357)]);
			pageState.Builder.AddOneLineControl(combo9, StringLookup.GetString(-766394347), string.Empty, System.Array.Empty<System.Windows.Forms.Control>());
			SettingComboBox2 combo10 = new SettingComboBox2();
			combo10.AddItem(StringLookup.GetString(-766013126), 0, (ParameterSlot)null);
			combo10.AddItem(StringLookup.GetString(-766394305), 170, (ParameterSlot)null);
			combo10.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766394149)]);
			// Row number 100 is the number hidden at the end of this method, before the first
			// visibility pass.
			pageState.Builder.CreateOneLineControl(combo10, StringLookup.GetString(-766394138), string.Empty, 100, System.Array.Empty<System.Windows.Forms.Control>());
			SettingComboBox2 combo11 = new SettingComboBox2();
			combo11.AddItem(StringLookup.GetString(-766013126), 0, (ParameterSlot)null);
			combo11.AddItem(StringLookup.GetString(-766394239), 170, (ParameterSlot)null);
			combo11.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766394208)]);
			pageState.Builder.AddOneLineControl(combo11, StringLookup.GetString(-766394239), string.Empty, System.Array.Empty<System.Windows.Forms.Control>());
			SettingComboBox2 combo12 = new SettingComboBox2();
			combo12.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			// Stored values 0, 18 and 22.
			combo12.AddItem(StringLookup.GetString(-766394048), 18, (ParameterSlot)null);
			combo12.AddItem(StringLookup.GetString(-766394013), 22, (ParameterSlot)null);
			combo12.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766394106)]);
			pageState.Builder.AddOneLineControl(combo12, StringLookup.GetString(-766394065), string.Empty, System.Array.Empty<System.Windows.Forms.Control>());
			SettingComboBox2 combo13 = new SettingComboBox2();
			combo13.AddItem(StringLookup.GetString(-766393907), 0, (ParameterSlot)null);
			combo13.AddItem(StringLookup.GetString(-766393902), 1, (ParameterSlot)null);
			combo13.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766393971)]);
			pageState.Builder.AddOneLineControl(combo13, StringLookup.GetString(-766393940), string.Empty, System.Array.Empty<System.Windows.Forms.Control>());
			pageState.Builder.AddGroup(StringLookup.GetString(-766393779), false, false);
			// FooterPanel and ButtonPanel each offer values 0, 1 and 2. FooterPanel is followed by
			// three inputs numbered 12, 11 and 12, and ButtonPanel by three numbered 22, 21 and
			// 22.
			pageState.FooterPanel = new SettingComboBox2();
			pageState.FooterPanel.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			pageState.FooterPanel.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			pageState.FooterPanel.AddItem(StringLookup.GetString(-766393773), 2, (ParameterSlot)null);
			pageState.FooterPanel.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766393740)]);
			pageState.Builder.AddOneLineControl(pageState.FooterPanel, StringLookup.GetString(-766393834), string.Empty, System.Array.Empty<System.Windows.Forms.Control>());
			EcuSettingInput input = new EcuSettingInput();
			input.Bind(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766393656)]);
			pageState.Builder.CreateOneLineControl(input, StringLookup.GetString(-766393641), StringLookup.GetString(-766299934), 12, System.Array.Empty<System.Windows.Forms.Control>());
			EcuSettingInput input2 = new EcuSettingInput();
			input2.Bind(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766393613)]);
			pageState.Builder.CreateOneLineControl(input2, StringLookup.GetString(-766393709), StringLookup.GetString(-766087847), 11, System.Array.Empty<System.Windows.Forms.Control>());
			EcuSettingInput input3 = new EcuSettingInput();
			input3.Bind(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766393669)]);
			pageState.Builder.CreateOneLineControl(input3, StringLookup.GetString(-766393515), StringLookup.GetString(-766087847), 12, System.Array.Empty<System.Windows.Forms.Control>());
			pageState.ButtonPanel = new SettingComboBox2();
			pageState.ButtonPanel.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
			pageState.ButtonPanel.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
			pageState.ButtonPanel.AddItem(StringLookup.GetString(-766393773), 2, (ParameterSlot)null);
			pageState.ButtonPanel.BindSetting(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766393481)]);
			pageState.Builder.AddOneLineControl(pageState.ButtonPanel, StringLookup.GetString(-766393578), string.Empty, System.Array.Empty<System.Windows.Forms.Control>());
			EcuSettingInput input4 = new EcuSettingInput();
			input4.Bind(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766393399)]);
			pageState.Builder.CreateOneLineControl(input4, StringLookup.GetString(-766393387), StringLookup.GetString(-766299934), 22, System.Array.Empty<System.Windows.Forms.Control>());
			EcuSettingInput input5 = new EcuSettingInput();
			input5.Bind(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766393358)]);
			pageState.Builder.CreateOneLineControl(input5, StringLookup.GetString(-766393441), StringLookup.GetString(-766087847), 21, System.Array.Empty<System.Windows.Forms.Control>());
			EcuSettingInput input6 = new EcuSettingInput();
			input6.Bind(this.OwnerForm.SettingsHandler[StringLookup.GetString(-766393416)]);
			pageState.Builder.CreateOneLineControl(input6, StringLookup.GetString(-766393249), StringLookup.GetString(-766087847), 22, System.Array.Empty<System.Windows.Forms.Control>());
			// Hidden before the handler runs, so the row numbered 100 starts out hidden, and only
			// ApplyVisibility can change that later.
			pageState.Builder.HideGroup(100);
			// Stored in a field so the same delegate instance can be attached to every source
			// below.
			pageState.LoadedHandler = new System.EventHandler(pageState.ApplyVisibility);
			// Each setting in the owner's BoostSettings list is passed to
			// pageState.SubscribeSettingChanged, before any of the combo subscriptions are made.
			this.OwnerForm.BoostSettings.ForEach(new System.Action<FenleLin.ECUCom.ECUSetting>(pageState.SubscribeSettingChanged));
			pageState.HeaderPanel.AddSelectionCommitted(pageState.LoadedHandler);
			pageState.HeaderPanel.GetSetting().SettingLoaded += pageState.LoadedHandler;
			pageState.FooterPanel.AddSelectionCommitted(pageState.LoadedHandler);
			pageState.FooterPanel.GetSetting().SettingLoaded += pageState.LoadedHandler;
			pageState.ButtonPanel.AddSelectionCommitted(pageState.LoadedHandler);
			pageState.ButtonPanel.GetSetting().SettingLoaded += pageState.LoadedHandler;
			// Besides load and commit events, VersionUpdated also triggers a visibility pass.
			this.OwnerForm.SettingsHandler.VersionUpdated += pageState.LoadedHandler;
			this.OwnerForm.SettingsHandler.LoadingCompleted += pageState.LoadedHandler;
			// Called directly once so the page matches the current values without waiting for an
			// event.
			pageState.LoadedHandler.Invoke(this.OwnerForm, System.EventArgs.Empty);
		}
	}

	/// <summary>
	/// Makes a button act as a momentary control for one channel. Pressing queues command 4061 and
	/// turns the button red; releasing queues 4062 and restores a transparent background.
	/// </summary>
	private sealed class MouseHighlightHandler
	{
		/// <summary>
		/// Channel number passed as the command argument for both press and release.
		/// </summary>
		public int Channel;

		public AutoSizeButton Button;

		/// <summary>
		/// The owner form is reached through State.Host.Owner for both commands.
		/// </summary>
		public SettingsForm2.ConnectionHost State;

		internal void OnMouseDown(object e, System.Windows.Forms.MouseEventArgs p)
		{
			this.State.Host.Owner.QueueCommand(ECUSetting.ControllerId.MAINECU, 4061, this.Channel, null);
			this.Button.BackColor = System.Drawing.Color.Red;
		}

		internal void OnMouseUp(object e, System.Windows.Forms.MouseEventArgs p)
		{
			// Release mirrors press with 4062 and the same channel, so each press followed by a
			// release gives a matching pair of queued commands.
			this.State.Host.Owner.QueueCommand(ECUSetting.ControllerId.MAINECU, 4062, this.Channel, null);
			this.Button.BackColor = System.Drawing.Color.Transparent;
		}
	}

	private sealed partial class ConfigHost2
	{
		/// <summary>
		/// DataPanel that pages built by this host are laid out on, together with the owning form
		/// below.
		/// </summary>
		public DataPanel PageHost;

		public SettingsForm2 Owner;
	}
}
