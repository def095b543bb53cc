using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EcuStandIn;
using FenleLin.ECUCom;
using Xunit;

// The program's ECU link (ECUConnection over EcuConnectionService and the FTDI driver
// replacement) against the ECU stand-in. ECU_STANDIN_PORT is process-wide, so these tests share
// the collection of the other tests that set it.
[Collection("ECU_STANDIN_PORT")]
public class EcuStandInTests
{
    internal static EcuStandInServer StartEcu(string definitions, bool bootloader = false)
    {
        EcuStandInServer server = new EcuStandInServer(definitions, 0, bootloader);
        server.Start();
        // Written with the invariant culture so the port is plain digits whatever the thread
        // culture.
        Environment.SetEnvironmentVariable("ECU_STANDIN_PORT", server.Port.ToString(CultureInfo.InvariantCulture));
        // EcuConnectionService takes only ports whose name starts with its hidden prefix, which is
        // the placeholder of StringLookup id -766085398 here.
        Environment.SetEnvironmentVariable("ECU_STANDIN_SERIAL", "sd25676ea-StandIn");
        return server;
    }

    internal static void StopEcu(EcuStandInServer server)
    {
        server.Stop();
        // Clearing both variables keeps a later test from opening a link to a stopped server.
        Environment.SetEnvironmentVariable("ECU_STANDIN_PORT", null);
        Environment.SetEnvironmentVariable("ECU_STANDIN_SERIAL", null);
    }

    /// <summary>
    /// Opens the link to whichever generation answers, and fails the test unless the open returns
    /// OK.
    /// </summary>
    private static ECUConnection Connect()
    {
        ECUConnection connection = new ECUConnection();
        Assert.Equal(ECUComResult.OK, connection.OpenECUPort(ECUConnection.ECUGeneration.ALL));
        return connection;
    }

    [Fact]
    public void ProgramReadsTheVersionsOfTheEcuAndItsPdm()
    {
        EcuStandInServer server = StartEcu(ECUSettingsHandler.GetDefinitionsFilePath());
        try
        {
            ECUConnection connection = Connect();
            ECUConnection.ECUVersionStruct ecu;
            ECUConnection.ECUVersionStruct pdm;
            Assert.Equal(ECUComResult.OK, connection.ECUGetVersion(ECUConnection.EcuTarget.Ecu, out ecu));
            // hwSystemBits 0x02: a PDM is attached, read through the ECU (command 47).
            Assert.NotEqual(0, ecu.hwSystemBits & 0x02);
            Assert.Equal(ECUComResult.OK, connection.ECUGetVersion(ECUConnection.EcuTarget.Pdm1, out pdm));
            // This reads the PDM's own version block, not the ECU's a second time, so the serials
            // differ.
            Assert.NotEqual(ecu.serial, pdm.serial);
            connection.Disconnect();
        }
        finally
        {
            StopEcu(server);
        }
    }

    [Fact]
    public void SettingsWrittenToTheEcuAndPdmReadBack()
    {
        EcuStandInServer server = StartEcu(ECUSettingsHandler.GetDefinitionsFilePath());
        try
        {
            ECUConnection connection = Connect();
            ECUSettingsHandler sent = SettingsTests.NewHandler();
            sent["StarterCtrl MaxRPM"].ValueIntNoScaleNativeUnit = 4500;
            sent["PDM1 PinCurrent 1"].ValueIntNoScaleNativeUnit = -150;
            // One image per controller, each sized from that controller's memory area in the
            // handler.
            byte[] ecuImage = new byte[sent.ECUMemAreaSize];
            byte[] pdmImage = new byte[sent.PDMMemAreaSize];
            sent.SaveSettingsToDataBuffer(ECUSetting.ControllerId.MAINECU, ecuImage);
            sent.SaveSettingsToDataBuffer(ECUSetting.ControllerId.Pdm1, ref pdmImage);
            Assert.Equal(ECUComResult.OK, connection.WriteSettings(ECUSetting.ControllerId.MAINECU, ecuImage));
            Assert.Equal(ECUComResult.OK, connection.WriteSettings(ECUSetting.ControllerId.Pdm1, pdmImage));

            // Read without the page cache, so the values come from the device. A table the image
            // does not hold is reported as a status message, which main.Main listens for.
            ECUSettingsHandler read = SettingsTests.NewHandler();
            // A listener is attached only for the reads and is removed in finally, so it does not
            // outlive the test.
            main.Main.AddConnectionStatusMessageDelegate ignore = message => { };
            main.Main.UpdateConnectionStatusMessage.OnNewStatusMessage += ignore;
            try
            {
                Assert.Equal(ECUComResult.OK, connection.ReadSettings(ECUSetting.ControllerId.MAINECU, ref read, false, null));
                // Both controllers are read into the same handler, so one handler holds the ECU
                // and the PDM settings.
                Assert.Equal(ECUComResult.OK, connection.ReadSettings(ECUSetting.ControllerId.Pdm1, ref read, false, null));
            }
            finally
            {
                main.Main.UpdateConnectionStatusMessage.OnNewStatusMessage -= ignore;
            }
            Assert.Equal(4500, read["StarterCtrl MaxRPM"].ValueIntNoScaleNativeUnit);
            Assert.Equal(-150, read["PDM1 PinCurrent 1"].ValueIntNoScaleNativeUnit);
            connection.Disconnect();
        }
        finally
        {
            StopEcu(server);
        }
    }

