/*
 * Nested handler classes of SettingsForm2 that build settings pages when raised as events and
 * react to the user's later actions. Each builder wraps a panel in a SettingsLayout, adds group
 * headings and rows, binds each control to a named entry of Host.SettingsHandler, then subscribes
 * refresh delegates. BuildLayout and BuildSettingsPage keep the controls their refresh methods
 * need on a separate context object, wire those methods to load, commit and loading-completed
 * events, and call them once so the page matches values loaded earlier. The other classes carry
 * captured fields for tree navigation, result dialogs, per-item pages and panel relabelling, so
 * those fields must be set before their methods run.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class FormLoadHandler
    {
        /// <summary>
        /// Event-handler signature; neither argument is read. Builds the page top to bottom, so the
        /// order of AddGroup and Add/CreateOneLineControl calls is the order of rows on screen.
        /// </summary>
        internal void BuildLayout(object e, EventArgs p)
        {
            // The context object outlives this method: OnSettingLoaded is a method of it and reads
            // the Layout and the two combos stored on it below, so those must be filled in before
            // any event subscribed at the end can fire.
            FormLoadContext context = new FormLoadContext();
            // Host on the context is this handler, not the form; the form's settings are reached
            // through this handler's own Host.
            context.Host = this;
            context.Layout = new SettingsLayout(Store);
            // Each AddGroup opens a heading, and the rows added after it belong under it until the
            // next AddGroup call.
            context.Layout.AddGroup(StringLookup.GetString(-766257118), false, false);
            Label warningLabel = new Label
            {
                ForeColor = Color.Red,
                AutoSize = true,
                Text = StringLookup.GetString(-766256947)
            };
            // A red text row with empty caption and empty trailing text, so only the label's own
            // text shows.
            context.Layout.AddOneLineControl(warningLabel, String.Empty, String.Empty);
            context.Layout.AddGroup(StringLookup.GetString(-766266023), false, false);
            SettingComboBox2 modeCombo = new SettingComboBox2();
            // Items are stored as text plus integer value; the bound setting holds the integer,
            // and entries show in the order they are added.
            modeCombo.AddItem(StringLookup.GetString(-766266004), 0, (ParameterSlot)null);
            modeCombo.AddItem(StringLookup.GetString(-766266110), 1, (ParameterSlot)null);
            modeCombo.AddItem(StringLookup.GetString(-766266049), 2, (ParameterSlot)null);
            // The single-string indexer looks up one named setting; the control is bound after all
            // items exist, so the loaded value can match an item.
            modeCombo.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766265873)]);
            context.Layout.AddOneLineControl(modeCombo, StringLookup.GetString(-766271267), String.Empty);
            // Kept on the context rather than in a local because OnSettingLoaded needs it after
            // this method returns.
            context.SecondSetting = new SettingComboBox2();
            context.SecondSetting.AddItem(StringLookup.GetString(-766265866), 0, (ParameterSlot)null);
            context.SecondSetting.AddItem(StringLookup.GetString(-766265928), 1, (ParameterSlot)null);
            context.SecondSetting.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766265770)]);
            context.Layout.AddOneLineControl(context.SecondSetting, StringLookup.GetString(-766256680), String.Empty);
            // Five items with values 0 through 4 in order, so item position and stored value
            // coincide here.
            SettingComboBox2 typeCombo = new SettingComboBox2();
            typeCombo.AddItem(StringLookup.GetString(-766265731), 0, (ParameterSlot)null);
            typeCombo.AddItem(StringLookup.GetString(-766265819), 1, (ParameterSlot)null);
            typeCombo.AddItem(StringLookup.GetString(-766265627), 2, (ParameterSlot)null);
            typeCombo.AddItem(StringLookup.GetString(-766265693), 3, (ParameterSlot)null);
            typeCombo.AddItem(StringLookup.GetString(-766265475), 4, (ParameterSlot)null);
            typeCombo.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766265553)]);
            context.Layout.AddOneLineControl(typeCombo, StringLookup.GetString(-766265550), String.Empty);
            EcuSettingInput firstInput = new EcuSettingInput();
            firstInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766265383)]);
            // Rows made with CreateOneLineControl pass a trailing integer; the meaning is up to
            // the layout, and this row passes 90.
            context.Layout.CreateOneLineControl(firstInput, StringLookup.GetString(-766265372), String.Empty, 90);
            // A combo with a single item valued 0, bound like the others; a setting value with no
            // matching item is handled by the combo, not here.
            SettingComboBox2 singleCombo = new SettingComboBox2();
            singleCombo.AddItem(StringLookup.GetString(-766265441), 0, (ParameterSlot)null);
            singleCombo.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766265417)]);
            context.Layout.AddOneLineControl(singleCombo, StringLookup.GetString(-766265263), String.Empty);
            EcuSettingInput secondInput = new EcuSettingInput();
            secondInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766265224)]);
            // Third argument is non-empty here, giving this row trailing text after the control.
            context.Layout.AddOneLineControl(secondInput, StringLookup.GetString(-766265330), StringLookup.GetString(-766265288));
            context.Layout.AddGroup(StringLookup.GetString(-766265295), false, false);
            Label noteLabel = new Label
            {
                ForeColor = Color.Red,
                AutoSize = true,
                Text = StringLookup.GetString(-766265124)
            };
            context.Layout.AddOneLineControl(noteLabel, String.Empty, String.Empty);
            SettingComboBox2 sourceCombo = new SettingComboBox2();
            sourceCombo.AddItem(StringLookup.GetString(-766264958), 0, (ParameterSlot)null);
            sourceCombo.AddItem(StringLookup.GetString(-766264916), 1, (ParameterSlot)null);
            // Values jump from 1 to 4, so this combo offers 0, 1 and 4 only; 2 and 3 cannot be
            // picked here.
            sourceCombo.AddItem(StringLookup.GetString(-766264765), 4, (ParameterSlot)null);
            sourceCombo.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766264710)]);
            context.Layout.AddOneLineControl(sourceCombo, StringLookup.GetString(-766264830), StringLookup.GetString(-766264809));
            SettingComboBox2 switchCombo = new SettingComboBox2();
            switchCombo.AddItem(StringLookup.GetString(-766264610), 0, (ParameterSlot)null);
            switchCombo.AddItem(StringLookup.GetString(-766264580), 1, (ParameterSlot)null);
            switchCombo.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766264682)]);
            context.Layout.AddOneLineControl(switchCombo, StringLookup.GetString(-766264643), String.Empty);
            // Eleven items whose values 0 to 10 match their positions.
            SettingComboBox2 channelCombo = new SettingComboBox2();
            channelCombo.AddItem(StringLookup.GetString(-766256336), 0, (ParameterSlot)null);
            channelCombo.AddItem(StringLookup.GetString(-766256147), 1, (ParameterSlot)null);
            channelCombo.AddItem(StringLookup.GetString(-766256141), 2, (ParameterSlot)null);
            channelCombo.AddItem(StringLookup.GetString(-766256231), 3, (ParameterSlot)null);
            channelCombo.AddItem(StringLookup.GetString(-766256209), 4, (ParameterSlot)null);
            channelCombo.AddItem(StringLookup.GetString(-766256203), 5, (ParameterSlot)null);
            channelCombo.AddItem(StringLookup.GetString(-766256037), 6, (ParameterSlot)null);
            channelCombo.AddItem(StringLookup.GetString(-766256031), 7, (ParameterSlot)null);
            channelCombo.AddItem(StringLookup.GetString(-766256009), 8, (ParameterSlot)null);
            channelCombo.AddItem(StringLookup.GetString(-766256099), 9, (ParameterSlot)null);
            channelCombo.AddItem(StringLookup.GetString(-766256093), 10, (ParameterSlot)null);
            channelCombo.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766264509)]);
            context.Layout.AddOneLineControl(channelCombo, StringLookup.GetString(-766255806), StringLookup.GetString(-766264472));
            context.Layout.AddGroup(StringLookup.GetString(-766264460), false, false);
            // Stored on the context, like SecondSetting, because OnSettingLoaded reads it later;
            // it is one of the two combos whose events drive that handler.
            context.FirstSetting = new SettingComboBox2();
            // The same two item texts with values 0 and 1 are reused for the enable combo further
            // down.
            context.FirstSetting.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
            context.FirstSetting.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
            context.FirstSetting.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766264551)]);
            context.Layout.AddOneLineControl(context.FirstSetting, StringLookup.GetString(-766264542), StringLookup.GetString(-766264369));
            EcuSettingInput lowInput = new EcuSettingInput();
            lowInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766264446)]);
            // Low and high inputs share the same trailing text id and the trailing integer 100.
            context.Layout.CreateOneLineControl(lowInput, StringLookup.GetString(-766264412), StringLookup.GetString(-766000775), 100);
            EcuSettingInput highInput = new EcuSettingInput();
            highInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766264254)]);
            context.Layout.CreateOneLineControl(highInput, StringLookup.GetString(-766264196), StringLookup.GetString(-766000775), 100);
            context.Layout.AddGroup(StringLookup.GetString(-766264302), false, false);
            // The four inputs in this group share one trailing text id and the trailing integer
            // 90.
            EcuSettingInput firstTimeInput = new EcuSettingInput();
            firstTimeInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766264283)]);
            context.Layout.CreateOneLineControl(firstTimeInput, StringLookup.GetString(-766264111), StringLookup.GetString(-766000232), 90);
            EcuSettingInput secondTimeInput = new EcuSettingInput();
            secondTimeInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766264181)]);
            context.Layout.CreateOneLineControl(secondTimeInput, StringLookup.GetString(-766264134), StringLookup.GetString(-766000232), 90);
            EcuSettingInput thirdTimeInput = new EcuSettingInput();
            thirdTimeInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766263977)]);
            context.Layout.CreateOneLineControl(thirdTimeInput, StringLookup.GetString(-766264060), StringLookup.GetString(-766000232), 90);
            EcuSettingInput fourthTimeInput = new EcuSettingInput();
            fourthTimeInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766264001)]);
            context.Layout.CreateOneLineControl(fourthTimeInput, StringLookup.GetString(-766263852), StringLookup.GetString(-766000232), 90);
            context.Layout.AddGroup(StringLookup.GetString(-766255745), false, false);
            SettingComboBox2 enableCombo = new SettingComboBox2();
            enableCombo.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
            enableCombo.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
            enableCombo.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766263819)]);
            context.Layout.AddOneLineControl(enableCombo, StringLookup.GetString(-766255628), StringLookup.GetString(-766263906));
            // A transparent, auto-sized button placed as its own row with an empty caption.
            AutoSizeButton resetButton = new AutoSizeButton
            {
                Visible = true,
                BackColor = Color.Transparent,
                Text = StringLookup.GetString(-766263723),
                AutoSize = true
            };
            context.Layout.AddOneLineControl(resetButton, String.Empty, StringLookup.GetString(-766267054));
            // Clicking only queues the reset command; no setting value from this page is read or
            // written.
            resetButton.Click += new EventHandler(this.ResetEcu);
            // One delegate instance serves every subscription below, so the same OnSettingLoaded
            // runs whichever source fires.
            EventHandler settingLoaded = new EventHandler(context.OnSettingLoaded);
            // Hooks both the setting's load event and the combo's committed selection, so the
            // handler runs when a value arrives from the device and when the user picks one.
            context.FirstSetting.GetSetting().SettingLoaded += settingLoaded;
            context.FirstSetting.AddSelectionCommitted(settingLoaded);
            context.SecondSetting.GetSetting().SettingLoaded += settingLoaded;
            context.SecondSetting.AddSelectionCommitted(settingLoaded);
            // Also runs after the whole settings load finishes, covering values that arrived
            // before the per-setting hooks were attached.
            Host.SettingsHandler.LoadingCompleted += settingLoaded;
            // Called once now with Host as sender so the page's dependent state is set right away
            // instead of waiting for the first event.
            settingLoaded.Invoke(Host, EventArgs.Empty);
        }

        /// <summary>
        /// Event-handler signature; neither argument is read.
        /// </summary>
        internal void ResetEcu(object e, EventArgs p)
        {
            // Sends the fixed command number 5300 to the MAINECU controller with both following
            // integers at zero and a null last argument; nothing from the form's inputs is
            // included.
            Host.QueueCommandWithMask(FenleLin.ECUCom.ECUSetting.ControllerId.MAINECU, 5300, 0, 0, null);
        }
    }

    /// <summary>
    /// Captures a tree node and an owner so a later event can select that node in the navigation
    /// tree.
    /// </summary>
    private sealed class TreeSelectionHandler
    {
        /// <summary>
        /// Node to select; when null, SelectTreeNode does nothing.
        /// </summary>
        public TreeNode Node;
        /// <summary>
        /// Reached through Owner.Context.Owner to find the form holding navigationTree, so each
        /// link must be non-null when SelectTreeNode runs.
        /// </summary>
        public SettingsForm2.SettingNameFilter Owner;
        internal void SelectTreeNode(object e, EventArgs p)
        {
            TreeSelectionHandler handler = this;
            // A null node leaves the current tree selection unchanged.
            if (handler.Node != null)
            {
                // Setting SelectedNode on a WinForms TreeView changes the selection and raises the
                // tree's selection events.
                handler.Owner.Context.Owner.navigationTree.SelectedNode = handler.Node;
            }
        }
    }

    /// <summary>
    /// Carries a status code and owning form so the result dialog can be shown later from a
    /// callback.
    /// </summary>
    private sealed class ErrorMessageHandler
    {
        /// <summary>
        /// Zero selects the success dialog; any other value, negative included, selects the error
        /// dialog.
        /// </summary>
        public int Status;
        public SettingsForm2 Host;
        /// <summary>
        /// Shows exactly one modal message box owned by Host, choosing text and icon from Status.
        /// </summary>
        internal void ShowResult()
        {
            ErrorMessageHandler handler = this;
            if (handler.Status == 0)
            {
                // Asterisk is the information icon; the early return keeps the error dialog from
                // also showing.
                MessageBox.Show(handler.Host, StringLookup.GetString(-766384775), StringLookup.GetString(-766384895), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // Reached for every non-zero Status; Hand is the error icon.
            MessageBox.Show(handler.Host, StringLookup.GetString(-766384867), StringLookup.GetString(-765994915), MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
    }

    /// <summary>
    /// Carries a panel, the form, an item index and a target controller so the per-item page and
    /// its label can be built from event handlers.
    /// </summary>
    private sealed class PdmLabelContext
    {
        public DataPanel Settings;
        public SettingsForm2 Host;
        /// <summary>
        /// Appended in decimal to the group title and to every setting key, so Index 3 gives keys
        /// of the form prefix + "3" + suffix.
        /// </summary>
        public int Index;
        /// <summary>
        /// Passed as the second argument of each setting lookup, so the same keys resolve against
        /// this controller.
        /// </summary>
        public FenleLin.ECUCom.ECUSetting.ControllerId Target;
        /// <summary>
        /// Reads the fields at call time, so changing Index or Target before the event fires
        /// changes which label is produced.
        /// </summary>
        internal void ApplyValue(object e, EventArgs p)
        {
            PdmLabelContext context = this;
            DataPanel panel = context.Settings;
            SettingsForm2 host = context.Host;
            int index = context.Index;
            FenleLin.ECUCom.ECUSetting.ControllerId target = context.Target;
            // The label text comes from the form's BuildLabelWithValue for this index and target;
            // the panel is renamed with it.
            panel.Rename(host.BuildLabelWithValue(index, target));
        }

        /// <summary>
        /// Builds one item page on Settings; neither argument is read.
        /// </summary>
        internal void BuildItemPanel(object e, EventArgs p)
        {
            // A fresh layout over the captured panel, independent of the form-level layouts built
            // elsewhere.
            SettingsLayout layout = new SettingsLayout(Settings);
            // Heading is a fixed text followed by the index, e.g. Index 2 yields that text with
            // "2" appended.
            layout.AddGroup(StringLookup.GetString(-766369669) + Index.ToString(), false, false);
            SettingTextBox nameBox = new SettingTextBox();
            // Key is prefix + index + suffix, looked up for Target; each row below uses the same
            // prefix and index with its own suffix.
            nameBox.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766369465) + Index.ToString() + StringLookup.GetString(-766299592), Target]);
            layout.AddOneLineControl(nameBox, StringLookup.GetString(-766071907), string.Empty);
            SettingComboBox2 modeCombo = new SettingComboBox2();
            modeCombo.AddItem(StringLookup.GetString(-766369768), 0, (ParameterSlot)null);
            modeCombo.AddItem(StringLookup.GetString(-766369746), 1, (ParameterSlot)null);
            modeCombo.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766369465) + Index.ToString() + StringLookup.GetString(-766369740), Target]);
            layout.AddOneLineControl(modeCombo, StringLookup.GetString(-766369600), string.Empty);
            SettingComboBox2 enableCombo = new SettingComboBox2();
            // The 0 item uses a different text id than the 0/1 toggles elsewhere, while the 1 item
            // reuses the shared one.
            enableCombo.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            enableCombo.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
            enableCombo.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766369465) + Index.ToString() + StringLookup.GetString(-766369581), Target]);
            layout.AddOneLineControl(enableCombo, StringLookup.GetString(-766369553), string.Empty);
            EcuSettingInput firstInput = new EcuSettingInput();
            firstInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766369465) + Index.ToString() + StringLookup.GetString(-766369653), Target]);
            // Both numeric inputs pass trailing integer 1.
            layout.CreateOneLineControl(firstInput, StringLookup.GetString(-766369639), string.Empty, 1);
            EcuSettingInput secondInput = new EcuSettingInput();
            secondInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766369465) + Index.ToString() + StringLookup.GetString(-766369623), Target]);
            layout.CreateOneLineControl(secondInput, StringLookup.GetString(-766369625), string.Empty, 1);
            // Called once after all five rows are added.
            layout.Relayout();
        }
    }

    /// <summary>
    /// Holds the panel and form for the main ECU settings page; BuildSettingsPage builds that page
    /// when raised as an event.
    /// </summary>
    private sealed class EcuDataHolder
    {
        public DataPanel Settings;
        public SettingsForm2 Host;
        /// <summary>
        /// Builds the page row by row, storing every selector whose value affects other rows on a
        /// FieldVisibilityHandler, then subscribes that handler's methods and calls two of them
        /// once.
        /// </summary>
        internal void BuildSettingsPage(object e, EventArgs p)
        {
            // The handler outlives this method: UpdateFieldVisibility, RefreshChannelList and
            // LoadSelectedPreset run later and can only reach controls stored on it, so locals
            // such as activeCombo are out of their reach.
            FieldVisibilityHandler handler = new FieldVisibilityHandler();
            // Back reference from the handler to this holder, giving its methods access to
            // Settings and Host.
            handler.EcuData = this;
            handler.ParameterList = new SettingsLayout(Settings);
            handler.ParameterList.AddGroup(StringLookup.GetString(-766421554), false, false);
            SettingComboBox2 activeCombo = new SettingComboBox2();
            activeCombo.AddItem(StringLookup.GetString(-766421532), 0, (ParameterSlot)null);
            activeCombo.AddItem(StringLookup.GetString(-766421507), 1, (ParameterSlot)null);
            activeCombo.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766085610)]);
            handler.ParameterList.AddOneLineControl(activeCombo, StringLookup.GetString(-766421626), string.Empty);
            // Stored on the handler because RefreshChannelList is subscribed to its commit and
            // load events below.
            handler.PrimarySelector = new SettingComboBox2();
            // The first item listed has value 255, and the rest follow in the order 0, 1, 7, 8, 2,
            // 6, 3, 4, 5, so list position does not match stored value.
            handler.PrimarySelector.AddItem(StringLookup.GetString(-766421600), 255, (ParameterSlot)null);
            handler.PrimarySelector.AddItem(StringLookup.GetString(-766421426), 0, (ParameterSlot)null);
            handler.PrimarySelector.AddItem(StringLookup.GetString(-766421418), 1, (ParameterSlot)null);
            handler.PrimarySelector.AddItem(StringLookup.GetString(-766421401), 7, (ParameterSlot)null);
            handler.PrimarySelector.AddItem(StringLookup.GetString(-766421496), 8, (ParameterSlot)null);
            handler.PrimarySelector.AddItem(StringLookup.GetString(-766421479), 2, (ParameterSlot)null);
            handler.PrimarySelector.AddItem(StringLookup.GetString(-766421446), 6, (ParameterSlot)null);
            handler.PrimarySelector.AddItem(StringLookup.GetString(-766421294), 3, (ParameterSlot)null);
            handler.PrimarySelector.AddItem(StringLookup.GetString(-766421256), 4, (ParameterSlot)null);
            handler.PrimarySelector.AddItem(StringLookup.GetString(-766421349), 5, (ParameterSlot)null);
            handler.PrimarySelector.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766421174)]);
            handler.ParameterList.AddOneLineControl(handler.PrimarySelector, StringLookup.GetString(-766421153), string.Empty);
            SettingComboBox2 firstToggle = new SettingComboBox2();
            firstToggle.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
            firstToggle.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
            firstToggle.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766421146)]);
            handler.ParameterList.AddOneLineControl(firstToggle, StringLookup.GetString(-766421236), string.Empty);
            SettingComboBox2 levelCombo = new SettingComboBox2();
            levelCombo.AddItem(StringLookup.GetString(-766013167), 0, (ParameterSlot)null);
            // The two values offered are 0 and 170; other stored values have no matching item.
            levelCombo.AddItem(StringLookup.GetString(-766421230), 170, (ParameterSlot)null);
            levelCombo.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766421051)]);
            handler.ParameterList.AddOneLineControl(levelCombo, StringLookup.GetString(-766421019), string.Empty);
            SettingComboBox2 secondToggle = new SettingComboBox2();
            secondToggle.AddItem(StringLookup.GetString(-766301270), 0, (ParameterSlot)null);
            secondToggle.AddItem(StringLookup.GetString(-766300574), 1, (ParameterSlot)null);
            secondToggle.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766123069)]);
            handler.ParameterList.AddOneLineControl(secondToggle, StringLookup.GetString(-766421110), string.Empty);
            handler.ParameterList.AddGroup(StringLookup.GetString(-766421103), false, false);
            // Values are added in a non-sorted order (147, 90, 97, 102, 141, 64, 1, 3, 2), so list
            // position tells nothing about value.
            handler.SelectorR = new SettingComboBox2();
            handler.SelectorR.AddItem(StringLookup.GetString(-766421087), 147, (ParameterSlot)null);
            handler.SelectorR.AddItem(StringLookup.GetString(-766421065), 90, (ParameterSlot)null);
            handler.SelectorR.AddItem(StringLookup.GetString(-766420904), 97, (ParameterSlot)null);
            handler.SelectorR.AddItem(StringLookup.GetString(-766420888), 102, (ParameterSlot)null);
            handler.SelectorR.AddItem(StringLookup.GetString(-766420871), 141, (ParameterSlot)null);
            handler.SelectorR.AddItem(StringLookup.GetString(-766420982), 64, (ParameterSlot)null);
            handler.SelectorR.AddItem(StringLookup.GetString(-766420961), 1, (ParameterSlot)null);
            handler.SelectorR.AddItem(StringLookup.GetString(-766420773), 3, (ParameterSlot)null);
            handler.SelectorR.AddItem(StringLookup.GetString(-766420857), 2, (ParameterSlot)null);
            handler.SelectorR.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766420820)]);
            handler.ParameterList.AddOneLineControl(handler.SelectorR, StringLookup.GetString(-766420815), string.Empty);
            // CreateSettingBinding builds a table control for the named setting against this
            // layout.
            SettingsDisplayControl firstTable = Host.CreateSettingBinding(StringLookup.GetString(-766420665), handler.ParameterList);
            // Reuses the caption of the selector row above and passes trailing integer 900; the
            // last two text ids recur on every table built through CreateSettingBinding.
            handler.ParameterList.AddTableControl(firstTable, StringLookup.GetString(-766420815), StringLookup.GetString(-766420635), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 900);
            handler.SelectorS = new SettingComboBox2();
            handler.SelectorS.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            handler.SelectorS.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            handler.SelectorS.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766420623)]);
            // Trailing integer 901 sits between the two tables around it, which pass 900 and 902.
            handler.ParameterList.CreateOneLineControl(handler.SelectorS, StringLookup.GetString(-766420717), string.Empty, 901);
            SettingsDisplayControl secondTable = Host.CreateSettingBinding(StringLookup.GetString(-766420676), handler.ParameterList);
            handler.ParameterList.AddTableControl(secondTable, StringLookup.GetString(-766420515), StringLookup.GetString(-766420512), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 902);
            handler.ParameterList.AddGroup(StringLookup.GetString(-766420484), false, false);
            Label infoLabel = new Label
            {
                ForeColor = Color.White,
                AutoSize = true,
                Text = StringLookup.GetString(-766420547)
            };
            handler.ParameterList.CreateOneLineControl(infoLabel, string.Empty, string.Empty, 55);
            handler.ParameterList.AddGroup(StringLookup.GetString(-766420336), false, false);
            // Starts with a single item valued 0 before more are added from PresetStore.
            handler.EngineTypeSelector = new SettingComboBox2();
            handler.EngineTypeSelector.AddItem(StringLookup.GetString(-766310908), 0, (ParameterSlot)null);
            // Passed by reference, so FillComboBox may add to or replace the combo held in the
            // field; binding and placement come after so they act on whatever instance the field
            // then holds.
            Host.PresetStore.FillComboBox(ref handler.EngineTypeSelector, StringLookup.GetString(-766190340));
            handler.EngineTypeSelector.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766420296)]);
            handler.ParameterList.AddOneLineControl(handler.EngineTypeSelector, StringLookup.GetString(-766211093), string.Empty);
            // Starts with empty text; kept on the handler object whose methods are subscribed
            // below, instead of in a local.
            handler.StatusLabel = new Label
            {
                Text = string.Empty,
                ForeColor = Color.OrangeRed,
                Width = 500
            };
            // Attaches the label to the engine-type row rather than adding it as a row of its own.
            handler.ParameterList.SetDescriptionControl(handler.EngineTypeSelector, handler.StatusLabel);
            handler.SelectorL = new SettingComboBox2();
            handler.SelectorL.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            handler.SelectorL.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            handler.SelectorL.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766206381)]);
            // SelectorL is bound to the same key whose SettingLoaded event is hooked below, so
            // visibility updates both on the user's pick and on a device load.
            handler.ParameterList.CreateOneLineControl(handler.SelectorL, StringLookup.GetString(-766420158), string.Empty, 61);
            EcuSettingInput firstInput = new EcuSettingInput();
            firstInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766420118)]);
            // The three inputs pass 62, 63, 62 as trailing integers, so the first and third share
            // a value.
            handler.ParameterList.CreateOneLineControl(firstInput, StringLookup.GetString(-766420216), StringLookup.GetString(-766201552), 62);
            EcuSettingInput secondInput = new EcuSettingInput();
            secondInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766420197)]);
            handler.ParameterList.CreateOneLineControl(secondInput, StringLookup.GetString(-766420170), StringLookup.GetString(-766000232), 63);
            EcuSettingInput thirdInput = new EcuSettingInput();
            thirdInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766420016)]);
            handler.ParameterList.CreateOneLineControl(thirdInput, StringLookup.GetString(-766419970), StringLookup.GetString(-766201552), 62);
            // Both range combos offer values 1 to 3 only; 0 has no item.
            SettingComboBox2 firstRangeCombo = new SettingComboBox2();
            firstRangeCombo.AddItem(StringLookup.GetString(-766420095), 1, (ParameterSlot)null);
            firstRangeCombo.AddItem(StringLookup.GetString(-766420051), 2, (ParameterSlot)null);
            firstRangeCombo.AddItem(StringLookup.GetString(-766419894), 3, (ParameterSlot)null);
            firstRangeCombo.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766419881)]);
            handler.ParameterList.AddOneLineControl(firstRangeCombo, StringLookup.GetString(-766419957), StringLookup.GetString(-766419946));
            SettingComboBox2 secondRangeCombo = new SettingComboBox2();
            secondRangeCombo.AddItem(StringLookup.GetString(-766419751), 1, (ParameterSlot)null);
            secondRangeCombo.AddItem(StringLookup.GetString(-766419737), 2, (ParameterSlot)null);
            secondRangeCombo.AddItem(StringLookup.GetString(-766419834), 3, (ParameterSlot)null);
            secondRangeCombo.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766419803)]);
            handler.ParameterList.AddOneLineControl(secondRangeCombo, StringLookup.GetString(-766419621), StringLookup.GetString(-766419592));
            handler.ParameterList.AddGroup(StringLookup.GetString(-766419671), false, false);
            handler.SelectorN = new SettingComboBox2();
            handler.SelectorN.AddItem(StringLookup.GetString(-766419658), 0, (ParameterSlot)null);
            handler.SelectorN.AddItem(StringLookup.GetString(-766419462), 1, (ParameterSlot)null);
            handler.SelectorN.AddItem(StringLookup.GetString(-766419581), 2, (ParameterSlot)null);
            handler.SelectorN.AddItem(StringLookup.GetString(-766419543), 3, (ParameterSlot)null);
            handler.SelectorN.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766122586)]);
            handler.ParameterList.CreateOneLineControl(handler.SelectorN, StringLookup.GetString(-766419526), string.Empty, 2);
            EcuSettingInput limitInput = new EcuSettingInput();
            limitInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766419385)]);
            handler.ParameterList.CreateOneLineControl(limitInput, StringLookup.GetString(-766419350), StringLookup.GetString(-766419330), 23);
            // Every property is set before the panel is placed by AddTableControl.
            EcuSettingPanel firstPanel = new EcuSettingPanel();
            // Secondary setting is assigned before the primary one.
            firstPanel.SetSecondarySetting(Host.SettingsHandler[StringLookup.GetString(-766419414)]);
            firstPanel.SetPrimarySetting(Host.SettingsHandler[StringLookup.GetString(-766419262)]);
            // The value index comes from looking up a realtime entry by name; if that lookup
            // yields null, GetIndex throws and the page build stops here.
            firstPanel.SetValueIndex(Host.RealtimeData[StringLookup.GetString(-766419226)].GetIndex());
            firstPanel.realtimeHandler = Host.RealtimeData;
            firstPanel.SetDisplayOptions(handler.ParameterList);
            firstPanel.settingsHandler = Host.SettingsHandler;
            firstPanel.connectionInfo = Host.DefaultTheme;
            // Same caption as the limit input row above and the limit table below; this overload
            // takes three text ids and trailing integer 24.
            handler.ParameterList.AddTableControl(firstPanel, StringLookup.GetString(-766419350), StringLookup.GetString(-766419326), StringLookup.GetString(-766419306), 24);
            SettingsDisplayControl limitTable = Host.CreateSettingBinding(StringLookup.GetString(-766419125), handler.ParameterList);
            handler.ParameterList.AddTableControl(limitTable, StringLookup.GetString(-766419350), StringLookup.GetString(-766419326), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 25);
            // Values listed as 0, 3, 1, 2, so the second entry stores 3.
            handler.SelectorQ = new SettingComboBox2();
            handler.SelectorQ.AddItem(StringLookup.GetString(-766419102), 0, (ParameterSlot)null);
            handler.SelectorQ.AddItem(StringLookup.GetString(-766419173), 3, (ParameterSlot)null);
            handler.SelectorQ.AddItem(StringLookup.GetString(-766419139), 1, (ParameterSlot)null);
            handler.SelectorQ.AddItem(StringLookup.GetString(-766418989), 2, (ParameterSlot)null);
            handler.SelectorQ.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766419063)]);
            handler.ParameterList.CreateOneLineControl(handler.SelectorQ, StringLookup.GetString(-766419035), string.Empty, 21);
            EcuSettingInput correctionInput = new EcuSettingInput();
            correctionInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766435262)]);
            handler.ParameterList.CreateOneLineControl(correctionInput, StringLookup.GetString(-766435223), StringLookup.GetString(-766119340), 22);
            handler.ParameterList.AddGroup(StringLookup.GetString(-766435203), false, false);
            // SelectorN and SelectorM both pass trailing integer 2, as do the two option selectors
            // below.
            handler.SelectorM = new SettingComboBox2();
            handler.SelectorM.AddItem(StringLookup.GetString(-766435297), 0, (ParameterSlot)null);
            handler.SelectorM.AddItem(StringLookup.GetString(-766435266), 1, (ParameterSlot)null);
            handler.SelectorM.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766435112)]);
            handler.ParameterList.CreateOneLineControl(handler.SelectorM, StringLookup.GetString(-766435074), string.Empty, 2);
            EcuSettingPanel secondPanel = new EcuSettingPanel();
            secondPanel.SetSecondarySetting(Host.SettingsHandler[StringLookup.GetString(-766435173)]);
            secondPanel.SetPrimarySetting(Host.SettingsHandler[StringLookup.GetString(-766435142)]);
            secondPanel.SetValueIndex(Host.RealtimeData[StringLookup.GetString(-766198092)].GetIndex());
            secondPanel.realtimeHandler = Host.RealtimeData;
            secondPanel.SetDisplayOptions(handler.ParameterList);
            secondPanel.settingsHandler = Host.SettingsHandler;
            secondPanel.connectionInfo = Host.DefaultTheme;
            // Second panel follows the same setup as the first, with its own settings, realtime
            // entry and trailing integer 3.
            handler.ParameterList.AddTableControl(secondPanel, StringLookup.GetString(-766434984), StringLookup.GetString(-766434975), StringLookup.GetString(-766008677), 3);
            SettingsDisplayControl mainTable = Host.CreateSettingBinding(StringLookup.GetString(-766108591), handler.ParameterList);
            handler.ParameterList.AddTableControl(mainTable, StringLookup.GetString(-766434954), StringLookup.GetString(-766415051), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 4);
            // The two option selectors share item texts and values 0 and 1 but bind to different
            // settings and sit before different tables.
            handler.OptionSelectorO = new SettingComboBox2();
            handler.OptionSelectorO.AddItem(StringLookup.GetString(-765999985), 0, (ParameterSlot)null);
            handler.OptionSelectorO.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            handler.OptionSelectorO.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766435066)]);
            handler.ParameterList.CreateOneLineControl(handler.OptionSelectorO, StringLookup.GetString(-766435039), string.Empty, 2);
            SettingsDisplayControl optionTableO = Host.CreateSettingBinding(StringLookup.GetString(-766434872), handler.ParameterList);
            handler.ParameterList.AddTableControl(optionTableO, StringLookup.GetString(-766434862), StringLookup.GetString(-766415051), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 41);
            handler.OptionSelectorP = new SettingComboBox2();
            handler.OptionSelectorP.AddItem(StringLookup.GetString(-765999985), 0, (ParameterSlot)null);
            handler.OptionSelectorP.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
            handler.OptionSelectorP.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766434845)]);
            handler.ParameterList.CreateOneLineControl(handler.OptionSelectorP, StringLookup.GetString(-766434942), string.Empty, 2);
            SettingsDisplayControl optionTableP = Host.CreateSettingBinding(StringLookup.GetString(-766434899), handler.ParameterList);
            handler.ParameterList.AddTableControl(optionTableP, StringLookup.GetString(-766434891), StringLookup.GetString(-766415051), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 42);
            handler.ParameterList.AddGroup(StringLookup.GetString(-766434726), false, false);
            SettingComboBox2 outputCombo = new SettingComboBox2();
            outputCombo.AddItem(StringLookup.GetString(-766434714), 0, (ParameterSlot)null);
            outputCombo.AddItem(StringLookup.GetString(-766434697), 1, (ParameterSlot)null);
            outputCombo.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766434809)]);
            handler.ParameterList.AddOneLineControl(outputCombo, StringLookup.GetString(-766434773), string.Empty);
            SettingComboBox2 outputModeCombo = new SettingComboBox2();
            outputModeCombo.AddItem(StringLookup.GetString(-766434767), 0, (ParameterSlot)null);
            outputModeCombo.AddItem(StringLookup.GetString(-766434598), 1, (ParameterSlot)null);
            outputModeCombo.AddItem(StringLookup.GetString(-766434591), 2, (ParameterSlot)null);
            outputModeCombo.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766434677)]);
            handler.ParameterList.AddOneLineControl(outputModeCombo, StringLookup.GetString(-766434672), string.Empty);
            SettingsDisplayControl outputTable = Host.CreateSettingBinding(StringLookup.GetString(-766055973), handler.ParameterList);
            // This table call passes no trailing integer, unlike the other tables on the page.
            handler.ParameterList.AddTableControl(outputTable, StringLookup.GetString(-766434655), StringLookup.GetString(-766335169), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914));
            // This AddGroup overload takes an extra integer, 100, before the two flags.
            handler.ParameterList.AddGroup(StringLookup.GetString(-766434633), 100, false, false);
            SettingComboBox2 channelEnableCombo = new SettingComboBox2();
            channelEnableCombo.AddItem(StringLookup.GetString(-766414790), 0, (ParameterSlot)null);
            channelEnableCombo.AddItem(StringLookup.GetString(-766414642), 1, (ParameterSlot)null);
            channelEnableCombo.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766434453)]);
            handler.ParameterList.CreateOneLineControl(channelEnableCombo, StringLookup.GetString(-766414709), string.Empty, 100);
            SettingComboBox2 channelModeCombo = new SettingComboBox2();
            channelModeCombo.AddItem(StringLookup.GetString(-766434547), 1, (ParameterSlot)null);
            channelModeCombo.AddItem(StringLookup.GetString(-766434513), 2, (ParameterSlot)null);
            channelModeCombo.AddItem(StringLookup.GetString(-766434366), 3, (ParameterSlot)null);
            channelModeCombo.AddItem(StringLookup.GetString(-766434331), 4, (ParameterSlot)null);
            channelModeCombo.BindSetting(Host.SettingsHandler[StringLookup.GetString(-766434408)]);
            handler.ParameterList.CreateOneLineControl(channelModeCombo, StringLookup.GetString(-766434395), string.Empty, 100);
            // Adds twelve numbered inputs: i runs 0 to 11, so keys end in "1" to "12" and trailing
            // integers run 100 to 111.
            for (int i = 0; i < 12; i++)
            {
                int number = i + 1;
                EcuSettingInput channelInput = new EcuSettingInput();
                // Key is a fixed prefix plus the 1-based number, e.g. i = 0 binds prefix + "1".
                channelInput.Bind(Host.SettingsHandler[StringLookup.GetString(-766434240) + number.ToString()]);
                // Caption wraps the same 1-based number between two fixed texts; the first input's
                // trailing 100 matches that of the two combos above.
                handler.ParameterList.CreateOneLineControl(channelInput, StringLookup.GetString(-766414484) + number.ToString() + StringLookup.GetString(-766414471), string.Empty, 100 + i);
            }
            // One delegate shared by all three subscriptions, so RefreshChannelList runs the same
            // way whichever source fires.
            EventHandler refreshChannels = new EventHandler(handler.RefreshChannelList);
            // This setting is reached only through the indexer; no control on this page is bound
            // to its key.
            Host.SettingsHandler[StringLookup.GetString(-766095579)].SettingChanged += refreshChannels;
            handler.PrimarySelector.AddSelectionCommitted(refreshChannels);
            handler.PrimarySelector.GetSetting().SettingLoaded += refreshChannels;
            // Hooked to value changes rather than committed selections, unlike every other combo
            // subscription here.
            handler.EngineTypeSelector.AddValueChanged(new EventHandler(handler.LoadSelectedPreset));
            // Every selector stored on the handler, plus the engine-type and L settings, feeds
            // this one delegate, so any of them can change which rows show.
            EventHandler updateVisibility = new EventHandler(handler.UpdateFieldVisibility);
            handler.SelectorL.AddSelectionCommitted(updateVisibility);
            // Same key as SelectorL's binding, subscribed through the indexer rather than
            // GetSetting().
            Host.SettingsHandler[StringLookup.GetString(-766206381)].SettingLoaded += updateVisibility;
            handler.EngineTypeSelector.AddSelectionCommitted(updateVisibility);
            // Same key as EngineTypeSelector's binding; that combo's commit event is hooked
            // separately on the next line.
            Host.SettingsHandler[StringLookup.GetString(-766420296)].SettingLoaded += updateVisibility;
            handler.SelectorM.AddSelectionCommitted(updateVisibility);
            handler.SelectorM.GetSetting().SettingLoaded += updateVisibility;
            handler.SelectorQ.AddSelectionCommitted(updateVisibility);
            handler.SelectorQ.GetSetting().SettingLoaded += updateVisibility;
            handler.SelectorN.AddSelectionCommitted(updateVisibility);
            handler.SelectorN.GetSetting().SettingLoaded += updateVisibility;
            handler.SelectorR.AddSelectionCommitted(updateVisibility);
            handler.SelectorR.GetSetting().SettingLoaded += updateVisibility;
            handler.SelectorS.AddSelectionCommitted(updateVisibility);
            handler.SelectorS.GetSetting().SettingLoaded += updateVisibility;
            handler.OptionSelectorO.AddSelectionCommitted(updateVisibility);
            handler.OptionSelectorO.GetSetting().SettingLoaded += updateVisibility;
            handler.OptionSelectorP.AddSelectionCommitted(updateVisibility);
            handler.OptionSelectorP.GetSetting().SettingLoaded += updateVisibility;
            // Also runs after a full settings load and after a version update, covering changes no
            // single setting event reports.
            Host.SettingsHandler.LoadingCompleted += updateVisibility;
            Host.SettingsHandler.VersionUpdated += updateVisibility;
            // Visibility is applied first, then the channel list is refreshed, both with Host as
            // sender, so the page is correct before any event fires.
            updateVisibility.Invoke(Host, EventArgs.Empty);
            refreshChannels.Invoke(Host, EventArgs.Empty);
        }
    }

    private sealed partial class ChannelContext4
    {
        /// <summary>
        /// Panel and owning form carried together, the same pairing held by EcuDataHolder and
        /// PdmLabelContext.
        /// </summary>
        public DataPanel Context;
        public SettingsForm2 Host;
    }
}
