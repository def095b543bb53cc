/*
 * Corrects the selected page of a fuel table from logged samples. ExecuteAutotune starts a
 * one-shot timer whose tick reads the table's X and Y axis channels and a correction channel from
 * SampleSeries. For each sample, InterpolateCellWeights marks the nearby grid cells, and the table
 * helpers add the correction into those cells and count the hits. Their quotient, an average
 * correction per cell, then scales the stored values. The page is reloaded and tableChanged
 * subscribers are notified.
 */
using FenleLin.ECUCom;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace FenleLin.ECUCom;

public sealed class ECUAutoTune
{
    /// <summary>
    /// Subscribers are notified after the correction has been written into the table page.
    /// </summary>
    private EventHandler tableChanged;

    private ECURealtimeDataHandler realtimeDataHandler;

    private ECUSettingsHandler settingsHandler;

    public FenleLin.ECUGuiCtrl.LinkedTableControllerDynamicTable EcuContext;

    public main.Main parentForm;

    public FenleLin.ECUGuiCtrl.LinkedTableControllerDynamicTable VEGrid;

    /// <summary>
    /// Keyed by realtime channel index; the lists for different channels must line up by sample
    /// position, because the tuning pass reads the same index i from each.
    /// </summary>
    public Dictionary<int, List<double>> SampleSeries = new Dictionary<int, List<double>>();

    /// <summary>
    /// The logged samples to tune from, by channel index (the same dictionary as SampleSeries).
    /// </summary>
    public Dictionary<int, List<double>> logToTuneFrom { get { return SampleSeries; } }

    /// <summary>
    /// Lock-free add: if another thread replaces the delegate between the read and CompareExchange,
    /// the exchange returns a different instance and the loop retries with it, so no concurrent
    /// subscription is lost.
    /// </summary>
    public void AddTableChangedHandler(EventHandler handler)
    {
        EventHandler current = tableChanged;
        EventHandler expected;
        do
        {
            expected = current;
            EventHandler updated = (EventHandler)Delegate.Combine(expected, handler);
            current = System.Threading.Interlocked.CompareExchange(ref tableChanged, updated, expected);
        }
        while ((object)current != expected);
    }

    /// <summary>
    /// Same retry loop as AddTableChangedHandler, using Delegate.Remove.
    /// </summary>
    public void RemoveTableChangedHandler(EventHandler handler)
    {
        EventHandler current = tableChanged;
        EventHandler expected;
        do
        {
            expected = current;
            EventHandler updated = (EventHandler)Delegate.Remove(expected, handler);
            current = System.Threading.Interlocked.CompareExchange(ref tableChanged, updated, expected);
        }
        while ((object)current != expected);
    }

    public ECUSettingsHandler GetSettingsHandler()
    {
        return settingsHandler;
    }

    public void SetSettingsHandler(ECUSettingsHandler settingsHandler)
    {
        this.settingsHandler = settingsHandler;
    }

    public ECURealtimeDataHandler GetRealtimeDataHandler()
    {
        return realtimeDataHandler;
    }

    public void SetRealtimeDataHandler(ECURealtimeDataHandler realtimeDataHandler)
    {
        this.realtimeDataHandler = realtimeDataHandler;
    }

