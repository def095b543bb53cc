/*
 * Handles the chart control's menu and button actions over the current log's sample range
 * [RangeStart, RangeEnd). These actions fit an ECU table from logged channels, copy channel
 * samples to DataApi, add and remove plot areas, export or open ranges through DataLogger2, and
 * load a second log for comparison. Most actions that change what is drawn end by calling
 * LayoutPlotAreas and then LoadData, in that order. Several handlers only set up and start an
 * async state machine. Small nested classes hold captured values for predicates and dialog
 * callbacks.
 */
using FenleLin.Controls;
using FenleLin.Dialogs;
using FenleLin.ECUCom;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FenleLin.Controls.LogPlotControl;

#nullable disable
public sealed partial class DataChartControl : UserControl
{
  /// <summary>
  /// Fits the first column of an ECU table to logged data. The x values come from channel 260 and
  /// the y values from channel 253 or 255. Each X-axis breakpoint gets the y value interpolated at
  /// that breakpoint, and SendLoadedEvent fires once after all cells are written.
  /// </summary>
  private void ApplyCalibrationTable(object sender, EventArgs e)
  {
    string channelname;
    int key;
    bool useChannel253 = false;
    List<double> inputData = new List<double>();
    List<double> inputData2 = new List<double>();
    double syntheticX = 0.0;
    // A setting value of exactly 1 selects channel 253 and its table; any other value keeps
    // channel 255.
    if (EcuSettings[StringLookup.GetString(-765986037)].ValueIntNoScaleNativeUnit == 1)
      useChannel253 = true;
    // The y channel must exist before any samples are read; otherwise a message is shown and
    // nothing changes.
    if (useChannel253)
    {
      if (!Log.IsChValid(253))
      {
        MessageBoxHelper.ShowMessage(StringLookup.GetString(-765986008), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty);
        return;
      }
    }
    else if (!Log.IsChValid(255))
    {
      MessageBoxHelper.ShowMessage(StringLookup.GetString(-765985809), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty);
      return;
    }
    // Both lists get one entry per sample in [RangeStart, RangeEnd), so they stay the same length;
    // an empty range passes empty arrays to the interpolation.
    for (int index = RangeStart; index < RangeEnd; ++index)
    {
      if (Log.IsChValid(260))
        inputData.Add(Log.GetDataValue(260, index));
      else
      {
        // Without channel 260 the x values are a made-up ramp: three samples give 0.0, 0.01 and
        // 0.02.
        inputData.Add(syntheticX);
        syntheticX += 0.01;
      }
      if (useChannel253)
        inputData2.Add(Log.GetDataValue(253, index));
      else
        inputData2.Add(Log.GetDataValue(255, index));
    }
    channelname = StringLookup.GetString(-765985862);
    if (useChannel253)
      channelname = StringLookup.GetString(-765985703);
    // The table is only filled when its X axis is sourced from channel 260; this check applies
    // even when the x values were synthesized.
    if (EcuSettings[channelname].DynamicTable.XAxis.AxisDataSource != 260)
    {
      MessageBoxHelper.ShowMessage(StringLookup.GetString(-765985668), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty);
    }
    else
    {
      for (key = 0; key < EcuSettings[channelname].DynamicTable.XAxis.AxisCellCount; ++key)
      {
        // Interpolates the y value at this breakpoint from the x and y arrays; the result goes to
        // row key, column 0, of page 0 only.
        double cellValue = GraphicsHelpers.InterpolateTable(EcuSettings[channelname].DynamicTable.XAxis[key], inputData.ToArray(), inputData2.ToArray());
        EcuSettings[channelname].DynamicTable.TablePages[0][key, 0] = cellValue;
      }
      EcuSettings[channelname].SendLoadedEvent();
    }
  }

