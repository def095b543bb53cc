using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using CaltaVex;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using Xunit;

public class ControlsRulesTests
{
    /// <summary>
    /// Internal types of the program (TreeNodeExt, TabPageHideHandler) are reached through this
    /// assembly by reflection.
    /// </summary>
    private static readonly Assembly Program = typeof(AutoFormGenerator).Assembly;
    /// <summary>
    /// The On* handlers used below are protected instance methods, so the lookup needs NonPublic.
    /// </summary>
    private const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;

    private static ECUSettingsHandler NewHandler()
    {
        // The main window makes one HelpHandler before any page; its static help lookups need it.
        new FenleLin.Helpers.HelpHandler();
        return SettingsTests.NewHandler();
    }

    // The user's keys and focus changes, delivered as the control receives them.
    private static void PressEnter(Control box)
    {
        // '\r' is the character Enter delivers through KeyPress.
        typeof(Control).GetMethod("OnKeyPress", Hidden).Invoke(box, new object[] { new KeyPressEventArgs('\r') });
    }

    private static bool LeavingIsRefused(Control box)
    {
        CancelEventArgs leave = new CancelEventArgs();
        typeof(Control).GetMethod("OnValidating", Hidden).Invoke(box, new object[] { leave });
        return leave.Cancel;
    }

    // A settings tree node as main.Main.AddSettingsPage adds it (TreeNodeExt and its AddedIndex are internal).
    private static TreeNode AddPageNode(TreeNode parent, string name)
    {
        TreeNode node = (TreeNode)Activator.CreateInstance(Program.GetType("FenleLin.ECUGuiCtrl.TreeNodeExt"), name);
        parent.Nodes.Add(node);
        // AddedIndex is the slot a hidden page goes back to, so it is set to the index the node
        // has just taken.
        node.GetType().GetProperty("AddedIndex").SetValue(node, node.Index);
        return node;
    }

    private static void Call(object target, string method, params object[] args)
    {
        // The overload is chosen by the runtime types of the arguments, so a List<ECUSetting> and
        // a single ECUSetting reach different methods. No argument may be null, since each one's
        // GetType is called.
        target.GetType().GetMethod(method, args.Select(a => a.GetType()).ToArray()).Invoke(target, args);
    }

    // The refusing balloon needs the box on a shown window, as on a page.
    private static Form ShowOnWindow(Control box)
    {
        Form window = new Form();
        window.Controls.Add(box);
        window.Show();
        return window;
    }

    // A main.Main not constructed (no window opened): its pages only read its settingsHandler.
    internal static main.Main MainWindowShell(ECUSettingsHandler handler)
    {
        // GetUninitializedObject skips every constructor, so no window handle or child control is
        // made.
        main.Main shell = (main.Main)FormatterServices.GetUninitializedObject(typeof(main.Main));
        // A Form has a finalizer that disposes it. Running that on a half-built object is kept
        // from happening here.
        GC.SuppressFinalize(shell);
        shell.settingsHandler = handler;
        return shell;
    }

