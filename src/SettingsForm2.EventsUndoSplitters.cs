/*
 * Handles the settings form's runtime events: settings load results, realtime updates, connect and
 * disconnect, and the drags of three layout splitters. It also keeps an undo/redo list of XML
 * snapshots of the settings and offers thread-safe add/remove methods for the form's delegate
 * fields. The undo list and undoIndex are shared by SaveUndoState, Undo and Redo, and undoIndex
 * always points at the snapshot that matches what is on screen. Splitter handlers resize rows 2
 * and 3 and column 0 of mainLayout within scaled minimums. Expansion module versions are parsed
 * from raw bytes, then checked one module at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FenleLin.ECUCom;
using ControllerId = FenleLin.ECUCom.ECUSetting.ControllerId;

public sealed partial class SettingsForm2 : Form
{
    /// <summary>
    /// Shows either the background panel or the action button, depending on PollingActive. Each
    /// change is handed to AppUtilities.InvokeOnUiThread along with the control it touches.
    /// </summary>
    private void UpdateOverlayVisibility()
    {
        if (PollingActive)
        {
            AppUtilities.InvokeOnUiThread(backgroundPanel, delegate
            {
                backgroundPanel.Visible = false;
            });
            AppUtilities.InvokeOnUiThread(actionButton, ShowActionButton);
            return;
        }

        AppUtilities.InvokeOnUiThread(backgroundPanel, delegate
        {
            backgroundPanel.Visible = true;
        });
        AppUtilities.InvokeOnUiThread(actionButton, delegate
        {
            actionButton.Visible = false;
        });

        // With no selector, or a selector with no entries, the background shows a grayed copy of
        // the same bitmap used in the normal case below.
        if (ecuSelector == null || !ecuSelector.HasEntries())
        {
            AppUtilities.InvokeOnUiThread(backgroundPanel, delegate
            {
                Image image = AppUtilities.ToDisabledImage(ImageResources.GetBitmap16());
                backgroundPanel.BackgroundImage = image;
            });
            return;
        }

        AppUtilities.InvokeOnUiThread(backgroundPanel, delegate
        {
            backgroundPanel.BackgroundImage = ImageResources.GetBitmap16();
        });
    }

    private void OnSettingsLoaded(object sender, ResultEventArgs e)
    {
        // A successful load clears suppressPrompts, which OnSettingsError sets, so later prompts
        // are allowed again.
        suppressPrompts = false;
        UpdateOverlayVisibility();
        TrySelectSingleTarget();
        Console.WriteLine(string.Format(StringLookup.GetString(-766489197), e.PrimaryItems().Count, e.SecondaryItems().Count));
    }

    private void OnSettingsError(object sender, FailureEventArgs e)
    {
        suppressPrompts = true;
        EcuLog.LogMTuneError(StringLookup.GetString(-766489012) + e.GetMessage());
    }

    /// <summary>
    /// Starts logging of every realtime item at the active log's current rate, stamped with the
    /// current Unix time in whole seconds. The overlay buttons swap only when the start reports
    /// success.
    /// </summary>
    private void OnLoggingTick(object sender, EventArgs e)
    {
        List<int> itemIndexes = RealtimeData.GetAllItemsIndexList();
        double loggingRate = graphCollection.ActiveLog.LoggingRate;
        DateTimeOffset now = DateTimeOffset.UtcNow;

        if (loggingHelper.StartLoggingWithDialog(RealtimeData, SettingsHandler, itemIndexes, loggingRate, (ulong)now.ToUnixTimeSeconds(), true))
        {
            primaryOverlayButton.Visible = true;
            tertiaryOverlayButton.Visible = false;
        }
    }

    /// <summary>
    /// Reverses the button swap made by OnLoggingTick and closes the logging helper.
    /// </summary>
    private void HideOverlayButtons(object sender, EventArgs e)
    {
        primaryOverlayButton.Visible = false;
        tertiaryOverlayButton.Visible = true;
        loggingHelper.Close();
    }

    public void OnUndoCheck(object sender, EventArgs e)
    {
        // Changes made before initialization finishes are never recorded as undo steps.
        if (!isInitialized)
            return;

        if (SettingsHandler.IsSettingsChangedSinceLastUndoSave())
        {
            SaveUndoState();
        }
    }

    /// <summary>
    /// Marks the current settings as the new baseline and leaves a single snapshot at index 0, so
    /// Undo beeps until a new change is saved.
    /// </summary>
    public void ResetUndoHistory()
    {
        SettingsHandler.SettingsChangedSinceLastUndoSave_SaveCurrentState();
        undoHistory.Clear();
        SaveUndoState();
    }

    private void SaveUndoState()
    {
        // A new change after one or more undos drops the redo branch. Example: 5 snapshots with
        // undoIndex 2 removes 2 entries starting at index 3, leaving 3.
        if (undoIndex < (undoHistory.Count - 1))
        {
            Int32 removeStart = (undoIndex + 1);
            Int32 removeCount = undoHistory.Count - removeStart;

            undoHistory.RemoveRange(removeStart, removeCount);
        }

        SettingsSnapshot newSnapshot = new SettingsSnapshot();

        newSnapshot.First = SettingsHandler.SaveSettingsToXMLString();
        // The file name is kept with the snapshot so Undo and Redo can reselect the matching node.
        newSnapshot.Second = currentFileName;

        undoHistory.Add(newSnapshot);

        // Snapshots can take up a lot of memory,
        // so drop the oldest ten once more than 70 are kept
        if (undoHistory.Count > 70)
            undoHistory.RemoveRange(0, 10);

        // After trimming, the index is recomputed from the count. Adding the 71st snapshot trims
        // to 61, giving undoIndex 60.
        undoIndex = undoHistory.Count - 1;
    }

    private void Undo()
    {
        // Records any unsaved edit first, so the state being left is on the list and Redo can
        // return to it.
        OnUndoCheck(null, null);

        if (undoIndex >= 1)
        {
            // The node selected is the one stored with the snapshot being left, while the settings
            // loaded come from the snapshot before it.
            SelectNodeByTag(undoHistory[undoIndex].Second);
            SettingsHandler.LoadSettingsFromXMLString(undoHistory[undoIndex - 1].First, new Version(0, 0), ControllerId.ANY, true, false);
            // Marks the restored settings as already saved, so the next OnUndoCheck does not
            // record them again as a new step and erase the redo branch.
            SettingsHandler.SettingsChangedSinceLastUndoSave_SaveCurrentState();

            ApplyLoadedSettings();

            undoIndex--;
        }
        else
        {
            // At index 0 there is no earlier state, so only a beep is given.
            System.Media.SystemSounds.Beep.Play();
        }
    }

    private void Redo()
    {
        // Redo moves forward only while a later snapshot exists, which SaveUndoState keeps only
        // until a new change is recorded.
        if (undoHistory.Count > (undoIndex + 1))
        {
            undoIndex++;
            SelectNodeByTag(undoHistory[undoIndex].Second);
            SettingsHandler.LoadSettingsFromXMLString(undoHistory[undoIndex].First, new Version(0, 0), ControllerId.ANY, true, false);
            SettingsHandler.SettingsChangedSinceLastUndoSave_SaveCurrentState();

            ApplyLoadedSettings();
        }
        else
        {
            System.Media.SystemSounds.Beep.Play();
        }
    }

    /// <summary>
    /// Adds a handler to settingsChangedHandler2 without a lock. The combined delegate is stored
    /// only if the field still holds the value read; otherwise the loop retries with the newer
    /// value, so concurrent adds are not lost.
    /// </summary>
    public void AddSettingsChanged(EventHandler e)
    {
        EventHandler old_event = settingsChangedHandler2;
        EventHandler new_event;

        do
        {
            new_event = old_event;

            EventHandler comparand = (EventHandler)Delegate.Combine(new_event, e);

            old_event = Interlocked.CompareExchange(ref settingsChangedHandler2, comparand, new_event);
        }
        while (old_event != new_event);
    }

    /// <summary>
    /// Same compare-and-swap loop as AddSettingsChanged, using Delegate.Remove. Removing a handler
    /// that was never added leaves the field unchanged.
    /// </summary>
    public void RemoveSettingsChanged(EventHandler e)
    {
        EventHandler old_event = settingsChangedHandler2;
        EventHandler new_event;

        do
        {
            new_event = old_event;

            EventHandler comparand = (EventHandler)Delegate.Remove(new_event, e);

            old_event = Interlocked.CompareExchange(ref settingsChangedHandler2, comparand, new_event);
        }
        while (old_event != new_event);
    }

    /// <summary>
    /// Switches the side panels between the narrow and wide layouts, and raises
    /// settingsChangedHandler2 only when the layout actually changes.
    /// </summary>
    private void UpdateDetailsPanel()
    {
        if (layoutInfo == null)
            return;

        // Example: a status label at Top 400 with Height 20 gives 430. A ContentPanel.Top of 300
        // plus an index of 150 gives 450, which is at least 430, so page 0 uses the narrow layout.
        int statusBottom = bottomStatusLabel.Top + bottomStatusLabel.Height + 10;
        int panelPosition = ContentPanel.Top + layoutInfo.GetIndex();

        bool narrow;
        // Page 1 always forces the wide layout, whatever the positions are.
        if (pageToggleIndex == 1)
            narrow = false;
        else if (panelPosition >= statusBottom)
            narrow = true;
        else
            narrow = false;

        if (pageToggleIndex == 0)
            channelTabControl.SetHeaderText(StringLookup.GetString(-766279951));
        else if (pageToggleIndex == 1)
            channelTabControl.SetHeaderText(StringLookup.GetString(-766119494));

        // detailsVisible holds the current layout, so repeated calls with no change return early
        // and skip both the relayout and the event.
        if (narrow)
        {
            if (detailsVisible)
                return;

            LayoutSidePanelsNarrow();
            detailsVisible = true;
        }
        else
        {
            if (!detailsVisible)
                return;

            LayoutSidePanelsWide();
            detailsVisible = false;
        }

        if (settingsChangedHandler2 != null)
        {
            settingsChangedHandler2.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Cycles pageToggleIndex through 0 and 1, so each toggle flips the page UpdateDetailsPanel
    /// uses.
    /// </summary>
    public void OnPageToggle(object sender, EventArgs e)
    {
        pageToggleIndex++;

        if (pageToggleIndex >= 2)
            pageToggleIndex = 0;
    }

    /// <summary>
    /// Returns the height left for one row. Only rows with an Absolute size, other than rowIndex,
    /// are subtracted, along with the fixed splitter block. Example: a height of 900 with other
    /// rows of 100 and 200 leaves 900 - 300 - 300 = 300. The result is clamped at 0.
    /// </summary>
    private float GetRowHeightExcept(int rowIndex)
    {
        TableLayoutRowStyleCollection rowStyles = mainLayout.RowStyles;
        float otherRowsHeight = 0f;

        for (int i = 0; i < rowStyles.Count; i++)
        {
            if (i != rowIndex && rowStyles[i].SizeType == SizeType.Absolute)
                otherRowsHeight += rowStyles[i].Height;
        }

        float totalHeight = mainLayout.DisplayRectangle.Height;

        return Math.Max(0f, totalHeight - otherRowsHeight - GetFixedSplitterHeight());
    }

    /// <summary>
    /// Stores the cursor and row 2's height at the start of the drag, so each move is measured from
    /// the start and not from the last move. Capturing the mouse keeps move events coming while the
    /// cursor is outside the panel.
    /// </summary>
    private void OnLeftSplitterDown(object sender, MouseEventArgs e)
    {
        leftSplitterDragging = true;
        leftSplitterStartCursor = Cursor.Position;
        leftSplitterStartHeight = mainLayout.RowStyles[2].Height;
        leftPanel2.Capture = true;
    }

    /// <summary>
    /// The splitter block and the minimums below are scaled through ScaleManager, so the limits
    /// grow with display scaling.
    /// </summary>
    private float GetFixedSplitterHeight()
    {
        return ScaleManager.ScaleFloat(300f);
    }

    private float GetMinimumLowerHeight()
    {
        return ScaleManager.ScaleFloat(150f);
    }

    private float GetMinimumGaugeWidth()
    {
        return minimumGaugeWidth;
    }

    private void SetMinimumGaugeWidth(float width)
    {
        minimumGaugeWidth = width;
    }

    private float GetMinimumUpperHeight()
    {
        return ScaleManager.ScaleFloat(65f);
    }

    /// <summary>
    /// Fits rows 2 and 3 into the height left after row 0 and the fixed splitter block, keeping
    /// their minimums where possible.
    /// </summary>
    private void LayoutRowHeights()
    {
        TableLayoutRowStyleCollection rowStyles = mainLayout.RowStyles;
        Rectangle displayRectangle = mainLayout.DisplayRectangle;

        float totalHeight = displayRectangle.Height;
        float topRowHeight = rowStyles[0].Height;
        float row2Height = rowStyles[2].Height;
        float row3Height = rowStyles[3].Height;

        float available = totalHeight - topRowHeight - GetFixedSplitterHeight();

        // Example: a height of 900, row 0 at 100 and a scaled splitter of 300 give 500 available.
        // Row heights of 300 and 250 overflow by 50, so row 2 gives up min(50, 300 - 150) = 50 and
        // ends at 250, while row 3 stays at 250.
        if (available >= GetMinimumLowerHeight() + GetMinimumUpperHeight())
        {
            row2Height = Math.Max(GetMinimumLowerHeight(), row2Height);
            row3Height = Math.Max(GetMinimumUpperHeight(), row3Height);

            float overflow = row2Height + row3Height - available;
            if (overflow > 0f)
            {
                float row2Reduction = Math.Min(overflow, row2Height - GetMinimumLowerHeight());
                row2Height -= row2Reduction;
                // Whatever row 2 cannot give is taken from row 3, but never below its minimum, so
                // the rows may still overflow when both are at their minimums.
                row3Height = Math.Max(GetMinimumUpperHeight(), row3Height - (overflow - row2Reduction));
            }
        }
        else
        {
            // When the fixed block cannot fit, it is left out. The rows get their minimums if
            // those fit; otherwise both minimums shrink by the same ratio. Example with unscaled
            // minimums of 150 and 65: 107.5 remaining gives a scale of 0.5, so the rows become 75
            // and 32.5.
            float remaining = totalHeight - topRowHeight;

            if (remaining >= GetMinimumLowerHeight() + GetMinimumUpperHeight())
            {
                row2Height = GetMinimumLowerHeight();
                row3Height = GetMinimumUpperHeight();
            }
            else
            {
                float scale = Math.Max(0f, remaining) / (GetMinimumLowerHeight() + GetMinimumUpperHeight());
                row2Height = GetMinimumLowerHeight() * scale;
                row3Height = GetMinimumUpperHeight() * scale;
            }
        }

        rowStyles[2].Height = row2Height;
        rowStyles[3].Height = row3Height;
    }

    /// <summary>
    /// Dragging up (a negative mouseYDiff) makes row 2 taller.
    /// </summary>
    private void OnLeftSplitterMove(object sender, MouseEventArgs e)
    {
        if (!leftSplitterDragging)
            return;

        TableLayoutRowStyleCollection rowStyles = mainLayout.RowStyles;
        Single totalSumOfRowHeights = mainLayout.DisplayRectangle.Height;
        Single adjustedTablePanelTotalHeight = rowStyles[0].Height;

        Int32 mouseYDiff = Cursor.Position.Y - leftSplitterStartCursor.Y;
        Single newSize = leftSplitterStartHeight - mouseYDiff;

        // The largest row 2 height still leaves room for row 0, row 3 and the fixed block.
        // Example: 1000 - 100 - 200 - 300 = 400.
        Single maxSizeForTopRow = (totalSumOfRowHeights - adjustedTablePanelTotalHeight) - rowStyles[3].Height - GetFixedSplitterHeight();

        // The minimum is applied last, so if the maximum drops below it, row 2 stays at the
        // minimum.
        newSize = Math.Max(GetMinimumLowerHeight(), Math.Min(newSize, maxSizeForTopRow));

        rowStyles[2].Height = newSize;
    }

    private void OnLeftSplitterUp(object sender, MouseEventArgs e)
    {
        leftSplitterDragging = false;
        leftPanel2.Capture = false;
    }

    /// <summary>
    /// Resizes row 3 while lowerSplitterDragging is set. Dragging up makes it taller.
    /// </summary>
    private void OnLowerSplitterMove(object sender, MouseEventArgs e)
    {
        if (!lowerSplitterDragging)
            return;

        TableLayoutRowStyleCollection rowStyles = mainLayout.RowStyles;
        Single totalSumOfRowHeights = mainLayout.DisplayRectangle.Height;
        Single adjustedTablePanelTotalHeight = rowStyles[0].Height;

        Int32 mouseYDiff = Cursor.Position.Y - lowerSplitterStartCursor.Y;
        Single proposedNewSize = lowerSplitterStartHeight - mouseYDiff;

        // Row 3 may grow until row 2 is left only its minimum. Because of this, row 3 can leave
        // less than the fixed block's height between the rows, which is corrected below.
        Single maxSize = totalSumOfRowHeights - adjustedTablePanelTotalHeight - GetFixedSplitterHeight() - GetMinimumLowerHeight();

        // Make sure the Height is within the min and max allotted
        proposedNewSize = Math.Max(GetMinimumUpperHeight(), Math.Min(proposedNewSize, maxSize));

        rowStyles[3].Height = proposedNewSize;

        Single totalHeight = totalSumOfRowHeights - adjustedTablePanelTotalHeight - proposedNewSize - rowStyles[2].Height;
        // If the fixed block no longer fits, row 2 shrinks by the shortfall, down to its minimum.
        // Example: 1000 - 100 - 400 - 250 = 250, 50 short of 300, so row 2 goes from 250 to 200.
        if (totalHeight < GetFixedSplitterHeight())
        {
            Single extraSpace = GetFixedSplitterHeight() - totalHeight;

            rowStyles[2].Height = Math.Max(GetMinimumLowerHeight(), rowStyles[2].Height - extraSpace);
        }
    }

    private void OnLowerSplitterUp(object sender, MouseEventArgs e)
    {
        lowerSplitterDragging = false;
        lowerSplitterPanel.Capture = false;
    }

    /// <summary>
    /// Sets the width of column 0 from the drag distance and moves TitleLabel to the column's right
    /// edge, just below row 0 plus the panel padding.
    /// </summary>
    private void OnColumnSplitterMove(object sender, MouseEventArgs e)
    {
        if (!columnSplitterDragging)
            return;

        var mouseDelta = Cursor.Position.X - columnSplitterStartCursor.X;
        var possibleValue = columnSplitterStartWidth + mouseDelta;

        // Clamped to stay at least 100 pixels narrower than the table. The minimum gauge width is
        // applied last, so it wins if the table is too narrow.
        possibleValue = Math.Max(GetMinimumGaugeWidth(), Math.Min(possibleValue, mainLayout.Width - 100));
        mainLayout.ColumnStyles[0].Width = possibleValue;
        TitleLabel.Location = new Point((int)mainLayout.ColumnStyles[0].Width, (int)mainLayout.RowStyles[0].Height + GetPanelPadding());
    }

    /// <summary>
    /// Same lock-free combine loop as AddSettingsChanged, applied to the ReadCompleted field.
    /// </summary>
    public void AddGaugeChanged(EventHandler e)
    {
        EventHandler old_event = ReadCompleted;
        EventHandler new_event;
        do
        {
            new_event = old_event;
            EventHandler comparand = (EventHandler)Delegate.Combine(new_event, e);
            old_event = Interlocked.CompareExchange(ref ReadCompleted, comparand, new_event);
        }
        while (old_event != new_event);
    }

    /// <summary>
    /// Lock-free removal from ReadCompleted.
    /// </summary>
    public void RemoveGaugeChanged(EventHandler e)
    {
        EventHandler old_event = ReadCompleted;
        EventHandler new_event;
        do
        {
            new_event = old_event;
            EventHandler comparand = (EventHandler)Delegate.Remove(new_event, e);
            old_event = Interlocked.CompareExchange(ref ReadCompleted, comparand, new_event);
        }
        while (old_event != new_event);
    }

    /// <summary>
    /// Lock-free combine into SettingsLoaded.
    /// </summary>
    public void AddTuneChanged(EventHandler e)
    {
        EventHandler old_event = SettingsLoaded;
        EventHandler new_event;
        do
        {
            new_event = old_event;
            EventHandler comparand = (EventHandler)Delegate.Combine(new_event, e);
            old_event = Interlocked.CompareExchange(ref SettingsLoaded, comparand, new_event);
        }
        while (old_event != new_event);
    }

    /// <summary>
    /// Lock-free removal from SettingsLoaded.
    /// </summary>
    public void RemoveTuneChanged(EventHandler e)
    {
        EventHandler old_event = SettingsLoaded;
        EventHandler new_event;
        do
        {
            new_event = old_event;
            EventHandler comparand = (EventHandler)Delegate.Remove(new_event, e);
            old_event = Interlocked.CompareExchange(ref SettingsLoaded, comparand, new_event);
        }
        while (old_event != new_event);
    }

    /// <summary>
    /// Lock-free combine into RealtimeStarted.
    /// </summary>
    public void AddMapChanged(EventHandler e)
    {
        EventHandler old_event = RealtimeStarted;
        EventHandler new_event;
        do
        {
            new_event = old_event;
            EventHandler comparand = (EventHandler)Delegate.Combine(new_event, e);
            old_event = Interlocked.CompareExchange(ref RealtimeStarted, comparand, new_event);
        }
        while (old_event != new_event);
    }

    /// <summary>
    /// Lock-free removal from RealtimeStarted.
    /// </summary>
    public void RemoveMapChanged(EventHandler e)
    {
        EventHandler old_event = RealtimeStarted;
        EventHandler new_event;
        do
        {
            new_event = old_event;
            EventHandler comparand = (EventHandler)Delegate.Remove(new_event, e);
            old_event = Interlocked.CompareExchange(ref RealtimeStarted, comparand, new_event);
        }
        while (old_event != new_event);
    }

    /// <summary>
    /// Lock-free combine into LogSaved.
    /// </summary>
    public void AddLogChanged(EventHandler e)
    {
        EventHandler old_event = LogSaved;
        EventHandler new_event;
        do
        {
            new_event = old_event;
            EventHandler comparand = (EventHandler)Delegate.Combine(new_event, e);
            old_event = Interlocked.CompareExchange(ref LogSaved, comparand, new_event);
        }
        while (old_event != new_event);
    }

    /// <summary>
    /// Lock-free removal from LogSaved.
    /// </summary>
    public void RemoveLogChanged(EventHandler e)
    {
        EventHandler old_event = LogSaved;
        EventHandler new_event;
        do
        {
            new_event = old_event;
            EventHandler comparand = (EventHandler)Delegate.Remove(new_event, e);
            old_event = Interlocked.CompareExchange(ref LogSaved, comparand, new_event);
        }
        while (old_event != new_event);
    }

    /// <summary>
    /// Lock-free combine into ConnectionLost.
    /// </summary>
    public void AddConnected(EventHandler e)
    {
        EventHandler old_event = ConnectionLost;
        EventHandler new_event;
        do
        {
            new_event = old_event;
            EventHandler comparand = (EventHandler)Delegate.Combine(new_event, e);
            old_event = Interlocked.CompareExchange(ref ConnectionLost, comparand, new_event);
        }
        while (old_event != new_event);
    }

    /// <summary>
    /// Lock-free removal from ConnectionLost.
    /// </summary>
    public void RemoveConnected(EventHandler e)
    {
        EventHandler old_event = ConnectionLost;
        EventHandler new_event;
        do
        {
            new_event = old_event;
            EventHandler comparand = (EventHandler)Delegate.Remove(new_event, e);
            old_event = Interlocked.CompareExchange(ref ConnectionLost, comparand, new_event);
        }
        while (old_event != new_event);
    }

    /// <summary>
    /// Lock-free combine into ErrorRaised.
    /// </summary>
    public void AddDisconnected(EventHandler e)
    {
        EventHandler old_event = ErrorRaised;
        EventHandler new_event;
        do
        {
            new_event = old_event;
            EventHandler comparand = (EventHandler)Delegate.Combine(new_event, e);
            old_event = Interlocked.CompareExchange(ref ErrorRaised, comparand, new_event);
        }
        while (old_event != new_event);
    }

    /// <summary>
    /// Lock-free removal from ErrorRaised.
    /// </summary>
    public void RemoveDisconnected(EventHandler e)
    {
        EventHandler old_event = ErrorRaised;
        EventHandler new_event;
        do
        {
            new_event = old_event;
            EventHandler comparand = (EventHandler)Delegate.Remove(new_event, e);
            old_event = Interlocked.CompareExchange(ref ErrorRaised, comparand, new_event);
        }
        while (old_event != new_event);
    }

    /// <summary>
    /// Lock-free combine into updateHandler.
    /// </summary>
    public void AddUpdate(EventHandler e)
    {
        EventHandler old_event = updateHandler;
        EventHandler new_event;
        do
        {
            new_event = old_event;
            EventHandler comparand = (EventHandler)Delegate.Combine(new_event, e);
            old_event = Interlocked.CompareExchange(ref updateHandler, comparand, new_event);
        }
        while (old_event != new_event);
    }

    /// <summary>
    /// Lock-free removal from updateHandler.
    /// </summary>
    public void RemoveUpdate(EventHandler e)
    {
        EventHandler old_event = updateHandler;
        EventHandler new_event;
        do
        {
            new_event = old_event;
            EventHandler comparand = (EventHandler)Delegate.Remove(new_event, e);
            old_event = Interlocked.CompareExchange(ref updateHandler, comparand, new_event);
        }
        while (old_event != new_event);
    }

    /// <summary>
    /// Runs on each realtime update. It forwards values to listeners and the logger, shows pending
    /// export results, resumes the graph by a threshold rule, and re-estimates the logging rate.
    /// </summary>
    private void OnRealtimeUpdate()
    {
        RealtimeData.SendUpdateEvent();
        loggingHelper.WriteCurrentValues(RealtimeData);

        if (exportDone)
        {
            // The flag is cleared before the window is shown, so one export opens or activates the
            // window only once. A disposed window is replaced with a new one.
            exportDone = false;

            if (plotWindow == null || plotWindow.IsDisposed)
                plotWindow = new LogExportForm();

            plotWindow.Ecu = this;
            plotWindow.Entries = ExportedRecords;
            plotWindow.PopulateGrid();

            if (!plotWindow.Visible)
                DialogShadowHelper.ShowShadowedDialog(plotWindow, this, 15, 0.5, 2, null, true);
            else
                plotWindow.Activate();
        }

        double monitoredValue = RealtimeData[StringLookup.GetString(-766310597)].GetValue();

        // Hysteresis: crossing above 80 resumes the graph only if the value first dropped below 20
        // since the last resume. Values between 20 and 80 change nothing.
        if (monitoredValue > 80d)
        {
            if (pauseLoggingAtHighRpm)
            {
                graphCollection.SetFitToWindow(true);
                graphCollection.SetModified(false);
                graphCollection.RefreshView();
                graphCollection.ActiveLog.SetPause(false);
                pauseLoggingAtHighRpm = false;
            }
        }

        if (monitoredValue < 20d)
            pauseLoggingAtHighRpm = true;

        // Keep track of what the logging rates are
        this.loggingStopwatch.Sample();
        // The interval since the last update goes into a circular buffer, wrapping to slot 0 at
        // the end. The stopwatch restarts right after, so each sample covers one update.
        loggingRateSamples[this.loggingSampleIndex++] = this.loggingStopwatch.ElapsedTime().TotalSeconds;
        if (this.loggingSampleIndex >= this.loggingRateSamples.Length)
        {
            this.loggingSampleIndex = 0;
        }

        this.loggingStopwatch.Start();
        Int32 statsCounter = 0;
        Double statsLogRateSum = 0;
        Int32 i;

        for (i = 0; i < this.loggingRateSamples.Length; i++)
        {
            // Intervals of 0.001 s or less, or 1 s or more, are skipped as outliers. Empty slots
            // are 0, so they are skipped too.
            if (this.loggingRateSamples[i] <= 0.001) continue;
            if (this.loggingRateSamples[i] >= 1) continue;
            statsLogRateSum += this.loggingRateSamples[i];
            statsCounter++;
        }
        // More than three valid samples are needed. Example: 0.02, 0.02, 0.03 and 0.03 average to
        // 0.025 s. With fewer samples a default of 0.05 s is used, and both cases mark the rate
        // valid.
        bool hasSufficientLogRate = statsCounter > 3;
        if (hasSufficientLogRate)
        {
            Double logRate = statsLogRateSum / statsCounter;
            graphCollection.ActiveLog.LoggingRate = logRate;
            graphCollection.ActiveLog.LoggingRateValid = true;
        }
        else
        {
            graphCollection.ActiveLog.LoggingRate = 0.05;
            graphCollection.ActiveLog.LoggingRateValid = true;
        }

        ResetPlotState();
    }

    /// <summary>
    /// Marks the session online and moves the status through Connected to Online. It restores the
    /// form if minimized, notifies realtime listeners, and brings back the fit-to-window setting
    /// saved by OnDisconnected.
    /// </summary>
    private void OnConnected()
    {
        SettingsHandler.IsOnline = true;
        UpdateStatusDisplay(ConnectionState2.Connected);
        WindowExtensions.RestoreIfMinimized(this);

        UpdateStatusDisplay(ConnectionState2.Online);

        connectedOnce = true;

        RealtimeData.SendConnectedEvent();

        graphCollection.SetFitToWindow(wasPausedBeforeDisconnect);
        graphCollection.SetModified(false);
        graphCollection.RefreshView();
    }

    public void AddClosing(EventHandler e)
    {
        EventHandler old_event = closingHandler;
        EventHandler new_event;
        do
        {
            new_event = old_event;
            EventHandler comparand = (EventHandler)Delegate.Combine(new_event, e);
            old_event = Interlocked.CompareExchange(ref closingHandler, comparand, new_event);
        }
        while (old_event != new_event);
    }

    public void RemoveClosing(EventHandler e)
    {
        EventHandler old_event = closingHandler;
        EventHandler new_event;
        do
        {
            new_event = old_event;
            EventHandler comparand = (EventHandler)Delegate.Remove(new_event, e);
            old_event = Interlocked.CompareExchange(ref closingHandler, comparand, new_event);
        }
        while (old_event != new_event);
    }

    /// <summary>
    /// Saves fit-to-window before forcing it off, so OnConnected can restore it. The graph is
    /// marked modified and redrawn, and closingHandler is raised with a null sender.
    /// </summary>
    private void OnDisconnected()
    {
        SettingsHandler.IsOnline = false;
        SettingsChanged = false;
        wasPausedBeforeDisconnect = graphCollection.GetFitToWindow();
        graphCollection.SetFitToWindow(false);
        graphCollection.SetModified(true);
        graphCollection.Invalidate();
        UpdateStatusDisplay(ConnectionState2.Offline);
        RealtimeData.SendDisconnectedEvent();
        ShowSelectorControls();
        if (closingHandler != null)
        {
            closingHandler(null, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Reads the block in 4-byte groups. Bytes 2 and 3 of each group give the build number, and the
    /// selector byte at the same offset in data picks module 1 to 4; other selector values are
    /// ignored. Example: bytes 0x07 and 0x00 give "0007", so the version is 1.0.7.
    /// </summary>
    private void ApplyVersionData(byte[] data)
    {
        for (int i = 0; i < tuneBlock60.Length; i += 4)
        {
            String val = BytesToVersionPart(tuneBlock60[i + 2], tuneBlock60[i + 3]);
            switch (data[i])
            {
                case 0:
                    SettingsHandler.ExpModule1Version = new Version(1, 0, int.Parse(val));
                    break;
                case 1:
                    SettingsHandler.ExpModule2Version = new Version(1, 0, int.Parse(val));
                    break;
                case 2:
                    SettingsHandler.ExpModule3Version = new Version(1, 0, int.Parse(val));
                    break;
                case 3:
                    SettingsHandler.ExpModule4Version = new Version(1, 0, int.Parse(val));
                    break;
                default:
                    break;
            }
        }
        // Checks run only after all groups have been applied.
        LoadExpansionVersions();
    }

    /// <summary>
    /// Compares each expansion module's firmware with what is expected, in the order EXP1 to EXP4.
    /// It does nothing while any MessageDialog is open or the session is not loaded, and skips
    /// modules with no version available.
    /// </summary>
    public void LoadExpansionVersions()
    {
        if (Application.OpenForms.OfType<MessageDialog>().Any())
            return;

        if (!ecuSession.GetIsLoaded())
            return;

        Version version;
        int num;
        if (TryGetExpModuleVersion(ControllerId.EXP1, out version, out num))
        {
            CheckFirmwareVersion(ControllerId.EXP1, version, num);
        }
        Version version2;
        int num2;
        if (TryGetExpModuleVersion(ControllerId.EXP2, out version2, out num2))
        {
            CheckFirmwareVersion(ControllerId.EXP2, version2, num2);
        }
        Version version3;
        int num3;
        if (TryGetExpModuleVersion(ControllerId.EXP3, out version3, out num3))
        {
            CheckFirmwareVersion(ControllerId.EXP3, version3, num3);
        }
        Version version4;
        int num4;
        if (TryGetExpModuleVersion(ControllerId.EXP4, out version4, out num4))
        {
            CheckFirmwareVersion(ControllerId.EXP4, version4, num4);
        }
    }

    /// <summary>
    /// Joins two bytes as little-endian into an unsigned 16-bit value, written as at least four
    /// digits. Example: 0xD2, 0x04 give 1234, and 0x05, 0x00 give "0005".
    /// </summary>
    public static string BytesToVersionPart(byte b0, byte b1)
    {
        return ((ushort)(b0 | (b1 << 8))).ToString("D4", CultureInfo.InvariantCulture);
    }

    private void ApplyStoredFlags()
    {
        foreach (KeyValuePair<ControllerId, ECUConnection.ECUVersionStruct> item in ecuVersions)
        {
            bool present;
            bool valid = false;
            // Both lookups must succeed. If the presence lookup fails, the short-circuit leaves
            // valid at false.
            bool found = ecuPresence.TryGetValue(item.Key, out present) && ecuVersionValid.TryGetValue(item.Key, out valid);

            if (found && present && valid)
            {
                // Ident data is saved only for controllers marked both present and valid.
                // Afterwards the version state is refreshed once.
                SettingsHandler.SaveCanExpModuleIdentData(item.Key, item.Value);
            }
        }

        RefreshVersionState(false);
    }

    /// <summary>
    /// Queues a command unless a pending one already matches the key, in which case the new
    /// callback is dropped and the existing entry stays.
    /// </summary>
    public void QueueCommandWithMask(ControllerId controller, ushort id, ushort subId, ushort flags, Action<int> callback)
    {
        OverloadArgsWrapper wrapper = new OverloadArgsWrapper();
        wrapper.Target = new AppUtilities.ChannelKey();
        wrapper.Target.SetChannel(controller);
        wrapper.Target.SetId(id);
        wrapper.Target.SetSubId(subId);
        wrapper.Target.SetFlags(flags);
        wrapper.Target.SetPayload(null);
        wrapper.Target.SetCallback(callback);

        if (pendingCommands.Any(wrapper.MatchesTarget))
            return;

        pendingCommands.Add(wrapper.Target);
    }

    /// <summary>
    /// Same deduplicated queueing for a command that carries a payload and has no subId or flags.
    /// </summary>
    public void QueueCommandWithData(ControllerId controller, ushort id, byte[] payload, Action<int> callback)
    {
        ByteCommandWrapper wrapper = new ByteCommandWrapper();
        wrapper.Selected = new AppUtilities.ChannelKey();
        wrapper.Selected.SetChannel(controller);
        wrapper.Selected.SetId(id);
        wrapper.Selected.SetPayload(payload);
        wrapper.Selected.SetCallback(callback);

        if (pendingCommands.Any(wrapper.IsSelected))
            return;

        pendingCommands.Add(wrapper.Selected);
    }

    public void QueueCommand(ControllerId controller, ushort id, int subId, Action<int> callback)
    {
        // Uses zero flags. The cast to ushort wraps subId: -1 becomes 65535 and 65536 becomes 0.
        QueueCommandWithMask(controller, id, (ushort)subId, (ushort)0, callback);
    }
}
