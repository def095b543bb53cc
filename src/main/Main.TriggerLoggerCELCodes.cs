/*
 * Builds three diagnostic pages of the main form: a trigger logger, a trigger oscilloscope, and an
 * error code (CEL) list. Each page method creates a SettingsPanelPage, registers it under the
 * given tree node, and lays out its controls with AutoFormGenerator. Each page then wires closures
 * to button clicks and to form events (TriggerLoggerDataEvent, TriggerOscDataEvent, CELDataEvent),
 * whose payloads sit in fields such as triggerLoggerResultData, triggerOscResultData and
 * CELResultData. Page state lives in locals captured by those closures, so every call of a page
 * method builds its own independent set of controls and handlers. The CEL page keeps the last
 * decoded code list in lastErrCodeList so the grid is rebuilt only when the codes change, and
 * CEL_Codes_ClearList and CEL_Codes_Add maintain the grid rows below its header row.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.IO.Compression;
using System.Diagnostics;
using FenleLin.Helpers;
using FenleLin.ECUGuiCtrl;
using System.Threading;
using System.Collections.Generic;

using System.Linq;

using TelveFen;
using System.Windows.Forms.DataVisualization.Charting;

using FenleLin;
using FenleLin.ECUCom;
using FenleLin.Controls;
using CaltaVex;

using Microsoft.Win32;

namespace main
{
	public partial class Main : Form
	{
		/// <summary>
		/// Builds the trigger logger page: a logging source selector, Start/Stop/Clear/Save/Open
		/// buttons, a chart of logged values and a track bar that scrolls through that chart.
		/// </summary>
		void AddSettingsPage_TriggerLogger(TreeNode treeNodeParent)
		{
            SettingsPanelPage settingsPage = new SettingsPanelPage("Trigger logger", this,"settings-diagnostics-trigger_logger", 140);
            
			AddSettingsPage(settingsPage, treeNodeParent);
			
			AutoFormGenerator formGen = new AutoFormGenerator(settingsPage);
			
			formGen.AddGroupBox("Trigger logger (time between trigger signals)");
    		
            // The numbers passed to AddOption are the values stored in the linked setting, not
            // list positions, so the development-only DIN entries can use gaps such as 129, 148
            // and 151.
            LinkedComboBox TrigSrcCombo_TrigLog = new LinkedComboBox();
            TrigSrcCombo_TrigLog.AddOption("Normal",0);
            TrigSrcCombo_TrigLog.AddOption("Home/Cam",1);
            TrigSrcCombo_TrigLog.AddOption("VVT Intake 1",2);
            TrigSrcCombo_TrigLog.AddOption("VVT Exhaust 1", 3);
            TrigSrcCombo_TrigLog.AddOption("VVT Intake 2", 4);
            TrigSrcCombo_TrigLog.AddOption("VVT Exhaust 2", 5);

            if (IsDevBuild)
            {
                TrigSrcCombo_TrigLog.AddOption("DIN1", 128);
                TrigSrcCombo_TrigLog.AddOption("DIN2", 129);
                TrigSrcCombo_TrigLog.AddOption("DIN3", 148);
                TrigSrcCombo_TrigLog.AddOption("DIN4", 151);
                TrigSrcCombo_TrigLog.AddOption("DIN5", 152);
                TrigSrcCombo_TrigLog.AddOption("DIN6", 153);
                TrigSrcCombo_TrigLog.AddOption("DIN7", 154);
                TrigSrcCombo_TrigLog.AddOption("DIN1 VR", 149);
                TrigSrcCombo_TrigLog.AddOption("DIN2 VR", 150);
                TrigSrcCombo_TrigLog.AddOption("DIN4 VR", 155);
                TrigSrcCombo_TrigLog.AddOption("DIN5 VR", 156);
            }

            // Linking ties the combo box to the "TriggerLogger SecTrig Logger" setting, so the
            // selection is read from and written to that setting rather than held by the control.
            TrigSrcCombo_TrigLog.Link(settingsHandler["TriggerLogger SecTrig Logger"]);
			formGen.AddOneLineItem(TrigSrcCombo_TrigLog, "Logging mode", "");
		
			formGen.AddGroupBox("Control");
			
			FormGenButton startTrigLogButton = new FormGenButton();
			startTrigLogButton.BackColor = Color.Green;
			startTrigLogButton.Text = "Start";
			startTrigLogButton.Width = 100;
			
			FormGenButton stopTrigLogButton = new FormGenButton();
			stopTrigLogButton.BackColor = Color.Red;
			stopTrigLogButton.Text = "Stop";
			stopTrigLogButton.Width = 100;
			

			FormGenButton clearTrigLogButton = new FormGenButton();
			clearTrigLogButton.BackColor = Color.Transparent;
			clearTrigLogButton.Text = "Clear";
			clearTrigLogButton.Width = 100;
			

			FormGenButton saveTrigLogButton = new FormGenButton();
			saveTrigLogButton.BackColor = Color.Transparent;
			saveTrigLogButton.Text = "Save to file";
			saveTrigLogButton.Width = 100;

			FormGenButton openTrigLogButton = new FormGenButton();
			openTrigLogButton.BackColor = Color.Transparent;
			openTrigLogButton.Text = "Open file";
			openTrigLogButton.Width = 100;

			formGen.AddOneLineItem(stopTrigLogButton, "", "",startTrigLogButton, clearTrigLogButton, saveTrigLogButton, openTrigLogButton);
			
			formGen.AddGroupBox("Result");
			
			FenleLinTriggerLogCtrl triggerLogChart = new FenleLinTriggerLogCtrl();
			triggerLogChart.Width = 900;
			triggerLogChart.Height = 400;
			
            formGen.AddOneLineItem(triggerLogChart, "", "");
		
			// The track bar range 0..1000 is a fraction scale for the chart; the Scroll handler
			// divides by 1000.0, so a value of 250 asks the chart to show position 0.25.
			TrackBar triggerLoggerTrackBar = new TrackBar();
			triggerLoggerTrackBar.Width = 900;
            triggerLoggerTrackBar.BackColor = Color.FromArgb(25, 25, 25);
			triggerLoggerTrackBar.Maximum = 1000;
			
			formGen.AddOneLineItem(triggerLoggerTrackBar, "", "");
			
			// Captured by the Start, Stop and data handlers. It starts true, so incoming logger
			// data is plotted even before Start is pressed.
			bool runLogger = true;
			
			// Start resumes plotting and writes 1 to the "TriggerLogger Mode" setting. It also
			// disables the track bar, because every new data block forces the bar back to its
			// maximum.
			startTrigLogButton.Click += delegate(Object sender, EventArgs e) {
                runLogger = true;
                triggerLoggerTrackBar.Enabled = false;
                settingsHandler["TriggerLogger Mode"].ValueIntNoScaleNativeUnit = 1;
			};
			// Stop only halts plotting locally and writes 0 to the mode setting; data events still
			// arrive, but the handler ignores them. The track bar is enabled again so the stored
			// log can be browsed.
			stopTrigLogButton.Click += delegate(Object sender, EventArgs e) {
                runLogger = false;
                triggerLoggerTrackBar.Enabled = true;
                settingsHandler["TriggerLogger Mode"].ValueIntNoScaleNativeUnit = 0;
            };
			// Clear resets the scroll bar to the start and empties the chart. It does not touch
			// runLogger, so a running log keeps adding data afterwards.
			clearTrigLogButton.Click += delegate(Object sender, EventArgs e) {
                triggerLoggerTrackBar.Value = 0;
                triggerLogChart.ClearData();
                triggerLogChart.Invalidate();
			};
			saveTrigLogButton.Click += delegate(Object sender, EventArgs e) {
				// Nothing is saved when the chart holds no values, and no dialog is shown in that
				// case.
				List<uint> triggerLogResultList = triggerLogChart.GetResultList();
				if(triggerLogResultList.Count != 0) 
				{
					SaveFileDialog saveTriggerLogDialog = new SaveFileDialog();
					
					saveTriggerLogDialog.Filter = "FenleLin-triggerlog|*.FenleLin-triggerlog";
					saveTriggerLogDialog.Title = "Save trigger log";
                    DateTime now = System.DateTime.Now;
					// The suggested name has the form triggerlog_YYYY-MM-DD_HHMMSS, built from
					// local time with each field zero-padded.
					saveTriggerLogDialog.FileName = "triggerlog_" + String.Format("{0:0000}", now.Year)+"-"+String.Format("{0:00}", now.Month)+"-"+String.Format("{0:00}", now.Day) + 
                                "_"+String.Format("{0:00}", now.Hour)+String.Format("{0:00}", now.Minute)+String.Format("{0:00}", now.Second);
					
					DialogResult result = saveTriggerLogDialog.ShowDialog();
					
						// Writing happens only when the user confirms the dialog and a file name
						// is present.
						if (saveTriggerLogDialog.FileName != "" && result == System.Windows.Forms.DialogResult.OK)
						{
							StreamWriter fileWriter = new StreamWriter(saveTriggerLogDialog.FileName,false);
                            
							for(int i = 0 ; i < triggerLogResultList.Count ; i++)
							{
								uint time = triggerLogResultList[i];
								
								// Each line is the value, a tab and a constant "0". The open
								// handler requires exactly two tab-separated fields per line, so
								// this second column must stay for saved files to load again.
								string writeString = time.ToString()+"\t"+"0";
								
								fileWriter.WriteLine(writeString);
							}
							fileWriter.Flush();
							fileWriter.Close();
						}
				}
			};
			openTrigLogButton.Click += delegate(Object sender, EventArgs e) {
				OpenFileDialog openTriggerLogDialog = new OpenFileDialog();

                openTriggerLogDialog.Filter = "FenleLin-triggerlog|*.FenleLin-triggerlog";
                openTriggerLogDialog.Title = "Save trigger log";
					
					DialogResult result = openTriggerLogDialog.ShowDialog();
					
					if (openTriggerLogDialog.FileName != "" && result == System.Windows.Forms.DialogResult.OK)
						{
							List<uint> fileNewDataList = new List<uint>();
								
							StreamReader fileReader = new StreamReader(openTriggerLogDialog.FileName);
							char[] delimiterChars = {'\t'};
							
							string line = fileReader.ReadLine();
							
							while(line != null)
							{
								// RemoveEmptyEntries keeps repeated tabs from producing empty
								// fields that would change the field count.
								string [] words = line.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
								
								uint value;
								// Lines that do not have exactly two fields, or whose first field
								// is not an unsigned integer, are skipped silently. The second
								// field is never used.
								if(words.Length == 2 && uint.TryParse(words[0],out value))
								{
									fileNewDataList.Add(value);
								}
								
								line = fileReader.ReadLine();
							}
							fileReader.Close();
							
							// A file with no valid lines leaves the current chart untouched.
							// Otherwise the chart is replaced, not appended to, and the scroll bar
							// jumps to its end (1000).
							if(fileNewDataList.Count != 0)
							{
									triggerLoggerTrackBar.Value = 1000;
									
									triggerLogChart.ClearData();
									triggerLogChart.AddNewData(fileNewDataList);
									triggerLogChart.Invalidate();
							}
						}
			};
			
			// Runs for each logger data block from the ECU. triggerLoggerResultData is converted
			// into 32-bit values before runLogger is checked, so the conversion happens even while
			// plotting is stopped.
			TriggerLoggerDataEvent += delegate(object sender, EventArgs e) {
				
				uint[] resultArray = TelveFen.ECUStatic.byteArrayToUInt32Array(triggerLoggerResultData);
				
				if(runLogger)
				{
					// Setting Value in code raises ValueChanged, not Scroll, so the chart's
					// SetScrollPosition is not called here.
					triggerLoggerTrackBar.Value = triggerLoggerTrackBar.Maximum;
					triggerLogChart.AddNewData(resultArray.ToList());
					triggerLogChart.Invalidate();
				}
			};
			
			triggerLoggerTrackBar.Scroll  += delegate(Object sender, EventArgs e) {
				
				triggerLogChart.SetScrollPosition(triggerLoggerTrackBar.Value/1000.0d);
				
			};
			
			// A right click opens a one-item context menu. That item renders the chart control
			// into a bitmap of the control's own size and saves it as PNG.
			triggerLogChart.MouseClick += delegate(Object sender, MouseEventArgs e) {
				if(e.Button == MouseButtons.Right) {
					
					ContextMenu m = new ContextMenu();
					MenuItem saveImageClick = new MenuItem();
					
					saveImageClick.Text = "Save as image...";
					
					saveImageClick.Click += delegate(Object senderx, EventArgs ex) {
						SaveFileDialog wbDialog = new SaveFileDialog();						
							
						wbDialog.Filter = "PNG-file|*.png";
						wbDialog.Title = "Save image";
						wbDialog.FileName = "trigger_logger";
							
						DialogResult result = wbDialog.ShowDialog();
						
						if(wbDialog.FileName != "" && result == System.Windows.Forms.DialogResult.OK ) {
							Bitmap bmp = new Bitmap(triggerLogChart.Width, triggerLogChart.Height);
							triggerLogChart.DrawToBitmap(bmp, new Rectangle(new Point(0,0), triggerLogChart.Size));
							bmp.Save(wbDialog.FileName, System.Drawing.Imaging.ImageFormat.Png);
						}
					};
					
					m.MenuItems.Add(saveImageClick);
					m.Show(triggerLogChart, e.Location);
				}
			};
			
			// Layout is computed only after every group and item has been added.
			formGen.ArangeControls();
			
		}
        
        
		/// <summary>
		/// Builds the trigger oscilloscope page. Combo boxes are linked to the "TriggerOsc"
		/// settings, a start/stop button requests samples from the ECU, and a watchdog timer
		/// restarts or ends a measurement that receives no data. Each received sample becomes a
		/// result page kept in a history list that a track bar can browse.
		/// </summary>
		void AddSettingsPage_TriggerOscilloscope(TreeNode treeNodeParent)
		{
            SettingsPanelPage settingsPage = new SettingsPanelPage("Trigger oscilloscope", this, "settings-diagnostics-trigger_oscilloscope", 141);
			AddSettingsPage(settingsPage, treeNodeParent);
			
			AutoFormGenerator formGen = new AutoFormGenerator(settingsPage);
			formGen.AddGroupBox("Trigger/Home Oscilloscope");
			
            // The option numbers are stored setting values: 3 to 9 for the fixed sample times, and
            // 100 and 101 for the RPM-based modes.
            LinkedComboBox trigOscCombo = new LinkedComboBox();
            trigOscCombo.AddOption("10 ms", 3);
            trigOscCombo.AddOption("25 ms", 4);
            trigOscCombo.AddOption("50 ms", 5);
            trigOscCombo.AddOption("100 ms", 6);
            trigOscCombo.AddOption("200 ms", 7);
            trigOscCombo.AddOption("400 ms", 8);
            trigOscCombo.AddOption("800 ms", 9);
            trigOscCombo.AddOption("Auto, RPM based 360°", 100);
            trigOscCombo.AddOption("Auto, RPM based 720°", 101);
            trigOscCombo.Link(settingsHandler["TriggerOsc Samplerate"]);
			formGen.AddOneLineItem(trigOscCombo, "Sample time", "");
			
            
            LinkedComboBox TrigModeCombo = new LinkedComboBox();
            TrigModeCombo.AddOption("Single", 0);
            TrigModeCombo.AddOption("Continuous", 1);
            TrigModeCombo.Link(settingsHandler["TriggerOsc Triggermode"]);
			formGen.AddOneLineItem(TrigModeCombo, "Start mode", "");


            // Value 3 (Cylinder TDC) has two effects. It makes the cylinder selector visible
            // through ecuSettingsLoaded, and it sets the wasTDC flag on each result page received
            // while it is selected.
            LinkedComboBox TrigSrcCombo = new LinkedComboBox();
            TrigSrcCombo.AddOption("Direct", 0);
            TrigSrcCombo.AddOption("Trigger Home signal", 1);
            TrigSrcCombo.AddOption("Trigger Error", 2);
            TrigSrcCombo.AddOption("Cylinder TDC", 3);
            TrigSrcCombo.Link(settingsHandler["TriggerOsc TriggerSource"]);
			formGen.AddOneLineItem(TrigSrcCombo, "Trigger source", "");
		
            LinkedComboBox trigOscCylCombo = new LinkedComboBox();
            trigOscCylCombo.AddOption("Cylinder 1",0);
            trigOscCylCombo.AddOption("Cylinder 2", 1);
            trigOscCylCombo.AddOption("Cylinder 3", 2);
            trigOscCylCombo.AddOption("Cylinder 4", 3);
            trigOscCylCombo.AddOption("Cylinder 5", 4);
            trigOscCylCombo.AddOption("Cylinder 6", 5);
            trigOscCylCombo.AddOption("Cylinder 7", 6);
            trigOscCylCombo.AddOption("Cylinder 8", 7);
            trigOscCylCombo.AddOption("Cylinder 9", 8);
            trigOscCylCombo.AddOption("Cylinder 10", 9);
            trigOscCylCombo.AddOption("Cylinder 11", 10);
            trigOscCylCombo.AddOption("Cylinder 12", 11);
            trigOscCylCombo.Link(settingsHandler["TriggerOsc Cylinder"]);

			// Item group 101 lets ecuSettingsLoaded hide or show this row on its own.
			formGen.AddOneLineItem(trigOscCylCombo, "Cylinder #", "", 101);

			
			FormGenButton startSampleButton = new FormGenButton();
			startSampleButton.Visible = false;
			startSampleButton.BackColor = Color.Transparent;
			startSampleButton.Text = "Start measurement";
			startSampleButton.Width = 200;
			formGen.AddOneLineItem(startSampleButton, "", "");
		
            formGen.AddGroupBox("Result");

			// sampleRunning is true from Start until Stop, a disconnect, a single-shot result or a
			// timeout with no continuous mode. continusSampling is set only when Start is pressed
			// while the trigger mode setting is 1 (Continuous).
			bool continusSampling = false;
			bool sampleRunning = false;
            System.Windows.Forms.Timer newDataTimer = new System.Windows.Forms.Timer();
			
			// Clicks do nothing while the ECU link is offline. Otherwise the button toggles: if
			// either flag is set it sends the stop command and clears both flags, else it sends
			// command 0x0001 and begins a measurement.
			startSampleButton.Click += delegate(Object sender, EventArgs e) {
				if(ecuComOnline) {
					if(continusSampling | sampleRunning) {
						startSampleButton.Text = "Start measurement";
						startSampleButton.BackColor = Color.Transparent;
						continusSampling = false;
						sampleRunning = false;
						//Send stop
						AddGeneralECUCommand(0x0003,0,0);
					}
					else {
						startSampleButton.Text = "Waiting/sampling (press to Stop)";
						startSampleButton.BackColor = Color.Yellow;
						AddGeneralECUCommand(0x0001,0,0);
						sampleRunning = true;

                        // Turning the Windows Forms timer off and on again restarts its countdown,
                        // so the 5 s wait counts from this click.
                        newDataTimer.Enabled = false;
                        newDataTimer.Interval = 5000;
                        newDataTimer.Enabled = true;


                        // TrigModeCombo.Setting is the "TriggerOsc Triggermode" setting linked
                        // above. The data handler reads the same setting through settingsHandler.
                        if (TrigModeCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                        {
                            continusSampling = true;
                        }
						
					}
				}
			};
			
            // A disconnect clears the measurement state and the button appearance. The timer is
            // not disabled here, so a later tick finds continusSampling false and only repeats
            // this reset.
            realtimeDataHandler.DisconnectedEvent += delegate(Object a, EventArgs b)
            {
                //Reset the measurement state variables
                startSampleButton.Text = "Start measurement";
                startSampleButton.BackColor = Color.Transparent;
                continusSampling = false;
                sampleRunning = false;
            };
            //If we don't get a new sample within the given time, restart the measurment if we are in continuous mode, else stop it.
            newDataTimer.Tick += delegate (Object a, EventArgs b)
            {
                // In continuous mode the start command is sent again, and the timer keeps firing.
                // This repeats every 5 s until data arrives or the user stops.
                if (continusSampling)
                {
                    AddGeneralECUCommand(0x0001, 0, 0);
                    Console.WriteLine("Trig osc restart");
                }
                else
                {
                    startSampleButton.Text = "Start measurement";
                    startSampleButton.BackColor = Color.Transparent;
                    continusSampling = false;
                    sampleRunning = false;
                }
            };
            // The timer starts disabled; only a Start click or a data event arms it.
            newDataTimer.Interval = 5000;
            newDataTimer.Enabled = false;




            // resultPages holds every received sample page for the history track bar. It grows
            // with each data event and is emptied only by Clear.
            FenleLinTriggerOscilloscopeCtrl triggerOscChart = new FenleLinTriggerOscilloscopeCtrl();
            
            List<FenleLinTriggerOscilloscopeCtrl.TriggerOscResultPage> resultPages = new List<FenleLinTriggerOscilloscopeCtrl.TriggerOscResultPage>();

            triggerOscChart.Width = 830;
            triggerOscChart.Height = 500;

            formGen.AddOneLineItem(triggerOscChart, "", "");

            formGen.AddGroupBox("History");


            TrackBar triggerOscTrackBar = new TrackBar();
            triggerOscTrackBar.Width = 750;
            triggerOscTrackBar.BackColor = Color.FromArgb(25, 25, 25);
            // Maximum 0 while there are no pages. Afterwards Maximum is always resultPages.Count -
            // 1, so each track bar value is an index into resultPages.
            triggerOscTrackBar.Maximum = 0;
            FormGenButton clearTrigOscButton = new FormGenButton();
            clearTrigOscButton.BackColor = Color.Transparent;
            clearTrigOscButton.Text = "Clear";
            clearTrigOscButton.Width = 100;
            formGen.AddOneLineItem(triggerOscTrackBar, "", "",clearTrigOscButton);


            // Clear drops all history, resets the track bar and shows the control's Empty page. It
            // does not stop a running measurement.
            clearTrigOscButton.Click += delegate (Object sender, EventArgs e)
            {
                resultPages.Clear();

                triggerOscTrackBar.Value = 0;
                triggerOscTrackBar.Maximum = 0;
                triggerOscChart.SetDataPage(FenleLinTriggerOscilloscopeCtrl.TriggerOscResultPage.Empty);
            };
            // Runs when a sample block arrives. It first re-arms the watchdog timer and decides
            // whether to request another sample, then decodes triggerOscResultData into a new
            // history page.
            TriggerOscDataEvent += delegate(object sender, EventArgs e) {
                

                //Logic to restart/stop the measurement based on if we use singel shot or continous mode

                newDataTimer.Enabled = false;
                newDataTimer.Interval = 5000;
                newDataTimer.Enabled = true;

                // In Single mode (0) one result ends the measurement, whatever the flags were.
                if (settingsHandler["TriggerOsc Triggermode"].ValueIntNoScaleNativeUnit == 0)
                {
                    startSampleButton.Text = "Start measurement";
                    startSampleButton.BackColor = Color.Transparent;
                    continusSampling = false;
                    sampleRunning = false;
                }
                // In continuous mode the next sample is requested at once. If the chart is not
                // visible, continuous sampling ends instead; only continusSampling is cleared in
                // that branch.
                if (continusSampling)
                {
                    if (!triggerOscChart.Visible)
                    {
                        startSampleButton.Text = "Start measurement";
                        startSampleButton.BackColor = Color.Transparent;
                        continusSampling = false;
                    }
                    else
                    {
                        AddGeneralECUCommand(0x0001, 0, 0);
                    }
                }
                startSampleButton.Enabled = true;



				// The payload is sample data followed by a 2-byte trailer. Sample points are 16
				// bytes each on GEN2 and 4 bytes otherwise. For example, 402 bytes give (402-2)/4
				// = 100 points, or 400/16 = 25 on GEN2; leftover bytes are dropped by the integer
				// division.
				int resultCount;
                if (settingsHandler.isGEN2)
                    resultCount = (triggerOscResultData.Length - 2) / 16;
                else
                    resultCount = (triggerOscResultData.Length - 2) / 4;    //SamplePoint(UInt32)- 4 bytes

                // The trailer is read as an unsigned 16-bit value in machine byte order. A payload
                // shorter than 2 bytes gives a negative start index, and BitConverter throws.
                // Values above 800, or any payload with no points, fall back to 200.
                int resultDegPerPoint = BitConverter.ToUInt16(triggerOscResultData, triggerOscResultData.Length - 2);
                if (resultDegPerPoint > 800 || resultCount == 0)
                    resultDegPerPoint = 200;

                // wasTDC reflects the trigger source setting when the data arrives, not when the
                // measurement was started.
                bool wasTDC = false;
                if (settingsHandler["TriggerOsc TriggerSource"].ValueIntNoScaleNativeUnit == 3)
                    wasTDC = true;

                // The page takes the raw bytes, the current RPM truncated to int, and the
                // settings, realtime and DIN handlers it needs to draw itself.
                resultPages.Add(new FenleLinTriggerOscilloscopeCtrl.TriggerOscResultPage(triggerOscResultData, (int)realtimeDataHandler["RPM"].Value, wasTDC, resultDegPerPoint, resultCount, settingsHandler.isMINI, settingsHandler, realtimeDataHandler, DINFunctionsHandler));
                
                // The track bar grows to cover the new page and jumps to it. The newest page is
                // then shown directly, because setting Value in code does not raise Scroll.
                triggerOscTrackBar.Maximum = resultPages.Count - 1;
                triggerOscTrackBar.Value = triggerOscTrackBar.Maximum;

                triggerOscChart.SetDataPage(resultPages.Last());


            };

            // The bounds check guards the index into resultPages when the user drags the bar.
            triggerOscTrackBar.Scroll += delegate (Object sender, EventArgs e)
            {
                if (resultPages.Count > triggerOscTrackBar.Value)
                {
                    triggerOscChart.SetDataPage(resultPages[triggerOscTrackBar.Value]);
                }
            };

            // Same save-as-PNG context menu as the trigger logger chart, rendering this chart at
            // its current size.
            triggerOscChart.MouseClick += delegate (Object sender, MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Right)
                {

                    ContextMenu m = new ContextMenu();
                    MenuItem saveImageClick = new MenuItem();

                    saveImageClick.Text = "Save as image...";

                    saveImageClick.Click += delegate (Object senderx, EventArgs ex)
                    {
                        SaveFileDialog wbDialog = new SaveFileDialog();

                        wbDialog.Filter = "PNG-fil|*.png";
                        wbDialog.Title = "Save image";
                        wbDialog.FileName = "trigger_oscilloscope";

                        DialogResult result = wbDialog.ShowDialog();

                        if (wbDialog.FileName != "" && result == System.Windows.Forms.DialogResult.OK)
                        {
                            Bitmap bmp = new Bitmap(triggerOscChart.Width, triggerOscChart.Height);
                            triggerOscChart.DrawToBitmap(bmp, new Rectangle(new Point(0, 0), triggerOscChart.Size));
                            bmp.Save(wbDialog.FileName, System.Drawing.Imaging.ImageFormat.Png);
                        }
                    };

                    m.MenuItems.Add(saveImageClick);
                    m.Show(triggerOscChart, e.Location);
                }
            };



            // Hides the cylinder row, then shows it again only when the trigger source is 3, and
            // re-runs layout. It returns early while settings are still loading.
            EventHandler ecuSettingsLoaded = delegate (object sender, EventArgs e) {
                if (settingsHandler.IsLoading) return;

                formGen.HideItemGroup(101);
                if (TrigSrcCombo.Setting.ValueIntNoScaleNativeUnit == 3)
                {
                    formGen.ShowItemGroup(101);
                }
                formGen.ArangeControls();
            };

            // The handler is attached to three events so the cylinder row follows a loaded
            // setting, a user change in the combo box, and the end of settings loading. The last
            // one covers calls that were skipped while IsLoading was true.
            TrigSrcCombo.Setting.SettingLoaded += ecuSettingsLoaded;
            TrigSrcCombo.SelectedIndexChanged += ecuSettingsLoaded;
            settingsHandler.LoadingCompleted += ecuSettingsLoaded;
			
			
			formGen.ArangeControls();
		}
		
		
		private event EventHandler tuneProblemsUpdated;
		
		/// <summary>
		/// Builds the error code page. It sets up the errorListGrid field with a header row, adds a
		/// reset button and an R shortcut, and decodes each CELDataEvent into current and stored
		/// codes. A serial setter is added in development builds only.
		/// </summary>
		void AddSettingsPage_CELCodes(TreeNode treeNodeParent)
		{
			SettingsPanelPage settingsPage = new SettingsPanelPage("Error codes", this,"information-error_codes", 142);
			AddSettingsPage(settingsPage, treeNodeParent);
			
			AutoFormGenerator formGen = new AutoFormGenerator(settingsPage);
        

            formGen.AddGroupBox("Error codes (CEL)");


            /***** Errors *****/
            errorListGrid.AutoStretchColumnsToFitWidth = true;
            errorListGrid.SelectionMode = SourceGrid.GridSelectionMode.Cell;
            errorListGrid.ColumnsCount = 4;
            errorListGrid.ClipboardMode = SourceGrid.ClipboardMode.Copy;
            errorListGrid.BorderStyle = BorderStyle.None;
            errorListGrid.Width = 612;
            errorListGrid.Height = 440;
            formGen.AddOneLineItem(errorListGrid, "", "");

            // One view object is shared by all four header cells.
            SourceGrid.Cells.Views.Cell headerModel = new SourceGrid.Cells.Views.Cell();
            headerModel.Background = new DevAge.Drawing.VisualElements.BackgroundSolid(Color.Gray);
            headerModel.Font = new Font(errorListGrid.Font,FontStyle.Underline|FontStyle.Bold);
            errorListGrid.Rows.Insert(0);
            errorListGrid[0, 0] = new SourceGrid.Cells.RowHeader("#");
            errorListGrid[0, 1] = new SourceGrid.Cells.RowHeader("State");
            errorListGrid[0, 2] = new SourceGrid.Cells.RowHeader("Description");
            errorListGrid[0, 3] = new SourceGrid.Cells.RowHeader("Help");

            errorListGrid[0, 0].View = headerModel;
            errorListGrid[0, 1].View = headerModel;
            errorListGrid[0, 2].View = headerModel;
            errorListGrid[0, 3].View = headerModel;

            // The column widths add up to 590, which fits inside the 612-pixel grid width.
            errorListGrid.Columns[0].Width = 30;
            errorListGrid.Columns[1].Width = 120;
            errorListGrid.Columns[3].Width = 40;
            errorListGrid.Columns[2].Width = 400;


            FormGenButton codeResetButton = new FormGenButton();
            codeResetButton.Visible = true;
            codeResetButton.BackColor = Color.Transparent;
            codeResetButton.Text = "Reset codes";
            codeResetButton.Width = 140;

            formGen.AddOneLineItem(codeResetButton, "", "(R)");
            // The form's KeyDown handler gives R (without Ctrl) the same effect as the Reset codes
            // button, matching the "(R)" hint next to it.
            this.KeyDown+= delegate (Object sender, KeyEventArgs e)
            {
                if(!e.Control && e.KeyCode == Keys.R) {
                    // The reset command is sent only while online, but the grid is cleared in
                    // either case.
                    if (ecuComOnline)
                    {
                        //Send reset command
                        AddGeneralECUCommand(0x000B, 0, 0);
                    }
                    CEL_Codes_ClearList();
                    e.Handled = true;
                }
            };
            codeResetButton.Click += delegate (Object sender, EventArgs e)
            {
                if (ecuComOnline)
                {
                    //Send reset command
                    AddGeneralECUCommand(0x000B, 0, 0);
                }
                CEL_Codes_ClearList();
            };
            
            // Decodes CELResultData. Byte 0 is the count of current codes, and the codes
            // themselves start at byte 2; entries from that count onward are stored codes and get
            // bit 0x100. For example, a count of 3 with data [2, x, 12, 40, 7] gives 12 and 40 as
            // current and 7 as stored (0x107).
            this.CELDataEvent += delegate(object sender, EventArgs e) {
                List<int> currentErrCodeList = new List<int>();

                ushort codeCount = (ushort)realtimeDataHandler["Datapack CEL"].Value;
                if (codeCount != 0)
                {
                    int activeEndIndex = CELResultData[0];
                    int storedEndIndex = CELResultData[1];

                    for (int i = 0; i < codeCount; i++)
                    {
                        // Codes whose position lies past the end of the array are skipped, so the
                        // decoded list can be shorter than codeCount.
                        if (i + 2 >= CELResultData.Length)
                        {
                            //Incomplete data from the ECU, skip this code
                        }
                        else
                        {
                            if (i < activeEndIndex)
                                currentErrCodeList.Add((int)CELResultData[i + 2]);
                            else
                                currentErrCodeList.Add(0x100 | CELResultData[i + 2]);
                        }
                    }
                }

                //Check if we even have a new list first
                bool newList = false;

                // Lists are compared element by element in order, so the same codes in a different
                // order count as a new list and trigger a rebuild.
                if (currentErrCodeList.Count == lastErrCodeList.Count)
                {
                    for (int i = 0; i < lastErrCodeList.Count; i++)
                    {
                        if (currentErrCodeList[i] != lastErrCodeList[i])
                        {
                            newList = true;
                            break;
                        }
                    }
                }
                else
                {
                    newList = true;
                }

                //If this is an updated list, update the GUI
                if (newList)
                {
                    // CEL_Codes_ClearList also empties lastErrCodeList, so the new list has to be
                    // copied in after that call and not before it.
                    CEL_Codes_ClearList();

                    lastErrCodeList.Clear();
                    lastErrCodeList.AddRange(currentErrCodeList);

                    // An empty list shows one placeholder row. Because lastErrCodeList is then
                    // empty too, later empty reports compare equal and leave that row in place.
                    if(currentErrCodeList.Count == 0)
                    {
                        int gridStart = errorListGrid.RowsCount;
                        errorListGrid.Rows.Insert(gridStart);
                        errorListGrid[gridStart, 0] = new SourceGrid.Cells.Cell("");
                        errorListGrid[gridStart, 1] = new SourceGrid.Cells.Cell("");
                        errorListGrid[gridStart, 2] = new SourceGrid.Cells.Cell("No error codes/No ECU connected");
                        errorListGrid[gridStart, 3] = new SourceGrid.Cells.Cell("");
                    }
                    else
                    {
                        // Two passes list every current code before any stored code. Entries equal
                        // to 0 or 0x100 are never shown, and & 0xFF removes the stored flag from
                        // the displayed number.
                        foreach (var code in currentErrCodeList)
                        {
                            if ((code & 0x100) == 0 && code != 0x100 && code!=0)
                            {
                                //Current issue
                                CEL_Codes_Add(code & 0xFF, "Current code", Color.Black);
                            }
                        }

                        foreach (var code in currentErrCodeList)
                        {
                            if ((code & 0x100) != 0 && code != 0x100 && code != 0)
                            {
                                //Stored issue
                                CEL_Codes_Add(code & 0xFF, "Stored code", Color.Gray);
                            }
                        }
                    }
                }
			};
			
			
			// Development builds get a text box and button that send a serial number to the ECU.
			if(IsDevBuild)
			{
                formGen.AddGroupBox("Set serial");

	            TextBox setSerialTextbox = new TextBox();
	            formGen.AddOneLineItem(setSerialTextbox, "", "");
	            
	            FormGenButton setSerialButton = new FormGenButton();
				setSerialButton.Visible = false;
				setSerialButton.BackColor = Color.Transparent;
				setSerialButton.Text = "Set serial";
				setSerialButton.Width = 200;
				formGen.AddOneLineItem(setSerialButton, "","");
				
				setSerialButton.Click += delegate(Object sender, EventArgs e) {
	                    				
					// An empty text box does nothing. Otherwise the form beeps, sends the serial
					// and copies it to the clipboard.
					if(setSerialTextbox.Text != "")
					{
						System.Media.SystemSounds.Beep.Play();
						SetECUSerial(setSerialTextbox.Text);
						Clipboard.SetText(setSerialTextbox.Text);
					}
				};
			}
			
			
			formGen.ArangeControls();
		}
		
        /// <summary>
        /// Empties the error grid below the header and forgets the last list. As a result, the next
        /// CELDataEvent always counts as new and refills the grid, even when the codes are
        /// unchanged.
        /// </summary>
        public void CEL_Codes_ClearList()
        {
            int count = errorListGrid.Rows.Count;

            // Rows are removed from the bottom up so the remaining indices do not shift. For
            // example, with count 4 rows 3, 2 and 1 are removed; with count 1 (header only) the
            // condition fails at once.
            for(int i =count;i-- > 1;)
            {
                errorListGrid.Rows.Remove(i);
            }
            lastErrCodeList.Clear();
        }

        /// <summary>
        /// Appends one row to the grid for code nr, with number, state and description cells in the
        /// given text color plus a Help button. Each cell gets its own view so every row can have
        /// its own color.
        /// </summary>
        void CEL_Codes_Add(int nr, string state, Color TxtColor)
        {
            int row = errorListGrid.RowsCount;
            
            errorListGrid.Rows.Insert(row);
            
			errorListGrid[row, 0] = new SourceGrid.Cells.Cell(nr.ToString());
            errorListGrid[row, 0].View = new SourceGrid.Cells.Views.Cell();
            errorListGrid[row, 0].View.ForeColor=TxtColor;
			
			errorListGrid[row, 1] = new SourceGrid.Cells.Cell(state);
            errorListGrid[row, 1].View = new SourceGrid.Cells.Views.Cell();
            errorListGrid[row, 1].View.ForeColor = TxtColor;

            // The description text comes from celCodeHandler for the raw code number.
            errorListGrid[row, 2] = new SourceGrid.Cells.Cell(celCodeHandler.GetDescTextForECUCELCode(nr));
            errorListGrid[row, 2].View = new SourceGrid.Cells.Views.Cell();
            errorListGrid[row, 2].View.ForeColor = TxtColor;

            errorListGrid[row, 3] = new SourceGrid.Cells.Button("Help");
            SourceGrid.Cells.Controllers.CustomEvents ClickHelp = new SourceGrid.Cells.Controllers.CustomEvents();

            // The closure captures nr. Codes in four ranges share one help topic, and the ranges
            // do not overlap: 130 becomes 121 and opens helpID-121.html, while a code outside all
            // ranges, such as 90, opens helpID-90.html.
            ClickHelp.Click += delegate (Object a, EventArgs b) {
                int helpNr = nr;

                if (helpNr >= 101 && helpNr <= 116)
                    helpNr = 101;
                if (helpNr >= 221 && helpNr <= 237)
                    helpNr = 221;
                if (helpNr >= 181 && helpNr <= 188)
                    helpNr = 181;
                if (helpNr >= 121 && helpNr <= 173)
                    helpNr = 121;

                // Opens the topic file inside the help namespace configured on helpProvider.
                Help.ShowHelp(this, helpProvider.HelpNamespace, HelpNavigator.Topic, helpID + "-" + helpNr.ToString() + ".html");

                Debug.WriteLine("CEL Helper: "+helpID + "-" + helpNr.ToString() + ".html");
            };

            errorListGrid[row, 3].AddController(ClickHelp);
        }

    }
}