    [Fact]
    public void PageLeavesTheTreeWhileNoneOfItsConditionsHoldsAndComesBackInItsPlace()
    {
        ECUSettingsHandler handler = NewHandler();
        ECURealtimeDataHandler realtime = handler.RTDataHandler;
        ECUSetting aux1 = handler["GPO PinFunc AUX 1"], aux2 = handler["GPO PinFunc AUX 2"], din = handler["DIN PinFunc 1"];
        TreeNode motorsport = new TreeNode("Motorsport");
        AddPageNode(motorsport, "Launch control");
        TreeNode nitrous = AddPageNode(motorsport, "Nitrous");
        AddPageNode(motorsport, "Shift cut");

        // As main.Main ties a page to output and input functions, the unit types and a live channel group.
        object hider = Activator.CreateInstance(Program.GetType("CaltaVex.TabPageHideHandler"), motorsport, nitrous);
        Call(hider, "AddSettingDependency", new List<ECUSetting> { aux1, aux2 }, new[] { 136, 137 });
        Call(hider, "AddSettingDependency", din, new[] { 31 });
        Call(hider, "AddRTGroupLink", realtime, 31);
        // The version condition holds when it is added (GEN2_RACE is in the mask), so the page
        // starts in the tree at index 1.
        handler.ECUType = ECUSettingsHandler.ECUTypes.GEN2_RACE;
        Call(hider, "AddVersionDependency", handler, ECUSettingsHandler.ECUTypes.GEN2_RACE | ECUSettingsHandler.ECUTypes.PRO);
        Assert.Equal(1, nitrous.Index);
        // RACE is outside the mask, and no pin function condition holds yet. Sending the version
        // event makes the handler re-evaluate and remove the page.
        handler.ECUType = ECUSettingsHandler.ECUTypes.RACE;
        handler.SendVersionUpdatedEvent();
        Assert.DoesNotContain(nitrous, motorsport.Nodes.Cast<TreeNode>());
        // While the page is hidden, the channels of group 31 are taken out of the offered list
        // too.
        Assert.Empty(realtime.GetGroupMatchItemsIndexList(31, false, ECURealtimeDataHandler.ChannelGroupKind.RawData));

        // Any one condition brings the page back between its neighbours, with its channels.
        aux2.ValueIntNoScaleNativeUnit = 137;
        Assert.Equal(1, nitrous.Index);
        Assert.NotEmpty(realtime.GetGroupMatchItemsIndexList(31, false, ECURealtimeDataHandler.ChannelGroupKind.RawData));
        // The input is set before aux2 is cleared, so one condition still holds after each step
        // and the page must stay at index 1.
        din.ValueIntNoScaleNativeUnit = 31;
        aux2.ValueIntNoScaleNativeUnit = 0;
        Assert.Equal(1, nitrous.Index);
        din.ValueIntNoScaleNativeUnit = 0;
        Assert.DoesNotContain(nitrous, motorsport.Nodes.Cast<TreeNode>());
        // Only the hidden page leaves; its two neighbours stay.
        Assert.Equal(2, motorsport.Nodes.Count);
    }

    [Fact]
    public void LiveChannelIsHiddenUntilOneOfItsSourcesIsSet()
    {
        ECUSettingsHandler handler = NewHandler();
        handler.IsMainSettingsHandler = true;
        ECURealtimeDataHandler realtime = handler.RTDataHandler;
        ECUSetting shaftCalc = handler["InputShaftCalc Enable"], din2 = handler["DIN PinFunc 2"];
        int channel = realtime["Transmission Input RPM"].Index;
        int availabilityUpdates = 0;
        realtime.ItemAvailabilityUpdateEvent += (s, e) => availabilityUpdates++;
        Func<bool> offered = () => realtime.GetGroupMatchItemsIndexList(realtime[channel].Group, false, ECURealtimeDataHandler.ChannelGroupKind.RawData).Contains(channel);

        // As main.Main ties "Transmission Input RPM" to its input functions and the shaft calculation.
        RtItemHideHandler hider = new RtItemHideHandler(realtime, channel);
        hider.AddSettingDependency(new List<ECUSetting> { handler["DIN PinFunc 1"], din2 }, 125);
        hider.AddSettingDependency(shaftCalc, 1);

        // The first evaluation hides the channel, and that counts as one availability update.
        shaftCalc.SendLoadedEvent();
        Assert.False(offered());
        Assert.Equal(1, availabilityUpdates);
        // The same state again sends no update.
        shaftCalc.SendLoadedEvent();
        Assert.Equal(1, availabilityUpdates);

        din2.ValueIntNoScaleNativeUnit = 125;
        Assert.True(offered());
        // Becoming available only queues the update, so the count moves only when the queue is
        // sent.
        realtime.SendQuedItemAvailabilityUpdateEvent();
        Assert.Equal(2, availabilityUpdates);
        din2.ValueIntNoScaleNativeUnit = 0;
        Assert.False(offered());
    }

