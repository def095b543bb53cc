/*
 * Builds several settings pages and keeps them in step with stored settings. Each builder method
 * wraps a DataPanel in a SettingsLayout, adds groups, binds combo boxes, inputs and table displays
 * to entries looked up by key in the owning form's SettingsHandler, and stores the controls a
 * later refresh needs on a small state object. The method then subscribes one refresh delegate to
 * selection commits, setting loads or changes and the handler's LoadingCompleted event, and calls
 * it once so the page starts out matching the current values. Two further handlers react to
 * settings: one redoes the layout only when no load is in progress, the other toggles realtime
 * data items from a count setting.
 */
using System;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
	private sealed partial class ChannelContext4
	{
		/// <summary>
		/// Has the (sender, EventArgs) handler shape, so it can be attached to an event; neither
		/// argument is read. The page is built in one pass: a mode combo and a table, then four
		/// groups of seven bound inputs, with scale, range and limit controls between the second
		/// and third groups.
		/// </summary>
		internal void BuildMainPage( object e, System.EventArgs p )
		{
			// The updater carries the layout and the three combo boxes to UpdateChannelRows. Every
			// field it needs must be set before the call at the end of this method, because that
			// call runs the handler right away.
			ChannelListUpdater updater = new ChannelListUpdater();
			updater.channels = this;
			// All groups and rows below go through this one layout, in the order the calls appear.
			updater.layout = new SettingsLayout(Context);
			updater.layout.AddGroup( StringLookup.GetString(-766327485), false, false );
			// Two-item combo with values 0 and 1. It is kept on the updater so that its commits
			// and its setting's load can trigger the row refresh.
			updater.modeSetting = new SettingComboBox2();
			updater.modeSetting.AddItem( StringLookup.GetString(-766273922), 0, (ParameterSlot)null );
			updater.modeSetting.AddItem( StringLookup.GetString(-766098867), 1, (ParameterSlot)null );
			updater.modeSetting.BindSetting( Host.SettingsHandler[StringLookup.GetString(-766327452)] );
			updater.layout.CreateOneLineControl( updater.modeSetting, StringLookup.GetString(-766327534), string.Empty, 1 );
			// The display control is created against the same layout, then placed as a table row
			// with trailing argument 10.
			SettingsDisplayControl display = Host.CreateSettingBinding( StringLookup.GetString(-766327514), updater.layout );
			updater.layout.AddTableControl( display, StringLookup.GetString(-766327331), StringLookup.GetString(-766087857), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 10 );
			// Uses the same two label strings as the table row above. Its trailing argument is 11,
			// one more than the table's 10.
			EcuSettingInput headerInput = new EcuSettingInput();
			headerInput.Bind( Host.SettingsHandler[StringLookup.GetString(-766327300)] );
			updater.layout.CreateOneLineControl( headerInput, StringLookup.GetString(-766327331), StringLookup.GetString(-766087857), 11 );
			// First group: seven inputs, each bound to its own key. The trailing arguments run 1
			// to 7, and every row shares the same second label string.
			updater.layout.AddGroup( StringLookup.GetString(-766327398), false, false );
			EcuSettingInput firstGroupInput1 = new EcuSettingInput();
			firstGroupInput1.Bind( Host.SettingsHandler[StringLookup.GetString(-766327226)] );
			updater.layout.CreateOneLineControl( firstGroupInput1, StringLookup.GetString(-766327199), StringLookup.GetString(-766087857), 1 );
			EcuSettingInput firstGroupInput2 = new EcuSettingInput();
			firstGroupInput2.Bind( Host.SettingsHandler[StringLookup.GetString(-766327288)] );
			updater.layout.CreateOneLineControl( firstGroupInput2, StringLookup.GetString(-766327277), StringLookup.GetString(-766087857), 2 );
			EcuSettingInput firstGroupInput3 = new EcuSettingInput();
			firstGroupInput3.Bind( Host.SettingsHandler[StringLookup.GetString(-766327238)] );
			updater.layout.CreateOneLineControl( firstGroupInput3, StringLookup.GetString(-766327099), StringLookup.GetString(-766087857), 3 );
			EcuSettingInput firstGroupInput4 = new EcuSettingInput();
			firstGroupInput4.Bind( Host.SettingsHandler[StringLookup.GetString(-766327060)] );
			updater.layout.CreateOneLineControl( firstGroupInput4, StringLookup.GetString(-766327049), StringLookup.GetString(-766087857), 4 );
			EcuSettingInput firstGroupInput5 = new EcuSettingInput();
			firstGroupInput5.Bind( Host.SettingsHandler[StringLookup.GetString(-766327138)] );
			updater.layout.CreateOneLineControl( firstGroupInput5, StringLookup.GetString(-766327111), StringLookup.GetString(-766087857), 5 );
			EcuSettingInput firstGroupInput6 = new EcuSettingInput();
			firstGroupInput6.Bind( Host.SettingsHandler[StringLookup.GetString(-766326976)] );
			updater.layout.CreateOneLineControl( firstGroupInput6, StringLookup.GetString(-766326933), StringLookup.GetString(-766087857), 6 );
			EcuSettingInput firstGroupInput7 = new EcuSettingInput();
			firstGroupInput7.Bind( Host.SettingsHandler[StringLookup.GetString(-766326926)] );
			updater.layout.CreateOneLineControl( firstGroupInput7, StringLookup.GetString(-766327011), StringLookup.GetString(-766087857), 7 );
			// Second group repeats the pattern with different keys and labels. The trailing
			// arguments again run 1 to 7.
			updater.layout.AddGroup( StringLookup.GetString(-766327004), false, false );
			EcuSettingInput secondGroupInput1 = new EcuSettingInput();
			secondGroupInput1.Bind( Host.SettingsHandler[StringLookup.GetString(-766326797)] );
			updater.layout.CreateOneLineControl( secondGroupInput1, StringLookup.GetString(-766326881), StringLookup.GetString(-766087857), 1 );
			EcuSettingInput secondGroupInput2 = new EcuSettingInput();
			secondGroupInput2.Bind( Host.SettingsHandler[StringLookup.GetString(-766326876)] );
			updater.layout.CreateOneLineControl( secondGroupInput2, StringLookup.GetString(-766326720), StringLookup.GetString(-766087857), 2 );
			EcuSettingInput secondGroupInput3 = new EcuSettingInput();
			secondGroupInput3.Bind( Host.SettingsHandler[StringLookup.GetString(-766326699)] );
			updater.layout.CreateOneLineControl( secondGroupInput3, StringLookup.GetString(-766326671), StringLookup.GetString(-766087857), 3 );
			EcuSettingInput secondGroupInput4 = new EcuSettingInput();
			secondGroupInput4.Bind( Host.SettingsHandler[StringLookup.GetString(-766326778)] );
			updater.layout.CreateOneLineControl( secondGroupInput4, StringLookup.GetString(-766326750), StringLookup.GetString(-766087857), 4 );
			EcuSettingInput secondGroupInput5 = new EcuSettingInput();
			secondGroupInput5.Bind( Host.SettingsHandler[StringLookup.GetString(-766326729)] );
			updater.layout.CreateOneLineControl( secondGroupInput5, StringLookup.GetString(-766326573), StringLookup.GetString(-766087857), 5 );
			EcuSettingInput secondGroupInput6 = new EcuSettingInput();
			secondGroupInput6.Bind( Host.SettingsHandler[StringLookup.GetString(-766326536)] );
			updater.layout.CreateOneLineControl( secondGroupInput6, StringLookup.GetString(-766326652), StringLookup.GetString(-766087857), 6 );
			EcuSettingInput secondGroupInput7 = new EcuSettingInput();
			secondGroupInput7.Bind( Host.SettingsHandler[StringLookup.GetString(-766326615)] );
			updater.layout.CreateOneLineControl( secondGroupInput7, StringLookup.GetString(-766326603), StringLookup.GetString(-766087857), 7 );
			// The title string of this group is also used as the label of the scale combo added
			// under it.
			updater.layout.AddGroup( StringLookup.GetString(-766326438), false, false );
			// Three-item scale combo (values 0, 1, 2). Its first item uses the same text as the
			// range combo's first item.
			updater.scaleSetting = new SettingComboBox2();
			updater.scaleSetting.AddItem( StringLookup.GetString(-766160180), 0, (ParameterSlot)null );
			updater.scaleSetting.AddItem( StringLookup.GetString(-766326419), 1, (ParameterSlot)null );
			updater.scaleSetting.AddItem( StringLookup.GetString(-766326518), 2, (ParameterSlot)null );
			updater.scaleSetting.BindSetting( Host.SettingsHandler[StringLookup.GetString(-766326470)] );
			updater.layout.CreateOneLineControl( updater.scaleSetting, StringLookup.GetString(-766326438), string.Empty, 1 );
			// Range combo, also with values 0, 1, 2. It is stored on the updater because its
			// commits and loads also trigger the refresh.
			updater.rangeSetting = new SettingComboBox2();
			updater.rangeSetting.AddItem( StringLookup.GetString(-766160180), 0, (ParameterSlot)null );
			updater.rangeSetting.AddItem( StringLookup.GetString(-766299448), 1, (ParameterSlot)null );
			updater.rangeSetting.AddItem( StringLookup.GetString(-766326309), 2, (ParameterSlot)null );
			updater.rangeSetting.BindSetting( Host.SettingsHandler[StringLookup.GetString(-766326285)] );
			updater.layout.CreateOneLineControl( updater.rangeSetting, StringLookup.GetString(-766326356), string.Empty, 1 );
			// A single input with trailing argument 120, unlike the small per-group sequences
			// around it.
			EcuSettingInput limitInput = new EcuSettingInput();
			limitInput.Bind( Host.SettingsHandler[StringLookup.GetString(-766326197)] );
			updater.layout.CreateOneLineControl( limitInput, StringLookup.GetString(-766326174), StringLookup.GetString(-766087857), 120 );
			// Third group: its rows pass a different second label string from the other groups,
			// and their trailing arguments run 101 to 107.
			updater.layout.AddGroup( StringLookup.GetString(-766326272), false, false );
			EcuSettingInput thirdGroupInput1 = new EcuSettingInput();
			thirdGroupInput1.Bind( Host.SettingsHandler[StringLookup.GetString(-766326230)] );
			updater.layout.CreateOneLineControl( thirdGroupInput1, StringLookup.GetString(-766326068), StringLookup.GetString(-766088011), 101 );
			EcuSettingInput thirdGroupInput2 = new EcuSettingInput();
			thirdGroupInput2.Bind( Host.SettingsHandler[StringLookup.GetString(-766326058)] );
			updater.layout.CreateOneLineControl( thirdGroupInput2, StringLookup.GetString(-766326136), StringLookup.GetString(-766088011), 102 );
			EcuSettingInput thirdGroupInput3 = new EcuSettingInput();
			thirdGroupInput3.Bind( Host.SettingsHandler[StringLookup.GetString(-766326115)] );
			updater.layout.CreateOneLineControl( thirdGroupInput3, StringLookup.GetString(-766326081), StringLookup.GetString(-766088011), 103 );
			EcuSettingInput thirdGroupInput4 = new EcuSettingInput();
			thirdGroupInput4.Bind( Host.SettingsHandler[StringLookup.GetString(-766325948)] );
			updater.layout.CreateOneLineControl( thirdGroupInput4, StringLookup.GetString(-766325914), StringLookup.GetString(-766088011), 104 );
			EcuSettingInput thirdGroupInput5 = new EcuSettingInput();
			thirdGroupInput5.Bind( Host.SettingsHandler[StringLookup.GetString(-766326005)] );
			updater.layout.CreateOneLineControl( thirdGroupInput5, StringLookup.GetString(-766325971), StringLookup.GetString(-766088011), 105 );
			EcuSettingInput thirdGroupInput6 = new EcuSettingInput();
			thirdGroupInput6.Bind( Host.SettingsHandler[StringLookup.GetString(-766325966)] );
			updater.layout.CreateOneLineControl( thirdGroupInput6, StringLookup.GetString(-766325804), StringLookup.GetString(-766088011), 106 );
			EcuSettingInput thirdGroupInput7 = new EcuSettingInput();
			thirdGroupInput7.Bind( Host.SettingsHandler[StringLookup.GetString(-766325767)] );
			updater.layout.CreateOneLineControl( thirdGroupInput7, StringLookup.GetString(-766325861), StringLookup.GetString(-766088011), 107 );
			// Fourth group goes back to the shared second label string. Its trailing arguments
			// also run 101 to 107.
			updater.layout.AddGroup( StringLookup.GetString(-766325856), false, false );
			EcuSettingInput fourthGroupInput1 = new EcuSettingInput();
			fourthGroupInput1.Bind( Host.SettingsHandler[StringLookup.GetString(-766325690)] );
			updater.layout.CreateOneLineControl( fourthGroupInput1, StringLookup.GetString(-766325639), StringLookup.GetString(-766087857), 101 );
			EcuSettingInput fourthGroupInput2 = new EcuSettingInput();
			fourthGroupInput2.Bind( Host.SettingsHandler[StringLookup.GetString(-766325733)] );
			updater.layout.CreateOneLineControl( fourthGroupInput2, StringLookup.GetString(-766325698), StringLookup.GetString(-766087857), 102 );
			EcuSettingInput fourthGroupInput3 = new EcuSettingInput();
			fourthGroupInput3.Bind( Host.SettingsHandler[StringLookup.GetString(-766325541)] );
			updater.layout.CreateOneLineControl( fourthGroupInput3, StringLookup.GetString(-766325506), StringLookup.GetString(-766087857), 103 );
			EcuSettingInput fourthGroupInput4 = new EcuSettingInput();
			fourthGroupInput4.Bind( Host.SettingsHandler[StringLookup.GetString(-766325605)] );
			updater.layout.CreateOneLineControl( fourthGroupInput4, StringLookup.GetString(-766325570), StringLookup.GetString(-766087857), 104 );
			EcuSettingInput fourthGroupInput5 = new EcuSettingInput();
			fourthGroupInput5.Bind( Host.SettingsHandler[StringLookup.GetString(-766325413)] );
			updater.layout.CreateOneLineControl( fourthGroupInput5, StringLookup.GetString(-766325378), StringLookup.GetString(-766087857), 105 );
			EcuSettingInput fourthGroupInput6 = new EcuSettingInput();
			fourthGroupInput6.Bind( Host.SettingsHandler[StringLookup.GetString(-766325477)] );
			updater.layout.CreateOneLineControl( fourthGroupInput6, StringLookup.GetString(-766325442), StringLookup.GetString(-766087857), 106 );
			EcuSettingInput fourthGroupInput7 = new EcuSettingInput();
			fourthGroupInput7.Bind( Host.SettingsHandler[StringLookup.GetString(-766325285)] );
			updater.layout.CreateOneLineControl( fourthGroupInput7, StringLookup.GetString(-766325250), StringLookup.GetString(-766087857), 107 );
			// One delegate instance is reused for every subscription, so commits of all three
			// combos, loads of their settings, changes of three other keyed settings and the end
			// of a full load all run the same refresh.
			EventHandler value = updater.UpdateChannelRows;
			updater.modeSetting.AddSelectionCommitted( value );
			updater.modeSetting.GetSetting().SettingLoaded += value;
			Host.SettingsHandler[StringLookup.GetString(-766372840)].SettingChanged += value;
			Host.SettingsHandler[StringLookup.GetString(-766371378)].SettingChanged += value;
			Host.SettingsHandler[StringLookup.GetString(-766372469)].SettingChanged += value;
			Host.SettingsHandler.LoadingCompleted += value;
			updater.scaleSetting.AddSelectionCommitted( value );
			updater.scaleSetting.GetSetting().SettingLoaded += value;
			updater.rangeSetting.AddSelectionCommitted( value );
			updater.rangeSetting.GetSetting().SettingLoaded += value;
			// Runs the refresh once now, with Host as sender, so the rows match the current values
			// before any of the events above fires.
			value( Host, EventArgs.Empty );
		}
	}
	/// <summary>
	/// Builds and renames the page for one indexed item. Index is formatted into every key and
	/// title, so each instance reads and writes only its own settings.
	/// </summary>
	private sealed class ItemPageBuilder
	{
		public DataPanel Context;
		public SettingsForm2 Owner;
		public int Index;
		/// <summary>
		/// Handler-shaped. It gives the panel the label that Owner.BuildLabelSeriesA produces for
		/// this Index.
		/// </summary>
		internal void CommitItem( object e, System.EventArgs p )
		{
			Context.Rename( Owner.BuildLabelSeriesA(Index) );
		}
		/// <summary>
		/// Builds a group titled with the index, a bound name box, a five-item combo and a table,
		/// then wires OnSettingsChanged. For example, with Index 3 every key comes from
		/// string.Format(template, 3), so item 3 never touches item 4's settings.
		/// </summary>
		internal void BuildItemPage( object e, System.EventArgs p )
		{
			FuelSettingUpdater updater = new FuelSettingUpdater();
			updater.LoadState = this;
			updater.PageBuilder = new SettingsLayout(Context);
			// The same format string also supplies the table's title further down, so the group
			// and its table get the same index-specific title.
			updater.PageBuilder.AddGroup( string.Format( StringLookup.GetString(-766361614), Index ), false, false );
			SettingTextBox nameBox = new SettingTextBox();
			nameBox.BindSetting( Owner.SettingsHandler[string.Format( StringLookup.GetString(-766361699), Index )] );
			updater.PageBuilder.AddOneLineControl( nameBox, StringLookup.GetString(-766071907), string.Empty );
			// The values are added in the order 0, 111, 122, 112, 121, so the list order differs
			// from numeric order.
			updater.Editor = new SettingComboBox2();
			updater.Editor.AddItem( StringLookup.GetString(-766362986), 0, (ParameterSlot)null );
			updater.Editor.AddItem( StringLookup.GetString(-766362952), 111, (ParameterSlot)null );
			updater.Editor.AddItem( StringLookup.GetString(-766362821), 122, (ParameterSlot)null );
			updater.Editor.AddItem( StringLookup.GetString(-766362681), 112, (ParameterSlot)null );
			updater.Editor.AddItem( StringLookup.GetString(-766362519), 121, (ParameterSlot)null );
			updater.Editor.BindSetting( Owner.SettingsHandler[string.Format( StringLookup.GetString(-766361665), Index )] );
			updater.PageBuilder.CreateOneLineControl( updater.Editor, string.Format( StringLookup.GetString(-766377889), Index ), string.Empty, 10 );
			SettingsDisplayControl display = Owner.CreateSettingBinding( string.Format( StringLookup.GetString(-766377858), Index ), updater.PageBuilder );
			updater.PageBuilder.AddTableControl( display, string.Format( StringLookup.GetString(-766361614), Index ), StringLookup.GetString(-766362363), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 10 );
			// Unlike the other builders, this one subscribes to no SettingChanged event. It
			// refreshes on the combo's load, on its commits, and when the whole load completes,
			// and then runs once immediately.
			EventHandler onChanged = updater.OnSettingsChanged;
			updater.Editor.GetSetting().SettingLoaded += onChanged;
			updater.Editor.AddSelectionCommitted( onChanged );
			Owner.SettingsHandler.LoadingCompleted += onChanged;
			onChanged( Owner, EventArgs.Empty );
		}
	}
	/// <summary>
	/// Builds a page of per-column inputs and repeated table groups. Its mode combo and second
	/// combo go into a MonthTabState, which OnSettingsChanged later reads.
	/// </summary>
	private sealed class GridPageBuilder2
	{
		public DataPanel Context;
		public SettingsForm2 Owner;
		internal void BuildGridPage( object e, System.EventArgs p )
		{
			MonthTabState state = new MonthTabState();
			state.Owner = this;
			state.Writer = new SettingsLayout(Context);
			state.Writer.AddGroup( StringLookup.GetString(-766431049), false, false );
			state.ModeSetting = new SettingComboBox2();
			state.ModeSetting.AddItem( StringLookup.GetString(-766301270), 0, (ParameterSlot)null );
			state.ModeSetting.AddItem( StringLookup.GetString(-766430878), 1, (ParameterSlot)null );
			state.ModeSetting.AddItem( StringLookup.GetString(-766430963), 2, (ParameterSlot)null );
			state.ModeSetting.BindSetting( Owner.SettingsHandler[StringLookup.GetString(-766430958)] );
			state.Writer.AddOneLineControl( state.ModeSetting, StringLookup.GetString(-766430918), string.Empty );
			// This AddGroup overload takes an extra integer (1 here), unlike the three-argument
			// calls above.
			state.Writer.AddGroup( StringLookup.GetString(-766430758), 1, false, false );
			// row and column are declared outside their loops. column is used only by the first
			// loop, and row only by the third.
			int row;
			int column;
			// Twelve inputs. Each key is a prefix followed by the loop number, so column 5 binds
			// prefix+"5". The trailing argument 100 + column runs from 101 to 112.
			for (column = 1; column <= 12; column++)
			{
				EcuSettingInput input = new EcuSettingInput();
				input.Bind( Owner.SettingsHandler[StringLookup.GetString(-766430763) + column] );
				state.Writer.CreateOneLineControl( input, string.Concat( StringLookup.GetString(-766351726), column, StringLookup.GetString(-766417415) ), StringLookup.GetString(-766262326), 100 + column );
			}
			state.Writer.AddGroup( StringLookup.GetString(-766366425), 1, false, false );
			int num;
			// Second run of twelve, with a different key prefix, label suffix and second label
			// string. The trailing argument again runs from 101 to 112.
			for (num = 1; num <= 12; num++)
			{
				EcuSettingInput input = new EcuSettingInput();
				input.Bind( Owner.SettingsHandler[StringLookup.GetString(-766430724) + num] );
				state.Writer.CreateOneLineControl( input, string.Concat( StringLookup.GetString(-766351726), num, StringLookup.GetString(-766417445) ), StringLookup.GetString(-766430843), 100 + num );
			}
			// Twelve groups, each holding one table. The same number, 200 + row (201 to 212), is
			// passed to both AddGroup and AddTableControl, which pairs each table with its group.
			for (row = 1; row <= 12; row++)
			{
				state.Writer.AddGroup( StringLookup.GetString(-766376049) + row + StringLookup.GetString(-766375887), 200 + row, false, false );
				// Binding key is prefix + row + suffix. The suffix is shared with the eight
				// bindings in the final loop.
				SettingsDisplayControl display = Owner.CreateSettingBinding( StringLookup.GetString(-766430830) + row + StringLookup.GetString(-766353337), state.Writer );
				state.Writer.AddTableControl( display, StringLookup.GetString(-766430788), StringLookup.GetString(-766430629), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 200 + row );
			}
			state.Writer.AddGroup( StringLookup.GetString(-766430633), false, false );
			state.SecondSetting = new SettingComboBox2();
			// Reuses two texts from the mode combo, but with values 0 and 1. In the mode combo the
			// second text had value 2, so equal text does not mean equal value between the two
			// combos.
			state.SecondSetting.AddItem( StringLookup.GetString(-766301270), 0, (ParameterSlot)null );
			state.SecondSetting.AddItem( StringLookup.GetString(-766430963), 1, (ParameterSlot)null );
			state.SecondSetting.BindSetting( Owner.SettingsHandler[StringLookup.GetString(-766430691)] );
			state.Writer.AddOneLineControl( state.SecondSetting, StringLookup.GetString(-766430667), string.Empty );
			// Eight more table groups, numbered 301 to 308 in the same paired way.
			for (int add = 1; add <= 8; add++)
			{
				state.Writer.AddGroup( StringLookup.GetString(-766376049) + add + StringLookup.GetString(-766430506), 300 + add, false, false );
				SettingsDisplayControl display = Owner.CreateSettingBinding( StringLookup.GetString(-766430466) + add + StringLookup.GetString(-766353337), state.Writer );
				state.Writer.AddTableControl( display, StringLookup.GetString(-766430576), StringLookup.GetString(-766430544), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 300 + add );
			}
			// The mode combo's load is subscribed through the handler key it was bound to, while
			// the second combo's load goes through GetSetting. One further keyed setting triggers
			// on change, and the final call sets the initial state.
			EventHandler onChanged = state.OnSettingsChanged;
			Owner.SettingsHandler[StringLookup.GetString(-766430958)].SettingLoaded += onChanged;
			state.ModeSetting.AddSelectionCommitted( onChanged );
			Owner.SettingsHandler[StringLookup.GetString(-766095579)].SettingChanged += onChanged;
			state.SecondSetting.GetSetting().SettingLoaded += onChanged;
			state.SecondSetting.AddSelectionCommitted( onChanged );
			Owner.SettingsHandler.LoadingCompleted += onChanged;
			onChanged( Owner, EventArgs.Empty );
		}
	}
	/// <summary>
	/// Relayout handler that holds a layout plus the builder through which it reaches the owning
	/// form's settings handler.
	/// </summary>
	private sealed class GaugeContext
	{
		public SettingsLayout Panel;
		public GaugeBuilder Container;
		internal void RefreshWhenReady( object e, System.EventArgs p )
		{
			// While the handler reports IsLoading, the call returns without a relayout, so events
			// raised during a bulk load cost nothing. A call made once loading has finished does
			// the relayout.
			if (Container.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			Panel.Relayout();
		}
	}
	private sealed partial class ColumnAvailabilityUpdater
	{
		public SettingsForm2 Owner;
		public DataPanel Context;
		/// <summary>
		/// count is the stored setting plus one. For each index from 2 to 8, the letter is
		/// (char)(65 + index - 1), so index 2 gives 'B' and 8 gives 'H'. Three keyed items per
		/// letter get uuc(!(count &gt;= index)). Example: setting 2 gives count 3, so B and C get
		/// false and D through H get true. The letter 'A' is never touched.
		/// </summary>
		internal void UpdateColumnAvailability( object e, System.EventArgs p )
		{
			int count = Owner.SettingsHandler[StringLookup.GetString(-766340780)].ValueIntNoScaleNativeUnit + 1;
			for (int index = 2; index <= 8; index++)
			{
				bool flag = false;
				if (count >= index)
				{
					flag = true;
				}
				Owner.RealtimeData[StringLookup.GetString(-766340761) + ((char)(65 + (index - 1))).ToString()].uuc( !flag );
				Owner.RealtimeData[StringLookup.GetString(-766340747) + ((char)(65 + (index - 1))).ToString()].uuc( !flag );
				Owner.RealtimeData[StringLookup.GetString(-766340840) + ((char)(65 + (index - 1))).ToString()].uuc( !flag );
			}
			// Two more items get uuc(2 > count): true only when the setting is 0 (count 1). With
			// setting 2 they get false.
			Owner.RealtimeData[StringLookup.GetString(-766340807)].uuc( 2 > count );
			Owner.RealtimeData[StringLookup.GetString(-766340664)].uuc( 2 > count );
			// Queued once, after all 23 items have been updated, not after each one.
			Owner.RealtimeData.QueSendItemAvailabilityUpdateEvent();
		}
	}
}
