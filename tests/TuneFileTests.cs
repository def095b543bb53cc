/*
 * These tests check how settings handlers keep their values across tune files and ECU memory
 * images. Each test builds handlers with SettingsTests.NewHandler and changes plain values, or
 * changes dynamic tables through EditTable. It then saves the handler with SaveSettingsToFile or
 * SaveSettingsToDataBuffer, loads the result into a fresh handler, and asserts on what that
 * handler holds. Some tests edit the saved XML first, to stand in for an older file, an unreadable
 * value or an unknown setting. Files go under unique temp names and are deleted in finally blocks.
 * The one test that changes static status-message hooks restores them afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using FenleLin.ECUCom;
using Xunit;

// Tune files and the settings behind them: what open, save as, compare, partial import and the
// memory images written to the ECU keep and leave out, and how they treat a bad file or image.
public class TuneFileTests
{
    /// <summary>
    /// The dynamic table most tests edit. The compare test also lists this name literally in its
    /// expected result, so renaming it means changing that list too.
    /// </summary>
    private const string TableName = "AccEnrichment Table data";

    private static string TempName()
    {
        // The name has no extension. SaveSettingsToFile returns the path it actually wrote, with
        // the tune extension added, so tests delete that returned path rather than this one.
        return Path.Combine(Path.GetTempPath(), "TuneFileTests-" + Guid.NewGuid().ToString("N"));
    }

    // A table edited as the table editor does it: sizes and axis channels set, a second page added,
    // axes and cells filled in, then the table refitted into the dynamic memory area.
    private static ECUSettingDynamicTable EditTable(ECUSettingsHandler handler, string name, int cellOffset)
    {
        TableSetting table = handler[name].DynamicTable;
        table.XAxis.AxisDataSource = (int)ECURealtimeDataHandler.RTDataItems.RPM;
        table.YAxis.AxisDataSource = (int)ECURealtimeDataHandler.RTDataItems.MAP;
        table.XAxis.AxisCellCount = 4;
        table.YAxis.AxisCellCount = 3;
        table.ZAxis.AxisCellCount = 2;
        table.XAxis.SetFromListInDisplayUnits(new List<double> { 1000, 2000, 3000, 4000 });
        table.YAxis.SetFromListInDisplayUnits(new List<double> { 40, 70, 100 });
        table.ZAxis.SetFromListInDisplayUnits(new List<double> { 0, 1 });
        // The loop below writes pages 0 and 1, so the second page has to exist before it runs,
        // matching the Z axis count of 2.
        table.TablePages.Add(table.GetNewClearTablePage);
        // Each cell becomes cellOffset + 100 * page + 10 * y + x. With offset 0, page 1 cell [3,
        // 2] is 100 + 20 + 3 = 123 and page 0 cell [2, 1] is 12, which are the values the tests
        // check.
        for (int z = 0; z < 2; z++)
        {
            double[,] cells = new double[4, 3];
            for (int x = 0; x < 4; x++)
                for (int y = 0; y < 3; y++)
                    cells[x, y] = cellOffset + 100 * z + 10 * y + x;
            table.TablePages[z].SetTableDataAndSize(cells);
        }
        // Only the Y axis is stepped, so a load that copied one axis's mode onto the other would
        // fail the separate X and Y checks.
        table.StepModeYAxis = true;
        // The refit result is asserted so that a failed refit stops the test at the edit instead
        // of surfacing as a confusing mismatch later.
        Assert.True(table.RefitTable());
        return table;
    }

    [Fact]
    public void DynamicTableLoadsBackFromAFileWithItsAxesPagesAndModes()
    {
        ECUSettingsHandler saved = SettingsTests.NewHandler();
        EditTable(saved, TableName, 0);
        string file = saved.SaveSettingsToFile(TempName(), false);
        try
        {
            ECUSettingsHandler loaded = SettingsTests.NewHandler();
            // True is expected for a file written by the same program with nothing removed or
            // altered.
            Assert.True(loaded.LoadSettingsFromFile(file, false));

            ECUSettingDynamicTable table = loaded[TableName].DynamicTable;
            Assert.Equal(new[] { 4, 3, 2 }, new[] { table.XAxis.AxisCellCount, table.YAxis.AxisCellCount, table.ZAxis.AxisCellCount });
            Assert.Equal((int)ECURealtimeDataHandler.RTDataItems.RPM, table.XAxis.AxisDataSource);
            Assert.Equal((int)ECURealtimeDataHandler.RTDataItems.MAP, table.YAxis.AxisDataSource);
            // Values are rounded to six decimals so floating differences from the display-unit
            // conversion on set and get do not fail an otherwise equal list.
            Assert.Equal(new[] { 1000.0, 2000, 3000, 4000 }, table.XAxis.GetList.Select(v => Math.Round(v, 6)));
            Assert.Equal(new[] { 40.0, 70, 100 }, table.YAxis.GetList.Select(v => Math.Round(v, 6)));
            Assert.Equal(2, table.TablePages.Count);
            // The third argument is the decimal precision. 123 is page 1 cell [3, 2] from
            // EditTable with offset 0.
            Assert.Equal(123, table.TablePages[1][3, 2], 6);
            Assert.True(table.StepModeYAxis);
            Assert.False(table.StepModeXAxis);
            // As the compare and the open-tune check see it.
            Assert.True(saved[TableName].EqualTo(loaded[TableName]));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void CompareListsChangedTableCellsAndChannelsButNotSettingsMissingFromTheFile()
    {
        ECUSettingsHandler current = SettingsTests.NewHandler();
        EditTable(current, TableName, 0);
        EditTable(current, "Afterstart IdleDutyTable data", 0);
        current["StarterCtrl MaxRPM"].ValueIntNoScaleNativeUnit = 4500;
        string file = current.SaveSettingsToFile(TempName(), false);
        try
        {
            // A file saved before StarterCtrl MaxRPM existed.
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(file);
            // Settings are stored as item1 elements under the root, keyed by their name attribute.
            XmlNode maxRpm = doc.DocumentElement.SelectSingleNode("item1[@name='StarterCtrl MaxRPM']");
            maxRpm.ParentNode.RemoveChild(maxRpm);
            doc.Save(file);

            // This cell held 112 (100 + 10 + 2); only the cell data changes, not the table's
            // shape.
            current[TableName].DynamicTable.TablePages[1][2, 1] = 55;
            // Only an axis channel changes here, with no cell data changed, so this table must
            // still be listed.
            current["Afterstart IdleDutyTable data"].DynamicTable.YAxis.AxisDataSource = (int)ECURealtimeDataHandler.RTDataItems.MAINTABLE_CLT;
            current["StarterCtrl MaxRPM"].ValueIntNoScaleNativeUnit = 5000;

            // As CompareTuneDialog lists the settings that differ from the file.
            ECUSettingsHandler fileSettings = SettingsTests.NewHandler();
            fileSettings.LoadSettingsFromFile(file, false);
            // Where and Select keep SettingsList order, which is the order the expected array
            // relies on. StarterCtrl MaxRPM changed from 4500 to 5000 yet is expected to be
            // absent, because the file no longer has it.
            List<string> differing = current.SettingsList.Where(s => !s.EqualTo(fileSettings[s.Name])).Select(s => s.Name).ToList();

            Assert.Equal(new[] { "AccEnrichment Table data", "Afterstart IdleDutyTable data" }, differing);
        }
        finally
        {
            File.Delete(file);
        }
    }
    [Fact]
    public void DynamicTablesGoThroughTheMemoryImageIntact()
    {
        // In a new handler every table sits at the start of the dynamic area: writing the image
        // moves them apart first.
        ECUSettingsHandler sent = SettingsTests.NewHandler();
        EditTable(sent, TableName, 0);
        // A cell of a second, unedited table is set so the read-back shows that moving tables
        // apart in the image did not overwrite one table with another.
        sent["Afterstart IdleDutyTable data"].DynamicTable.TablePages[0][0, 0] = 7;
        // The buffer is sized to the handler's whole memory area; SaveSettingsToDataBuffer fills
        // it in place.
        byte[] image = new byte[sent.ECUMemAreaSize];
        sent.SaveSettingsToDataBuffer(ECUSetting.ControllerId.MAINECU, image);

        ECUSettingsHandler read = SettingsTests.NewHandler();
        Assert.True(read.LoadSettingsFromDataBuffer(ECUSetting.ControllerId.MAINECU, image));

        ECUSettingDynamicTable table = read[TableName].DynamicTable;
        Assert.Equal(new[] { 4, 3, 2 }, new[] { table.XAxis.AxisCellCount, table.YAxis.AxisCellCount, table.ZAxis.AxisCellCount });
        Assert.Equal((int)ECURealtimeDataHandler.RTDataItems.MAP, table.YAxis.AxisDataSource);
        Assert.Equal(new[] { 40.0, 70, 100 }, table.YAxis.GetList.Select(v => Math.Round(v, 6)));
        Assert.Equal(123, table.TablePages[1][3, 2], 6);
        // 12 is page 0 cell [2, 1] from EditTable (10 * 1 + 2), so both pages survive, not just
        // the last one written.
        Assert.Equal(12, table.TablePages[0][2, 1], 6);
        Assert.True(table.StepModeYAxis);
        Assert.Equal(7, read["Afterstart IdleDutyTable data"].DynamicTable.TablePages[0][0, 0], 6);
    }

    [Fact]
    public void TableWithABrokenPageInTheImageIsNotLoadedAndKeepsItsValues()
    {
        ECUSettingsHandler sent = SettingsTests.NewHandler();
        ECUSettingDynamicTable sentTable = EditTable(sent, TableName, 0);
        sent["StarterCtrl MaxRPM"].ValueIntNoScaleNativeUnit = 4500;
        byte[] image = new byte[sent.ECUMemAreaSize];
        sent.SaveSettingsToDataBuffer(ECUSetting.ControllerId.MAINECU, image);
        // One cell of the second page changed on the way.
        image[sent.DynamicMemoryHandler.DynamicMemoryStartAddr + sentTable.TablePages[1].DynamicMemoryAddress + 1 + 2 * 5] ^= 0x40;

        ECUSettingsHandler read = SettingsTests.NewHandler();
        // The reading handler's table gets offset 1000 so its own cells can be told apart from the
        // sent ones after the failed load.
        EditTable(read, TableName, 1000);
        List<string> messages = new List<string>();
        // The failure is reported through the static status-message event, so the test collects
        // messages in a list instead of a window.
        main.Main.AddConnectionStatusMessageDelegate showMessage = messages.Add;
        main.Main.UpdateConnectionStatusMessage.OnNewStatusMessage += showMessage;
        // A main window closed by an earlier test, on another thread, would take the message to that thread.
        System.Windows.Forms.Form window = main.Main.UpdateConnectionStatusMessage.mainwin;
        main.Main.UpdateConnectionStatusMessage.mainwin = null;
        try
        {
            // The load as a whole reports false when one table page cannot be loaded.
            Assert.False(read.LoadSettingsFromDataBuffer(ECUSetting.ControllerId.MAINECU, image));
        }
        finally
        {
            // The static hooks are restored in finally so later tests see them unchanged even if
            // the assertion above fails.
            main.Main.UpdateConnectionStatusMessage.mainwin = window;
            main.Main.UpdateConnectionStatusMessage.OnNewStatusMessage -= showMessage;
        }

        // Matches the exact message text, the failing table's name appended to a fixed prefix.
        Assert.Contains("FAILED TO LOAD PAGE! " + TableName, messages);
        ECUSettingDynamicTable table = read[TableName].DynamicTable;
        // Both pages keep the reading handler's values, including page 0, which was not damaged in
        // the image.
        Assert.Equal(1000, table.TablePages[0][0, 0], 6);
        Assert.Equal(1123, table.TablePages[1][3, 2], 6);
        // The reading handler never set this value, so 4500 can only come from the image: settings
        // other than the broken table still load.
        Assert.Equal(4500, read["StarterCtrl MaxRPM"].ValueIntNoScaleNativeUnit);
    }
    [Fact]
    public void OpenedFileSetsTheTuneHeaderAndAPartialLoadLeavesItAsItWas()
    {
        ECUSettingsHandler saved = SettingsTests.NewHandler();
        saved.ECUType = ECUSettingsHandler.ECUTypes.MINI;
        saved.ecuVersion.hwSerial = "K7Q2";
        saved.ecuVersion.hwRevision = 3;
        saved.saveAsFileSoftwareVersion = new Version(1, 150);
        saved["StarterCtrl MaxRPM"].ValueIntNoScaleNativeUnit = 4500;
        string file = saved.SaveSettingsToFile(TempName(), false);
        try
        {
            // What main.Main's open checks against the program's version.
            Assert.Equal(new Version(1, 150), ECUSettingsHandler.GetSoftwareVFromFile(file));

            ECUSettingsHandler offline = SettingsTests.NewHandler();
            offline.LoadSettingsFromFile(file, false);
            Assert.Equal(ECUSettingsHandler.ECUTypes.MINI, offline.ECUType);
            Assert.Equal(new Version(1, 150), offline.loadedFileSoftwareVersion);
            Assert.Equal("K7Q2", offline.ecuVersion.hwSerial);
            Assert.Equal(3, offline.ecuVersion.hwRevision);

            // Online, the connected unit's own serial and revision stay.
            ECUSettingsHandler online = SettingsTests.NewHandler();
            // Being online is what keeps the connected unit's serial and revision over the file's.
            online.IsOnline = true;
            online.ecuVersion.hwSerial = "LIVE1";
            online.ecuVersion.hwRevision = 5;
            online.LoadSettingsFromFile(file, false);
            Assert.Equal("LIVE1", online.ecuVersion.hwSerial);
            Assert.Equal(5, online.ecuVersion.hwRevision);

            // A predefined file loaded over the open tune brings its values only.
            ECUSettingsHandler partial = SettingsTests.NewHandler();
            partial.ECUType = ECUSettingsHandler.ECUTypes.GEN2_RACE;
            partial.ecuVersion.hwSerial = "P1";
            // The partial load takes setting values but leaves ECU type, serial and loaded file
            // version as the handler already had them.
            Assert.True(partial.LoadPartialSettingsFromFile(file));
            Assert.Equal(4500, partial["StarterCtrl MaxRPM"].ValueIntNoScaleNativeUnit);
            Assert.Equal(ECUSettingsHandler.ECUTypes.GEN2_RACE, partial.ECUType);
            Assert.Equal("P1", partial.ecuVersion.hwSerial);
            // It stays 0.0 rather than taking 1.150 from the file.
            Assert.Equal(new Version(0, 0), partial.loadedFileSoftwareVersion);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void FirmwareUpdateTakesFromTheDefaultsOnlyTheAddedOrNamedSettings()
    {
        ECUSettingsHandler defaults = SettingsTests.NewHandler();
        defaults["StarterCtrl MaxRPM"].ValueIntNoScaleNativeUnit = 4500;
        defaults["StarterCtrl Mode"].ValueIntNoScaleNativeUnit = 2;
        defaults["Fuel Injflow"].ValueIntNoScaleNativeUnit = 620;
        defaults["PDM1 PinCurrent 1"].ValueIntNoScaleNativeUnit = -150;
        string file = defaults.SaveSettingsToFile(TempName(), false);
        try
        {
            ECUSettingsHandler updated = SettingsTests.NewHandler();
            // As the definitions' newIn marks them.
            updated["StarterCtrl MaxRPM"].newInVersion = new Version(1, 160);
            updated["StarterCtrl Mode"].newInVersion = new Version(1, 140);
            updated["PDM1 PinCurrent 1"].newInVersion = new Version(1, 160);
            updated["StarterCtrl Mode"].ValueIntNoScaleNativeUnit = 1;
            Version oldFirmware = new Version(1, 150);
            // Only one setting counts as added for MAINECU even though two are marked 1.160.
            Assert.Equal(1, updated.GetAddedSettingsCount(oldFirmware, ECUSetting.ControllerId.MAINECU));

            // Only MaxRPM is taken. Mode keeps its 1 because it existed in 1.140, Fuel Injflow is
            // not marked, and PDM1 PinCurrent 1 stays 0 as the assertions show.
            updated.LoadSettingsFromFile(file, oldFirmware, ECUSetting.ControllerId.MAINECU, true);
            Assert.Equal(4500, updated["StarterCtrl MaxRPM"].ValueIntNoScaleNativeUnit);
            Assert.Equal(1, updated["StarterCtrl Mode"].ValueIntNoScaleNativeUnit);
            Assert.Equal(0, updated["Fuel Injflow"].ValueIntNoScaleNativeUnit);
            Assert.Equal(0, updated["PDM1 PinCurrent 1"].ValueIntNoScaleNativeUnit);

            // Settings a firmware step resets by name.
            Assert.True(updated.ImportNamedSettingsFromFile(file, new List<string> { "Fuel Injflow" }));
            Assert.Equal(620, updated["Fuel Injflow"].ValueIntNoScaleNativeUnit);
            Assert.Equal(1, updated["StarterCtrl Mode"].ValueIntNoScaleNativeUnit);
            Assert.Equal(0, updated["PDM1 PinCurrent 1"].ValueIntNoScaleNativeUnit);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void UnreadableValueIsLeftAsItWasAndTheOthersStillLoad()
    {
        ECUSettingsHandler saved = SettingsTests.NewHandler();
        saved["Fuel Injflow"].ValueIntNoScaleNativeUnit = 620;
        saved["StarterCtrl MaxRPM"].ValueIntNoScaleNativeUnit = 4500;
        string file = saved.SaveSettingsToFile(TempName(), false);
        try
        {
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(file);
            // A value that does not parse as a number.
            doc.DocumentElement.SelectSingleNode("item1[@name='Fuel Injflow']").InnerText = "a lot";
            // A setting of a newer program version, unknown here.
            XmlElement unknown = doc.CreateElement("item1");
            unknown.SetAttribute("name", "TuneFileTests Setting Of A Newer Version");
            unknown.InnerText = "12";
            // Prepending puts the unknown setting first, so the load has to get past it before
            // reaching any known setting.
            doc.DocumentElement.PrependChild(unknown);
            doc.Save(file);

            ECUSettingsHandler open = SettingsTests.NewHandler();
            open["Fuel Injflow"].ValueIntNoScaleNativeUnit = 400;
            // The load reports false with these two changes in the file, but does not stop.
            Assert.False(open.LoadSettingsFromFile(file, false));

            // The unreadable value leaves the handler's own 400 in place, not a default.
            Assert.Equal(400, open["Fuel Injflow"].ValueIntNoScaleNativeUnit);
            // It comes after the unreadable one in the file.
            Assert.Equal(4500, open["StarterCtrl MaxRPM"].ValueIntNoScaleNativeUnit);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void SaveAsAddsTheTuneExtensionOnlyToANameWithoutOne()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        string bare = TempName();
        string withExtension = TempName() + ECUSettingsHandler.TuneFileExtension;
        // A dot followed by words is part of the name, not an extension.
        string dotted = TempName() + "-v1. final";
        List<string> written = new List<string>();
        try
        {
            written.Add(handler.SaveSettingsToFile(bare, false));
            written.Add(handler.SaveSettingsToFile(withExtension, false));
            written.Add(handler.SaveSettingsToFile(dotted, false));

            // A name that already ends in the tune extension is written as given, not doubled.
            Assert.Equal(new[] { bare + ECUSettingsHandler.TuneFileExtension, withExtension, dotted + ECUSettingsHandler.TuneFileExtension }, written);
            Assert.All(written, f => Assert.True(File.Exists(f)));
        }
        finally
        {
            // Only paths the saves returned are deleted, so files saved before a failing save are
            // still cleaned up.
            written.ForEach(File.Delete);
        }
    }

    [Fact]
    public void OldTuneImportKeepsATablesSteppedMode()
    {
        ECUSettingsOldTuneUpgrade upgrade = new ECUSettingsOldTuneUpgrade { NewSettingsHandler = SettingsTests.NewHandler() };
        // The old tune's handler as ImportSettings makes it: the legacy settings loaded too.
        ECUSettingsHandler old = new ECUSettingsHandler { RTDataHandler = upgrade.RTDataHandler };
        old.LoadItemsFromXMLFile(true);
        old["VE Table 1 X size"].ValueIntNoScaleNativeUnit = 4;
        old["VE Table 1 Y size"].ValueIntNoScaleNativeUnit = 3;
        old["VE Table 1 X dataitem"].ValueIntNoScaleNativeUnit = (int)ECURealtimeDataHandler.RTDataItems.RPM;
        old["VE Table 1 Y dataitem"].ValueIntNoScaleNativeUnit = (int)ECURealtimeDataHandler.RTDataItems.MAP;
        // The test expects this interpolate value to come out as stepped on both axes after
        // conversion.
        old["VE Table 1 InterpolateMode"].ValueIntNoScaleNativeUnit = 161;
        // The conversion of one old variable-axis table, as ImportSettings runs it for each.
        Type[] parameters = new[] { typeof(ECUSettingsHandler) }.Concat(Enumerable.Repeat(typeof(string), 9)).ToArray();
        // The method is private and called by reflection. If it is renamed or its signature
        // changes, GetMethod returns null and Invoke throws a NullReferenceException. The
        // arguments follow the order of the parameter types.
        typeof(ECUSettingsOldTuneUpgrade).GetMethod("ImportOldVariableAxisTableToDynamicTable", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, parameters, null)
            .Invoke(upgrade, new object[] { old, "VE Table 1", "VE Table 1 RPM axis", "VE Table 1 Load axis", "VE Table 1", "VE Table 1 X size", "VE Table 1 Y size", "VE Table 1 X dataitem", "VE Table 1 Y dataitem", "VE Table 1 InterpolateMode" });

        ECUSettingDynamicTable table = upgrade.NewSettingsHandler["VE Table 1 data"].DynamicTable;
        Assert.Equal(new[] { 4, 3 }, new[] { table.XAxis.AxisCellCount, table.YAxis.AxisCellCount });
        Assert.True(table.StepModeXAxis && table.StepModeYAxis);
    }
}
