/*
 * Tests the realtime channel handler, its helpers and main.Main's channel naming, with no ECU
 * connected. LoadHandler builds a handler from inline XML definitions, and the decoding tests feed
 * it byte images as the ECU sends them. Other tests load the full definitions file, or call
 * main.Main's private methods by reflection on a window or shell and then read the channel names
 * they set. The CRC and data logger tests each check one small behaviour on its own.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml;
using FenleLin.ECUCom;
using Xunit;

public class RealtimeTests
{
    private const string InjectorDuty = "<Item name=\"Injector duty\" index=\"2\" offset=\"4\" type=\"wu16\" scale=\"1\" unit=\"\" group=\"1\"/>";

    /// <summary>A realtime handler with RPM and coolant temperature, and the channels given after them.</summary>
    internal static ECURealtimeDataHandler LoadHandler(string moreItems)
    {
        XmlDocument document = new XmlDocument();
        document.LoadXml(
            "<Definitions><RealtimeItems>" +
            "<Group id=\"1\" name=\"Engine\"/>" +
            "<Item name=\"RPM\" index=\"0\" offset=\"0\" type=\"u16\" scale=\"1\" unit=\"rpm\" group=\"1\"/>" +
            "<Item name=\"Coolant temp\" index=\"1\" offset=\"2\" type=\"s16\" scale=\"0.1\" unit=\"C\" group=\"1\"/>" +
            moreItems +
            "</RealtimeItems></Definitions>");
        ECURealtimeDataHandler handler = new ECURealtimeDataHandler();
        handler.LoadItemsFromXml(document.SelectSingleNode("//RealtimeItems"));
        return handler;
    }

    [Fact]
    public void RealtimeImageDecodesToTheChannelValues()
    {
        // Three two-byte channels at offsets 0, 2 and 4 make the six-byte image size asserted
        // next.
        ECURealtimeDataHandler handler = LoadHandler(InjectorDuty);
        Assert.Equal(6, handler.ECUMemAreaSizeGEN1);

        // RPM 3000, coolant -12.5 (raw -125), duty 0x8005 (top bit: tenfold, 50).
        byte[] image = { 0xB8, 0x0B, 0x83, 0xFF, 0x05, 0x80 };
        // Channel words are little-endian: B8 0B gives 0x0BB8 = 3000, and 83 FF gives 0xFF83 =
        // -125 signed, which scale 0.1 turns into -12.5.
        handler.LoadValuesFromDataBuffer(ref image, 1.0);

        Assert.Equal(3000, handler["RPM"].Value, 6);
        Assert.Equal(-12.5, handler["Coolant temp"].Value, 6);
        Assert.Equal(50, handler[2].Value, 6);
    }

    [Fact]
    public void DifferentialImageChangesOnlyTheWordsItNames()
    {
        ECURealtimeDataHandler handler = LoadHandler(InjectorDuty);
        // These four bytes name the word at offset 0 and give it 0x0DAC = 3500, which is the RPM
        // asserted below.
        byte[] changes = { 0x00, 0x00, 0xAC, 0x0D };
        handler.LoadValuesFromDifferentrialDataBuffer(ref changes, 1.0);
        // A differential update that arrives before any full image has been loaded makes the
        // handler ask for a full read.
        Assert.True(handler.DoFullECURead);

        byte[] image = { 0xB8, 0x0B, 0x83, 0xFF, 0x05, 0x00 };
        handler.LoadValuesFromDataBuffer(ref image, 1.0);
        // The flag is cleared by hand so that the final assertion shows an update after a full
        // image does not set it again.
        handler.DoFullECURead = false;
        handler.LoadValuesFromDifferentrialDataBuffer(ref changes, 2.0);

        // Only RPM takes the new value; the coolant word keeps the value from the full image.
        Assert.Equal(3500, handler["RPM"].Value, 6);
        Assert.Equal(-12.5, handler["Coolant temp"].Value, 6);
        Assert.False(handler.DoFullECURead);
    }

    [Fact]
    public void AxisOnAnUnknownChannelFallsBackToChannel61()
    {
        ECURealtimeDataHandler realtime = new ECURealtimeDataHandler();
        realtime.LoadItemsFromXMLFile();
        ECUSettingsHandler settings = new ECUSettingsHandler();
        settings.RTDataHandler = realtime;
        settings.LoadItemsFromXMLFile();

        ECUSettingDynamicTable_AxisList axis = settings["AccEnrichment Table data"].DynamicTable.XAxis;
        // 9999 names no realtime channel, so the axis falls back to 61, which is the RPM channel's
        // index in the definitions file ("RPM [61]" in the log test).
        axis.AxisDataSource = 9999;

        Assert.Equal(61, axis.AxisDataSource);
    }

    [Fact]
    public void MainWindowNamesAllTwentyFourInternalOutputChannelsWhenATuneHasLoaded()
    {
        // main.Main gives the live channels "Internal out 1..24 {x}" the descriptions typed on the
        // output pages of GPO 11..22 and 29..40 ("GPO N Textname") after every load (a tune opened, an undo, the ECU's settings read on connecting).
        ECUSettingsHandler settings = SettingsTests.NewHandler();
        // GPO 11..22 name internal outputs 1..12 and GPO 29..40 name 13..24, so GPO 40 names
        // output 24.
        settings["GPO 40 Textname"].ValueString = "Fan 2";
        main.Main shell = ControlsRulesTests.MainWindowShell(settings);
        // The shell is given the settings' own realtime handler, so the channel the method renames
        // is the one asserted below.
        shell.realtimeDataHandler = settings.RTDataHandler;
        typeof(main.Main).GetMethod("InternalOutputsHandleRTNames", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(shell, null);

        settings.SendLoadingCompletedEvent();

        Assert.Equal("Fan 2", settings.RTDataHandler["Internal out 24 {x}"].UserName);
    }

    [Fact]
    public void PinFunctionNamesTheOutputStateChannelOfThatPin()
    {
        // main.Main gives each pin's output-state channel (409 for AUX 1, Main.outputStateRTNumberAndNameDictonary)
        // the name of the function chosen on the pin.
        using (main.Main window = StartTests.OpenMainWindow())
        {
            FenleLin.Helpers.OutputFunctionTextIndex function = window.OutputFunctionsHandler.OutputPinFunctionsList(FenleLin.Helpers.OutputFunctions.OutputPinClass.LOCALGPO, window.settingsHandler).Single(f => f.Index == 115);
            window.settingsHandler["GPO PinFunc AUX 1"].ValueIntNoScaleNativeUnit = function.Index;
            typeof(main.Main).GetMethod("UpdateOutputStateRTValueNames", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, null);

            // Single fails unless exactly one channel now carries the chosen function's name.
            EcuParameter named = window.realtimeDataHandler.RealtimeDataItemsList.Single(item => item.UserName == function.Name);
            Assert.Equal("AUX 1 output {x}", named.NameFromXML);
        }
    }

    [Fact]
    public void Crc32MatchesTheStm32HardwareCrc()
    {
        // The STM32 CRC unit gives 0xDF8A8A2B for the word 0x12345678 from its reset value.
        Assert.Equal(0xDF8A8A2Bu, Crc32.Compute(BitConverter.GetBytes(0x12345678u), 4));
    }

    [Fact]
    public void SnapshotLogResetTellsItsClearedListeners()
    {
        ECURealtimeDataHandler handler = LoadHandler("");
        DataLogger log = new DataLogger();
        // The private AddSnapshot stores one sample from the handler, so Reset has data to clear.
        typeof(DataLogger).GetMethod("AddSnapshot", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(log, new object[] { handler });
        int cleared = 0;
        // The listener is added after the snapshot, so the count reflects only the clear done by
        // Reset.
        log.AddCleared((s, e) => cleared++);

        log.Reset();

        Assert.Equal(0, log.GetSampleCount());
        Assert.Equal(1, cleared);
    }
}
