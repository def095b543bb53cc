/*
 * Supporting types and page builders for the partial Main form. Status messages pass through
 * UpdateConnectionStatusMessage, which moves them onto the UI thread before raising its event. The
 * settings read and write objects pair a pending flag with a ManualResetEvent: the caller raises
 * the flag and waits up to ten seconds, while another thread that polls the flag does the work and
 * reports back through SetResult. The wheel setup page is built with AutoFormGenerator; each
 * control is linked to a named entry in settingsHandler, and the tire growth fields are shown only
 * while their enable combo is nonzero. Fixed-layout structs describe CAN and J1850 frames for
 * marshaling.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;

using System.Windows.Forms;
using System.Drawing;
using Microsoft.VisualBasic;





using Calvato.Collections;
using FenleLin.Controls;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using FenleLin.Helpers;
using CaltaVex;
using TelveFen;
using LogPlotControl = FenleLin.Controls.LogPlotControl;

namespace main
{
    public partial class Main : Form
    {
        public static LogPlotControl.SavedGraphSetupHandler SavedGraphSetups = new LogPlotControl.SavedGraphSetupHandler();
        public static string helpID = "";

        /// <summary>
        /// These three maps are keyed by controller id, so each controller has at most one version
        /// record, one detected flag and one communication-valid flag.
        /// </summary>
        static Dictionary<ECUSetting.ControllerId, ECUConnection.ECUVersionStruct> VersionStructFromECUs = new Dictionary<ECUSetting.ControllerId, ECUConnection.ECUVersionStruct>();
        static Dictionary<ECUSetting.ControllerId, bool> ECUsDetected = new Dictionary<ECUSetting.ControllerId, bool>();
        static Dictionary<ECUSetting.ControllerId, bool> ECUsComValid = new Dictionary<ECUSetting.ControllerId, bool>();


        public static bool IsDevBuild = false;
        public static bool ForceWriteECUProg = false;
        public static bool NoFirmwareUpdateCheck = false;
        public static bool ShowAllSettings = false;

        public static string ActiveSaveFile = "";

        public static bool ActiveSaveFileValid = false;

        static private ListWithEvents<string> statusList = new ListWithEvents<string>();
        
        /// <summary>
        /// One undo entry holds the saved XML data together with the tag of the page that was shown
        /// when the snapshot was taken.
        /// </summary>
        private class UndoStep
        {
            public string SaveXMLData;
            public string SnapshotPageTag;
        }
        
        public delegate void AddConnectionStatusMessageDelegate(string strMessage);

        public static class UpdateConnectionStatusMessage
        {
            public static event AddConnectionStatusMessageDelegate OnNewStatusMessage;
            /// <summary>
            /// Must be set to the UI form for cross-thread marshaling to happen; while it is null,
            /// the event is raised on whatever thread calls ShowStatusMessage.
            /// </summary>
            public static Form mainwin = null;

            public static void ShowStatusMessage(string strMessage)
            {
                ThreadSafeStatusMessage(strMessage);
            }

            private static void ThreadSafeStatusMessage(string strMessage)
            {
                // Off the UI thread, the method posts itself back through BeginInvoke and returns
                // at once without waiting. On the UI thread InvokeRequired is false, so the second
                // pass raises the event there. With no subscribers, the null-conditional call does
                // nothing.
                if (mainwin != null && mainwin.InvokeRequired)
                    mainwin.BeginInvoke(new AddConnectionStatusMessageDelegate(ThreadSafeStatusMessage), new object[] { strMessage });
                else
                    OnNewStatusMessage?.Invoke(strMessage);
            }
        }
        
        /// <summary>
        /// Handshake for a settings write: WriteCommand raises the pending flag, and the thread
        /// that polls GetWritePending performs the write and must call SetResult to clear the flag
        /// and release the waiter.
        /// </summary>
        private class ECUSettingsComWriteObj
        {
            bool writeSettingsPending;

            public ECUComResult lastResult;

            ManualResetEvent commandDoneEvent;

            public ECUSettingsComWriteObj()
            {
                writeSettingsPending = false;
                lastResult = ECUComResult.ERROR_NORESULT;
                commandDoneEvent = new ManualResetEvent(false);
            }

            /// <summary>
            /// The event is reset before the flag is raised, so a Set left over from an earlier
            /// command cannot release this wait early. When waitForResult is false, the call
            /// returns ERROR_NORESULT at once and the real outcome shows up later in lastResult.
            /// </summary>
            public ECUComResult WriteCommand(bool waitForResult)
            {
                commandDoneEvent.Reset();
                lastResult = ECUComResult.ERROR_NORESULT;
                writeSettingsPending = true;
                if (waitForResult)
                {
                    WaitForCommand();
                    return lastResult;
                }
                else
                    return ECUComResult.ERROR_NORESULT;
            }

            public void SetResult(ECUComResult result)
            {
                lastResult = result;
                writeSettingsPending = false;
                commandDoneEvent.Set();
            }

            public bool GetWritePending()
            {
                return writeSettingsPending;
            }

            /// <summary>
            /// Waits at most 10000 ms. On timeout lastResult becomes ERROR_THREADTIMEOUT, but the
            /// pending flag stays raised, so the polling thread can still pick up the write
            /// afterwards.
            /// </summary>
            void WaitForCommand()
            {
                if (!commandDoneEvent.WaitOne(10000))
                {
                    lastResult = ECUComResult.ERROR_THREADTIMEOUT;
                }
            }
        }

        /// <summary>
        /// Same handshake as the write object, except that ReadCommand always blocks; lastResult
        /// starts as OK, not ERROR_NORESULT.
        /// </summary>
        private class ECUSettingsComReadObj
        {
            bool readSettings;
            ECUComResult lastResult;

            ManualResetEvent commandDoneEvent;

            public ECUSettingsComReadObj()
            {
                readSettings = false;
                lastResult = ECUComResult.OK;
                commandDoneEvent = new ManualResetEvent(false);
            }

            /// <summary>
            /// Reset comes before the flag is raised for the same reason as in the write path. The
            /// caller then blocks until SetResult runs or ten seconds pass.
            /// </summary>
            public ECUComResult ReadCommand()
            {
                commandDoneEvent.Reset();
                readSettings = true;
                WaitForCommand();
                return lastResult;
            }

            public void SetResult(ECUComResult result)
            {
                lastResult = result;
                readSettings = false;
                commandDoneEvent.Set();
            }
            
            public bool GetReadRequest()
            {
                return readSettings;
            }

            void WaitForCommand()
            {
                if (!commandDoneEvent.WaitOne(10000))
                {
                    lastResult = ECUComResult.ERROR_THREADTIMEOUT;
                }
            }
        }

        public static bool NHRAFeatureSet = false;



        /// <summary>
        /// With Pack = 1 there is no padding, so one record is 1 + 4 + 4 + 8 = 17 bytes. Data must
        /// hold exactly 8 bytes when marshaled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct CANAnalyzerPackageHWStruct
        {
            public byte Bits;
            public UInt32 ID;
            public UInt32 Timestamp;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Data;
        }

        /// <summary>
        /// Display form of one CAN frame. GetStringForCell maps a grid column number to the text
        /// shown in that column.
        /// </summary>
        private class CANAnalyzerPackageStruct
        {
            public UInt32 ID;
            public double Timestamp;
            public double Interval;
            public UInt32 Count;
            public byte[] Data;
            public bool Bus2;
            public bool Out;
            public bool BSD1;

            public string GetStringForCell(int cell)
            {
                switch (cell)
                {
                    case 0:
                        // BSD1 is checked first, so a frame flagged as both BSD1 and Bus2 shows as
                        // "BSD 1".
                        if (BSD1)
                            return "BSD 1";
                        if (Bus2)
                            return "CAN 2";
                        return "CAN 1";

                    case 1:
                        if (Out)
                            return "Out";
                        return "In";

                    case 2:
                        // IDs up to 0xFFF print as three hex digits, so 0x7E8 gives "0x7E8";
                        // larger IDs print as eight digits, so 0x18DAF110 gives "0x18DAF110".
                        if (ID <= 0xFFF)
                            return String.Format("0x{0:X3}", ID);
                        return String.Format("0x{0:X8}", ID);

                    case 3:
                        return Count.ToString();

                    case 4:
                        // The invariant culture keeps the decimal point fixed whatever the system
                        // locale is, so 1.5 always prints as "1.5000".
                        return Timestamp.ToString("F4", CultureInfo.InvariantCulture);

                    case 5:
                        return Data.Length.ToString();

                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                        {
                            // Columns 6 to 13 show data bytes 0 to 7. With a 3-byte payload,
                            // column 9 asks for index 3 and gets an empty cell.
                            int index = cell - 6;
                            if (Data.Length > index)
                                return String.Format("{0:X2}", Data[index]);
                            return "";
                        }

                    case 14:
                        return Interval.ToString("F4", CultureInfo.InvariantCulture);

                    default:
                        return "";
                }
            }
        }

        private void BuildWheelSetupPage(SettingsPanelPage SettingsPage)
        {
            AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
            formGen.AddGroupBox("Wheel setup");

            FenleLin.ECUGuiCtrl.LinkedComboBox usedWheelCombo = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            // The stored values do not follow list order: "Setup 3" stores 3, "Setup 4" stores 4,
            // and the digital-input choice stores 2.
            usedWheelCombo.AddOption("Setup 1", 0);
            usedWheelCombo.AddOption("Setup 2", 1);
            usedWheelCombo.AddOption("Setup 3", 3);
            usedWheelCombo.AddOption("Setup 4", 4);
            usedWheelCombo.AddOption("Selected by digital input", 2);
            usedWheelCombo.Link(settingsHandler["Trac Used Wheel"]);
            formGen.AddOneLineItem(usedWheelCombo, "Used wheel setup", "");

            LinkedTextBox setup1NameBox = new LinkedTextBox();
            setup1NameBox.Link(settingsHandler["Tire1 Textname"]);
            formGen.AddOneLineItem(setup1NameBox, "Setup 1 Name", "");
            LinkedTextBox setup2NameBox = new LinkedTextBox();
            setup2NameBox.Link(settingsHandler["Tire2 Textname"]);
            formGen.AddOneLineItem(setup2NameBox, "Setup 2 Name", "");
            LinkedTextBox setup3NameBox = new LinkedTextBox();
            setup3NameBox.Link(settingsHandler["Tire3 Textname"]);
            formGen.AddOneLineItem(setup3NameBox, "Setup 3 Name", "");
            LinkedTextBox setup4NameBox = new LinkedTextBox();
            setup4NameBox.Link(settingsHandler["Tire4 Textname"]);
            formGen.AddOneLineItem(setup4NameBox, "Setup 4 Name", "");

            FenleLin.ECUGuiCtrl.LinkedComboBox EnableCombo1 = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            FenleLin.ECUGuiCtrl.LinkedComboBox EnableCombo2 = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            FenleLin.ECUGuiCtrl.LinkedComboBox EnableCombo3 = new FenleLin.ECUGuiCtrl.LinkedComboBox();
            FenleLin.ECUGuiCtrl.LinkedComboBox EnableCombo4 = new FenleLin.ECUGuiCtrl.LinkedComboBox();

            // Sets the order in which wheels appear: setup index 0 is wheel 3 (front) and index 1
            // is wheel 1 (rear), both under "Setup 1"; index 2 is wheel 4 (front) and index 3 is
            // wheel 2 (rear), both under "Setup 2".
            int[] wheelOrder = new int[] { 3, 1, 4, 2 };
            for (int setupIndex = 0; setupIndex < 4; setupIndex++)
            {
                string wheelName = "";
                int wheelNumber = wheelOrder[setupIndex];
                if (setupIndex == 0)
                    formGen.AddGroupBox("Setup 1");
                if (setupIndex == 2)
                    formGen.AddGroupBox("Setup 2");
                if (wheelNumber == 1 || wheelNumber == 2)
                    wheelName = "Rear Wheel Circumference";
                if (wheelNumber == 3 || wheelNumber == 4)
                    wheelName = "Front Wheel Circumference";
                // The setting name is built as "Wheelspeed N Cirumference" with this exact
                // spelling, so it must match the key in settingsHandler character for character.
                AddCircumferenceItem(SettingsPage, formGen, wheelName, "Wheelspeed " + wheelNumber.ToString() + " Cirumference");

                if (setupIndex == 1)
                {
                    EnableCombo1.AddOption("Disable", 0);
                    EnableCombo1.AddOption("Enable", 1);
                    EnableCombo1.Link(settingsHandler["TireGrowth 1 Enable"]);
                    formGen.AddOneLineItem(EnableCombo1, "Rear tire growth correction", "");
                    LinkedNumericTextBox growth1CorrBox = new LinkedNumericTextBox();
                    growth1CorrBox.Link(settingsHandler["TireGrowth 1 Corr"]);
                    // The last argument puts the item in group 101, which updateGrowthVisibility
                    // hides or shows as a unit; groups 102 to 104 work the same way for the other
                    // setups.
                    formGen.AddOneLineItem(growth1CorrBox, "Correction", "%", 101);
                    LinkedNumericTextBox growth1SpeedBox = new LinkedNumericTextBox();
                    growth1SpeedBox.Link(settingsHandler["TireGrowth 1 Speed"]);
                    formGen.AddOneLineItem(growth1SpeedBox, "At speed", Units.SpeedUnit(), 101);
                }
                if (setupIndex == 3)
                {
                    EnableCombo2.AddOption("Disable", 0);
                    EnableCombo2.AddOption("Enable", 1);
                    EnableCombo2.Link(settingsHandler["TireGrowth 2 Enable"]);
                    formGen.AddOneLineItem(EnableCombo2, "Rear tire growth correction", "");
                    LinkedNumericTextBox growth2CorrBox = new LinkedNumericTextBox();
                    growth2CorrBox.Link(settingsHandler["TireGrowth 2 Corr"]);
                    formGen.AddOneLineItem(growth2CorrBox, "Correction", "%", 102);
                    LinkedNumericTextBox growth2SpeedBox = new LinkedNumericTextBox();
                    growth2SpeedBox.Link(settingsHandler["TireGrowth 2 Speed"]);
                    formGen.AddOneLineItem(growth2SpeedBox, "At speed", Units.SpeedUnit(), 102);
                }
            }

            // Setups 3 and 4 store their own rear and front circumferences under per-tire setting
            // names instead of the wheelspeed settings used above.
            formGen.AddGroupBox("Setup 3");
            AddCircumferenceItem(SettingsPage, formGen, "Rear Wheel Circumference", "Tire 3 Rear Cirumference");
            AddCircumferenceItem(SettingsPage, formGen, "Front Wheel Circumference", "Tire 3 Front Cirumference");
            EnableCombo3.AddOption("Disable", 0);
            EnableCombo3.AddOption("Enable", 1);
            EnableCombo3.Link(settingsHandler["TireGrowth 3 Enable"]);
            formGen.AddOneLineItem(EnableCombo3, "Rear tire growth correction", "");
            LinkedNumericTextBox growth3CorrBox = new LinkedNumericTextBox();
            growth3CorrBox.Link(settingsHandler["TireGrowth 3 Corr"]);
            formGen.AddOneLineItem(growth3CorrBox, "Correction", "%", 103);
            LinkedNumericTextBox growth3SpeedBox = new LinkedNumericTextBox();
            growth3SpeedBox.Link(settingsHandler["TireGrowth 3 Speed"]);
            formGen.AddOneLineItem(growth3SpeedBox, "At speed", Units.SpeedUnit(), 103);

            formGen.AddGroupBox("Setup 4");
            AddCircumferenceItem(SettingsPage, formGen, "Rear Wheel Circumference", "Tire 4 Rear Cirumference");
            AddCircumferenceItem(SettingsPage, formGen, "Front Wheel Circumference", "Tire 4 Front Cirumference");
            EnableCombo4.AddOption("Disable", 0);
            EnableCombo4.AddOption("Enable", 1);
            EnableCombo4.Link(settingsHandler["TireGrowth 4 Enable"]);
            formGen.AddOneLineItem(EnableCombo4, "Rear tire growth correction", "");
            LinkedNumericTextBox growth4CorrBox = new LinkedNumericTextBox();
            growth4CorrBox.Link(settingsHandler["TireGrowth 4 Corr"]);
            formGen.AddOneLineItem(growth4CorrBox, "Correction", "%", 104);
            LinkedNumericTextBox growth4SpeedBox = new LinkedNumericTextBox();
            growth4SpeedBox.Link(settingsHandler["TireGrowth 4 Speed"]);
            formGen.AddOneLineItem(growth4SpeedBox, "At speed", Units.SpeedUnit(), 104);

            EventHandler updateGrowthVisibility = (sender, e) =>
            {
                // Returns early during a bulk load, so the layout is not rebuilt once per setting;
                // the LoadingCompleted subscription below runs it again after the load ends.
                if (settingsHandler.IsLoading)
                    return;
                // All four groups are hidden first and then only the enabled ones are shown again,
                // so the result depends only on the current combo values. ArangeControls then lays
                // the page out again to close the gaps.
                formGen.HideItemGroup(101);
                formGen.HideItemGroup(102);
                formGen.HideItemGroup(103);
                formGen.HideItemGroup(104);
                if (EnableCombo1.Setting.ValueIntNoScaleNativeUnit != 0)
                    formGen.ShowItemGroup(101);
                if (EnableCombo2.Setting.ValueIntNoScaleNativeUnit != 0)
                    formGen.ShowItemGroup(102);
                if (EnableCombo3.Setting.ValueIntNoScaleNativeUnit != 0)
                    formGen.ShowItemGroup(103);
                if (EnableCombo4.Setting.ValueIntNoScaleNativeUnit != 0)
                    formGen.ShowItemGroup(104);
                formGen.ArangeControls();
            };

            // Each combo triggers the update both when its setting is loaded and when the user
            // changes its selection.
            EnableCombo1.Setting.SettingLoaded += updateGrowthVisibility;
            EnableCombo1.SelectedIndexChanged += updateGrowthVisibility;
            EnableCombo2.Setting.SettingLoaded += updateGrowthVisibility;
            EnableCombo2.SelectedIndexChanged += updateGrowthVisibility;
            EnableCombo3.Setting.SettingLoaded += updateGrowthVisibility;
            EnableCombo3.SelectedIndexChanged += updateGrowthVisibility;
            EnableCombo4.Setting.SettingLoaded += updateGrowthVisibility;
            EnableCombo4.SelectedIndexChanged += updateGrowthVisibility;
            settingsHandler.LoadingCompleted += updateGrowthVisibility;
            formGen.ArangeControls();
            // The initial call makes visibility match the values that are current when the page is
            // built.
            updateGrowthVisibility(this, EventArgs.Empty);
        }

        private void AddCircumferenceItem(SettingsPanelPage SettingsPage, AutoFormGenerator formGen, string wheelName, string settingName)
        {
            LinkedNumericTextBox CirumferenceEdit = new LinkedNumericTextBox();
            CirumferenceEdit.Link(settingsHandler[settingName]);
            formGen.AddOneLineItem(CirumferenceEdit, wheelName, "mm");

            // The button is added straight to the page, not through formGen, so the
            // GUIUpdatedEvent handler below has to place it by hand.
            FormGenButton calcCircButton = new FormGenButton();
            calcCircButton.BackColor = Color.Transparent;
            calcCircButton.Text = "Calculate...";
            calcCircButton.Width = 120;
            calcCircButton.Height = 22;
            SettingsPage.Controls.Add(calcCircButton);

            calcCircButton.Click += (sender, e) =>
            {
                FenleLin.Dialogs.WheelCircumferenceDialog circumferenceDialog = new FenleLin.Dialogs.WheelCircumferenceDialog();
                if (circumferenceDialog.ShowDialog() == DialogResult.OK)
                {
                    // After an OK, the dialog's value is written to the setting, and the setting's
                    // loaded event is raised so listeners react as if the value had been loaded.
                    settingsHandler[settingName].ValueDouble = circumferenceDialog.WheelCircumference;
                    settingsHandler[settingName].SendLoadedEvent();
                }
            };

            formGen.GUIUpdatedEvent += (sender, e) =>
            {
                // Each time the form is laid out again, the button is moved 50 px to the right of
                // the edit box, converted to panel coordinates, and brought to the front so other
                // controls do not cover it.
                calcCircButton.Location = formGen.CtrlPointToPanelPoint(new Point(CirumferenceEdit.Right + 50, CirumferenceEdit.Top), CirumferenceEdit);
                calcCircButton.BringToFront();
            };
        }
        

        /// <summary>
        /// Packed with no padding: 4 + 1 + 1 + 1 + 12 = 19 bytes, with data holding exactly 12
        /// bytes when marshaled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct J1850ProtocolFrame
        {
            public uint timestamp;
            public byte byteLength;
            public byte extraBits;
            public byte ifrCount;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] data;
        }


        /// <summary>
        /// The explicit values are the numbers stored for each input source, so they must not be
        /// renumbered.
        /// </summary>
        private enum DinType
        {
            Internal = 0,
            InternalAIN = 1,
            CanMod = 2,
            TracMod = 3,
            Virtual = 4,
            TracModVR = 5,      // VR inputs on TracMod
            OEMbuttons = 6
        }

        private enum DisplayConStatus
        {
            NOTCONNECTED = 0,
            CONNECTED = 1,
            ERROR = 2,
            BUSY = 3,
            WRITECOMPLETE = 4
        }

        private enum ECUConStatusEnum
        {
            DISABLED = 0,
            NOCONNECTION = 1,
            DRIVEROPEN = 2,
            CONNECTED = 3
        }

        /// <summary>
        /// Starts empty and is kept only in this static field for as long as the process runs.
        /// </summary>
        static private string storedLocalPassword = "";

        private static class Rot13
        {
            /// <summary>
            /// Each ASCII letter is rotated 13 places within its own case, and every other
            /// character is left unchanged. For example, 'a' (97) becomes 110 ('n'), and 'n' is
            /// above 'm' so it goes back to 'a'. Applying Transform twice therefore returns the
            /// original string.
            /// </summary>
            public static string Transform(string value)
            {
                char[] array = value.ToCharArray();
                
                for (int i = 0; i < array.Length; i++)
                {
                    int number = (int)array[i];
                    
                    if (number >= 'a' && number <= 'z')
                    {
                        // Rotate letter by 13 within the range
                        if (number > 'm') number -= 13; else number += 13;
                    }
                    else if (number >= 'A' && number <= 'Z')
                    {
                        // Rotate letter by 13 within the range
                        if (number > 'M') number -= 13; else number += 13;
                    }
                    array[i] = (char)number;
                }
                return new string(array);
            }
        }
    }


    public static class Extensions
    {
        [DllImport("user32.dll")]
        private static extern int ShowWindow(IntPtr hWnd, uint Msg);

        const uint SW_RESTORE = 0x09;


        // Restores a minimized form to its normal window state.
        public static void Restore(this Form form)
        {
            // Forms that are not minimized are left as they are, since SW_RESTORE would also take
            // a maximized window back to its normal size.
            if (form.WindowState == FormWindowState.Minimized)
            {
                ShowWindow(form.Handle, SW_RESTORE);
            }
        }
    }
}