    [Fact]
    public void HiddenRowsAndEmptyGroupsGiveUpTheirSpaceOnThePage()
    {
        ECUSettingsHandler handler = NewHandler();
        using (Form window = new Form { Width = 900, Height = 700 })
        {
            SettingsPanelPage page = new SettingsPanelPage("Engine", MainWindowShell(handler), "", 1);
            page.Visible = true;
            window.Controls.Add(page);
            window.Show();
            AutoFormGenerator formGen = new AutoFormGenerator(page);
            Func<string, int, Control> addRow = (name, hideGroup) =>
            {
                LinkedNumericTextBox box = new LinkedNumericTextBox();
                box.Link(handler[name]);
                formGen.AddOneLineItem(box, name, "", hideGroup);
                return box;
            };
            DynSettingsGroupBox starter = formGen.AddGroupBox("Starter");
            addRow("StarterCtrl MaxRPM", 0);
            Control timeout = addRow("StarterCtrl Timeout", 1);
            DynSettingsGroupBox engine = formGen.AddGroupBox("Engine");
            addRow("Engine Volume", 2);
            DynSettingsGroupBox crank = formGen.AddGroupBox("Crank");
            // Group 0 is never hidden in this test, so the Crank box always keeps a row.
            Control crankRpm = addRow("Engine Crank RPM", 0);
            int layouts = 0;
            formGen.GUIUpdatedEvent += (s, e) => layouts++;

            // Nothing is laid out before the page is first shown.
            formGen.ArangeControls();
            Assert.Equal(0, layouts);
            // Layout is gated on FirstShown, so the earlier ArangeControls raised no
            // GUIUpdatedEvent.
            formGen.FirstShown = true;
            formGen.ArangeControls();
            // Pending window messages are processed before sizes are read, so the measured layout
            // is the applied one.
            Application.DoEvents();
            int starterHeight = starter.Height, crankTop = crank.Top, pageHeight = page.FormGenHeight;
            Assert.True(timeout.Visible && engine.Visible);

            formGen.HideItemGroup(1);
            // Group 2 holds the Engine box's only row. Once that row is hidden, the whole box is
            // hidden.
            formGen.HideItemGroup(2);
            formGen.ArangeControls();
            Application.DoEvents();
            Assert.False(timeout.Visible);
            Assert.True(starter.Height < starterHeight);
            Assert.False(engine.Visible);
            // The hidden Engine box takes no space, so Crank sits one spacing below Starter.
            Assert.Equal(starter.Bottom + AutoFormGeneratorSettings.GroupBoxSpacing, crank.Top);
            Assert.True(page.FormGenHeight < pageHeight);
            // A control placed beside a row by hand (main.Main's converter buttons) follows the row's box.
            Assert.Equal(new Point(crank.Left + 10, crank.Top + 5), formGen.CtrlPointToPanelPoint(new Point(10, 5), crankRpm));

            formGen.ShowItemGroup(1);
            formGen.ShowItemGroup(2);
            formGen.ArangeControls();
            Assert.Equal(crankTop, crank.Top);
            Assert.Equal(pageHeight, page.FormGenHeight);
        }
    }

    [Fact]
    public void PageIsBuiltOnceAndAgainOnlyForTheOtherUnitGeneration()
    {
        ECUSettingsHandler handler = NewHandler();
        handler.ECUType = ECUSettingsHandler.ECUTypes.RACE;
        main.Main shell = MainWindowShell(handler);
        // Only this page asks to be rebuilt when the unit type changes; Starter keeps its first
        // build.
        SettingsPanelPage outputs = new SettingsPanelPage("Output Config", shell, "", 11) { ForceGenerationRecreate = true };
        SettingsPanelPage starter = new SettingsPanelPage("Starter", shell, "", 12);
        int outputsBuilt = 0, starterBuilt = 0;
        outputs.CreatePageEvent += (s, e) => outputsBuilt++;
        starter.CreatePageEvent += (s, e) => starterBuilt++;

        Assert.False(outputs.IsCreated);
        outputs.SendCreatePageEvent();
        starter.SendCreatePageEvent();
        // A second create event on a page already built does not build it again.
        outputs.SendCreatePageEvent();
        Assert.Equal(1, outputsBuilt);
        Assert.True(outputs.IsCreated);

        // RACE to GEN2_RACE counts as a change of generation, which drops Outputs' built state.
        handler.ECUType = ECUSettingsHandler.ECUTypes.GEN2_RACE;
        Assert.False(outputs.IsCreated);
        Assert.True(starter.IsCreated);
        outputs.SendCreatePageEvent();
        starter.SendCreatePageEvent();
        Assert.Equal(2, outputsBuilt);
        Assert.Equal(1, starterBuilt);

        handler.ECUType = ECUSettingsHandler.ECUTypes.PRO;
        Assert.False(outputs.IsCreated);
    }

