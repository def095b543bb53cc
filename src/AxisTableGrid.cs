/*
 * Shows the Z axis of a setting's dynamic table as a one-column grid with one row per breakpoint.
 * Users edit, spread, insert or delete breakpoints, or switch the axis to another realtime
 * channel, through a context menu, the Insert/Delete keys and double-click. Events from the bound
 * setting, settings handler, realtime handler and freeze-frame handler either rebuild the grid
 * through RefreshView or only repaint it. BuildGrid recreates the rows and a new
 * DynamicAxisController, which maps grid positions to axis indices. While realtime data flows,
 * OnPaint draws a blue line for the live channel value and, when a freeze frame is valid, a red
 * line for its stored value, both placed by ValueToPixel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl.Grid;
using CaltaVex;
using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;
using SourceGrid.Selection;

public sealed class AxisTableGrid : SourceGrid.Grid
{
    /// <summary>
    /// Replaced on every BuildGrid after the previous instance is unlinked; translates between grid
    /// positions and Z axis indices.
    /// </summary>
    private DynamicAxisController axisController;

    private NumericRangeEditor valueEditor;

    private ECUSetting setting;

    private ECUFreezeFrameDataHandler referenceTable;

    private ECUSettingsHandler settingsHandler;

    private ECURealtimeDataHandler realtimeHandler;

    /// <summary>
    /// Set by the realtime update, availability and connect events and cleared on disconnect;
    /// OnPaint draws the overlay lines only while it is true.
    /// </summary>
    private bool realtimeActive;

    /// <summary>
    /// Backing delegate for AddChangedHandler/RemoveChangedHandler; invoked after each RefreshView.
    /// </summary>
    private EventHandler changed;

    public double LastValue;

    private EventHandler indexSelected;

    /// <summary>
    /// Axis index of the last selected row; RefreshView reselects it after a rebuild, and
    /// DeletePoint resets it to 0.
    /// </summary>
    public int SelectedIndex;

    public bool HasSelection;

    public ECUSetting GetSetting()
    {
        return this.setting;
    }

    public void BindSetting(ECUSetting value)
    {
        setting = value;
        // Each call adds another subscription, so a table recreate rebuilds the whole view.
        setting.DynamicTable.RecreateTableEvent += new EventHandler(OnDynamicTableChanged);
    }

    public ECUFreezeFrameDataHandler GetReferenceTable()
    {
        return referenceTable;
    }

    public void SetReferenceTable(ECUFreezeFrameDataHandler value)
    {
        // A null argument is ignored, which keeps any earlier reference table and its
        // subscription.
        if (value == null)
        {
            return;
        }
        referenceTable = value;
        EventHandler handler = new EventHandler(OnReferenceValueChanged);
        // A freeze-frame update only moves the red line, so a repaint is enough and no rebuild is
        // needed.
        GetReferenceTable().UpdateEvent += handler;
    }

    public void BindSettingsHandler(ECUSettingsHandler value)
    {
        settingsHandler = value;
        EventHandler eventHandler = new EventHandler(OnLoadingCompleted);
        settingsHandler.LoadingCompleted += eventHandler;
    }

    public ECUSettingsHandler GetSettingsHandler()
    {
        return settingsHandler;
    }

    public int GetCurrentIndex()
    {
        // The Z axis data source is the realtime channel index used to look up the live value,
        // limits and scale factor in the realtime handler.
        return GetSetting().DynamicTable.ZAxis.AxisDataSource;
    }

    public void SetActiveIndex(int value)
    {
        GetSetting().DynamicTable.ZAxis.AxisDataSource = value;
    }

    public int GetPointCount()
    {
        return GetSetting().DynamicTable.ZAxis.AxisCellCount;
    }

    public void SetPointCount(int value)
    {
        GetSetting().DynamicTable.ZAxis.AxisCellCount = value;
    }

    public ECURealtimeDataHandler GetRealtimeHandler()
    {
        return realtimeHandler;
    }

    public void BindRealtimeHandler(ECURealtimeDataHandler value)
    {
        realtimeHandler = value;
        EventHandler updateHandler = new EventHandler(OnRealtimeUpdate);
        EventHandler disconnectHandler = new EventHandler(OnRealtimeDisconnected);
        // Three different events share one handler, which marks realtime as active and repaints.
        GetRealtimeHandler().ItemAvailabilityUpdateEvent += updateHandler;
        GetRealtimeHandler().UpdateEvent += updateHandler;
        GetRealtimeHandler().ConnectedEvent += updateHandler;
        GetRealtimeHandler().DisconnectedEvent += disconnectHandler;
    }

    public void RefreshView()
    {
        // Hiding the control while rows and cells are recreated keeps the half-built grid from
        // painting, and OnRealtimeUpdate skips invalidation while it is hidden.
        Visible = false;
        BuildGrid();
        // Runs after BuildGrid because it needs the newly linked controller to fill the new header
        // cells with axis values.
        axisController.UpdateValuesFromSettingsController();
        // SelectRow ignores an index past the last row, so a selection that no longer exists after
        // points were removed is simply dropped.
        SelectRow(SelectedIndex);
        Visible = true;
        RaiseChanged();
    }

    public void AddChangedHandler(EventHandler value)
    {
        // Lock-free add: the combined delegate is stored only if the field still holds the value
        // read, otherwise the loop retries with the newer value.
        EventHandler current = changed;
        while (true)
        {
            EventHandler expected = current;
            EventHandler updated = (EventHandler)Delegate.Combine(expected, value);
            current = Interlocked.CompareExchange<EventHandler>(ref changed, updated, expected);
            if (object.ReferenceEquals(current, expected))
            {
                break;
            }
        }
    }

    public void RemoveChangedHandler(EventHandler value)
    {
        // Same compare-and-swap retry as the add, using Delegate.Remove.
        EventHandler current = changed;
        while (true)
        {
            EventHandler expected = current;
            EventHandler updated = (EventHandler)Delegate.Remove(expected, value);
            current = Interlocked.CompareExchange<EventHandler>(ref changed, updated, expected);
            if (object.ReferenceEquals(current, expected))
            {
                break;
            }
        }
    }

    public void RaiseChanged()
    {
        changed?.Invoke(this, EventArgs.Empty);
    }

    private void UnlinkController(ControllerBase controller)
    {
        if (controller != null && controller.GetType() == typeof(DynamicAxisController))
        {
            ((DynamicAxisController)controller).UnLink();
        }
    }

    private void DeletePoint(object sender, EventArgs e)
    {
        // Holding Ctrl skips the confirmation box; without Ctrl, Cancel aborts the delete.
        if ((ModifierKeys & Keys.Control) != Keys.Control && MessageBoxHelper.ShowMessage(StringLookup.GetString(-766280398), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, string.Empty, string.Empty, string.Empty, null, null, null) == DialogResult.Cancel)
        {
            return;
        }
        GetSetting().DynamicTable.ZAxis.GetScaledValues();
        // At least one breakpoint must remain, so with a single point nothing is removed.
        if (1 >= GetPointCount())
        {
            return;
        }
        if (!axisController.IsValidAxisPosition(base.Selection.ActivePosition))
        {
            return;
        }
        // The value and its table page are removed at the same index so each remaining breakpoint
        // keeps its own page.
        int index = axisController.PositionToIndex(base.Selection.ActivePosition);
        List<double> values = GetSetting().DynamicTable.ZAxis.GetList;
        values.RemoveAt(index);
        SetPointCount(GetPointCount() - 1);
        GetSetting().DynamicTable.ZAxis.SetFromListInDisplayUnits(values);
        GetSetting().DynamicTable.TablePages.RemoveAt(index);
        RefreshView();
        // After a delete, selection moves to index 0 and the index-selected listeners are told,
        // overriding the reselect done in RefreshView.
        SelectRow(0);
        SelectedIndex = 0;
        HasSelection = true;
        indexSelected?.Invoke(this, EventArgs.Empty);
    }

    private void InsertAfterClicked(object sender, EventArgs e)
    {
        InsertPoint(true);
    }

    /// <summary>
    /// Adds one Z breakpoint with its table page and returns false only if the size limit or memory
    /// check refuses it. On refusal a message box is shown and nothing changes.
    /// </summary>
    public static bool InsertTableRow(int index, bool after, ECUSetting ecuSetting)
    {
        List<double> list = ecuSetting.DynamicTable.ZAxis.GetList;
        // For example, with MaxZAxisSize 8 and already 8 cells, the insert is refused.
        if (ecuSetting.DynamicTable.ZAxis.AxisCellCount >= ecuSetting.DynamicTable.MaxZAxisSize)
        {
            int maxCount = ecuSetting.DynamicTable.MaxZAxisSize;
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766280227) + maxCount.ToString() + StringLookup.GetString(-766025016), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
            return false;
        }
        // The fit check uses the current X and Y counts with the Z count plus one.
        if (!ecuSetting.ParentSettingsHandler.DynamicMemoryHandler.CheckIfNewSizeFits(ecuSetting.DynamicTable.XAxis.AxisCellCount, ecuSetting.DynamicTable.YAxis.AxisCellCount, ecuSetting.DynamicTable.ZAxis.AxisCellCount + 1, ecuSetting.Name))
        {
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766281438), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
            return false;
        }
        List<double> zValues = ecuSetting.DynamicTable.ZAxis.GetList;
        // An insert after position 2 goes into slot 3.
        if (after)
        {
            index++;
        }
        double newValue;
        // The new value is chosen by slot. Slot 0 copies the first value. Past the end, it copies
        // the last value, and with at least three points adds the last step, so [10,20,30] gets 40
        // but [10,20] gets 20. Any other slot takes the midpoint, so inserting at 1 into [10,20]
        // gives 15.
        if (index == 0)
        {
            newValue = zValues[index];
        }
        else if (index >= zValues.Count)
        {
            newValue = zValues[zValues.Count - 1];
            if (zValues.Count >= 3)
            {
                double lastStep = zValues[zValues.Count - 1] - zValues[zValues.Count - 2];
                newValue += lastStep;
            }
        }
        else
        {
            newValue = (zValues[index - 1] + zValues[index]) / 2.0;
        }
        zValues.Insert(index, newValue);
        ECUSettingDynamicTable_AxisList axisTable = ecuSetting.DynamicTable.ZAxis;
        int count = axisTable.AxisCellCount;
        axisTable.AxisCellCount = count + 1;
        ecuSetting.DynamicTable.ZAxis.SetFromListInDisplayUnits(zValues);
        // Neighbouring page indices are clamped into the valid range of list. Slot 0 gives 0 for
        // both, so the new page copies page 0. A middle slot such as 2 uses pages 1 and 2, which
        // have not shifted yet because the page is inserted later.
        int lowerLayer = Math.Max(0, Math.Min(index - 1, list.Count - 1));
        int upperLayer = Math.Max(0, Math.Min(index, list.Count - 1));
        double fraction = 0.5;
        int xCount = ecuSetting.DynamicTable.XAxis.AxisCellCount;
        int yCount = ecuSetting.DynamicTable.YAxis.AxisCellCount;
        double[,] lowerTable = ecuSetting.DynamicTable.TablePages[lowerLayer].GetTableCopy;
        double[,] upperTable = ecuSetting.DynamicTable.TablePages[upperLayer].GetTableCopy;
        // Tables are indexed [x, y]; each new cell is MapRange at fraction 0.5 between the cells
        // at the same x,y in the lower and upper pages.
        double[,] newTable = new double[xCount, yCount];
        for (int i = 0; i < yCount; i++)
        {
            for (int j = 0; j < xCount; j++)
            {
                newTable[j, i] = GraphicsHelpers.MapRange(fraction, 0.0, lowerTable[j, i], 1.0, upperTable[j, i]);
            }
        }
        ecuSetting.DynamicTable.TablePages.Insert(index, ecuSetting.DynamicTable.GetNewClearTablePage);
        // Change events are muted while the page is filled, so listeners get one SendChangedEvent
        // for the whole setting instead.
        ecuSetting.DynamicTable.TablePages[index].SendChangedEvents = false;
        ecuSetting.DynamicTable.TablePages[index].SetTableDataAndSize(newTable);
        ecuSetting.DynamicTable.TablePages[index].SendChangedEvents = true;
        ecuSetting.SendChangedEvent();
        // A failed refit only shows a message; the insert stays and the method still returns true.
        if (!ecuSetting.ParentSettingsHandler.DynamicMemoryHandler.RefitTableAfterResize(ecuSetting.DynamicTable))
        {
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766006944), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
        }
        return true;
    }

    private void InsertPoint(bool after)
    {
        // With one point the selection is not consulted and the insert is based on index 0; the
        // result of InsertTableRow is ignored and the view is rebuilt either way.
        int index = 0;
        if (GetPointCount() > 1)
        {
            index = axisController.PositionToIndex(base.Selection.ActivePosition);
        }
        AxisTableGrid.InsertTableRow(index, after, GetSetting());
        RefreshView();
    }

    private void EditValue(object sender, EventArgs e)
    {
        int index = axisController.PositionToIndex(base.Selection.ActivePosition);
        ECUSettingDynamicTable_AxisList axisTable = GetSetting().DynamicTable.ZAxis;
        int channelIndex = GetCurrentIndex();
        int count = GetPointCount();
        ValueInputDialog dialog = new ValueInputDialog();
        // The neighbouring breakpoints limit the entered value. The first and last points fall
        // back to the limits (GetMinDisplayValue/GetMaxDisplayValue) of the realtime channel that drives the axis.
        dialog.SetDisplayValue(axisTable[index]);
        if (index != 0)
        {
            dialog.SetMaxLimit(axisTable[index - 1]);
        }
        else
        {
            dialog.SetMaxLimit(GetRealtimeHandler()[channelIndex].GetMinDisplayValue());
        }
        if (index != count - 1)
        {
            dialog.SetMinLimit(axisTable[index + 1]);
        }
        else
        {
            dialog.SetMinLimit(GetRealtimeHandler()[channelIndex].GetMaxDisplayValue());
        }
        // On OK the value is written and SendLoadedEvent is raised; on cancel the axis is left
        // untouched.
        if (DialogShadowHelper.ShowShadowedDialog(dialog, null, 15, 0.5, 2, null, true) == DialogResult.OK)
        {
            axisTable[index] = dialog.GetResult();
            axisTable.ParentSetting.SendLoadedEvent();
        }
    }

    /// <summary>
    /// Spaces all breakpoints evenly between a start and end chosen in a dialog, with the range
    /// initialised from the axis channel. For example, 0 to 100 over 5 points gives 0, 25, 50, 75,
    /// 100. Each value is rounded to the decimals derived from the channel's scale factor.
    /// </summary>
    private void SpreadValues(object sender, EventArgs e)
    {
        int channelIndex = 0;
        GetSetting().DynamicTable.ZAxis.GetScaledValues();
        List<double> list = GetSetting().DynamicTable.ZAxis.GetList;
        channelIndex = GetCurrentIndex();
        StepRangeDialog stepRangeDialog = new StepRangeDialog();
        stepRangeDialog.SetRange(GetRealtimeHandler()[channelIndex]);
        stepRangeDialog.SetStepCount(list.Count);
        if (DialogShadowHelper.ShowShadowedDialog(stepRangeDialog, null, 15, 0.5, 2, null, true) == DialogResult.OK)
        {
            double min = stepRangeDialog.GetStartValue();
            double max = stepRangeDialog.GetEndValue();
            for (int i = 0; i < list.Count; i++)
            {
                double stepValue = (double)i * (max - min) / (double)(list.Count - 1) + min;
                list[i] = Math.Round(stepValue, GraphicsHelpers.GetDecimalPlaces(GetRealtimeHandler()[channelIndex].GetScaleFactor()));
            }
            GetSetting().DynamicTable.ZAxis.SetFromListInDisplayUnits(list);
            RefreshView();
        }
    }

    /// <summary>
    /// Maps an axis value to a y pixel. Rows show the axis in reverse, so row 0 holds the last
    /// index. The loop adds row heights until the value reaches the next row's axis value, then
    /// steps back half a row to that row's centre and interpolates across the gap to the next
    /// centre. Example: two 20 px rows with axis [0,100] and value 25. The loop gives 20, minus 10
    /// is 10, the gap is 20 and the fraction is (0-25)/(0-100)=0.25, flipped to 0.75, so the result
    /// is 10+15=25.
    /// </summary>
    private int ValueToPixel(double value)
    {
        if (GetPointCount() == 1)
        {
            // A single point has no gap to interpolate, so the marker sits at the centre of the
            // only row.
            return base.Rows[0].Height / 2;
        }
        int pixel = 0;
        // A mismatch, such as during a rebuild, returns 0 rather than indexing rows that do not
        // exist.
        if (base.Rows.Count != GetPointCount())
        {
            return 0;
        }
        int row = 0;
        for (; row < GetPointCount() - 1; row++)
        {
            pixel += base.Rows[row].Height;
            if (value >= GetSetting().DynamicTable.ZAxis[ReverseIndex(row + 1)])
            {
                break;
            }
        }
        // A value below every compared point leaves row at the end, so it is pulled back to the
        // last pair of rows.
        if (row >= GetPointCount() - 1)
        {
            row = GetPointCount() - 2;
        }
        pixel -= base.Rows[row].Height / 2;
        int gapHeight = base.Rows[row].Height / 2;
        gapHeight += base.Rows[row + 1].Height / 2;
        double fraction;
        // Equal neighbouring values would divide by zero, so the fraction is forced to 0.
        if (GetSetting().DynamicTable.ZAxis[ReverseIndex(row + 1)] == GetSetting().DynamicTable.ZAxis[ReverseIndex(row)])
        {
            fraction = 0.0;
        }
        else
        {
            fraction = (GetSetting().DynamicTable.ZAxis[ReverseIndex(row + 1)] - value) / (GetSetting().DynamicTable.ZAxis[ReverseIndex(row + 1)] - GetSetting().DynamicTable.ZAxis[ReverseIndex(row)]);
        }
        // Values at or below axis index 0 pin to fraction 0, and values at or above the last index
        // pin to 1.
        if (GetSetting().DynamicTable.ZAxis[0] >= value)
        {
            fraction = 0.0;
        }
        else if (value >= GetSetting().DynamicTable.ZAxis[GetPointCount() - 1])
        {
            fraction = 1.0;
        }
        // When GetNearestModeZAxis() is set, the marker snaps to the nearest row centre instead of interpolating.
        if (GetSetting().DynamicTable.GetNearestModeZAxis())
        {
            fraction = ((fraction <= 0.5) ? 0.0 : 1.0);
        }
        // Pixels grow downward while axis values grow upward, so the fraction is flipped before it
        // is scaled to the gap height.
        fraction = 1.0 - fraction;
        pixel += (int)(fraction * (double)gapHeight);
        return pixel;
    }

    /// <summary>
    /// With 5 points, row 0 maps to axis index 4 and row 4 to index 0.
    /// </summary>
    private int ReverseIndex(int index)
    {
        return GetPointCount() - index - 1;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        // The overlay is skipped unless the grid shape matches the axis (one column, one row per
        // point) and the channel exists in the realtime handler.
        if (realtimeActive)
        {
            if (base.Rows == null)
            {
                return;
            }
            if (base.Columns == null)
            {
                return;
            }
            if (base.Rows.Count != GetPointCount())
            {
                return;
            }
            if (base.Columns.Count != 1)
            {
                return;
            }
            if (GetRealtimeHandler()[GetCurrentIndex()] == null)
            {
                return;
            }
            double axisValue = GetRealtimeHandler()[GetCurrentIndex()].GetDisplayValue();
            int lineY = ValueToPixel(axisValue);
            // Alpha 90 keeps the line translucent over the cells.
            Pen pen = new Pen(Color.FromArgb(90, 0, 0, 255), 2f);
            if (GetPointCount() > 1)
            {
                e.Graphics.DrawLine(pen, 0, lineY, base.Columns[0].Width, lineY);
            }
            pen.Dispose();
            if (referenceTable != null && referenceTable.FreezeFrameValid)
            {
                axisValue = referenceTable.GetValue(GetCurrentIndex());
                lineY = ValueToPixel(axisValue);
                pen = new Pen(Color.FromArgb(90, byte.MaxValue, 0, 0), 2f);
                if (GetPointCount() > 1)
                {
                    e.Graphics.DrawLine(pen, 0, lineY, base.Columns[0].Width, lineY);
                }
                pen.Dispose();
            }
        }
    }

    /// <summary>
    /// Rebuilds the grid from the Z axis: sets the size, rows, columns, editor and cell
    /// controllers, then a new axis controller. The fixed 200x200 size is replaced by
    /// ResizeToContent at the end. Row heights and column widths are larger when ShowAllSettings is
    /// set.
    /// </summary>
    private void BuildGrid()
    {
        base.Width = 200;
        base.Height = 200;
        int rowCount = GetSetting().DynamicTable.ZAxis.AxisCellCount;
        int columnCount = (base.ColumnsCount = 1);
        base.BorderStyle = BorderStyle.FixedSingle;
        base.EnableSort = false;
        base.Selection.EnableMultiSelection = true;
        base.ClipboardMode = ClipboardMode.None;
        SelectionBase selectionBase = base.Selection as SelectionBase;
        selectionBase.FocusBackColor = Color.FromArgb(90, Color.Red);
        selectionBase.BackColor = Color.FromArgb(90, Color.Red);
        base.SpecialKeys = GridSpecialKeys.Arrows | GridSpecialKeys.Tab | GridSpecialKeys.Enter | GridSpecialKeys.Escape | GridSpecialKeys.Control | GridSpecialKeys.Shift;
        base.Rows.Clear();
        for (int i = 0; i < rowCount; i++)
        {
            base.Rows.Insert(i);
            if (main.Main.ShowAllSettings)
            {
                base.Rows.SetHeight(i, ScaleManager.ScaleInt(24));
            }
            else
            {
                base.Rows.SetHeight(i, ScaleManager.ScaleInt(20));
            }
        }
        for (int j = 0; j < columnCount; j++)
        {
            if (main.Main.ShowAllSettings)
            {
                base.Columns[j].Width = ScaleManager.ScaleInt(60);
            }
            else
            {
                base.Columns[j].Width = ScaleManager.ScaleInt(50);
            }
        }
        valueEditor = new NumericRangeEditorRTHandlerLinked(GetRealtimeHandler(), GetSetting().DynamicTable.ZAxis.LinkedRealtimeDataItem.Index);
        valueEditor.EditableMode = EditableMode.None;
        CellEventController cellController = new CellEventController();
        cellController.FocusOnRightClick = true;
        cellController.AddClickHandler(new EventHandler(OnCellClick));
        // Removing before adding keeps exactly one selection subscription across repeated
        // rebuilds.
        base.Selection.SelectionChanged -= new RangeRegionChangedEventHandler(OnSelectionChanged);
        base.Selection.SelectionChanged += new RangeRegionChangedEventHandler(OnSelectionChanged);
        // A new context menu is built on each right mouse-up and shown at the click point.
        cellController.AddRightMouseUpHandler(delegate (object sender, MouseEventArgs e)
        {
            ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
            contextMenuStrip.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766282026), ImageResources.GetBitmap30(), new EventHandler(EditValue)));
            contextMenuStrip.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766282012), ImageResources.GetBitmap22(), new EventHandler(SpreadValues)));
            contextMenuStrip.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766282102), ImageResources.GetBitmap21(), new EventHandler(DeletePoint)));
            contextMenuStrip.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766282094), ImageResources.GetBitmap1(), delegate (object itemSender, EventArgs itemArgs)
            {
                InsertPoint(false);
            }));
            contextMenuStrip.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766282063), ImageResources.GetBitmap1(), new EventHandler(InsertAfterClicked)));
            // Switches the axis to another realtime channel. Choosing nothing (-1) or the current
            // channel does nothing, and cancelling the range dialog also leaves the source
            // unchanged. Otherwise the source is switched and the values are spread evenly over
            // the chosen range, as in SpreadValues.
            contextMenuStrip.Items.Add(new ToolStripMenuItem(StringLookup.GetString(-766281889), ImageResources.GetBitmap59(), delegate (object itemSender, EventArgs itemArgs)
            {
                this.axisController.PositionToIndex(this.Selection.ActivePosition);
                List<double> list = this.GetSetting().DynamicTable.ZAxis.GetList;
                int index = this.GetCurrentIndex();
                List<int> axisChannels = new List<int>
                {
                    this.GetSetting().DynamicTable.XAxis.AxisDataSource,
                    this.GetSetting().DynamicTable.YAxis.AxisDataSource,
                    this.GetSetting().DynamicTable.ZAxis.AxisDataSource
                };
                bool flag = false;
                // The last argument to PickChannelIndex is true only for two particular setting
                // names.
                if (this.GetSetting().Name == StringLookup.GetString(-766057830) || this.GetSetting().Name == StringLookup.GetString(-766057462))
                {
                    flag = true;
                }
                int pickedChannel = FenleLin.Dialogs.SelectLogChannelsDialog.PickChannelIndex(this.GetRealtimeHandler(), index, null, ECUSetting.ControllerId.ANY, axisChannels, flag);
                if (pickedChannel != -1)
                {
                    if (pickedChannel == index)
                    {
                        return;
                    }
                    double min = 0.0;
                    double max = 0.0;
                    StepRangeDialog stepRangeDialog = new StepRangeDialog();
                    stepRangeDialog.SetRange(this.GetRealtimeHandler()[pickedChannel]);
                    stepRangeDialog.SetStepCount(list.Count);
                    if (DialogShadowHelper.ShowShadowedDialog(stepRangeDialog, null, 15, 0.5, 2, null, true) == DialogResult.OK)
                    {
                        min = stepRangeDialog.GetStartValue();
                        max = stepRangeDialog.GetEndValue();
                    }
                    else
                    {
                        return;
                    }
                    this.SetActiveIndex(pickedChannel);
                    for (int i = 0; i < list.Count; i++)
                    {
                        double temp = (double)i * (max - min) / (double)(list.Count - 1) + min;
                        list[i] = Math.Round(temp, GraphicsHelpers.GetDecimalPlaces(this.GetRealtimeHandler()[pickedChannel].GetScaleFactor()));
                    }
                    this.GetSetting().DynamicTable.ZAxis.SetFromListInDisplayUnits(list);
                    this.RefreshView();
                }
            }));
            contextMenuStrip.Show(this, new Point(e.X, e.Y));
        });
        cellController.AddInsertKeyDownHandler(new EventHandler(OnInsertKey));
        cellController.AddDeleteKeyDownHandler(new EventHandler(OnDeleteKey));
        cellController.AddDoubleClickHandler(new EventHandler(OnCellDoubleClick));
        // The old controller is unlinked before a new one links to the Z axis, so only the current
        // controller is bound to it.
        UnlinkController(axisController);
        axisController = null;
        // Default mouse selection is replaced by LinkedGridSelectionController, which is added
        // only if it is not already present.
        base.Controller.RemoveController(MouseSelection.Default);
        if (base.Controller.FindController(typeof(LinkedGridSelectionController)) == null)
        {
            base.Controller.AddController(LinkedGridSelectionController.Default);
        }
        axisController = new DynamicAxisController(this, Axis.Dynamic, false);
        // The low index sits on the bottom row (count-1) and the high index on row 0, which
        // matches ReverseIndex.
        axisController.SetLowHighIndexPosition(new Position(GetPointCount() - 1, 0), new Position(0, 0));
        axisController.Link(GetSetting().DynamicTable.ZAxis);
        for (int k = 0; k < GetPointCount(); k++)
        {
            RowHeader header = new RowHeader(0.0);
            header.ResizeEnabled = false;
            this[k, 0] = header;
            // With a single point no axis controller or editor is attached and the header shows
            // empty text, so that point cannot be edited in the cell.
            if (GetPointCount() > 1)
            {
                this[k, 0].AddController(axisController);
                this[k, 0].Editor = valueEditor;
            }
            else
            {
                header.Value = string.Empty;
            }
            // Removing Unselectable lets the header cells take part in selection.
            this[k, 0].RemoveController(Unselectable.Default);
            this[k, 0].AddController(cellController);
        }
        ResizeToContent();
        base.Selection.ResetSelection(false);
        // Selects the bottom row, axis index 0; RefreshView then reselects SelectedIndex.
        base.Selection.SelectCell(new Position(base.Rows.Count - 1, 0), true);
    }

    private void ResizeToContent()
    {
        base.Width = base.Columns.GetRight(base.Columns.Count - 1) + 2;
        // The height includes the horizontal scrollbar so the last row is not covered.
        Height = base.Rows.GetBottom(base.Rows.Count - 1) + 2 + base.HScrollBar.Height;
    }

    public void AddIndexSelectedHandler(EventHandler value)
    {
        // Same compare-and-swap retry pattern as AddChangedHandler, applied to indexSelected.
        EventHandler current = indexSelected;
        while (true)
        {
            EventHandler expected = current;
            EventHandler updated = (EventHandler)Delegate.Combine(expected, value);
            current = Interlocked.CompareExchange<EventHandler>(ref indexSelected, updated, expected);
            if (object.ReferenceEquals(current, expected))
            {
                break;
            }
        }
    }

    public void RemoveIndexSelectedHandler(EventHandler value)
    {
        EventHandler current = indexSelected;
        while (true)
        {
            EventHandler expected = current;
            EventHandler updated = (EventHandler)Delegate.Remove(expected, value);
            current = Interlocked.CompareExchange<EventHandler>(ref indexSelected, updated, expected);
            if (object.ReferenceEquals(current, expected))
            {
                break;
            }
        }
    }

    public void SelectRow(int index)
    {
        // Indices past the last row are ignored; the axis controller converts a valid index to its
        // reversed row position.
        if (base.Rows.Count <= index)
        {
            return;
        }
        base.Selection.ResetSelection(false);
        base.Selection.SelectCell(axisController.IndexToPosition(index), true);
    }

    private void OnCellClick(object sender, EventArgs e)
    {
        // Only left clicks select; right clicks go to the context menu handler.
        if ((e as MouseEventArgs).Button != MouseButtons.Left)
        {
            return;
        }
        SelectActiveIndex();
    }

    private void SelectActiveIndex()
    {
        // A row or column of -1 means there is no active cell.
        if (base.Selection.ActivePosition.Column == -1 || base.Selection.ActivePosition.Row == -1)
        {
            return;
        }
        SelectedIndex = axisController.PositionToIndex(base.Selection.ActivePosition);
        HasSelection = true;
        indexSelected?.Invoke(this, EventArgs.Empty);
    }

    private void OnSelectionChanged(object sender, RangeRegionChangedEventArgs e)
    {
        // Reacts only when cells were added to the selection, not when a change only removes
        // cells.
        if (e.AddedRange != null && e.AddedRange.Count > 0)
        {
            SelectActiveIndex();
        }
    }

    private void OnDynamicTableChanged(object sender, EventArgs e)
    {
        RefreshView();
    }

    private void OnReferenceValueChanged(object sender, EventArgs e)
    {
        Invalidate();
    }

    private void OnLoadingCompleted(object sender, EventArgs e)
    {
        RefreshView();
    }

    private void OnRealtimeUpdate(object sender, EventArgs e)
    {
        realtimeActive = true;
        // Invalidation is skipped while hidden, including during RefreshView.
        if (Visible)
        {
            Invalidate();
        }
    }

    private void OnRealtimeDisconnected(object sender, EventArgs e)
    {
        // Always repaints so the overlay lines disappear once realtime stops.
        realtimeActive = false;
        Invalidate();
    }

    private void OnInsertKey(object sender, EventArgs e)
    {
        InsertPoint(true);
    }

    private void OnDeleteKey(object sender, EventArgs e)
    {
        // DeletePoint does not use its sender or arguments, so nulls are passed.
        DeletePoint(null, null);
    }

    private void OnCellDoubleClick(object sender, EventArgs e)
    {
        EditValue(sender, null);
    }
}
