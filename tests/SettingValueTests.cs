using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using FenleLin.ECUCom;
using Xunit;

// The value rules of one setting, which the pages, tune files and the ECU link all rest on: how a
// value is scaled, rounded and limited, how each type sits in the ECU's memory image, when the
// change and load events fire, and how a setting follows a live channel's scale.
public class SettingValueTests
{
    private static byte[] Bytes(byte[] image, uint address, int count)
    {
        return image.Skip((int)address).Take(count).ToArray();
    }

    [Fact]
    public void NumbersAreWrittenLowByteFirstAndReadBackWithTheirSign()
    {
        ECUSettingsHandler sent = SettingsTests.NewHandler();
        ECUSetting enable = sent["ALPL Enable"];
        ECUSetting offset = sent["AccCal Offset 1"];
        enable.ValueIntNoScaleNativeUnit = 200;
        offset.ValueIntNoScaleNativeUnit = -300;
        byte[] image = new byte[sent.ECUMemAreaSize];
        sent.SaveSettingsToDataBuffer(ECUSetting.ControllerId.MAINECU, image);
        Assert.Equal(new byte[] { 200 }, Bytes(image, enable.ECUMemAddress, 1));
        Assert.Equal(new byte[] { 0xD4, 0xFE }, Bytes(image, offset.ECUMemAddress, 2));

        // What the ECU sends back: a byte is unsigned, a 16-bit value signed.
        image[enable.ECUMemAddress] = 0xFF;
        image[offset.ECUMemAddress] = 0x00;
        image[offset.ECUMemAddress + 1] = 0x80;
        ECUSettingsHandler read = SettingsTests.NewHandler();
        read.LoadSettingsFromDataBuffer(ECUSetting.ControllerId.MAINECU, image);
        Assert.Equal(255, read["ALPL Enable"].ValueIntNoScaleNativeUnit);
        Assert.Equal(-32768, read["AccCal Offset 1"].ValueIntNoScaleNativeUnit);

        // The types the shipped definitions do not use, made as the handler makes a setting.
        Func<ECUSetting.SettingType, uint, ECUSetting> make = (type, address) => new ECUSetting(type.ToString(), type, ECUSetting.GetMinValueFromSettingType(type), ECUSetting.GetMaxValueFromSettingType(type), 1, 1, 1, address, string.Empty, ECUSetting.ControllerId.MAINECU, 1, read);
        ECUSetting word = make(ECUSetting.SettingType.UInt16, 0), counter = make(ECUSetting.SettingType.UInt32, 2), signed = make(ECUSetting.SettingType.Int32, 6);
        word.ValueIntNoScaleNativeUnit = 65535;
        counter.ValueDoubleNativeUnit = 4000000000;
        signed.ValueIntNoScaleNativeUnit = -2;
        byte[] words = new byte[10];
        foreach (ECUSetting setting in new[] { word, counter, signed })
            setting.SaveToMemBuffer(ECUSetting.ControllerId.MAINECU, ref words);
        Assert.Equal(new byte[] { 0xFF, 0xFF, 0x00, 0x28, 0x6B, 0xEE, 0xFE, 0xFF, 0xFF, 0xFF }, words);

        ECUSetting wordBack = make(ECUSetting.SettingType.UInt16, 0), counterBack = make(ECUSetting.SettingType.UInt32, 2), signedBack = make(ECUSetting.SettingType.Int32, 6);
        foreach (ECUSetting setting in new[] { wordBack, counterBack, signedBack })
            Assert.True(setting.LoadFromMemBuffer(ECUSetting.ControllerId.MAINECU, words));
        Assert.Equal(65535, wordBack.ValueIntNoScaleNativeUnit);
        Assert.Equal(4000000000, counterBack.ValueDoubleNativeUnit);
        Assert.Equal(-2, signedBack.ValueIntNoScaleNativeUnit);
    }

    [Fact]
    public void TextIsKeptAsAsciiShortOfItsFieldAndEndsInZerosInTheImage()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECUSetting name = handler["CANAIN 1 Name"];
        uint address = name.ECUMemAddress;
        Assert.Equal(15, name.ArraySizeX);

        // Zero and non-ASCII characters are dropped, then the text is cut to leave room for the
        // terminating zero.
        name.ValueString = "Oil\0 temp \u00b0C sensor";
        Assert.Equal("Oil temp C sen", name.ValueString);

        // A field that held a longer text before: nothing of it stays behind the new one.
        byte[] image = new byte[handler.ECUMemAreaSize];
        for (int i = 0; i < 15; i++)
            image[address + i] = (byte)'X';
        handler.SaveSettingsToDataBuffer(ECUSetting.ControllerId.MAINECU, image);
        Assert.Equal(Encoding.ASCII.GetBytes("Oil temp C sen\0"), Bytes(image, address, 15));
        name.ValueString = "Fuel";
        handler.SaveSettingsToDataBuffer(ECUSetting.ControllerId.MAINECU, image);
        Assert.Equal(Encoding.ASCII.GetBytes("Fuel").Concat(new byte[11]), Bytes(image, address, 15));

