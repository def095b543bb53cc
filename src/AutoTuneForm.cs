/*
 * Runs a two-stage knock calibration dialog, driven by a six-state step counter and a WinForms
 * timer that ticks every 100 ms unless a tick sets a longer wait. Clicking Start begins a sweep in
 * which OnTimerTick first retards and then advances a timing offset, sent through
 * settingsForm.QueueCommand, until the knock channel passes the chosen threshold, collecting
 * index-aligned x, y and timing samples; FinishSweep then fixes min/max ranges, plots them and
 * asks whether to hold the maximum timing. The next click writes those ranges and a six-point
 * breakpoint table into the settings and starts the hysteresis stage, where the timer alternates a
 * stepped timing value with a zero setpoint and records sweep-channel values into hystPoints and
 * hystTiming. The final click writes those lists into a dynamic table and closes the form. The
 * settings and realtime handlers must be supplied through the setters; while realtime data is null
 * the timer does nothing.
 */
using FenleLin;
using FenleLin.ECUCom;
using static FenleLin.ECUCom.ECUSetting;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

/// <summary>
/// Calibration dialog with no controller link of its own: every timing setpoint goes through the
/// SettingsForm2 passed in, whose QueueCommand carries it.
/// </summary>
public sealed class AutoTuneForm : FenleLin.Dialogs.FenleLinDialogBase
{
    /// <summary>
    /// UpdateStatus is called last so the label and button already show the step 0 text when the
    /// form appears.
    /// </summary>
    public AutoTuneForm(SettingsForm2 settingsForm, int mode)
    {
        this.settingsForm = settingsForm;
        this.InitializeComponent();
        // Index 0 maps to a threshold of 1.0 in ReadThreshold; the designer leaves the list with
        // no selection.
        this.thresholdCombo.SelectedIndex = 0;
        // Mode 1 and any other mode pick different channel and setting names and a different
        // setpoint command id. The table setting names, the sweep channel and the mode setting
        // are the same in both modes.
        if (mode == 1)
        {
            this.xChannel = "RPM";
            this.yChannel = "Knock[1]";
            this.knockChannel = "Knock[2]";
            this.sweepChannel = "Knock[k1]";
            this.xMinSetting = "Knock[k2]";
            this.xMaxSetting = "Knock[ki1]";
            this.yMinSetting = "Knock[ki2]";
            this.yMaxSetting = "Knock[rpmi1]";
            this.xTableSetting = "Knock[rpmi2]";
            this.yTableSetting = "Cylinder";
            this.modeSetting = "SetClamp[ki1]";
            this.setpointId = 5109;
        }
        else
        {
            this.xChannel = "RPM";
            this.yChannel = "Hyst[1]";
            this.knockChannel = "Hyst[2]";
            this.sweepChannel = "Knock[k1]";
            this.xMinSetting = "LA[la1]";
            this.xMaxSetting = "LA[la2]";
            this.yMinSetting = "LA[rpmla1]";
            this.yMaxSetting = "LA[rpmla2]";
            this.xTableSetting = "Knock[rpmi2]";
            this.yTableSetting = "Cylinder";
            this.modeSetting = "SetClamp[ki1]";
            this.setpointId = 5110;
        }
        this.UpdateStatus();
    }

    public ECURealtimeDataHandler GetRealtimeData()
    {
        return this.realtimeData;
    }

    /// <summary>
    /// Read on every timer tick; until it is set, OnTimerTick returns without updating labels or
    /// sending commands.
    /// </summary>
    public void SetRealtimeData(ECURealtimeDataHandler realtimeData)
    {
        this.realtimeData = realtimeData;
    }

    public ECUSettingsHandler GetSettings()
    {
        return this.settings;
    }

    /// <summary>
    /// Indexed by name in OnActionClick without a null check, so it has to be set before the click
    /// at step 2.
    /// </summary>
    public void SetSettings(ECUSettingsHandler settings)
    {
        this.settings = settings;
    }