  /// <summary>
  /// Rebuilds DataApi.SampleSeries from scratch with the visible range of each log channel, then
  /// has DataApi restore its state from the new series.
  /// </summary>
  private void CollectChannelValues(object sender, EventArgs e)
  {
    DataApi.SampleSeries.Clear();
    foreach (int channel in Log.GetAllChannels())
    {
      List<double> doubleList = new List<double>();
      for (int sampleIndex = RangeStart; sampleIndex < RangeEnd; ++sampleIndex)
        doubleList.Add(Log.GetDataValue(channel, sampleIndex));
      // If GetAllChannels lists a channel twice, the first list is kept and later ones are
      // dropped.
      if (!DataApi.SampleSeries.ContainsKey(channel))
        DataApi.SampleSeries.Add(channel, doubleList);
    }
    DataApi.RestoreState();
  }

  /// <summary>
  /// Adds one plot area at the end; existing series keep their area numbers.
  /// </summary>
  private void AddPlotArea2(object sender, EventArgs e)
  {
    int plots = GetPlotAreaCount();
    SetPlotAreaCount(plots + 1);
    LayoutPlotAreas();
    LoadData();
  }

  /// <summary>
  /// Removes the plot area numbered deletedPlotArea; when only one area is left, nothing happens.
  /// </summary>
  private void RemovePlotArea(object sender, EventArgs e)
  {
    if (GetPlotAreaCount() == 1)
      return;
    // Walks backwards so removing an entry doesn't shift entries that are still to be visited.
    for (int index = PlotSeries.Count - 1; index >= 0; --index)
    {
      if (PlotSeries[index].Settings.PlotArea == deletedPlotArea)
        PlotSeries.Remove(PlotSeries[index]);
      else if (PlotSeries[index].Settings.PlotArea > deletedPlotArea)
      {
        // Series in later areas move down one so numbering stays contiguous: deleting area 1 of 3
        // moves a series from area 2 to area 1.
        FenleLin.Controls.LogPlotControl.SavedGraphSettings settings = PlotSeries[index].Settings;
        int plotArea = settings.PlotArea;
        settings.PlotArea = plotArea - 1;
      }
    }
    int plots1 = GetPlotAreaCount();
    SetPlotAreaCount(plots1 - 1);
    LayoutPlotAreas();
    LoadData();
  }

  /// <summary>
  /// Exports the whole log, not just the visible range, to a file chosen in DataLogger2's dialog; a
  /// false result from that step ends without writing.
  /// </summary>
  private void ExportRealtimeLog(object sender, EventArgs e)
  {
    DataLogger2 logger = new DataLogger2();
    List<int> dataIndices = Log.GetAllChannels();
    ECURealtimeDataHandler rtDataHandler = Log.RtDataHandler;
    ECUSettingsHandler settings = this.EcuSettings;
    double loggingRate = Log.LoggingRate;
    DateTimeOffset utcNow = DateTimeOffset.UtcNow;
    // The start time passed is the current UTC time in Unix seconds, not a time taken from the
    // log.
    if (!logger.StartLoggingWithDialog(rtDataHandler, settings, dataIndices, loggingRate, (ulong) utcNow.ToUnixTimeSeconds(), false))
      return;
    logger.WriteAllRows(Log);
    logger.Close();
  }

  /// <summary>
  /// Like LoadRangeAsync, ReloadAsync and SaveAsync, this only sets Owner and State -1 on the named
  /// state machine struct and starts it. The work runs inside that struct, and the returned task
  /// completes when it does.
  /// </summary>
  private Task RefreshAsync(object sender, EventArgs e)
  {
    AwaitDataStateMachine stateMachine = new AwaitDataStateMachine();
    stateMachine.Builder = AsyncTaskMethodBuilder.Create();
    stateMachine.Owner = this;
    stateMachine.State = -1;
    stateMachine.Builder.Start<AwaitDataStateMachine>(ref stateMachine);
    return stateMachine.Builder.Task;
  }

