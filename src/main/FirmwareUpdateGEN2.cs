using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using FenleLin.ECUCom;

namespace main
{
    /// <summary>
    /// ECU firmware update dialog: FirmwareUpdatePDM's dialog with the ECU as target: the
    /// firmware file's program (fwData1, Intel HEX) is written over ECUConnection in the ECU's
    /// bootloader. Main opens it for both the Gen1 (target "ECU") and the GEN2 ("ECU_GEN2") file.
    /// </summary>
    public class FirmwareUpdateGEN2 : FirmwareUpdatePDM
    {
        /// <summary>Write the program even when the ECU already runs the file's version.</summary>
        public bool forceLoad;
        /// <summary>
        /// Set by Main when the engine runs on firmware 1.44 or newer. No command that stops the
        /// engine stands in the ECU protocol this program knows, so the dialog does not act on it.
        /// </summary>
        public bool killEngine;

        public FirmwareUpdateGEN2(Main mainForm)
            : base(mainForm)
        {
            fenleLinGradientLabel2.Text = "FenleLin ECU Firmware Update";
            Name = "FirmwareUpdateGEN2";
        }

        private void SetProgress(int value, int maximum)
        {
            progressBar1.Maximum = maximum;
            progressBar1.Value = value;
            Update();
        }

        protected override void button_Download_Click(object sender, EventArgs e)
        {
            textBox_prog.Text = "";
            button_Close.Enabled = false;
            button_DLFirmware.Enabled = false;

            AddProgressText("Update firmware to version " + fwLoader.fwFile.version.ToString() + "\n\n");
            string failure = UpdateECU(fwLoader, forceLoad, AddProgressText, SetProgress);
            if (failure != null)
            { SetFailure(failure); return; }

            button_Close.Text = "Close";
            button_Close.Enabled = true;
        }