    [Fact]
    public void RealtimeFramesReachTheRealtimeDataHandler()
    {
        // A unique temp name, so repeated or parallel runs never share a definitions file.
        string definitions = Path.Combine(Path.GetTempPath(), "EcuStandInTests-" + Guid.NewGuid().ToString("N") + ".xml");
        // Two channels on a 4-byte image: RPM at bytes 0-1, and coolant temperature at bytes 2-3
        // with scale 0.1, so a raw 850 reads 85.0.
        File.WriteAllText(definitions,
            "<ECUDefinitions><Settings/><RealtimeItems>" +
            "<Group id=\"1\" name=\"Engine\"/>" +
            "<Item name=\"RPM\" index=\"0\" offset=\"0\" type=\"u16\" scale=\"1\" unit=\"rpm\" group=\"1\"/>" +
            "<Item name=\"Coolant temp\" index=\"1\" offset=\"2\" type=\"s16\" scale=\"0.1\" unit=\"C\" group=\"1\"/>" +
            "</RealtimeItems></ECUDefinitions>");
        EcuStandInServer server = StartEcu(definitions);
        try
        {
            ECUConnection connection = Connect();
            ECURealtimeDataHandler handler = new ECURealtimeDataHandler();
            handler.LoadItemsFromXMLFile(definitions);

            // The first read takes the whole image, the next one the changes since.
            Assert.Equal(ECUComResult.OK, connection.ReadRealtimeData(ref handler, 1.0));
            Assert.False(handler.DoFullECURead);
            // Time passes between the two reads, so the second one has changes to take.
            Thread.Sleep(300);
            Assert.Equal(ECUComResult.OK, connection.ReadRealtimeData(ref handler, 2.0));

            Assert.False(handler.DoFullECURead);
            Assert.True(handler["RPM"].Value > 0);
            Assert.True(handler["Coolant temp"].Value > 0);
            connection.Disconnect();
        }
        finally
        {
            StopEcu(server);
            File.Delete(definitions);
        }
    }

    [Fact]
    public void PdmFirmwareWrittenAfterEraseStartsAfterTheRestart()
    {
        EcuStandInServer server = StartEcu(ECUSettingsHandler.GetDefinitionsFilePath());
        try
        {
            ECUConnection connection = Connect();
            // 1300 bytes makes two full 512-byte pieces and a last one of 276. The fixed seed
            // gives the same image on every run.
            byte[] image = new byte[1300];
            new Random(7).NextBytes(image);
            // FirmwareUpdatePDM's steps: erase the info page and program sectors, write the info
            // page (CRC, length, key) and the image in 512-byte pieces, restart, status 0.
            Assert.Equal(ECUComResult.OK, connection.SetFlag(ECUConnection.EcuTarget.Pdm1, 2));
            Assert.Equal(ECUComResult.OK, connection.SetFlag(ECUConnection.EcuTarget.Pdm1, 3));
            byte[] info = new byte[12];
            // The info page holds the CRC of the whole image at bytes 0-3 and its length at bytes
            // 4-7.
            Array.Copy(BitConverter.GetBytes(Crc32.Compute(image, image.Length)), info, 4);
            Array.Copy(BitConverter.GetBytes((uint)image.Length), 0, info, 4, 4);
            Assert.Equal(ECUComResult.OK, connection.ReadIndexedData(ECUConnection.EcuTarget.Pdm1, 0x8008000u, (uint)info.Length, ref info));
            // Each piece goes to 0x0800C000 plus its offset in the image, after the info page at
            // 0x08008000.
            for (int offset = 0; offset < image.Length; offset += 512)
            {
                byte[] piece = new byte[Math.Min(512, image.Length - offset)];
                Array.Copy(image, offset, piece, 0, piece.Length);
                Assert.Equal(ECUComResult.OK, connection.ReadIndexedData(ECUConnection.EcuTarget.Pdm1, 0x800C000u + (uint)offset, (uint)piece.Length, ref piece));
            }
            int status = -1;
            Assert.Equal(ECUComResult.OK, connection.ReadStatus(ECUConnection.EcuTarget.Pdm1, ref status));
            // The status stays non-zero until ClearFaults, and only after that call does it read
            // 0.
            Assert.NotEqual(0, status);
            Assert.Equal(ECUComResult.OK, connection.ClearFaults(ECUConnection.EcuTarget.Pdm1));
            Assert.Equal(ECUComResult.OK, connection.ReadStatus(ECUConnection.EcuTarget.Pdm1, ref status));
            Assert.Equal(0, status);
            connection.Disconnect();
        }
        finally
        {
            StopEcu(server);
        }
    }

