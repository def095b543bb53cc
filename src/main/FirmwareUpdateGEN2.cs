using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using FenleLin.Dialogs;
using FenleLin.ECUCom;
using CaltaVex;

namespace main
{
    /// <summary>
    /// ECU firmware update dialog, built like FirmwareUpdatePDM with the ECU as target: the
    /// firmware file's program (fwData1, Intel HEX) is written over ECUConnection in the ECU's
    /// bootloader. Main opens it for both the Gen1 (target "ECU") and the GEN2 ("ECU_GEN2") file.
    /// </summary>
    public class FirmwareUpdateGEN2 : FenleLinDialogBase
    {
        private readonly Main _mainForm;
        private DialogButton button_DLFirmware;
        private ProgressBar progressBar1;
        private TextBox textBox_prog;
        private DialogButton button_Close;
        private FenleLinGradientLabel fenleLinGradientLabel2;
        private FenleLinGroupBox fenleLinGroupBox2;
        private FirmwareFileLoader fwLoader;
        private readonly IContainer components = null;

        /// <summary>Write the program even when the ECU already runs the file's version.</summary>
        public bool forceLoad;
        /// <summary>
        /// Set by Main when the engine runs on firmware 1.44 or newer. No command that stops the
        /// engine stands in the ECU protocol this program knows, so the dialog does not act on it.
        /// </summary>
        public bool killEngine;

        public FirmwareUpdateGEN2(Main mainForm)
        {
            _mainForm = mainForm;
            fwLoader = null;

            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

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

        private void AddProgressText(string txt)
        {
            textBox_prog.Text += txt.Replace("\n", "\r\n");
            textBox_prog.SelectionStart = textBox_prog.Text.Length;
            textBox_prog.ScrollToCaret();
            Update();
        }

        private void SetProgress(int value, int maximum)
        {
            progressBar1.Maximum = maximum;
            progressBar1.Value = value;
            Update();
        }

        private void SetFailure(string text)
        {
            AddProgressText("FAILED! (" + text + ")\n");
            MessageBox.Show("Firmware update failed!!\nMake sure that the ECU have a stable power supply,\nrestart the ECU and MTune and try again.\nIf the problem persists, please contact the support.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            button_Close.Enabled = true;
        }

        private void button_Download_Click(object sender, EventArgs e)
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

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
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
            this.fenleLinGradientLabel2.Text = "FenleLin ECU Firmware Update";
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
            this.fenleLinGroupBox2.Location = new System.Drawing.Point(12, 12);
            this.fenleLinGroupBox2.Name = "fenleLinGroupBox2";
            this.fenleLinGroupBox2.Size = new System.Drawing.Size(456, 376);
            this.fenleLinGroupBox2.TabIndex = 11;
            this.fenleLinGroupBox2.TabStop = false;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
            this.ClientSize = new System.Drawing.Size(480, 400);
            this.Controls.Add(this.fenleLinGradientLabel2);
            this.Controls.Add(this.fenleLinGroupBox2);
            this.Name = "FirmwareUpdateGEN2";
            this.Text = "FenleLin Firmware Update";
            this.fenleLinGroupBox2.ResumeLayout(false);
            this.fenleLinGroupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
