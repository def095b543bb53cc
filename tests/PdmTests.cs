using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenleLin.ECUCom;
using Xunit;

// The power-distribution module's parts that run without an ECU link: its own settings image, its
// version record, the PDM firmware update's checks before it connects and the PDM page
// names main.Main gives.
public class PdmTests
{
    private const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;

    /// <summary>
    /// Builds one Intel HEX line: ":", byte count, 16-bit address, record type, data, then the
    /// two's complement of the byte sum. HexRecord(1, 0) gives ":00000001FF", the end-of-file
    /// record.
    /// </summary>
    private static string HexRecord(int type, int address, params byte[] data)
    {
        int sum = data.Length + (address >> 8) + (address & 0xFF) + type + data.Sum(b => b);
        return ":" + data.Length.ToString("X2") + address.ToString("X4") + type.ToString("X2")
            + string.Concat(data.Select(b => b.ToString("X2"))) + ((256 - (sum & 0xFF)) & 0xFF).ToString("X2") + "\n";
    }

    // Closes each message box that opens while the action runs; returns how many there were.
    private static int ClosingMessageBoxes(Action action)
    {
        int boxes = 0;
        // A timer is needed because each box is modal and blocks the action until it closes.
        Timer closeBox = new Timer { Interval = 50 };
        closeBox.Tick += (sender, e) =>
        {
            Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
            if (box == null || !box.Visible)
                return;
            boxes++;
            box.Close();
        };
        closeBox.Start();
        action();
        closeBox.Stop();
        return boxes;
    }

    [Fact]
    public void PdmImageEndsAtItsLastSettingAndNeitherImageCarriesTheOtherUnitsSettings()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        ECUSetting pdmFirst = handler["PDM1 5V Supply Mode"];
        ECUSetting pdmLast = handler["PDMGPO 9 Output Invert"];
        // This main-unit setting shares address 0 with pdmFirst; the two images are told apart by
        // ControllerId.
        ECUSetting ecuAtZero = handler.SettingsList.First(s => s.ECUIndex == ECUSetting.ControllerId.MAINECU && s.ECUMemAddress == 0);
        Assert.Equal(0u, pdmFirst.ECUMemAddress);

        // The PDM image ends with the byte of its highest setting, whatever the unit type.
        Assert.Equal((int)(pdmLast.ECUMemAddress + pdmLast.ECUMemSize), handler.PDMMemAreaSize);
        handler.ECUType = ECUSettingsHandler.ECUTypes.GEN2_RACE;
        Assert.Equal((int)(pdmLast.ECUMemAddress + pdmLast.ECUMemSize), handler.PDMMemAreaSize);

        pdmFirst.ValueIntNoScaleNativeUnit = 2;
        pdmLast.ValueIntNoScaleNativeUnit = 1;
        // pdmFirst is 2 and ecuAtZero is 0 at the same address, so a 2 in ecuImage[0] would mean a
        // PDM value went into the ECU image.
        ecuAtZero.ValueIntNoScaleNativeUnit = 0;
        byte[] pdmImage = new byte[handler.PDMMemAreaSize];
        handler.SaveSettingsToDataBuffer(ECUSetting.ControllerId.Pdm1, ref pdmImage);
        Assert.Equal(2, pdmImage[0]);
        Assert.Equal(1, pdmImage[pdmImage.Length - 1]);
        byte[] ecuImage = new byte[handler.ECUMemAreaSize];
        handler.SaveSettingsToDataBuffer(ECUSetting.ControllerId.MAINECU, ecuImage);
        Assert.Equal(0, ecuImage[0]);

