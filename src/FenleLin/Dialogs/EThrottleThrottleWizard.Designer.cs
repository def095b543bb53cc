namespace FenleLin.Dialogs
{
	public partial class EThrottleThrottleWizard
	{
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Disposes resources used by the form.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
		    this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Legend legend1 = new System.Windows.Forms.DataVisualization.Charting.Legend();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            System.Windows.Forms.DataVisualization.Charting.DataPoint dataPoint1 = new System.Windows.Forms.DataVisualization.Charting.DataPoint(0D, 0D);
            System.Windows.Forms.DataVisualization.Charting.Series series2 = new System.Windows.Forms.DataVisualization.Charting.Series();
            System.Windows.Forms.DataVisualization.Charting.DataPoint dataPoint2 = new System.Windows.Forms.DataVisualization.Charting.DataPoint(0D, 0D);
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea2 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Series series3 = new System.Windows.Forms.DataVisualization.Charting.Series();
            System.Windows.Forms.DataVisualization.Charting.DataPoint dataPoint3 = new System.Windows.Forms.DataVisualization.Charting.DataPoint(0D, 0D);
            this.chart1 = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.labelVoltageStatus = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.wizardStepButton = new System.Windows.Forms.Button();
            this.labelWizardText = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.comboBox_Current = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.chart2 = new System.Windows.Forms.DataVisualization.Charting.Chart();
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chart2)).BeginInit();
            this.SuspendLayout();
            // 
            // chart1
            // 
            chartArea1.AxisX.Maximum = 100D;
            chartArea1.AxisX.Minimum = 0D;
            chartArea1.AxisX.Title = "Position (%)";
            chartArea1.AxisX.TitleFont = new System.Drawing.Font("Inconsolata-ExtraBold", 9F);
            chartArea1.AxisY.Maximum = 5D;
            chartArea1.AxisY.Minimum = 0D;
            chartArea1.AxisY.Title = "Voltage (V)";
            chartArea1.AxisY.TitleFont = new System.Drawing.Font("Inconsolata-ExtraBold", 9F);
            chartArea1.Name = "ChartArea1";
            this.chart1.ChartAreas.Add(chartArea1);
            legend1.BackColor = System.Drawing.Color.White;
            legend1.BorderColor = System.Drawing.Color.Silver;
            legend1.DockedToChartArea = "ChartArea1";
            legend1.Font = new System.Drawing.Font("Inconsolata-ExtraBold", 9F);
            legend1.IsTextAutoFit = false;
            legend1.LegendStyle = System.Windows.Forms.DataVisualization.Charting.LegendStyle.Column;
            legend1.Name = "Legend1";
            this.chart1.Legends.Add(legend1);
            this.chart1.Location = new System.Drawing.Point(12, 209);
            this.chart1.Name = "chart1";
            this.chart1.Palette = System.Windows.Forms.DataVisualization.Charting.ChartColorPalette.Fire;
            series1.BorderWidth = 2;
            series1.ChartArea = "ChartArea1";
            series1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            series1.Legend = "Legend1";
            series1.LegendText = "Main";
            series1.LegendToolTip = "Main sensor";
            series1.Name = "Series1";
            series1.Points.Add(dataPoint1);
            series2.BorderWidth = 2;
            series2.ChartArea = "ChartArea1";
            series2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            series2.Legend = "Legend1";
            series2.LegendText = "Backup";
            series2.LegendToolTip = "Backup sensor";
            series2.Name = "Series2";
            series2.Points.Add(dataPoint2);
            this.chart1.Series.Add(series1);
            this.chart1.Series.Add(series2);
            this.chart1.Size = new System.Drawing.Size(526, 189);
            this.chart1.TabIndex = 0;
            this.chart1.Text = "chart1";
            // 
            // labelVoltageStatus
            // 
            this.labelVoltageStatus.Location = new System.Drawing.Point(3, 114);
            this.labelVoltageStatus.Name = "labelVoltageStatus";
            this.labelVoltageStatus.Size = new System.Drawing.Size(255, 44);
            this.labelVoltageStatus.TabIndex = 1;
            this.labelVoltageStatus.Text = "Main voltage: 3.232V\r\nBackup voltage: 2.232V\r\nCurrent: 1.222A";
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.comboBox_Current);
            this.panel1.Controls.Add(this.wizardStepButton);
            this.panel1.Controls.Add(this.labelVoltageStatus);
            this.panel1.Controls.Add(this.labelWizardText);
            this.panel1.Location = new System.Drawing.Point(12, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(526, 191);
            this.panel1.TabIndex = 2;
            // 
            // wizardStepButton
            // 
            this.wizardStepButton.Location = new System.Drawing.Point(3, 86);
            this.wizardStepButton.Name = "wizardStepButton";
            this.wizardStepButton.Size = new System.Drawing.Size(201, 25);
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
            this.timer1.Tick += new System.EventHandler(this.Timer1Tick);
            // 
            // comboBox_Current
            // 
            this.comboBox_Current.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Current.FormattingEnabled = true;
            this.comboBox_Current.Items.AddRange(new object[] {
            "1A",
            "1.5A",
            "2A",
            "3A",
            "4A"});
            this.comboBox_Current.Location = new System.Drawing.Point(91, 161);
            this.comboBox_Current.Name = "comboBox_Current";
            this.comboBox_Current.Size = new System.Drawing.Size(79, 21);
            this.comboBox_Current.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 164);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(82, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Test-current:";
            // 
            // chart2
            // 
            chartArea2.AxisX.Maximum = 100D;
            chartArea2.AxisX.Minimum = 0D;
            chartArea2.AxisX.Title = "Position (%)";
            chartArea2.AxisX.TitleFont = new System.Drawing.Font("Inconsolata-ExtraBold", 9F);
            chartArea2.AxisY.Interval = 25D;
            chartArea2.AxisY.LabelStyle.Interval = 25D;
            chartArea2.AxisY.Title = "Duty (%)";
            chartArea2.AxisY.TitleFont = new System.Drawing.Font("Inconsolata-ExtraBold", 9F);
            chartArea2.Name = "ChartArea1";
            this.chart2.ChartAreas.Add(chartArea2);
            this.chart2.Location = new System.Drawing.Point(12, 404);
            this.chart2.Name = "chart2";
            this.chart2.Palette = System.Windows.Forms.DataVisualization.Charting.ChartColorPalette.Fire;
            series3.BorderWidth = 2;
            series3.ChartArea = "ChartArea1";
            series3.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            series3.Color = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            series3.IsVisibleInLegend = false;
            series3.LegendText = "Main";
            series3.LegendToolTip = "Main sensor";
            series3.Name = "Series1";
            series3.Points.Add(dataPoint3);
            this.chart2.Series.Add(series3);
            this.chart2.Size = new System.Drawing.Size(526, 189);
            this.chart2.TabIndex = 3;
            this.chart2.Text = "chart2";
            // 
            // EThrottleThrottleWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(548, 609);
            this.Controls.Add(this.chart2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.chart1);
            this.Font = new System.Drawing.Font("Inconsolata-ExtraBold", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "EThrottleThrottleWizard";
            this.Text = "EThrottle Throttle Setup Wizard";
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chart2)).EndInit();
            this.ResumeLayout(false);

		}

        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label labelWizardText;
        private System.Windows.Forms.Button wizardStepButton;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label labelVoltageStatus;
        private System.Windows.Forms.DataVisualization.Charting.Chart chart1;
        private System.Windows.Forms.ComboBox comboBox_Current;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataVisualization.Charting.Chart chart2;
    }
}