        /// <summary>
        /// The update without the dialog. Returns null when done (or when the ECU already runs the
        /// file's version and forceLoad is off), else the text of the step that failed.
        /// </summary>
        public static string UpdateECU(FirmwareFileLoader fwLoader, bool forceLoad, Action<string> addProgressText, Action<int, int> setProgress)
        {
            var FlashInfoPageAddr = (uint)0x8008000;
            var FlashMainProgramStartAddr = (uint)0x800C000;
            var bootStatus = 0;

            addProgressText("Loading firmware file... ");
            var hexLoader = new HexFileParser();
            if (!hexLoader.LoadHexFile(fwLoader.fwFile.fwData1))
                return "Failed to load .hex file";
            if (FlashMainProgramStartAddr != hexLoader.startAddr)
                return "FlashMainProgramStartAddr != hexLoader.startAddr";
            addProgressText("DONE!\n");

            addProgressText("Connecting to ECU... ");
            var activeEcu = new ECUConnection();
            var comRes = activeEcu.OpenECUPort(ECUConnection.ECUGeneration.ALL);
            if (comRes != ECUComResult.OK)
                return "Failed to connect to ECU.";
            addProgressText("DONE!\n");

            try
            {
                comRes = activeEcu.ReadStatus(ECUConnection.EcuTarget.Ecu, ref bootStatus);
                if ((comRes != ECUComResult.OK) || (bootStatus != 0))
                {
                    addProgressText("Already in bootloader, restarting ECU\n");
                    activeEcu.ClearFaults(ECUConnection.EcuTarget.Ecu);
                }

                // As in FirmwareUpdatePDM, an unknown version means the ECU is taken to be in its
                // bootloader already: the switch to the bootloader is skipped.
                addProgressText("Getting previous version... ");
                ECUConnection.ECUVersionStruct verStruct;
                comRes = activeEcu.ECUGetVersion(ECUConnection.EcuTarget.Ecu, out verStruct);
                bool failed = comRes != ECUComResult.OK;
                if (failed)
                    addProgressText("Failed! Unknown version.\n");
                else
                {
                    var oldVersion = ECUSettingsHandler.MakeVersionFromECUVersionData(verStruct.fwVersion, verStruct.build);
                    addProgressText("DONE! (" + oldVersion.ToString() + ")\n");
                    if (!forceLoad && oldVersion == fwLoader.fwFile.version)
                    {
                        addProgressText("\nTHE ECU ALREADY RUNS THIS VERSION.");
                        return null;
                    }

                    addProgressText("Switching to bootloader... ");
                    comRes = activeEcu.InvokeExtension(ECUConnection.EcuTarget.Ecu);
                    comRes = activeEcu.ReadStatus(ECUConnection.EcuTarget.Ecu, ref bootStatus);
                    if ((comRes != ECUComResult.OK) || (bootStatus == 0))
                        return "Failed to enter bootloader mode!";
                    addProgressText("DONE!\n");
                }

                var eraseList = FirmwareUpdatePDM.GetSectorEraseList(FlashInfoPageAddr, FlashMainProgramStartAddr + hexLoader.dataLength);
                addProgressText("Preparing memory... ");
                for (var i = 0; i < eraseList.Count; i++)
                {
                    setProgress(i, eraseList.Count);
                    comRes = activeEcu.SetFlag(ECUConnection.EcuTarget.Ecu, eraseList[i]);
                    if (comRes != ECUComResult.OK)
                        return "Failed to erase sector: " + eraseList[i].ToString();
                }
                setProgress(eraseList.Count, eraseList.Count);
                addProgressText("DONE!\n");

                addProgressText("Writing memory... ");
                var idStruct = new FirmwareUpdatePDM.ECUFirmwareIdentData();
                idStruct.firmwareLength = hexLoader.dataLength;
                idStruct.firmwareCRC = hexLoader.dataCRC;
                idStruct.firmwareIgnoreCRCKey = 0;
                var idLength = Marshal.SizeOf(idStruct);
                var idBytes = new byte[idLength];
                var idPtr = Marshal.AllocHGlobal(idLength);
                Marshal.StructureToPtr(idStruct, idPtr, true);
                Marshal.Copy(idPtr, idBytes, 0, idLength);
                Marshal.FreeHGlobal(idPtr);
                comRes = activeEcu.ReadIndexedData(ECUConnection.EcuTarget.Ecu, FlashInfoPageAddr, (uint)idLength, ref idBytes);
                if (comRes != ECUComResult.OK)
                    return "Failed to write info page.";

                var leftToWrite = hexLoader.dataLength;
                var addr = hexLoader.startAddr;
                while (leftToWrite > 0)
                {
                    setProgress((int)(hexLoader.dataLength - leftToWrite), (int)hexLoader.dataLength);
                    uint thisWrite = (leftToWrite > 512) ? 512 : leftToWrite;

                    var data = new byte[thisWrite];
                    Array.Copy(hexLoader.dataBuffer, addr - FlashMainProgramStartAddr, data, 0, data.Length);

                    comRes = activeEcu.ReadIndexedData(ECUConnection.EcuTarget.Ecu, addr, (uint)data.Length, ref data);
                    if (comRes != ECUComResult.OK)
                        return "Failed to write addr: " + addr.ToString();

                    leftToWrite -= (uint)data.Length;
                    addr += (uint)data.Length;
                }
                setProgress((int)hexLoader.dataLength, (int)hexLoader.dataLength);
                addProgressText("DONE!\n");

                // The restart leaves the bootloader only when the written image is whole, so a
                // zero boot status afterwards means the new program runs.
                addProgressText("Rebooting ECU... ");
                activeEcu.ClearFaults(ECUConnection.EcuTarget.Ecu);
                activeEcu.Disconnect();

                comRes = activeEcu.OpenECUPort(ECUConnection.ECUGeneration.ALL);
                if (comRes != ECUComResult.OK)
                    return "Failed to connect to ECU!";

                activeEcu.ReadStatus(ECUConnection.EcuTarget.Ecu, ref bootStatus);
                if (bootStatus != 0)
                    return "Integrity check failed!";
                addProgressText("DONE!\n");

                addProgressText("Getting new version... ");
                comRes = activeEcu.ECUGetVersion(ECUConnection.EcuTarget.Ecu, out verStruct);
                if (comRes != ECUComResult.OK)
                    addProgressText("Failed! Unknown version.\n");
                else
                    addProgressText("DONE! (" + ECUSettingsHandler.MakeVersionFromECUVersionData(verStruct.fwVersion, verStruct.build).ToString() + ")\n");

                addProgressText("\nFIRMWARE UPDATE COMPLETED!");
                return null;
            }
            finally
            {
                activeEcu.Disconnect();
            }
        }
    }
}