    [Fact]
    public void SettingsNewerThanTheUnitFirmwareAreMarkedOnTheirPage()
    {
        ECUSettingsHandler handler = NewHandler();
        // The unit runs 1.110, so a setting new in 1.120 is not known to it.
        handler.ecuVersion.fwVersionNoBuild = new Version(1, 110);
        handler["Engine Crank RPM"].newInVersion = new Version(1, 120);
        SettingsPanelPage page = new SettingsPanelPage("Engine", MainWindowShell(handler), "", 1);
        AutoFormGenerator formGen = new AutoFormGenerator(page);
        formGen.AddGroupBox("Engine");
        Label[] names = new[] { "Engine Volume", "Engine Crank RPM" }.Select(name =>
        {
            LinkedNumericTextBox box = new LinkedNumericTextBox();
            box.Link(handler[name]);
            return (Label)formGen.AddOneLineItem(box, name, "", 0).ControlList.OfType<Label>().Single(l => l.Text == name);
        }).ToArray();

        page.UpdateECUVersion();
        Assert.Equal(Color.Transparent, names[0].BackColor);
        // The mark is a half-transparent red behind the label.
        Assert.Equal(Color.FromArgb(200, 255, 0, 0), names[1].BackColor);

        // A firmware update to that version clears the mark.
        handler.ecuVersion.fwVersionNoBuild = new Version(1, 120);
        page.UpdateECUVersion();
        Assert.Equal(Color.Transparent, names[1].BackColor);
    }

    [Fact]
    public void NumberOutsideTheLimitsIsRefusedAndKeepsTheFocus()
    {
        ECUSettingsHandler handler = NewHandler();
        ECUSetting compare = handler["GPO 1 In A Compare"];
        // The starting value is 1000, so a refused entry shows as the setting keeping 1000.
        compare.ValueIntNoScaleNativeUnit = 1000;
        LinkedNumericTextBox box = new LinkedNumericTextBox();
        box.Link(compare);
        using Form window = ShowOnWindow(box);

        // As the output function page does when a channel is picked: the limits become the channel's.
        compare.LinkScaleAndRangeToRTDataItem(handler.RTDataHandler["RPM"]);
        box.UpdateLink(null, EventArgs.Empty);
        Assert.Equal(0, box.MinRange);

        box.Text = "-5";
        PressEnter(box);
        Assert.Equal(Color.Pink, box.BackColor);
        Assert.Equal(1000, compare.ValueIntNoScaleNativeUnit);
        Assert.True(LeavingIsRefused(box));

        // A value inside the limits lets the user leave, and leaving writes it.
        box.Text = "3000";
        Assert.False(LeavingIsRefused(box));
        // Validating only checks the text; the value is written on Validated.
        typeof(Control).GetMethod("OnValidated", Hidden).Invoke(box, new object[] { EventArgs.Empty });
        Assert.Equal(3000, compare.ValueIntNoScaleNativeUnit);
        Assert.Equal(Color.White, box.BackColor);

        // A value stored rounded to the setting's steps shows as saved, not as a pending edit.
        box.Focus();
        // 2500.4 is stored as 2500. The box compares against what was stored, so it does not stay
        // marked as a pending edit.
        box.Text = "2500.4";
        PressEnter(box);
        Assert.Equal(2500, compare.ValueIntNoScaleNativeUnit);
        Assert.Equal(Color.White, box.BackColor);
    }

    // Keys typed as the keyboard delivers them: a key the box lets through is added to its text.
    private static void Type(TextBox box, string keys)
    {
        foreach (char key in keys)
        {
            KeyPressEventArgs press = new KeyPressEventArgs(key);
            typeof(Control).GetMethod("OnKeyPress", Hidden).Invoke(box, new object[] { press });
            // A handled key was swallowed by the box and never reaches its text.
            if (!press.Handled)
                box.Text += key;
        }
    }

