/*
 * Runs the chart control's asynchronous save, load and logging workflows as explicit
 * IAsyncStateMachine structs, alongside small capture classes for menu, predicate and layout
 * callbacks. Each state machine keeps State at 0 or 1 while suspended at an await, -1 while
 * running and -2 once finished. While suspended it parks the pending TaskAwaiter in a field; on
 * resume it restores that awaiter, clears the field and calls GetResult, so any fault reaches the
 * builder. The logging machines start a DataLogger2 and wire its status, progress and completion
 * events to an AppForm progress dialog through a capture object. They then show that dialog and
 * await FlushAndCloseAsync.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using FenleLin.Dialogs;
using FenleLin.Controls.LogPlotControl;

public sealed partial class DataChartControl : UserControl
{
    private partial struct StartLoggingStateMachine : IAsyncStateMachine
    {
        /// <summary>
        /// Any State other than 0 is a fresh start. A handler object is bound to a new DataLogger2,
        /// and StartLoggingWithDialog receives the owner's real-time data handler, EcuSettings,
        /// every channel, the logging rate and the current Unix time in seconds. When that call
        /// returns false, flushing stays false and the task completes normally without a dialog.
        /// </summary>
        void IAsyncStateMachine.MoveNext()
        {
            int state = State;
            DataChartControl owner = Owner;
            try
            {
                TaskAwaiter flushAwaiter = default(TaskAwaiter);
                bool flushing = false;
                if (state != 0)
                {
                    ChannelEventHandlers handlers = new ChannelEventHandlers();
                    handlers.Owner = Owner;
                    handlers.Log = new DataLogger2();
                    if (handlers.Log.StartLoggingWithDialog(owner.Log.RtDataHandler, owner.EcuSettings, owner.Log.GetAllChannels(), owner.Log.LoggingRate, (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds(), false))
                    {
                        // The dialog receives the CancellationTokenSource and the handler object
                        // keeps only its token, so cancelling from the dialog and what the
                        // handlers observe share one source.
                        CancellationTokenSource cancellationSource = new CancellationTokenSource();
                        handlers.Cancellation = cancellationSource.Token;
                        handlers.Dialog = new AppForm(cancellationSource);
                        // Progress uses inclusive indices: with DataLength 1000 the bar spans 0 to
                        // 999, and a DataLength of 0 gives the range 0 to -1.
                        handlers.Dialog.SetProgressRange(0, owner.Log.DataLength - 1);
                        // All listeners and the Loaded handler are attached before the dialog is
                        // shown, so events raised while it is open already reach the handler
                        // object.
                        handlers.Log.AddStatusListener(new EventHandler<string>(handlers.ApplyLogTitle));
                        handlers.Log.AddProgressListener(new EventHandler<int>(handlers.ApplyChannelIndex));
                        handlers.Log.AddCompletedListener(new EventHandler<EventArgs>(handlers.CloseLogDialog));
                        handlers.Dialog.AddLoaded(new EventHandler(handlers.OnApplyAsync));
                        DialogShadowHelper.ShowShadowedDialog(handlers.Dialog, owner.ParentForm, 15, 0.5, 2, null, true);
                        // The flush is requested only after ShowShadowedDialog has returned.
                        flushAwaiter = handlers.Log.FlushAndCloseAsync().GetAwaiter();
                        if (!flushAwaiter.IsCompleted)
                        {
                            // Suspend: State 0 records that the flush awaiter is parked in the
                            // field, and AwaitUnsafeOnCompleted arranges for MoveNext to run again
                            // when the flush finishes.
                            State = 0;
                            awaiter = flushAwaiter;
                            Builder.AwaitUnsafeOnCompleted(ref flushAwaiter, ref this);
                            return;
                        }
                        // The flush finished synchronously, so GetResult below runs now without
                        // suspending.
                        flushing = true;
                    }
                }
                else
                {
                    // Resume path: take back the parked awaiter, clear the field so the finished
                    // task is not kept alive, and mark the machine as running.
                    flushAwaiter = awaiter;
                    awaiter = default(TaskAwaiter);
                    State = -1;
                    flushing = true;
                }
                if (flushing)
                {
                    // GetResult rethrows any exception from the flush; the catch turns it into the
                    // returned task's fault rather than letting it escape MoveNext.
                    flushAwaiter.GetResult();
                }
            }
            catch (Exception ex)
            {
                // -2 marks the machine finished so it is never stepped again.
                State = -2;
                Builder.SetException(ex);
                return;
            }
            State = -2;
            Builder.SetResult();
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            // Forwards to the builder, which associates the boxed copy of this struct so
            // continuations resume that same instance.
            Builder.SetStateMachine(stateMachine);
        }
    }

    /// <summary>
    /// Awaits LoadRangeAsync with start 0 and end -1 and passes that load's completion or exception
    /// straight to its own task; it adds no other logic.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct AwaitDataStateMachine : IAsyncStateMachine
    {
        public int State;
        public AsyncTaskMethodBuilder Builder;
        public DataChartControl Owner;
        private TaskAwaiter awaiter;

        void IAsyncStateMachine.MoveNext()
        {
            int state = State;
            DataChartControl owner = Owner;
            try
            {
                TaskAwaiter loadAwaiter;
                if (state != 0)
                {
                    loadAwaiter = owner.LoadRangeAsync(0, -1).GetAwaiter();
                    if (!loadAwaiter.IsCompleted)
                    {
                        State = 0;
                        awaiter = loadAwaiter;
                        Builder.AwaitUnsafeOnCompleted(ref loadAwaiter, ref this);
                        return;
                    }
                }
                else
                {
                    loadAwaiter = awaiter;
                    awaiter = default(TaskAwaiter);
                    State = -1;
                }
                loadAwaiter.GetResult();
            }
            catch (Exception ex)
            {
                State = -2;
                Builder.SetException(ex);
                return;
            }
            State = -2;
            Builder.SetResult();
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }
    }

    /// <summary>
    /// Asks for a save target, then logs rows StartIndex to EndIndex either to an archive or to a
    /// text log while a progress dialog is shown. Two suspension states exist: 0 for the archive
    /// flush and 1 for the text flush. Both resume through the same branch because the work left
    /// after either flush is identical.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct StartLogOrPlotStateMachine : IAsyncStateMachine
    {
        public int State;
        public AsyncTaskMethodBuilder Builder;
        public DataChartControl Owner;
        public int StartIndex;
        public int EndIndex;
        private TaskAwaiter awaiter;

        void IAsyncStateMachine.MoveNext()
        {
            int state = State;
            DataChartControl owner = Owner;
            try
            {
                TaskAwaiter flushAwaiter = default(TaskAwaiter);
                bool flushing = false;
                // On resume the branch that suspended does not matter; both parked the same kind
                // of awaiter in the same field.
                if (state == 0 || state == 1)
                {
                    flushAwaiter = awaiter;
                    awaiter = default(TaskAwaiter);
                    State = -1;
                    flushing = true;
                }
                else
                {
                    LogRequestState request = new LogRequestState();
                    request.Owner = Owner;
                    request.StartIndex = StartIndex;
                    request.EndIndex = EndIndex;
                    // An EndIndex of -1 means the last row: with DataLength 500 it becomes 499,
                    // keeping the range inclusive.
                    if (request.EndIndex == -1)
                    {
                        request.EndIndex = owner.Log.DataLength - 1;
                    }
                    string fileName;
                    bool appendToFile;
                    TableArchive.CompressionPreset preset;
                    // If ShowSaveDialog returns false, no logger is created and the task completes
                    // normally.
                    if (DataLogger2.ShowSaveDialog(out fileName, out appendToFile, out preset, true, null))
                    {
                        request.Logger = new DataLogger2();
                        List<int> channels = owner.Log.GetAllChannels();
                        // Any preset other than None selects archive output; the preset is applied
                        // through the static SetCompressionPreset before StartArchiveLogging is
                        // called.
                        if (preset != TableArchive.CompressionPreset.None)
                        {
                            TableArchive.SetCompressionPreset(preset);
                            if (!request.Logger.StartArchiveLogging(fileName, channels, owner.Log.RtDataHandler, owner.EcuSettings, owner.Log.LoggingRate, (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds()))
                            {
                                // If archive logging fails to start, a looked-up message is shown
                                // and the task still completes normally, with no dialog and no
                                // flush.
                                MessageBoxHelper.ShowMessage(StringLookup.GetString(-765987587), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
                            }
                            else
                            {
                                // The run object holds the request, so its Loaded handler can
                                // reach the logger, the owner and the row range.
                                LogRunContext run = new LogRunContext();
                                run.Context = request;
                                CancellationTokenSource cancellationSource = new CancellationTokenSource();
                                run.Cancellation = cancellationSource.Token;
                                run.Dialog = new AppForm(cancellationSource);
                                run.Dialog.SetProgressRange(0, owner.Log.DataLength - 1);
                                run.Context.Logger.AddStatusListener(new EventHandler<string>(run.ApplyTitle));
                                run.Context.Logger.AddProgressListener(new EventHandler<int>(run.ApplyLogIndex));
                                run.Context.Logger.AddCompletedListener(new EventHandler<EventArgs>(run.CloseDialog));
                                run.Dialog.AddLoaded(new EventHandler(run.OnCloseAsync));
                                DialogShadowHelper.ShowShadowedDialog(run.Dialog, owner.ParentForm, 15, 0.5, 2, null, true);
                                flushAwaiter = run.Context.Logger.FlushAndCloseAsync().GetAwaiter();
                                if (!flushAwaiter.IsCompleted)
                                {
                                    State = 0;
                                    awaiter = flushAwaiter;
                                    Builder.AwaitUnsafeOnCompleted(ref flushAwaiter, ref this);
                                    return;
                                }
                                flushing = true;
                            }
                        }
                        else if (request.Logger.StartTextLogging(fileName, channels, owner.Log.RtDataHandler, owner.EcuSettings, owner.Log.LoggingRate, (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds()))
                        {
                            // Text branch, mirroring the archive path through a PlotSession. If
                            // StartTextLogging returns false, nothing is shown and flushing stays
                            // false.
                            PlotSession session = new PlotSession();
                            session.Request = request;
                            CancellationTokenSource cancellationSource = new CancellationTokenSource();
                            session.CancelToken = cancellationSource.Token;
                            session.Plot = new AppForm(cancellationSource);
                            session.Plot.SetProgressRange(0, owner.Log.DataLength - 1);
                            session.Request.Logger.AddStatusListener(new EventHandler<string>(session.OnSeriesNameChanged));
                            session.Request.Logger.AddProgressListener(new EventHandler<int>(session.OnSeriesIndexChanged));
                            session.Request.Logger.AddCompletedListener(new EventHandler<EventArgs>(session.OnPlotClosed));
                            session.Plot.AddLoaded(new EventHandler(session.OnPlotRefreshed));
                            DialogShadowHelper.ShowShadowedDialog(session.Plot, owner.ParentForm, 15, 0.5, 2, null, true);
                            flushAwaiter = session.Request.Logger.FlushAndCloseAsync().GetAwaiter();
                            if (!flushAwaiter.IsCompleted)
                            {
                                // State 1 rather than 0 records that the text branch is the one
                                // suspended.
                                State = 1;
                                awaiter = flushAwaiter;
                                Builder.AwaitUnsafeOnCompleted(ref flushAwaiter, ref this);
                                return;
                            }
                            flushing = true;
                        }
                    }
                }
                if (flushing)
                {
                    flushAwaiter.GetResult();
                }
            }
            catch (Exception ex)
            {
                State = -2;
                Builder.SetException(ex);
                return;
            }
            State = -2;
            Builder.SetResult();
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }
    }

    /// <summary>
    /// Backs an async void event handler that awaits SaveAsync(Sender, Args). Because the builder
    /// is AsyncVoidMethodBuilder, a fault from SaveAsync is not returned to the event's caller.
    /// Instead, SetException raises it on the captured synchronization context.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct HandleEventStateMachine : IAsyncStateMachine
    {
        public int State;
        public AsyncVoidMethodBuilder Builder;
        public DataChartControl Owner;
        public object Sender;
        public EventArgs Args;
        private TaskAwaiter awaiter;

        void IAsyncStateMachine.MoveNext()
        {
            int state = State;
            DataChartControl owner = Owner;
            try
            {
                TaskAwaiter saveAwaiter;
                if (state != 0)
                {
                    saveAwaiter = owner.SaveAsync(Sender, Args).GetAwaiter();
                    if (!saveAwaiter.IsCompleted)
                    {
                        State = 0;
                        awaiter = saveAwaiter;
                        Builder.AwaitUnsafeOnCompleted(ref saveAwaiter, ref this);
                        return;
                    }
                }
                else
                {
                    saveAwaiter = awaiter;
                    awaiter = default(TaskAwaiter);
                    State = -1;
                }
                saveAwaiter.GetResult();
            }
            catch (Exception ex)
            {
                State = -2;
                Builder.SetException(ex);
                return;
            }
            State = -2;
            Builder.SetResult();
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }
    }

    /// <summary>
    /// Pairs one FilePlotLogHandler with the control, so the shown and hidden handlers set and
    /// clear the owner's reference time for that same handler.
    /// </summary>
    private sealed class FileMenuState
    {
        public FilePlotLogHandler LogHandler;
        public DataChartControl Owner;

        internal void OnPlotWindowShown(object sender, EventArgs e)
        {
            Owner.SetReferenceTime(LogHandler);
        }

        internal void OnPlotWindowHidden(object sender, EventArgs e)
        {
            Owner.ClearReferenceTime(LogHandler);
        }
    }

    /// <summary>
    /// Predicate for list searches that is true when a setup's Id equals the captured PageId.
    /// </summary>
    private sealed class PageIdMatcher
    {
        public int PageId;

        internal bool MatchesPageId(LogPageGraphSetup setup)
        {
            return setup.Id == PageId;
        }
    }

    /// <summary>
    /// Per-index worker: DataPointIndices must hold at least index + 1 entries, or the store throws
    /// IndexOutOfRangeException.
    /// </summary>
    private sealed class BitmapRenderJob
    {
        public int[] DataPointIndices;
        public FilePlotLogHandler LogHandler;
        public double TimeStep;

        internal void FillDataPointIndex(int index)
        {
            // The int index divided by the double TimeStep gives a time: index 25 with TimeStep 10
            // yields 2.5. A TimeStep of 0 gives infinity or NaN, and the decimal conversion then
            // throws OverflowException.
            DataPointIndices[index] = LogHandler.FindDataPtFromTime((decimal)(index / TimeStep));
        }
    }

    /// <summary>
    /// Reloads the owner's RangeStart to RangeEnd; both are read once when the machine starts, so
    /// range changes made during the await do not affect this load.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct RefreshAsyncStateMachine : IAsyncStateMachine
    {
        public int State;
        public AsyncTaskMethodBuilder Builder;
        public DataChartControl Owner;
        private TaskAwaiter awaiter;

        void IAsyncStateMachine.MoveNext()
        {
            int state = State;
            DataChartControl owner = Owner;
            try
            {
                TaskAwaiter loadAwaiter;
                if (state != 0)
                {
                    new DataLogger2();
                    loadAwaiter = owner.LoadRangeAsync(owner.RangeStart, owner.RangeEnd).GetAwaiter();
                    if (!loadAwaiter.IsCompleted)
                    {
                        State = 0;
                        awaiter = loadAwaiter;
                        Builder.AwaitUnsafeOnCompleted(ref loadAwaiter, ref this);
                        return;
                    }
                }
                else
                {
                    loadAwaiter = awaiter;
                    awaiter = default(TaskAwaiter);
                    State = -1;
                }
                loadAwaiter.GetResult();
            }
            catch (Exception ex)
            {
                State = -2;
                Builder.SetException(ex);
                return;
            }
            State = -2;
            Builder.SetResult();
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }
    }

    /// <summary>
    /// Each invocation flips TopMost on the captured form, so two clicks restore the original
    /// setting.
    /// </summary>
    private sealed class TopMostMenuState
    {
        public Form Host;

        internal void OnToggleTopMost(object sender, EventArgs e)
        {
            Host.TopMost = !Host.TopMost;
        }
    }

    /// <summary>
    /// Binds one LogPageGraphSetup to the owner, so each menu handler acts on that setup.
    /// </summary>
    private sealed class GraphSetupHandlers
    {
        public LogPageGraphSetup Setup;
        public DataChartControl Owner;

        /// <summary>
        /// EnsureDefaultPage is called before SelectPage with the captured setup.
        /// </summary>
        internal void OnEditSetup(object sender, EventArgs e)
        {
            Owner.EnsureDefaultPage();
            Owner.SelectPage(Setup);
        }

        /// <summary>
        /// Calls Owner.RemovePage for the captured setup.
        /// </summary>
        internal void OnOpenSetup(object sender, EventArgs e)
        {
            Owner.RemovePage(Setup);
        }

        /// <summary>
        /// Drops the setup from GraphSetups and from the page manager, then resets the channel list
        /// and plots so the removed page's series stop showing.
        /// </summary>
        internal void OnRemoveSetup(object sender, EventArgs e)
        {
            Owner.GraphSetups.Remove(Setup);
            Owner.pageManager.RemovePage(Setup);
            Owner.pageManager.ResetChannelListAndPlots();
        }

        internal void OnDuplicateSetup(object sender, EventArgs e)
        {
            // Calls Owner.RenamePage for the captured setup.
            Owner.RenamePage(Setup);
        }
    }

    /// <summary>
    /// Flat list of series placed on a grid by Column and Row and tagged with a PageId. GetSeries
    /// throws ArgumentOutOfRangeException for an index outside the list.
    /// </summary>
    private sealed class GraphSeriesList
    {
        public List<LogPlotSeries> Series = new List<LogPlotSeries>();

        public LogPlotSeries GetSeries(int index)
        {
            return Series[index];
        }

        public void AddSeries(string name, string unit, int column, int row, Color color, int pageId)
        {
            LogPlotSeries series = new LogPlotSeries();
            series.Name = name;
            series.Unit = unit;
            series.Column = column;
            series.Row = row;
            series.Color = color;
            series.PageId = pageId;
            Series.Add(series);
        }

        /// <summary>
        /// The result never drops below 1: an empty list gives 1, and rows 0, 3 and 2 give 3.
        /// </summary>
        public int MaxRow()
        {
            int maxRow = 1;
            foreach (LogPlotSeries series in Series)
            {
                if (series.Row > maxRow)
                {
                    maxRow = series.Row;
                }
            }
            return maxRow;
        }

        /// <summary>
        /// Same floor as MaxRow: columns 0 and 1 give 1, and columns 1 and 4 give 4.
        /// </summary>
        public int MaxColumn()
        {
            int maxColumn = 1;
            foreach (LogPlotSeries series in Series)
            {
                if (series.Column > maxColumn)
                {
                    maxColumn = series.Column;
                }
            }
            return maxColumn;
        }

        public sealed class LogPlotSeries
        {
            public string Name;
            public string Unit;
            public int Column;
            public int Row;
            public Color Color;
            public int PageId;
            /// <summary>
            /// Starts as an empty Rectangle; anyone can read it, but only code in this assembly can
            /// change it through SetBounds.
            /// </summary>
            private Rectangle bounds;

            public Rectangle GetBounds()
            {
                return bounds;
            }

            internal void SetBounds(Rectangle value)
            {
                bounds = value;
            }
        }
    }

    /// <summary>
    /// Backs an async void event handler that awaits RefreshAsync(Sender, Args). A fault goes
    /// through AsyncVoidMethodBuilder to the synchronization context, not back to the event's
    /// caller.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct EventStateMachine : IAsyncStateMachine
    {
        public int State;
        public AsyncVoidMethodBuilder Builder;
        public DataChartControl Owner;
        public object Sender;
        public EventArgs Args;
        private TaskAwaiter awaiter;

        void IAsyncStateMachine.MoveNext()
        {
            int state = State;
            DataChartControl owner = Owner;
            try
            {
                TaskAwaiter refreshAwaiter;
                if (state != 0)
                {
                    refreshAwaiter = owner.RefreshAsync(Sender, Args).GetAwaiter();
                    if (!refreshAwaiter.IsCompleted)
                    {
                        State = 0;
                        awaiter = refreshAwaiter;
                        Builder.AwaitUnsafeOnCompleted(ref refreshAwaiter, ref this);
                        return;
                    }
                }
                else
                {
                    refreshAwaiter = awaiter;
                    awaiter = default(TaskAwaiter);
                    State = -1;
                }
                refreshAwaiter.GetResult();
            }
            catch (Exception ex)
            {
                State = -2;
                Builder.SetException(ex);
                return;
            }
            State = -2;
            Builder.SetResult();
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }
    }

    /// <summary>
    /// Holds the progress dialog, its cancellation token and the request for a text-log run. Status
    /// text is appended to the dialog, progress sets its value, and completion closes it.
    /// </summary>
    private sealed class PlotSession
    {
        public AppForm Plot;
        public CancellationToken CancelToken;
        public LogRequestState Request;

        internal void OnSeriesNameChanged(object sender, string text)
        {
            Plot.AppendLog(text);
        }

        internal void OnSeriesIndexChanged(object sender, int value)
        {
            Plot.SetProgressValue(value);
        }

        internal void OnPlotClosed(object sender, EventArgs e)
        {
            Plot.Close();
        }

        /// <summary>
        /// Attached to the dialog's Loaded event, so row writing starts once the dialog loads. It
        /// writes StartIndex to EndIndex of the owner's Log with the dialog's token. Being async
        /// void, a fault here does not reach the state machine awaiting the flush.
        /// </summary>
        internal async void OnPlotRefreshed(object sender, EventArgs e)
        {
            await Request.Logger.WriteRowsAsync(Request.Owner.Log, Request.StartIndex, Request.EndIndex, CancelToken);
        }
    }

    /// <summary>
    /// Matches series of the LogPlotControl library type, not the nested
    /// GraphSeriesList.LogPlotSeries, whose plot bounds contain the captured mouse location.
    /// </summary>
    private sealed class MouseHitTester
    {
        public MouseEventArgs MouseArgs;

        internal bool ContainsMouse(FenleLin.Controls.LogPlotControl.LogPlotSeries series)
        {
            return series.GetPlotBounds().Contains(MouseArgs.Location);
        }
    }

    private sealed class GraphSeriesFilter
    {
        public GraphSeriesList SeriesList;
        public int VisibleLimit;
        public LegendLayoutContext SetupContext;
        public Func<GraphSeriesList.LogPlotSeries, bool> Filter;

        /// <summary>
        /// True only when the series' PageId equals the owner's HighlightChannel and its position
        /// in SeriesList is greater than VisibleLimit minus ScaleInt(2). For example, if
        /// ScaleInt(2) returns 2 and VisibleLimit is 10, only indices 9 and above pass. IndexOf
        /// scans the list on every call.
        /// </summary>
        internal bool MatchesSeries(GraphSeriesList.LogPlotSeries series)
        {
            if (series.PageId != SetupContext.Owner.HighlightChannel)
            {
                return false;
            }
            return SeriesList.Series.IndexOf(series) > VisibleLimit - ScaleManager.ScaleInt(2);
        }
    }

    /// <summary>
    /// Captures a reference-time value together with a FileMenuState, reaching both the log handler
    /// and the owner through that object.
    /// </summary>
    private sealed class ChannelMenuState
    {
        public int RefTime;
        public FileMenuState LogHandler;

        internal void OnCompareRequested(object sender, EventArgs e)
        {
            // The reference item is set first, then the owner reloads its data, and only then is
            // compare data added to the log.
            LogHandler.LogHandler.RefTimeDataItem = RefTime;
            LogHandler.Owner.LoadData();
            LogHandler.LogHandler.AddCompareDataToLog();
        }
    }

    /// <summary>
    /// Shared request for a logging run; after the -1 substitution, EndIndex holds the inclusive
    /// last row.
    /// </summary>
    private sealed class LogRequestState
    {
        public DataLogger2 Logger;
        public DataChartControl Owner;
        public int StartIndex;
        public int EndIndex;
    }

    /// <summary>
    /// Gives GraphSeriesFilter access to the owner through its SetupContext field.
    /// </summary>
    private sealed class LegendLayoutContext
    {
        public int Index;
        public DataChartControl Owner;
    }
}