  private Task LoadRangeAsync(int e, int p)
  {
    StartLogOrPlotStateMachine stateMachine = new StartLogOrPlotStateMachine();
    stateMachine.Builder = AsyncTaskMethodBuilder.Create();
    stateMachine.Owner = this;
    // The e and p arguments become the start and end sample indexes.
    stateMachine.StartIndex = e;
    stateMachine.EndIndex = p;
    stateMachine.State = -1;
    stateMachine.Builder.Start<StartLogOrPlotStateMachine>(ref stateMachine);
    return stateMachine.Builder.Task;
  }

  private Task ReloadAsync(object sender, EventArgs e)
  {
    StartLoggingStateMachine stateMachine = new StartLoggingStateMachine();
    stateMachine.Builder = AsyncTaskMethodBuilder.Create();
    stateMachine.Owner = this;
    stateMachine.State = -1;
    stateMachine.Builder.Start<StartLoggingStateMachine>(ref stateMachine);
    return stateMachine.Builder.Task;
  }

  private Task SaveAsync(object sender, EventArgs e)
  {
    RefreshAsyncStateMachine stateMachine = new RefreshAsyncStateMachine();
    stateMachine.Builder = AsyncTaskMethodBuilder.Create();
    stateMachine.Owner = this;
    stateMachine.State = -1;
    stateMachine.Builder.Start<RefreshAsyncStateMachine>(ref stateMachine);
    return stateMachine.Builder.Task;
  }

  /// <summary>
  /// Writes the visible range to a text file in the temp folder, named with a timestamp, then asks
  /// the main window to open it.
  /// </summary>
  private void OpenInLogViewer(object sender, EventArgs e)
  {
    string filePath = Path.GetTempPath() + StringLookup.GetString(-765985580) + DataLogger2.FormatTimestamp(-1) + StringLookup.GetString(-765985556);
    DataLogger2 logger = new DataLogger2();
    string file = filePath;
    // Columns come from every item the realtime handler lists, not from Log.GetAllChannels as in
    // ExportRealtimeLog.
    List<int> index = Log.RtDataHandler.GetAllItemsIndexList();
    ECURealtimeDataHandler rtDataHandler = Log.RtDataHandler;
    ECUSettingsHandler settings = this.EcuSettings;
    double loggingRate = Log.LoggingRate;
    DateTimeOffset utcNow = DateTimeOffset.UtcNow;
    if (!logger.StartTextLogging(file, index, rtDataHandler, settings, loggingRate, (ulong) utcNow.ToUnixTimeSeconds()))
      return;
    logger.WriteRows(Log, RangeStart, RangeEnd);
    logger.Close();
    // The exact type is compared, so a form derived from main.Main does not open the file.
    if (this.ParentForm.GetType() != typeof (main.Main))
      return;
    (this.ParentForm as main.Main).OpenLogFileWindow(filePath);
  }

