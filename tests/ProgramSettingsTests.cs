using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Xml.Linq;
using FenleLin.ECUCom;
using FenleLin.Helpers;
using TelveFen;
using Xunit;
using ECUTypes = FenleLin.ECUCom.ECUSettingsHandler.ECUTypes;

// The program's own settings and predefined data that main.Main loads at start and keeps: the
// local settings file, the sensor definitions, the tune marks, the pin lists, the undo steps and
// the shortcuts page.
public class ProgramSettingsTests
{
    /// <summary>
    /// Non-public members are included because the fields and methods these tests reach on
    /// main.Main are private.
    /// </summary>
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    private static string TempName()
    {
        // The "N" format gives 32 hex digits with no hyphens, so each test gets its own name and
        // no two tests share a file or folder.
        return Path.Combine(Path.GetTempPath(), "ProgramSettingsTests-" + Guid.NewGuid().ToString("N"));
    }

    // main.Main's own methods run on a
    // shell (ControlsRulesTests.MainWindowShell) holding only the fields they use.
    private static void SetField(object owner, string name, object value)
    {
        // The field is looked up on main.Main itself, because a private field of a base type is
        // not found through a derived type.
        typeof(main.Main).GetField(name, Members).SetValue(owner, value);
    }

    private static T Field<T>(object owner, string name)
    {
        return (T)typeof(main.Main).GetField(name, Members).GetValue(owner);
    }

    private static object Call(object owner, string method, params object[] args)
    {
        return owner.GetType().GetMethod(method, Members).Invoke(owner, args);
    }

    private static object Get(object owner, string property)
    {
        return owner.GetType().GetProperty(property).GetValue(owner);
    }

    private static string ShippedFile(string name)
    {
        // Shipped files sit next to the program's assembly, in the build output folder.
        return Path.Combine(Path.GetDirectoryName(typeof(main.Main).Assembly.Location), name);
    }

