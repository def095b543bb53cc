/*
 * Updates the main ECU's firmware from a worker routine over a connection that must be USB. It
 * reads the current firmware and bootloader versions, asks for the device's encryption key when
 * needed, backs up the ECU settings to a file, then writes a 256-byte header and two image pages
 * to flash. After flashing it waits for the device to return, carries settings over between the
 * old and new versions, writes them back, and sends closing commands. RunWorker calls
 * RunFirmwareUpdate, which uses WriteFlashBlocks for each flash region and EnterEncryptionKey when
 * no key is set, with FlashHeader as the marshalled header layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ECUCom = FenleLin.ECUCom;

/// <summary>
/// Targets the main ECU from construction on, and overrides the upload form's worker so that an
/// update both flashes the firmware and carries over the settings.
/// </summary>
internal sealed class FirmwareUpdateForm : FirmwareUploadForm {
    // Constructor
    public FirmwareUpdateForm(SettingsForm2 parent, ItemDescriptor startupData)
        : base(parent, startupData, false)
    {
        // Target ECU for updates.
        SetTarget(ECUCom.ECUSetting.ControllerId.MAINECU);
    }

    // ------------------------------------------------------------------
    // Form handlers

    protected override void OnLoad(EventArgs e)
    {
        // Adds no behaviour of its own; loading is left entirely to the base form.
        base.OnLoad(e);
    }

    /// <summary>
    /// Maps the second page's base address to a packing type. The table holds 16 addresses, 131072
    /// apart from 134217728 upward, mapped to types 0 to 15. It returns true only when the type is
    /// 8 through 14, so 134348800 gives type 1 and false. An address not in the table sets the out
    /// value to -1; a known address outside 8 to 14 keeps its mapped type while still returning
    /// false.
    /// </summary>
    private static bool TryGetPackingType(uint cpuFlashbaseAddress, out int mecuPackingType)
    {
        // The table is rebuilt on every call. A repeated key would make Add throw, so each address
        // may appear only once.
        Dictionary<uint, int> dictPackingTypeForCPUAddresses = new Dictionary<uint, int>();
        dictPackingTypeForCPUAddresses.Add(134217728u, 0);
        dictPackingTypeForCPUAddresses.Add(134348800u, 1);
        dictPackingTypeForCPUAddresses.Add(134479872u, 2);
        dictPackingTypeForCPUAddresses.Add(134610944u, 3);
        dictPackingTypeForCPUAddresses.Add(134742016u, 4);
        dictPackingTypeForCPUAddresses.Add(134873088u, 5);
        dictPackingTypeForCPUAddresses.Add(135004160u, 6);
        dictPackingTypeForCPUAddresses.Add(135135232u, 7);
        dictPackingTypeForCPUAddresses.Add(135266304u, 8);
        dictPackingTypeForCPUAddresses.Add(135397376u, 9);
        dictPackingTypeForCPUAddresses.Add(135528448u, 10);
        dictPackingTypeForCPUAddresses.Add(135659520u, 11);
        dictPackingTypeForCPUAddresses.Add(135790592u, 12);
        dictPackingTypeForCPUAddresses.Add(135921664u, 13);
        dictPackingTypeForCPUAddresses.Add(136052736u, 14);
        dictPackingTypeForCPUAddresses.Add(136183808u, 15);

        if (dictPackingTypeForCPUAddresses.TryGetValue(cpuFlashbaseAddress, out mecuPackingType))
        {
            if (mecuPackingType >= 8)
            {
                return (mecuPackingType <= 14);
            }
            return false;
        }

        mecuPackingType = -1;
        return false;
    }

    protected override void RunWorker()
    {
        // Logs the format version of the package currently held in EcuConnection before any device
        // work starts.
        LogMessage(StringLookup.GetString(-766004443) + EcuConnection.GetFormatVersion().ToString() + StringLookup.GetString(-765987981));

        // A first pass that installed an intermediate package from disk asks for a second pass.
        // That pass starts again from EcuConnection and reads the ECU version afresh, and its own
        // reconnect flag is ignored.
        bool reconnect_needed;
        if (RunFirmwareUpdate(out reconnect_needed) && reconnect_needed) {
            // Reconnect
            LogMessage(StringLookup.GetString(-766004281));
            bool lastwsk;
            RunFirmwareUpdate(out lastwsk);
        }
    }

    /// <summary>
    /// Runs one whole update and returns false after reporting or logging any failure.
    /// pReconnectNeeded comes back true only when the intermediate package was loaded from disk.
    /// Progress runs 0, 5, 10, 15, then rises by 8 for each region written, then 75, 90 and 100.
    /// </summary>
    private bool RunFirmwareUpdate(out bool pReconnectNeeded)
    {
        EcuResult result;

        // Starts as the form's loaded package. It may be replaced by the file loaded further down,
        // and every later check, header field and flash write reads from whichever package it then
        // holds.
        PackageLoader softwareInformationLastEcuSetDate = EcuConnection;

        pReconnectNeeded = false;
        SetProgressValue(0);
        SetProgressMax(100);

        // ------------------------------------------------------------------
        // Start
        //
        LogMessage(StringLookup.GetString(-766004233));
        ECUCom.ECUConnection connection = new ECUCom.ECUConnection();

        // ----------------------------------------
        // Connect
        result = connection.SelectDriver(Config);
        // Both a successful driver selection and a USB connection kind are required; anything else
        // stops before any device command is sent.
        if (result != EcuResult.Success || connection.GetConnectionState() != ECUCom.ECUConnection.ConnectionKind.Usb) {
            ReportError(StringLookup.GetString(-766004333));
            return false;
        }
        LogMessage(StringLookup.GetString(-766004301));
        SetProgressValue(5);

        // ----------------------------------------
        // Main ECU bootoader handling
        if (VerboseLog) {
            // Only with verbose logging does this send command 5100 to the main ECU and then pause
            // 4 seconds before going on.
            LogMessage(StringLookup.GetString(-766004160));
            connection.WriteData(ECUCom.ECUSetting.ControllerId.MAINECU,
                    5100,
                    0,
                    0);
            Thread.Sleep(4000);
            LogMessage(StringLookup.GetString(-766004301));
        }
        SetProgressValue(10);

        LogMessage(StringLookup.GetString(-766004118));

        ECUCom.ECUConnection.ECUVersionStruct ecuVersionMain;
        bool mecuFirstTimeProgram = false;
        Version mecuVersion = new Version(1, 0);
        Version mecuBuildVersion = new Version(1, 0);

        // A failed version query is treated as a first-time program. Both versions then stay 1.0,
        // and the settings backup and settings migration are skipped later.
        result = connection.QueryVersion(ECUCom.ECUConnection.EcuTarget.Ecu, out ecuVersionMain, false);
        if (result != EcuResult.Success) {
            mecuFirstTimeProgram = true;
            LogMessage(StringLookup.GetString(-766004211));
        } else {
            mecuVersion = ECUCom.ECUSettingsHandler.MakeVersionFromECUVersionData(ecuVersionMain.fwVersion);
            mecuBuildVersion = ECUCom.ECUSettingsHandler.MakeVersionFromECUVersionData(ecuVersionMain.fwVersion, ecuVersionMain.build);
            LogMessage(StringLookup.GetString(-766004179) + mecuVersion.ToString() + StringLookup.GetString(-765997448));
        }

        // ------------------------------------------------------------------
        // encryption key

        if (softwareInformationLastEcuSetDate.GetFormatVersion().Build > 22017 && ecuVersionMain.build >= 22017) {
            bool needset = false;

            if (!ecuVersionMain.IsEncryptionKeySet()) {
                (var key_set_ok, var key_set_no_error) = EnterEncryptionKey(connection, ref ecuVersionMain);
                if (!key_set_ok)
                    return key_set_no_error;
                needset = true;
            }

            Version loadedBootloaderVersion = ecuVersionMain.GetBootloaderVersion();
            // Command 6666 is sent when a bootloader whose major version is not 2 is older than
            // the looked-up version, or when a key was just entered.
            if ((loadedBootloaderVersion.Major != 2 && Version.Parse(StringLookup.GetString(-766015364)) > loadedBootloaderVersion) || needset)
            {
                LogMessage(StringLookup.GetString(-766015616));
                connection.WriteData(ECUCom.ECUSetting.ControllerId.MAINECU,
                        6666,
                        new byte[] { 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00 }
                );
                Thread.Sleep(2000);
                LogMessage(StringLookup.GetString(-766004301));
            }
        }

        // replace updater version? need to reread ECU version
        if (softwareInformationLastEcuSetDate.GetFormatVersion().Build > 22017 && 22017 > ecuVersionMain.build)
        {
            LogMessage(StringLookup.GetString(-766004169));

            PackageLoader flDisk = new PackageLoader();
            // If that file cannot be loaded, the update stops here; the connection is closed and
            // nothing has been written to flash.
            if (!flDisk.LoadFile(StringLookup.GetString(-766015370)))
            {
                connection.Disconnect();
                ReportError(StringLookup.GetString(-766015442));
                return false;
            }

            softwareInformationLastEcuSetDate = flDisk;
            pReconnectNeeded = true;
        }

        // ----------------------------------------
        ECUCom.ECUSettingsHandler ecuSettingsHandler = new ECUCom.ECUSettingsHandler();
        // The handler needs the live real-time data and its item definitions before it can read or
        // save ECU settings.
        ecuSettingsHandler.RTDataHandler = Context.RealtimeData;
        ecuSettingsHandler.LoadItemsFromXMLFile();
        ecuSettingsHandler.ECUType = ECUCom.ECUSettingsHandler.ECUTypes.GEN2_PRO;

        string newEcuSetting = String.Empty;

        if (!mecuFirstTimeProgram)
        {
            LogMessage(StringLookup.GetString(-766003759));
            // The settings are read into the handler passed by ref. They serve both as the backup
            // saved below and as the base for the migration after flashing.
            result = connection.ReadSettings(ECUCom.ECUSetting.ControllerId.MAINECU,
                    ref ecuSettingsHandler,
                    false,
                    null);
            if (result != EcuResult.Success)
            {
                connection.Disconnect();
                ReportError(StringLookup.GetString(-766003721));
                return false;
            }

            ecuSettingsHandler.ExportEcuInfoValues(ECUCom.ECUSetting.ControllerId.MAINECU, ecuVersionMain);

            // create system dir
            string sysDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), StringLookup.GetString(-766003793), StringLookup.GetString(-766003779));
            // A failure to create the folder is ignored. Any real problem then shows up only when
            // the settings are saved into it.
            try
            {
                Directory.CreateDirectory(sysDir);
            }
            catch (Exception)
            {
            }

            // The looked-up text is used as a format string with the hardware serial as argument 0
            // and the old firmware version as argument 1. Whatever path SaveSettingsToFile returns
            // replaces the one built here.
            newEcuSetting = string.Format(sysDir + StringLookup.GetString(-766003646), ecuSettingsHandler.ecuVersion.hwSerial, mecuVersion.ToString());
            ecuSettingsHandler.saveAsFileSoftwareVersion = mecuVersion;
            newEcuSetting = ecuSettingsHandler.SaveSettingsToFile(newEcuSetting, false);

            LogMessage(StringLookup.GetString(-766004301));
        }

        SetProgressValue(15);   // Settings saved

        // Guards a device that is new or has no settings flag to send. A loaded package is then
        // refused when it is not encrypted or its format version is below the looked-up minimum.
        if (mecuFirstTimeProgram || !SettingsForm2.SendSettingsFlag(ecuSettingsHandler, false))
        {
            if (softwareInformationLastEcuSetDate.GetIsLoaded())
            {
                if (!softwareInformationLastEcuSetDate.GetIsEncrypted() || Version.Parse(StringLookup.GetString(-766003586)) > softwareInformationLastEcuSetDate.GetFormatVersion())
                {
                    ReportError(StringLookup.GetString(-766003702));
                    connection.Disconnect();
                    return false;
                }
            }
        }

        // ----------------------------------------

        LogMessage(StringLookup.GetString(-766003887) + Path.GetFileName(softwareInformationLastEcuSetDate.GetFilePath()) + StringLookup.GetString(-766003841));

        // Both pages must be present, and the first page must begin at 134348800. Each page's
        // flash offset is its base address minus 134217728, so that first page lands at offset
        // 131072.
        if (softwareInformationLastEcuSetDate.GetFirstPage() == null || softwareInformationLastEcuSetDate.GetSecondPage() == null)
        {
            connection.Disconnect();
            ReportError(StringLookup.GetString(-766015245));
            return false;
        }
        if (134348800u != softwareInformationLastEcuSetDate.GetFirstPage().GetBaseAddress())
        {
            connection.Disconnect();
            ReportError(StringLookup.GetString(-766015337));
            return false;
        }

        // ------------------------------------------------------------------
        // Send new BL
        LogMessage(StringLookup.GetString(-766004301));

        FlashHeader mecu_blockinfo = new FlashHeader();
        // Convert.ToUInt32 throws on a negative or oversized length or CRC, so a bad page fails
        // here before anything is flashed.
        mecu_blockinfo.FirstImageLength = Convert.ToUInt32(softwareInformationLastEcuSetDate.GetFirstPage().GetLength());
        mecu_blockinfo.FirstImageCrc = Convert.ToUInt32(softwareInformationLastEcuSetDate.GetFirstPage().GetCrc());
        mecu_blockinfo.SecondImageLength = Convert.ToUInt32(softwareInformationLastEcuSetDate.GetSecondPage().GetLength());
        mecu_blockinfo.SecondImageCrc = Convert.ToUInt32(softwareInformationLastEcuSetDate.GetSecondPage().GetCrc());
        mecu_blockinfo.BuildNumber = (uint)softwareInformationLastEcuSetDate.GetFormatVersion().Build;
        // The header records whether verify was chosen and whether the package is a full one, each
        // as a fixed marker value or 0.
        mecu_blockinfo.HeaderFlags = IsVerifyChecked() ? 0x12345678u : 0u;
        mecu_blockinfo.MagicMarker = (softwareInformationLastEcuSetDate.GetFormat() == PackageLoader.ContentKind.Full) ? 0xAABBCCDDu : 0u;
        mecu_blockinfo.SetFirmwareVersion(softwareInformationLastEcuSetDate.GetBaseVersion());
        mecu_blockinfo.SetTimestampNow();
        // Starts at 8 but is always overwritten below, because an address that gives no valid type
        // aborts the update.
        mecu_blockinfo.SectorSizeIndex = 8;

        int CPUPackingType;
        if (TryGetPackingType(softwareInformationLastEcuSetDate.GetSecondPage().GetBaseAddress(), out CPUPackingType))
        {
            mecu_blockinfo.SectorSizeIndex = (byte)CPUPackingType;
        }
        else
        {
            connection.Disconnect();
            ReportError(StringLookup.GetString(-766015138));
            return false;
        }

        //Marshal the header to a byte[] array
        byte[] block_info_bytes;
        // With Pack = 1 the layout has no gaps, so SizeOf gives 256 bytes. That is 32 for the
        // eight leading 32-bit fields, 60 for the two arrays, 8 for two more 32-bit fields, 4 for
        // the version pair, 4 for the Unix time, 8 for the date bytes and index, and 140 for
        // ExtraData.
        int size = System.Runtime.InteropServices.Marshal.SizeOf(mecu_blockinfo);
        IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
        System.Runtime.InteropServices.Marshal.StructureToPtr(mecu_blockinfo, ptr, true);
        block_info_bytes = new byte[size];
        System.Runtime.InteropServices.Marshal.Copy(ptr, block_info_bytes, 0, size);
        // The unmanaged buffer is freed as soon as the bytes are copied, so only the managed array
        // leaves this block.
        System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);

        LogMessage(StringLookup.GetString(-766015232));
        // The header goes first, at offset 1920 << 10 = 1966080. With flash base 0x1000 that gives
        // start address 4096 + 1966080 / 512 = 7936, followed by the first page and then the
        // second.
        if (!WriteFlashBlocks(connection,
                0x1000,
                1920 << 10,
                (uint)block_info_bytes.Length,
                block_info_bytes))
        {
            connection.Disconnect();
            return false;
        }
        SetProgressValue(GetProgressValue() + 8);

        if (!WriteFlashBlocks(connection,
                0x1000,
                (softwareInformationLastEcuSetDate.GetFirstPage().GetBaseAddress() - 134217728u),
                softwareInformationLastEcuSetDate.GetFirstPage().GetLength(),
                softwareInformationLastEcuSetDate.GetFirstPage().GetData()))
        {
            connection.Disconnect();
            return false;
        }
        SetProgressValue(GetProgressValue() + 8);

        if (!WriteFlashBlocks(connection,
                    0x1000,
                    (softwareInformationLastEcuSetDate.GetSecondPage().GetBaseAddress() - 134217728u),
                    softwareInformationLastEcuSetDate.GetSecondPage().GetLength(),
                    softwareInformationLastEcuSetDate.GetSecondPage().GetData()))
        {
            connection.Disconnect();
            return false;
        }
        SetProgressValue(GetProgressValue() + 8);

        // When erase is ticked or confirmation is skipped, the same header and two pages are
        // written again with flash base 0x2000. Both operands of the non-short-circuit | are
        // always evaluated.
        if (IsEraseChecked() | SkipConfirm)
        {
            if (!WriteFlashBlocks(connection,
                        0x2000,
                        1920 << 10,
                        (uint)block_info_bytes.Length,
                        block_info_bytes))
            {
                connection.Disconnect();
                return false;
            }
            SetProgressValue(GetProgressValue() + 8);

            if (!WriteFlashBlocks(connection,
                        0x2000,
                        (softwareInformationLastEcuSetDate.GetFirstPage().GetBaseAddress() - 134217728u),
                        softwareInformationLastEcuSetDate.GetFirstPage().GetLength(),
                        softwareInformationLastEcuSetDate.GetFirstPage().GetData()))
            {
                connection.Disconnect();
                return false;
            }
            SetProgressValue(GetProgressValue() + 8);

            if (!WriteFlashBlocks(connection,
                        0x2000,
                        (softwareInformationLastEcuSetDate.GetSecondPage().GetBaseAddress() - 134217728u),
                        softwareInformationLastEcuSetDate.GetSecondPage().GetLength(),
                        softwareInformationLastEcuSetDate.GetSecondPage().GetData()))
            {
                connection.Disconnect();
                return false;
            }
            SetProgressValue(GetProgressValue() + 8);
        }

        LogMessage(StringLookup.GetString(-766004301));
        LogMessage(StringLookup.GetString(-766015200));
        // Faults are cleared and the connection closed so that the device can restart into the new
        // firmware before being contacted again.
        connection.ClearFaults(ECUCom.ECUConnection.EcuTarget.Ecu);
        connection.Disconnect();
        Thread.Sleep(100);

        int waitsec;
        // Counts 100 ms tries, not seconds. Values 1200 down to -1 are checked, so the update
        // gives up on the 1202nd failed reconnect, after about 120 seconds.
        waitsec = 1200;
        while (connection.SelectDriver(Config) != EcuResult.Success) {
            Thread.Sleep(100);
            if (0 > waitsec--) {
                ReportError(StringLookup.GetString(-766003297));
                return false;
            }
        }

        LogMessage(StringLookup.GetString(-766004301));
        SetProgressValue(75);

        LogMessage(StringLookup.GetString(-766003106));

        // The version is read again so that the key, bootloader and settings checks below see the
        // newly flashed firmware, not the old one.
        result = connection.QueryVersion(ECUCom.ECUConnection.EcuTarget.Ecu, out ecuVersionMain, false);
        if (result != EcuResult.Success)
        {
            connection.Disconnect();
            ReportError(StringLookup.GetString(-766015019));
            return false;
        }

        Version mecuVersionAftermlash = ECUCom.ECUSettingsHandler.MakeVersionFromECUVersionData(ecuVersionMain.fwVersion);
        Version mecuBuildVersionAfterFlash = ECUCom.ECUSettingsHandler.MakeVersionFromECUVersionData(ecuVersionMain.fwVersion, ecuVersionMain.build);
        LogMessage(StringLookup.GetString(-766004179) + mecuVersionAftermlash.ToString() + StringLookup.GetString(-765997448));

        if (!mecuFirstTimeProgram)
        {
            bool loadedNeedUpdate = false;

            // Settings added since the old version are filled in from the default settings file
            // only when there are any and the firmware actually moved to a newer version.
            int i_added = ecuSettingsHandler.GetAddedSettingsCount(mecuVersion, ECUCom.ECUSetting.ControllerId.MAINECU);
            if (i_added != 0 && mecuVersionAftermlash > mecuVersion)
            {
                LogMessage(StringLookup.GetString(-766003171));
                ecuSettingsHandler.LoadSettingsFromFile(ECUCom.ECUSettingsHandler.GetDefaultFilePath(true),
                                                        mecuVersion,
                                                        ECUCom.ECUSetting.ControllerId.MAINECU,
                                                        true,
                                                        false,
                                                        false);

                loadedNeedUpdate = true;
                LogMessage(StringLookup.GetString(-766004301) + i_added.ToString() + StringLookup.GetString(-766002998));
            }

            string camTimingVersion = StringLookup.GetString(-766014990);
            // Crossing the looked-up version boundary, from a build at or above the first version
            // but below the second to one at or above it, sets two named settings to 0 and 1.
            if (mecuBuildVersion >= Version.Parse(StringLookup.GetString(-766016056)) && mecuBuildVersionAfterFlash >= Version.Parse(camTimingVersion) && Version.Parse(camTimingVersion) > mecuBuildVersion)
            {
                LogMessage(StringLookup.GetString(-766016060));
                ecuSettingsHandler[StringLookup.GetString(-766016119)].ValueIntNoScaleNativeUnit = 0;
                ecuSettingsHandler[StringLookup.GetString(-766016083)].ValueIntNoScaleNativeUnit = 1;
                loadedNeedUpdate = true;
                LogMessage(StringLookup.GetString(-766004301));
            }
            Version tminFWwithoutSetDate = new Version(1, 161, 23397);
            // Crossing build 1.161.23397 brings in three named settings from the default file. For
            // example, 1.160.x moving to 1.161.23400 qualifies, while 1.161.23397 to a later build
            // does not.
            if (mecuBuildVersionAfterFlash >= tminFWwithoutSetDate && tminFWwithoutSetDate > mecuBuildVersion)
            {
                LogMessage(StringLookup.GetString(-766015925));

                List<string> arrSpecificNamedSettingsToImport = new List<string> {StringLookup.GetString(-766015904), StringLookup.GetString(-766015956), StringLookup.GetString(-766015767)};
                loadedNeedUpdate = true;
                LogMessage(StringLookup.GetString(-766004301));
                    ecuSettingsHandler.ImportNamedSettingsFromFile(ECUCom.ECUSettingsHandler.GetDefaultFilePath(false), arrSpecificNamedSettingsToImport);
            }

            // Any migration step also sets one more named setting to 204 before the buffer is
            // built.
            if (loadedNeedUpdate)
                ecuSettingsHandler[StringLookup.GetString(-766015832)].ValueIntNoScaleNativeUnit = 204;

            if (loadedNeedUpdate)
            {
                LogMessage(StringLookup.GetString(-766015670));

                // The whole settings area is serialized into a buffer sized to the handler's
                // memory area and written in one call.
                byte[] ecuMainMemorySettingsBuffer = new byte[ecuSettingsHandler.ECUMemAreaSize];
                ecuSettingsHandler.SaveSettingsToDataBuffer(ECUCom.ECUSetting.ControllerId.MAINECU,
                        ecuMainMemorySettingsBuffer);

                // retry-loop
                for (int tries = 0; tries < 4; tries++)
                {
                    result = connection.WriteSettings(ECUCom.ECUSetting.ControllerId.MAINECU, ecuMainMemorySettingsBuffer);
                    if (result == EcuResult.Success)
                        break;
                    Thread.Sleep(500);

                    LogMessage(StringLookup.GetString(-766015659));
                }
                if (result != EcuResult.Success)
                {
                    connection.Disconnect();
                    ReportError(StringLookup.GetString(-766015618));
                    return false;
                }
                LogMessage(StringLookup.GetString(-766004301));
            }
        }
        SetProgressMax(100);
        SetProgressValue(90);

        // ----------------------------------------

        bool needset_key = false;

        // Checks the key again against the new firmware, because a device that moved across build
        // 22017 may now need one.
        if (ecuVersionMain.build >= 22017 && !ecuVersionMain.IsEncryptionKeySet()) {
            (var key_set_ok, var key_set_no_error) = EnterEncryptionKey(connection, ref ecuVersionMain);
            if (!key_set_ok)
                return key_set_no_error;
            needset_key = true;
        }

        // ----------------------------------------
        Version loadedBootloaderVersion2 = ecuVersionMain.GetBootloaderVersion();
        // Same test as before flashing, but the build threshold is checked against the new
        // firmware's version data.
        if ((loadedBootloaderVersion2.Major != 2 && Version.Parse(StringLookup.GetString(-766015364)) > loadedBootloaderVersion2 && ecuVersionMain.build >= 22017) || needset_key)
        {
            LogMessage(StringLookup.GetString(-766015616));
            connection.WriteData(ECUCom.ECUSetting.ControllerId.MAINECU,
                    6666,
                    new byte[] { 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00 }
            );
            Thread.Sleep(2000);
            LogMessage(StringLookup.GetString(-766004301));
        }

        // When the update moved across the looked-up version, a further file from the program's
        // folder is uploaded. With a first-time program the old version is 1.0, so only the new
        // version's side of the test counts.
        if (Version.Parse(StringLookup.GetString(-766015100)) > mecuVersion && mecuVersionAftermlash >= Version.Parse(StringLookup.GetString(-766015100))) {
            UploadFirmware(connection, 2048, Path.GetDirectoryName(Application.ExecutablePath) + StringLookup.GetString(-766015088));
        }

        LogMessage(StringLookup.GetString(-766015570));
        // Command 11 is sent to the main ECU with a short pause before the connection is closed.
        connection.WriteData(ECUCom.ECUSetting.ControllerId.MAINECU, 11, 0, 0);
        Thread.Sleep(100);
        LogMessage(StringLookup.GetString(-766004301));

        connection.Disconnect();

        // The closing message is logged only when no second pass will follow.
        if (!pReconnectNeeded) {
            LogMessage(StringLookup.GetString(-766015416));
        }

        SetProgressValue(100);

        return true;
    }

    (bool, bool) EnterEncryptionKey(ECUCom.ECUConnection connection, ref ECUCom.ECUConnection.ECUVersionStruct data)
    {
        // Returns (key entered and sent, second flag). Every failure path disconnects first, so
        // the caller must not reuse the connection afterwards.
        ValidatedInputDialog keyDialog = new ValidatedInputDialog();

        LogMessage(StringLookup.GetString(-766015054));

        // The prompt shows the unique number, the serial in base 36 with six characters, and the
        // serial checksum, so that a key can be issued for this device.
        keyDialog.SetResultText(StringLookup.GetString(-766014895) + data.FormatUniqueNumber() + StringLookup.GetString(-766034436) + AppUtilities.ToBase36String(data.serial, 6) + StringLookup.GetString(-766034436) + data.FormatSerialNumberChecksum());
        keyDialog.SetCancelButtonText(StringLookup.GetString(-766014868));
        keyDialog.SetAutoConfirm(SkipConfirm);

        DialogResult dialogResult = DialogResult.None;
        // Invoke runs the dialog on the thread that owns the form's handle and waits for it to
        // close, so dialogResult is set before it is checked.
        Invoke(new Action(() => { dialogResult = DialogShadowHelper.ShowShadowedDialog(keyDialog, null, 15, 0.5, 2, null, true); }));

        if (dialogResult != DialogResult.OK)
        {
            connection.Disconnect();
            LogMessage(StringLookup.GetString(-766014849));
            return (false, false);
        }

        // The 48-byte key is read as hex digit pairs. For example, byte 3 comes from input
        // characters 6 and 7.
        byte[] key = new byte[48];
        for (int index = 0; index < key.Length; index++)
        {
            if (!byte.TryParse(keyDialog.GetInput().Substring(index * 2, 2), System.Globalization.NumberStyles.HexNumber, null, out key[index]))
            {
                connection.Disconnect();
                LogMessage(StringLookup.GetString(-766014935));
                return (false, false);
            }
        }
        // Command 6692 carries the parsed key. Its result is not checked before success is
        // returned.
        connection.WriteData(ECUCom.ECUSetting.ControllerId.MAINECU,
                6692,
                key);
        LogMessage(StringLookup.GetString(-766004301));

        return (true, false);
    }

    /// <summary>
    /// Sends data in transfer-size blocks with command 10, where each block's address counts
    /// 512-byte sectors from flashbase + bootbase / 512. With blocksize 2048 and 5000 bytes, it
    /// sends 2048, 2048 and 904 zero-padded to 2048, at addresses a, a + 4 and a + 8. Zero bytes
    /// send nothing and return true.
    /// </summary>
    bool WriteFlashBlocks(    ECUCom.ECUConnection connection,
                uint flashbase,
                uint bootbase,
                uint data_size_bytes,
                        byte[] data)
    {
        uint mecu_blocksize = (uint)connection.GetTransferSize(ECUCom.ECUConnection.EcuTarget.Ecu);
        UInt32 sendSize;
        byte[] blockBuffer = new byte[mecu_blocksize];
        UInt32 address = flashbase + bootbase / 512; // always use flash offset 0  !!

        UInt32 i_totalbytes = 0;
        UInt32 totalBytesToBeSent = data_size_bytes;
        // Each full block advances the address by this many sectors, so the transfer size is
        // expected to be a multiple of 512.
        UInt32 sectorcount = mecu_blocksize / 512;
        while (totalBytesToBeSent != 0)
        {
            if (totalBytesToBeSent > mecu_blocksize)
            {
                sendSize = mecu_blocksize;
            }
            else
            {
                sendSize = totalBytesToBeSent;
            }
            Array.Copy(data, i_totalbytes, blockBuffer, 0, sendSize);
            // The final short block is zero-filled past the data, because the full block length is
            // always sent.
            if (sendSize != mecu_blocksize)
            {
                Array.Clear(blockBuffer, (int)sendSize, (int)(mecu_blocksize - sendSize));
            }

            if (connection.SendCommand(ECUCom.ECUSetting.ControllerId.MAINECU,
                                    10,
                                    address,
                                    (UInt16)mecu_blocksize,
                                    blockBuffer)
                != EcuResult.Success)
            {
                // Reports the sector address of the block that failed, and stops without sending
                // the rest.
                ReportError(StringLookup.GetString(-766014770) + address.ToString());
                return false;
            }
            totalBytesToBeSent -= sendSize;
            i_totalbytes += sendSize;
            address += sectorcount;
        }

        return true;
    }

    // ------------------------------------------------------------------

    [StructLayout(LayoutKind.Sequential, Pack = 1)] private struct FlashHeader
    {
        /// <summary>
        /// Fields are laid out in this exact order with no padding, and the header is transmitted
        /// as 256 raw bytes. Reordering or resizing a field changes where the device reads each
        /// value.
        /// </summary>
        public UInt32 FirstImageCrc;
        public UInt32 FirstImageLength;

        public UInt32 SecondImageCrc;
        public UInt32 SecondImageLength;

        public UInt32 BuildNumber;
        public UInt32 HeaderFlags;

        public UInt32 Reserved1;
        public UInt32 Reserved2;

        /// <summary>
        /// The ByValArray sizes fix these arrays at 48, 12 and 140 bytes in the marshalled form,
        /// whatever the managed array holds.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] HeaderPadding;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] Signature;

        public UInt32 Reserved3;
        public UInt32 MagicMarker;

        public UInt16 MajorVersion;
        public UInt16 MinorVersion;

        public UInt32 UnixTimestamp;

        public UInt16 Year;
        public byte Month;
        public byte Day;
        public byte Hour;
        public byte Minute;
        public byte Second;
        
        public byte SectorSizeIndex;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 140)]
        public byte[] ExtraData;

        /// <summary>
        /// Allocates the three arrays at their marshalled sizes and leaves every numeric field at
        /// zero.
        /// </summary>
        public static FlashHeader CreateDefault()
        {
            FlashHeader returnval = new FlashHeader();

            returnval.HeaderPadding = new byte[48];
            returnval.Signature = new byte[12];
            returnval.ExtraData = new byte[140];

            return returnval;
        }

        public void SetFirmwareVersion(Version version)
        {
            if (version != null)
            {
                // Math.Max keeps the value at 0 or above before the cast; a null version leaves
                // both fields as they were.
                MajorVersion = (ushort)Math.Max(0, version.Major);
                MinorVersion = (ushort)Math.Max(0, version.Minor);
            }
        }

        public Version GetFirmwareVersion()
        {
            return new Version(MajorVersion, MinorVersion);
        }

        public string ToDisplayString()
        {
            // The looked-up format string takes major, minor and build as arguments 0, 1 and 2.
            return string.Format(StringLookup.GetString(-766015382), MajorVersion, MinorVersion, BuildNumber);
        }

        // set or reset timestamp/build timestamp
        public void SetTimestampNow()
        {
            DateTime UTCTimeNow = DateTime.UtcNow;
            // Since 01.01.1970
            DateTime UTCTime1970Base = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The cast drops fractional seconds. The calendar fields below are taken from the same
            // UtcNow reading, so both forms describe one instant.
            UnixTimestamp = (UInt32)(UTCTimeNow - UTCTime1970Base).TotalSeconds;
            Year = (UInt16)UTCTimeNow.Year;
            Month = (byte)UTCTimeNow.Month;
            Day = (byte)UTCTimeNow.Day;
            Hour = (byte)UTCTimeNow.Hour;
            Minute = (byte)UTCTimeNow.Minute;
            Second = (byte)UTCTimeNow.Second;
        }
        public DateTime GetTimestamp()
        {
            try
            {
                // When the calendar fields are invalid, for example Month 0 as in a zeroed header,
                // the DateTime constructor throws and the Unix seconds are used instead.
                DateTime compileTime = new DateTime(Year, Month, Day, Hour, Minute, Second, DateTimeKind.Utc);
                return compileTime;
            }
            catch
            {
                // fallback...
                DateTime UTCTime1970Base = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                DateTime compileTime = UTCTime1970Base.AddSeconds(UnixTimestamp);
                return compileTime;
            }
        }

        public static int GetStructSize()
        {
            // Measures the marshalled size, 256 bytes for this layout, which is the length
            // RunFirmwareUpdate writes as the header.
            return Marshal.SizeOf(typeof(FlashHeader));
        }
    }
}
