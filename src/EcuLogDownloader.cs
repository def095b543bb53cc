/*
 * Keeps two lists of discovered devices and reports changes to them through events. The primary
 * list comes from USB and connection-service enumeration, and the secondary list comes from a
 * network scan. Start launches two background loops: one refreshes the primary list every 500 ms,
 * the other scans for the secondary list every 10 s while enabled, and both skip work while
 * settings.IsOnline is true. Each refresh tries a one-slot semaphore with zero timeout, so an
 * overlapping call returns at once instead of queueing. Update methods swap list references under
 * the `sync` lock, and readers receive copies. Every event is posted to the synchronization
 * context captured at construction.
 */
using FenleLin.ECUCom;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

public sealed class EcuLogDownloader : IDisposable
{
    /// <summary>
    /// Captures the creating thread's context so events reach handlers there; without one, the base
    /// SynchronizationContext posts callbacks to the thread pool.
    /// </summary>
    public EcuLogDownloader(ECUSettingsHandler settingsHandler)
    {
        settings = settingsHandler ?? throw new ArgumentNullException(nameof(settingsHandler));
        context = SynchronizationContext.Current ?? new SynchronizationContext();
    }

    /// <summary>
    /// A list counts as fresh for three seconds after its last completed update; DateTime.MinValue
    /// timestamps make it stale at once.
    /// </summary>
    static readonly TimeSpan FreshnessWindow = TimeSpan.FromSeconds(3);
    /// <summary>
    /// Lock-free subscribe: combine with the value just read, and publish only if CompareExchange
    /// finds the field unchanged; otherwise retry with the newer delegate, so two threads
    /// subscribing together never lose a handler. Every add and remove pair below uses the same
    /// loop.
    /// </summary>
    public void AddLogChanged(EventHandler<ResultEventArgs> handler)
    {
        EventHandler<ResultEventArgs> current = logChanged, expected;
        do
        {
            expected = current;
            var updated = (EventHandler<ResultEventArgs>)Delegate.Combine(expected, handler);
            current = System.Threading.Interlocked.CompareExchange(ref logChanged, updated, expected);
        } while (current != expected);
    }
    /// <summary>
    /// Delegate.Remove returns null once the last handler is gone, which the Raise methods test
    /// for; removing a handler that was never added leaves the delegate as it was.
    /// </summary>
    public void RemoveLogChanged(EventHandler<ResultEventArgs> handler)
    {
        EventHandler<ResultEventArgs> current = logChanged, expected;
        do
        {
            expected = current;
            var updated = (EventHandler<ResultEventArgs>)Delegate.Remove(expected, handler);
            current = System.Threading.Interlocked.CompareExchange(ref logChanged, updated, expected);
        } while (current != expected);
    }
    /// <summary>
    /// stateChanged fires only when the combined lists go from empty to non-empty or back, carrying
    /// the new state.
    /// </summary>
    public void AddStateChanged(EventHandler<BoolEventArgs> handler)
    {
        EventHandler<BoolEventArgs> current = stateChanged, expected;
        do
        {
            expected = current;
            var updated = (EventHandler<BoolEventArgs>)Delegate.Combine(expected, handler);
            current = System.Threading.Interlocked.CompareExchange(ref stateChanged, updated, expected);
        } while (current != expected);
    }
    public void RemoveStateChanged(EventHandler<BoolEventArgs> handler)
    {
        EventHandler<BoolEventArgs> current = stateChanged, expected;
        do
        {
            expected = current;
            var updated = (EventHandler<BoolEventArgs>)Delegate.Remove(expected, handler);
            current = System.Threading.Interlocked.CompareExchange(ref stateChanged, updated, expected);
        } while (current != expected);
    }
    /// <summary>
    /// statusChanged reports the start (true) and end (false) of each primary fetch or secondary
    /// scan.
    /// </summary>
    public void AddStatusChanged(EventHandler<ItemChangedEventArgs> handler)
    {
        EventHandler<ItemChangedEventArgs> current = statusChanged, expected;
        do
        {
            expected = current;
            var updated = (EventHandler<ItemChangedEventArgs>)Delegate.Combine(expected, handler);
            current = System.Threading.Interlocked.CompareExchange(ref statusChanged, updated, expected);
        } while (current != expected);
    }
    public void RemoveStatusChanged(EventHandler<ItemChangedEventArgs> handler)
    {
        EventHandler<ItemChangedEventArgs> current = statusChanged, expected;
        do
        {
            expected = current;
            var updated = (EventHandler<ItemChangedEventArgs>)Delegate.Remove(expected, handler);
            current = System.Threading.Interlocked.CompareExchange(ref statusChanged, updated, expected);
        } while (current != expected);
    }
    /// <summary>
    /// entryAdded fires for each unit as the scan reports it, before the scan has finished.
    /// </summary>
    public void AddEntryAdded(EventHandler<ValueEventArgs> handler)
    {
        EventHandler<ValueEventArgs> current = entryAdded, expected;
        do
        {
            expected = current;
            var updated = (EventHandler<ValueEventArgs>)Delegate.Combine(expected, handler);
            current = System.Threading.Interlocked.CompareExchange(ref entryAdded, updated, expected);
        } while (current != expected);
    }
    public void RemoveEntryAdded(EventHandler<ValueEventArgs> handler)
    {
        EventHandler<ValueEventArgs> current = entryAdded, expected;
        do
        {
            expected = current;
            var updated = (EventHandler<ValueEventArgs>)Delegate.Remove(expected, handler);
            current = System.Threading.Interlocked.CompareExchange(ref entryAdded, updated, expected);
        } while (current != expected);
    }
    /// <summary>
    /// faulted carries the list kind and the exception; the loops keep running after reporting one.
    /// </summary>
    public void AddFaulted(EventHandler<FailureEventArgs> handler)
    {
        EventHandler<FailureEventArgs> current = faulted, expected;
        do
        {
            expected = current;
            var updated = (EventHandler<FailureEventArgs>)Delegate.Combine(expected, handler);
            current = System.Threading.Interlocked.CompareExchange(ref faulted, updated, expected);
        } while (current != expected);
    }
    public void RemoveFaulted(EventHandler<FailureEventArgs> handler)
    {
        EventHandler<FailureEventArgs> current = faulted, expected;
        do
        {
            expected = current;
            var updated = (EventHandler<FailureEventArgs>)Delegate.Remove(expected, handler);
            current = System.Threading.Interlocked.CompareExchange(ref faulted, updated, expected);
        } while (current != expected);
    }

