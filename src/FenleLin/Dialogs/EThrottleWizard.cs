/*
 * Guides the user through calibrating a drive-by-wire accelerator pedal that has two sensors, a
 * main one and a backup one. A 50 ms timer shows both live voltages. While sampling is on, the
 * timer adds one reading of each sensor to a pair of buffers, so entries at the same index come
 * from the same tick. Button clicks advance a step counter: the first click starts sampling with
 * the pedal released, and the second stops it at full travel, takes the closed and open voltages
 * and plots them. The last click writes the voltages and a six-point backup table into
 * SettingsHandler, which must be set by then, and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using FenleLin.ECUCom;
using FenleLin.Misc;

namespace FenleLin.Dialogs
{
    public class EThrottleWizard : Form
    {
        /// <summary>
        /// Step 0 waits for a released pedal, 1 is sampling, 2 means done and 3 means a warning;
        /// both 2 and 3 lead to saving on the next click.
        /// </summary>
        private int WizardStep = 0;
        /// <summary>
        /// Written by the button handler and read by the timer tick; it is true only between the
        /// first and second clicks.
        /// </summary>
        private bool DoValueSamle = false;
        /// <summary>
        /// Filled only by Timer1Tick together with BackupSampleBuffer, so both lists keep the same
        /// length.
        /// </summary>
        private List<double> MainSampleBuffer = new List<double>();
        private List<double> BackupSampleBuffer = new List<double>();

        private ECURealtimeDataHandler _rtDataHandler;
        public ECURealtimeDataHandler RtDataHandler
        {
            get
            {
                return _rtDataHandler;
            }

            set
            {
                _rtDataHandler = value;
            }
        }

        private ECUSettingsHandler _settingsHandler;
        public ECUSettingsHandler SettingsHandler
        {
            get
            {
                return _settingsHandler;
            }

            set
            {
                _settingsHandler = value;
            }
        }

        /// <summary>
        /// Closed values come from the first sample and open values from the last; they only hold
        /// data after step 1 completes.
        /// </summary>
        double MainClosedVoltage;
        double MainOpenVoltage;
        double BackupClosedVoltage;
        double BackupOpenVoltage;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Timer timer1;
        private Label labelWizardText;
        private Button wizardStepButton;
        private Panel panel1;
        private Label labelVoltageStatus;
        private Chart chart1;

        /// <summary>
        /// SetTextForWizardStep must run after InitializeComponent because it writes to the label
        /// and button created there.
        /// </summary>
        public EThrottleWizard()
        {
            InitializeComponent();
            SetTextForWizardStep();
        }

        /// <summary>
        /// Set the wixard text for current step
        /// </summary>
        private void SetTextForWizardStep()
        {
            // Steps 1 and 2 leave the label colour as it is, and step 1 also keeps the button text
            // set by step 0.
            string wizardText = "";

            if (WizardStep == 0)
            {
                wizardText = "Release the accelerator pedal and press the button below.";
                labelWizardText.ForeColor = System.Drawing.Color.Black;
                wizardStepButton.Text = "OK";
            }
            else if (WizardStep == 1)
            {
                wizardText = "Slowly press the accelerator pedal to it's full position in one steady move. Hold the pedal down and press the button below." + Environment.NewLine +
                  "(The move from fully closed to fully open should take 2-5 seconds).";
            }
            else if (WizardStep == 2)
            {
                wizardText = "All done. Press the button below to save the pedal setup settings.";
                wizardStepButton.Text = "Save settings";
            }
            else if (WizardStep == 3)
            {
                wizardText = "WARNING! There's too little voltage difference between the open and closed position. Check the wiring and do the tests again." + Environment.NewLine +
                             "You can save this setup it's correct...";
                labelWizardText.ForeColor = System.Drawing.Color.Red;
                wizardStepButton.Text = "Save settings & close";
            }

            labelWizardText.Text = wizardText;
        }

        private void WizardStepButtonClick(object sender, EventArgs e)
        {
            if (WizardStep == 0)
            {
                // Clearing the buffers lets a retry start with empty buffers after falling back
                // from step 1.
                MainSampleBuffer.Clear();
                BackupSampleBuffer.Clear();
                DoValueSamle = true;
                WizardStep = 1;
                SetTextForWizardStep();
            }
            else if (WizardStep == 1)
            {
                DoValueSamle = false;
                // If no timer tick ran between the two clicks the buffers are empty, so start over.
                if (MainSampleBuffer.Count == 0 || BackupSampleBuffer.Count == 0)
                {
                    WizardStep = 0;
                    SetTextForWizardStep();
                    return;
                }
                // The first sample is from the first tick after the click with the pedal released,
                // and the last is from the final tick before the second click, with the pedal held
                // down.
                MainClosedVoltage = MainSampleBuffer.First();
                MainOpenVoltage = MainSampleBuffer.Last();
                BackupClosedVoltage = BackupSampleBuffer.First();
                BackupOpenVoltage = BackupSampleBuffer.Last();

                // Series 0 and 1 are the Main and Backup series added in InitializeComponent;
                // clearing them also removes their initial (0,0) placeholder points.
                chart1.Series[0].Points.Clear();
                chart1.Series[1].Points.Clear();
                chart1.Series[0].Points.AddXY(0, MainClosedVoltage);
                chart1.Series[0].Points.AddXY(100, MainOpenVoltage);
                // Loops over the backup count but also indexes MainSampleBuffer, which relies on
                // the two buffers having equal lengths.
                for (int i = 0; i < BackupSampleBuffer.Count; i++)
                {
                    // Uses the closed voltage for 0 and the open voltage for 100, giving an X
                    // value on the chart's Position (%) axis.
                    double posPrec = MiscStatic.interp_2point(MainSampleBuffer[i], MainClosedVoltage, 0, MainOpenVoltage, 100);
                    double volt = BackupSampleBuffer[i];
                    chart1.Series[1].Points.AddXY(posPrec, volt);
                }

                // Either sensor alone can trigger the warning. For example, main 0.8→4.2 V
                // (difference 3.4) passes, but backup 0.5→0.7 V (difference 0.2) is below 0.4 and
                // leads to step 3.
                if (0.4 > Math.Abs(MainClosedVoltage - MainOpenVoltage) || 0.4 > Math.Abs(BackupClosedVoltage - BackupOpenVoltage))
                {
                    WizardStep = 3;
                    System.Media.SystemSounds.Beep.Play();
                }
                else
                {
                    WizardStep = 2;
                }
                SetTextForWizardStep();
            }
            else if (WizardStep == 2 || WizardStep == 3)
            {
                SettingsHandler["DBW FPS Main Voltage Closed"].ValueDouble = MainClosedVoltage;
                SettingsHandler["DBW FPS Main Voltage Closed"].SendLoadedEvent();
                SettingsHandler["DBW FPS Sub Voltage Closed"].ValueDouble = BackupClosedVoltage;
                SettingsHandler["DBW FPS Sub Voltage Closed"].SendLoadedEvent();
                SettingsHandler["DBW FPS Main Voltage Open"].ValueDouble = MainOpenVoltage;
                SettingsHandler["DBW FPS Main Voltage Open"].SendLoadedEvent();
                SettingsHandler["DBW FPS Sub Voltage Open"].ValueDouble = BackupOpenVoltage;
                SettingsHandler["DBW FPS Sub Voltage Open"].SendLoadedEvent();

                // Fills table indices 1–4 with target positions 20, 40, 60 and 80. If no sample
                // reaches a target, that index keeps its earlier value.
                for (int wantedPosPrec = 1; wantedPosPrec < 5; wantedPosPrec++)
                {
                    double wantedPos;
                    if (wantedPosPrec == 1) wantedPos = 20;
                    else if (wantedPosPrec == 2) wantedPos = 40;
                    else if (wantedPosPrec == 3) wantedPos = 60;
                    else wantedPos = 80;

                    for (int i = 0; i < BackupSampleBuffer.Count; i++)
                    {
                        double posPrec = MiscStatic.interp_2point(MainSampleBuffer[i], MainClosedVoltage, 0, MainOpenVoltage, 100);
                        double posBackup = MiscStatic.interp_2point(BackupSampleBuffer[i], BackupClosedVoltage, 0, BackupOpenVoltage, 100);
                        // Takes the first sample at or above the target. For example, with a
                        // target of 40 and samples at 38.5 and 41.2, it stores 41.2 in the Backpt
                        // list and the backup-derived position from the same tick in the Mainpt
                        // list.
                        if (posPrec >= wantedPos)
                        {
                            SettingsHandler["DBW FPS Backup MainTable Backpt"].GetList()[wantedPosPrec] = posPrec;
                            SettingsHandler["DBW FPS Backup MainTable Mainpt"].GetList()[wantedPosPrec] = posBackup;
                            break;
                        }
                    }
                }

                // Indices 0 and 5 are not filled by the loop, so the endpoints are pinned here:
                // Backpt is set to 0 and 100, and Mainpt is set from the backup closed and open
                // voltages.
                SettingsHandler["DBW FPS Backup MainTable Backpt"].GetList()[0] = 0;
                SettingsHandler["DBW FPS Backup MainTable Mainpt"].GetList()[0] = MiscStatic.interp_2point(BackupClosedVoltage, BackupClosedVoltage, 0, BackupOpenVoltage, 100);
                SettingsHandler["DBW FPS Backup MainTable Backpt"].GetList()[5] = 100;
                SettingsHandler["DBW FPS Backup MainTable Mainpt"].GetList()[5] = MiscStatic.interp_2point(BackupOpenVoltage, BackupClosedVoltage, 0, BackupOpenVoltage, 100);
                SettingsHandler["DBW FPS Backup Type"].ValueIntNoScaleNativeUnit = 3;
                SettingsHandler["DBW FPS Backup Type"].SendLoadedEvent();

                SettingsHandler["DBW FPS Backup MainTable Backpt"].SendLoadedEvent();
                SettingsHandler["DBW FPS Backup MainTable Mainpt"].SendLoadedEvent();

                Close();
            }
        }

        /// <summary>
        /// Timer 1 updates the voltage status and samples the pedal voltages
        /// </summary>
        private void Timer1Tick(object sender, EventArgs e)
        {
            // Without a handler, neither the status label nor the sample buffers are updated.
            if (RtDataHandler != null)
            {
                string voltageStatus = "";
                voltageStatus += RtDataHandler["Main pedal voltage"].Name + " = " + RtDataHandler["Main pedal voltage"].ToString() + Environment.NewLine;
                voltageStatus += RtDataHandler["Backup pedal voltage"].Name + " = " + RtDataHandler["Backup pedal voltage"].ToString();
                labelVoltageStatus.Text = voltageStatus;

                if (DoValueSamle)
                {
                    // Samples use ValueNativeUnit, while the label above shows each channel
                    // through ToString.
                    MainSampleBuffer.Add(RtDataHandler["Main pedal voltage"].ValueNativeUnit);
                    BackupSampleBuffer.Add(RtDataHandler["Backup pedal voltage"].ValueNativeUnit);
                }
            }
        }

        /// <summary>
        /// components owns timer1, so disposing it also disposes the timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The timer is enabled at a 50 ms interval here, so voltages show as soon as the form
        /// opens. The chart's X axis spans 0–100 % and its Y axis spans 0–5 V.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ChartArea chartArea1 = new ChartArea();
            Legend legend1 = new Legend();
            Series series1 = new Series();
            DataPoint dataPoint1 = new DataPoint(0D, 0D);
            Series series2 = new Series();
            DataPoint dataPoint2 = new DataPoint(0D, 0D);
            this.chart1 = new Chart();
            this.labelVoltageStatus = new Label();
            this.panel1 = new Panel();
            this.wizardStepButton = new Button();
            this.labelWizardText = new Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // chart1
            // 
            chartArea1.AxisX.Maximum = 100D;
            chartArea1.AxisX.Minimum = 0D;
            chartArea1.AxisX.Title = "Position (%)";
            chartArea1.AxisX.TitleFont = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            chartArea1.AxisY.Maximum = 5D;
            chartArea1.AxisY.Minimum = 0D;
            chartArea1.AxisY.Title = "Voltage (V)";
            chartArea1.AxisY.TitleFont = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            chartArea1.Name = "ChartArea1";
            this.chart1.ChartAreas.Add(chartArea1);
            legend1.BackColor = System.Drawing.Color.White;
            legend1.BorderColor = System.Drawing.Color.Silver;
            legend1.DockedToChartArea = "ChartArea1";
            legend1.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            legend1.IsTextAutoFit = false;
            legend1.LegendStyle = LegendStyle.Column;
            legend1.Name = "Legend1";
            this.chart1.Legends.Add(legend1);
            this.chart1.Location = new System.Drawing.Point(12, 12);
            this.chart1.Name = "chart1";
            this.chart1.Palette = ChartColorPalette.Fire;
            series1.BorderWidth = 2;
            series1.ChartArea = "ChartArea1";
            series1.ChartType = SeriesChartType.Line;
            series1.Legend = "Legend1";
            series1.LegendText = "Main";
            series1.LegendToolTip = "Main sensor";
            series1.Name = "Series1";
            series1.Points.Add(dataPoint1);
            series2.BorderWidth = 2;
            series2.ChartArea = "ChartArea1";
            series2.ChartType = SeriesChartType.Line;
            series2.Legend = "Legend1";
            series2.LegendText = "Backup";
            series2.LegendToolTip = "Backup sensor";
            series2.Name = "Series2";
            series2.Points.Add(dataPoint2);
            this.chart1.Series.Add(series1);
            this.chart1.Series.Add(series2);
            this.chart1.Size = new System.Drawing.Size(526, 286);
            this.chart1.TabIndex = 0;
            this.chart1.Text = "chart1";
            // 
            // labelVoltageStatus
            // 
            this.labelVoltageStatus.Location = new System.Drawing.Point(3, 101);
            this.labelVoltageStatus.Name = "labelVoltageStatus";
            this.labelVoltageStatus.Size = new System.Drawing.Size(255, 37);
            this.labelVoltageStatus.TabIndex = 1;
            this.labelVoltageStatus.Text = "Main voltage: 3.232V\r\nBackup voltage: 2.232V";
            // 
            // panel1
            // 
            this.panel1.BorderStyle = BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.wizardStepButton);
            this.panel1.Controls.Add(this.labelVoltageStatus);
            this.panel1.Controls.Add(this.labelWizardText);
            this.panel1.Location = new System.Drawing.Point(12, 304);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(526, 142);
            this.panel1.TabIndex = 2;
            // 
            // wizardStepButton
            // 
            this.wizardStepButton.Location = new System.Drawing.Point(3, 73);
            this.wizardStepButton.Name = "wizardStepButton";
            this.wizardStepButton.Size = new System.Drawing.Size(149, 25);
            this.wizardStepButton.TabIndex = 1;
            this.wizardStepButton.Text = "OK";
            this.wizardStepButton.UseVisualStyleBackColor = true;
            this.wizardStepButton.Click += new System.EventHandler(this.WizardStepButtonClick);
            // 
            // labelWizardText
            // 
            this.labelWizardText.Location = new System.Drawing.Point(3, 9);
            this.labelWizardText.Name = "labelWizardText";
            this.labelWizardText.Size = new System.Drawing.Size(516, 61);
            this.labelWizardText.TabIndex = 0;
            this.labelWizardText.Text = "asd";
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 50;
            this.timer1.Tick += new System.EventHandler(this.Timer1Tick);
            // 
            // EThrottleWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(553, 462);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.chart1);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.Fixed3D;
            this.Name = "EThrottleWizard";
            this.Text = "EThrottle Pedal Setup Wizard";
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