  /// <summary>
  /// Loads a second log file for overlay comparison. It is built on the current log's realtime
  /// handler, so the current Log is expected to be a FilePlotLogHandler.
  /// </summary>
  private async void OpenLogFileAsync(object sender, EventArgs e)
  {
    string filePath;
    bool state;
    if (!DataLogger2.ShowOpenDialog(out filePath, out state))
      return;
    FilePlotLogHandler fileLog = this.Log as FilePlotLogHandler;
    // An empty path from the dialog ends here before any comparison state changes.
    if (filePath == string.Empty)
      return;
    this.CompareLog = new FilePlotLogHandler(fileLog.RtDataHandler, filePath);
    // Value groups are copied from the current log so the comparison log groups channels the same
    // way.
    this.CompareLog.AddValueGroup(fileLog.RtDataHandler.EGTGroupList);
    this.CompareLog.AddValueGroup(fileLog.RtDataHandler.SpeedGroupList);
    this.CompareLog.AddValueGroup(fileLog.RtDataHandler.LambdaGroupList);
    this.CompareLog.AddValueGroup(fileLog.RtDataHandler.BoostGroupList);
    this.CompareLog.AddValueGroup(fileLog.RtDataHandler.KnockGroupList);
    this.CompareLog.AddValueGroup(fileLog.RtDataHandler.TPS1GroupList);
    this.CompareLog.AddValueGroup(fileLog.RtDataHandler.TPS2GroupList);
    // Channels 219, 220 and 221 get a fixed range of -1 to 1 in the comparison log.
    this.CompareLog.SetChMaxValue(219, 1.0);
    this.CompareLog.SetChMaxValue(220, 1.0);
    this.CompareLog.SetChMaxValue(221, 1.0);
    this.CompareLog.SetChMinValue(219, -1.0);
    this.CompareLog.SetChMinValue(220, -1.0);
    this.CompareLog.SetChMinValue(221, -1.0);
    // On a failed load the message is shown, but CompareLog keeps the new handler; the offset and
    // layout aren't updated.
    if (!await this.CompareLog.LoadFileAsync(state, CancellationToken.None))
    {
      MessageBoxHelper.ShowMessage(StringLookup.GetString(-765987824) + Environment.NewLine + StringLookup.GetString(-765987778), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty);
      return;
    }
    // Aligns the two logs on their reference frames: a comparison reference at 12.5 s and a
    // current one at 10.0 s give a CompareOffset of 2.5.
    this.CompareOffset = this.CompareLog.GetAccumulatedTime(this.CompareLog.RefTimeFrameNr) - fileLog.GetAccumulatedTime(fileLog.RefTimeFrameNr);
    this.LayoutPlotAreas();
    this.LoadData();
    // Description shows the compared file's path; ClearLoadedFile resets it to empty.
    this.Description = filePath;
  }

  /// <summary>
  /// Drops the comparison log and redraws with the current log only.
  /// </summary>
  private void ClearLoadedFile(object sender, EventArgs e)
  {
    this.CompareLog = (FilePlotLogHandler) null;
    this.Description = string.Empty;
    this.LayoutPlotAreas();
    this.LoadData();
  }

  private void ZoomPlot(double seconds)
  {
    // The current index is read before the scale changes and scrolled back to afterwards, so the
    // zoom keeps the same sample in view.
    int currentIndex = this.GetCurrentIndex();
    // seconds is the time span shown across the plot width. For example, 800 px over 4 s gives
    // 200 px per second.
    this.SetPixelsPerSecond((double) this.plotBounds.Width / seconds);
    this.ScrollToIndex(currentIndex);
  }

  /// <summary>
  /// Returns the index of the first rectangle in plotAreaBounds that contains the point, or -1 when
  /// none does.
  /// </summary>
  private int FindPlotAreaAt(Point point)
  {
    int foundArea = -1;
    int areaIndex = 0;
    foreach (Rectangle rectangle in this.plotAreaBounds)
    {
      if (rectangle.Contains(point))
      {
        foundArea = areaIndex;
        break;
      }
      ++areaIndex;
    }
    return foundArea;
  }

  protected override void Dispose(bool disposing)
  {
    // Timers and fonts are released only when disposing is true, not on the finalizer path.
    if (disposing)
    {
      this.slowTimer.Dispose();
      this.animationTimer.Dispose();
      this.repaintTimer.Dispose();
      this.dragTimer.Dispose();
      this.DetailFont.Dispose();
      this.LabelFont.Dispose();
      this.strikeoutFont.Dispose();
      this.NameFont.Dispose();
      this.disabledFont.Dispose();
      this.TimeFont.Dispose();
    }
    if (disposing && this.components != null)
      this.components.Dispose();
    base.Dispose(disposing);
  }

  /// <summary>
  /// Sets DPI-based autoscaling with 96 DPI as the design baseline.
  /// </summary>
  private void InitializeComponent()
  {
    this.SuspendLayout();
    this.AutoScaleDimensions = new SizeF(96f, 96f);
    this.AutoScaleMode = AutoScaleMode.Dpi;
    this.Name = StringLookup.GetString(-765985549);
    this.ResumeLayout(false);
  }

  /// <summary>
  /// True only for a visible series whose data index equals HighlightChannel.
  /// </summary>
  private bool IsSelectedGraph(LogPlotSeries e) => e.Settings.DataIndex == this.HighlightChannel && e.IsVisible();

