/*
 * Builds three settings pages and drives a bench test of the analog inputs. The development page
 * is filled in only when its page-creation event fires, and its buttons are added only in dev
 * builds. Those buttons send ECU commands, time a data exchange, and write tables or C source text
 * to files in the working directory. The analog input test is a timer-driven loop in
 * Timer_Tick_AINTest that shares ainTestStage, ainTestTimer and ainTestResultFile with the button
 * that starts and stops it. The preferences page is built at once. The engine page links its
 * controls to named settings and shows or hides rows to match the chosen cylinder count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using FenleLin.Helpers;
using FenleLin.ECUCom;
using System.Diagnostics;
using TelveFen;
using CaltaVex;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Text;

using System.Timers;
using FenleLin.TestSys2;

namespace main
{
    public partial class Main : Form
    {
        /// <summary>
        /// Each tick runs one step of a three-step cycle chosen by ainTestStage. The steps are:
        /// write the test voltages into CAN output settings, send command 5030, then log the result
        /// and step voltageAIN3 up by 0.1. The cycle starts again at step 0 until voltageAIN3
        /// reaches 5. Because the timer's SynchronizingObject is the form, this runs on the UI
        /// thread, so it can touch settings and the log file without locking.
        /// </summary>
        public void Timer_Tick_AINTest(object sender, EventArgs eArgs)
        {
            if (ainTestStage == 0)
            {
                // The voltages become millivolts in a ushort, and the cast drops any fraction. For
                // example, 2.5 becomes 2500, and 2.4999 becomes 2499. The value must be in the
                // range 0 to 65.535 V to fit.
                ushort aint = (ushort)(voltageAIN4 * 1000);
                ushort aint2 = (ushort)(voltageAIN3 * 1000);

                // BitConverter uses the machine's byte order. On a little-endian host, Data 1 and
                // Data 3 get the low bytes and Data 2 and Data 4 get the high bytes. For example,
                // 2500 is 0x09C4, so Data 1 gets 0xC4 and Data 2 gets 0x09.
                settingsHandler["CANOutTest 1 Data 1"].ValueIntNoScaleNativeUnit = BitConverter.GetBytes(aint)[0];
                settingsHandler["CANOutTest 1 Data 2"].ValueIntNoScaleNativeUnit = BitConverter.GetBytes(aint)[1];
                settingsHandler["CANOutTest 1 Data 3"].ValueIntNoScaleNativeUnit = BitConverter.GetBytes(aint2)[0];
                settingsHandler["CANOutTest 1 Data 4"].ValueIntNoScaleNativeUnit = BitConverter.GetBytes(aint2)[1];

                // Turning the timer off and on again restarts its count, so the new interval is
                // measured from this tick. Here it gives 300 ms before the command step.
                ainTestTimer.Enabled = false;
                ainTestTimer.Interval = 300;
                ainTestTimer.Enabled = true;
                ainTestStage++;
            }
            else if (ainTestStage == 1)
            {
                // This waits 500 ms after sending command 5030, before the realtime values are
                // read back in the next step.
                AddGeneralECUCommand(5030, 0, 0);
                ainTestTimer.Enabled = false;
                ainTestTimer.Interval = 500;
                ainTestTimer.Enabled = true;
                ainTestStage++;
            }
            else if (ainTestStage == 2)
            {
                // Each log line has four tab-separated values: the AIN3 and AIN4 voltages that
                // were set, then the values the realtime data reports for User AIN3 and User AIN4.
                string str = voltageAIN3.ToString() + "\t" +
                    voltageAIN4.ToString() + "\t" +
                    realtimeDataHandler["User AIN3 {x}"].ValueNativeUnit.ToString() + "\t" +
                    realtimeDataHandler["User AIN4 {x}"].ValueNativeUnit.ToString();

                ainTestResultFile.WriteLine(str);
                Console.WriteLine(str);

                ainTestTimer.Enabled = false;
                ainTestTimer.Interval = 50;
                ainTestTimer.Enabled = true;
                // The 50 ms restart above is still undone when the stop condition is met. The
                // click handler never resets voltageAIN3, so a run started again goes on from the
                // last value reached.
                voltageAIN3 += 0.1;

                // Repeated additions of 0.1 to a double pick up rounding error, so the stop point
                // is found with >= and not with an exact compare.
                if (voltageAIN3 >= 5)
                {
                    ainTestTimer.Enabled = false;
                    ainTestResultFile.Close();
                }

                // Going back to step 0 makes the next tick write the new AIN3 value to the CAN
                // output before the next command.
                ainTestStage = 0;
            }
        }

        /// <summary>
        /// The page contents are built in CreatePageEvent, not when the page is registered. Each
        /// dev-only block makes a button, adds it through the form generator, and attaches a click
        /// action.
        /// </summary>
        private void AddSettingsPage_Development2(TreeNode treeNodeParent)
        {
            var SettingsPage = new SettingsPanelPage("Development", this, "", 105);
            AddSettingsPage(SettingsPage, treeNodeParent);
            SettingsPage.CreatePageEvent += (a, b) =>
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Development menu");

                if (IsDevBuild)
                {
                    var testBtn = new FormGenButton();
                    testBtn.Visible = false;
                    testBtn.BackColor = Color.Transparent;
                    testBtn.Text = "ECU TEST2... (new system)";
                    testBtn.Width = 200;
                    formGen.AddOneLineItem(testBtn, "");
                    testBtn.Click += (sender, e) =>
                    {
                        var dlg = new TestSys2Dlg(this);
                        dlg.Show();
                    };
                }

                if (IsDevBuild)
                {
                    var testBtn = new FormGenButton();
                    testBtn.Visible = false;
                    testBtn.BackColor = Color.Transparent;
                    testBtn.Text = "TEST 2222";
                    testBtn.Width = 300;
                    formGen.AddOneLineItem(testBtn, "");
                    testBtn.Click += (sender, e) =>
                    {
                        // This builds 58 pairs of function name and instance in this order: AUX
                        // 0–7, INJ 0–7, IGN 0–7, AUX 8, INJ 8–15, IGN 8–11, AUX 9–29. Only the
                        // instance numbers go to the console. count and the function names are not
                        // used after they are built.
                        int count = 0;
                        List<string> portfuncs = new List<string>();
                        List<int> instances = new List<int>();

                        for (int i = 0; i < 8; i++)
                        {
                            portfuncs.Add("OUTFUNCTYPE_AUX");
                            instances.Add(i);
                            count++;
                        }
                        for (int i = 0; i < 8; i++)
                        {
                            portfuncs.Add(" OUTFUNCTYPE_INJ");
                            instances.Add(i);
                            count++;
                        }
                        for (int i = 0; i < 8; i++)
                        {
                            portfuncs.Add(" OUTFUNCTYPE_IGN");
                            instances.Add(i);
                            count++;
                        }

                        // AUX instance 8 sits between the two IGN blocks and the second INJ block.
                        // The later AUX loop therefore starts at 9.
                        portfuncs.Add(" OUTFUNCTYPE_AUX"); instances.Add(8); count++;

                        for (int i = 8; i < 16; i++)
                        {
                            portfuncs.Add(" OUTFUNCTYPE_INJ");
                            instances.Add(i);
                            count++;
                        }
                        for (int i = 8; i < 12; i++)
                        {
                            portfuncs.Add(" OUTFUNCTYPE_IGN");
                            instances.Add(i);
                            count++;
                        }
                        for (int i = 9; i < 30; i++)
                        {
                            portfuncs.Add(" OUTFUNCTYPE_AUX");
                            instances.Add(i);
                            count++;
                        }

                        for (int i = 0; i < portfuncs.Count; i++)
                        {
                            Console.WriteLine(instances[i].ToString( ));
                        }
                    };
                }




                if (IsDevBuild)
                {
                    var testBtn = new FormGenButton();
                    testBtn.Visible = false;
                    testBtn.BackColor = Color.Transparent;
                    testBtn.Text = "AIN CALIBRATION DATA";
                    testBtn.Width = 300;
                    formGen.AddOneLineItem(testBtn, "");
                    // The timer is created and wired when the page is built. It stays disabled
                    // until the button below switches it on, and it starts with a 500 ms interval.
                    ainTestTimer = new System.Timers.Timer();
                    // Setting the form as SynchronizingObject marshals Elapsed onto the UI thread.
                    // Timer_Tick_AINTest depends on this, because it updates settings and writes
                    // the shared file.
                    this.ainTestTimer.SynchronizingObject = this;
                    this.ainTestTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.Timer_Tick_AINTest);
                    ainTestTimer.Interval = 500;
                    ainTestTimer.Enabled = false;

                    testBtn.Click += (sender, e) =>
                    {
                        // A click that starts the test opens AIN RESULTS.txt again in the working
                        // directory, which overwrites any earlier results. A click that stops it
                        // closes the file. The click also flips the timer's Enabled state.
                        if (ainTestTimer.Enabled)
                            ainTestResultFile.Close();
                        else
                            ainTestResultFile = new StreamWriter("AIN RESULTS.txt");
                        // Resetting the step means that each start, and each stop, leaves the next
                        // tick writing the CAN output first.
                        ainTestTimer.Enabled = !ainTestTimer.Enabled;
                        ainTestStage = 0;
                    };
                }

                if (IsDevBuild)
                {
                    var testBtn = new FormGenButton();
                    testBtn.Visible = false;
                    testBtn.BackColor = Color.Transparent;
                    testBtn.Text = "RESET ECU DATA";
                    testBtn.Width = 200;
                    formGen.AddOneLineItem(testBtn, "");
                    testBtn.Click += (sender, e) =>
                    {
                        // Command 4101 is sent with both arguments zero. No reply is checked here.
                        AddGeneralECUCommand(4101, 0, 0);
                    };
                }

                if (IsDevBuild)
                {
                    var testBtn = new FormGenButton();
                    testBtn.Visible = false;
                    testBtn.BackColor = Color.Transparent;
                    testBtn.Text = "Set serial";
                    testBtn.Width = 200;
                    formGen.AddOneLineItem(testBtn, "");
                    testBtn.Click += (sender, e) =>
                    {
                        // The input box opens with the current hardware serial as its default.
                        // Whatever text comes back is passed to SetECUSerial as it is.
                        string newSerial = Microsoft.VisualBasic.Interaction.InputBox("New serial (can only be set 4 times)", "Set serial", settingsHandler.ecuVersion.hwSerial,-1,-1);
                        SetECUSerial(newSerial);
                    };
                }

                if (IsDevBuild)
                {
                    var testBtn = new FormGenButton();
                    testBtn.Visible = false;
                    testBtn.BackColor = Color.Transparent;
                    testBtn.Text = "Genereate serial";
                    testBtn.Width = 250;
                    formGen.AddOneLineItem(testBtn, "");

                    testBtn.Click += (sender, e) =>
                    {
                        using (StreamWriter outputFile = new StreamWriter(@"generated serials.txt"))
                        {
                            // This writes 500 lines and replaces any earlier generated
                            // serials.txt. A new Random is created on each click.
                            int coun = 500;
                            Random rnd = new Random();
                            while (coun != 0)
                            {
                                // Random.Next leaves out the upper bound, so values lie in the
                                // range 100000000 to 1999999999. Every one of these fits in a
                                // double exactly, so the cast back to int below keeps the value.
                                double vlue = rnd.Next(100000000, 2000000000);
                                // Each line holds the same Base36 encoding twice: once after the
                                // sn: prefix, then again after a tab.
                                string line = "sn:"+ECUStatic.EncodeBase36((int)vlue)+"\t" + ECUStatic.EncodeBase36((int)vlue);
                                outputFile.WriteLine(line);
                                coun--;
                            }
                        }
                    };
                }




                if (IsDevBuild)
                {
                    var testBtn = new FormGenButton();
                    testBtn.Visible = false;
                    testBtn.BackColor = Color.Transparent;
                    testBtn.Text = "Save ECU conf header";
                    testBtn.Width = 250;
                    formGen.AddOneLineItem(testBtn, "");

                    testBtn.Click += (sender, e) =>
                    {
                        // The main ECU settings cache is written as a C header. A #define gives
                        // the byte count, and a const unsigned char array of that size holds the
                        // bytes as two-digit hex.
                        using (StreamWriter outputFile = new StreamWriter(@"ecuConfData.h"))
                        {
                            string name = "ECUConfData";
                            int dataSize = ecuCon.SettingsCache[ECUSetting.ControllerId.MAINECU].Length;

                            outputFile.Write("#pragma once\r\n\r\n\r\n");
                            // The macro name is the array name in upper case followed by
                            // FWDATASIZE, which gives ECUCONFDATAFWDATASIZE.
                            outputFile.Write("#define " + name.ToUpper() + "FWDATASIZE " + dataSize.ToString() + "\r\n\r\n");
                            outputFile.Write("const unsigned char " + name + "FirmwareData[" + name.ToUpper() + "FWDATASIZE] = {\r\n");

                            for(int i=0;i < dataSize; i++)
                            {
                                outputFile.Write("0x" + ecuCon.SettingsCache[ECUSetting.ControllerId.MAINECU][i].ToString("X2"));
                                // Only the last byte has no comma after it, so the initializer
                                // list ends cleanly before the closing brace.
                                if (i != dataSize-1)
                                    outputFile.Write(", ");

                                // A line break follows every 32nd byte. For example, 64 bytes give
                                // two full rows, and 70 bytes give two full rows and then a row of
                                // 6.
                                if ((i+1)%32==0)
                                    outputFile.Write("\r\n");
                            }

                            outputFile.Write("};\r\n");
                        }
                    };
                }

                if (IsDevBuild)
                {
                    var testBtn = new FormGenButton();
                    testBtn.Visible = false;
                    testBtn.BackColor = Color.Transparent;
                    testBtn.Text = "RT-data scale settings";
                    testBtn.Width = 250;
                    formGen.AddOneLineItem(testBtn, "");

                    testBtn.Click += (sender, e) =>
                    {
                        using (StreamWriter outputFile = new StreamWriter(@"rtdataScaleData.txt"))
                        using (StreamWriter outputFile2 = new StreamWriter(@"rtdataMdashLUT.txt"))
                        {
                            // This makes one C initializer line per realtime item, indexed by
                            // item.Index, across 1300 fixed slots. Every Index must be below 1300,
                            // or the assignment throws.
                            List<string> scalesList = Enumerable.Repeat("", 1300).ToList();
                            int mdashMaxIndex = 0;
                            foreach (var item in realtimeDataHandler.RealtimeDataItemsList)
                            {
                                if(item.ScaleLinkSettingName!="")
                                {
                                    // A linked scale is written as a byte offset into ecuConfig,
                                    // taken from the linked setting's ECUMemAddress. Items with no link
                                    // fall back to the constant scale pointers below.
                                    scalesList[item.Index] = "(uint8_t*)((uint8_t*)&ecuConfig + " + settingsHandler[item.ScaleLinkSettingName].ECUMemAddress.ToString() + "),";
                                }
                                else
                                { 
                                    // These are exact double compares against literals. A scale
                                    // that is not exactly 10, 1, 0.1, 0.01 or 0.001 writes err,
                                    // into that slot.
                                    if (item.Scale == 10)
                                        scalesList[item.Index] = "&constScaleSetting_10,";
                                    else if (item.Scale == 1)
                                        scalesList[item.Index] = "&constScaleSetting_1,";
                                    else if (item.Scale == 0.1)
                                        scalesList[item.Index] = "&constScaleSetting_01,";
                                    else if (item.Scale == 0.01)
                                        scalesList[item.Index] = "&constScaleSetting_001,";
                                    else if (item.Scale == 0.001)
                                        scalesList[item.Index] = "&constScaleSetting_0001,";
                                    else
                                        scalesList[item.Index] = "err,";
                                }
                                scalesList[item.Index] += " // " + item.NameFromXML;
                                if (item.MDashNameItemIndex > mdashMaxIndex)
                                    mdashMaxIndex = item.MDashNameItemIndex;
                            }
                            // Slots that no item filled get the 0.1 constant scale. This keeps the
                            // table a full 1300 entries long with no gaps.
                            for(int i=0;i<scalesList.Count;i++)
                            {
                                if (scalesList[i] == "")
                                    scalesList[i] = "&constScaleSetting_01,";
                            }
                            foreach(var item in scalesList)
                            {
                                outputFile.WriteLine(item);
                            }

                            // The second file is a lookup from the MDash name index to the
                            // realtime index. Its size is the largest MDash index plus one. If no
                            // item has an index above 0, it is a single line.
                            List<string> mDashRealtimeIndexes = Enumerable.Repeat("", mdashMaxIndex+1).ToList();
                            foreach (var item in realtimeDataHandler.RealtimeDataItemsList)
                            {
                                // An MDash index of -1 marks an item with no MDash entry. Indexes
                                // that no item uses stay as empty lines in the output.
                                if (item.MDashNameItemIndex == -1)
                                    continue;

                                mDashRealtimeIndexes[item.MDashNameItemIndex] = item.Index + ", // " + item.NameFromXML;
                            }
                            foreach (var item in mDashRealtimeIndexes)
                            {
                                outputFile2.WriteLine(item);
                            }
                        }
                    };
                }

                formGen.AddGroupBox("TEST!");


                if (IsDevBuild)
                {
                    var testBtn = new FormGenButton();
                    testBtn.Visible = false;
                    testBtn.BackColor = Color.Transparent;
                    testBtn.Text = "TEST save";
                    testBtn.Width = 200;
                    formGen.AddOneLineItem(testBtn, "");

                    testBtn.Click += (sender, e) =>
                    {
                        // Each line of tableInput.txt that holds a call to
                        // interpTable_dynamicTable gives one output line: the first two call
                        // arguments, separated by a tab.
                        string[] input = File.ReadAllLines("tableInput.txt");
                        
                        using (StreamWriter outputFile = new StreamWriter(@"tableOutput.txt"))
                        {
                            string searchStr = "interpTable_dynamicTable(";

                            foreach (var item in input)
                            {
                                var item2 = item.Trim();
                                // The trim is used only to detect comment lines. The search and
                                // the substring below work on the untrimmed line.
                                if (item2.StartsWith("//"))
                                    continue;

                                int index = item.IndexOf(searchStr);
                                int lnth = item.Length;

                                // IndexOf returns 0 for a match at the very start of the line, and
                                // -1 for no match. The > 0 test therefore takes only calls that
                                // come after at least one character.
                                if (index > 0)
                                {
                                    index += searchStr.Length;
                                    lnth = item.IndexOf(")",index);
                                    // The text between the opening parenthesis and the next ')' is
                                    // split on commas. A matched line needs a ')' after the call
                                    // and at least one comma, or Substring or parts[1] throws.
                                    string[] parts = item.Substring(index, lnth - index).Split(',');

                                    // The parts are not trimmed, so any space after a comma stays
                                    // in the output. For example, f(a, b, c) is written as a, a
                                    // tab, then " b".
                                    outputFile.WriteLine(parts[0] + "\t"+parts[1]);
                                }
                            }
                        }
                    };
                }

                if (IsDevBuild)
                {
                    var testBtn = new FormGenButton();
                    testBtn.Visible = false;
                    testBtn.BackColor = Color.Transparent;
                    testBtn.Text = "Test CAN Transmit2";
                    testBtn.Width = 200;
                    formGen.AddOneLineItem(testBtn, "");

                    testBtn.Click += (sender, e) =>
                    {
                        // This sends a zeroed 256-byte buffer to target Pdm1 with the arguments 5,
                        // 0 and 250. It logs only the round-trip time, in microseconds, to debug
                        // output. The result of the exchange is not checked.
                        byte[] dataTest = new byte[256];

                        var timer = new HighResTimer();

                        timer.Start();
                        var res = ecuCon.ExchangeData(ECUConnection.EcuTarget.Pdm1, 5, 0, 250, dataTest);
                        timer.Sample();

                        Debug.WriteLine(timer.ElapsedMicroseconds().ToString()+"µs");
                    };
                }

                // The layout must be redone after settings finish loading, because linked controls
                // may change size or visibility. It is also run once now, for a page created after
                // loading is already complete.
                EventHandler settingsLoadedEvent = (sender, e) =>
                {
                    formGen.ArangeControls();
                };

                settingsHandler.LoadingCompleted += settingsLoadedEvent;
                settingsLoadedEvent(this, EventArgs.Empty);

            };
        }

        /// <summary>
        /// Unlike the other pages, this one is built at once, not in CreatePageEvent. Each combo
        /// box starts with the current preference selected and writes the new choice back when the
        /// user commits a selection.
        /// </summary>
        private void AddSettingsPage_MTune(TreeNode treeNodeParent)
        {
            var SettingsPage = new SettingsPanelPage("MTune settings", this, "settings-configuration-mtune_settings", 106);
            AddSettingsPage(SettingsPage, treeNodeParent);

            AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

            formGen.AddGroupBox("MTune settings");

            #region Combo box: Measurement system
            ComboBox MeasurementCombo = new ComboBox();
            MeasurementCombo.Width = 150;
            MeasurementCombo.Visible = true;
            MeasurementCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            MeasurementCombo.Items.Add("Metric");
            MeasurementCombo.Items.Add("US customary units");

            // The stored index defaults to 0 (Metric) when the local setting is missing.
            var measurementSystemIndex = localSettings.GetSetting("Mainform/MeasurementSystem",0);
            if (MeasurementCombo.Items.Count >= measurementSystemIndex)
                MeasurementCombo.SelectedIndex = measurementSystemIndex;
            formGen.AddOneLineItem(MeasurementCombo, "System of measurement", "The internal unit of measurement in FenleLin is metric, make sure to always calibrate sensors in metric values: kPa, km/h, etc.");
            MeasurementCombo.SelectionChangeCommitted += (a, b) =>
            {
                // The compare is against the index read when the page was built. Picking the
                // starting system again, after choosing another one, does nothing. The units flag
                // is set before the prompt, so it changes even if the user then cancels.
                if (measurementSystemIndex != MeasurementCombo.SelectedIndex)
                {
                    //Set the units
                    if (MeasurementCombo.SelectedIndex != 0)
                        Units.ImperialUnits = true;
                    else
                        Units.ImperialUnits = false;

                    //Restart MTune
                    DialogResult res = MessageBox.Show("MTune need to be restarted.\nPress OK to automatically save and restart MTune.\nCancel to restart later.\n(measurement system will not be changed until MTune is restarted).", "Restart MTune", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                    // On OK the settings are saved to a backup file, a delayed relaunch is
                    // started, and this instance exits. The new instance is given the saved file
                    // so it can load it.
                    if(res == DialogResult.OK)
                    {
                        //First backup the data
                        //Make sure the backup directory exists
                        String folderName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "FenleLin", "Update Backups");
                        // A failure to create the backup folder is ignored. The save below is
                        // still attempted.
                        try
                        {
                            Directory.CreateDirectory(folderName);
                        }
                        catch (Exception)
                        {
                        }

                        DateTime time = DateTime.Now;
                        // The backup name holds the hardware serial, the date as yyyy-MM-dd and
                        // the time as HHmm. For example, serial X at 14:05 on 3 April of year 2020
                        // gives preUnitChange_X_2020-04-03_1405.
                        var fileName = String.Format(folderName+"\\preUnitChange_{0}_{1:0000}-{2:00}-{3:00}_{4:00}{5:00}.FenleLin-save", settingsHandler.ecuVersion.hwSerial, time.Year, time.Month, time.Day, time.Hour, time.Minute);
                        // The name that SaveSettingsToFile returns replaces the one built above,
                        // and that returned name is passed to the relaunched program.
                        fileName = settingsHandler.SaveSettingsToFile(fileName, false);

                        var shellCommand = new ProcessStartInfo();
                        // cmd runs two pings to localhost, which takes about a second, before it
                        // starts the executable again with the saved file as its argument. This
                        // gives the current process time to exit first.
                        shellCommand.Arguments = "/C ping 127.0.0.1 -n 2 && \"" + Application.ExecutablePath + "\" \"" + fileName+"\"";
                        shellCommand.WindowStyle = ProcessWindowStyle.Hidden;
                        shellCommand.CreateNoWindow = true;
                        shellCommand.FileName = "cmd.exe";
                        Process.Start(shellCommand);
                        // The process exits right after the hidden command shell is launched. It
                        // does not wait for the shell.
                        Application.Exit();
                    }
                }
            };
            #endregion

            #region Combo box: Help language
            ComboBox HelpLanguageCombo = new ComboBox();
            HelpLanguageCombo.Width = 150;
            HelpLanguageCombo.Visible = true;
            HelpLanguageCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            HelpLanguageCombo.Items.Add("Swedish");
            HelpLanguageCombo.Items.Add("English");
            // Any stored language other than swe shows English. Index 0 maps back to swe and index
            // 1 to eng.
            if (HelpLanguageStr == "swe")
                HelpLanguageCombo.SelectedIndex = 0;
            else
                HelpLanguageCombo.SelectedIndex = 1;
            formGen.AddOneLineItem(HelpLanguageCombo, "Help language");
            HelpLanguageCombo.SelectionChangeCommitted += (a, b) =>
            {
                if (HelpLanguageCombo.SelectedIndex == 0)
                    SetHelpLanguage("swe");
                if (HelpLanguageCombo.SelectedIndex == 1)
                    SetHelpLanguage("eng");
            };

            #endregion

            #region Combo box: Update speed

            ComboBox UpdateSpeedCombo = new ComboBox();
            UpdateSpeedCombo.Width = 150;
            UpdateSpeedCombo.Visible = true;
            UpdateSpeedCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            UpdateSpeedCombo.Items.Add("Slow (for old computers)");
            UpdateSpeedCombo.Items.Add("Fast");
            // Any UpdateSpeedIndex other than 0 is shown as Fast. A change writes back only 0 or
            // 1.
            if (UpdateSpeedIndex == 0)
                UpdateSpeedCombo.SelectedIndex = 0;
            else
                UpdateSpeedCombo.SelectedIndex = 1;
            formGen.AddOneLineItem(UpdateSpeedCombo, "Update speed");
            UpdateSpeedCombo.SelectionChangeCommitted += (a, b) =>
            {
                if (UpdateSpeedCombo.SelectedIndex == 0)
                    UpdateSpeedIndex = 0;
                if (UpdateSpeedCombo.SelectedIndex == 1)
                    UpdateSpeedIndex = 1;
            };
            #endregion

            #region Combo box: ForcePerformanceMode
            ComboBox ForcePerformanceModeCombo = new ComboBox();
            ForcePerformanceModeCombo.Width = 150;
            ForcePerformanceModeCombo.Visible = true;
            ForcePerformanceModeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            ForcePerformanceModeCombo.Items.Add("Disabled (saves battery)");
            ForcePerformanceModeCombo.Items.Add("Enabled");
            // Index 1 means enabled, and the handler below maps the index back to the boolean.
            if (ForcePerformanceMode)
                ForcePerformanceModeCombo.SelectedIndex = 1;
            else
                ForcePerformanceModeCombo.SelectedIndex = 0;
            formGen.AddOneLineItem(ForcePerformanceModeCombo, "Automatically change to performance mode");
            ForcePerformanceModeCombo.SelectionChangeCommitted += (a, b) =>
            {
                if (ForcePerformanceModeCombo.SelectedIndex == 0)
                    ForcePerformanceMode = false;
                if (ForcePerformanceModeCombo.SelectedIndex == 1)
                    ForcePerformanceMode = true;
            };
            #endregion

            #region Combo box: Ctrl + Shift + S starter shortcut
            ComboBox EnableKeyboardStarterCombo = new ComboBox();
            EnableKeyboardStarterCombo.Width = 150;
            EnableKeyboardStarterCombo.Visible = true;
            EnableKeyboardStarterCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            EnableKeyboardStarterCombo.Items.Add("Disabled");
            EnableKeyboardStarterCombo.Items.Add("Enabled");
            // This uses the same mapping as the performance mode box: index 0 is false and index 1
            // is true.
            if (EnableKeyboardStartShortcut)
                EnableKeyboardStarterCombo.SelectedIndex = 1;
            else
                EnableKeyboardStarterCombo.SelectedIndex = 0;
            formGen.AddOneLineItem(EnableKeyboardStarterCombo, "Enable Ctrl+Shift+S  \"Start Engine\" shortcut");
            EnableKeyboardStarterCombo.SelectionChangeCommitted += (a, b) =>
            {
                if (EnableKeyboardStarterCombo.SelectedIndex == 0)
                    EnableKeyboardStartShortcut = false;
                if (EnableKeyboardStarterCombo.SelectedIndex == 1)
                    EnableKeyboardStartShortcut = true;
            };
            #endregion



            // The layout is arranged once, because this page's controls are created when the page
            // is registered and not later.
            formGen.ArangeControls();
        }

        /// <summary>
        /// The controls are created when CreatePageEvent fires. Each one is linked to a named
        /// setting. One handler, updateSettingsEvent, keeps the rows for firing order and TDC angle
        /// in line with the cylinder count and the TDC mode.
        /// </summary>
        private void AddSettingsPage_EngineSettings(TreeNode treeNodeParent)
        {
            var SettingsPage = new SettingsPanelPage("Engine settings", this, "settings-configuration-engine_settings", 107);
            AddSettingsPage(SettingsPage, treeNodeParent);
            SettingsPage.CreatePageEvent += (a, b) =>
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Engine settings");

                var typeCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                typeCombo.AddOption("Piston 4-stroke", 0);
                typeCombo.AddOption("Piston 2-stroke", 1);
                typeCombo.AddOption("Wankel", 2);
                typeCombo.Link(settingsHandler["Engine Type"]);
                formGen.AddOneLineItem(typeCombo, "Engine type");

                var cylCountCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                // The cylinder counts offered are 1–6, 8, 10 and 12. Each option's value is the
                // count itself.
                cylCountCombo.AddOption((1).ToString(), 1);
                cylCountCombo.AddOption((2).ToString(), 2);
                cylCountCombo.AddOption((3).ToString(), 3);
                cylCountCombo.AddOption((4).ToString(), 4);
                cylCountCombo.AddOption((5).ToString(), 5);
                cylCountCombo.AddOption((6).ToString(), 6);
                cylCountCombo.AddOption((8).ToString(), 8);
                cylCountCombo.AddOption((10).ToString(), 10);
                cylCountCombo.AddOption((12).ToString(), 12);
                cylCountCombo.Link(settingsHandler["Engine Cylcount"]);
                formGen.AddOneLineItem(cylCountCombo, "Cylinder count");

                LinkedNumericTextBox VolumeEdit = new LinkedNumericTextBox();
                VolumeEdit.Link(settingsHandler["Engine Volume"]);
                formGen.AddOneLineItem(VolumeEdit, "Engine displacement", "cc");


                // This button goes straight onto the page's Controls, not through the form
                // generator. Its position is therefore set by hand whenever the generated layout
                // changes.
                var calcEngineCCButton = new FormGenButton();
                calcEngineCCButton.BackColor = Color.Transparent;
                calcEngineCCButton.Text = "Convert from cui...";
                calcEngineCCButton.Width = 120;
                calcEngineCCButton.Height = 22;
                SettingsPage.Controls.Add(calcEngineCCButton);
                calcEngineCCButton.Click += (sender, e) =>
                {
                    var frm = new FenleLin.Dialogs.CalcEngineCC();
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        // The converted displacement is written to the setting, and the setting's
                        // loaded event is raised so its listeners see the new value.
                        settingsHandler["Engine Volume"].ValueDouble = frm.EngineDisplacement;
                        settingsHandler["Engine Volume"].SendLoadedEvent();
                    }
                };

                // After each layout pass, the button is placed 50 pixels to the right of the
                // displacement box, on the same row. BringToFront keeps it above any generated
                // control that overlaps it.
                formGen.GUIUpdatedEvent += (sender, e) =>
                {
                    calcEngineCCButton.Location = formGen.CtrlPointToPanelPoint(new Point(VolumeEdit.Right + 50, VolumeEdit.Top), VolumeEdit);
                    calcEngineCCButton.BringToFront();
                };

                LinkedNumericTextBox rpmLimitEdit = new LinkedNumericTextBox();
                rpmLimitEdit.Link(settingsHandler["Engine Crank RPM"]);
                formGen.AddOneLineItem(rpmLimitEdit, "Engine max crank RPM", "rpm");

                formGen.AddGroupBox("Firing order");

                // Twelve firing-order combos are created, one for each possible cylinder. Combo i
                // goes in item group 10+i so it can be shown or hidden on its own. A default index
                // of 255 selects Not used.
                FenleLin.ECUGuiCtrl.LinkedComboBox[] fireOrderCombos = new FenleLin.ECUGuiCtrl.LinkedComboBox[12];
                for (int i = 0; i < 12; i++)
                {
                    fireOrderCombos[i] = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                    fireOrderCombos[i].DefaultIndex = 255;
                    AddCylNumbersToCombo(fireOrderCombos[i], 12);
                    var settingName = "Engine fireorder " + (i + 1).ToString();
                    fireOrderCombos[i].Link(settingsHandler[settingName]);
                    // Firing-order rows use groups 10–21, and TDC angle rows use groups 100–111.
                    // The two ranges do not overlap.
                    formGen.AddOneLineItem(fireOrderCombos[i], settingName, "", 10 + i);
                }

                formGen.AddGroupBox("Even/oddfire");
                FenleLin.ECUGuiCtrl.LinkedComboBox EvenOddCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
                EvenOddCombo.AddOption("Automatic even fire", 0);
                // The value 172 selects manual TDC angles. updateSettingsEvent checks for this
                // value to decide whether the angle rows are shown.
                EvenOddCombo.AddOption("Manual TDC angles", 172);
                EvenOddCombo.Link(settingsHandler["Cylinder TDC Mode"]);
                formGen.AddOneLineItem(EvenOddCombo, "Firing angle calculation");

                Label label = new Label();
                label.ForeColor = Color.White;
                label.AutoSize = true;
                label.Text = "Enter all angles in ascending order. A full cycle is 720 degrees. Restart ECU after updating.";
                // The hint label shares group 100 with the Event 1 angle row. It is shown and
                // hidden together with that row.
                formGen.AddOneLineItem(label, "", "", 100);

                for (int i = 0; i < 12; i++)
                {
                    var gIndx = i + 1;
                    LinkedNumericTextBox tdcTB = new LinkedNumericTextBox();
                    tdcTB.Link(settingsHandler["Cylinder TDC " + gIndx.ToString()]);
                    formGen.AddOneLineItem(tdcTB, "Event " + gIndx.ToString() + " TDC Angle", "", 100 + i);
                }

                #region Update GUI controls
                // This skips the work while settings are loading, because LoadingCompleted calls
                // it again afterwards. For example, with 4 cylinders and manual TDC: groups 10–13
                // and 100–103 are shown, groups 14–21 and 104–111 are hidden, firing order 5–12 is
                // set to 255, and every combo then offers Cyl 1–4 plus Not used.
                EventHandler updateSettingsEvent = (sender, e) =>
                {
                    if (settingsHandler.IsLoading)
                        return;

                    int cylCount = settingsHandler["Engine Cylcount"].ValueIntNoScaleNativeUnit;

                    int i = 0;
                    // The index i carries over from this loop to the next one. Slots below the
                    // cylinder count are handled here, and the rest in the loop that follows.
                    for (; i < cylCount; i++)
                    {
                        formGen.ShowItemGroup(i + 10);

                        // The TDC angle row for each used cylinder is shown only in manual mode
                        // (value 172). In automatic mode it is hidden.
                        if (EvenOddCombo.Setting.ValueIntNoScaleNativeUnit == 172)
                        {
                            formGen.ShowItemGroup(i + 100);
                        }
                        else
                        {
                            formGen.HideItemGroup(i + 100);
                        }
                    }

                    // Every unused slot is hidden and set to 255. Both the setting and the combo
                    // are set, so no stale cylinder stays in the firing order when the count goes
                    // down.
                    for (; i < 12; i++)
                    {
                        formGen.HideItemGroup(i + 10);
                        formGen.HideItemGroup(i + 100);
                        var settingName = "Engine Fireorder " + (i + 1).ToString();
                        settingsHandler[settingName].ValueIntNoScaleNativeUnit = 255;
                        fireOrderCombos[i].SelectByIndex(255);
                    }

                    // Every combo, used or unused, gets its options rebuilt so it lists only the
                    // current cylinders. The loaded event of each firing-order setting is then
                    // raised so its linked control picks up the value.
                    for (i = 0; i < 12; i++)
                    {
                        AddCylNumbersToCombo(fireOrderCombos[i], cylCount);
                        var settingName = "Engine Fireorder " + (i + 1).ToString();
                        settingsHandler[settingName].SendLoadedEvent();
                    }

                    formGen.ArangeControls();
                };

                // The update runs when the cylinder count changes, when the TDC mode changes, when
                // either setting is loaded, and when all loading completes. It also runs once here
                // to set the first visible state.
                cylCountCombo.SelectedIndexChanged += updateSettingsEvent;
                settingsHandler["Engine Cylcount"].SettingLoaded += updateSettingsEvent;

                EvenOddCombo.SelectedIndexChanged += updateSettingsEvent;
                EvenOddCombo.Setting.SettingLoaded += updateSettingsEvent;

                settingsHandler.LoadingCompleted += updateSettingsEvent;
                updateSettingsEvent(this, EventArgs.Empty);
                #endregion
            };
        }

        /// <summary>
        /// The combo's options are rebuilt. The label is one-based and the stored value is
        /// zero-based. For example, 3 cylinders gives Cyl 1 = 0, Cyl 2 = 1, Cyl 3 = 2, and then Not
        /// used = 255.
        /// </summary>
        void AddCylNumbersToCombo(FenleLin.ECUGuiCtrl.LinkedComboBox combo, int usedCylinders)
        {
            combo.ClearItems();
            for (int i = 0; i < usedCylinders; i++)
            {
                var gIndx = i + 1;
                combo.AddOption("Cyl " + gIndx.ToString(), i);
            }
            // Not used is always added last with the value 255. This is the value that unused
            // slots and DefaultIndex select.
            combo.AddOption("Not used", 255);
        }

    }
}