    [Fact]
    public void NumberBoxTakesATypedDecimalPointCommaAndMinusSignButNoLetter()
    {
        // "0,5" shows that a comma is read as a decimal point. "1a2" shows that the letter is
        // dropped, giving 12.
        foreach (Tuple<string, double> typed in new[] { Tuple.Create("3.5", 3.5), Tuple.Create("0,5", 0.5), Tuple.Create("-12", -12.0), Tuple.Create("1a2", 12.0) })
        {
            NumericTextBox box = new NumericTextBox();
            Type(box, typed.Item1);
            Assert.Equal(typed.Item2, box.DoubleValue);
        }
    }

    [Fact]
    public void NumberBoxWritesAValueWithAPrecisionAsANumber()
    {
        // Each precision down to 0.0001 must let -3.5 be written and read back unchanged.
        foreach (double precision in new[] { 0.1, 0.01, 0.001, 0.0001 })
        {
            NumericTextBox box = new NumericTextBox { DisplayScale = precision };
            box.DoubleValue = -3.5;
            Assert.Equal(-3.5, box.DoubleValue);
        }
    }

    [Fact]
    public void NumberBoxReadsTextThatIsNoIntegerAsZero()
    {
        // The first text StepRangeDialog's designer gives its boxes, a decimal and a word.
        NumericTextBox box = new NumericTextBox();
        // None of the three texts is an integer, so each reads as 0.
        foreach (string text in new[] { HiddenStringsTests.HiddenString(-766023756), "2.5", "rpm" })
        {
            box.Text = text;
            Assert.Equal(0, box.IntValue);
        }
        // A plain negative integer still reads as its value.
        box.Text = "-7";
        Assert.Equal(-7, box.IntValue);
    }

    [Fact]
    public void TextLongerThanTheSettingHoldsIsRefusedAndKeepsTheFocus()
    {
        ECUSettingsHandler handler = NewHandler();
        ECUSetting name = handler["CANAIN 1 Name"];
        name.ValueString = "Oil temp";
        LinkedTextBox box = new LinkedTextBox();
        box.Link(name);
        using Form window = ShowOnWindow(box);
        // A name can hold one character less than the setting's array size.
        Assert.Equal(name.ArraySizeX - 1, box.MaxLength);

        // Pasted text is not cut by MaxLength.
        box.Text = new string('x', box.MaxLength + 1);
        PressEnter(box);
        Assert.Equal(Color.Pink, box.BackColor);
        Assert.Equal("Oil temp", name.ValueString);
        Assert.True(LeavingIsRefused(box));

        box.Text = new string('x', box.MaxLength);
        Assert.False(LeavingIsRefused(box));
        PressEnter(box);
        // At exactly MaxLength the text is accepted and written on Enter.
        Assert.Equal(box.Text, name.ValueString);
        Assert.Equal(Color.White, box.BackColor);

        // Brackets are never typed into a name.
        KeyPressEventArgs bracket = new KeyPressEventArgs('[');
        typeof(Control).GetMethod("OnKeyPress", Hidden).Invoke(box, new object[] { bracket });
        Assert.True(bracket.Handled);

        // A value loaded from the unit replaces the text.
        name.ValueString = "Fuel press";
        name.SendLoadedEvent();
        Assert.Equal("Fuel press", box.Text);
    }

    [Fact]
    public void CheckBoxesOnOneSettingTickForAnyNonZeroValueAndWriteOneOrZero()
    {
        ECUSettingsHandler handler = NewHandler();
        ECUSetting lockAngle = handler["Ign Enable Lock Angle"];
        // The same setting sits on two pages (ignition and trigger).
        LinkedCheckBox onIgnitionPage = new LinkedCheckBox(), onTriggerPage = new LinkedCheckBox();
        onIgnitionPage.Link(lockAngle);
        onTriggerPage.Link(lockAngle);

        onIgnitionPage.Checked = true;
        Assert.Equal(1, lockAngle.ValueIntNoScaleNativeUnit);
        Assert.True(onTriggerPage.Checked);
        onTriggerPage.Checked = false;
        Assert.Equal(0, lockAngle.ValueIntNoScaleNativeUnit);
        Assert.False(onIgnitionPage.Checked);

        // A tune holding 2: both tick, and the setting is written back as 1.
        lockAngle.ValueIntNoScaleNativeUnit = 2;
        Assert.True(onIgnitionPage.Checked && onTriggerPage.Checked);
        // Reading 2 ticks the boxes, and that writes the setting back as 1. Every non-zero value
        // ends up stored as 1.
        Assert.Equal(1, lockAngle.ValueIntNoScaleNativeUnit);
    }

