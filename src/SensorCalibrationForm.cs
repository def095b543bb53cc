/*
 * Records a pull from two realtime ECU channels, checks how far its values spread, and writes
 * values derived from it into ECU settings. A 50 ms timer runs TimerUpdate_Tick, which refreshes
 * the info label and, while _collectData is set, appends one reading of each channel. Each press
 * of the main button runs TimerRepaint_Tick, which moves the dialog on to the next step held in
 * _stage. Both handlers must be supplied through the setters first.
 */
using FenleLin.ECUCom;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

public sealed class SensorCalibrationForm : FenleLin.Dialogs.FenleLinDialogBase
{
	private ECURealtimeDataHandler _ecuRealtimeDataHandler;

	private ECUSettingsHandler _ecuSettingsHandler;

	/// <summary>
	/// Step of the run: 0 idle, 1 recording, 2 pull accepted, 3 pull rejected.
	/// </summary>
	private int _stage;

	/// <summary>
	/// Holds io_throttle_position readings, appended together with _throttleValues
	/// (io_torque_estimate), so both lists always have equal counts.
	/// </summary>
	private List<double> _knockValues = new List<double>();

	private List<double> _throttleValues = new List<double>();

	/// <summary>
	/// True only between the press that enters stage 1 and the press that leaves it.
	/// </summary>
	private bool _collectData;

	private double _minKnock;

	private double _maxKnock;

	private double _minThrottle;

	private double _maxThrottle;

	private IContainer components;

	private Timer timerRepaint;

	private Label labelCurrentState;

	private CaltaVex.DialogButton buttonMainAction;

	private Panel panel1;

	private Label labelInfo;

	private Chart chart1;

	private CaltaVex.DialogButton buttonClose;

	public SensorCalibrationForm()
	{
		InitializeComponent();
		// The labels and the button exist only after InitializeComponent has run.
		UpdateLabelText();
	}

	public ECURealtimeDataHandler GetRealtimeHandler()
	{
		return _ecuRealtimeDataHandler;
	}

	public void SetRealtimeHandler(ECURealtimeDataHandler data)
	{
		_ecuRealtimeDataHandler = data;
	}

	public ECUSettingsHandler GetSettingsHandler()
	{
		return _ecuSettingsHandler;
	}

	public void SetSettingsHandler(ECUSettingsHandler settings)
	{
		_ecuSettingsHandler = settings;
	}

	/// <summary>
	/// Stages 1 and 2 leave the label colour as it is, and stage 1 keeps the button's previous
	/// caption.
	/// </summary>
	private void UpdateLabelText()
	{
		string text = string.Empty;
		switch (_stage)
		{
		case 0:
			text = "- Do a pull by pressing New Pull" + Environment.NewLine + "- Adjust the pull so that the lines aren't too close";
			labelCurrentState.ForeColor = Color.White;
			buttonMainAction.Text = "New Pull";
			break;
		case 1:
			text = "- Recording the pull" + Environment.NewLine + "- Wait until the ECU finishes the pull";
			break;
		case 2:
			text = "- Optimal positions has been found" + Environment.NewLine + " - Press Save to collect the results to spreadsheets";
			buttonMainAction.Text = "Save";
			break;
		case 3:
			text = "- Wrong settings, the lines are too close" + Environment.NewLine + " - Try adjusting the pull so that the lines aren't this close";
			labelCurrentState.ForeColor = Color.Red;
			buttonMainAction.Text = "Try again";
			break;
		}
		labelCurrentState.Text = text;
	}