        // A PDM image read back changes the PDM's settings only; the ECU's keep their values.
        byte[] readPdm = Enumerable.Repeat((byte)7, handler.PDMMemAreaSize).ToArray();
        Assert.True(handler.LoadSettingsFromDataBuffer(ECUSetting.ControllerId.Pdm1, readPdm));
        Assert.Equal(7, pdmFirst.ValueIntNoScaleNativeUnit);
        Assert.Equal(0, ecuAtZero.ValueIntNoScaleNativeUnit);
    }

    [Fact]
    public void PdmVersionFillsThePdmRecordAndLeavesTheEcusRecordTypeAndLogInfoAlone()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        handler.ECUType = ECUSettingsHandler.ECUTypes.RACE;
        handler.ecuVersion.hwSerial = "ECU1";
        string logSerial = ECUSettingsHandler.EcuSerial;
        // hwLevel 6 would make a main unit a GEN2 RACE.
        ECUConnection.ECUVersionStruct pdm = new ECUConnection.ECUVersionStruct { fwVersion = 142, build = 9, hwVersion = 3, hwLevel = 6, serial = 36 * 36 + 10 };

        // As FirmwareUpdatePDM records the version it read before its backup.
        handler.SetECUVersionData(ECUSetting.ControllerId.Pdm1, pdm);

        // Version 1.142.9 comes from fwVersion 142 and build 9. Serial 36·36 + 10 = 1306 is "10A"
        // in base 36 (1·36² + 0·36 + A).
        Assert.Equal(new Version(1, 142, 9), handler.pdmVersion.fwVersion);
        Assert.Equal(new Version(1, 142), handler.pdm1Version.fwVersionNoBuild);
        Assert.Equal("10A", handler.pdm1Version.hwSerial);
        Assert.Equal(3, handler.pdm1Version.hwRevision);
        Assert.Equal(new Version(0, 0), handler.pdm2Version.fwVersion);
        Assert.Equal("ECU1", handler.ecuVersion.hwSerial);
        Assert.Equal(new Version(0, 0), handler.ecuVersion.fwVersion);
        Assert.Equal(ECUSettingsHandler.ECUTypes.RACE, handler.ECUType);
        Assert.Equal(logSerial, ECUSettingsHandler.EcuSerial);
    }

    [Fact]
    public void PdmUpdateRefusesAProgramNotAtTheMainProgramAddressOrUnreadableBeforeConnecting()
    {
        new FenleLin.Helpers.HelpHandler();
        // The first program's only data lies at 0x08008000 (base 0x0800 from the type 4 record,
        // offset 0x8000), not at the main program start address. The second has no data and fails
        // to load.
        foreach (string program in new[]
        {
            HexRecord(4, 0, 0x08, 0x00) + HexRecord(0, 0x8000, 0x01, 0x02) + HexRecord(1, 0),
            HexRecord(4, 0, 0x08, 0x00) + HexRecord(1, 0),
        })
        {
            FirmwareFileLoader loader = new FirmwareFileLoader();
            loader.fwFile.version = new Version(1, 150, 3);
            loader.fwFile.fwData1 = program;
            using (main.FirmwareUpdatePDM dialog = new main.FirmwareUpdatePDM(ControlsRulesTests.MainWindowShell(SettingsTests.NewHandler())))
            {
                dialog.SetFWLoader(loader);
                dialog.Show();
                TextBox progress = (TextBox)typeof(main.FirmwareUpdatePDM).GetField("textBox_prog", Hidden).GetValue(dialog);
                Button begin = (Button)typeof(main.FirmwareUpdatePDM).GetField("button_DLFirmware", Hidden).GetValue(dialog);
                Button close = (Button)typeof(main.FirmwareUpdatePDM).GetField("button_Close", Hidden).GetValue(dialog);
                Assert.StartsWith("Update firmware to version 1.150.3\r\n", progress.Text);

                // The refusal comes before the link, with one error box.
                Assert.Equal(1, ClosingMessageBoxes(() => begin.PerformClick()));

                // HexRecord(0, 0x8000, 1, 2) starts ":02800000" (two bytes, address 8000, type
                // 00), so only the first program carries it.
                string reason = program.Contains(":02800000") ? "FlashMainProgramStartAddr != hexLoader.startAddr" : "Failed to load .hex file";
                Assert.Equal("Update firmware to version 1.150.3\r\n\r\nLoading firmware file... FAILED! (" + reason + ")\r\n", progress.Text);
                Assert.True(close.Enabled);
                Assert.Equal("Cancel", close.Text);
                Assert.False(begin.Enabled);
            }
        }
    }

    [Fact]
    public void PdmUpdateDialogWithoutAFirmwareFileSaysSoAndCloses()
    {
        new FenleLin.Helpers.HelpHandler();
        main.FirmwareUpdatePDM dialog = new main.FirmwareUpdatePDM(ControlsRulesTests.MainWindowShell(SettingsTests.NewHandler()));
        try
        {
            // With no firmware file set, Show itself brings up one message box.
            Assert.Equal(1, ClosingMessageBoxes(() => dialog.Show()));
            // One pass of the message loop lets the dialog's close take effect before Visible is
            // read.
            Application.DoEvents();
            Assert.False(dialog.Visible);
        }
        finally
        {
            dialog.Dispose();
        }
    }

    [Fact]
    public void PdmPageNamesCountUserOutputsThenInternalOnesFromOneAndShowTheGivenName()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        main.Main shell = ControlsRulesTests.MainWindowShell(handler);
        Func<int, string> gpoPage = nr => (string)typeof(main.Main).GetMethod("GetPDMGPOPageName", Hidden).Invoke(shell, new object[] { nr });
        Func<int, ECUSetting.ControllerId, string> canPage = (nr, unit) => (string)typeof(main.Main).GetMethod("GetUserCANPageName", Hidden).Invoke(shell, new object[] { nr, unit });

        handler["PDMGPO 2 Textname"].ValueString = "Fan";
        handler["PDMGPO 7 Textname"].ValueString = "";
        // User outputs 1 to 6 keep their number; 7 becomes Internal Output 1. A non-empty Textname
        // is added in brackets, and the empty one of 7 adds none.
        Assert.Equal("PDM User Output 2 (Fan)", gpoPage(2));
        Assert.Equal("PDM User Output 6", gpoPage(6));
        Assert.Equal("PDM Internal Output 1", gpoPage(7));

        // A PDM CAN input is named from the PDM's own setting, not the ECU's of the same number.
        handler["PDM1 CANInVal 1 TextName"].ValueString = "Boost";
        handler["CANInVal 1 TextName"].ValueString = "Oil";
        Assert.Equal("PDM CAN input value 1 (Boost)", canPage(1, ECUSetting.ControllerId.Pdm1));
        Assert.Equal("CAN input value 1 (Oil)", canPage(1, ECUSetting.ControllerId.MAINECU));
    }
}