    /// <summary>
    /// Guards both list fields; the update methods swap the references, so readers must copy inside
    /// this lock.
    /// </summary>
    readonly object sync = new object();
    List<ItemDescriptor> primaryEntries = new List<ItemDescriptor>();
    List<ItemDescriptor> secondaryEntries = new List<ItemDescriptor>();
    /// <summary>
    /// MinValue marks a list that has never been updated, or was cleared, so the next refresh
    /// treats it as stale.
    /// </summary>
    DateTime primaryUpdatedUtc = DateTime.MinValue;
    DateTime secondaryUpdatedUtc = DateTime.MinValue;
    /// <summary>
    /// Each gate has one slot and is only tried with zero timeout, so at most one fetch and one
    /// scan run at a time.
    /// </summary>
    readonly SemaphoreSlim primaryGate = new SemaphoreSlim(1, 1);
    readonly SemaphoreSlim secondaryGate = new SemaphoreSlim(1, 1);
    /// <summary>
    /// Volatile because IsBusy and RefreshAsync read these flags without taking the lock.
    /// </summary>
    volatile bool fetchingPrimary;
    volatile bool downloading;
    bool started = false;
    CancellationTokenSource cancellation;
    Task pollTask;
    Task monitorTask;
    bool disposed = false;
    public bool HasEntries()
    {
        lock (sync) return primaryEntries.Count > 0 || secondaryEntries.Count > 0;
    }
    public int GetEntryCount()
    {
        lock (sync) return primaryEntries.Count + secondaryEntries.Count;
    }
    /// <summary>
    /// Returns a copy so callers can enumerate while a background update swaps the list.
    /// </summary>
    public IReadOnlyList<ItemDescriptor> GetPrimaryEntries()
    {
        lock (sync) return primaryEntries.ToList().AsReadOnly();
    }
    public IReadOnlyList<ItemDescriptor> GetSecondaryEntries()
    {
        lock (sync) return secondaryEntries.ToList().AsReadOnly();
    }
    /// <summary>
    /// Primary entries come first; both lists are read under one lock so they come from the same
    /// moment.
    /// </summary>
    public IReadOnlyList<ItemDescriptor> GetAllEntries()
    {
        lock (sync)
        {
            var all = new List<ItemDescriptor>();
            all.AddRange(primaryEntries);
            all.AddRange(secondaryEntries);
            return all.AsReadOnly();
        }
    }
    public bool IsStarted() => started;
    public bool IsFetchingPrimary() => fetchingPrimary;
    public bool IsDownloading() => downloading;
    public bool IsBusy() => fetchingPrimary || downloading;
    /// <summary>
    /// Strict comparison: with an update at t = 10.0 s, a check at 12.5 s (2.5 s elapsed) is fresh,
    /// but at 13.0 s (exactly 3 s) it is not.
    /// </summary>
    public bool IsPrimaryFresh()
    {
        DateTime now = DateTime.UtcNow;
        return now - primaryUpdatedUtc < FreshnessWindow;
    }
    public bool IsSecondaryFresh()
    {
        DateTime now = DateTime.UtcNow;
        return now - secondaryUpdatedUtc < FreshnessWindow;
    }
    public bool AreEntriesFresh() => IsPrimaryFresh() && IsSecondaryFresh();
    public bool IsEnabled() => enabled;
    /// <summary>
    /// Disabling clears the secondary list and its timestamp and raises the matching events.
    /// Enabling starts no scan; the monitor loop or a refresh picks it up later.
    /// </summary>
    public void SetEnabled(bool value)
    {
        if (enabled == value) return;
        enabled = value;
        if (!value)
        {
            ClearSecondary();
        }
    }
    /// <summary>
    /// The token source is created before the tasks; the poll loop reads cancellation.Token when
    /// its task starts. A second call while started does nothing.
    /// </summary>
    public void Start()
    {
        if (started) return;
        cancellation = new CancellationTokenSource();
        started = true;
        pollTask = Task.Run(() => StartPollLoop());
        monitorTask = Task.Run(() => MonitorLoopAsync(cancellation.Token));
    }
    /// <summary>
    /// Cancels both loops and waits at most 2000 ms. Task.WaitAll with a timeout returns rather
    /// than throws when time runs out, and an AggregateException from a task that ended by
    /// cancellation is absorbed.
    /// </summary>
    public void Stop()
    {
        if (!started) return;
        started = false;
        cancellation?.Cancel();
        try
        {
            var tasks = new Task[] { pollTask, monitorTask };
            var running = tasks.Where(task => task != null).ToArray();
            Task.WaitAll(running, 2000);
        }
        catch (AggregateException) { }
        cancellation?.Dispose();
        cancellation = null;
    }
    /// <summary>
    /// Returns true if it called a fetch or scan; the flag is set even when the gate was already
    /// held and the call returned at once. The primary side is skipped while fresh or already
    /// fetching. If a scan is running, it waits in 100 ms steps until that scan ends or the token
    /// is cancelled, in which case Task.Delay throws. While IsOnline is true it returns false
    /// without doing anything.
    /// </summary>
    public async Task<bool> RefreshAsync(CancellationToken token)
    {
        bool refreshed = false;
        if (settings.IsOnline) return refreshed;
        if (!IsPrimaryFresh())
        {
            if (!fetchingPrimary)
            {
                await FetchPrimaryAsync(token);
                refreshed = true;
            }
        }
        if (enabled)
        {
            if (!IsSecondaryFresh() && !downloading)
            {
                await ScanSecondaryAsync(token);
                refreshed = true;
            }
            else if (downloading)
            {
                while (downloading && !token.IsCancellationRequested)
                {
                    await Task.Delay(100, token);
                }
            }
        }
        return refreshed;
    }
    /// <summary>
    /// Ignores freshness and runs the fetch and scan concurrently; the gates still drop either one
    /// if it is already in progress.
    /// </summary>
    public async Task RefreshAllAsync(CancellationToken token)
    {
        if (settings.IsOnline) return;
        Task fetch = FetchPrimaryAsync(token);
        if (enabled)
        {
            Task scan = ScanSecondaryAsync(token);
            await Task.WhenAll(fetch, scan);
        }
        else
        {
            await fetch;
        }
    }
    /// <summary>
    /// Resetting both timestamps makes the next refresh run immediately. Events fire only if
    /// something was removed, and the state then becomes false.
    /// </summary>
    public void Clear()
    {
        bool hadEntries;
        lock (sync)
        {
            hadEntries = primaryEntries.Count > 0 || secondaryEntries.Count > 0;
            primaryEntries.Clear();
            secondaryEntries.Clear();
            primaryUpdatedUtc = DateTime.MinValue;
            secondaryUpdatedUtc = DateTime.MinValue;
        }
        if (hadEntries)
        {
            RaiseListChanged(EditorDocument.All);
            RaiseStateChanged(false);
        }
    }