    /// <summary>
    /// Maps the current step to status text, colour and button caption, so it has to run after
    /// every change to step; a step outside 0–5 empties the label but keeps the last colour and
    /// caption.
    /// </summary>
    private void UpdateStatus()
    {
        string text = string.Empty;
        if (this.step == 0)
        {
            text = "Current Knock: 0.0" + Environment.NewLine + "Set knock threshold here:";
            this.statusLabel.ForeColor = Color.White;
            this.actionButton.Text = "Start";
        }
        else if (this.step == 1)
        {
            this.statusLabel.ForeColor = Color.DarkGreen;
            text = "Ignition is being retarded until knock reaches 0.1" + Environment.NewLine + "(This test may take some time)";
            this.actionButton.Text = "Stop";
        }
        else if (this.step == 2)
        {
            this.statusLabel.ForeColor = Color.White;
            text = "Knock threshold has been adjusted." + Environment.NewLine + "Knock levels will be clamped to 0.0 until knock reaches this threshold";
            this.actionButton.Text = "Next";
        }
        else if (this.step == 3)
        {
            text = "Sensors not overlapping enough," + Environment.NewLine + "try again?";
            this.statusLabel.ForeColor = Color.Red;
            this.actionButton.Text = "Next";
        }
        else if (this.step == 4)
        {
            this.statusLabel.ForeColor = Color.DarkGreen;
            text = "Ignition is being advanced until knock reaches target";
            this.actionButton.Text = "Stop";
        }
        else if (this.step == 5)
        {
            this.statusLabel.ForeColor = Color.White;
            text = "Test completed! Select multiplier and closed ignition channel.";
            this.actionButton.Text = "Done...";
        }
        this.statusLabel.Text = text;
    }