    /// <summary>
    /// Resets weights and then sets to 1.0 each cell of the four around (x, y) whose bilinear
    /// weight exceeds 0.4; weights is indexed [x index, y index] and must be at least xAxis.Count
    /// by yAxis.Count. Because the four weights sum to 1, at most two cells pass, and a point near
    /// a cell centre (both fractions 0.5, every weight 0.25) marks none.
    /// </summary>
    public void InterpolateCellWeights(double x, double y, List<double> xAxis, List<double> yAxis, ref double[,] weights)
    {
        for (int i = 0; i < xAxis.Count; i++)
        {
            for (int j = 0; j < yAxis.Count; j++)
            {
                weights[i, j] = 0.0;
            }
        }
        // Out-of-range points are clamped to the axis ends, so they count toward the edge cells.
        if (x > xAxis[xAxis.Count - 1])
        {
            x = xAxis[xAxis.Count - 1];
        }
        else if (x < xAxis[0])
        {
            x = xAxis[0];
        }
        if (y > yAxis[yAxis.Count - 1])
        {
            y = yAxis[yAxis.Count - 1];
        }
        else if (y < yAxis[0])
        {
            y = yAxis[0];
        }
        // Walks down from the last segment start to the highest index whose breakpoint lies
        // strictly below y; a value on or below the first breakpoint ends at 0.
        int yIndex = yAxis.Count - 2;
        while (yIndex > -1 && !(y > yAxis[yIndex]))
        {
            yIndex--;
        }
        if (yIndex < 0)
        {
            yIndex = 0;
        }
        int xIndex = xAxis.Count - 2;
        while (xIndex > -1 && !(x > xAxis[xIndex]))
        {
            xIndex--;
        }
        if (xIndex < 0)
        {
            xIndex = 0;
        }
        // Position inside the segment, from 0 to 1; a zero-width segment leaves the fraction at 0.
        // Example: xAxis 1000, 2000, 3000 and x 1800 give xIndex 0 and fraction 0.8, so with a y
        // fraction of 0 the cell at [1, 0] gets 0.8 and is marked, while [0, 0] gets 0.2 and is
        // not.
        double yFraction = yAxis[yIndex + 1] - yAxis[yIndex];
        if (yFraction != 0.0)
        {
            yFraction = (y - yAxis[yIndex]) / yFraction;
        }
        double xFraction = xAxis[xIndex + 1] - xAxis[xIndex];
        if (xFraction != 0.0)
        {
            xFraction = (x - xAxis[xIndex]) / xFraction;
        }
        MarkCell(xIndex, yIndex, ref weights, (1.0 - yFraction) * (1.0 - xFraction));
        if (yIndex != yAxis.Count)
        {
            MarkCell(xIndex, yIndex + 1, ref weights, yFraction * (1.0 - xFraction));
        }
        if (xIndex != xAxis.Count)
        {
            MarkCell(xIndex + 1, yIndex, ref weights, xFraction * (1.0 - yFraction));
        }
        if (yIndex != yAxis.Count && xIndex != xAxis.Count)
        {
            MarkCell(xIndex + 1, yIndex + 1, ref weights, yFraction * xFraction);
        }
    }

    private void MarkCell(int row, int column, ref double[,] weights, double weight)
    {
        // Turns the fractional weight into a hit or no hit, so every sample counts once per marked
        // cell, whatever its exact position.
        if (weight > 0.4)
        {
            weights[row, column] = 1.0;
        }
    }

    public void ScaleTable(ref double[,] table, double factor)
    {
        for (int i = 0; i < table.GetLength(0); i++)
        {
            for (int j = 0; j < table.GetLength(1); j++)
            {
                table[i, j] *= factor;
            }
        }
    }

    public void AddToTable(ref double[,] table, double[,] addend)
    {
        for (int i = 0; i < table.GetLength(0); i++)
        {
            for (int j = 0; j < table.GetLength(1); j++)
            {
                table[i, j] += addend[i, j];
            }
        }
    }

    /// <summary>
    /// Cells with a zero divisor keep their value; in the tuning pass these are cells no sample
    /// marked, so their sums are also zero.
    /// </summary>
    public void DivideTable(ref double[,] table, double[,] divisor)
    {
        for (int i = 0; i < table.GetLength(0); i++)
        {
            for (int j = 0; j < table.GetLength(1); j++)
            {
                if (divisor[i, j] != 0.0)
                {
                    table[i, j] /= divisor[i, j];
                }
            }
        }
    }

    /// <summary>
    /// Comparison is strict: a cell equal to threshold is kept.
    /// </summary>
    public void ZeroCellsBelowThreshold(ref double[,] table, double threshold)
    {
        for (int i = 0; i < table.GetLength(0); i++)
        {
            for (int j = 0; j < table.GetLength(1); j++)
            {
                if (threshold > table[i, j])
                {
                    table[i, j] = 0.0;
                }
            }
        }
    }

