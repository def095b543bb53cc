/*
 * Runs a PDM firmware update from a dialog. The click handler parses the hex image held by the
 * FirmwareFileLoader and connects through ECUConnection. It then backs up settings, switches the
 * PDM to its bootloader, erases the flash sectors the image covers, writes an identification block
 * and then the image in 512-byte pieces. Finally it reboots, checks the status and sets default
 * values for settings added since the old version. Progress goes to a read-only text box and a
 * progress bar, which are repainted by hand because everything runs synchronously on the UI
 * thread. SetFWLoader must be called before the dialog loads, and any failed step reports through
 * SetFailure and returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using FenleLin.Dialogs;
using FenleLin.ECUCom;
using CaltaVex;

namespace main
{
    public class FirmwareUpdatePDM : FenleLinDialogBase
    {
        /// <summary>
        /// Only used to hand its realtimeDataHandler to the ECUSettingsHandler built during the
        /// update.
        /// </summary>
        private readonly Main _mainForm;
        protected DialogButton button_DLFirmware;
        protected ProgressBar progressBar1;
        protected TextBox textBox_prog;
        protected DialogButton button_Close;
        protected FenleLinGradientLabel fenleLinGradientLabel2;
        private FenleLinGroupBox fenleLinGroupBox2;
        /// <summary>
        /// Stays null until SetFWLoader is called; OnLoad and the download handler both read
        /// fwLoader.fwFile without further checks.
        /// </summary>
        protected FirmwareFileLoader fwLoader;
        /// <summary>
        /// Never assigned, so Dispose skips it and only the base class disposes.
        /// </summary>
        private readonly IContainer components = null;

        public FirmwareUpdatePDM(Main mainForm)
        {
            _mainForm = mainForm;
            fwLoader = null;

            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Guards against showing the dialog without SetFWLoader having run; the dialog shows a
            // message and closes itself instead of failing later in the click handler.
            if (fwLoader == null)
            {
                MessageBox.Show("(fwLoader == null)");
                Close();
                return;
            }

            AddProgressText("Update firmware to version " + fwLoader.fwFile.version.ToString() + "\n\nDon't turn off the ECU or try to crank the engine before the update is completed.\n\nPress the Begin Update to start the update process.");
        }

        private void button_Close_Click(object sender, EventArgs e)
        {
            Close();
        }

        public void SetFWLoader(FirmwareFileLoader _fwLoader)
        {
            fwLoader = _fwLoader;
        }

        /// <summary>
        /// Returns indexes of flash sectors whose start address lies in [startAddr, endAddr],
        /// inclusive at both ends. The sector layout starts at 0x08000000 and has four 16 KB
        /// sectors, one 64 KB sector and seven 128 KB sectors. For example, start 0x08008000 and
        /// end 0x0801C000 give sectors 2 (0x08008000), 3 (0x0800C000) and 4 (0x08010000), while
        /// sector 5 starts at 0x08020000, which is past the end. A sector that begins below
        /// startAddr is not listed, and a range containing no sector start gives an empty list.
        /// </summary>
        internal static List<uint> GetSectorEraseList(uint startAddr, uint endAddr)
        {
            uint flashStartAddr = 0x08000000;

            var eraseList = new List<uint>();

            var sizes = new List<uint>
            {
                0x4000,
                0x4000,
                0x4000,
                0x4000,
                0x10000,
                0x20000,
                0x20000,
                0x20000,
                0x20000,
                0x20000,
                0x20000,
                0x20000,
            };

            var curAddr = flashStartAddr;
            for (var i = 0; i < sizes.Count; i++)
            {
                if (curAddr >= startAddr && curAddr <= endAddr)
                    eraseList.Add((uint)i);
                curAddr += sizes[i];
            }

            return eraseList;
        }

        protected void AddProgressText(string txt)
        {
            // A multiline TextBox needs CRLF to break lines, so bare newlines are converted before
            // appending.
            textBox_prog.Text += txt.Replace("\n", "\r\n");
            textBox_prog.SelectionStart = textBox_prog.Text.Length;
            textBox_prog.ScrollToCaret();
            // Forces a repaint, since the update handler blocks the message loop and the text
            // would otherwise not appear until it returns.
            Update();
        }

        protected void SetFailure(string text)
        {
            AddProgressText("FAILED! (" + text + ")\n");
            MessageBox.Show("Firmware update failed!!\nMake sure that the ECU have a stable power supply,\nrestart the ECU and MTune and try again.\nIf the problem persists, please contact the support.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Only Close is re-enabled; the Begin update button stays disabled after a failure.
            button_Close.Enabled = true;
        }

        protected virtual void button_Download_Click(object sender, EventArgs e)
        {
            // The info page holds the identification block, and the hex image must start exactly
            // at the main program address.
            var FlashInfoPageAddr = (uint)0x8008000;
            var FlashMainProgramStartAddr = (uint)0x800C000;

            textBox_prog.Text = "";
            var bootStatus = 0;

            button_Close.Enabled = false;
            button_DLFirmware.Enabled = false;

            AddProgressText("Update firmware to version " + fwLoader.fwFile.version.ToString() + "\n\n");

            AddProgressText("Loading firmware file... ");
            var hexLoader = new HexFileParser();
            if (!hexLoader.LoadHexFile(fwLoader.fwFile.fwData1))
            { SetFailure("Failed to load .hex file"); return; }
            // Buffer offsets below are computed as addr minus FlashMainProgramStartAddr, so an
            // image starting anywhere else is rejected here.
            if (FlashMainProgramStartAddr != hexLoader.startAddr)
            { SetFailure("FlashMainProgramStartAddr != hexLoader.startAddr"); return; }
            AddProgressText("DONE!\n");

            AddProgressText("Connecting to ECU... ");
            var activeEcu = new ECUConnection();
            var comRes = activeEcu.OpenECUPort(ECUConnection.ECUGeneration.ALL);
            if (comRes != ECUComResult.OK)
            { SetFailure("Failed to connect to ECU."); return; }
            AddProgressText("DONE!\n");

            comRes = activeEcu.ReadStatus(ECUConnection.EcuTarget.Pdm1, ref bootStatus);
            // A failed read or a nonzero bootStatus is handled as already being in the bootloader,
            // and ClearFaults is used to restart the target.
            if ((comRes != ECUComResult.OK) || (bootStatus != 0))
            {
                AddProgressText("Already in bootloader, restarting ECU\n");
                activeEcu.ClearFaults(ECUConnection.EcuTarget.Pdm1);
            }

            AddProgressText("Getting previous version... ");
            bool failed = false;
            ECUConnection.ECUVersionStruct verStruct;
            comRes = activeEcu.ECUGetVersion(ECUConnection.EcuTarget.Pdm1, out verStruct);
            var oldVersion = new Version(1, 0);
            // If the old version cannot be read, failed is set: the settings backup and the
            // bootloader switch are skipped, and oldVersion stays 1.0.
            if (comRes != ECUComResult.OK)
            {
                failed = true;
                AddProgressText("Failed! Unknown version.\n");
            }
            else
            {
                oldVersion = ECUSettingsHandler.MakeVersionFromECUVersionData(verStruct.fwVersion);

                AddProgressText("DONE! (" + ECUSettingsHandler.MakeVersionFromECUVersionData(verStruct.fwVersion, verStruct.build).ToString() + ")\n");
            }

            var setHandler = new ECUSettingsHandler();
            setHandler.RTDataHandler = _mainForm.realtimeDataHandler;
            setHandler.LoadItemsFromXMLFile();

            var backupFilePath = "";
            if (!failed)
            {
                AddProgressText("Creating backup of settings... ");
                comRes = activeEcu.ReadSettings(ECUSetting.ControllerId.MAINECU, ref setHandler, true, null);
                if (comRes != ECUComResult.OK)
                { SetFailure("Failed to load settings from ECU!"); return; }
                comRes = activeEcu.ReadSettings(ECUSetting.ControllerId.Pdm1, ref setHandler, true, null);
                if (comRes != ECUComResult.OK)
                { SetFailure("Failed to load settings from PDM!"); return; }
                setHandler.SetECUVersionData(ECUSetting.ControllerId.Pdm1, verStruct);
                var backDir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "FenleLin", "Update Backups");
                try { System.IO.Directory.CreateDirectory(backDir); } catch (Exception) { }
                // The backup name combines the hardware serial and the old version; the path
                // returned by SaveSettingsToFile replaces the one built here.
                backupFilePath = string.Format(backDir + "\\preUpdateBackupPDM_{0}_{1}.FenleLin-save", setHandler.ecuVersion.hwSerial, oldVersion.ToString());
                setHandler.saveAsFileSoftwareVersion = oldVersion;
                backupFilePath = setHandler.SaveSettingsToFile(backupFilePath, false);
                AddProgressText("DONE!\n");
            }

            if (!failed)
            {
                AddProgressText("Switching to bootloader... ");
                comRes = activeEcu.InvokeExtension(ECUConnection.EcuTarget.Pdm1);
                // The result of InvokeExtension is overwritten; success is judged only by
                // ReadStatus reporting a nonzero bootStatus.
                comRes = activeEcu.ReadStatus(ECUConnection.EcuTarget.Pdm1, ref bootStatus);

                if ((comRes != ECUComResult.OK) || (bootStatus == 0))
                { SetFailure("Failed to enter bootloader mode!"); return; }
                AddProgressText("DONE!\n");
            }

            // The end address is the main program start plus the image length, so the erase covers
            // the info page sector and every sector that starts inside the image.
            var eraseList = GetSectorEraseList(FlashInfoPageAddr, FlashMainProgramStartAddr + hexLoader.dataLength);
            AddProgressText("Preparing memory... ");
            progressBar1.Value = 0;
            progressBar1.Maximum = eraseList.Count;
            for (var i = 0; i < eraseList.Count; i++)
            {
                // Each sector index is sent with SetFlag; a failure here is reported as an erase
                // failure.
                comRes = activeEcu.SetFlag(ECUConnection.EcuTarget.Pdm1, eraseList[i]);
                if (comRes != ECUComResult.OK)
                { SetFailure("Failed to erase sector: " + eraseList[i].ToString()); return; }
                progressBar1.Value++;
                Update();
            }
            AddProgressText("DONE!\n");

            AddProgressText("Writing memory... ");
            var idStruct = new ECUFirmwareIdentData();
            idStruct.firmwareLength = hexLoader.dataLength;
            idStruct.firmwareCRC = hexLoader.dataCRC;
            idStruct.firmwareIgnoreCRCKey = 0;
            // The struct has sequential layout with Pack = 1, so it marshals to exactly 12 bytes
            // in field order (CRC, length, ignore key), and these bytes are sent to the info page
            // address.
            var idLength = Marshal.SizeOf(idStruct);
            var idBytes = new byte[idLength];
            var idPtr = Marshal.AllocHGlobal(idLength);
            Marshal.StructureToPtr(idStruct, idPtr, true);
            Marshal.Copy(idPtr, idBytes, 0, idLength);
            Marshal.FreeHGlobal(idPtr);
            comRes = activeEcu.ReadIndexedData(ECUConnection.EcuTarget.Pdm1,
                FlashInfoPageAddr, (uint)idLength, ref idBytes);
            if (comRes != ECUComResult.OK)
            { SetFailure("Failed to write info page."); return; }

            var leftToWrite = hexLoader.dataLength;
            var addr = hexLoader.startAddr;
            progressBar1.Value = 0;
            progressBar1.Maximum = (int)hexLoader.dataLength;
            while (leftToWrite > 0)
            {
                // The image goes out in pieces of at most 512 bytes; a 1300-byte image is sent as
                // 512, 512 and 276 bytes, with addr advancing by each piece.
                uint thisWrite = (leftToWrite > 512) ? 512 : leftToWrite;

                var data = new byte[thisWrite];
                Array.Copy(hexLoader.dataBuffer, addr - FlashMainProgramStartAddr, data, 0, data.Length);

                comRes = activeEcu.ReadIndexedData(ECUConnection.EcuTarget.Pdm1,
                    addr, (uint)data.Length, ref data);
                if (comRes != ECUComResult.OK)
                { SetFailure("Failed to write addr: " + addr.ToString()); return; }

                leftToWrite -= (uint)data.Length;
                addr += (uint)data.Length;

                progressBar1.Value += data.Length;
                Update();
            }
            AddProgressText("DONE!\n");

            AddProgressText("Rebooting ECU... ");
            // After ClearFaults and a fresh connection, a nonzero bootStatus means the target
            // stayed in the bootloader, which is reported as an integrity check failure.
            activeEcu.ClearFaults(ECUConnection.EcuTarget.Pdm1);
            activeEcu.Disconnect();

            comRes = activeEcu.OpenECUPort(ECUConnection.ECUGeneration.ALL);
            if (comRes != ECUComResult.OK)
            { SetFailure("Failed to connect to ECU!"); return; }

            // The return value of this ReadStatus is not checked; only bootStatus is examined.
            activeEcu.ReadStatus(ECUConnection.EcuTarget.Pdm1, ref bootStatus);
            if (bootStatus != 0)
            { SetFailure("Integrity check failed!"); return; }
            AddProgressText("DONE!\n");

            // Stays 1.0 when the first version read failed (this block is skipped) or when the
            // second read fails.
            var newVersion = new Version(1, 0);
            if (!failed)
            {
                bool writeSettings = false;
                AddProgressText("Getting new version... ");
                comRes = activeEcu.ECUGetVersion(ECUConnection.EcuTarget.Pdm1, out verStruct);
                if (comRes != ECUComResult.OK)
                {
                    failed = true;
                    AddProgressText("Failed! Unknown version.\n");
                }
                else
                {
                    newVersion = ECUSettingsHandler.MakeVersionFromECUVersionData(verStruct.fwVersion);
                    AddProgressText("DONE! (" + ECUSettingsHandler.MakeVersionFromECUVersionData(verStruct.fwVersion, verStruct.build).ToString() + ")\n");
                }

                // Defaults are loaded only if settings were added since oldVersion and the version
                // really changed; a reinstall of the same version keeps the restored values
                // untouched.
                var changedSettings = setHandler.GetAddedSettingsCount(oldVersion, ECUSetting.ControllerId.Pdm1);
                if (changedSettings != 0 && oldVersion != newVersion)
                {
                    AddProgressText("Saving new settings default values... ");
                    setHandler.LoadSettingsFromFile(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\default.FenleLin-save", oldVersion, ECUSetting.ControllerId.Pdm1, true);
                    writeSettings = true;
                    AddProgressText("DONE!\n" + changedSettings.ToString() + " new values set to default.\n");
                }

                if (writeSettings)
                {
                    AddProgressText("Writing settings... ");
                    var saveBuf = new byte[setHandler.PDMMemAreaSize];
                    setHandler.SaveSettingsToDataBuffer(ECUSetting.ControllerId.Pdm1, ref saveBuf);
                    // Up to four write attempts are made, with 500 ms between them; the loop exits
                    // on the first success.
                    for (var s = 0; s < 4; s++)
                    {
                        comRes = activeEcu.WriteSettings(ECUSetting.ControllerId.Pdm1, saveBuf);
                        if (comRes == ECUComResult.OK)
                            break;
                        Thread.Sleep(500);
                        AddProgressText("Retrying write... ");
                    }
                    if (comRes != ECUComResult.OK)
                    { SetFailure("Failed to write settings!"); return; }
                    AddProgressText("DONE!\n");
                }
            }

            // Update BL if needed
            var blUpdateVersion = Version.Parse("1.135");
            var findformatBugVersion = Version.Parse("1.136");
            // Runs when the old version is at most 1.135 and the new one at least 1.136, or
            // whenever failed is set. For example, 1.120 to 1.136 qualifies, but 1.136 to 1.140
            // does not. A failed first version read leaves oldVersion and newVersion at 1.0 but
            // still enters through failed.
            if (((blUpdateVersion >= oldVersion) && (newVersion >= findformatBugVersion)) || failed)
            {
                AddProgressText("Updating bootloader... ");
                activeEcu.WriteData(ECUSetting.ControllerId.Pdm1, 6666, 0, 0);
                // The fixed 2 s pause follows WriteData without checking its result.
                Thread.Sleep(2000);
                AddProgressText("DONE!\n");
            }


            AddProgressText("Clearing faults... ");
            activeEcu.WriteData(ECUSetting.ControllerId.MAINECU, 11, 0, 0);  // Force clear old faults
            Thread.Sleep(100);
            AddProgressText("DONE!\n");

            activeEcu.Disconnect();

            AddProgressText("\nFIRMWARE UPDATE COMPLETED!");
            // The same button that read Cancel now reads Close and is the only control left
            // enabled.
            button_Close.Text = "Close";
            button_Close.Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires the two button click handlers; button_Close starts as
        /// Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FirmwareUpdatePDM));
            this.button_Close = new CaltaVex.DialogButton();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.textBox_prog = new System.Windows.Forms.TextBox();
            this.button_DLFirmware = new CaltaVex.DialogButton();
            this.fenleLinGradientLabel2 = new FenleLinGradientLabel();
            this.fenleLinGroupBox2 = new FenleLinGroupBox();
            this.fenleLinGroupBox2.SuspendLayout();
            this.SuspendLayout();
            this.button_Close.BackColor = System.Drawing.Color.White;
            this.button_Close.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_Close.Font = new System.Drawing.Font("Inconsolata-ExtraBold", 8F);
            this.button_Close.ForeColor = System.Drawing.Color.Black;
            this.button_Close.Location = new System.Drawing.Point(294, 336);
            this.button_Close.Name = "button_Close";
            this.button_Close.Size = new System.Drawing.Size(132, 23);
            this.button_Close.TabIndex = 0;
            this.button_Close.Text = "Cancel";
            this.button_Close.UseVisualStyleBackColor = true;
            this.button_Close.Click += new System.EventHandler(this.button_Close_Click);
            this.progressBar1.BackColor = System.Drawing.Color.Black;
            this.progressBar1.Location = new System.Drawing.Point(25, 304);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(401, 15);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar1.TabIndex = 4;
            this.textBox_prog.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
            this.textBox_prog.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox_prog.ForeColor = System.Drawing.Color.White;
            this.textBox_prog.Location = new System.Drawing.Point(25, 20);
            this.textBox_prog.Multiline = true;
            this.textBox_prog.Name = "textBox_prog";
            this.textBox_prog.ReadOnly = true;
            this.textBox_prog.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.textBox_prog.Size = new System.Drawing.Size(401, 278);
            this.textBox_prog.TabIndex = 5;
            this.button_DLFirmware.BackColor = System.Drawing.Color.White;
            this.button_DLFirmware.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_DLFirmware.Font = new System.Drawing.Font("Inconsolata-ExtraBold", 8F);
            this.button_DLFirmware.ForeColor = System.Drawing.Color.Black;
            this.button_DLFirmware.Location = new System.Drawing.Point(25, 336);
            this.button_DLFirmware.Name = "button_DLFirmware";
            this.button_DLFirmware.Size = new System.Drawing.Size(132, 23);
            this.button_DLFirmware.TabIndex = 1;
            this.button_DLFirmware.Text = "Begin update";
            this.button_DLFirmware.UseVisualStyleBackColor = true;
            this.button_DLFirmware.Click += new System.EventHandler(this.button_Download_Click);
            this.fenleLinGradientLabel2.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
            this.fenleLinGradientLabel2.BorderRadius = 10;
            this.fenleLinGradientLabel2.Font = new System.Drawing.Font("Inconsolata-ExtraBold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fenleLinGradientLabel2.ForeColor = System.Drawing.Color.White;
            this.fenleLinGradientLabel2.GradientAngle = 180F;
            this.fenleLinGradientLabel2.GradientColor = System.Drawing.Color.Red;
            this.fenleLinGradientLabel2.Location = new System.Drawing.Point(18, 2);
            this.fenleLinGradientLabel2.Name = "fenleLinGradientLabel2";
            this.fenleLinGradientLabel2.Size = new System.Drawing.Size(319, 23);
            this.fenleLinGradientLabel2.TabIndex = 10;
            this.fenleLinGradientLabel2.Text = "FenleLin PDM Firmware Update";
            this.fenleLinGroupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.fenleLinGroupBox2.BackColor = System.Drawing.Color.Transparent;
            this.fenleLinGroupBox2.BorderColor = System.Drawing.Color.Red;
            this.fenleLinGroupBox2.BorderRadius = 12;
            this.fenleLinGroupBox2.BorderWidth = 3;
            this.fenleLinGroupBox2.Controls.Add(this.button_Close);
            this.fenleLinGroupBox2.Controls.Add(this.textBox_prog);
            this.fenleLinGroupBox2.Controls.Add(this.button_DLFirmware);
            this.fenleLinGroupBox2.Controls.Add(this.progressBar1);
            this.fenleLinGroupBox2.FillColor = System.Drawing.Color.FromArgb(25, 25, 25);
            this.fenleLinGroupBox2.Font = new System.Drawing.Font("Inconsolata-ExtraBold", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fenleLinGroupBox2.ForeColor = System.Drawing.Color.White;
            this.fenleLinGroupBox2.LastClickedTab = 0;
            this.fenleLinGroupBox2.Location = new System.Drawing.Point(12, 12);
            this.fenleLinGroupBox2.Name = "fenleLinGroupBox2";
            this.fenleLinGroupBox2.SelectedIndex = 0;
            this.fenleLinGroupBox2.Size = new System.Drawing.Size(456, 376);
            this.fenleLinGroupBox2.TabIndex = 11;
            this.fenleLinGroupBox2.TabMode = false;
            this.fenleLinGroupBox2.TabStop = false;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
            this.ClientSize = new System.Drawing.Size(480, 400);
            this.Controls.Add(this.fenleLinGradientLabel2);
            this.Controls.Add(this.fenleLinGroupBox2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FirmwareUpdatePDM";
            this.Text = "FenleLin Firmware Update";
            this.fenleLinGroupBox2.ResumeLayout(false);
            this.fenleLinGroupBox2.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Field order and Pack = 1 fix the 12-byte layout sent to the info page, so reordering or
        /// retyping the fields changes what the target receives.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct ECUFirmwareIdentData
        {
            public uint firmwareCRC;
            public uint firmwareLength;
            public uint firmwareIgnoreCRCKey;
        }
    }
}