    /// <summary>
    /// Each click does the work of the current step, moves step on and refreshes the status; the
    /// long-running parts happen in OnTimerTick, steered by the flags set here.
    /// </summary>
    private void OnActionClick(object sender, EventArgs e)
    {
        if (this.step == 0)
        {
            // Clearing the three lists together keeps them index-aligned, which FinishSweep and
            // the breakpoint loop rely on.
            this.xSamples.Clear();
            this.ySamples.Clear();
            this.timingSamples.Clear();
            this.stopRequested = false;
            this.sweeping = false;
            this.sweepDone = false;
            this.timingOffset = 0.0;
            // The negative sign makes the sweep start by retarding; OnTimerTick flips it once the
            // first limit is hit.
            this.timingStep = -0.3;
            this.maxTiming = 0.0;
            this.thresholdCombo.Enabled = false;
            // The threshold is read while the combo is disabled and before sweeping is set, so it
            // cannot change mid-sweep.
            this.ReadThreshold();
            this.sweeping = true;
            this.step = 1;
            this.UpdateStatus();
            return;
        }
        if (this.step == 1)
        {
            // sweeping stays true here; the next tick sends a zero setpoint, records one last
            // sample and only then clears sweeping.
            this.stopRequested = true;
            this.step = 0;
            this.UpdateStatus();
            this.thresholdCombo.Enabled = true;
            return;
        }
        // Step 3 performs the same write as step 2, even though its status text reports ranges
        // that are too narrow.
        if (this.step == 2 || this.step == 3)
        {
            this.GetSettings()[this.xMinSetting].ValueDouble = this.xMin;
            this.GetSettings()[this.xMinSetting].SendLoadedEvent();
            this.GetSettings()[this.yMinSetting].ValueDouble = this.yMin;
            this.GetSettings()[this.yMinSetting].SendLoadedEvent();
            this.GetSettings()[this.xMaxSetting].ValueDouble = this.xMax;
            this.GetSettings()[this.xMaxSetting].SendLoadedEvent();
            this.GetSettings()[this.yMaxSetting].ValueDouble = this.yMax;
            this.GetSettings()[this.yMaxSetting].SendLoadedEvent();
            // Breakpoints 1 to 4 take the first sample whose mapped x reaches 20, 40, 60 and 80;
            // if no sample reaches a target, that entry keeps its previous value.
            for (int i = 1; i < 5; i++)
            {
                double loadTarget;
                if (i == 1)
                {
                    loadTarget = 20.0;
                }
                else if (i == 2)
                {
                    loadTarget = 40.0;
                }
                else if (i == 3)
                {
                    loadTarget = 60.0;
                }
                else
                {
                    loadTarget = 80.0;
                }
                for (int j = 0; j < this.ySamples.Count; j++)
                {
                    // MapRange is called with xMin paired to 0 and xMax to 100, the scale the load
                    // targets are compared on; y is mapped with yMin and yMax in the same way.
                    double mappedX = GraphicsHelpers.MapRange(this.xSamples[j], this.xMin, 0.0, this.xMax, 100.0);
                    double mappedY = GraphicsHelpers.MapRange(this.ySamples[j], this.yMin, 0.0, this.yMax, 100.0);
                    if (mappedX >= loadTarget)
                    {
                        // Samples are searched from the retard end toward the advance end, so for
                        // target 40 the first sample mapping to 40 or more wins, even when a later
                        // one lies closer to 40.
                        this.GetSettings()[this.xTableSetting].GetList()[i] = mappedX;
                        this.GetSettings()[this.yTableSetting].GetList()[i] = mappedY;
                        break;
                    }
                }
            }
            // Entries 0 and 5 pin the ends of the six-point table: x at 0 and 100, and y at the
            // mapped yMin and yMax.
            this.GetSettings()[this.xTableSetting].GetList()[0] = 0.0;
            this.GetSettings()[this.yTableSetting].GetList()[0] = GraphicsHelpers.MapRange(this.yMin, this.yMin, 0.0, this.yMax, 100.0);
            this.GetSettings()[this.xTableSetting].GetList()[5] = 100.0;
            this.GetSettings()[this.yTableSetting].GetList()[5] = GraphicsHelpers.MapRange(this.yMax, this.yMin, 0.0, this.yMax, 100.0);
            // The mode setting and both tables are sent only after all six entries are filled, so
            // each loaded event carries a complete table.
            this.GetSettings()[this.modeSetting].ValueIntNoScaleNativeUnit = 3;
            this.GetSettings()[this.modeSetting].SendLoadedEvent();
            this.GetSettings()[this.xTableSetting].SendLoadedEvent();
            this.GetSettings()[this.yTableSetting].SendLoadedEvent();
            // Waits three seconds inside the click handler after the writes are queued, before the
            // hysteresis stage begins.
            Thread.Sleep(3000);
            this.step = 4;
            this.UpdateStatus();
            // From here OnTimerTick runs the hysteresis stage and takes its starting point on the
            // first tick at which hystPoints is empty.
            this.advancing = true;
            return;
        }
        if (this.step == 4)
        {
            // Clearing advancing first keeps the timer from sending another stepped value before
            // the zero setpoint goes out.
            this.advancing = false;
            this.ResetSetpoint();
            this.step = 0;
            this.UpdateStatus();
            return;
        }
        if (this.step == 5)
        {
            // The 30-point cap is checked before any table change, so a rejection leaves the
            // dynamic table untouched and step at 5.
            if (this.hystPoints.Count > 30)
            {
                MessageBoxHelper.ShowMessage("Error: More than 30 table points might lead to communication issues.! Select another hysteresis or decrease hystmax.", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, "", "", "", null, null, null);
                return;
            }
            // Shapes the table as one column with hystPoints.Count rows: the Y axis takes the
            // recorded sweep values as breakpoints and the data brick takes the matching timings.
            TableSetting dynamicTable = this.GetSettings()["KnockId.Table"].DynamicTable;
            dynamicTable.DataBrickHelper.SetNewWidth(1);
            dynamicTable.DataBrickHelperY.SetNewWidth(this.hystPoints.Count);
            dynamicTable.DataBrickHelperZ.SetNewWidth(1);
            dynamicTable.DataBrickHelperY.SetMin(208.0);
            dynamicTable.DataBrickHelperZ.SetMin(61.0);
            dynamicTable.DataBrickHelperY.SetAligment(this.hystPoints);
            // hystPoints and hystTiming are always filled together, so their counts match and row
            // k pairs with breakpoint k.
            double[,] array = new double[this.hystTiming.Count, 1];
            for (int k = 0; k < this.hystTiming.Count; k++)
            {
                array[k, 0] = this.hystTiming[k];
            }
            dynamicTable.DynamicTables[0].SetDataBrickAlign(array);
            // If the refit fails, a message is shown and the flags below are not written, so the
            // form stays open for another attempt.
            if (!this.GetSettings().DynamicMemoryHandler.RefitTableAfterResize(dynamicTable))
            {
                MessageBoxHelper.ShowMessage("Error: Tried to write advancing hysteresis, but failed! Try again.", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, "", "", "", null, null, null);
                return;
            }
            dynamicTable.RefitTable();
            // These three flags are written only after a successful refit, and then the form
            // closes.
            this.GetSettings()["Setting[58]"].ValueIntNoScaleNativeUnit = 1;
            this.GetSettings()["Setting[58]"].SendLoadedEvent();
            this.GetSettings()["FactorHyst.KnockID.Active"].ValueIntNoScaleNativeUnit = 1;
            this.GetSettings()["FactorHyst.KnockID.Active"].SendLoadedEvent();
            this.GetSettings()["KnockId.DataSource"].ValueIntNoScaleNativeUnit = 2;
            this.GetSettings()["KnockId.DataSource"].SendLoadedEvent();
            base.Close();
        }
    }