        // Read from the ECU, the text ends at the first zero.
        Encoding.ASCII.GetBytes("Boost\0old text").CopyTo(image, (int)address);
        ECUSettingsHandler read = SettingsTests.NewHandler();
        read.LoadSettingsFromDataBuffer(ECUSetting.ControllerId.MAINECU, image);
        Assert.Equal("Boost", read["CANAIN 1 Name"].ValueString);
    }

    [Fact]
    public void ScaledValueIsStoredInWholeStepsAndOneTheTypeCannotHoldIsClampedWhenRawOrIgnoredWhenScaled()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        // Volts in steps of 0.001 in a 16-bit signed value.
        ECUSetting voltage = handler["DBW FPS Main Voltage Closed"];
        voltage.ValueDouble = 1.2346;
        Assert.Equal(1235, voltage.ValueIntNoScaleNativeUnit);
        Assert.Equal(1.235, voltage.ValueDouble);
        voltage.ValueDouble = -1.2346;
        Assert.Equal(-1235, voltage.ValueIntNoScaleNativeUnit);

        // 40 V would be 40000 steps: the scaled value is not taken, and nothing is announced.
        int changes = 0;
        voltage.SettingChanged += (sender, e) => changes++;
        voltage.ValueDoubleNativeUnit = 40;
        Assert.Equal(-1235, voltage.ValueIntNoScaleNativeUnit);
        Assert.Equal(0, changes);

        // A raw value is held at the type's limit.
        voltage.ValueIntNoScaleNativeUnit = 40000;
        Assert.Equal(32767, voltage.ValueIntNoScaleNativeUnit);
        voltage.ValueIntNoScaleNativeUnit = -40000;
        Assert.Equal(-32768, voltage.ValueIntNoScaleNativeUnit);
        ECUSetting enable = handler["ALPL Enable"];
        enable.ValueIntNoScaleNativeUnit = 300;
        Assert.Equal(255, enable.ValueIntNoScaleNativeUnit);
        enable.ValueIntNoScaleNativeUnit = -5;
        Assert.Equal(0, enable.ValueIntNoScaleNativeUnit);
    }

    [Fact]
    public void ChangeIsAnnouncedOnlyWhenTheValueChangesButEveryImageLoadIsAnnouncedForItsControllerOnly()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECUSetting maxRpm = handler["StarterCtrl MaxRPM"];
        ECUSetting name = handler["CANAIN 1 Name"];
        ECUSetting voltage = handler["DBW FPS Main Voltage Closed"];
        ECUSetting pdmCurrent = handler["PDM1 PinCurrent 1"];
        List<string> changed = new List<string>(), loaded = new List<string>();
        foreach (ECUSetting setting in new[] { maxRpm, name, voltage, pdmCurrent })
        {
            setting.SettingChanged += (sender, e) => changed.Add(((ECUSetting)sender).Name);
            setting.SettingLoaded += (sender, e) => loaded.Add(((ECUSetting)sender).Name);
        }

        // Each is written a second time with the value it holds (the text with a zero that is
        // dropped); the PDM current is written with its own 0.
        maxRpm.ValueIntNoScaleNativeUnit = 4500;
        maxRpm.ValueIntNoScaleNativeUnit = 4500;
        name.ValueString = "Oil temp";
        name.ValueString = "Oil temp\0";
        voltage.ValueDouble = 1.235;
        voltage.ValueDouble = 1.235;
        pdmCurrent.ValueIntNoScaleNativeUnit = 0;
        Assert.Equal(new[] { "StarterCtrl MaxRPM", "CANAIN 1 Name", "DBW FPS Main Voltage Closed" }, changed);
        Assert.Empty(loaded);

        // Read back from the ECU unchanged: the main unit's settings are announced, the PDM's not.
        byte[] image = new byte[handler.ECUMemAreaSize];
        handler.SaveSettingsToDataBuffer(ECUSetting.ControllerId.MAINECU, image);
        changed.Clear();
        handler.LoadSettingsFromDataBuffer(ECUSetting.ControllerId.MAINECU, image);
        Assert.Equal(new[] { "CANAIN 1 Name", "DBW FPS Main Voltage Closed", "StarterCtrl MaxRPM" }, changed.OrderBy(n => n, StringComparer.Ordinal));

        // The pages' load event goes once to each setting the image brought.
        handler.SendLoadedEventForAllUpdatedSettings();
        Assert.Equal(new[] { "CANAIN 1 Name", "DBW FPS Main Voltage Closed", "StarterCtrl MaxRPM" }, loaded.OrderBy(n => n, StringComparer.Ordinal));
        handler.SendLoadedEventForAllUpdatedSettings();
        Assert.Equal(3, loaded.Count);
    }

    [Fact]
    public void ListEntriesAndTableCellsAreSignedWordsAndTheTableIsReadRowByRow()
    {
        ECUSettingsHandler sent = SettingsTests.NewHandler();
        ECUSetting voltages = sent["CLTSensor Input Voltage"];
        ECUSetting temperatures = sent["CLTSensor Output Temperature"];
        voltages.GetList()[0] = 4.5;
        temperatures.GetList()[17] = -40;
        byte[] image = new byte[sent.ECUMemAreaSize];
        sent.SaveSettingsToDataBuffer(ECUSetting.ControllerId.MAINECU, image);
        Assert.Equal(new byte[] { 0x94, 0x11 }, Bytes(image, voltages.ECUMemAddress, 2));
        Assert.Equal(new byte[] { 0xD8, 0xFF }, Bytes(image, temperatures.ECUMemAddress + 17 * 2, 2));

        // A 16 by 16 table: cell (3, 1) is the fourth cell of the second row.
        ECUSetting trim = sent["CoeffETtrim"];
        image[trim.ECUMemAddress + (1 * 16 + 3) * 2] = 0xFB;
        image[trim.ECUMemAddress + (1 * 16 + 3) * 2 + 1] = 0xFF;
        ECUSettingsHandler read = SettingsTests.NewHandler();
        read.LoadSettingsFromDataBuffer(ECUSetting.ControllerId.MAINECU, image);
        MapTable table = read["CoeffETtrim"].GetTable();
        Assert.Equal(-5, table[3, 1]);
        Assert.Equal(0, table[1, 3]);
        Assert.Equal(4.5, read["CLTSensor Input Voltage"].GetList()[0], 6);
        Assert.Equal(-40, read["CLTSensor Output Temperature"].GetList()[17]);
    }

    [Fact]
    public void LinkedChannelGivesTheSettingItsScaleAndRangeAndOnlyAScaleChangeIsAnnounced()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECUSetting level = handler["WarnSys CH1 Level1"];
        level.ValueIntNoScaleNativeUnit = 1500;
        int scaleChanges = 0;
        level.ScaleChanged += (sender, e) => scaleChanges++;

        // As the warning page links its levels to the chosen channel: the stored steps keep their
        // count and are shown in the channel's scale.
        level.LinkScaleAndRangeToRTDataItem(handler.RTDataHandler["MAP"]);
        Assert.Equal(0.1, level.Scale);
        Assert.Equal(150, level.ValueDouble, 6);
        Assert.Equal(new[] { 0, 6553.5 }, new[] { level.MinVal, level.MaxVal });
        Assert.Equal(1, scaleChanges);

        // Another channel of the same scale brings only its range.
        level.LinkScaleAndRangeToRTDataItem(handler.RTDataHandler["Coolant temp"]);
        Assert.Equal(new[] { -3276.8, 3276.7 }, new[] { level.MinVal, level.MaxVal });
        Assert.Equal(1, scaleChanges);

        level.LinkScaleAndRangeToRTDataItem(handler.RTDataHandler["RPM"]);
        Assert.Equal(1500, level.ValueDouble, 6);
        Assert.Equal(65535, level.MaxVal);
        Assert.Equal(2, scaleChanges);
    }

    [Fact]
    public void FileHoldsANumberInStepsOfItsDefaultScaleAndAnOlderFileIsRescaled()
    {
        ECUSettingsHandler saved = SettingsTests.NewHandler();
        ECUSetting level = saved["WarnSys CH1 Level1"];
        level.LinkScaleAndRangeToRTDataItem(saved.RTDataHandler["MAP"]);
        level.ValueDouble = 150;
        saved.saveAsFileSoftwareVersion = new Version(1, 100);
        string file = saved.SaveSettingsToFile(Path.Combine(Path.GetTempPath(), "SettingValueTests-" + Guid.NewGuid().ToString("N")), false);
        try
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            Assert.Equal("1500", doc.DocumentElement.SelectSingleNode("item1[@name='WarnSys CH1 Level1']").InnerText);

            // Opened before the page links the level to its channel, it keeps its 1500 steps.
            ECUSettingsHandler opened = SettingsTests.NewHandler();
            Assert.True(opened.LoadSettingsFromFile(file, false));
            Assert.Equal(1500, opened["WarnSys CH1 Level1"].ValueIntNoScaleNativeUnit);
            opened["WarnSys CH1 Level1"].LinkScaleAndRangeToRTDataItem(opened.RTDataHandler["MAP"]);
            Assert.Equal(150, opened["WarnSys CH1 Level1"].ValueDouble, 6);

            // A setting whose definition rescales files older than 1.120 (rescaleBefore,
            // rescaleFactor); a file of 1.120 loads as it is.
            ECUSettingsHandler upgraded = SettingsTests.NewHandler();
            upgraded["WarnSys CH1 Level1"].updateRescaleVersion = new Version(1, 120);
            upgraded["WarnSys CH1 Level1"].updateRescaleValue = 0.1;
            Assert.True(upgraded.LoadSettingsFromFile(file, false));
            Assert.Equal(150, upgraded["WarnSys CH1 Level1"].ValueIntNoScaleNativeUnit);
            doc.DocumentElement.SetAttribute("SoftwareVersion", "1.120");
            doc.Save(file);
            Assert.True(upgraded.LoadSettingsFromFile(file, false));
            Assert.Equal(1500, upgraded["WarnSys CH1 Level1"].ValueIntNoScaleNativeUnit);
        }
        finally
        {
            File.Delete(file);
        }
    }
}