  /// <summary>
  /// Uses the async-void builder, so no task is returned and callers can't await the work or
  /// observe its exceptions.
  /// </summary>
  private void OnGraphChangedAsync(object sender, EventArgs e)
  {
    HandleEventStateMachine stateMachine = new HandleEventStateMachine();
    stateMachine.Builder = AsyncVoidMethodBuilder.Create();
    stateMachine.Owner = this;
    stateMachine.Sender = sender;
    stateMachine.Args = e;
    stateMachine.State = -1;
    stateMachine.Builder.Start<HandleEventStateMachine>(ref stateMachine);
  }

  private void OnShowAllClick(object sender, EventArgs e) => this.SetCompareEnabled(true);

  private void OnHideAllClick(object sender, EventArgs e)
  {
    this.SetAllowPan(false);
    this.LayoutPlotAreas();
    this.LoadData();
  }

  private void OnClearSelectionClick(object sender, EventArgs e) => this.SetShowLabels(false);

  /// <summary>
  /// Stops following the newest data, redraws, then calls SaveOptions.
  /// </summary>
  private void OnDiscardClick(object sender, EventArgs e)
  {
    this.FollowLatest = false;
    this.LayoutPlotAreas();
    this.LoadData();
    this.SaveOptions();
  }

  private void OnReloadClick(object sender, EventArgs e)
  {
    EventStateMachine stateMachine = new EventStateMachine();
    stateMachine.Builder = AsyncVoidMethodBuilder.Create();
    stateMachine.Owner = this;
    stateMachine.Sender = sender;
    stateMachine.Args = e;
    stateMachine.State = -1;
    stateMachine.Builder.Start<EventStateMachine>(ref stateMachine);
  }

  /// <summary>
  /// Holds a plot-area number for a predicate that selects the series in that area; the small
  /// classes that follow hold captured values in the same way.
  /// </summary>
  private sealed class IndexCounter
  {
    public int TargetPlotArea;

    internal bool MatchesTargetPlotArea(LogPlotSeries e) => e.Settings.PlotArea == this.TargetPlotArea;
  }

  private sealed class SetupIdMatcher
  {
    public int TargetSetupId;

    internal bool MatchesSetupId(LogPageGraphSetup e) => e.Id == this.TargetSetupId;
  }

  private sealed class SetupIdFinder
  {
    public int TargetSetupIdAlt;

    internal bool MatchesTargetSetupId(LogPageGraphSetup e) => e.Id == this.TargetSetupIdAlt;
  }

  private sealed class LogLayerIterator
  {
    public int FilterPlotArea;
    public Func<LogPlotSeries, bool> PlotAreaPredicate;

    internal bool MatchesPlotAreaPredicate(LogPlotSeries e) => e.Settings.PlotArea == this.FilterPlotArea;
  }

  /// <summary>
  /// The static fields hold delegates that can be built from the shared Instance. Its methods
  /// project a rectangle's top, a setup's Id, and a series' plot area or sort index.
  /// </summary>
  [Serializable]
  private sealed class DelegateCache
  {
    public static readonly DataChartControl.DelegateCache Instance = new DataChartControl.DelegateCache();
    public static Func<Rectangle, int> RectTopSelector;
    public static Func<LogPageGraphSetup, bool> SetupPredicate;
    public static Func<LogPageGraphSetup, int> SetupIdSelector;
    public static Func<LogPageGraphSetup, int> SetupOrderSelector;
    public static Func<LogPlotSeries, bool> GraphPredicate;
    public static Func<LogPlotSeries, int> GraphPlotAreaSelector;
    public static Func<LogPlotSeries, int> GraphSortSelector;

    internal int GetRectTop(Rectangle e) => e.Y;

    internal int GetSetupId(LogPageGraphSetup e) => e.Id;

    internal int GetPlotArea(LogPlotSeries e) => e.Settings.PlotArea;

