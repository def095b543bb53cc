/*
 * Runs a two-stage electronic-throttle calibration from a form timer that polls realtime values
 * and sends duty commands through the main form. WizardStep picks both the button action in
 * WizardStepButtonClick and the text in SetTextForWizardStep: 0 idle, 1 sweep running, 2 or 3
 * sweep finished, 4 feed-forward test running, 5 feed-forward finished. The sweep records main and
 * backup sensor voltages against duty, and SweepTestDone derives closed and open voltages that the
 * first save writes along with a backup lookup table. The second stage pulses the throttle to find
 * the duty that reaches each position, and the final save writes these pairs into a dynamic table
 * and closes the form. The designer enables the timer, so ticks start as soon as the form exists
 * but do nothing until RtDataHandler is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using FenleLin.ECUCom;
using FenleLin.Misc;

namespace FenleLin.Dialogs
{
	public partial class EThrottleThrottleWizard : Form
	{
		/// <summary>
		/// Source of the live voltages, current and position read on every tick; while it is null
		/// the timer does nothing.
		/// </summary>
		private ECURealtimeDataHandler _rtDataHandler;
		public ECURealtimeDataHandler RtDataHandler
		{
			get { return _rtDataHandler; }
			set { _rtDataHandler = value; }
		}
		
		/// <summary>
		/// Written by the two save steps, so it must be set before the button reaches WizardStep 2.
		/// </summary>
		private ECUSettingsHandler _settingsHandler;
		public ECUSettingsHandler SettingsHandler
		{
			get { return _settingsHandler; }
			set { _settingsHandler = value; }
		}
		
		/// <summary>
		/// Used to queue each throttle test command, with each call wrapped in InvokeIfRequired.
		/// </summary>
		private main.Main mainForm = null;
		private int WizardStep = 0;
		/// <summary>
		/// The three sweep buffers stay index-aligned: each sweep tick adds one entry to all three,
		/// at the front during the negative pass and at the end during the positive pass, so index
		/// 0 holds the most negative duty reached.
		/// </summary>
		private List<double> MainSampleBuffer = new List<double>();
		private List<double> BackupSampleBuffer = new List<double>();
		private List<double> DutySampleBuffer = new List<double>();
		private bool abortTest = false;
		private bool sweepEnable = false;
		private bool sweepDone = false;
		private double sweepDuty = 0;
		/// <summary>
		/// Negative, so the sweep first drives with negative duty; the sign flips when a limit is
		/// hit, and a limit hit with a positive step ends the sweep.
		/// </summary>
		private double sweepStep = -0.3;
		/// <summary>
		/// Tracks the highest duty reached and may be replaced in SweepTestDone; while holdMaxMode
		/// is set this is the duty resent to hold the throttle.
		/// </summary>
		private double maxSweepDuty = 0;
		/// <summary>
		/// In amps; set from the combo box when a test starts and used as the current limit by both
		/// the sweep and the feed-forward test.
		/// </summary>
		private double stopCurrent = 1;
		
		/// <summary>
		/// Set only while the throttle-check message box is open; timer ticks still run during that
		/// modal box because it pumps messages.
		/// </summary>
		private bool holdMaxMode = false;
		
		private bool FFTestMode = false;
		private bool FFTestMode_Done = false;
		private bool FFTestMode_Close = false;
		private int FFTestMode_TimeoutCntr = 0;
		private double FFTestMode_Duty = 0;
		private double FFTestMode_RestPos = 0;
		private double FFTestMode_LastPos = 0;
		private double FFTestMode_Direction = -1;
		/// <summary>
		/// Starts at 4% per pulse and drops to 1% once movement is first seen, so each direction
		/// approaches the breakaway duty coarsely, then finely.
		/// </summary>
		private double FFTestMode_StepSize = 4;
		private double FFTestMode_PeakCurrent = 0;
		/// <summary>
		/// Position and duty buffers stay index-aligned: the rest sample is seeded first, opening
		/// samples are appended and closing samples inserted at the front.
		/// </summary>
		private List<double> FFTestMode_PosSampleBuffer = new List<double>();
		private List<double> FFTestMode_DutySampleBuffer = new List<double>();
		
	 	private string rtName_MainVoltage;
		private string rtName_BackupVoltage;
		private string rtName_DBWCurrent;
		private string rtName_ThrottlePos;
		
	 	private string setName_MainClosed;
		private string setName_MainOpen;
		private string setName_BackupClosed;
		private string setName_BackupOpen;
		private string setName_BackupTable_BackPt;
		private string setName_BackupTable_MainPt;
		private string setName_BackupType;
		/// <summary>
		/// Passed with a duty times ten to AddGeneralECUCommand; the value differs per throttle.
		/// </summary>
		private ushort throttleTestCMDID;
		
		private double MainClosedVoltage;
		private double MainOpenVoltage;
		private double BackupClosedVoltage;
		private double BackupOpenVoltage;
		
		/// <summary>
		/// Any ThrottleNr other than 1 selects throttle 2.
		/// </summary>
		public EThrottleThrottleWizard(main.Main mainForm_, int ThrottleNr)
		{
			this.mainForm = mainForm_;
			InitializeComponent();
			// Index 0 selects 1 A, the lowest stop current.
			comboBox_Current.SelectedIndex = 0;

			// Only the realtime names, the voltage setting names and the command id differ per
			// throttle; the backup table and backup type settings are shared.
			if(1 == ThrottleNr) {
				rtName_MainVoltage = "Main throttle 1 voltage";
				rtName_BackupVoltage = "Backup throttle 1 voltage";
				rtName_DBWCurrent = "DBW Current 1";
				rtName_ThrottlePos = "Main throttle 1 position";

				setName_MainClosed = "DBW TPS Main Voltage Closed";
				setName_MainOpen = "DBW TPS Main Voltage Open";
				setName_BackupClosed = "DBW TPS Sub Voltage Closed";
				setName_BackupOpen = "DBW TPS Sub Voltage Open";
				setName_BackupTable_BackPt = "DBW TPS Backup MainTable Backpt";
				setName_BackupTable_MainPt = "DBW TPS Backup MainTable Mainpt";
				setName_BackupType = "DBW TPS Backup Type";

				throttleTestCMDID = 5109;
			}
			else {
				rtName_MainVoltage = "Main throttle 2 voltage";
				rtName_BackupVoltage = "Backup throttle 2 voltage";
				rtName_DBWCurrent = "DBW Current 2";
				rtName_ThrottlePos = "Main throttle 2 position";

				setName_MainClosed = "DBW TPS 2 Main Voltage Closed";
				setName_MainOpen = "DBW TPS 2 Main Voltage Open";
				setName_BackupClosed = "DBW TPS 2 Sub Voltage Closed";
				setName_BackupOpen = "DBW TPS 2 Sub Voltage Open";
				setName_BackupTable_BackPt = "DBW TPS Backup MainTable Backpt";
				setName_BackupTable_MainPt = "DBW TPS Backup MainTable Mainpt";
				setName_BackupType = "DBW TPS Backup Type";

				throttleTestCMDID = 5110;
			}
			SetTextForWizardStep();//First run
		}
		
		/// <summary>
		/// Only updates labels and button text; a WizardStep outside 0 to 5 leaves the text empty.
		/// </summary>
		void SetTextForWizardStep()
		{
			string text = "";
			if(WizardStep == 0) {
				text = "The throttle will be automatically moved when the test is started." +
					"Set the max current. Start low, increase if the max position isn't reached.";
				this.labelWizardText.ForeColor = Color.Black;
				this.wizardStepButton.Text = "Start automatic throttle calibration";
			}
			else if(WizardStep == 1) {//Progress
				this.labelWizardText.ForeColor = Color.DarkGreen;
				text = "STEP 1. Doing automatic throttle calibration. This can take 1-2 minutes. Please wait...";
				this.wizardStepButton.Text = "Cancel test";
			}
			else if(WizardStep == 2) {
				this.labelWizardText.ForeColor = Color.Black;
				text = "Press the button below to save the throttle setup settings.";
				this.wizardStepButton.Text = "Save settings & continue";
			}
			else if(WizardStep == 3) {
				text = "WARNING! There's too little voltage difference between the open and closed position. Check the wiring and do the tests again." + Environment.NewLine
					+ "You can save this setup it's correct...";
				this.labelWizardText.ForeColor = Color.Red;
				this.wizardStepButton.Text = "Save settings & continue";
			}
			else if(WizardStep == 4) {//Progress
				this.labelWizardText.ForeColor = Color.DarkGreen;
				text = "STEP 2. Doing automatic throttle calibration. This can take 1-2 minutes. Please wait...";
				this.wizardStepButton.Text = "Cancel test";
			}
			else if(WizardStep == 5) {
				this.labelWizardText.ForeColor = Color.Black;
				text = "All done. Press the button below to save the throttle setup settings.";
				this.wizardStepButton.Text = "Save settings & Close";
			}
			this.labelWizardText.Text = text;
		}

		/// <summary>
		/// One button starts, cancels or saves each stage; what it does depends on WizardStep at
		/// the moment of the click.
		/// </summary>
		void WizardStepButtonClick(object sender, EventArgs e)
		{
			if(WizardStep == 0) {
				MainSampleBuffer.Clear();
				BackupSampleBuffer.Clear();
				DutySampleBuffer.Clear();
				abortTest = false;
				sweepEnable = false;
				sweepDone = false;
				sweepDuty = 0;
				sweepStep = -0.3;
				maxSweepDuty = 0;
				comboBox_Current.Enabled = false;
				UpdateStopCurrentFromCombobox();//Global variable

				sweepEnable = true;
				WizardStep = 1;
				SetTextForWizardStep();
			}
			else if(WizardStep == 1) {
				// The next tick still sends a zero duty and records one sample before it stops the
				// sweep.
				abortTest = true;
				WizardStep = 0;
				SetTextForWizardStep();
				comboBox_Current.Enabled = true;
			}
			else if (WizardStep == 2 || WizardStep == 3)
			{
				
				//Save settings
				SettingsHandler[setName_MainClosed].ValueDouble = MainClosedVoltage;
				SettingsHandler[setName_MainClosed].SendLoadedEvent();//Let user interface update
				SettingsHandler[setName_BackupClosed].ValueDouble = BackupClosedVoltage;
				SettingsHandler[setName_BackupClosed].SendLoadedEvent();
				SettingsHandler[setName_MainOpen].ValueDouble = MainOpenVoltage;
				SettingsHandler[setName_MainOpen].SendLoadedEvent();
				SettingsHandler[setName_BackupOpen].ValueDouble = BackupOpenVoltage;
				SettingsHandler[setName_BackupOpen].SendLoadedEvent();
				//Set the compensation table
				for(int i = 1; i < 5; i++) {
					// For targets of 20, 40, 60 and 80 percent main position, the first sample in
					// buffer order whose main percentage reaches the target writes the main
					// percentage to entry i of BackPt and the backup percentage to entry i of
					// MainPt; if no sample reaches it, that entry keeps its previous value.
					double main_point;
					if(i == 1) main_point = 20;
					else if(i == 2) main_point = 40;
					else if(i == 3) main_point = 60;
					else main_point = 80;

					for(int buffer_index = 0; buffer_index<(BackupSampleBuffer.Count); buffer_index++) {
						double main_voltage = MiscStatic.interp_2point(MainSampleBuffer[buffer_index], MainClosedVoltage, 0, MainOpenVoltage, 100);
						double backup_voltage = MiscStatic.interp_2point(BackupSampleBuffer[buffer_index], BackupClosedVoltage, 0, BackupOpenVoltage, 100);
						if(main_voltage >= main_point) {
							SettingsHandler[setName_BackupTable_BackPt].GetList()[i] = main_voltage;
							SettingsHandler[setName_BackupTable_MainPt].GetList()[i] = backup_voltage;
							break;
						}
					}
				}

				//set the first and last point
				SettingsHandler[setName_BackupTable_BackPt].GetList()[0] = 0.0;
				// Entries 0 and 5 are fixed ends: BackPt gets 0 and 100, and MainPt gets the
				// backup closed and open voltages passed through the same interp_2point mapping,
				// so each list must hold at least six entries.
				SettingsHandler[setName_BackupTable_MainPt].GetList()[0] = MiscStatic.interp_2point(BackupClosedVoltage, BackupClosedVoltage, 0, BackupOpenVoltage, 100);
				SettingsHandler[setName_BackupTable_BackPt].GetList()[5] = 100;
				SettingsHandler[setName_BackupTable_MainPt].GetList()[5] = MiscStatic.interp_2point(BackupOpenVoltage, BackupClosedVoltage, 0, BackupOpenVoltage, 100);

				//Enable backup mode
				SettingsHandler[setName_BackupType].ValueIntNoScaleNativeUnit = 3;
				SettingsHandler[setName_BackupType].SendLoadedEvent();
				SettingsHandler[setName_BackupTable_BackPt].SendLoadedEvent();
				SettingsHandler[setName_BackupTable_MainPt].SendLoadedEvent();

				// Blocks the UI thread for three seconds, so no timer tick runs until the
				// feed-forward state below has been set.
				Thread.Sleep(3000);
				
				WizardStep = 4;
				SetTextForWizardStep();
				// Setting FFTestMode starts the feed-forward test on the next timer tick; the
				// buffers and test state are reset here so each run starts from a fresh seed.
				FFTestMode_PosSampleBuffer.Clear();
				FFTestMode_DutySampleBuffer.Clear();
				FFTestMode_Done = false;
				FFTestMode_Close = false;
				FFTestMode_TimeoutCntr = 0;
				FFTestMode_Duty = 0;
				FFTestMode_Direction = -1;
				FFTestMode_StepSize = 4;
				FFTestMode_PeakCurrent = 0;
				FFTestMode = true;
			}
			else if(WizardStep == 4) {
				FFTestMode = false;
				WizardStep = 0;
				SetTextForWizardStep();
			}
			else if(WizardStep == 5) {
				// With more than 30 position points nothing is saved and the form stays open on
				// step 5.
				if(FFTestMode_PosSampleBuffer.Count > 30) {
					System.Windows.Forms.MessageBox.Show("ERROR: Too many datapoints!");
				}
				else {
					// Builds a one-dimensional table: X holds the sampled positions, the data is
					// an N by 1 array of the matching duties, and Y and Z have one cell each.
					var table = SettingsHandler["DBW FF Spring Comp Table data"].DynamicTable;
					table.ZAxis.AxisCellCount = 1;
					table.XAxis.AxisCellCount = FFTestMode_PosSampleBuffer.Count;
					table.YAxis.AxisCellCount = 1;
					table.XAxis.AxisDataSource = 208;
					table.YAxis.AxisDataSource = 61;
					table.XAxis.SetFromListInDisplayUnits(FFTestMode_PosSampleBuffer);
					var tableData = new double[FFTestMode_DutySampleBuffer.Count, 1];
					for (int i = 0; i < FFTestMode_DutySampleBuffer.Count; i++)
						tableData[i, 0] = FFTestMode_DutySampleBuffer[i];
					table.TablePages[0].SetTableDataAndSize(tableData);
					// Runs after the sizes and data are set; a false return only shows a message,
					// and the settings below are still written and the form closed.
					if (!SettingsHandler.dynamicMemoryHandler.RefitTableAfterResize(table)){
						// If this gets called then we've misscalculated the memory addresses
						System.Windows.Forms.MessageBox.Show("TODO: ERROR! COULD NOT FIT PAGES IN MEMORY!");
					}

					//Let user interface update
					table.SendRecreateTablesEvent();
					
					//Set setting & close
					SettingsHandler["DBW FF AutoSetup"].ValueIntNoScaleNativeUnit = 1;
					SettingsHandler["DBW FF AutoSetup"].SendLoadedEvent();
					SettingsHandler["DBW FF Enable"].ValueIntNoScaleNativeUnit = 1;
					SettingsHandler["DBW FF Enable"].SendLoadedEvent();
					SettingsHandler["DBW FF Mode"].ValueIntNoScaleNativeUnit = 2;
					SettingsHandler["DBW FF Mode"].SendLoadedEvent();
					
					Close();
				}
			}
		}

		/// <summary>
		/// Called from the tick that ends the sweep, so it runs inside Timer1Tick and its message
		/// boxes hold that tick until answered.
		/// </summary>
		void SweepTestDone()
		{
			// Index 0 comes from the end of the negative pass and the last entry from the tick
			// that ended the positive pass; these become the closed and open voltages.
			MainClosedVoltage = MainSampleBuffer.First();
			MainOpenVoltage = MainSampleBuffer.Last();
			BackupClosedVoltage = BackupSampleBuffer.First();
			BackupOpenVoltage = BackupSampleBuffer.Last();

			// Finds the first positive duty sample whose main voltage equals the open reading exactly;
			// this duty is used to hold the throttle open while the user checks it.
			for(int i = 0; i < BackupSampleBuffer.Count; i++) {
				if(MainOpenVoltage == MainSampleBuffer[i] && DutySampleBuffer[i] > 0) {
					maxSweepDuty = DutySampleBuffer[i];
					break;
				}
			}

			//Clear charts
			chart1.Series[0].Points.Clear();
			// The main series becomes a straight line from (0, closed) to (100, open), and each
			// backup voltage is plotted against the main position derived from the same sample.
			chart1.Series[1].Points.Clear();

			//Fill the charts!
			chart1.Series[0].Points.AddXY(0, MainClosedVoltage);
			chart1.Series[0].Points.AddXY(100, MainOpenVoltage);

			for(int i = 0; i < (BackupSampleBuffer.Count); i++) {
				//Some extra calculations to make things right... This is an interpolated graph so we need to interpolate
				double XaxisForBothLines = MiscStatic.interp_2point(MainSampleBuffer[i], MainClosedVoltage, 0, MainOpenVoltage, 100);
				double YaxisForBackup = BackupSampleBuffer[i];

				//Add chart data
				chart1.Series[1].Points.AddXY(XaxisForBothLines, YaxisForBackup);
			}
			
			// A span under 0.4 V on either sensor selects WizardStep 3, which still allows saving
			// but shows a red warning; for example, closed 0.5 V and open 0.8 V gives 0.3 V and
			// fails the check.
			if(Math.Abs(MainClosedVoltage - MainOpenVoltage) < 0.4 || Math.Abs(BackupClosedVoltage - BackupOpenVoltage) < 0.4) {
				WizardStep = 3;
				SystemSounds.Beep.Play();
			}
			else {
				WizardStep = 2;
			}

			// Enables the hold branch of Timer1Tick, which resends maxSweepDuty every 300 ms while
			// the box below is open.
			holdMaxMode = true;
			DialogResult result = MessageBox.Show("Visually check the throttle opening." + Environment.NewLine
			                                      + "Is the throttle fully open ? ", "Check throttle direction", MessageBoxButtons.YesNo);
			holdMaxMode = false;
			// Answering No returns to step 0 so the sweep can be run again after changing the
			// wiring or the current.
			if(result == DialogResult.No) {
				MessageBox.Show("The output configuration is probably incorrect," + Environment.NewLine
				                + "swap the \"Motor +\" and \"Motor -\" outputs in the output configuration." + Environment.NewLine + Environment.NewLine
				                + "If the throttle not fully open, you can try increasing the test - current.");
				WizardStep = 0;
			}
			
			comboBox_Current.Enabled = true;
			SetTextForWizardStep();
		}

		/// <summary>
		/// Replots chart2 from the feed-forward buffers, which are already ordered by insertion
		/// direction, re-enables the combo box and moves to the final save step.
		/// </summary>
		void FFTestDone()
		{
			chart2.Series[0].Points.Clear();
			for(int i = 0; i < FFTestMode_PosSampleBuffer.Count; i++) {
				double pos = FFTestMode_PosSampleBuffer[i];
				double dtc = FFTestMode_DutySampleBuffer[i];
				chart2.Series[0].Points.AddXY(pos, dtc);
			}

			comboBox_Current.Enabled = true;
			WizardStep = 5;
			SetTextForWizardStep();
		}

		/// <summary>
		/// Maps the combo index to the amp values listed in the designer; an index outside 0 to 4
		/// keeps the previous stopCurrent.
		/// </summary>
		void UpdateStopCurrentFromCombobox()
		{
			if(comboBox_Current.SelectedIndex == 0) stopCurrent = 1;
			else if(comboBox_Current.SelectedIndex == 1) stopCurrent = 1.5;
			else if(comboBox_Current.SelectedIndex == 2) stopCurrent = 2;
			else if(comboBox_Current.SelectedIndex == 3) stopCurrent = 3;
			else if(comboBox_Current.SelectedIndex == 4) stopCurrent = 4;//4A is a lot on a small throttle!
		}
		
		
		
		/// <summary>
		/// Refreshes the status label and advances whichever of the sweep, hold and feed-forward
		/// modes are active; some branches lengthen the delay before the next tick.
		/// </summary>
		void Timer1Tick(object sender, EventArgs e)
		{
			// Reset first so that a longer interval set below applies only to the next tick.
			timer1.Interval = 100;
			
			if (this.RtDataHandler != null)
			{
				string outputText = "";
				outputText += RtDataHandler[rtName_MainVoltage].Name + " = " + RtDataHandler[rtName_MainVoltage].ToString() + Environment.NewLine;
				outputText += RtDataHandler[rtName_BackupVoltage].Name + " = " + RtDataHandler[rtName_BackupVoltage].ToString() + Environment.NewLine;
				outputText += RtDataHandler[rtName_DBWCurrent].Name + " = " + RtDataHandler[rtName_DBWCurrent].ToString();
				labelVoltageStatus.Text = outputText;
				
				// Worked trace: with step -0.3 the duty goes -0.3, -0.6 and so on until it reaches
				// -100 or the current exceeds stopCurrent; then it pauses 3 s, restarts from 0 and
				// climbs by 0.3 until the same limits end the sweep.
				if(sweepEnable) {
					sweepDuty += sweepStep;
					sweepDuty = Math.Min(sweepDuty, 100);
					sweepDuty = Math.Max(sweepDuty, -100);
					maxSweepDuty = Math.Max(maxSweepDuty, sweepDuty);

					//Change direction if too high current
					//Stop testing if too high pos
					if(Math.Abs(sweepDuty) >= 100.0 || Math.Abs(RtDataHandler[rtName_DBWCurrent].Value) > stopCurrent) {
						// A limit on the positive pass ends the sweep, while on the negative pass
						// it reverses the step instead, so a sweep reverses at most once.
						if(sweepStep > 0) {
							sweepEnable = false;
							sweepDone = true;
							sweepDuty = 0;
						}
						else {
							timer1.Interval = 3000;//delay on direction change
							sweepStep = -sweepStep;
							sweepDuty = 0;
						}
					}
					// Checked before the command is built, so an abort always sends zero duty.
					if(abortTest) sweepDuty = 0;
					
					// The command carries duty in tenths of a percent, for example 12.5% becomes
					// 125; the cast truncates toward zero.
					int dutyX10 = (int)(sweepDuty * 10.0);
					
					TelveFen.ECUStatic.InvokeIfRequired(mainForm, (MethodInvoker)delegate {
					  mainForm.AddGeneralECUCommand(throttleTestCMDID, dutyX10);
					});




					// The tick that reverses the step already has a positive step, so its
					// zero-duty sample is appended after the negative-pass samples.
					if(sweepStep > 0) {
						MainSampleBuffer.Add(RtDataHandler[rtName_MainVoltage].ValueNativeUnit);
						BackupSampleBuffer.Add(RtDataHandler[rtName_BackupVoltage].ValueNativeUnit);
						DutySampleBuffer.Add(sweepDuty);
					}
					else {
						MainSampleBuffer.Insert(0, RtDataHandler[rtName_MainVoltage].ValueNativeUnit);
						BackupSampleBuffer.Insert(0, RtDataHandler[rtName_BackupVoltage].ValueNativeUnit);
						DutySampleBuffer.Insert(0, sweepDuty);
					}
					//Stop
					if(abortTest) {
						sweepEnable = false;
					}
					//Got DONE flag	
					if(sweepDone) {
						SweepTestDone();
					}
				}

				// Runs on every tick while set, including ticks raised while the modal box in
				// SweepTestDone is open.
				if(holdMaxMode) {
					TelveFen.ECUStatic.InvokeIfRequired(mainForm, (MethodInvoker)delegate { 
					  mainForm.AddGeneralECUCommand(throttleTestCMDID, (int)(maxSweepDuty*10.0));});
					timer1.Interval = 300;
				}

				if(FFTestMode) {
					// The first tick records the resting position with zero duty as the reference
					// each pulse must return to.
					if (FFTestMode_PosSampleBuffer.Count == 0)
					{
					    FFTestMode_RestPos = RtDataHandler[rtName_ThrottlePos].Value;
					    FFTestMode_LastPos = FFTestMode_RestPos;
						FFTestMode_PosSampleBuffer.Add(FFTestMode_RestPos);
						FFTestMode_DutySampleBuffer.Add(0);
					}

					//If close mode
					if(FFTestMode_Close) {
						TelveFen.ECUStatic.InvokeIfRequired(mainForm, (MethodInvoker)delegate {
						mainForm.AddGeneralECUCommand(throttleTestCMDID, 0);});

						// Only the first release tick, about 1500 ms after the pulse, samples
						// position and current; later release ticks only wait for the throttle to
						// return.
						if(FFTestMode_TimeoutCntr == 0) {
							double pos = RtDataHandler[rtName_ThrottlePos].Value;
							FFTestMode_PeakCurrent = RtDataHandler[rtName_DBWCurrent].Value;
							// A move of at least 1% from the last recorded position counts; for
							// example, closing with pulses of -4, -8 and -12 where -12 first moves
							// it backs the duty off to -8, then tries -9 and -10 at 1% steps, and
							// the first fine pulse that moves it is recorded.
							if(Math.Abs(pos - FFTestMode_LastPos) >= 1) {
								if(FFTestMode_StepSize > 1) {
									FFTestMode_Duty -= FFTestMode_StepSize * FFTestMode_Direction;
									FFTestMode_StepSize = 1;
								}
								else {
									if(FFTestMode_Direction > 0)	//Opening
									{
										FFTestMode_PosSampleBuffer.Add(pos);
										FFTestMode_DutySampleBuffer.Add(FFTestMode_Duty);
									}
									else	//Closing
									{
										FFTestMode_PosSampleBuffer.Insert(0, pos);
										FFTestMode_DutySampleBuffer.Insert(0, FFTestMode_Duty);
									}
									FFTestMode_LastPos = pos;
								}
							}
						}							
						
						// The release ends when the position is within 1% of rest or after about
						// twenty more ticks; because of the short-circuit, the counter only
						// increases while the throttle has not returned.
						if(1.0 >= Math.Abs(RtDataHandler[rtName_ThrottlePos].Value - FFTestMode_RestPos) || FFTestMode_TimeoutCntr++ > 20) {
							FFTestMode_Close = false;
							
							// An end stop or overcurrent while closing restarts from rest in the
							// opening direction with a coarse step; the same condition while
							// opening finishes the test.
							if(FFTestMode_LastPos >= 99.0 || FFTestMode_LastPos <= 1.0 || Math.Abs(FFTestMode_PeakCurrent) > stopCurrent) {
								if(FFTestMode_Direction > 0) {
									FFTestMode = false;
									FFTestMode_Done = true;
								}
								else {
									FFTestMode_StepSize = 4;
									FFTestMode_Direction = -FFTestMode_Direction;//Change to re-open direction
									FFTestMode_LastPos = FFTestMode_RestPos;
									FFTestMode_Duty = 0;
								}
							}
						}
					}
					else {
						// Each pulse adds one step in the current direction to the previous duty,
						// sends it, and waits 1500 ms before the release phase reads the result.
						FFTestMode_Duty += FFTestMode_StepSize * FFTestMode_Direction;
						TelveFen.ECUStatic.InvokeIfRequired(mainForm, (MethodInvoker)delegate {
						mainForm.AddGeneralECUCommand(throttleTestCMDID, (int)(FFTestMode_Duty*10.0));});
						
						timer1.Interval = 1500;
						FFTestMode_TimeoutCntr = 0;
						FFTestMode_Close = true;
					}

					// Cleared after FFTestDone so the completion runs only once.
					if(FFTestMode_Done) {
						FFTestDone();
						FFTestMode_Done = false;
					}
				}
			}
		}
				
	}
}