    [Fact]
    public void ChannelPickedInTheDialogIsWrittenToTheSettingAndCancelKeepsIt()
    {
        ECUSettingsHandler handler = NewHandler();
        ECURealtimeDataHandler realtime = handler.RTDataHandler;
        ECUSetting variable = handler["GPO 1 In A ID"];
        variable.ValueIntNoScaleNativeUnit = 9999;
        LinkedRTSelectControl select = new LinkedRTSelectControl(realtime);
        select.Link(variable);
        // A channel that does not exist falls back to channel 0.
        Assert.Equal(0, select.SelectedIndex);
        Assert.Equal(0, variable.ValueIntNoScaleNativeUnit);
        TextBox shown = select.Controls.OfType<TextBox>().Single();
        Assert.Equal(realtime[0].GetFullLabel(), shown.Text);
        int picked = 0;
        select.IndexChangedEvent += (s, e) => picked++;
        Button pick = select.Controls.OfType<Button>().Single();
        int coolant = realtime["Coolant temp"].Index;

        // The user searches, ticks another channel (the current one is out of sight) and confirms.
        int step = 0;
        // PerformClick shows the dialog modally and blocks this method. The dialog is therefore
        // answered from a Forms timer, which still ticks inside the modal message loop.
        Timer answer = new Timer { Interval = 300 };
        answer.Tick += (s, e) =>
        {
            Form dialog = Application.OpenForms.OfType<FenleLin.Dialogs.SelectLogChannelsDialog>().FirstOrDefault();
            if (dialog == null || !dialog.Visible)
                return;
            // The search text goes in on one tick and the channel is ticked on a later one, so the
            // filtered tree is in place first.
            if (step++ == 0)
            {
                dialog.Controls.OfType<TextBox>().Single().Text = "Coolant";
                return;
            }
            answer.Stop();
            TreeView tree = dialog.Controls.OfType<TreeView>().Single();
            // The tree has groups at the top level and channels under them.
            tree.Nodes.Cast<TreeNode>().SelectMany(g => g.Nodes.Cast<TreeNode>()).Single(n => n.Text == "Coolant temp").Checked = true;
            dialog.Controls.OfType<Button>().Single(b => b.Name == "OKButton").PerformClick();
        };
        answer.Start();
        pick.PerformClick();
        // OK writes the picked channel's index to the setting, and the text box shows its label.
        Assert.Equal(coolant, variable.ValueIntNoScaleNativeUnit);
        Assert.Equal("Coolant temp", shown.Text);
        Assert.Equal(1, picked);

        // With PDM channels only, the picker lists only the PDM's groups; cancel changes nothing.
        select.ShowOnlyPDMItems = true;
        // This stays null if the dialog never appears, so the NotEmpty check below fails in that
        // case.
        string[] groups = null;
        answer = new Timer { Interval = 100 };
        answer.Tick += (s, e) =>
        {
            Form dialog = Application.OpenForms.OfType<FenleLin.Dialogs.SelectLogChannelsDialog>().FirstOrDefault();
            if (dialog == null || !dialog.Visible)
                return;
            answer.Stop();
            TreeView tree = dialog.Controls.OfType<TreeView>().Single();
            groups = tree.Nodes.Cast<TreeNode>().Select(g => g.Text).ToArray();
            // A channel is ticked before cancelling, so the unchanged setting shows that cancel
            // discards the pick.
            tree.Nodes[0].Nodes[0].Checked = true;
            dialog.Controls.OfType<Button>().Single(b => b.Name == "CancelButton").PerformClick();
        };
        answer.Start();
        pick.PerformClick();
        Assert.NotEmpty(groups);
        Assert.All(groups, g => Assert.StartsWith("PDM", g));
        Assert.Equal(coolant, variable.ValueIntNoScaleNativeUnit);
        // A cancelled dialog raises no IndexChangedEvent.
        Assert.Equal(1, picked);
    }
}