    /// <summary>
    /// Called from OnTimerTick when the advance half of the sweep ends; it derives the ranges,
    /// plots the samples, picks step 2 or 3 and asks whether to hold maxTiming.
    /// </summary>
    private void FinishSweep()
    {
        // The retard half inserts at index 0 and the advance half appends, so the first sample is
        // the most retarded reading and the last is the one taken when the advance half stopped;
        // the lists are not empty, because the tick that sets sweepDone appends a sample before
        // calling this method.
        this.xMin = this.xSamples.First<double>();
        this.xMax = this.xSamples.Last<double>();
        this.yMin = this.ySamples.First<double>();
        this.yMax = this.ySamples.Last<double>();
        // The last sample always equals xMax, so a match is found, but an earlier sample with the
        // same x wins.
        for (int i = 0; i < this.ySamples.Count; i++)
        {
            if (this.xMax == this.xSamples[i])
            {
                this.maxTiming = this.timingSamples[i];
                break;
            }
        }
        this.knockChart.Series[0].Points.Clear();
        this.knockChart.Series[1].Points.Clear();
        // Series 0 becomes a straight line from xMin at 0 to xMax at 100; series 1 plots each
        // sample's mapped x against its raw y.
        this.knockChart.Series[0].Points.AddXY(0.0, this.xMin);
        this.knockChart.Series[0].Points.AddXY(100.0, this.xMax);
        for (int j = 0; j < this.ySamples.Count; j++)
        {
            double x = GraphicsHelpers.MapRange(this.xSamples[j], this.xMin, 0.0, this.xMax, 100.0);
            double y = this.ySamples[j];
            this.knockChart.Series[1].Points.AddXY(x, y);
        }
        // A spread under 0.4 on either channel selects step 3; for example, xMin 1.2 and xMax 1.5
        // differ by 0.3, so the beep plays.
        if (0.4 > Math.Abs(this.xMin - this.xMax) || 0.4 > Math.Abs(this.yMin - this.yMax))
        {
            this.step = 3;
            SystemSounds.Beep.Play();
        }
        else
        {
            this.step = 2;
        }
        // While the Yes/No box is open, each timer tick sees this flag and keeps sending maxTiming
        // as the setpoint at 300 ms intervals.
        this.confirmPending = true;
        DialogResult dialogResult = MessageBoxHelper.ShowMessage("Advance MAX_TIMING ignition by " + Environment.NewLine + "deg?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, "", "", "", null, null, null);
        this.confirmPending = false;
        // No drops back to step 0; Yes keeps step 2 or 3, so the next click writes the tables.
        if (dialogResult == DialogResult.No)
        {
            MessageBoxHelper.ShowMessage("Aborted, no ignition advance performed.." + Environment.NewLine + "Knockmodel will still have a higher threshold level," + Environment.NewLine + Environment.NewLine + "but knock levels will not be cleared until this level has been reached.", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, "", "", "", null, null, null);
            this.step = 0;
        }
        this.thresholdCombo.Enabled = true;
        this.UpdateStatus();
    }

    /// <summary>
    /// Plots hystTiming against hystPoints in list order and enters step 5; points from the
    /// negative pass sit in front of the starting point, the latest first.
    /// </summary>
    private void ShowAdvanceResult()
    {
        this.timingChart.Series[0].Points.Clear();
        for (int i = 0; i < this.hystPoints.Count; i++)
        {
            double x = this.hystPoints[i];
            double y = this.hystTiming[i];
            this.timingChart.Series[0].Points.AddXY(x, y);
        }
        this.thresholdCombo.Enabled = true;
        this.step = 5;
        this.UpdateStatus();
    }

    /// <summary>
    /// Maps the combo index to the value its item shows; any other index keeps the current
    /// threshold, which starts at 1.0.
    /// </summary>
    private void ReadThreshold()
    {
        if (this.thresholdCombo.SelectedIndex == 0)
        {
            this.knockThreshold = 1.0;
            return;
        }
        if (this.thresholdCombo.SelectedIndex == 1)
        {
            this.knockThreshold = 1.5;
            return;
        }
        if (this.thresholdCombo.SelectedIndex == 2)
        {
            this.knockThreshold = 2.0;
            return;
        }
        if (this.thresholdCombo.SelectedIndex == 3)
        {
            this.knockThreshold = 3.0;
            return;
        }
        if (this.thresholdCombo.SelectedIndex == 4)
        {
            this.knockThreshold = 4.0;
        }
    }

    /// <summary>
    /// Runs on every tick regardless of step and serves three separate jobs chosen by flags: the
    /// knock sweep (sweeping), holding maxTiming while the confirm box is open (confirmPending) and
    /// the hysteresis stage (advancing).
    /// </summary>
    private void OnTimerTick(object sender, EventArgs e)
    {
        // Resetting to 100 ms each tick means a longer interval set below (3000, 300 or 1500)
        // lasts for one wait only.
        this.timer.Interval = 100;
        if (this.GetRealtimeData() != null)
        {
            string text = string.Empty;
            text = text + this.GetRealtimeData()[this.xChannel].GetFullLabel() + ": " + this.GetRealtimeData()[this.xChannel].ToString() + Environment.NewLine;
            text = text + this.GetRealtimeData()[this.yChannel].GetFullLabel() + ": " + this.GetRealtimeData()[this.yChannel].ToString() + Environment.NewLine;
            text = text + this.GetRealtimeData()[this.knockChannel].GetFullLabel() + ": " + this.GetRealtimeData()[this.knockChannel].ToString();
            this.liveLabel.Text = text;
            if (this.sweeping)
            {
                // The offset moves by timingStep each tick and is clamped to ±100.
                this.timingOffset += this.timingStep;
                this.timingOffset = Math.Min(this.timingOffset, 100.0);
                this.timingOffset = Math.Max(this.timingOffset, -100.0);
                // maxTiming grows only during the advance half, because retard offsets stay at or
                // below its starting value of 0.
                this.maxTiming = Math.Max(this.maxTiming, this.timingOffset);
                // Either limit ends a half: in the retard half it flips timingStep positive, sets
                // the offset back to 0 and waits 3 s before the next tick; in the advance half it
                // marks the sweep done.
                if (Math.Abs(this.timingOffset) >= 100.0 || Math.Abs(this.GetRealtimeData()[this.knockChannel].GetDisplayValue()) > this.knockThreshold)
                {
                    if (this.timingStep > 0.0)
                    {
                        this.sweeping = false;
                        this.sweepDone = true;
                        this.timingOffset = 0.0;
                    }
                    else
                    {
                        this.timer.Interval = 3000;
                        this.timingStep = 0.0 - this.timingStep;
                        this.timingOffset = 0.0;
                    }
                }
                if (this.stopRequested)
                {
                    this.timingOffset = 0.0;
                }
                // Sent in tenths and truncated toward zero, so an offset of -0.9 becomes -9; the
                // local copy fixes the value this tick's lambda sends.
                int setpointTenths = (int)(this.timingOffset * 10.0);
                AppUtilities.InvokeOnUiThread(this.settingsForm, new MethodInvoker(() =>
                {
                    this.settingsForm.QueueCommand(default(ControllerId), this.setpointId, setpointTenths, null);
                }));
                // On the turnaround tick timingStep is already positive, so that tick's sample is
                // appended with offset 0.
                if (this.timingStep > 0.0)
                {
                    this.xSamples.Add(this.GetRealtimeData()[this.xChannel].GetScaledRawValue());
                    this.ySamples.Add(this.GetRealtimeData()[this.yChannel].GetScaledRawValue());
                    // The final sample stores maxTiming rather than the reset offset of 0.
                    this.timingSamples.Add(this.sweepDone ? this.maxTiming : this.timingOffset);
                }
                else
                {
                    this.xSamples.Insert(0, this.GetRealtimeData()[this.xChannel].GetScaledRawValue());
                    this.ySamples.Insert(0, this.GetRealtimeData()[this.yChannel].GetScaledRawValue());
                    this.timingSamples.Insert(0, this.timingOffset);
                }
                // Clearing sweeping only after the zero setpoint and the last sample are handled
                // means a stopped sweep ends without FinishSweep.
                if (this.stopRequested)
                {
                    this.sweeping = false;
                }
                if (this.sweepDone)
                {
                    this.FinishSweep();
                }
            }
            if (this.confirmPending)
            {
                AppUtilities.InvokeOnUiThread(this.settingsForm, delegate
                {
                    this.settingsForm.QueueCommand(default(ControllerId), this.setpointId, (int)(this.maxTiming * 10.0), null);
                });
                this.timer.Interval = 300;
            }
            if (this.advancing)
            {
                // The first advancing tick with an empty list records the starting sweep value,
                // with timing 0, as the reference point.
                if (this.hystPoints.Count == 0)
                {
                    this.sweepStart = this.GetRealtimeData()[this.sweepChannel].GetDisplayValue();
                    this.lastSweepValue = this.sweepStart;
                    this.hystPoints.Add(this.sweepStart);
                    this.hystTiming.Add(0.0);
                }
                // Each test has two phases: one tick sends advanceTiming, then the waiting ticks
                // hold the setpoint at 0 until the sweep channel settles.
                if (this.waitingForSettle)
                {
                    AppUtilities.InvokeOnUiThread(this.settingsForm, new MethodInvoker(this.ResetSetpoint));
                    // The response is judged once, on the first waiting tick, 1.5 s after the test
                    // value was sent.
                    if (this.settleTicks == 0)
                    {
                        double sweepValue = this.GetRealtimeData()[this.sweepChannel].GetDisplayValue();
                        this.lastKnock = this.GetRealtimeData()[this.knockChannel].GetDisplayValue();
                        if (Math.Abs(sweepValue - this.lastSweepValue) >= 1.0)
                        {
                            // A move seen with the coarse step undoes that step and switches to a
                            // step of 1, so the crossing is found again in finer steps; for
                            // example, -8 with direction -1 goes back to -4.
                            if (this.advanceStep > 1.0)
                            {
                                this.advanceTiming -= this.advanceStep * this.advanceDirection;
                                this.advanceStep = 1.0;
                            }
                            else
                            {
                                // Negative-pass points are inserted at the front and positive-pass
                                // points appended, so the negative pass sits before the start
                                // point and the positive pass after it.
                                if (this.advanceDirection > 0.0)
                                {
                                    this.hystPoints.Add(sweepValue);
                                    this.hystTiming.Add(this.advanceTiming);
                                }
                                else
                                {
                                    this.hystPoints.Insert(0, sweepValue);
                                    this.hystTiming.Insert(0, this.advanceTiming);
                                }
                                this.lastSweepValue = sweepValue;
                            }
                        }
                    }
                    // The wait ends when the sweep channel is back within 1 of sweepStart, or on
                    // timeout: settleTicks increments only when that check fails, and the tick
                    // that finds it at 21 ends the wait.
                    if (1.0 >= Math.Abs(this.GetRealtimeData()[this.sweepChannel].GetDisplayValue() - this.sweepStart) || this.settleTicks++ > 20)
                    {
                        this.waitingForSettle = false;
                        // A pass ends when the recorded sweep value is 99 or more or 1 or less, or
                        // when the knock read on the judging tick exceeds the threshold; the
                        // negative pass then restarts from 0 in the positive direction with the
                        // coarse step, and the positive pass ends the stage.
                        if (this.lastSweepValue >= 99.0 || 1.0 >= this.lastSweepValue || Math.Abs(this.lastKnock) > this.knockThreshold)
                        {
                            if (this.advanceDirection > 0.0)
                            {
                                this.advancing = false;
                                this.advanceDone = true;
                            }
                            else
                            {
                                this.advanceStep = 4.0;
                                this.advanceDirection = 0.0 - this.advanceDirection;
                                this.lastSweepValue = this.sweepStart;
                                this.advanceTiming = 0.0;
                            }
                        }
                    }
                }
                else
                {
                    // advanceTiming builds up across tests: with step 4 and direction -1 it goes
                    // -4, then -8, sent as -40 and -80.
                    this.advanceTiming += this.advanceStep * this.advanceDirection;
                    AppUtilities.InvokeOnUiThread(this.settingsForm, new MethodInvoker(() =>
                    {
                        this.settingsForm.QueueCommand(default(ControllerId), this.setpointId, (int)(this.advanceTiming * 10.0), null);
                    }));
                    this.timer.Interval = 1500;
                    this.settleTicks = 0;
                    this.waitingForSettle = true;
                }
                // advancing is already false when this is set, so no further tests run after
                // ShowAdvanceResult.
                if (this.advanceDone)
                {
                    this.ShowAdvanceResult();
                    this.advanceDone = false;
                }
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The timer is enabled here, so ticks start with the form; knockChart series 0 and 1 and
    /// timingChart series 0 are the series that FinishSweep and ShowAdvanceResult refill, and the
    /// combo items follow ReadThreshold's index order.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new Container();
        ChartArea knockArea = new ChartArea();
        Legend knockLegend = new Legend();
        Series knockSeries = new Series();
        DataPoint knockPoint = new DataPoint(0.0, 0.0);
        Series modelSeries = new Series();
        DataPoint modelPoint = new DataPoint(0.0, 0.0);
        ChartArea timingArea = new ChartArea();
        Series timingSeries = new Series();
        DataPoint timingPoint = new DataPoint(0.0, 0.0);
        this.knockChart = new Chart();
        this.liveLabel = new Label();
        this.panel = new Panel();
        this.thresholdLabel = new Label();
        this.thresholdCombo = new ComboBox();
        this.actionButton = new CaltaVex.DialogButton();
        this.statusLabel = new Label();
        this.timer = new System.Windows.Forms.Timer(this.components);
        this.timingChart = new Chart();
        ((ISupportInitialize)this.knockChart).BeginInit();
        this.panel.SuspendLayout();
        ((ISupportInitialize)this.timingChart).BeginInit();
        base.SuspendLayout();
        knockArea.AxisX.Maximum = 100.0;
        knockArea.AxisX.Minimum = 0.0;
        knockArea.AxisX.Title = "Engine Load %";
        knockArea.AxisX.TitleFont = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
        knockArea.AxisY.Maximum = 5.0;
        knockArea.AxisY.Minimum = 0.0;
        knockArea.AxisY.Title = "Knock (0.0-5.0)";
        knockArea.AxisY.TitleFont = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
        knockArea.Name = "ChartArea1";
        this.knockChart.ChartAreas.Add(knockArea);
        knockLegend.BackColor = Color.White;
        knockLegend.BorderColor = Color.Silver;
        knockLegend.DockedToChartArea = "ChartArea1";
        knockLegend.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
        knockLegend.IsTextAutoFit = false;
        knockLegend.LegendStyle = LegendStyle.Column;
        knockLegend.Name = "Legend1";
        this.knockChart.Legends.Add(knockLegend);
        this.knockChart.Location = new Point(18, 217);
        this.knockChart.Name = "chart1";
        this.knockChart.Palette = ChartColorPalette.Fire;
        knockSeries.BorderWidth = 2;
        knockSeries.ChartArea = "ChartArea1";
        knockSeries.ChartType = SeriesChartType.Line;
        knockSeries.Legend = "Legend1";
        knockSeries.LegendText = "Knock Levels";
        knockSeries.LegendToolTip = "" + Environment.NewLine + "";
        knockSeries.Name = "Series1";
        knockSeries.Points.Add(knockPoint);
        modelSeries.BorderWidth = 2;
        modelSeries.ChartArea = "ChartArea1";
        modelSeries.ChartType = SeriesChartType.Line;
        modelSeries.Legend = "Legend1";
        modelSeries.LegendText = "Knockmodel";
        modelSeries.LegendToolTip = "" + Environment.NewLine + "";
        modelSeries.Name = "Series2";
        modelSeries.Points.Add(modelPoint);
        this.knockChart.Series.Add(knockSeries);
        this.knockChart.Series.Add(modelSeries);
        this.knockChart.Size = new Size(526, 189);
        this.knockChart.TabIndex = 0;
        this.knockChart.Text = "chart1";
        this.liveLabel.Location = new Point(3, 107);
        this.liveLabel.Name = "label2";
        this.liveLabel.Size = new Size(255, 57);
        this.liveLabel.TabIndex = 1;
        this.liveLabel.Text = "Rpm: 1000" + Environment.NewLine +
            "Throttle: 50" + Environment.NewLine +
            "Knock: 0.0";
        this.panel.BorderStyle = BorderStyle.Fixed3D;
        this.panel.Controls.Add(this.thresholdLabel);
        this.panel.Controls.Add(this.thresholdCombo);
        this.panel.Controls.Add(this.actionButton);
        this.panel.Controls.Add(this.liveLabel);
        this.panel.Controls.Add(this.statusLabel);
        this.panel.Location = new Point(18, 20);
        this.panel.Name = "panel1";
        this.panel.Size = new Size(526, 191);
        this.panel.TabIndex = 2;
        this.thresholdLabel.AutoSize = true;
        this.thresholdLabel.Location = new Point(3, 164);
        this.thresholdLabel.Name = "label3";
        this.thresholdLabel.Size = new Size(80, 17);
        this.thresholdLabel.TabIndex = 3;
        this.thresholdLabel.Text = "Alt. Timing";
        this.thresholdCombo.DropDownStyle = ComboBoxStyle.DropDownList;
        this.thresholdCombo.FormattingEnabled = true;
        this.thresholdCombo.Items.AddRange(new object[]
        {
            "1.0",
            "1.5",
            "2.0",
            "3.0",
            "4.0"
        });
        this.thresholdCombo.Location = new Point(91, 161);
        this.thresholdCombo.Name = "comboBox1";
        this.thresholdCombo.Size = new Size(79, 25);
        this.thresholdCombo.TabIndex = 2;
        this.actionButton.Location = new Point(3, 79);
        this.actionButton.Name = "checkBox1";
        this.actionButton.Size = new Size(201, 25);
        this.actionButton.TabIndex = 1;
        this.actionButton.Text = "Check to test";
        this.actionButton.UseVisualStyleBackColor = true;
        this.actionButton.Click += this.OnActionClick;
        this.statusLabel.Location = new Point(6, 9);
        this.statusLabel.Name = "label1";
        this.statusLabel.Size = new Size(513, 61);
        this.statusLabel.TabIndex = 0;
        this.statusLabel.Text = "label1";
        this.timer.Enabled = true;
        this.timer.Tick += this.OnTimerTick;
        timingArea.AxisX.Maximum = 100.0;
        timingArea.AxisX.Minimum = 0.0;
        timingArea.AxisX.Title = "Engine Load %";
        timingArea.AxisX.TitleFont = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
        timingArea.AxisY.Interval = 25.0;
        timingArea.AxisY.LabelStyle.Interval = 25.0;
        timingArea.AxisY.Title = "Timing in degrees";
        timingArea.AxisY.TitleFont = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
        timingArea.Name = "ChartArea1";
        this.timingChart.ChartAreas.Add(timingArea);
        this.timingChart.Location = new Point(18, 412);
        this.timingChart.Name = "chart2";
        this.timingChart.Palette = ChartColorPalette.Fire;
        timingSeries.BorderWidth = 2;
        timingSeries.ChartArea = "ChartArea1";
        timingSeries.ChartType = SeriesChartType.Line;
        timingSeries.Color = Color.FromArgb(192, 0, 192);
        timingSeries.IsVisibleInLegend = false;
        timingSeries.LegendText = "Knock Levels";
        timingSeries.LegendToolTip = "" + Environment.NewLine + "";
        timingSeries.Name = "Series1";
        timingSeries.Points.Add(timingPoint);
        this.timingChart.Series.Add(timingSeries);
        this.timingChart.Size = new Size(526, 189);
        this.timingChart.TabIndex = 3;
        this.timingChart.Text = "chart2";
        base.AutoScaleDimensions = new SizeF(7f, 17f);
        base.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(562, 620);
        base.Controls.Add(this.timingChart);
        base.Controls.Add(this.panel);
        base.Controls.Add(this.knockChart);
        this.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
        base.Name = "frmKnockAnalysisV3";
        this.Text = "Knock Analysis";
        ((ISupportInitialize)this.knockChart).EndInit();
        this.panel.ResumeLayout(false);
        this.panel.PerformLayout();
        ((ISupportInitialize)this.timingChart).EndInit();
        base.ResumeLayout(false);
    }

    /// <summary>
    /// Queues a zero setpoint on the active command id, both to stop a test and between hysteresis
    /// tests.
    /// </summary>
    private void ResetSetpoint()
    {
        this.settingsForm.QueueCommand(default(ControllerId), this.setpointId, 0, null);
    }

    private ECURealtimeDataHandler realtimeData;

    private ECUSettingsHandler settings;

    private SettingsForm2 settingsForm;

    private string xChannel;

    private string yChannel;

    private string knockChannel;

    private string sweepChannel;

    private string xMinSetting;

    private string xMaxSetting;

    private string yMinSetting;

    private string yMaxSetting;

    private string xTableSetting;

    private string yTableSetting;

    private string modeSetting;

    /// <summary>
    /// Command id that carries every setpoint, in tenths, through QueueCommand.
    /// </summary>
    private ushort setpointId;

    /// <summary>
    /// Dialog state 0–5: idle, sweeping, ranges wide enough, ranges too narrow, hysteresis running,
    /// finished.
    /// </summary>
    private int step;

    /// <summary>
    /// The x, y and timing lists stay index-aligned: retard readings go in at index 0, advance
    /// readings are appended.
    /// </summary>
    private List<double> xSamples = new List<double>();

    private List<double> ySamples = new List<double>();

    private List<double> timingSamples = new List<double>();

    private double xMin;

    private double xMax;

    private double yMin;

    private double yMax;

    private bool stopRequested;

    private bool sweeping;

    private bool sweepDone;

    private double timingOffset;

    /// <summary>
    /// The sign selects the sweep half, negative to retard and positive to advance; it is reset to
    /// -0.3 on each start.
    /// </summary>
    private double timingStep = -0.3;

    private double maxTiming;

    private double knockThreshold = 1.0;

    /// <summary>
    /// True only while FinishSweep's Yes/No box is open.
    /// </summary>
    private bool confirmPending;

    private bool advancing;

    private bool advanceDone;

    private bool waitingForSettle;

    /// <summary>
    /// Counts waiting ticks toward the 21-tick timeout.
    /// </summary>
    private int settleTicks;

    private double advanceTiming;

    private double sweepStart;

    private double lastSweepValue;

    /// <summary>
    /// Starts at -1 so the first hysteresis pass goes negative; it is flipped to +1 for the second
    /// pass.
    /// </summary>
    private double advanceDirection = -1.0;

    /// <summary>
    /// 4 is the coarse step at the start of each pass; it drops to 1 after the first sweep-channel
    /// move.
    /// </summary>
    private double advanceStep = 4.0;

    private double lastKnock;

    /// <summary>
    /// Parallel to hystTiming: each sweep-channel value here pairs with the timing that produced
    /// it.
    /// </summary>
    private List<double> hystPoints = new List<double>();

    private List<double> hystTiming = new List<double>();

    private IContainer components;

    private System.Windows.Forms.Timer timer;

    private Label statusLabel;

    private CaltaVex.DialogButton actionButton;

    private Panel panel;

    private Label liveLabel;

    private Chart knockChart;

    private ComboBox thresholdCombo;

    private Label thresholdLabel;

    private Chart timingChart;
}
