/*
 * These tests drive the main window without a user: Click and Invoke reach its private handlers
 * and protected key and click methods by reflection, and Answering runs a UI timer that answers
 * each modal form a handler blocks on. Tune edits go through three settings at once: a plain
 * value, a list point and a table cell. The tests save them to throwaway files from TempTune and
 * read them back through fresh handlers. Tests that save clear the static ActiveSaveFileValid and
 * delete their files in finally, because that flag outlives each window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CaltaVex;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using SourceGrid;
using Xunit;

// The offline jobs of main.Main's own buttons, keys and pages, on the tune files it writes itself:
// open, save and save as, undo and redo, compare, and a settings page edited and saved.
public class OfflineWindowTests
{
    /// <summary>
    /// Public and non-public instance members together, so the window's private handlers and fields
    /// are found with one set of flags.
    /// </summary>
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    private static string TempTune()
    {
        // A new GUID per call gives every test its own file, so runs never share or overwrite one;
        // the name ends in the tune file extension.
        return Path.Combine(Path.GetTempPath(), "OfflineWindowTests-" + Guid.NewGuid().ToString("N") + ECUSettingsHandler.TuneFileExtension);
    }

    private static void Click(main.Main window, string handler)
    {
        // Handlers take (sender, EventArgs); sender is passed as null. A misspelt or renamed
        // handler makes GetMethod return null, and the test fails here with a
        // NullReferenceException.
        typeof(main.Main).GetMethod(handler, Members).Invoke(window, new object[] { null, EventArgs.Empty });
    }

    private static void Invoke(object target, string method, object args)
    {
        Type type = target.GetType();
        MethodInfo info = null;
        // Walks up from the runtime type with DeclaredOnly, so the most derived class that
        // declares the method wins, for example an OnKeyDown override. If no class declares it,
        // type ends as null and the loop throws.
        for (; info == null; type = type.BaseType)
            info = type.GetMethod(method, Members | BindingFlags.DeclaredOnly);
        info.Invoke(target, new[] { args });
    }

    // Runs the click and answers, in turn, each modal form it shows (Mono's file dialog, a message
    // box); returns the texts of the message boxes.
    private static List<string> Answering(Action click, params Action<Form>[] answers)
    {
        List<string> messages = new List<string>();
        int next = 0;
        // A Windows Forms timer ticks on the UI thread, and ShowDialog runs its own message loop,
        // so ticks keep firing while click() is blocked inside a dialog.
        Timer timer = new Timer { Interval = 50 };
        timer.Tick += (sender, e) =>
        {
            // The last visible modal form is the newest one, the one the handler is waiting on.
            Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
            if (form == null)
                return;
            // One more than asked for is closed, and fails the test below.
            if (next++ == answers.Length)
            {
                form.Close();
                return;
            }
            // The message box text is read from its first string field whose name contains "text",
            // before the answer closes the form.
            if (form.GetType().Name == "MessageBoxForm")
                messages.Add((string)form.GetType().GetFields(Members).First(f => f.FieldType == typeof(string) && f.Name.Contains("text")).GetValue(form));
            // next was already incremented above, so answers[next - 1] belongs to this form. With
            // two answers, the first form gets answers[0] and the second answers[1]; a third form
            // finds next == 2, is closed, and leaves next at 3.
            answers[next - 1](form);
        };
        timer.Start();
        // The finally stops the timer even when the click throws, so it cannot go on answering
        // dialogs after this call.
        try { click(); }
        finally { timer.Stop(); }
        // Fewer forms than answers fails too: next stays below answers.Length.
        Assert.Equal(answers.Length, next);
        return messages;
    }

    // The file dialog's name box, then its Open or Save button.
    private static Action<Form> FileName(string path)
    {
        return form =>
        {
            // ElementAt(1) takes the second combo box and throws if the form has fewer than two.
            form.Controls.OfType<ComboBox>().ElementAt(1).Text = path;
            form.Controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
        };
    }

    private static Action<Form> Press(string button)
    {
        // First throws if no button carries that text, which fails the test instead of leaving the
        // form open.
        return form => form.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
    }

    // An item of the menu that a handler showed (Mono keeps every tool strip in ToolStripManager).
    private static ToolStripItem ShownMenuItem(string text)
    {
        // The list holds weak references; a collected strip has a null Target, which the "as" cast
        // below turns into null and the filter drops.
        List<WeakReference> strips = (List<WeakReference>)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        // If several visible menus hold an item with the text, the last one in the list is taken;
        // if none does, Last throws.
        return strips.Select(s => s.Target as ContextMenuStrip).Where(m => m != null && m.Visible).SelectMany(m => m.Items.Cast<ToolStripItem>()).Last(i => i.Text == text);
    }

    private static double[] ValueListAndTable(ECUSettingsHandler tune)
    {
        // The order matches SetValueListAndTable's arguments: the plain value, list point 3 in
        // native units, then table cell (2, 1) as scaled.
        return new[] { tune["StarterCtrl MaxRPM"].ValueDouble, tune["Barocorr BaroPT"].GetList().ValueNativeUnit(3), tune["Trim Fuel Table data"].GetTable().GetScaledValue(2, 1) };
    }

    // Every value of the tune, as a tune file holds them (without the time of the edit).
    private static string Values(ECUSettingsHandler tune)
    {
        // Two snapshots of the same values then compare equal even if a save or load stamped a new
        // edit time.
        return System.Text.RegularExpressions.Regex.Replace(tune.SaveSettingsToXMLString(false), "EditTime=\"[^\"]*\"", "");
    }

    private static void SetValueListAndTable(ECUSettingsHandler tune, double value, double point, double cell)
    {
        tune["StarterCtrl MaxRPM"].ValueDouble = value;
        tune["Barocorr BaroPT"].GetList().SetValueNativeUnit(3, point);
        tune["Trim Fuel Table data"].GetTable().SetScaledValue(2, 1, cell);
    }

    [Fact]
    public void TuneSavedAsOpensBackWithItsValueListAndTable()
    {
        string file = TempTune();
        try
        {
            using (main.Main window = StartTests.OpenMainWindow())
            {
                ECUSettingsHandler tune = window.settingsHandler;
                // With no file open yet, these values are what the first save writes.
                SetValueListAndTable(tune, 2500, 1250, 55);
                // No file is open yet: the save button goes straight to the save dialog.
                Assert.Empty(Answering(() => Click(window, "ButtonSaveClick"), FileName(file)));
                // Changing the values after the save lets the open below prove it restored the
                // saved ones.
                SetValueListAndTable(tune, 1998, 1000, 5);

                // Two forms are expected: the file dialog, then the message box about replacing
                // the loaded tune, answered Yes.
                List<string> asked = Answering(() => Click(window, "ButtonOpenFileClick"), FileName(file), Press("Yes"));

                Assert.Equal(new[] { "The tune you have selected is different from the one currently loaded into MTune. Loading this file replace the one you have open." + Environment.NewLine + "Do you want to open this tune ?" }, asked);
                // The tune again holds the saved 2500, 1250 and 55, not the 1998, 1000 and 5 set
                // just before.
                Assert.Equal(new[] { 2500.0, 1250, 55 }, ValueListAndTable(tune));

                // A file of another kind: nothing asked, nothing loaded.
                string before = Values(tune);
                // Only the file dialog is answered; any further prompt would be a second form and
                // fail Answering.
                Assert.Empty(Answering(() => Click(window, "ButtonOpenFileClick"), FileName(ECUSettingsHandler.GetDefinitionsFilePath())));
                Assert.Equal(before, Values(tune));
            }
        }
        finally
        {
            // The static flag is reset so the next test does not start with a save file marked as
            // open.
            main.Main.ActiveSaveFileValid = false;
            File.Delete(file);
        }
    }

    [Fact]
    public void SaveFromTheMenuWritesTheOpenedFileAndSaveAsANewOne()
    {
        string file = TempTune(), copy = TempTune();
        try
        {
            using (main.Main window = StartTests.OpenMainWindow())
            {
                ECUSettingsHandler tune = window.settingsHandler;
                // The handler writes the file itself, so it equals the tune, and the open below
                // passes with the file dialog as its only form.
                tune.SaveSettingsToFile(file, false);
                Answering(() => Click(window, "ButtonOpenFileClick"), FileName(file));
                SetValueListAndTable(tune, 2500, 1250, 55);

                // With a file open, the save button shows a menu instead of a dialog; its "Save"
                // item writes to the opened file with no form to answer.
                Click(window, "ButtonSaveClick");
                ShownMenuItem("Save").PerformClick();
                SetValueListAndTable(tune, 1998, 1000, 5);
                Click(window, "ButtonSaveClick");
                // "Save as..." does show the file dialog, which is pointed at the second file.
                Answering(() => ShownMenuItem("Save as...").PerformClick(), FileName(copy));

                ECUSettingsHandler saved = SettingsTests.NewHandler(), savedAs = SettingsTests.NewHandler();
                // Fresh handlers hold only what each file contains, so the two files are checked
                // apart from the window's tune.
                Assert.True(saved.LoadSettingsFromFile(file, false));
                Assert.True(savedAs.LoadSettingsFromFile(copy, false));
                Assert.Equal(new[] { 2500.0, 1250, 55 }, ValueListAndTable(saved));
                Assert.Equal(new[] { 1998.0, 1000, 5 }, ValueListAndTable(savedAs));
            }
        }
        finally
        {
            main.Main.ActiveSaveFileValid = false;
            File.Delete(file);
            File.Delete(copy);
        }
    }

    [Fact]
    public void CtrlZAndCtrlRStepBackAndForthAfterEveryPageIsBuiltAndATuneOpened()
    {
        string file = TempTune();
        try
        {
            using (main.Main window = StartTests.OpenMainWindow())
            {
                ECUSettingsHandler tune = window.settingsHandler;
                // The tables placed in the table memory, as a tune once opened or read from the ECU has
                // them (a fresh tune's wait at 0 until an open places them: that makes one more step).
                tune.PostLoadSettingsCorrections();
                tune.SaveSettingsToFile(file, false);
                // All pages are built before the open, so the undo steps below run with every page
                // present.
                window.CreateAllSettingsPages();
                // The open replaces unsaved edits: it asks first.
                SetValueListAndTable(tune, 1998, 1000, 5);
                Answering(() => Click(window, "ButtonOpenFileClick"), FileName(file), Press("Yes"));
                // The undo timer ticks after the open and after each edit and key, as it does within a second.
                window.Timer_Tick_UndoSaveTimer(null, EventArgs.Empty);
                double[] opened = ValueListAndTable(tune);
                SetValueListAndTable(tune, 2500, 1250, 55);
                window.Timer_Tick_UndoSaveTimer(null, EventArgs.Empty);
                SetValueListAndTable(tune, 1998, 1000, 5);
                window.Timer_Tick_UndoSaveTimer(null, EventArgs.Empty);

                List<double[]> steps = new List<double[]>();
                // Three undos, then two redos. The undo states are: opened, then A (2500, 1250,
                // 55), then B (1998, 1000, 5). Z goes to A, Z to opened, a third Z stays at
                // opened, R goes to A, and R goes to B.
                foreach (Keys key in new[] { Keys.Z, Keys.Z, Keys.Z, Keys.R, Keys.R })
                {
                    // Control combined with the key forms the KeyData of a Ctrl shortcut.
                    Invoke(window, "OnKeyDown", new KeyEventArgs(Keys.Control | key));
                    window.Timer_Tick_UndoSaveTimer(null, EventArgs.Empty);
                    steps.Add(ValueListAndTable(tune));
                }
                // Undo stops at the tune as it was opened.
                Assert.Equal(new[] { new[] { 2500.0, 1250, 55 }, opened, opened, new[] { 2500.0, 1250, 55 }, new[] { 1998.0, 1000, 5 } }, steps);
            }
        }
        finally
        {
            main.Main.ActiveSaveFileValid = false;
            File.Delete(file);
        }
    }

    [Fact]
    public void PTypedIntoATextBoxLeavesTheLiveLogRunning()
    {
        using (main.Main window = StartTests.OpenMainWindow())
        {
            // The private log control is read so the pause flag of its data handler can be checked
            // after the key.
            FenleLin.Controls.FenleLinLogPlotControl log = (FenleLin.Controls.FenleLinLogPlotControl)typeof(main.Main).GetField("realtimeLogCtrl", Members).GetValue(window);
            // A text box on the page holds focus, so the P press reaches the window while the user
            // is typing.
            window.ActiveControl = All(OnlineToolsTests.OpenPage(window, "User Output 1")).OfType<LinkedTextBox>().First();
            Invoke(window, "OnKeyDown", new KeyEventArgs(Keys.P));
            // pause_ must still be false after the key.
            Assert.False(((FenleLin.Controls.LogPlotControl.RealtimeDataPlotLogHandler)log.LogDataHandler).pause_);
        }
    }

    // Runs Compare against the file and closes its window; returns the rows it listed.
    private static string[] Differences(main.Main window, string file)
    {
        Answering(() => Click(window, "ButtonCompareTunesClick"), FileName(file));
        // The compare window is not among the forms Answering handles; DoEvents lets it show and
        // join OpenForms, and Single throws if it is missing or shown twice.
        Application.DoEvents();
        FenleLin.Dialogs.CompareTuneDialog dialog = Application.OpenForms.OfType<FenleLin.Dialogs.CompareTuneDialog>().Single();
        // The table editors show the file's values beside the tune's while the window is open.
        Assert.True(window.settingsHandler.compareSettingsHandlerValid);
        // Each row becomes its subitem texts joined by "|", for example "StarterCtrl
        // MaxRPM|1998|0".
        string[] rows = dialog.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text))).ToArray();
        dialog.Close();
        // Closing the window clears the flag again, so the table editors stop showing compared
        // values.
        Assert.False(window.settingsHandler.compareSettingsHandlerValid);
        return rows;
    }

    [Fact]
    public void CompareAfterEveryPageIsVisitedListsOnlyTheSettingsEditedSinceTheFile()
    {
        string file = TempTune();
        try
        {
            using (main.Main window = StartTests.OpenMainWindow())
            {
                ECUSettingsHandler tune = window.settingsHandler;
                tune.SaveSettingsToFile(file, false);
                // Every page, as a click on its tree node opens it: a page made changes no setting.
                foreach (SettingsPanelPage page in ((List<SettingsPanelPage>)typeof(main.Main).GetField("settingsPanelList", Members).GetValue(window)).ToArray())
                {
                    typeof(main.Main).GetMethod("HandleTreeViewAfterSelect", Members).Invoke(window, new object[] { page.Name });
                    Application.DoEvents();
                }
                // The file was written before any page was opened, so an empty list proves that
                // opening pages changed nothing.
                Assert.Empty(Differences(window, file));

                // The file still holds the earlier values, so the plain value shows 1998 against
                // the file's 0, and the list row shows "< list >" on both sides.
                SetValueListAndTable(tune, 1998, 1000, 5);
                // Tables are not compared (ECUSetting.EqualTo).
                Assert.Equal(new[] { "Barocorr BaroPT|< list >|< list >", "StarterCtrl MaxRPM|1998|0" }, Differences(window, file));
            }
        }
        finally
        {
            File.Delete(file);
        }
    }

    private static IEnumerable<Control> All(Control parent)
    {
        // Depth first: each control comes before its own children, and the whole tree under parent
        // is returned.
        return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }

    // Types the number on the grid's focused cell and confirms it with Enter, as the keyboard does.
    private static void Type(Grid grid, string number)
    {
        // The first character's key press opens the cell editor, as typing on a selected cell
        // does.
        Invoke(grid, "OnKeyPress", new KeyPressEventArgs(number[0]));
        // The editor of the active cell is cast to EditorControlBase to reach its text control;
        // any other editor type would throw here.
        Control box = ((SourceGrid.Cells.Editors.EditorControlBase)grid[grid.Selection.ActivePosition].Editor).Control;
        // The full number replaces whatever the first key press left in the box.
        box.Text = number;
        // Enter commits the text to the cell.
        Invoke(box, "OnKeyDown", new KeyEventArgs(Keys.Return));
    }

    [Fact]
    public void ThirdSupplysFunctionChosenOnTheEcuSupplyPageLeavesTheSecondSupplys()
    {
        using (main.Main window = StartTests.OpenMainWindow())
        {
            ECUSettingsHandler tune = window.settingsHandler;
            Control page = OnlineToolsTests.OpenPage(window, "ECU Supply");
            // The third supply's box offers "Not used" and "Constant 12V Supply" (1); the second's three.
            LinkedComboBox supply3 = All(page).OfType<LinkedComboBox>().Single(c => c.Items.Count == 2);
            supply3.SelectByIndex(1);
            // The click on the private drop list commits the chosen row to the setting, as a mouse
            // pick does.
            Invoke(typeof(LinkedComboBox).GetField("listBox", Members).GetValue(supply3), "OnClick", EventArgs.Empty);

            Assert.Equal(1, tune["12V3 Function"].ValueIntNoScaleNativeUnit);
            // The second supply keeps its value of 0.
            Assert.Equal(0, tune["12V2 Function"].ValueIntNoScaleNativeUnit);
        }
    }

    [Fact]
    public void DelayedGearCounterWithThreeGearsShowsTheDelaysOfBothShifts()
    {
        using (main.Main window = StartTests.OpenMainWindow())
        {
            ECUSettingsHandler tune = window.settingsHandler;
            // A shift counter gearbox of three gears, with the delayed gear counter on.
            tune["VSS gear enable"].ValueIntNoScaleNativeUnit = 4;
            tune["Dragtrans Gearcount"].ValueIntNoScaleNativeUnit = 3;
            tune["GearCounter DelayEnable"].ValueIntNoScaleNativeUnit = 1;
            // The page name is used as it stands, trailing space included.
            Control page = OnlineToolsTests.OpenPage(window, "Speed/Gear ");

            // Single throws unless exactly one numeric box on the page is bound to the setting.
            Func<string, bool> shown = setting => All(page).OfType<LinkedNumericTextBox>().Single(b => b.Setting == tune[setting]).Visible;
            // With three gears, the delays of gears 1 and 2 are shown and those of gear 3 are
            // hidden.
            Assert.Equal(new[] { true, true, true, true, false, false }, new[] { "GearCounter UpDelay 1", "GearCounter DownDelay 1",
                "GearCounter UpDelay 2", "GearCounter DownDelay 2", "GearCounter UpDelay 3", "GearCounter DownDelay 3" }.Select(shown));
        }
    }

    [Fact]
    public void ValueListAndTableEditedOnTheIgnitionPageAreInTheSavedTune()
    {
        string file = TempTune();
        try
        {
            using (main.Main window = StartTests.OpenMainWindow())
            {
                ECUSettingsHandler tune = window.settingsHandler;
                typeof(main.Main).GetMethod("HandleTreeViewAfterSelect", Members).Invoke(window, new object[] { "Ignition settings" });
                Application.DoEvents();
                SettingsPanelPage page = (SettingsPanelPage)typeof(main.Main).GetField("currentSettingsPage", Members).GetValue(window);

                LinkedNumericTextBox dwellTime = All(page).OfType<LinkedNumericTextBox>().Single(b => b.Setting == tune["Ign Dwelltime"]);
                // A value out of the setting's range is refused: the box turns pink and the tune keeps its value.
                dwellTime.Text = "40000";
                // '\r' is the Enter key press that makes the box try to commit its text.
                Invoke(dwellTime, "OnKeyPress", new KeyPressEventArgs('\r'));
                Assert.Equal(System.Drawing.Color.Pink, dwellTime.BackColor);
                // The tune still holds 0 after the refused entry.
                Assert.Equal(0, tune["Ign Dwelltime"].ValueDouble);
                dwellTime.Text = "35";
                // 35 is accepted, and the saved file shows it below.
                Invoke(dwellTime, "OnKeyPress", new KeyPressEventArgs('\r'));

                // The battery correction list is edited through its grid; the cell at column 3
                // ends up as element 2 of the saved list.
                ValueTableGrid battery = All(page).OfType<LinkedTableController>().Single(t => t.DataTableSettObj == tune["Ign Dwell BattcorrPt"]).valueEditor;
                battery.Selection.Focus(new Position(0, 3), true);
                Type(battery, "75");

                // The cranking angle table is shown once "Table" is picked for it.
                LinkedComboBox crankMode = All(page).OfType<LinkedComboBox>().Single(c => c.Setting == tune["Ign CrankAngle UseTable"]);
                crankMode.SelectByIndex(1);
                Invoke(typeof(LinkedComboBox).GetField("listBox", Members).GetValue(crankMode), "OnClick", EventArgs.Empty);
                Application.DoEvents();
                DynamicTableGrid crank = All(page).OfType<LinkedTableControllerDynamicTable>().Single(t => t.DynamicTableSetting == tune["Ign CrankAngle Table data"]).gridTableCtrl;
                // GetDisplayPosition maps the table's own position (0, 0) to the grid cell that
                // shows it.
                crank.Selection.Focus(crank.GetDisplayPosition(new Position(0, 0)), true);
                Type(crank, "12");

                // No file is open, so the save button leads straight to the file dialog.
                Answering(() => Click(window, "ButtonSaveClick"), FileName(file));
            }
            // The file is read back after the window is disposed, so only what was saved is
            // checked.
            ECUSettingsHandler saved = SettingsTests.NewHandler();
            Assert.True(saved.LoadSettingsFromFile(file, false));
            Assert.Equal(35, saved["Ign Dwelltime"].ValueDouble);
            Assert.Equal(75, saved["Ign Dwell BattcorrPt"].GetList()[2]);
            Assert.Equal(1, saved["Ign CrankAngle UseTable"].ValueIntNoScaleNativeUnit);
            Assert.Equal(12, saved["Ign CrankAngle Table data"].DynamicTable.TablePages[0][0, 0]);
        }
        finally
        {
            main.Main.ActiveSaveFileValid = false;
            File.Delete(file);
        }
    }

    [Theory]
    [InlineData("Boost cut", "BoostCut Enable", "BoostCut Delay")]
    [InlineData("Lean power cut", "LeanPowerCut Enable", "LeanPowerCut Min RPM")]
    [InlineData("EGT power cut", "EGT Cut Enable", "EGT Cut Delay")]
    public void PowerCutEnabledInSettingsReadFromTheEcuShowsItsFields(string pageName, string enable, string field)
    {
        using (main.Main window = StartTests.OpenMainWindow())
        {
            ECUSettingsHandler tune = window.settingsHandler;
            Control page = OnlineToolsTests.OpenPage(window, pageName);
            ECUSettingsHandler ecu = SettingsTests.NewHandler();
            ecu[enable].ValueIntNoScaleNativeUnit = 1;
            // The buffer is as large as the handler's ECU memory area, and it is filled from a
            // fresh handler whose only change is the enable flag.
            byte[] image = new byte[ecu.ECUMemAreaSize];
            ecu.SaveSettingsToDataBuffer(ECUSetting.ControllerId.MAINECU, image);

            // As a read from the ECU loads the image and then sends the loaded events (Main.SendLoadedEvents).
            tune.LoadSettingsFromDataBuffer(ECUSetting.ControllerId.MAINECU, image);
            // The loaded events come after the image is loaded; they are what update the page's
            // controls, including the visibility checked below.
            tune.SendLoadedEventForAllUpdatedSettings();
            tune.SendLoadingCompletedEvent();

            Assert.True(All(page).OfType<LinkedNumericTextBox>().Single(b => b.Setting == tune[field]).Visible);
        }
    }

    [Fact]
    public void LockupEnabledByDigitalInputIsStoredApartFromPlainEnable()
    {
        using (main.Main window = StartTests.OpenMainWindow())
        {
            ECUSettingsHandler tune = window.settingsHandler;
            LinkedComboBox lockup = All(OnlineToolsTests.OpenPage(window, "Lockup Converter")).OfType<LinkedComboBox>().Single(c => c.Setting == tune["TransCtrl TCC Enable"]);
            ListBox rows = (ListBox)typeof(LinkedComboBox).GetField("listBox", Members).GetValue(lockup);
            // Row 2 is picked, and the assertion checks the tune stores 2, not the 1 of a plain
            // enable.
            rows.SelectedIndex = 2;
            Invoke(rows, "OnClick", EventArgs.Empty);

            Assert.Equal(2, tune["TransCtrl TCC Enable"].ValueIntNoScaleNativeUnit);
        }
    }

    [Fact]
    public void OutputPinOnlyOn32AccSolenoidShowsTransmissionControl()
    {
        using (main.Main window = StartTests.OpenMainWindow())
        {
            TreeView tree = (TreeView)typeof(main.Main).GetField("treeView_ECUTuning", Members).GetValue(window);
            // The first entry of the window's list of output pin settings.
            ECUSetting pin = ((List<ECUSetting>)typeof(main.Main).GetField("allOutputPinsSettingsList", Members).GetValue(window))[0];
            // The 4L60E 3-2 acc solenoid (OutputFunctions).
            pin.ValueIntNoScaleNativeUnit = 174;
            // Setting the pin function alone is enough for the tree to gain the "Transmission
            // control" node.
            Assert.Contains(tree.Nodes.Cast<TreeNode>(), n => n.Text == "Transmission control");
        }
    }
}
