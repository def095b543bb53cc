/*
 * Event handlers for the settings form's pages. Each nested context holds a SettingsLayout and the
 * settings or controls it reads. Its handlers hide or show numbered layout groups from current
 * setting values, then call Relayout so the page reflows. Most handlers return at once while
 * SettingsHandler.IsLoading is true. Some builders subscribe their visibility handler to
 * LoadingCompleted and also call it once directly, so the page is right both now and after a later
 * load. DataLogHandler keeps the state: it toggles datalog streaming through queued MAINECU
 * commands, restarts a 5000 ms poll timer, and on each tick adds a chart snapshot from ecuBlock50
 * to Entries, which a TrackBar scrolls through.
 */
using FenleLin.ECUCom;
using CaltaVex;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
	private sealed partial class LayoutContext
	{
		/// <summary>
		/// Group 20 and the four missing-tooth realtime entries all follow one flag: whether the
		/// hardware-version setting holds 1. The same bool is passed to uue on each of the four
		/// entries, and Relayout then runs once after every visibility change is made.
		/// </summary>
		internal void OnModeChanged(object sender, EventArgs e)
		{
			if (Form.SettingsHandler.IsLoading)
			{
				return;
			}
			bool isHardwareVersion1 = Form.SettingsHandler["CRANKSHAFT_SENSOR_HW_VERSION"].ValueIntNoScaleNativeUnit == 1;
			if (isHardwareVersion1)
			{
				Builder.ShowGroup(20);
			}
			else
			{
				Builder.HideGroup(20);
			}
			Form.RealtimeData["CrankCam_MissingToothList_Val0"].uue(isHardwareVersion1);
			Form.RealtimeData["CrankCam_MissingToothList_Val1"].uue(isHardwareVersion1);
			Form.RealtimeData["CrankCam_MissingToothList_Val2"].uue(isHardwareVersion1);
			Form.RealtimeData["CrankCam_MissingToothList_Val3"].uue(isHardwareVersion1);
			Builder.Relayout();
		}
	}

	/// <summary>
	/// Shows group 1001 only while the bound combo box holds code 114 or 115.
	/// </summary>
	private sealed class StatusUpdateHandler
	{
		public SettingsLayout Builder;

		public SettingComboBox2 Setting;

		public PanelSetupHandler Owner;

		internal void OnStatusTick(object sender, EventArgs e)
		{
			if (Owner.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			// The group is hidden first, so any value other than the two codes leaves it hidden,
			// including a change away from 114 or 115.
			Builder.HideGroup(1001);
			if (Setting.GetSetting().ValueIntNoScaleNativeUnit == 114 || Setting.GetSetting().ValueIntNoScaleNativeUnit == 115)
			{
				Builder.ShowGroup(1001);
			}
			Builder.Relayout();
		}
	}

	private sealed class BuildChannelGridHandler
	{
		public DataPanel Page;

		public SettingsForm2 Form;

		/// <summary>
		/// Builds 96 rows, S1 to S96. Each row binds the CrankShaft_S{i}_DegBa, _DegAa and _Val
		/// settings. New label instances are made for every row because a WinForms control can have
		/// only one parent.
		/// </summary>
		internal void OnBuildChannelGrid(object sender, EventArgs e)
		{
			PageRefreshHandler context = new PageRefreshHandler();
			context.Host = this;
			context.Page = new SettingsLayout(Page);
			context.Page.AddGroup("InjHittingSegCh", value: false, reverse: false);
			for (int i = 1; i <= 96; i++)
			{
				SettingTextBox textBox = new SettingTextBox();
				textBox.BindSetting(Form.SettingsHandler[$"CrankShaft_S{i}_DegBa"]);
				SettingTextBox textBox2 = new SettingTextBox();
				textBox2.BindSetting(Form.SettingsHandler[$"CrankShaft_S{i}_DegAa"]);
				SettingComboBox2 comboBox = new SettingComboBox2();
				SettingsForm2.ConfigureStreamFields(comboBox);
				comboBox.BindSetting(Form.SettingsHandler[$"CrankShaft_S{i}_Val"]);
				Label label = new Label();
				Label label2 = new Label();
				label.ForeColor = Color.White;
				label.AutoSize = true;
				label.Text = "deg BA";
				label2.ForeColor = Color.White;
				label2.AutoSize = true;
				label2.Text = "deg AA";
				context.Page.AddOneLineControl(textBox, string.Format("S{0}", i), string.Empty, label, textBox2, label2, comboBox);
			}
			// The refresh handler runs once, right away, against the form. It is not subscribed to
			// any event here.
			EventHandler invoker = context.RefreshPage;
			invoker(Form, EventArgs.Empty);
		}
	}

	private sealed class BuildPanelHandler
	{
		public DataPanel Page;

		public SettingsForm2 Form;

		/// <summary>
		/// Renames the page from BuildLabelSeriesA(1) on every selection change.
		/// </summary>
		internal void OnPanelSelectionChanged(object sender, EventArgs e)
		{
			Page.Rename(Form.BuildLabelSeriesA(1));
		}

		/// <summary>
		/// Builds the piezo knock page. The sensor-type items map display names to stored codes
		/// that are neither sequential nor in display order. Code that reads this setting must
		/// therefore compare stored codes, not item positions.
		/// </summary>
		internal void OnBuildSettingsPanel(object sender, EventArgs e)
		{
			ParameterVisibilityHandler context = new ParameterVisibilityHandler();
			context.Host = this;
			context.Page = new SettingsLayout(Page);
			context.Page.AddGroup("PIEZO_KNOCK", value: false, reverse: false);
			SettingTextBox textBox = new SettingTextBox();
			textBox.BindSetting(Form.SettingsHandler["PIEZO_KNOCK_ENABLED"]);
			context.Page.AddOneLineControl(textBox, "PIEZO_KNOCK_ENABLED", string.Empty);
			context.Setting = new SettingComboBox2();
			context.Setting.AddItem("DISABLED", 0, (ParameterSlot)null);
			context.Setting.AddItem("P41_PMU_ 0-20kPa", 111, (ParameterSlot)null);
			context.Setting.AddItem("P41_NMU_ -20-0kPa", 113, (ParameterSlot)null);
			context.Setting.AddItem("P41_2nd inlet", 141, (ParameterSlot)null);
			context.Setting.AddItem("P42_PMU_ 1-3.5bar", 122, (ParameterSlot)null);
			context.Setting.AddItem("P42_NMU_ 1-3.5bar", 112, (ParameterSlot)null);
			context.Setting.AddItem("P42_3rd inlet", 114, (ParameterSlot)null);
			context.Setting.AddItem("P42_4th inlet", 142, (ParameterSlot)null);
			context.Setting.AddItem("P42_MAIN(NAIS suction)", 121, (ParameterSlot)null);
			context.Setting.AddItem("P43-K31_5_9bar bottom", 115, (ParameterSlot)null);
			context.Setting.AddItem("P25 Motec CTCM (C9-C15)", 198, (ParameterSlot)null);
			context.Setting.AddItem("P25 Motec CTCM (C1-C8)", 199, (ParameterSlot)null);
			context.Setting.BindSetting(Form.SettingsHandler["PIEZO_KNOCK_SENSOR_TYPE"]);
			context.Page.CreateOneLineControl(context.Setting, "PIEZO_KNOCK_SENSOR_TYPE", string.Empty, 10);
			SettingsDisplayControl item = Form.CreateSettingBinding("BTN_PIEZO_KNOCK_DETECTION", context.Page);
			context.Page.AddTableControl(item, "PIEZO_KNOCK", "PIEZO_KNOCK_DETECTION", "KNOCK_DETECTION_PARAMETRISATION_P1", "KNOCK_DETECTION_PARAMETRISATION_P1_DESC", 10);
			context.Page.AddGroup("PIEZO_KNOCK_DETECTION", value: false, reverse: false);
			SettingsDisplayControl item2 = Form.CreateSettingBinding("BTN_PIEZO_KNOCK_DETECTION_GAIN", context.Page);
			// The gain table goes in group 1001, apart from the detection table in group 10, so
			// each can be toggled on its own.
			context.Page.AddTableControl(item2, "PIEZO_KNOCK_DETECTION_GAIN", "PIEZO_KNOCK_DETECTION_GAIN", "KNOCK_DETECTION_PARAMETRISATION_P1", "KNOCK_DETECTION_PARAMETRISATION_P1_DESC", 1001);
			// UpdateVisibility runs on three triggers: the sensor-type setting being loaded, a
			// committed user selection, and the end of a full settings load. It is then called
			// once so the first state is correct.
			EventHandler eventHandler = context.UpdateVisibility;
			context.Setting.GetSetting().SettingLoaded += eventHandler;
			context.Setting.AddSelectionCommitted(eventHandler);
			Form.SettingsHandler.LoadingCompleted += eventHandler;
			eventHandler(Form, EventArgs.Empty);
		}
	}

	/// <summary>
	/// IsPending is set once an enable command is queued. IsRecording is also set when the mode
	/// setting is 1, and only then does the poll tick keep asking for data.
	/// </summary>
	private sealed class DataLogHandler
	{
		public SettingsForm2 Form;

		public bool IsRecording;

		public bool IsPending;

		public AutoSizeButton StatusLabel;

		public Timer PollTimer;

		public SettingComboBox2 Setting;

		public List<ChartControl.ChartData> Entries;

		public TrackBar Slider;

		public ChartControl Chart;

		public DataPanel Panel;

		public DynSettingsGroupBox SettingsGroup;

		public SettingsLayout Builder;

		public SettingComboBox2 Setting2;

		public bool IsGen2;

		/// <summary>
		/// Does nothing unless the form is polling. If either flag is set, the click stops: it
		/// resets the label and queues command 3 to MAINECU. Otherwise it queues command 1, marks
		/// the request pending and restarts the poll timer.
		/// </summary>
		internal void OnRecordToggleClick(object sender, EventArgs e)
		{
			if (!Form.PollingActive)
			{
				return;
			}
			if (IsRecording || IsPending)
			{
				StatusLabel.Text = "---";
				StatusLabel.BackColor = Color.Transparent;
				IsRecording = false;
				IsPending = false;
				Form.QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 3, 0, 0, null);
				return;
			}
			StatusLabel.Text = "ENABLE";
			StatusLabel.BackColor = Color.Yellow;
			Form.QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 1, 0, 0, null);
			IsPending = true;
			// Setting Enabled to false and then true restarts the WinForms Timer, so the next tick
			// comes a full 5000 ms after this click.
			PollTimer.Enabled = false;
			PollTimer.Interval = 5000;
			PollTimer.Enabled = true;
			// For any mode other than 1, the request is one-shot: the poll tick will not queue it
			// again.
			if (Setting.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				IsRecording = true;
			}
		}

		/// <summary>
		/// Clears both flags and the label without sending any command, unlike the stop branch of
		/// OnRecordToggleClick.
		/// </summary>
		internal void OnResetStatus(object sender, EventArgs e)
		{
			StatusLabel.Text = "---";
			StatusLabel.BackColor = Color.Transparent;
			IsRecording = false;
			IsPending = false;
		}

		/// <summary>
		/// While recording, this queues the enable command again rather than stopping. Only when
		/// not recording does it reset the label and flags.
		/// </summary>
		internal void OnStopRecording(object sender, EventArgs e)
		{
			if (IsRecording)
			{
				Form.QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 1, 0, 0, null);
				Console.WriteLine("LOAD STREAM AUTO");
				return;
			}
			StatusLabel.Text = "---";
			StatusLabel.BackColor = Color.Transparent;
			IsRecording = false;
			IsPending = false;
		}

		internal void OnClearEntries(object sender, EventArgs e)
		{
			Entries.Clear();
			// Value is set to 0 before Maximum is lowered to 0, so the slider stays in range.
			Slider.Value = 0;
			Slider.Maximum = 0;
			Chart.SetData(ChartControl.ChartData.CreateDefault());
		}

		/// <summary>
		/// Keeps equal margins on both sides of the chart. For example, a group width of 800 and a
		/// chart X of 10 give a width of 800 - 20 = 780. Skipped while the panel is hidden.
		/// </summary>
		internal void OnResizeChart(object sender, EventArgs e)
		{
			if (Panel.Visible)
			{
				int width = SettingsGroup.Width;
				Point location = Chart.Location;
				int width2 = width - location.X * 2;
				Chart.Width = width2;
			}
		}

		/// <summary>
		/// Restarts the timer and drops state if streaming is disabled. While recording with the
		/// chart visible, it asks for data again. It then decodes ecuBlock50 into a new chart entry
		/// and moves the slider to it.
		/// </summary>
		internal void OnPollTick(object sender, EventArgs e)
		{
			PollTimer.Enabled = false;
			PollTimer.Interval = 5000;
			PollTimer.Enabled = true;
			// Clearing both flags here means the IsRecording branch below is skipped on this same
			// tick.
			if (Form.SettingsHandler["MISC_DATALOG_STREAM_ENABLE"].ValueIntNoScaleNativeUnit == 0)
			{
				StatusLabel.Text = "---";
				StatusLabel.BackColor = Color.Transparent;
				IsRecording = false;
				IsPending = false;
			}
			if (IsRecording)
			{
				// A hidden chart ends recording but leaves IsPending as it was.
				if (!Chart.Visible)
				{
					StatusLabel.Text = "---";
					StatusLabel.BackColor = Color.Transparent;
					IsRecording = false;
				}
				else
				{
					Form.QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 1, 0, 0, null);
				}
			}
			StatusLabel.Enabled = true;
			// ecuBlock50 ends in a 2-byte trailer, and the rest splits into 16-byte frames on GEN2
			// or 4-byte frames otherwise. Integer division drops any partial frame. For example,
			// 66 bytes give 64/16 = 4 GEN2 frames, or 64/4 = 16 other frames.
			int frameCount = (Form.SettingsHandler.isGEN2 ? ((Form.ecuBlock50.Length - 2) / 16) : ((Form.ecuBlock50.Length - 2) / 4));
			// BitConverter reads the last two bytes in machine byte order. A value above 800, or a
			// block with no whole frame, falls back to 200.
			int interval = BitConverter.ToUInt16(Form.ecuBlock50, Form.ecuBlock50.Length - 2);
			if (interval > 800 || frameCount == 0)
			{
				interval = 200;
			}
			bool forceSignalsPresent = false;
			// Interrupt type 3 turns on the forceSignalsPresent argument passed to ChartData.
			if (Form.SettingsHandler["MISC_DATALOG_INTERRUPT_TYPE"].ValueIntNoScaleNativeUnit == 3)
			{
				forceSignalsPresent = true;
			}
			Entries.Add(new ChartControl.ChartData(Form.ecuBlock50, (int)Form.RealtimeData["DataLog_Ch0_Variable"].usx(), forceSignalsPresent, interval, frameCount, Form.SettingsHandler.isMINI, Form.SettingsHandler, Form.RealtimeData, Form.PageCatalog));
			// Each tick adds one entry, and the slider jumps to the newest index. After the third
			// entry, for example, Maximum and Value both become 2.
			Slider.Maximum = Entries.Count - 1;
			Slider.Value = Slider.Maximum;
			Chart.SetData(Entries.Last());
		}

		internal void OnSliderChanged(object sender, EventArgs e)
		{
			// Ignores slider positions that have no matching entry.
			if (Entries.Count > Slider.Value)
			{
				Chart.SetData(Entries[Slider.Value]);
			}
		}

		/// <summary>
		/// Makes a new context menu on each right click, with one item that saves the chart as a
		/// PNG.
		/// </summary>
		internal void OnChartMouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				ContextMenu contextMenu = new ContextMenu();
				MenuItem menuItem;
				MenuItem menuItem2 = (menuItem = new MenuItem());
				menuItem.Text = "Save data as PNG";
				menuItem2.Click += OnSaveImage;
				contextMenu.MenuItems.Add(menuItem2);
				contextMenu.Show(Chart, e.Location);
			}
		}

		internal void OnSaveImage(object sender, EventArgs e)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Filter = "PNG Files (*.png)|*.png";
			saveFileDialog.Title = "Save Image";
			saveFileDialog.FileName = StringLookup.GetString(-765999926);
			DialogResult dialogResult = saveFileDialog.ShowDialog();
			// Returns without saving if the dialog is cancelled or the file name is empty.
			if (!(saveFileDialog.FileName != string.Empty) || dialogResult != DialogResult.OK)
			{
				return;
			}
			// Renders the chart at its current size through DrawToBitmap. The using block disposes
			// the bitmap after it is saved.
			using (Bitmap bitmap = new Bitmap(Chart.Width, Chart.Height))
			{
				Chart.DrawToBitmap(bitmap, new Rectangle(default(Point), Chart.Size));
				bitmap.Save(saveFileDialog.FileName, ImageFormat.Png);
			}
		}

		/// <summary>
		/// Group 101 shows only for Setting2 value 3. When the form's GEN2 flag differs from the
		/// cached IsGen2, the cache is updated and all entries are dropped. The chart is then reset
		/// to the empty default for the new generation, whose frames are 16 bytes rather than 4.
		/// </summary>
		internal void OnFormatChanged(object sender, EventArgs e)
		{
			if (Form.SettingsHandler.IsLoading)
			{
				return;
			}
			Builder.HideGroup(101);
			if (Setting2.GetSetting().ValueIntNoScaleNativeUnit == 3)
			{
				Builder.ShowGroup(101);
			}
			// True only when the two flags differ, which acts as an XOR.
			if ((Form.SettingsHandler.isGEN2 && !IsGen2) || (!Form.SettingsHandler.isGEN2 && IsGen2))
			{
				IsGen2 = Form.SettingsHandler.isGEN2;
				Entries.Clear();
				Slider.Value = 0;
				Slider.Maximum = 0;
				Chart.SetData(IsGen2 ? ChartControl.ChartData.CreateGen2Default() : ChartControl.ChartData.CreateDefault());
			}
			Builder.Relayout();
		}
	}

	private sealed class DetailPageContext
	{
		public SettingsLayout Builder;

		public ControlListLoader Owner;

		/// <summary>
		/// Reflows the layout without changing visibility, and is skipped while loading.
		/// </summary>
		internal void OnReloadComplete(object sender, EventArgs e)
		{
			if (!Owner.Form.SettingsHandler.IsLoading)
			{
				Builder.Relayout();
			}
		}
	}

	private sealed class ChannelSendHandler
	{
		public SettingsLayout Builder;

		public SettingComboBox2 Setting;

		public LayoutBuilder Owner;

		/// <summary>
		/// Sets visibility for sensors 1 to 12 from CrankShaft_S{i}_Trigger. Trigger 0, or any
		/// sensor 9 to 12 on a non-PRO unit, hides groups i and i+100. Trigger 1 hides i and shows
		/// i+100. Any other value shows both. Group 2000+i shows only for an active sensor while
		/// Setting is 2.
		/// </summary>
		internal void OnSendChannels(object sender, EventArgs e)
		{
			if (Owner.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			// Both groups are hidden first. Only Setting value 1 reveals group 1000, and this
			// method never shows 1001.
			Builder.HideGroup(1000);
			Builder.HideGroup(1001);
			if (Setting.GetSetting().ValueIntNoScaleNativeUnit == 1)
			{
				Builder.ShowGroup(1000);
			}
			int triggerCount = 0;
			for (int i = 1; i < 13; i++)
			{
				bool flag = false;
				// For example, S10 with trigger 2 on a non-PRO unit is still hidden. Its flag
				// stays false, so group 2010 is hidden too.
				if (Owner.Owner.SettingsHandler["CrankShaft_S" + i.ToString() + "_Trigger"].ValueIntNoScaleNativeUnit == 0 || (i >= 9 && !Owner.Owner.SettingsHandler.isPRO))
				{
					Builder.HideGroup(i);
					Builder.HideGroup(i + 100);
				}
				else if (Owner.Owner.SettingsHandler["CrankShaft_S" + i.ToString() + "_Trigger"].ValueIntNoScaleNativeUnit == 1)
				{
					Builder.HideGroup(i);
					Builder.ShowGroup(i + 100);
					triggerCount++;
					flag = true;
				}
				else
				{
					Builder.ShowGroup(i);
					Builder.ShowGroup(i + 100);
					flag = true;
				}
				if (flag && Setting.GetSetting().ValueIntNoScaleNativeUnit == 2)
				{
					Builder.ShowGroup(2000 + i);
				}
				else
				{
					Builder.HideGroup(2000 + i);
				}
			}
			// Group 100 follows the PRO flag alone, whatever the sensor triggers are.
			if (Owner.Owner.SettingsHandler.isPRO)
			{
				Builder.ShowGroup(100);
			}
			else
			{
				Builder.HideGroup(100);
			}
			Builder.Relayout();
		}
	}

	private sealed class GroupContext
	{
		public SettingsLayout Builder;

		public GroupLayoutBuilder Owner;

		/// <summary>
		/// Hides group 10 whenever settings are not loading. Nothing in this handler shows it
		/// again.
		/// </summary>
		internal void OnSave(object sender, EventArgs e)
		{
			if (!Owner.Form.SettingsHandler.IsLoading)
			{
				Builder.HideGroup(10);
				Builder.Relayout();
			}
		}
	}

	private sealed class ChartContext
	{
		public SettingsLayout Builder;

		public SettingComboBox2 Setting;

		public ScatterPageBuilder Owner;

		/// <summary>
		/// Group 1001 shows only for codes 141, 142 or 115.
		/// </summary>
		internal void OnIgnitionChanged(object sender, EventArgs e)
		{
			if (Owner.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			Builder.HideGroup(1001);
			if (Setting.GetSetting().ValueIntNoScaleNativeUnit == 141 || Setting.GetSetting().ValueIntNoScaleNativeUnit == 142 || Setting.GetSetting().ValueIntNoScaleNativeUnit == 115)
			{
				Builder.ShowGroup(1001);
			}
			Builder.Relayout();
		}
	}

	private sealed class CellHandler
	{
		public SettingComboBox2 Setting;

		public SettingsLayout Builder;

		public List<SettingComboBox2> Settings;

		public SettingComboBox2 Setting2;

		public ChannelPanelBuilder Owner;

		/// <summary>
		/// Setting gives how many of eight cells are active. Cell i, counting from 0, owns groups
		/// (i+1)*100, +1 and +2. For example, a count of 3 shows 100, 200 and 300 and hides every
		/// group of cells 3 to 7. Settings is read only for active cells, so it needs an entry for
		/// each active cell.
		/// </summary>
		internal void OnCellsChanged(object sender, EventArgs e)
		{
			if (Owner.OwnerForm.SettingsHandler.IsLoading)
			{
				return;
			}
			int count = Setting.GetSetting().ValueIntNoScaleNativeUnit;
			for (int i = 0; i < 8; i++)
			{
				if (count > i)
				{
					Builder.ShowGroup((i + 1) * 100);
					// A selector value of 10 or more shows the +1 group and hides +2. For example,
					// 12 on cell 0 shows 101 and hides 102.
					if (Settings[i].GetSetting().ValueIntNoScaleNativeUnit >= 10)
					{
						Builder.ShowGroup((i + 1) * 100 + 1);
						Builder.HideGroup((i + 1) * 100 + 2);
					}
					else
					{
						Builder.HideGroup((i + 1) * 100 + 1);
						Builder.ShowGroup((i + 1) * 100 + 2);
					}
				}
				else
				{
					Builder.HideGroup((i + 1) * 100);
					Builder.HideGroup((i + 1) * 100 + 1);
					Builder.HideGroup((i + 1) * 100 + 2);
				}
			}
			Builder.HideGroup(10000);
			// Group 10000 shows only for Setting2 values 100 to 199.
			if (Setting2.GetSetting().ValueIntNoScaleNativeUnit >= 100 && Setting2.GetSetting().ValueIntNoScaleNativeUnit < 200)
			{
				Builder.ShowGroup(10000);
			}
			Builder.Relayout();
		}
	}

	private sealed class ControlPanelBuilder
	{
		public DataPanel Page;

		public SettingsForm2 Form;

		/// <summary>
		/// Builds the crankshaft sensor panel, using 800 for every control and group. The four
		/// missing-tooth inputs are split into two groups of two. OnSettingChanged is subscribed to
		/// LoadingCompleted and then run once right away.
		/// </summary>
		internal void OnBuildControlPanel(object sender, EventArgs e)
		{
			RefreshHandler context = new RefreshHandler();
			context.Owner = this;
			context.Mask = new SettingsLayout(Page);
			context.Mask.AddGroup("CrankShaft_Sensors_GroupBox", 800, value: false, reverse: false);
			EcuSettingInput input1 = new EcuSettingInput();
			input1.Bind(Form.SettingsHandler["CRANKSHAFT_SENSOR_HW_VERSION"]);
			context.Mask.CreateOneLineControl(input1, "CRANKSHAFT_SENSOR_HW_VERSION", StringLookup.GetString(-766395673), 800);
			EcuSettingInput input2 = new EcuSettingInput();
			input2.Bind(Form.SettingsHandler["CRANKSHAFT_CHART_HEIGHT"]);
			context.Mask.CreateOneLineControl(input2, "CRANKSHAFT_CHART_HEIGHT", "PROPERTY_CRANKSHAFT_CHART_HEIGHT_DESC", 800);
			context.Mask.AddGroup("CrankCam_MissingToothList_Val0", 800, value: false, reverse: false);
			EcuSettingInput input3 = new EcuSettingInput();
			input3.Bind(Form.SettingsHandler["CrankCam_MissingToothList_Val0"]);
			context.Mask.CreateOneLineControl(input3, "CrankCam_MissingToothList_Val0", string.Empty, 800);
			EcuSettingInput input4 = new EcuSettingInput();
			input4.Bind(Form.SettingsHandler["CrankCam_MissingToothList_Val1"]);
			context.Mask.CreateOneLineControl(input4, "CrankCam_MissingToothList_Val1", string.Empty, 800);
			context.Mask.AddGroup(StringLookup.GetString(-766395586), 800, value: false, reverse: false);
			EcuSettingInput input5 = new EcuSettingInput();
			input5.Bind(Form.SettingsHandler["CrankCam_MissingToothList_Val2"]);
			context.Mask.CreateOneLineControl(input5, "CrankCam_MissingToothList_Val0", string.Empty, 800);
			EcuSettingInput input6 = new EcuSettingInput();
			input6.Bind(Form.SettingsHandler["CrankCam_MissingToothList_Val3"]);
			context.Mask.CreateOneLineControl(input6, "CrankCam_MissingToothList_Val1", string.Empty, 800);
			EventHandler handler = context.OnSettingChanged;
			Form.SettingsHandler.LoadingCompleted += handler;
			handler(Form, EventArgs.Empty);
		}
	}

	/// <summary>
	/// LayoutKind.Auto lets the runtime order the fields, so this struct cannot be marshaled to
	/// native code.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	private struct StateBlock
	{
		public int Value;
	}

	private sealed class SettingsSnapshot
	{
		public string First;

		public string Second;
	}

	/// <summary>
	/// Pack = 1 removes padding, so the marshaled header is 1 + 4 + 4 + 8 = 17 bytes, and Data
	/// always takes 8 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	private struct NativePacketHeader
	{
		public byte Flag;

		public uint Crc;

		public uint Length;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public byte[] Data;
	}

	private sealed class ChannelContext2
	{
		public int Count;

		public LayoutContext3 Source;
	}

	public delegate void CommandCallback(StatusMessage message);

	private sealed class ConfigHolder
	{
		public SettingsLayout Builder;

		public InfoNodeState Config;
	}
}