    internal int GetSortIndex(LogPlotSeries e) => e.Settings.SortIndex;
  }

  private sealed class ShareAllocator
  {
    public double[] Values;

    /// <summary>
    /// An index outside Values throws.
    /// </summary>
    internal double GetValueAt(int e) => this.Values[e];
  }

  private sealed class DataIndexFilter
  {
    public ChannelMetadata Channel;

    /// <summary>
    /// Matches only when both the plot area and the data index equal the channel's.
    /// </summary>
    internal bool MatchesChannelIndex(LogPlotSeries e) => e.Settings.PlotArea == this.Channel.paIndex && e.Settings.DataIndex == this.Channel.dataIndex;
  }

  /// <summary>
  /// Connects a logging run to a progress dialog: text goes to its log and integer progress to its
  /// progress bar. OnCloseAsync writes the samples between StartIndex and EndIndex of the owner's
  /// log.
  /// </summary>
  private sealed class LogRunContext
  {
    public AppForm Dialog;
    public CancellationToken Cancellation;
    public DataChartControl.LogRequestState Context;

    internal void ApplyTitle(object e, string p) => this.Dialog.AppendLog(p);

    internal void ApplyLogIndex(object e, int p) => this.Dialog.SetProgressValue(p);

    internal void CloseDialog(object sender, EventArgs e) => this.Dialog.Close();

    internal async void OnCloseAsync(object sender, EventArgs e)
    {
      await this.Context.Logger.WriteSamplesAsync(this.Context.Owner.Log, this.Context.StartIndex, this.Context.EndIndex, this.Cancellation);
    }
  }

  private sealed class GraphRangeFilter
  {
    public DataChartControl.GraphSeriesList.LogPlotSeries RangeInfo;
    public DataChartControl.GraphSeriesFilter TargetInfo;

    /// <summary>
    /// Matches series whose data index equals RangeInfo.PageId and whose plot area equals the
    /// target setup's Index.
    /// </summary>
    internal bool MatchesRange(LogPlotSeries e) => e.Settings.DataIndex == this.RangeInfo.PageId && e.Settings.PlotArea == this.TargetInfo.SetupContext.Index;
  }

  private sealed class ClickState
  {
    public Point Point;

    /// <summary>
    /// Hit-tests the stored click point against the series' plot bounds.
    /// </summary>
    internal bool ContainsPoint(LogPlotSeries e) => e.GetPlotBounds().Contains(this.Point);
  }

  /// <summary>
  /// Like LogRunContext, but writes every row of the owner's log; CloseLogDialog re-enables the
  /// dialog's start button instead of closing it.
  /// </summary>
  private sealed class ChannelEventHandlers
  {
    public DataLogger2 Log;
    public DataChartControl Owner;
    public AppForm Dialog;
    public CancellationToken Cancellation;

    internal void ApplyLogTitle(object e, string p) => this.Dialog.AppendLog(p);

    internal void ApplyChannelIndex(object e, int p) => this.Dialog.SetProgressValue(p);

    internal void CloseLogDialog(object sender, EventArgs e) => this.Dialog.EnableStartButton();

    internal async void OnApplyAsync(object sender, EventArgs e)
    {
      await this.Log.WriteAllRowsAsync(this.Owner.Log, this.Cancellation);
    }
  }

  private sealed class LayerIterator
  {
    public int TargetPlotArea;
    public Func<LogPlotSeries, bool> Predicate;

    internal bool MatchesPlotAreaIndex(LogPlotSeries e) => e.Settings.PlotArea == this.TargetPlotArea;
  }

  [StructLayout(LayoutKind.Auto)]
  private partial struct StartLoggingStateMachine : IAsyncStateMachine
  {
    /// <summary>
    /// State -1 means not yet started, as ReloadAsync sets it; awaiter keeps the pending await
    /// across a suspension.
    /// </summary>
    public int State;
    public AsyncTaskMethodBuilder Builder;
    public DataChartControl Owner;
    private TaskAwaiter awaiter;
  }
}