    [Fact]
    public void EcuFirmwareUpdateWritesTheImageAndTheEcuRestartsInIt()
    {
        // The switch into the bootloader is a hidden call (no result), so the ECU starts in it.
        EcuStandInServer server = StartEcu(ECUSettingsHandler.GetDefinitionsFilePath(), true);
        try
        {
            byte[] image = new byte[1300];
            new Random(11).NextBytes(image);
            // Intel HEX of the image at 0x0800C000: base 0x0800, 16-byte data records, end.
            System.Text.StringBuilder hex = new System.Text.StringBuilder(":020000040800F2\n");
            for (int offset = 0; offset < image.Length; offset += 16)
            {
                // The last record holds 1300 - 81 * 16 = 4 bytes.
                int count = Math.Min(16, image.Length - offset);
                int address = 0xC000 + offset;
                // The checksum sums the byte count, both address bytes, record type 0 and the
                // data. The record ends with the two's complement of the low byte: a sum of 0x1A3
                // gives 0x5D.
                int sum = count + (address >> 8) + (address & 0xFF);
                hex.Append(":" + count.ToString("X2") + address.ToString("X4") + "00");
                for (int index = offset; index < offset + count; index++)
                {
                    hex.Append(image[index].ToString("X2"));
                    sum += image[index];
                }
                hex.Append(((256 - (sum & 0xFF)) & 0xFF).ToString("X2") + "\n");
            }
            hex.Append(":00000001FF\n");
            FirmwareFileLoader loader = new FirmwareFileLoader();
            loader.fwFile.fwData1 = hex.ToString();
            loader.fwFile.version = new Version(1, 164, 1);

            // UpdateECU returns null on success. The message and progress callbacks are left
            // empty.
            Assert.Null(main.FirmwareUpdateGEN2.UpdateECU(loader, false, text => { }, (value, maximum) => { }));

            // The ECU runs the written program: its version block carries the image's CRC.
            ECUConnection connection = Connect();
            ECUConnection.ECUVersionStruct version;
            Assert.Equal(ECUComResult.OK, connection.ECUGetVersion(ECUConnection.EcuTarget.Ecu, out version));
            // The CRC is over the raw image bytes, not over the hex text.
            Assert.Equal(Crc32.Compute(image, image.Length), version.checksum);
            connection.Disconnect();
        }
        finally
        {
            StopEcu(server);
        }
    }

    [Fact]
    public void NoDeviceGivesNoTarget()
    {
        // Port 0 yields a free port, and stopping the listener leaves nothing there, so the
        // connection is refused.
        TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        Environment.SetEnvironmentVariable("ECU_STANDIN_PORT", port.ToString(CultureInfo.InvariantCulture));
        try
        {
            // With nothing listening, the open reports no target rather than throwing.
            Assert.Equal(ECUComResult.ERROR_CONNECT_NOTARGET, new ECUConnection().OpenECUPort(ECUConnection.ECUGeneration.ALL));
        }
        finally
        {
            Environment.SetEnvironmentVariable("ECU_STANDIN_PORT", null);
        }
    }
}