	/// <summary>
	/// Runs on each press of the main button, not on the timer: press to record, press to stop and
	/// judge, then press to save or to retry.
	/// </summary>
	private void TimerRepaint_Tick(object sender, EventArgs e)
	{
		if (_stage == 0)
		{
			_knockValues.Clear();
			_throttleValues.Clear();
			_collectData = true;
			_stage = 1;
			UpdateLabelText();
			return;
		}
		if (_stage == 1)
		{
			_collectData = false;
			// Empty lists mean no timer tick ran while recording, for example because the realtime
			// handler was still null.
			if (_knockValues.Count == 0 || _throttleValues.Count == 0)
			{
				_stage = 0;
				UpdateLabelText();
				return;
			}
			// Minimum and maximum come from the first and last samples, not from a scan of the
			// list, so they hold only when the pull rises steadily; with no samples recorded,
			// the dialog returns to stage 0.
			_minKnock = _knockValues.First();
			_maxKnock = _knockValues.Last();
			_minThrottle = _throttleValues.First();
			_maxThrottle = _throttleValues.Last();
			// Series 0 becomes a two-point reference line, and series 1 plots every sample with
			// its x taken from MapRange, whose arguments pair _minKnock with 0 and _maxKnock with
			// 100.
			chart1.Series[0].Points.Clear();
			chart1.Series[1].Points.Clear();
			chart1.Series[0].Points.AddXY(0, _minKnock);
			chart1.Series[0].Points.AddXY(100, _maxKnock);
			for (int p = 0; p < _throttleValues.Count; p++)
			{
				double x = GraphicsHelpers.MapRange(_knockValues[p], _minKnock, 0.0, _maxKnock, 100.0);
				double y = _throttleValues[p];
				chart1.Series[1].Points.AddXY(x, y);
			}
			// Both spreads must be at least 0.4; otherwise the run lands in stage 3, and that
			// stage returns to stage 0 for a new pull.
			if (0.4 > Math.Abs(_minKnock - _maxKnock) || 0.4 > Math.Abs(_minThrottle - _maxThrottle))
			{
				_stage = 3;
				SystemSounds.Beep.Play();
			}
			else
			{
				_stage = 2;
			}
			UpdateLabelText();
			return;
		}
		if (_stage == 3)
		{
			_stage = 0;
			UpdateLabelText();
			return;
		}
		if (_stage == 2)
		{
			// Requires SetSettingsHandler to have been called; each scalar is written before its
			// SendLoadedEvent.
			GetSettingsHandler()["engine-knock-level-low"].ValueDouble = _minKnock;
			GetSettingsHandler()["engine-knock-level-low"].SendLoadedEvent();
			GetSettingsHandler()["engine-knock-level-high"].ValueDouble = _minThrottle;
			GetSettingsHandler()["engine-knock-level-high"].SendLoadedEvent();
			GetSettingsHandler()["engine-knock-level-const"].ValueDouble = _maxKnock;
			GetSettingsHandler()["engine-knock-level-const"].SendLoadedEvent();
			GetSettingsHandler()["engine-knock-level-const2"].ValueDouble = _maxThrottle;
			GetSettingsHandler()["engine-knock-level-const2"].SendLoadedEvent();
			// Slots 1 to 4 take the thresholds 20, 40, 60 and 80. For each one, the first sample
			// whose rescaled first-list value reaches it fills both lists, and if no sample does,
			// the slot keeps its old value.
			for (int i = 1; i < 5; i++)
			{
				double num = ((i == 1) ? 20.0 : ((i == 2) ? 40.0 : ((i != 3) ? 80.0 : 60.0)));
				for (int j = 0; j < _throttleValues.Count; j++)
				{
					double num2 = GraphicsHelpers.MapRange(_knockValues[j], _minKnock, 0.0, _maxKnock, 100.0);
					double num3 = GraphicsHelpers.MapRange(_throttleValues[j], _minThrottle, 0.0, _maxThrottle, 100.0);
					if (num2 >= num)
					{
						GetSettingsHandler()["timing-correction-torqueknock"].GetList()[i] = num2;
						GetSettingsHandler()["timing-correction-retardknock"].GetList()[i] = num3;
						break;
					}
				}
			}
			// Slots 0 and 5 pin the ends: the torque list at 0 and 100, the retard list at the
			// rescaled minimum and maximum.
			GetSettingsHandler()["timing-correction-torqueknock"].GetList()[0] = 0.0;
			GetSettingsHandler()["timing-correction-retardknock"].GetList()[0] = GraphicsHelpers.MapRange(_minThrottle, _minThrottle, 0.0, _maxThrottle, 100.0);
			GetSettingsHandler()["timing-correction-torqueknock"].GetList()[5] = 100.0;
			GetSettingsHandler()["timing-correction-retardknock"].GetList()[5] = GraphicsHelpers.MapRange(_maxThrottle, _minThrottle, 0.0, _maxThrottle, 100.0);
			GetSettingsHandler()["timing-correction-retardknock-ctrl"].ValueIntNoScaleNativeUnit = 3;
			GetSettingsHandler()["timing-correction-retardknock-ctrl"].SendLoadedEvent();
			GetSettingsHandler()["timing-correction-torqueknock"].SendLoadedEvent();
			GetSettingsHandler()["timing-correction-retardknock"].SendLoadedEvent();
			Close();
		}
	}

