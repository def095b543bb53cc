/*
 * Dialog that edits a realtime value display. The constructor builds its own RTValueDisplay from
 * the one passed in and resolves its channel from the data handler. OnCreateControl fills the
 * combo boxes, tags each table control with the display types it belongs to, and loads the colours
 * and the range. Each handler writes its change straight into m_display, and OnFormClosing adds
 * the min/max boxes. Changing the display type or the channel reruns UpdateChannelControl, which
 * shows or hides controls by tag, then collapses the empty table rows and resizes the form to fit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenleLin.Controls.LogPlotControl;
using FenleLin.ECUCom;

public sealed partial class RTValueDisplayForm : FenleLin.Dialogs.FenleLinDialogBase
{
	/// <summary>
	/// Callers read the edited settings through GetValueDisplay; orgDisplay itself is not assigned
	/// by this form.
	/// </summary>
	public RTValueDisplayForm(RTValueDisplay orgDisplay, ECURealtimeDataHandler dataHandler)
	{
		this.m_display = new RTValueDisplay(orgDisplay);
		this.m_dataHandler = dataHandler;
		// m_channel must be set before InitControls runs, because UpdateTitle and
		// UpdateMinMaxValues dereference it.
		this.SetChannel(this.m_dataHandler[this.GetValueDisplay().Channel]);
		this.InitializeComponent();
		foreach (MinMaxInputBox inputBox in this.tlpMain.Controls.OfType<MinMaxInputBox>())
		{
			// Only MinMaxInputBox controls placed directly in tlpMain get the ScaleManager-scaled
			// font size.
			inputBox.Font = new Font(inputBox.Font.FontFamily, ScaleManager.ScaleFloat(inputBox.Font.Size), inputBox.Font.Style);
		}
	}

	public RTValueDisplay GetValueDisplay()
	{
		return this.m_display;
	}

	private EcuParameter GetChannel()
	{
		return this.m_channel;
	}

	private void SetChannel(EcuParameter val)
	{
		this.m_channel = val;
	}

	protected override void OnSizeChanged(EventArgs e)
	{
		base.OnSizeChanged(e);
	}

	private void InitControls()
	{
		this.cmbType.ClearItems();
		// Each DisplayType item stores its enum integer as its value, so SelectByIndex and the
		// cast in cmbType_OnSelectEvent round-trip through int.
		foreach (object obj in Enum.GetValues(typeof(RTValueDisplay.DisplayType)))
		{
			RTValueDisplay.DisplayType displayType = (RTValueDisplay.DisplayType)obj;
			this.cmbType.AddOption(EnumDescriptionExtensions.GetDescription(displayType), (int)displayType, (ParameterSlot)null);
		}
		this.cmbType.SelectByIndex((int)this.GetValueDisplay().Type);
		// The dictionary keys are the option values. MarkerScaling is handed to SelectByIndex and
		// written back from GetCurrentlySelectedIndex in cmbScaling_OnSelectEvent, so the stored
		// number passes through the combo both ways; the filter combo below works the same way.
		Dictionary<int, string> scalingNames = new Dictionary<int, string>();
		scalingNames.Add(1, Strings.Get("@canconfigdlgform_none_1242673903"));
		scalingNames.Add(10, Strings.Get("@CANConfigDLGForm_1_10"));
		scalingNames.Add(100, Strings.Get("@CANConfigDLGForm_1_100"));
		scalingNames.Add(1000, Strings.Get("@CANConfigDLGForm_1_1000"));
		this.cmbScaling.ClearItems();
		foreach (KeyValuePair<int, string> scaling in scalingNames)
		{
			this.cmbScaling.AddOption(scaling.Value, scaling.Key, (ParameterSlot)null);
		}
		this.cmbScaling.SelectByIndex(this.GetValueDisplay().MarkerScaling);
		Dictionary<int, string> filterNames = new Dictionary<int, string>();
		filterNames.Add(1, Strings.Get("@aswcanconfigdlg1242674560"));
		filterNames.Add(6, Strings.Get("@canconfigdlgform_both_2021300229"));
		filterNames.Add(12, Strings.Get("@CANConfigDLGForm_Up_1_6"));
		filterNames.Add(24, Strings.Get("@CANConfigDLGForm_Up_1_24"));
		this.cmbFiter.ClearItems();
		foreach (KeyValuePair<int, string> filter in filterNames)
		{
			this.cmbFiter.AddOption(filter.Value, filter.Key, (ParameterSlot)null);
		}
		this.cmbFiter.SelectByIndex(this.GetValueDisplay().Filter);
		// When this changes the box, it raises chkSecondaryChannel_CheckedChanged, which rewrites
		// TargetChannel from the current channel's mapping.
		this.chkSecondaryChannel.Checked = this.GetValueDisplay().TargetChannel != -1;
		this.UpdateTitle();
		// A ControlTag is not a DisplayType, so UpdateChannelControl skips these controls and
		// leaves them visible for every display type.
		this.lblType.Tag = new RTValueDisplayForm.ControlTag();
		this.cmbType.Tag = new RTValueDisplayForm.ControlTag();
		this.lblMarkerValue.Tag = new RTValueDisplayForm.ControlTag();
		this.txtColor.Tag = new RTValueDisplayForm.ControlTag();
		this.panel3.Tag = new RTValueDisplayForm.ControlTag();
		this.lblChype.Tag = new RTValueDisplayForm.ControlTag();
		this.cmbFiter.Tag = new RTValueDisplayForm.ControlTag();
		this.lblMarker.Tag = new RTValueDisplayForm.ControlTag();
		this.btnColor2.Tag = new RTValueDisplayForm.ControlTag();
		this.panel2.Tag = new RTValueDisplayForm.ControlTag();
		// A DisplayType tag holds the OR of the display types a control applies to;
		// UpdateChannelControl tests the selected type against it.
		this.cmbScaling.Tag = (RTValueDisplay.DisplayType.AnalogGauge | RTValueDisplay.DisplayType.ArcGauge);
		this.lblSecondaryChannel.Tag = (RTValueDisplay.DisplayType.AnalogGauge | RTValueDisplay.DisplayType.ArcGauge);
		this.txtFrom.Tag = (RTValueDisplay.DisplayType.AnalogGauge | RTValueDisplay.DisplayType.ArcGauge | RTValueDisplay.DisplayType.LinearGauge);
		this.lblMinimum.Tag = (RTValueDisplay.DisplayType.AnalogGauge | RTValueDisplay.DisplayType.ArcGauge | RTValueDisplay.DisplayType.LinearGauge);
		this.txtTo.Tag = (RTValueDisplay.DisplayType.AnalogGauge | RTValueDisplay.DisplayType.ArcGauge | RTValueDisplay.DisplayType.LinearGauge);
		this.lblMax.Tag = (RTValueDisplay.DisplayType.AnalogGauge | RTValueDisplay.DisplayType.ArcGauge | RTValueDisplay.DisplayType.LinearGauge);
		this.panel1.Tag = (RTValueDisplay.DisplayType.AnalogGauge | RTValueDisplay.DisplayType.ArcGauge | RTValueDisplay.DisplayType.LinearGauge);
		this.btnColor.Tag = (RTValueDisplay.DisplayType.AnalogGauge | RTValueDisplay.DisplayType.ArcGauge | RTValueDisplay.DisplayType.LinearGauge);
		this.lblColor.Tag = (RTValueDisplay.DisplayType.AnalogGauge | RTValueDisplay.DisplayType.ArcGauge | RTValueDisplay.DisplayType.LinearGauge);
		this.chkSecondaryChannel.Tag = RTValueDisplay.DisplayType.AnalogGauge;
		this.lblColors.Tag = RTValueDisplay.DisplayType.AnalogGauge;
		this.btnColor3.Tag = RTValueDisplay.DisplayType.AnalogGauge;
		this.lblTargetColor2.Tag = RTValueDisplay.DisplayType.AnalogGauge;
		this.panel4.Tag = RTValueDisplay.DisplayType.AnalogGauge;
		// The panels serve as colour swatches; the colour button handlers keep them in step with
		// m_display.
		this.panel1.BackColor = this.GetValueDisplay().GetColor();
		this.panel2.BackColor = this.GetValueDisplay().GetTextColor();
		this.panel4.BackColor = this.GetValueDisplay().GetTargetColor();
		this.btnColor.Click += this.BtnColor_OnClick;
		this.UpdateMinMaxValues();
		this.UpdateChannelControl();
		this.UpdateMarkerScaling();
	}

	protected override void OnCreateControl()
	{
		this.InitControls();
		base.OnCreateControl();
	}

	private void UpdateChannelLabel()
	{
		ValueTuple<int, string> continuousRealTimeChannel = this.GetContinuousRealTimeChannel(this.GetValueDisplay().Channel);
		this.chkSecondaryChannel.Text = "[" + continuousRealTimeChannel.Item2 + "] mit gezogener Markierung";
	}

	/// <summary>
	/// Maps a display channel id to a paired channel id and label. Only 5, 20, 61, 110 and 111 have
	/// an entry, and 5 and 110 both give 81.
	/// </summary>
	private ValueTuple<int, string> GetContinuousRealTimeChannel(int channelId)
	{
		if (channelId <= 20)
		{
			if (channelId == 5)
			{
				return new ValueTuple<int, string>(81, "Motordrehzahl");
			}
			if (channelId == 20)
			{
				return new ValueTuple<int, string>(280, "Klopfen (0..100%)");
			}
		}
		else if (channelId != 110)
		{
			if (channelId == 111)
			{
				return new ValueTuple<int, string>(1371, "GW-Wastegatepositio");
			}
			if (channelId == 61)
			{
				return new ValueTuple<int, string>(487, "Umgebungsdruck [bar]");
			}
		}
		else
		{
			return new ValueTuple<int, string>(81, "Motordrehzahl");
		}
		// -1 means there is no paired channel; UpdateChannelControl then hides the
		// secondary-channel controls for AnalogGauge.
		return new ValueTuple<int, string>(-1, string.Empty);
	}

	private void UpdateTitle()
	{
		this.Text = "Aktueller Kanal: " + this.GetChannel().GetFullLabel();
	}

	/// <summary>
	/// The input boxes are bounded by the channel's display range and filled from the display's
	/// effective range for that channel.
	/// </summary>
	private void UpdateMinMaxValues()
	{
		ValueTuple<double, double> minMax = this.GetValueDisplay().GetEffectiveRange(this.GetChannel());
		this.txtFrom.SetMinValue(this.GetChannel().GetMinDisplayValue());
		this.txtFrom.SetMaxValue(this.GetChannel().GetMaxDisplayValue());
		this.txtFrom.SetDoubleValue(minMax.Item1);
		this.txtTo.SetMinValue(this.GetChannel().GetMinDisplayValue());
		this.txtTo.SetMaxValue(this.GetChannel().GetMaxDisplayValue());
		this.txtTo.SetDoubleValue(minMax.Item2);
	}

	private void cmbType_OnSelectEvent(object sender, EventArgs evArgs)
	{
		RTValueDisplay.DisplayType displayType = (RTValueDisplay.DisplayType)this.cmbType.GetCurrentlySelectedIndex();
		this.GetValueDisplay().Type = displayType;
		this.UpdateChannelControl();
	}

	/// <summary>
	/// Visibility must be settled before CustomSlimLayout runs, because that method decides from
	/// Visible which rows to collapse.
	/// </summary>
	private void UpdateChannelControl()
	{
		this.tlpMain.SuspendLayout();
		foreach (object obj in this.tlpMain.Controls)
		{
			Control control = obj as Control;
			if (control != null)
			{
				object tag = control.Tag;
				object boxedType = tag as RTValueDisplay.DisplayType?;
				if (boxedType != null)
				{
					RTValueDisplay.DisplayType displayType = (RTValueDisplay.DisplayType)boxedType;
					if (control != this.cmbType)
					{
						bool show;
						if (this.GetValueDisplay().Type == RTValueDisplay.DisplayType.SingleValue)
						{
							show = (displayType == RTValueDisplay.DisplayType.SingleValue);
						}
						else
						{
							// SingleValue is the 'no common bit' result of the AND. For example,
							// with LinearGauge selected, txtFrom (tagged Analog|Arc|Linear) shows.
							// Under SingleValue, no tag set in InitControls equals SingleValue, so
							// every DisplayType-tagged control hides.
							show = (displayType != RTValueDisplay.DisplayType.SingleValue && (displayType & this.GetValueDisplay().Type) != RTValueDisplay.DisplayType.SingleValue);
						}
						// For AnalogGauge, these five controls follow the channel mapping rather
						// than the tag. lblSecondaryChannel and cmbScaling are not in the list and
						// still follow their tags.
						if (this.GetValueDisplay().Type == RTValueDisplay.DisplayType.AnalogGauge && (control == this.chkSecondaryChannel || control == this.btnColor3 || control == this.lblColors || control == this.lblTargetColor2 || control == this.panel4))
						{
							show = (this.GetContinuousRealTimeChannel(this.GetValueDisplay().Channel).Item1 != -1);
						}
						if (show)
						{
							control.Visible = true;
						}
						else
						{
							control.Visible = false;
						}
					}
				}
			}
		}
		this.lblColor.Text = ((this.GetValueDisplay().Type == RTValueDisplay.DisplayType.AnalogGauge) ? "Markierung:" : "Zielwert:");
		this.UpdateChannelLabel();
		this.tlpMain.ResumeLayout(true);
		this.CustomSlimLayout();
	}

	private void BtnColor_OnClick(object sender, EventArgs evArgs)
	{
		ColorDialog colorDialog = new ColorDialog();
		colorDialog.Color = this.GetValueDisplay().GetColor();
		if (colorDialog.ShowDialog() == DialogResult.OK)
		{
			this.panel1.BackColor = colorDialog.Color;
			this.GetValueDisplay().SetColor(colorDialog.Color);
		}
	}

	protected override void OnShown(EventArgs evArgs)
	{
		base.OnShown(evArgs);
		this.HandledOnShown();
		// The Visible getter reports false while the form itself is hidden, so the pass made from
		// OnCreateControl can see every row as unused; repeating it here, once the form is
		// visible, gives the real heights.
		this.CustomSlimLayout();
	}

	private void CustomSlimLayout()
	{
		this.tlpMain.SuspendLayout();
		// Captured once, because collapsed rows are set to 0 below and their designer heights
		// would otherwise be lost.
		if (this.m_originalRowHeights == null)
		{
			this.m_originalRowHeights = new float[this.tlpMain.RowStyles.Count];
			for (int i = 0; i < this.tlpMain.RowStyles.Count; i++)
			{
				this.m_originalRowHeights[i] = this.tlpMain.RowStyles[i].Height;
			}
		}
		// Rows 10 and 11 hold no control, so they always collapse.
		bool[] rowInUse = new bool[this.tlpMain.RowStyles.Count];
		foreach (Control control in this.tlpMain.Controls)
		{
			int row = this.tlpMain.GetRow(control);
			if (control.Visible)
			{
				rowInUse[row] = true;
			}
		}
		for (int j = 0; j < this.tlpMain.RowStyles.Count; j++)
		{
			this.tlpMain.RowStyles[j].Height = (rowInUse[j] ? this.m_originalRowHeights[j] : 0f);
		}
		this.tlpMain.ResumeLayout(true);
		this.HandleSize();
	}

	private void HandleSize()
	{
		this.tlpMain.PerformLayout();
		// Heights are truncated to int and summed. For example, ten used rows of 30 give a table
		// 300 high. With the table at y 14 and an unscaled gap of 13, the buttons go to 327 and
		// the client height becomes 327 + 23 + 13 = 363.
		int tableHeight = this.tlpMain.RowStyles.Cast<RowStyle>().Sum((RowStyle a) => (int)a.Height);
		this.tlpMain.Height = tableHeight;
		int gap = ScaleManager.ScaleInt(13);
		int buttonTop = this.tlpMain.Bottom + gap;
		this.btnCancel.Top = buttonTop;
		this.btnOK.Top = buttonTop;
		this.ClientSize = new Size(this.ClientSize.Width, buttonTop + this.btnCancel.Height + gap);
	}

	private void HandledOnShown()
	{
		if (this.m_loadSize)
		{
			return;
		}
		this.m_loadSize = true;
	}

	private void BtnColor2_OnClick(object sender, EventArgs evArgs)
	{
		ColorDialog colorDialog = new ColorDialog();
		colorDialog.Color = this.GetValueDisplay().GetTextColor();
		if (colorDialog.ShowDialog() == DialogResult.OK)
		{
			this.panel2.BackColor = colorDialog.Color;
			this.GetValueDisplay().SetTextColor(colorDialog.Color);
		}
	}

	/// <summary>
	/// This runs on every close, Cancel included, so m_display always ends up holding the boxes'
	/// last values.
	/// </summary>
	protected override void OnFormClosing(FormClosingEventArgs e)
	{
		this.GetValueDisplay().Min = this.txtFrom.GetDoubleValue();
		this.GetValueDisplay().Max = this.txtTo.GetDoubleValue();
		base.OnFormClosing(e);
	}

	private void btnOK_Click(object sender, EventArgs e)
	{
		base.DialogResult = DialogResult.OK;
		base.Close();
	}

	private void cmbScaling_OnSelectEvent(object sender, EventArgs evArgs)
	{
		int selectedId = this.cmbScaling.GetCurrentlySelectedIndex();
		this.GetValueDisplay().MarkerScaling = selectedId;
	}

	private void cmbFiter_OnSelectEvent(object sender, EventArgs evArgs)
	{
		int selectedId = this.cmbFiter.GetCurrentlySelectedIndex();
		this.GetValueDisplay().Filter = selectedId;
	}

	private void UpdateMarkerScaling()
	{
		// Shows the full label of the display's current channel, looked up again through
		// m_dataHandler rather than taken from m_channel.
		this.txtChannel.Text = this.m_dataHandler[this.GetValueDisplay().Channel].GetFullLabel();
	}

	private void btnColor3_OnClick(object sender, EventArgs evArgs)
	{
		ColorDialog colorDialog = new ColorDialog();
		colorDialog.Color = this.GetValueDisplay().GetTargetColor();
		if (colorDialog.ShowDialog() == DialogResult.OK)
		{
			this.panel4.BackColor = colorDialog.Color;
			this.GetValueDisplay().SetTargetColor(colorDialog.Color);
		}
	}

	private void chkSecondaryChannel_CheckedChanged(object sender, EventArgs evArgs)
	{
		CheckBox checkBox = sender as CheckBox;
		if (checkBox != null)
		{
			ValueTuple<int, string> continuousRealTimeChannel = this.GetContinuousRealTimeChannel(this.GetValueDisplay().Channel);
			if (checkBox.Checked)
			{
				// Checking stores the paired channel id, which can be -1 for an unmapped channel;
				// unchecking always stores -1.
				this.GetValueDisplay().TargetChannel = continuousRealTimeChannel.Item1;
				return;
			}
			this.GetValueDisplay().TargetChannel = -1;
		}
	}

	private void RTValueDisplayForm_Load(object sender, EventArgs e)
	{
	}

	private readonly RTValueDisplay m_display;

	/// <summary>
	/// A cached parameter for m_display.Channel; whenever the channel id changes, it must be
	/// refreshed with SetChannel, as the channel picker handler does.
	/// </summary>
	private EcuParameter m_channel;

	private readonly ECURealtimeDataHandler m_dataHandler;

	/// <summary>
	/// Designer row heights, filled lazily by CustomSlimLayout and used to restore rows that become
	/// visible again.
	/// </summary>
	private float[] m_originalRowHeights;

	private bool m_loadSize;

	/// <summary>
	/// An empty marker type used only as a Tag value that UpdateChannelControl ignores.
	/// </summary>
	private class ControlTag
	{
	}
}