    /// <summary>
    /// Builds one text row per first-index row of the table, formatting each cell with the
    /// looked-up format and ending the row with the looked-up separator, then shows the whole grid
    /// in a message box.
    /// </summary>
    public void ShowTableValues(double[,] table)
    {
        string text = string.Empty;
        for (int i = 0; i < table.GetLength(0); i++)
        {
            for (int j = 0; j < table.GetLength(1); j++)
            {
                text += string.Format(StringLookup.GetString(-766085884), table[i, j]);
            }
            text += StringLookup.GetString(-766035397);
        }
        MessageBoxHelper.ShowMessage(text, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
    }

    private void OnTimerTick(object sender, EventArgs e)
    {
        (sender as Timer).Enabled = false;
        // The axes' data-source channel numbers are the keys used in SampleSeries.
        int xChannel = VEGrid.DynamicTableSetting.DynamicTable.XAxis.AxisDataSource;
        int yChannel = VEGrid.DynamicTableSetting.DynamicTable.YAxis.AxisDataSource;
        int correctionChannel = GetRealtimeDataHandler()[StringLookup.GetString(-766085868)].Index;
        // All three series must be present; the loop below also needs the Y and correction series
        // to be at least as long as the X series.
        if (SampleSeries.ContainsKey(xChannel) && SampleSeries.ContainsKey(yChannel) && SampleSeries.ContainsKey(correctionChannel))
        {
            List<double> xAxis = VEGrid.DynamicTableSetting.DynamicTable.XAxis.GetList;
            List<double> yAxis = VEGrid.DynamicTableSetting.DynamicTable.YAxis.GetList;
            double[,] correctionSum = new double[xAxis.Count, yAxis.Count];
            double[,] weightSum = new double[xAxis.Count, yAxis.Count];
            for (int i = 0; i < SampleSeries[xChannel].Count; i++)
            {
                // Both arrays get the same marks; cellWeights is then scaled by the sample's
                // correction and cellHits stays as a count of 1s.
                double[,] cellWeights = new double[xAxis.Count, yAxis.Count];
                double[,] cellHits = new double[xAxis.Count, yAxis.Count];
                InterpolateCellWeights(SampleSeries[xChannel][i], SampleSeries[yChannel][i], xAxis, yAxis, ref cellWeights);
                InterpolateCellWeights(SampleSeries[xChannel][i], SampleSeries[yChannel][i], xAxis, yAxis, ref cellHits);
                ScaleTable(ref cellWeights, SampleSeries[correctionChannel][i]);
                AddToTable(ref correctionSum, cellWeights);
                AddToTable(ref weightSum, cellHits);
            }
            // Turns the summed corrections into the mean correction of the samples that hit each
            // cell, e.g. corrections 4 and 6 on one cell give 5.
            DivideTable(ref correctionSum, weightSum);
            double[,] newValues = new double[xAxis.Count, yAxis.Count];
            for (int l = 0; l < correctionSum.GetLength(0); l++)
            {
                for (int m = 0; m < correctionSum.GetLength(1); m++)
                {
                    // Only cells with a nonzero mean and a nonnegative ExtraDataTable1 entry
                    // change; a negative entry keeps the cell as it is. A changed cell gets its
                    // ExtraDataTable1 entry set to 1.0.
                    if (correctionSum[l, m] != 0.0 && VEGrid.DynamicTableSetting.DynamicTable.TablePages[VEGrid.gridTableCtrl.GetSelectedTableIndex()].ExtraDataTable1[l, m] >= 0.0)
                    {
                        // The mean is applied as a percentage: a mean of 5 multiplies the cell by
                        // 1.05, and -3 by 0.97.
                        newValues[l, m] = (1.0 + correctionSum[l, m] * 0.01) * VEGrid.DynamicTableSetting.DynamicTable.TablePages[VEGrid.gridTableCtrl.GetSelectedTableIndex()][l, m];
                        VEGrid.DynamicTableSetting.DynamicTable.TablePages[VEGrid.gridTableCtrl.GetSelectedTableIndex()].ExtraDataTable1[l, m] = 1.0;
                    }
                    else
                    {
                        newValues[l, m] = VEGrid.DynamicTableSetting.DynamicTable.TablePages[VEGrid.gridTableCtrl.GetSelectedTableIndex()][l, m];
                    }
                }
            }
            // The whole page is replaced at once, then the loaded event and tableChanged let views
            // and other listeners pick up the new values.
            VEGrid.DynamicTableSetting.DynamicTable.TablePages[VEGrid.gridTableCtrl.GetSelectedTableIndex()].SetTableDataAndSize(newValues);
            VEGrid.DynamicTableSetting.SendLoadedEvent();
            this.tableChanged?.Invoke(this, EventArgs.Empty);
        }
        else
        {
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766085835) + Environment.NewLine + StringLookup.GetString(-766085648), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
        }
    }

    /// <summary>
    /// Tunes the table from logToTuneFrom: a one-shot timer runs the correction pass, which
    /// switches it off.
    /// </summary>
    public void ExecuteAutotune()
    {
        // The Windows Forms timer fires on the UI thread after its default interval; its handler
        // switches it off, so the pass runs once per call.
        Timer timer = new Timer();
        timer.Tick += OnTimerTick;
        timer.Enabled = true;
    }

    public void RestoreState()
    {
        // The runner receives this instance as its only argument, together with the resource
        // stream.
        object[] args = new object[1];
        args[0] = this;
        ScriptRunner runner = EncryptedResourceLoader.GetSession();
        Stream stream = EncryptedResourceLoader.GetResourceStream();
        runner.bkr(stream, "V\"aNSo(2@S", args);
    }
}