	/// <summary>
	/// Runs every 50 ms from timerRepaint and does nothing until a realtime handler is set.
	/// </summary>
	private void TimerUpdate_Tick(object sender, EventArgs e)
	{
		if (GetRealtimeHandler() == null)
		{
			return;
		}
		string text = string.Empty;
		text = text + GetRealtimeHandler()["io_throttle_position"].GetFullLabel() + ": " + GetRealtimeHandler()["io_throttle_position"].ToString() + Environment.NewLine;
		text = text + GetRealtimeHandler()["io_torque_estimate"].GetFullLabel() + ": " + GetRealtimeHandler()["io_torque_estimate"].ToString();
		labelInfo.Text = text;
		if (_collectData)
		{
			_knockValues.Add(GetRealtimeHandler()["io_throttle_position"].GetDisplayValue());
			_throttleValues.Add(GetRealtimeHandler()["io_torque_estimate"].GetDisplayValue());
		}
	}

	private void ButtonClose_Click(object sender, EventArgs e)
	{
		Close();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Wires the main button's Click to TimerRepaint_Tick, and the timer, enabled at start with a
	/// 50 ms interval, to TimerUpdate_Tick. The chart axes span 0 to 100 on x and 0 to 5 on y.
	/// </summary>
	private void InitializeComponent()
	{
		components = new Container();
		System.Windows.Forms.DataVisualization.Charting.ChartArea item = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
		System.Windows.Forms.DataVisualization.Charting.Legend legend = new System.Windows.Forms.DataVisualization.Charting.Legend();
		System.Windows.Forms.DataVisualization.Charting.Series series = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.DataPoint item2 = new System.Windows.Forms.DataVisualization.Charting.DataPoint(0.0, 0.0);
		System.Windows.Forms.DataVisualization.Charting.Series series2 = new System.Windows.Forms.DataVisualization.Charting.Series();
		System.Windows.Forms.DataVisualization.Charting.DataPoint item3 = new System.Windows.Forms.DataVisualization.Charting.DataPoint(0.0, 0.0);
		chart1 = new Chart();
		labelInfo = new Label();
		panel1 = new Panel();
		labelCurrentState = new Label();
		buttonMainAction = new CaltaVex.DialogButton();
		timerRepaint = new Timer(components);
		buttonClose = new CaltaVex.DialogButton();
		((ISupportInitialize)chart1).BeginInit();
		panel1.SuspendLayout();
		SuspendLayout();
		chart1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
		item.AxisX.Maximum = 100.0;
		item.AxisX.Minimum = 0.0;
		item.AxisX.Title = "Throttle [%]";
		item.AxisX.TitleFont = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
		item.AxisY.Maximum = 5.0;
		item.AxisY.Minimum = 0.0;
		item.AxisY.Title = "Knocking";
		item.AxisY.TitleFont = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
		item.Name = "ChartArea1";
		chart1.ChartAreas.Add(item);
		legend.BackColor = Color.White;
		legend.BorderColor = Color.Silver;
		legend.DockedToChartArea = "ChartArea1";
		legend.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
		legend.IsTextAutoFit = false;
		legend.LegendStyle = LegendStyle.Column;
		legend.Name = "Legend1";
		chart1.Legends.Add(legend);
		chart1.Location = new Point(17, 17);
		chart1.Name = "chart1";
		chart1.Palette = ChartColorPalette.Fire;
		series.BorderWidth = 2;
		series.ChartArea = "ChartArea1";
		series.ChartType = SeriesChartType.Line;
		series.Legend = "Legend1";
		series.LegendText = "Static";
		series.LegendToolTip = "Static";
		series.Name = "SeriesStatic";
		series.Points.Add(item2);
		series2.BorderWidth = 2;
		series2.ChartArea = "ChartArea1";
		series2.ChartType = SeriesChartType.Line;
		series2.Legend = "Legend1";
		series2.LegendText = "Real-time";
		series2.LegendToolTip = "Real-time";
		series2.Name = "SeriesDynamic";
		series2.Points.Add(item3);
		chart1.Series.Add(series);
		chart1.Series.Add(series2);
		chart1.Size = new Size(530, 274);
		chart1.TabIndex = 0;
		chart1.Text = "chart1";
		labelInfo.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
		labelInfo.Location = new Point(3, 84);
		labelInfo.Name = "label1";
		labelInfo.Size = new Size(255, 37);
		labelInfo.TabIndex = 1;
		labelInfo.Text = "...";
		panel1.BorderStyle = BorderStyle.Fixed3D;
		panel1.Controls.Add(labelInfo);
		panel1.Controls.Add(labelCurrentState);
		panel1.Location = new Point(17, 297);
		panel1.Name = "panel1";
		panel1.Size = new Size(530, 125);
		panel1.TabIndex = 2;
		labelCurrentState.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
		labelCurrentState.Location = new Point(3, 9);
		labelCurrentState.Name = "labelCurrentState";
		labelCurrentState.Size = new Size(520, 75);
		labelCurrentState.TabIndex = 0;
		labelCurrentState.Text = "...";
		buttonMainAction.BackColor = Color.FromArgb(0, 192, 0);
		buttonMainAction.NormalBackColor = Color.FromArgb(0, 192, 0);
		buttonMainAction.BorderColor = Color.FromArgb(15, 255, 15);
		buttonMainAction.ContentPadding = 1;
		buttonMainAction.CornerRadius = 4;
		buttonMainAction.BorderWidth = 0;
		buttonMainAction.Cursor = Cursors.Hand;
		buttonMainAction.FlatAppearance.BorderSize = 0;
		buttonMainAction.FlatAppearance.MouseDownBackColor = Color.FromArgb(96, 255, 96);
		buttonMainAction.FlatAppearance.MouseOverBackColor = Color.FromArgb(15, 255, 15);
		buttonMainAction.FlatStyle = FlatStyle.Flat;
		buttonMainAction.Font = new Font("Microsoft Sans Serif", 8f, FontStyle.Bold, GraphicsUnit.Point);
		buttonMainAction.ForeColor = Color.White;
		buttonMainAction.Location = new Point(472, 428);
		buttonMainAction.Name = "buttonMainAction";
		buttonMainAction.Size = new Size(75, 28);
		buttonMainAction.TabIndex = 1;
		buttonMainAction.Text = "New Pull";
		buttonMainAction.TextColor = Color.White;
		buttonMainAction.SetStyle(CaltaVex.DialogButton.ButtonStyle.Success);
		buttonMainAction.UseVisualStyleBackColor = false;
		buttonMainAction.Click += TimerRepaint_Tick;
		timerRepaint.Enabled = true;
		timerRepaint.Interval = 50;
		timerRepaint.Tick += TimerUpdate_Tick;
		buttonClose.BackColor = Color.FromArgb(220, 53, 69);
		buttonClose.NormalBackColor = Color.FromArgb(220, 53, 69);
		buttonClose.BorderColor = Color.FromArgb(228, 103, 116);
		buttonClose.ContentPadding = 1;
		buttonClose.CornerRadius = 4;
		buttonClose.BorderWidth = 0;
		buttonClose.Cursor = Cursors.Hand;
		buttonClose.FlatAppearance.BorderSize = 0;
		buttonClose.FlatAppearance.MouseDownBackColor = Color.FromArgb(237, 154, 163);
		buttonClose.FlatAppearance.MouseOverBackColor = Color.FromArgb(228, 103, 116);
		buttonClose.FlatStyle = FlatStyle.Flat;
		buttonClose.Font = new Font("Microsoft Sans Serif", 8f, FontStyle.Bold, GraphicsUnit.Point);
		buttonClose.ForeColor = Color.White;
		buttonClose.Location = new Point(391, 428);
		buttonClose.Name = "buttonClose";
		buttonClose.Size = new Size(75, 28);
		buttonClose.TabIndex = 3;
		buttonClose.Text = "Close";
		buttonClose.TextColor = Color.White;
		buttonClose.SetStyle(CaltaVex.DialogButton.ButtonStyle.Danger);
		buttonClose.UseVisualStyleBackColor = false;
		buttonClose.Click += ButtonClose_Click;
		base.AutoScaleDimensions = new SizeF(7f, 15f);
		base.AutoScaleMode = AutoScaleMode.Font;
		ClientSize = new Size(560, 469);
		base.Controls.Add(buttonClose);
		base.Controls.Add(buttonMainAction);
		base.Controls.Add(panel1);
		base.Controls.Add(chart1);
		Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
		Name = "KnockSensitivitySetupForm";
		Text = "Setting up knock sensitivity";
		((ISupportInitialize)chart1).EndInit();
		panel1.ResumeLayout(false);
		ResumeLayout(false);
	}
}