    /// <summary>
    /// A fetch error is reported and the loop continues after the delay. If the token is cancelled
    /// during the delay inside the catch block, that OperationCanceledException leaves the loop,
    /// and Stop absorbs it.
    /// </summary>
    async Task PollLoopAsync(CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            try
            {
                if (!settings.IsOnline)
                {
                    await FetchPrimaryAsync(token);
                }
                await Task.Delay(500, token);
            }
            catch (OperationCanceledException) { break; }
            catch (Exception ex)
            {
                RaiseFault(EditorDocument.Primary, ex);
                await Task.Delay(500, token);
            }
        }
    }
    /// <summary>
    /// Same structure as the poll loop with a 10 s period; disabling takes effect at the next
    /// iteration.
    /// </summary>
    async Task MonitorLoopAsync(CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            try
            {
                if (!settings.IsOnline && enabled)
                {
                    await ScanSecondaryAsync(token);
                }
                await Task.Delay(10000, token);
            }
            catch (OperationCanceledException) { break; }
            catch (Exception ex)
            {
                RaiseFault(EditorDocument.Secondary, ex);
                await Task.Delay(10000, token);
            }
        }
    }
    /// <summary>
    /// WaitAsync(0) returns false when another fetch holds the gate, so this call is dropped; it
    /// throws if the token is already cancelled. The finally block is reached only after the gate
    /// is taken, so Release always pairs with a successful wait.
    /// </summary>
    async Task FetchPrimaryAsync(CancellationToken token)
    {
        if (!await primaryGate.WaitAsync(0, token)) return;
        try
        {
            fetchingPrimary = true;
            RaiseStatusChanged(EditorDocument.Primary, true);
            var found = new List<ItemDescriptor>();
            try
            {
                // Each source is tried on its own. A failing source contributes nothing, so its
                // devices drop out of the list on this pass while the other source's results are
                // still applied.
                List<ItemDescriptor> usbDevices = await UsbConnection.GetDeviceListAsync(null, default(CancellationToken));
                found.AddRange(usbDevices);
            }
            catch (Exception ex) { RaiseFault(EditorDocument.Primary, ex); }
            try
            {
                List<ItemDescriptor> devices = await EcuConnectionService.ListDevicesAsync(null, default(CancellationToken));
                found.AddRange(devices);
            }
            catch (Exception ex) { RaiseFault(EditorDocument.Primary, ex); }
            // The device calls receive no token, so cancellation is checked only after both
            // return, and the results are then discarded.
            if (!token.IsCancellationRequested)
            {
                UpdatePrimary(found);
                primaryUpdatedUtc = DateTime.UtcNow;
            }
        }
        finally
        {
            fetchingPrimary = false;
            RaiseStatusChanged(EditorDocument.Primary, false);
            primaryGate.Release();
        }
    }
    /// <summary>
    /// enabled is checked again after taking the gate, since SetEnabled(false) may run while
    /// waiting. OperationCanceledException is rethrown so the monitor loop can end;
    /// UnauthorizedAccessException is reported with an extra message.
    /// </summary>
    async Task ScanSecondaryAsync(CancellationToken token)
    {
        if (!enabled) return;
        if (!await secondaryGate.WaitAsync(0, token)) return;
        try
        {
            if (!enabled) return;
            Console.WriteLine("[DEBUG] Starting enet scan...");
            downloading = true;
            RaiseStatusChanged(EditorDocument.Secondary, true);
            var found = new List<ItemDescriptor>();
            void Collect(ItemDescriptor item)
            {
                // The lock on found covers Report being called from several threads at once.
                lock (found) found.Add(item);
                RaiseEntryAdded(item);
            }
            // Collect runs on the reporting thread before Report returns, so every unit is in
            // the list when the scan completes.
            var progress = new InlineProgress(Collect);
            await EcuUdpConnection.ScanNetworksAsync(progress, token);
            // Results are discarded if the scan was cancelled or disabled midway, although
            // entryAdded events have already been posted for the units found.
            if (!token.IsCancellationRequested && enabled)
            {
                UpdateSecondary(found);
                secondaryUpdatedUtc = DateTime.UtcNow;
            }
        }
        catch (OperationCanceledException) { throw; }
        catch (UnauthorizedAccessException ex)
        {
            RaiseFault(EditorDocument.Secondary, ex, "Permission denied. Try running as administrator.");
        }
        catch (Exception ex)
        {
            RaiseFault(EditorDocument.Secondary, ex);
        }
        finally
        {
            downloading = false;
            RaiseStatusChanged(EditorDocument.Secondary, false);
            secondaryGate.Release();
        }
    }
    /// <summary>
    /// Change and state flip are computed under the lock, and events are raised after it is
    /// released. Example: both lists empty, incoming has 2 items, so changed is true, hadAny is
    /// false and hasAny is true, and StateChanged(true) fires. The incoming list is adopted by
    /// reference.
    /// </summary>
    void UpdatePrimary(List<ItemDescriptor> entries)
    {
        bool changed, stateFlipped, hasAny;
        lock (sync)
        {
            bool hadAny = primaryEntries.Count > 0 || secondaryEntries.Count > 0;
            changed = !SameEntries(primaryEntries, entries);
            if (changed)
                primaryEntries = entries;
            hasAny = primaryEntries.Count > 0 || secondaryEntries.Count > 0;
            stateFlipped = hadAny != hasAny;
        }
        if (changed)
            RaiseListChanged(EditorDocument.Primary);
        if (stateFlipped)
            RaiseStateChanged(hasAny);
    }
    void UpdateSecondary(List<ItemDescriptor> entries)
    {
        bool changed, stateFlipped, hasAny;
        lock (sync)
        {
            bool hadAny = primaryEntries.Count > 0 || secondaryEntries.Count > 0;
            changed = !SameEntries(secondaryEntries, entries);
            if (changed)
                secondaryEntries = entries;
            hasAny = primaryEntries.Count > 0 || secondaryEntries.Count > 0;
            stateFlipped = hadAny != hasAny;
        }
        if (changed)
            RaiseListChanged(EditorDocument.Secondary);
        if (stateFlipped)
            RaiseStateChanged(hasAny);
    }
    /// <summary>
    /// The timestamp is reset even when the list was already empty, so the next enabled refresh
    /// scans immediately.
    /// </summary>
    void ClearSecondary()
    {
        bool cleared, stateFlipped, hasAny;
        lock (sync)
        {
            bool hadAny = primaryEntries.Count > 0 || secondaryEntries.Count > 0;
            cleared = secondaryEntries.Count > 0;
            if (cleared)
                secondaryEntries = new List<ItemDescriptor>();
            secondaryUpdatedUtc = DateTime.MinValue;
            hasAny = primaryEntries.Count > 0 || secondaryEntries.Count > 0;
            stateFlipped = hadAny != hasAny;
        }
        if (cleared)
            RaiseListChanged(EditorDocument.Secondary);
        if (stateFlipped)
            RaiseStateChanged(hasAny);
    }
    /// <summary>
    /// Compares the lists as sorted multisets of description strings, ignoring order: [A,B] and
    /// [B,A] match, while [A,A] and [A,B] do not. Items with equal descriptions count as equal even
    /// if other properties differ.
    /// </summary>
    bool SameEntries(List<ItemDescriptor> current, List<ItemDescriptor> incoming)
    {
        if (current.Count != incoming.Count) return false;
        var currentKeys = current.Select(PrimaryKey).OrderBy(key => key).ToList();
        var incomingKeys = incoming.Select(SecondaryKey).OrderBy(key => key).ToList();
        return currentKeys.SequenceEqual(incomingKeys);
    }
    /// <summary>
    /// The prefixes keep a detailed entry and a plain one with the same text from producing equal
    /// keys.
    /// </summary>
    string DescribeEntry(ItemDescriptor item)
    {
        if (item == null) return "Unknown COM device";
        if (item is DetailedLogEntry detailed)
        {
            return "COM: " + detailed.GetLabel();
        }
        return "Serial: " + item.GetTitle();
    }
    /// <summary>
    /// The handler field and both lists are read when the posted callback runs, not when it is
    /// raised, so the snapshot may already include later updates.
    /// </summary>
    void RaiseListChanged(EditorDocument kind)
    {
        context.Post(o =>
        {
            EventHandler<ResultEventArgs> handler = logChanged;
            if (handler == null) return;
            handler(this, new ResultEventArgs(kind, GetPrimaryEntries(), GetSecondaryEntries()));
        }, null);
    }
    void RaiseStateChanged(bool active)
    {
        context.Post(o =>
        {
            EventHandler<BoolEventArgs> handler = stateChanged;
            if (handler == null) return;
            handler(this, new BoolEventArgs(active));
        }, null);
    }
    void RaiseStatusChanged(EditorDocument kind, bool active)
    {
        context.Post(o =>
        {
            EventHandler<ItemChangedEventArgs> handler = statusChanged;
            if (handler == null) return;
            handler(this, new ItemChangedEventArgs(kind, active));
        }, null);
    }
    void RaiseEntryAdded(ItemDescriptor item)
    {
        context.Post(o =>
        {
            EventHandler<ValueEventArgs> handler = entryAdded;
            if (handler == null) return;
            handler(this, new ValueEventArgs(item));
        }, null);
    }
    void RaiseFault(EditorDocument kind, Exception exception)
    {
        context.Post(o =>
        {
            EventHandler<FailureEventArgs> handler = faulted;
            if (handler == null) return;
            handler(this, new FailureEventArgs(kind, exception));
        }, null);
    }
    /// <summary>
    /// The same as the overload above, with a caller-supplied message passed in the event
    /// arguments.
    /// </summary>
    void RaiseFault(EditorDocument kind, Exception exception, string message)
    {
        context.Post(o =>
        {
            EventHandler<FailureEventArgs> handler = faulted;
            if (handler == null) return;
            handler(this, new FailureEventArgs(kind, exception, message));
        }, null);
    }
    /// <summary>
    /// Calls after the first do nothing. Stop runs first so the loops are cancelled before the
    /// gates are disposed.
    /// </summary>
    public void Dispose()
    {
        if (disposed) return;
        disposed = true;
        Stop();
        primaryGate?.Dispose();
        secondaryGate?.Dispose();
    }
    Task StartPollLoop() => PollLoopAsync(cancellation.Token);
    /// <summary>
    /// Progress&lt;T&gt; normally posts each report through its captured context; overriding
    /// OnReport calls the callback directly instead.
    /// </summary>
    private sealed class InlineProgress : Progress<ItemDescriptor>
    {
        readonly Action<ItemDescriptor> report;
        public InlineProgress(Action<ItemDescriptor> report) { this.report = report; }
        protected override void OnReport(ItemDescriptor value) => report(value);
    }
    /// <summary>
    /// Both key functions use DescribeEntry, so SameEntries compares the two lists on the same
    /// description text.
    /// </summary>
    string PrimaryKey(ItemDescriptor item) => DescribeEntry(item);
    string SecondaryKey(ItemDescriptor item) => DescribeEntry(item);

    readonly ECUSettingsHandler settings;
    readonly SynchronizationContext context;
    EventHandler<ResultEventArgs> logChanged;
    EventHandler<BoolEventArgs> stateChanged;
    EventHandler<ItemChangedEventArgs> statusChanged;
    EventHandler<ValueEventArgs> entryAdded;
    EventHandler<FailureEventArgs> faulted;
    /// <summary>
    /// Starts true; volatile because the background loops read it without the lock.
    /// </summary>
    private volatile bool enabled = true;
}