    [Fact]
    public void LocalSettingsStoredOnClosingAreReadBackAtTheNextStart()
    {
        string file = TempName() + ".xml";
        // The test writes to a copy so the shipped settings.xml stays unchanged.
        File.Copy(ShippedFile("settings.xml"), file);
        try
        {
            // As Main_FormClosed stores the window, the help language, the data filters and the shortcuts.
            XmlSettingsSaver closing = new XmlSettingsSaver(file);
            closing.PutSetting("Mainform/Width", 1024);
            // This second value for the same key must replace the first one, not sit beside it.
            closing.PutSetting("Mainform/Width", 1100);
            closing.PutSetting("Mainform/Maximized", true);
            closing.PutSetting("Help/Language", "swe");
            closing.PutSetting("DataFilter/IndexList", new List<int> { 3, 17 });
            closing.PutSetting("ShortcutPage/Tags", new List<string> { "Idle control", "Launch control" });

            // The next start reads them from a new saver on the same file.
            XmlSettingsSaver start = new XmlSettingsSaver(file);
            Assert.Equal(1100, start.GetSetting("Mainform/Width", 800));
            Assert.True(start.GetSetting("Mainform/Maximized", false));
            Assert.Equal("swe", start.GetSetting("Help/Language", "eng"));
            Assert.Equal(new List<int> { 3, 17 }, start.GetSetting("DataFilter/IndexList", new List<int>()));
            Assert.Equal(new List<string> { "Idle control", "Launch control" }, start.GetSetting("ShortcutPage/Tags", new List<string>()));
            // Height was never stored, so the default comes back.
            Assert.Equal(600, start.GetSetting("Mainform/Height", 600));
            // A value stored again replaces the old one.
            Assert.Single(XDocument.Load(file).Descendants("Width"));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void StoredSettingThatDoesNotReadAsTheAskedTypeGivesTheDefaultAndOnlyOneOrTrueSetsAFlag()
    {
        string file = TempName() + ".xml";
        // Each value here fails to read as its asked type, or is a flag spelled in an unusual way.
        File.WriteAllText(file,
            "<settings><Mainform><Width>wide</Width><Maximized>1</Maximized><ForcePerformanceMode>TRUE</ForcePerformanceMode>" +
            "<EnableStarterShortcut>yes</EnableStarterShortcut></Mainform>" +
            "<DataFilter><IndexList><int>3</int><int>x</int></IndexList></DataFilter></settings>");
        try
        {
            XmlSettingsSaver settings = new XmlSettingsSaver(file);
            // "wide" is not an integer, so the default is returned.
            Assert.Equal(800, settings.GetSetting("Mainform/Width", 800));
            // One bad item makes the whole list fall back to the default, not to the items that
            // did parse.
            Assert.Equal(new List<int> { 9 }, settings.GetSetting("DataFilter/IndexList", new List<int> { 9 }));
            // "1" counts as true.
            Assert.True(settings.GetSetting("Mainform/Maximized", false));
            // "TRUE" in capitals also counts as true.
            Assert.True(settings.GetSetting("Mainform/ForcePerformanceMode", false));
            // "yes" gives false, not the default of true.
            Assert.False(settings.GetSetting("Mainform/EnableStarterShortcut", true));
        }
        finally
        {
            File.Delete(file);
        }
    }

    private static void WriteSensorFile(string folder, string name, params string[] elements)
    {
        // Each element goes on its own indented line.
        File.WriteAllText(Path.Combine(folder, name),
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<ECUSensorDefinition version=\"1\">\n  " +
            string.Join("\n  ", elements) + "\n</ECUSensorDefinition>\n");
    }

    private static object NewSensorHandler(string folder)
    {
        return Activator.CreateInstance(typeof(main.Main).Assembly.GetType("TelveFen.SensorHandler"), folder);
    }

    private static List<object> SensorList(object sensorHandler, string sensorClass)
    {
        return ((IEnumerable)sensorHandler.GetType().GetMethod("GetSensorList").Invoke(sensorHandler, new object[] { sensorClass })).Cast<object>().ToList();
    }

    [Fact]
    public void SensorFilesLoadAsEighteenPointCurvesAndAResistanceSensorReadsAsVoltages()
    {
        string folder = TempName();
        Directory.CreateDirectory(folder);
        try
        {
            // Inputs of a resistance sensor are ohms, and this output list uses commas as
            // separators.
            WriteSensorFile(folder, "ntc.xml", "<SensorClass>NTC</SensorClass>", "<SensorName>Coolant NTC</SensorName>",
                "<SensorIndex>7</SensorIndex>", "<ResistanceSensor>true</ResistanceSensor>",
                "<InputList>45313 2490 187</InputList>", "<OutputList>-40, 25, 130</OutputList>");
            // Tab and newline both separate list values, and this unit name reads back as "kPa
            // absolute".
            WriteSensorFile(folder, "map.xml", "<SensorClass>Pressure</SensorClass>", "<SensorName>MAP 4 bar</SensorName>",
                "<SensorIndex>12</SensorIndex>", "<UnitName>kPa absolute pressure</UnitName>",
                "<InputList>0.5\t4.5</InputList>", "<OutputList>0\n400</OutputList>");
            // A predefined settings file in the same folder is no sensor.
            File.Copy(ShippedFile(Path.Combine("predef", "injector.xml")), Path.Combine(folder, "injector.xml"));

            // As main.Main's sensor pages list the sensors of a class and fill a table from one.
            object sensors = NewSensorHandler(folder);
            // The lowercase "ntc" still finds the sensor of class "NTC".
            object ntc = SensorList(sensors, "ntc").Single();
            object map = SensorList(sensors, "Pressure").Single();
            // The sensor is found again by its SensorIndex as the same object, and an index no
            // file gives returns null.
            Assert.Same(ntc, sensors.GetType().GetMethod("GetSensorByIndex").Invoke(sensors, new object[] { 7 }));
            Assert.Null(sensors.GetType().GetMethod("GetSensorByIndex").Invoke(sensors, new object[] { 0 }));

            // Short lists are padded to 18 points with their last value.
            List<double> mapIn = (List<double>)Get(map, "InputList");
            Assert.Equal(new[] { 0.5, 4.5 }.Concat(Enumerable.Repeat(4.5, 16)), mapIn);
            Assert.Equal(new[] { 0.0, 400 }.Concat(Enumerable.Repeat(400.0, 16)), (List<double>)Get(map, "OutputList"));
            Assert.Equal("kPa absolute", Get(map, "UnitName"));

            // Ohms become the volts the ECU reads through its 2490 ohm pull-up.
            List<double> ntcIn = (List<double>)Get(ntc, "InputList");
            Assert.Equal(18, ntcIn.Count);
            // 2490 ohms equals the pull-up, so this point sits in the middle of the divider.
            Assert.Equal(2.478, ntcIn[1], 3);
            // The last point is the padded 187 ohm entry, converted by the same function.
            Assert.Equal(ECUStatic.ResistanceToVoltage(187), ntcIn[17], 6);
            // Ohms fall as the temperature rises, so the volts fall too and the curve keeps its
            // order.
            Assert.True(ntcIn[0] > ntcIn[1] && ntcIn[1] > ntcIn[2]);
            // The outputs are padded with their last value, 130.
            Assert.Equal(130, ((List<double>)Get(ntc, "OutputList"))[17], 6);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void SensorFileWithNoWhitespaceBetweenItsElementsLoadsEveryElement()
    {
        string folder = TempName();
        Directory.CreateDirectory(folder);
        try
        {
            // With no whitespace nodes between elements, each element must still be read and none
            // may be skipped.
            File.WriteAllText(Path.Combine(folder, "map.xml"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><ECUSensorDefinition version=\"1\"><SensorClass>Pressure</SensorClass>" +
                "<SensorName>MAP 4 bar</SensorName><SensorIndex>12</SensorIndex><UnitName>kPa</UnitName>" +
                "<InputList>0.5 4.5</InputList><OutputList>0 400</OutputList></ECUSensorDefinition>");

            object map = SensorList(NewSensorHandler(folder), "Pressure").Single();
            Assert.Equal("MAP 4 bar", Get(map, "SensorName"));
            Assert.Equal("kPa", Get(map, "UnitName"));
            Assert.Equal(4.5, ((List<double>)Get(map, "InputList"))[17]);
            Assert.Equal(400.0, ((List<double>)Get(map, "OutputList"))[17]);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void PredefinedSensorChosenOnAnInputPageFillsItsTablesAndKeepsANameItDoesNotGive()
    {
        string folder = TempName();
        Directory.CreateDirectory(folder);
        try
        {
            WriteSensorFile(folder, "map.xml", "<SensorClass>Pressure</SensorClass>", "<SensorName>MAP 4 bar</SensorName>",
                "<SensorIndex>12</SensorIndex>", "<UnitName>kPa</UnitName>", "<SensorConverter>3</SensorConverter>",
                "<InputList>0.5 4.5</InputList>", "<OutputList>0 400</OutputList>");
            ECUSettingsHandler handler = SettingsTests.NewHandler();
            main.Main shell = ControlsRulesTests.MainWindowShell(handler);
            SetField(shell, "sensorHandler", NewSensorHandler(folder));
            // The sensor file names the sensor "MAP 4 bar", but this name must survive the fill.
            handler["CANAIN 1 Name"].ValueString = "Oil pressure";

            // As the page's sensor combo does when a predefined sensor is chosen.
            Call(shell, "FillPrefedSensorTable", handler["CANAIN 1 Table Voltage"], handler["CANAIN 1 Table Value"],
                handler["CANAIN 1 Name"], handler["CANAIN 1 Unit"], handler["CANAIN 1 Converter"], 12);

            SettingListInt16 voltage = handler["CANAIN 1 Table Voltage"].GetList();
            SettingListInt16 value = handler["CANAIN 1 Table Value"].GetList();
            // The tables hold scaled Int16 values, so they are compared to 3 decimal places.
            Assert.Equal(0.5, voltage[0], 3);
            Assert.Equal(4.5, voltage[17], 3);
            Assert.Equal(400, value[17], 3);
            Assert.Equal("Oil pressure", handler["CANAIN 1 Name"].ValueString);
            Assert.Equal("kPa", handler["CANAIN 1 Unit"].ValueString);
            // The converter comes from the file's SensorConverter element.
            Assert.Equal(3, handler["CANAIN 1 Converter"].ValueIntNoScaleNativeUnit);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void TuneMarkHoldsTheChannelValuesAtTheirIndexUntilTheMarksAreCleared()
    {
        // Boost takes channel index 4, which leaves index 3 without a channel.
        ECURealtimeDataHandler realtime = RealtimeTests.LoadHandler("<Item name=\"Boost\" index=\"4\" offset=\"4\" type=\"u16\" scale=\"1\" unit=\"\" group=\"1\"/>");
        ECUTUneMarkerHandler marks = new ECUTUneMarkerHandler();
        int updates = 0;
        // Counts UpdateEvent raises. Two marks and one clear should give 3.
        marks.UpdateEvent += (sender, e) => updates++;
        // MarkCurrentRTData is not public, so it is reached through reflection.
        MethodInfo mark = typeof(ECUTUneMarkerHandler).GetMethod("MarkCurrentRTData", Members);

        // As Ctrl+Space in main.Main marks the live values, twice: RPM 3000 then 3500.
        byte[] image = { 0xB8, 0x0B, 0x83, 0xFF, 0x96, 0x00 };
        realtime.LoadValuesFromDataBuffer(ref image, 1.0);
        mark.Invoke(marks, new object[] { realtime });
        image = new byte[] { 0xAC, 0x0D, 0x83, 0xFF, 0x96, 0x00 };
        realtime.LoadValuesFromDataBuffer(ref image, 2.0);
        mark.Invoke(marks, new object[] { realtime });

        Assert.Equal(2, marks.MarkCount);
        Assert.Equal(3000, marks.GetMarkValue(0, 0), 6);
        Assert.Equal(3500, marks.GetMarkValue(1, 0), 6);
        Assert.Equal(-12.5, marks.GetMarkValue(0, 1), 6);
        // Boost's value is stored at mark column 4, the same as its channel index.
        Assert.Equal(150, marks.GetMarkValue(0, 4), 6);
        // No channel, past the last channel, no such mark.
        Assert.Equal(0, marks.GetMarkValue(0, 3));
        Assert.Equal(0, marks.GetMarkValue(0, 5));
        Assert.Equal(0, marks.GetMarkValue(2, 0));

        // As the table's menu resets the marks.
        marks.ClearAllMarks();
        Assert.Equal(0, marks.MarkCount);
        Assert.Equal(3, updates);
    }

    [Fact]
    public void OutputPinIsOfferedOnlyOnTheUnitTypesOfTheMaskPairedWithIt()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        main.Main shell = ControlsRulesTests.MainWindowShell(handler);
        // FillOutputSettingsLists adds to these lists, so they must exist and start empty.
        foreach (string list in new[] { "auxPinsSettingsList", "ignPinsSettingsList", "injPinsSettingsList", "allVirtualPinsSettingsList", "canPinsSettingsList", "pdmPinsSettingsList", "allOutputPinsSettingsList" })
            SetField(shell, list, new List<ECUSetting>());
        SetField(shell, "allOutputPinsECUAvailabilityList", new List<ECUTypes>());
        Call(shell, "FillOutputSettingsLists");

        List<ECUSetting> pins = shell.allOutputPinsSettingsList;
        List<ECUTypes> masks = Field<List<ECUTypes>>(shell, "allOutputPinsECUAvailabilityList");
        // Pins and masks are parallel lists, so they must have the same count. Pins must be unique
        // because IndexOf returns the first match and a duplicate would read the wrong mask.
        Assert.Equal(106, pins.Count);
        Assert.Equal(pins.Count, masks.Count);
        Assert.Equal(pins.Count, pins.Distinct().Count());
        // As the outputs page shows a pin's row: the mask at the pin's place in the combined list.
        Func<string, ECUTypes, bool> offered = (pin, unit) => masks[pins.IndexOf(handler[pin])].HasFlag(unit);
        Assert.True(offered("GPO PinFunc AUX 1", ECUTypes.MINI));
        Assert.True(offered("GPO PinFunc AUX 17", ECUTypes.PRO));
        Assert.False(offered("GPO PinFunc AUX 17", ECUTypes.GEN2_RACE));
        Assert.True(offered("GPO PinFunc IGN 6", ECUTypes.STREET));
        Assert.False(offered("GPO PinFunc IGN 7", ECUTypes.STREET));
        Assert.True(offered("GPO PinFunc IGN 7", ECUTypes.RACE));
        Assert.False(offered("GPO PinFunc INJ 9", ECUTypes.RACE));
        Assert.True(offered("GPO PinFunc INJ 16", ECUTypes.GEN2_RACE));
        Assert.True(offered("Virtual inputs OutpFunc 6", ECUTypes.SPORT));
        Assert.True(offered("CANMOD PDM1 Output Func 20", ECUTypes.STREET));
        // The PDM's own pins are listed apart.
        Assert.Equal(20, Field<List<ECUSetting>>(shell, "pdmPinsSettingsList").Count);
        // PDM pins appear only in the PDM list, never in the combined one.
        Assert.DoesNotContain(handler["PDM1 PinFunction 1"], pins);
    }

    [Fact]
    public void OnlyAnInputFunctionNotTiedToAPinTypeMayBeSetOnSeveralInputs()
    {
        DINFunctions functions = new DINFunctions();
        // The lookups take the first entry of an index, so each is listed once.
        Assert.Equal(functions.allFunctionsList.Count, functions.allFunctionsList.Select(f => f.Index).Distinct().Count());

        // As the input pages decide whether a latch row is shown.
        Assert.True(functions.DINFunction_CanHaveDuplicates((int)DINFunctions.INPUTPINModes.NOTUSED));
        Assert.True(functions.DINFunction_CanHaveDuplicates(0));
        Assert.True(functions.DINFunction_CanHaveDuplicates((int)DINFunctions.INPUTPINModes.LANUCHSWITCH));
        Assert.True(functions.DINFunction_CanHaveDuplicates(88));
        Assert.False(functions.DINFunction_CanHaveDuplicates((int)DINFunctions.INPUTPINModes.TRIGTRIG));
        Assert.False(functions.DINFunction_CanHaveDuplicates((int)DINFunctions.INPUTPINModes.TRACTION_SPD_REAR_L));
        Assert.False(functions.DINFunction_CanHaveDuplicates((int)DINFunctions.INPUTPINModes.SENT1));
        Assert.False(functions.DINFunction_CanHaveDuplicates((int)DINFunctions.INPUTPINModes.DCT_PADDLE_UP));

        // As the inputs overview labels a pin: blank when unused or unknown.
        Assert.Equal("Launch 1", functions.GetShortNameFromIndex((int)DINFunctions.INPUTPINModes.LANUCHSWITCH));
        Assert.Equal("", functions.GetShortNameFromIndex((int)DINFunctions.INPUTPINModes.NOTUSED));
        Assert.Equal("", functions.GetShortNameFromIndex((int)DINFunctions.INPUTPINModes.DCT_PADDLE_UP));
    }

    private static IList NewUndoStepList()
    {
        // UndoStep is a private nested type, so the list type is built at run time to match the
        // field.
        return (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(typeof(main.Main).GetNestedType("UndoStep", BindingFlags.NonPublic)));
    }

    [Fact]
    public void EditAfterAnUndoDropsTheRedoStepsAndUndoStopsAtTheLoadedTune()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECUSetting maxRpm = handler["StarterCtrl MaxRPM"];
        main.Main shell = ControlsRulesTests.MainWindowShell(handler);
        TreeView tree = new TreeView();
        tree.Nodes.Add(new TreeNode("Engine") { Tag = "Engine" });
        tree.Nodes.Add(new TreeNode("Starter") { Tag = "Starter" });
        SetField(shell, "treeView_ECUTuning", tree);
        SetField(shell, "undoStepList", NewUndoStepList());
        SetField(shell, "settingsLoadingComplete", true);
        shell.LastSelectedTreeViewNodeTag = "Engine";

        // A tune loaded, then two edits on the starter page, each taken by the undo timer.
        maxRpm.ValueIntNoScaleNativeUnit = 4000;
        // Clearing right after the load makes 4000 the bottom of the undo history.
        Call(shell, "ClearUndoBuffer");
        shell.LastSelectedTreeViewNodeTag = "Starter";
        maxRpm.ValueIntNoScaleNativeUnit = 4500;
        Call(shell, "Timer_Tick_UndoSaveTimer", null, null);
        maxRpm.ValueIntNoScaleNativeUnit = 5000;
        // Not yet taken by the timer: undo takes it first.
        Call(shell, "UndoCommand");
        Assert.Equal(4500, maxRpm.ValueIntNoScaleNativeUnit);
        // Undo selects the tree page the edit was made on.
        Assert.Equal("Starter", tree.SelectedNode.Tag);

        Call(shell, "UndoCommand");
        // This undo goes past the loaded tune and leaves the value at 4000.
        Call(shell, "UndoCommand");
        Assert.Equal(4000, maxRpm.ValueIntNoScaleNativeUnit);
        Call(shell, "RedoCommand");
        Assert.Equal(4500, maxRpm.ValueIntNoScaleNativeUnit);

        // A new edit here drops the step with 5000.
        maxRpm.ValueIntNoScaleNativeUnit = 4700;
        Call(shell, "Timer_Tick_UndoSaveTimer", null, null);
        // The new edit dropped the redo step, so redo changes nothing.
        Call(shell, "RedoCommand");
        Assert.Equal(4700, maxRpm.ValueIntNoScaleNativeUnit);
        Call(shell, "UndoCommand");
        Assert.Equal(4500, maxRpm.ValueIntNoScaleNativeUnit);
        // Three steps remain: the loaded 4000, then 4500 and 4700.
        Assert.Equal(3, Field<IList>(shell, "undoStepList").Count);
    }

    [Fact]
    public void ShortcutsPageListsThePinnedPagesOfTheTreeByNameWithTheirKeys()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        main.Main shell = ControlsRulesTests.MainWindowShell(handler);
        TreeView tree = new TreeView(), shortcuts = new TreeView();
        TreeNode fuel = tree.Nodes.Add("Fuel");
        fuel.Nodes.Add(new TreeNode("Main fuel") { Tag = "Main fuel" });
        fuel.Nodes.Add(new TreeNode("Idle control") { Tag = "Idle control" });
        tree.Nodes.Add(new TreeNode("Launch control") { Tag = "Launch control" });
        SetField(shell, "treeView_ECUTuning", tree);
        SetField(shell, "treeView_Shortcuts", shortcuts);
        SetField(shell, "settingsPanelList", new List<CaltaVex.SettingsPanelPage>());
        // Pinned as the tree's menu pins them; a page no longer in the tree is left out.
        SetField(shell, "settingsPageTabShortCutList", new List<string> { "Launch control", "Gone page", "Idle control" });
        // Each bound key is shown after the page name in brackets.
        SetField(shell, "settingsPageFKeysShortCutList", new Dictionary<Keys, string> { { Keys.F5, "Idle control" } });

        Call(shell, "UpdateTreeViewNames");
        Call(shell, "UpdateShortcutsTreeView");

        Assert.Equal("Idle control (F5)", fuel.Nodes[1].Text);
        // Nodes without a tag keep their text.
        Assert.Equal("Fuel", tree.Nodes[0].Text);
        // The result is not in pinning order, and the page missing from the tree is left out.
        Assert.Equal(new[] { "Idle control (F5)", "Launch control" }, shortcuts.Nodes.Cast<TreeNode>().Select(n => n.Text));
        // Tags keep the plain page name, without the key suffix.
        Assert.Equal(new[] { "Idle control", "Launch control" }, shortcuts.Nodes.Cast<TreeNode>().Select(n => (string)n.Tag));
    }
}
