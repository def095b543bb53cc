/*
 * Builds a settings dialog over a shared list of plot series, where each series row sits under the
 * header of its plot area and is ordered by SortIndex. Selecting a row sets selectedPlot, and
 * UpdateProperties copies that series' colour, height limits, range and area into the editors.
 * Checkbox, colour and Validated events write edited values straight back into the series'
 * Settings. Moving, removing or adding a series changes PlotArea or SortIndex, renumbers the
 * affected area and then calls RefreshList, which rebuilds both the list and the area combo box
 * from Plots. Plots and PlotAreaCount are read by the first RefreshList in OnFormLoad, so they
 * need to be set before the form is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenleLin.Controls.LogPlotControl;

#pragma warning disable 649

/// <summary>
/// Dialog that edits the LogPlotSeries entries in Plots in place. The list view shows a bold header
/// row per plot area, tagged with the area index as an int, followed by that area's series, tagged
/// with the LogPlotSeries.
/// </summary>
public sealed class GraphSettingsForm : FenleLin.Dialogs.FenleLinDialogBase
{
    public GraphSettingsForm()
    {
        this.InitializeComponent();
        // InitializeComponent leaves every MinMaxInputBox with a minimum and maximum of 0.0, so
        // the ranges are widened here, after it runs: percent boxes get 0 to 100 and the range
        // boxes get ±1,000,000.
        this.numericMinSizeProcent.SetMinValue(0.0);
        this.numericMinSizeProcent.SetMaxValue(100.0);
        this.numericMaxSizeProcent.SetMinValue(0.0);
        this.numericMaxSizeProcent.SetMaxValue(100.0);
        this.numericZeroValue.SetMinValue(-1000000.0);
        this.numericZeroValue.SetMaxValue(1000000.0);
        this.numericFullScale.SetMinValue(-1000000.0);
        this.numericFullScale.SetMaxValue(1000000.0);
        // The move buttons and the key handler are wired here, while InitializeComponent wires the
        // other events.
        this.buttonDown.Click += this.OnMoveDownClick;
        this.buttonUp.Click += this.OnMoveUpClick;
        this.listViewProperties.KeyUp += this.OnListKeyUp;
    }

    /// <summary>
    /// Handles Delete on a selected series by removing it and then reselecting whatever row now
    /// sits at its old position.
    /// </summary>
    private void OnListKeyUp(object sender, KeyEventArgs args)
    {
        if (this.listViewProperties.SelectedItems.Count < 1)
        {
            return;
        }
        if (this.selectedPlot == null)
        {
            return;
        }
        // Records the row position of selectedPlot before removal, because RefreshList inside
        // RemoveSelected rebuilds every row.
        var index = this.listViewProperties.Items.Cast<ListViewItem>().FirstOrDefault((ListViewItem item) =>
        {
            var series = item.Tag as LogPlotSeries;
            return series != null && series == this.selectedPlot;
        }).Index;
        if (args.KeyCode == Keys.Delete)
        {
            this.RemoveSelected();
            if (this.listViewProperties.Items.Count < 1)
            {
                return;
            }
            // Clamps to the new last row; deleting the last row at index 4 of 5 leaves 4 rows, so
            // index becomes 3.
            if (index >= this.listViewProperties.Items.Count)
            {
                index = this.listViewProperties.Items.Count - 1;
            }
            // A header can land at the old position: rows [Area 1, A, B, Area 2, C] with B deleted
            // become [Area 1, A, Area 2, C], and index 2 is now a header, so nothing is selected.
            if (!(this.listViewProperties.Items[index].Tag is LogPlotSeries))
            {
                return;
            }
            this.listViewProperties.Items[index].Selected = true;
            this.listViewProperties.Items[index].Focused = true;
        }
    }

    /// <summary>
    /// Moves the selected series one row up, either by swapping its SortIndex with the series above
    /// or by sending it into the previous area.
    /// </summary>
    private void OnMoveUpClick(object sender, EventArgs args)
    {
        if (this.listViewProperties.SelectedItems.Count < 1)
        {
            return;
        }
        var index = this.listViewProperties.SelectedItems[0].Index;
        var lstItm = this.listViewProperties.SelectedItems[0];
        var listViewItem = this.listViewProperties.Items[index - 1];
        if (listViewItem == null)
        {
            return;
        }
        var tag = listViewItem.Tag;
        if (tag is int)
        {
            var ix = (int)tag;
            // Header tags are zero-based area indices, so ix - 1 is the area above; MoveToPlotArea
            // returns early when that is negative, so a series under the first header stays put.
            this.MoveToPlotArea(lstItm, ix - 1, false);
        }
        else
        {
            this.SwapSortIndex(lstItm, listViewItem);
        }
        this.UpdateProperties();
        this.RefreshList();
        // After the rebuild the moved series sits at index - 1: rows [Area 1, A, Area 2, C] with C
        // moved up become [Area 1, A, C, Area 2], putting C at 2.
        this.listViewProperties.Items[index - 1].Selected = true;
        this.listViewProperties.Items[index - 1].Focused = true;
    }

    /// <summary>
    /// Moves the selected series one row down, either by swapping with the series below or by
    /// making it the first series of the next area.
    /// </summary>
    private void OnMoveDownClick(object sender, EventArgs args)
    {
        if (this.listViewProperties.SelectedItems.Count < 1)
        {
            return;
        }
        var index = this.listViewProperties.SelectedItems[0].Index;
        var lstItm = this.listViewProperties.SelectedItems[0];
        // Returns when the selected row is already the last row, so Items[index + 1] is never out
        // of range.
        if (this.listViewProperties.Items.Count - 1 < index + 1)
        {
            return;
        }
        var listViewItem = this.listViewProperties.Items[index + 1];
        if (listViewItem == null)
        {
            return;
        }
        var tag = listViewItem.Tag;
        if (tag is int)
        {
            var ix = (int)tag;
            // Crossing the header of area ix puts the series first in that area, because SortIndex
            // -1 sorts before 0 until RenumberSortIndices turns it into 0.
            this.MoveToPlotArea(lstItm, ix, true);
        }
        else
        {
            this.SwapSortIndex(lstItm, listViewItem);
        }
        this.UpdateProperties();
        this.RefreshList();
        // Rows [Area 1, A, Area 2, C] with A moved down become [Area 1, Area 2, A, C], so A lands
        // at index + 1 = 2.
        this.listViewProperties.Items[index + 1].Selected = true;
        this.listViewProperties.Items[index + 1].Focused = true;
    }

    /// <summary>
    /// Builds the list and selects the first series row, but only when its index is above 0 and
    /// below the last row.
    /// </summary>
    private void OnFormLoad(object sender, EventArgs args)
    {
        this.RefreshList();
        var item = this.listViewProperties.Items.Cast<ListViewItem>().FirstOrDefault((ListViewItem listItem) => listItem.Tag is LogPlotSeries);
        if (item == null)
        {
            return;
        }
        if (item.Index > 0 && item.Index < this.listViewProperties.Items.Count - 1)
        {
            this.listViewProperties.Items[item.Index].Selected = true;
            this.listViewProperties.Items[item.Index].Focused = true;
        }
    }

    private void AddPlotAreaItem(int plotArea)
    {
        // The combo text is one-based while the stored value is zero-based, so area 0 appears as
        // "Area: 1".
        var number = plotArea + 1;
        comboBoxPlotArea.Items.Add(new DropdownItem("Area: " + number.ToString(), plotArea, null));
    }

    /// <summary>
    /// Returns true after selecting the entry whose value equals plotArea; otherwise it selects the
    /// first entry, if any, and returns false. Changing the selection raises OnPlotAreaChanged,
    /// which only acts when the selected series is in a different area.
    /// </summary>
    public bool SelectPlotArea(int plotArea)
    {
        foreach (DropdownItem selectedItem in comboBoxPlotArea.Items)
        {
            if (selectedItem.GetValue() != plotArea) continue;
            this.comboBoxPlotArea.SelectedItem = selectedItem;
            return true;
        }
        if (comboBoxPlotArea.Items.Count != 0)
            this.comboBoxPlotArea.SelectedIndex = 0;
        return false;
    }

    /// <summary>
    /// Swaps only when both tags are series in the same area; a header target or a series from
    /// another area leaves both unchanged.
    /// </summary>
    private void SwapSortIndex(ListViewItem sourceItem, ListViewItem targetItem)
    {
        LogPlotSeries target;
        var source = sourceItem.Tag as LogPlotSeries;
        if (source != null && (target = targetItem.Tag as LogPlotSeries) != null && source.Settings.PlotArea == target.Settings.PlotArea)
        {
            var sourceSettings = source.Settings;
            var targetSettings = target.Settings;
            // Both values are read before either is written, so indices 2 and 3 become 3 and 2.
            var sortIndex = target.Settings.SortIndex;
            var sortIndex2 = source.Settings.SortIndex;
            sourceSettings.SortIndex = sortIndex;
            targetSettings.SortIndex = sortIndex2;
        }
    }

    /// <summary>
    /// Compacts the SortIndex values of one area to 0..n-1 while keeping their order, for example
    /// -1, 0, 1 become 0, 1, 2 and 0, 2 become 0, 1. OrderBy is stable, so equal values keep their
    /// order in Plots.
    /// </summary>
    private void RenumberSortIndices(List<LogPlotSeries> plots, int plotArea)
    {
        var list =
            plots.Where(delegate (LogPlotSeries series)
            {
                var result = series.Settings.PlotArea == plotArea;
                return result;
            }).OrderBy((LogPlotSeries series) =>
            {
                var sortIndex = series.Settings.SortIndex;
                return sortIndex;
            }).ToList();
        for (var i = 0; i < list.Count; i++)
        {
            list[i].Settings.SortIndex = i;
        }
    }

    /// <summary>
    /// Clears the combo box and the list, then adds one header row and the series rows sorted by
    /// SortIndex for each area from 0 to PlotAreaCount - 1. A series whose PlotArea is outside that
    /// range gets no row.
    /// </summary>
    private void RefreshList()
    {
        this.comboBoxPlotArea.Items.Clear();
        this.listViewProperties.Items.Clear();
        var j = 0;
        while (j < this.PlotAreaCount)
        {
            this.AddPlotAreaItem(j);
            var listViewItem =
                new ListViewItem($"Plot Area {j + 1}") { Tag = j };
            // Header rows get a bold 10-point font so they stand out from the series rows.
            listViewItem.Font = new Font(listViewItem.Font.FontFamily, 10f, FontStyle.Bold);
            this.listViewProperties.Items.Add(listViewItem);
            using (var enumerator =
                    this.Plots.Where(delegate (LogPlotSeries series)
                    {
                        // The lambda captures j, but the query is enumerated inside the same loop
                        // pass before ++j, so it filters on the current area.
                        var result = series.Settings.PlotArea == j;
                        return result;
                    }).OrderBy((LogPlotSeries series) =>
                    {
                        var sortIndex = series.Settings.SortIndex;
                        return sortIndex;
                    })
                        .GetEnumerator())
            {
                while (enumerator.MoveNext()) this.listViewProperties.Items.Add(new ListViewItem("- " + enumerator.Current) { Tag = enumerator.Current });
            }
            ++j;
        }
        if (this.listViewProperties.Columns.Count > 0)
        {
            // A width of -1 makes WinForms size the column to its longest item.
            this.listViewProperties.Columns[0].Width = -1;
        }
        // selectedPlot keeps its reference across the rebuild, so the editors still show the same
        // series.
        this.UpdateProperties();
    }

    /// <summary>
    /// Cancelling the colour dialog changes nothing. After an OK, UpdateProperties re-checks
    /// whether the new colour matches the palette colour.
    /// </summary>
    private void OnSelectColorClick(object sender, EventArgs args)
    {
        var colorDialog = new ColorDialog();
        if (colorDialog.ShowDialog() == DialogResult.OK)
        {
            if (this.selectedPlot != null)
            {
                this.selectedPlot.SetLineColor(colorDialog.Color);
            }
            this.UpdateProperties();
        }
    }

    /// <summary>
    /// Ignores header rows and negative areas. Otherwise it assigns the area, places the series
    /// first (toTop) or last, renumbers that area, rebuilds the list and reselects the series.
    /// </summary>
    private void MoveToPlotArea(ListViewItem item, int plotArea, bool toTop)
    {
        var tag = item.Tag;
        if (tag is LogPlotSeries series)
        {
            if (plotArea < 0)
            {
                return;
            }
            series.Settings.PlotArea = plotArea;
            // The series itself is already counted in the target area, so Max is taken over a set
            // that includes it. Indices 0, 1 and 2 give num = 2, and SortIndex 3 makes the series
            // last.
            var num = this.Plots.Where((LogPlotSeries other) =>
            {
                var result = other.Settings.PlotArea == plotArea;
                return result;
            }).Select((LogPlotSeries other) =>
            {
                int? sortIndex = other.Settings.SortIndex;
                return sortIndex;
            }).Max() ?? -1;
            series.Settings.SortIndex = (toTop ? -1 : num + 1);
            // Only the new area is renumbered; the indices left in the old area keep their
            // relative order.
            this.RenumberSortIndices(this.Plots, series.Settings.PlotArea);
            this.RefreshList();
            var found = this.listViewProperties.Items.Cast<ListViewItem>().FirstOrDefault((ListViewItem listItem) => listItem.Tag == series);
            // Index 0 is always the first header, so a found series has an index above 0.
            if (found != null && found.Index > 0 && found.Index < this.listViewProperties.Items.Count)
            {
                this.listViewProperties.Items[found.Index].Selected = true;
                this.listViewProperties.Items[found.Index].Focused = true;
            }
        }
    }

    /// <summary>
    /// Only series rows stay selected: a header row clears the selection and leaves selectedPlot
    /// null, so the editors show defaults.
    /// </summary>
    private void OnSelectedIndexChanged(object sender, EventArgs args)
    {
        this.selectedPlot = null;
        if (this.listViewProperties.SelectedItems.Count > 0)
        {
            var listViewItem = this.listViewProperties.SelectedItems[0];
            if (listViewItem != null)
            {
                var tag = listViewItem.Tag;
                if (tag is LogPlotSeries series)
                {
                    this.selectedPlot = series;
                }
                else
                {
                    this.selectedPlot = null;
                    this.listViewProperties.SelectedItems.Clear();
                }
                this.UpdateProperties();
                var index = this.listViewProperties.Items.IndexOf(listViewItem);
                // Up is disabled at index 0 (the first header) and at index 1 (the first series of
                // the first area), and Down is disabled on the last row.
                if (index == 0 || index == 1)
                {
                    this.buttonUp.Enabled = false;
                }
                else
                {
                    this.buttonUp.Enabled = true;
                }
                if (index >= this.listViewProperties.Items.Count - 1)
                {
                    this.buttonDown.Enabled = false;
                }
                else
                {
                    this.buttonDown.Enabled = true;
                }
                listViewItem.EnsureVisible();
            }
        }
    }

    /// <summary>
    /// Without a selection the editors show fixed defaults. Otherwise they show the series' values,
    /// with the data minimum and maximum replacing ZeroValue and FullScale while AutoRange is on.
    /// </summary>
    private void UpdateProperties()
    {
        if (this.selectedPlot == null)
        {
            this.checkBoxRestoreColor.Checked = true;
            this.panelColor.BackColor = Color.White;
            this.numericMinSizeProcent.SetDoubleValue(0.0);
            this.numericMaxSizeProcent.SetDoubleValue(100.0);
            this.SelectPlotArea(0);
            this.checkBoxAutoRange.Checked = true;
            this.numericZeroValue.SetDoubleValue(0.0);
            this.numericFullScale.SetDoubleValue(100.0);
            return;
        }
        // Restore color is shown checked when the line colour in effect equals the palette colour.
        // Checking it raises OnRestoreColorChanged, which sets that same colour again.
        if (this.selectedPlot.GetPaletteColor() == this.selectedPlot.GetEffectiveLineColor())
        {
            this.checkBoxRestoreColor.Checked = true;
        }
        else
        {
            this.checkBoxRestoreColor.Checked = false;
        }
        this.panelColor.BackColor = this.selectedPlot.GetEffectiveLineColor();
        this.numericMinSizeProcent.SetDoubleValue(this.selectedPlot.Settings.MinSizeProcent);
        this.numericMaxSizeProcent.SetDoubleValue(this.selectedPlot.Settings.MaxSizeProcent);
        // The values are set before Checked, whose CheckedChanged handler enables or disables the
        // two boxes and writes AutoRange back to the series.
        if (this.selectedPlot.Settings.AutoRange)
        {
            this.numericZeroValue.SetDoubleValue(this.selectedPlot.LogDataHandler.GetMinValue(this.selectedPlot.Settings.DataIndex));
            this.numericFullScale.SetDoubleValue(this.selectedPlot.LogDataHandler.GetMaxValue(this.selectedPlot.Settings.DataIndex));
            this.checkBoxAutoRange.Checked = true;
        }
        else
        {
            this.numericZeroValue.SetDoubleValue(this.selectedPlot.Settings.ZeroValue);
            this.numericFullScale.SetDoubleValue(this.selectedPlot.Settings.FullScale);
            this.checkBoxAutoRange.Checked = false;
        }
        // Done last; the combo change raises OnPlotAreaChanged, which does nothing because the
        // area already matches.
        this.SelectPlotArea(this.selectedPlot.Settings.PlotArea);
    }

    /// <summary>
    /// Only the transition to checked acts; unchecking leaves the line colour as it is.
    /// </summary>
    private void OnRestoreColorChanged(object sender, EventArgs args)
    {
        if (this.checkBoxRestoreColor.Checked && this.selectedPlot != null)
        {
            if (this.selectedPlot != null)
            {
                this.selectedPlot.SetLineColor(this.selectedPlot.GetPaletteColor());
            }
            this.UpdateProperties();
        }
    }

    private void OnOkClick(object sender, EventArgs args)
    {
        this.DialogResult = DialogResult.OK;
        this.Close();
    }

    /// <summary>
    /// Edits were already written into Plots as they were made, so Cancel only sets the dialog
    /// result.
    /// </summary>
    private void OnCancelClick(object sender, EventArgs args)
    {
        this.DialogResult = DialogResult.Cancel;
        this.Close();
    }

    /// <summary>
    /// Validated fires after focus leaves the box, so a typed value reaches the series only once
    /// the user moves on.
    /// </summary>
    private void OnMinSizeValidated(object sender, EventArgs args)
    {
        if (this.selectedPlot != null)
        {
            this.selectedPlot.Settings.MinSizeProcent = this.numericMinSizeProcent.GetDoubleValue();
        }
    }

    private void OnMaxSizeValidated(object sender, EventArgs args)
    {
        if (this.selectedPlot != null)
        {
            this.selectedPlot.Settings.MaxSizeProcent = this.numericMaxSizeProcent.GetDoubleValue();
        }
    }

    private void OnRemoveClick(object sender, EventArgs args)
    {
        this.RemoveSelected();
    }

    /// <summary>
    /// Removes the series from Plots and renumbers the area it was in, read from the removed
    /// series' own Settings, before rebuilding.
    /// </summary>
    private void RemoveSelected()
    {
        if (this.selectedPlot == null)
        {
            return;
        }
        this.Plots.Remove(this.selectedPlot);
        this.RenumberSortIndices(this.Plots, this.selectedPlot.Settings.PlotArea);
        this.RefreshList();
    }

    private void OnAddClick(object sender, EventArgs args)
    {
        // Captures each series' Settings reference and SortIndex before the channel dialog can
        // change Plots.
        var list = new List<SavedGraphSettings>(this.Plots.Select((LogPlotSeries series) => series.Settings));
        FenleLin.Dialogs.SelectLogChannelsDialog.ShowChannelDialog(this.Plots, -1, this.DataContext, this.PlotColors);
        try
        {
            // After the dialog, each plot whose DataIndex matches a captured entry takes that
            // entry's SortIndex, with the first match winning. Any exception in this loop is
            // caught and ignored, and the list is rebuilt either way.
            foreach (var plot in this.Plots)
            {
                var sgs = list.FirstOrDefault(saved => saved.DataIndex == plot.Settings.DataIndex);
                if (sgs != null)
                    plot.Settings.SortIndex = sgs.SortIndex;
            }
        }
        catch (Exception) { }
        this.RefreshList();
    }

    /// <summary>
    /// Acts only when a series is both selected and listed and its area differs from the chosen
    /// one; the series is then appended at the end of that area.
    /// </summary>
    private void OnPlotAreaChanged(object sender, EventArgs args)
    {
        if (this.comboBoxPlotArea.SelectedItem != null)
        {
            var plotAreaItem = this.comboBoxPlotArea.SelectedItem as DropdownItem;
            if (this.selectedPlot != null && this.selectedPlot.Settings.PlotArea != plotAreaItem.GetValue())
            {
                if (this.listViewProperties.SelectedItems.Count == 0)
                {
                    return;
                }
                var listViewItem = this.listViewProperties.SelectedItems[0];
                if (listViewItem == null)
                {
                    return;
                }
                this.selectedPlot.Settings.PlotArea = plotAreaItem.GetValue();
                this.MoveToPlotArea(listViewItem, plotAreaItem.GetValue(), false);
            }
        }
    }

    private void OnFullScaleValidated(object sender, EventArgs args)
    {
        if (this.selectedPlot != null)
        {
            this.selectedPlot.Settings.FullScale = this.numericFullScale.GetDoubleValue();
        }
    }

    private void OnZeroValueValidated(object sender, EventArgs args)
    {
        if (this.selectedPlot != null)
        {
            this.selectedPlot.Settings.ZeroValue = this.numericZeroValue.GetDoubleValue();
        }
    }

    /// <summary>
    /// Disposes the components container when present, then lets the base form dispose its
    /// controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates and lays out the controls and wires most handlers. The placeholder items added to
    /// the list here are cleared by RefreshList on load. Each MinMaxInputBox gets a range of 0 to
    /// 0, which the constructor then widens. The Auto range handler disables the two range boxes
    /// and fills them with the data minimum and maximum when checked, and copies the checkbox state
    /// into AutoRange.
    /// </summary>
    private void InitializeComponent()
    {
        var listViewGroup = new ListViewGroup("Plot area properties", HorizontalAlignment.Left);
        var listViewGroup2 = new ListViewGroup("Curve properties", HorizontalAlignment.Left);
        var value = new ListViewItem(new[] { "Plot area properties" }, -1, Color.Empty, Color.Empty,
            new Font("Microsoft Sans Serif", 10f, FontStyle.Regular, GraphicsUnit.Point, 0));
        var value2 = new ListViewItem(new[]
            {
                    "Minimum height (%)",
                    "Configure the minimum size used by the plot. If user expands plot size this size will not be possible to pass through"
            },
            -1);
        var value3 = new ListViewItem("Maximum height (%)");
        var value4 = new ListViewItem("Axes");
        var value6 = new ListViewItem(new[] { "Curve properties" }, -1, Color.Empty, Color.FromArgb(30, 30, 30),
            new Font("Microsoft Sans Serif", 10f));
        var value7 = new ListViewItem(new[] { "Graph color" }, -1, Color.Empty, Color.FromArgb(30, 30, 30), null);
        var value8 = new ListViewItem(new[] { "Minimum value" }, -1, Color.Empty, Color.FromArgb(30, 30, 30), null);
        var value9 = new ListViewItem(new[] { "Plot area" }, -1, Color.Empty, Color.FromArgb(30, 30, 30), null);
        var componentResourceManager = new ComponentResourceManager(typeof(GraphSettingsForm));
        this.groupBoxData = new main.FenleLinGroupBox();
        this.listViewProperties = new ListView();
        this.columnHeader = new ColumnHeader();
        this.buttonDown = new Button();
        this.buttonUp = new Button();
        this.buttonAddCurve = new CaltaVex.DialogButton();
        this.buttonRemoveCurve = new CaltaVex.DialogButton();
        this.buttonOK = new CaltaVex.DialogButton();
        this.buttonCancel = new CaltaVex.DialogButton();
        this.checkBoxAutoRange = new CheckBox();
        this.labelZeroValue = new Label();
        this.labelFullScale = new Label();
        this.numericZeroValue = new MinMaxInputBox();
        this.numericFullScale = new MinMaxInputBox();
        this.comboBoxPlotArea = new ComboBox();
        this.labelPlotArea = new Label();
        this.labelMaxSizeProcent = new Label();
        this.labelMinSizeProcent = new Label();
        this.labelColor = new Label();
        this.numericMaxSizeProcent = new MinMaxInputBox();
        this.checkBoxRestoreColor = new CheckBox();
        this.numericMinSizeProcent = new MinMaxInputBox();
        this.buttonSelectColor = new CaltaVex.DialogButton();
        this.panelColor = new Panel();
        this.groupBoxProperties = new main.FenleLinGroupBox();
        this.groupBoxData.SuspendLayout();
        this.groupBoxProperties.SuspendLayout();
        base.SuspendLayout();
        this.groupBoxData.SetBorderColor(Color.FromArgb(61, 61, 61));
        this.groupBoxData.Controls.Add(this.listViewProperties);
        this.groupBoxData.Controls.Add(this.buttonDown);
        this.groupBoxData.Controls.Add(this.buttonUp);
        this.groupBoxData.SetFillColor(Color.Transparent);
        this.groupBoxData.Font = new Font("Microsoft Sans Serif", 8f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.groupBoxData.ForeColor = Color.White;
        this.groupBoxData.SetHoverIndex(0);
        this.groupBoxData.Location = new Point(24, 19);
        this.groupBoxData.Name = "groupBox1";
        this.groupBoxData.SetSelectedIndex(0);
        this.groupBoxData.Size = new Size(281, 318);
        this.groupBoxData.TabIndex = 55;
        this.groupBoxData.SetTabbed(true);
        this.groupBoxData.TabStop = false;
        this.groupBoxData.Text = "Data";
        this.listViewProperties.Alignment = ListViewAlignment.Default;
        this.listViewProperties.BackColor = Color.FromArgb(25, 25, 25);
        this.listViewProperties.Columns.AddRange(new[]
        {
                this.columnHeader
        });
        this.listViewProperties.ForeColor = SystemColors.Window;
        listViewGroup.Header = "Plot area properties";
        listViewGroup.Name = "listViewGroupDataProperties";
        listViewGroup2.Header = "Curve properties";
        listViewGroup2.Name = "listViewGroupCurveProperties";
        this.listViewProperties.Groups.AddRange(new[]
        {
                listViewGroup,
                listViewGroup2
        });
        this.listViewProperties.HeaderStyle = ColumnHeaderStyle.None;
        this.listViewProperties.HideSelection = false;
        value.Checked = true;
        value.StateImageIndex = 1;
        this.listViewProperties.Items.AddRange(new[]
        {
                value,
                value2,
                value3,
                value4,
                value6,
                value7,
                value8,
                value9
        });
        this.listViewProperties.Location = new Point(5, 22);
        this.listViewProperties.Margin = new Padding(2);
        this.listViewProperties.MultiSelect = false;
        this.listViewProperties.Name = "listViewProperties";
        this.listViewProperties.ShowGroups = false;
        this.listViewProperties.Size = new Size(242, 291);
        this.listViewProperties.TabIndex = 11;
        this.listViewProperties.UseCompatibleStateImageBehavior = false;
        this.listViewProperties.View = View.Details;
        this.listViewProperties.SelectedIndexChanged += this.OnSelectedIndexChanged;
        this.columnHeader.Text = string.Empty;
        this.columnHeader.Width = 300;
        this.buttonDown.ForeColor = Color.Black;
        this.buttonDown.Location = new Point(251, 64);
        this.buttonDown.Name = "buttonMoveUp";
        this.buttonDown.Size = new Size(23, 23);
        this.buttonDown.TabIndex = 13;
        this.buttonDown.Text = "↓";
        this.buttonDown.UseVisualStyleBackColor = true;
        this.buttonUp.ForeColor = Color.Black;
        this.buttonUp.Location = new Point(251, 35);
        this.buttonUp.Name = "buttonMoveDown";
        this.buttonUp.Size = new Size(23, 23);
        this.buttonUp.TabIndex = 12;
        this.buttonUp.Text = "↑";
        this.buttonUp.UseVisualStyleBackColor = true;
        this.buttonAddCurve.BackColor = Color.FromArgb(55, 55, 60);
        this.buttonAddCurve.NormalBackColor = Color.FromArgb(55, 55, 60);
        this.buttonAddCurve.BorderColor = Color.FromArgb(102, 102, 111);
        this.buttonAddCurve.ContentPadding = 1;
        this.buttonAddCurve.CornerRadius = 4;
        this.buttonAddCurve.BorderWidth = 0;
        this.buttonAddCurve.Cursor = Cursors.Hand;
        this.buttonAddCurve.FlatAppearance.BorderSize = 0;
        this.buttonAddCurve.FlatStyle = FlatStyle.Flat;
        this.buttonAddCurve.Font = new Font("Microsoft Sans Serif", 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.buttonAddCurve.ForeColor = Color.White;
        this.buttonAddCurve.Location = new Point(213, 348);
        this.buttonAddCurve.Name = "buttonAddCurve";
        this.buttonAddCurve.Size = new Size(92, 28);
        this.buttonAddCurve.TabIndex = 15;
        this.buttonAddCurve.Text = "Add Graph";
        this.buttonAddCurve.TextColor = Color.White;
        this.buttonAddCurve.SetStyle(CaltaVex.DialogButton.ButtonStyle.Default);
        this.buttonAddCurve.UseVisualStyleBackColor = true;
        this.buttonAddCurve.Click += this.OnAddClick;
        this.buttonRemoveCurve.BackColor = Color.FromArgb(55, 55, 60);
        this.buttonRemoveCurve.NormalBackColor = Color.FromArgb(55, 55, 60);
        this.buttonRemoveCurve.BorderColor = Color.FromArgb(102, 102, 111);
        this.buttonRemoveCurve.ContentPadding = 1;
        this.buttonRemoveCurve.CornerRadius = 4;
        this.buttonRemoveCurve.BorderWidth = 0;
        this.buttonRemoveCurve.Cursor = Cursors.Hand;
        this.buttonRemoveCurve.FlatAppearance.BorderSize = 0;
        this.buttonRemoveCurve.FlatStyle = FlatStyle.Flat;
        this.buttonRemoveCurve.Font = new Font("Microsoft Sans Serif", 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.buttonRemoveCurve.ForeColor = Color.White;
        this.buttonRemoveCurve.Location = new Point(98, 348);
        this.buttonRemoveCurve.Name = "buttonRemoveCurve";
        this.buttonRemoveCurve.Size = new Size(109, 28);
        this.buttonRemoveCurve.TabIndex = 14;
        this.buttonRemoveCurve.Text = "Remove graph";
        this.buttonRemoveCurve.TextColor = Color.White;
        this.buttonRemoveCurve.SetStyle(CaltaVex.DialogButton.ButtonStyle.Default);
        this.buttonRemoveCurve.UseVisualStyleBackColor = true;
        this.buttonRemoveCurve.Click += this.OnRemoveClick;
        this.buttonOK.BackColor = Color.FromArgb(0, 192, 0);
        this.buttonOK.NormalBackColor = Color.FromArgb(0, 192, 0);
        this.buttonOK.BorderColor = Color.FromArgb(15, 255, 15);
        this.buttonOK.ContentPadding = 1;
        this.buttonOK.CornerRadius = 4;
        this.buttonOK.BorderWidth = 0;
        this.buttonOK.Cursor = Cursors.Hand;
        this.buttonOK.FlatAppearance.BorderSize = 0;
        this.buttonOK.FlatAppearance.MouseDownBackColor = Color.FromArgb(96, 255, 96);
        this.buttonOK.FlatAppearance.MouseOverBackColor = Color.FromArgb(15, 255, 15);
        this.buttonOK.FlatStyle = FlatStyle.Flat;
        this.buttonOK.Font = new Font("Microsoft Sans Serif", 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.buttonOK.ForeColor = Color.White;
        this.buttonOK.Location = new Point(570, 348);
        this.buttonOK.Name = "buttonOK";
        this.buttonOK.Size = new Size(75, 28);
        this.buttonOK.TabIndex = 10;
        this.buttonOK.Text = "OK";
        this.buttonOK.TextColor = Color.White;
        this.buttonOK.SetStyle(CaltaVex.DialogButton.ButtonStyle.Success);
        this.buttonOK.UseVisualStyleBackColor = false;
        this.buttonOK.Click += this.OnOkClick;
        this.buttonCancel.BackColor = Color.FromArgb(220, 53, 69);
        this.buttonCancel.NormalBackColor = Color.FromArgb(220, 53, 69);
        this.buttonCancel.BorderColor = Color.FromArgb(228, 103, 116);
        this.buttonCancel.ContentPadding = 1;
        this.buttonCancel.CornerRadius = 4;
        this.buttonCancel.BorderWidth = 0;
        this.buttonCancel.Cursor = Cursors.Hand;
        this.buttonCancel.FlatAppearance.BorderSize = 0;
        this.buttonCancel.FlatAppearance.MouseDownBackColor = Color.FromArgb(237, 154, 163);
        this.buttonCancel.FlatAppearance.MouseOverBackColor = Color.FromArgb(228, 103, 116);
        this.buttonCancel.FlatStyle = FlatStyle.Flat;
        this.buttonCancel.Font = new Font("Microsoft Sans Serif", 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.buttonCancel.ForeColor = Color.White;
        this.buttonCancel.Location = new Point(489, 348);
        this.buttonCancel.Name = "buttonCancel";
        this.buttonCancel.Size = new Size(75, 28);
        this.buttonCancel.TabIndex = 9;
        this.buttonCancel.Text = "Cancel";
        this.buttonCancel.TextColor = Color.White;
        this.buttonCancel.SetStyle(CaltaVex.DialogButton.ButtonStyle.Danger);
        this.buttonCancel.UseVisualStyleBackColor = true;
        this.buttonCancel.Click += this.OnCancelClick;
        this.checkBoxAutoRange.ForeColor = Color.GhostWhite;
        this.checkBoxAutoRange.Location = new Point(6, 133);
        this.checkBoxAutoRange.Name = "checkBoxAutoRange";
        this.checkBoxAutoRange.Size = new Size(114, 27);
        this.checkBoxAutoRange.TabIndex = 18;
        this.checkBoxAutoRange.Text = "Auto range";
        this.checkBoxAutoRange.UseVisualStyleBackColor = true;
        this.checkBoxAutoRange.CheckedChanged += delegate (object sender, EventArgs args)
        {
            if (this.checkBoxAutoRange.Checked)
            {
                this.numericFullScale.Enabled = false;
                this.numericZeroValue.Enabled = false;
                if (this.selectedPlot != null)
                {
                    this.numericZeroValue.SetDoubleValue(this.selectedPlot.LogDataHandler.GetMinValue(this.selectedPlot.Settings.DataIndex));
                }
                if (this.selectedPlot != null)
                {
                    this.numericFullScale.SetDoubleValue(this.selectedPlot.LogDataHandler.GetMaxValue(this.selectedPlot.Settings.DataIndex));
                }
            }
            else
            {
                this.numericFullScale.Enabled = true;
                this.numericZeroValue.Enabled = true;
            }
            if (this.selectedPlot != null)
            {
                this.selectedPlot.Settings.AutoRange = this.checkBoxAutoRange.Checked;
            }
        };
        this.labelZeroValue.ForeColor = Color.GhostWhite;
        this.labelZeroValue.Location = new Point(6, 198);
        this.labelZeroValue.Name = "labelZeroValue";
        this.labelZeroValue.Size = new Size(127, 17);
        this.labelZeroValue.TabIndex = 17;
        this.labelZeroValue.Text = "Zero value";
        this.labelFullScale.ForeColor = Color.GhostWhite;
        this.labelFullScale.Location = new Point(6, 168);
        this.labelFullScale.Name = "labelFullScale";
        this.labelFullScale.Size = new Size(127, 17);
        this.labelFullScale.TabIndex = 16;
        this.labelFullScale.Text = "Full scale";
        this.numericZeroValue.SetPrecision(0.0);
        this.numericZeroValue.SetDoubleValue(0.0);
        this.numericZeroValue.ForeColor = Color.Black;
        this.numericZeroValue.SetHexMode(false);
        this.numericZeroValue.SetIntValue(0);
        this.numericZeroValue.Location = new Point(139, 198);
        this.numericZeroValue.SetMaxValue(0.0);
        this.numericZeroValue.SetMinValue(0.0);
        this.numericZeroValue.Name = "numericTextBoxControlZeroValue";
        this.numericZeroValue.Size = new Size(72, 20);
        this.numericZeroValue.TabIndex = 6;
        this.numericZeroValue.Text = "0.0";
        this.numericZeroValue.Validated += this.OnZeroValueValidated;
        this.numericFullScale.SetPrecision(0.0);
        this.numericFullScale.SetDoubleValue(0.0);
        this.numericFullScale.ForeColor = Color.Black;
        this.numericFullScale.SetHexMode(false);
        this.numericFullScale.SetIntValue(0);
        this.numericFullScale.Location = new Point(139, 168);
        this.numericFullScale.SetMaxValue(0.0);
        this.numericFullScale.SetMinValue(0.0);
        this.numericFullScale.Name = "numericTextBoxControlFullScale";
        this.numericFullScale.Size = new Size(72, 20);
        this.numericFullScale.TabIndex = 5;
        this.numericFullScale.Text = "0.0";
        this.numericFullScale.Validated += this.OnFullScaleValidated;
        this.comboBoxPlotArea.DropDownStyle = ComboBoxStyle.DropDownList;
        this.comboBoxPlotArea.ForeColor = Color.Black;
        this.comboBoxPlotArea.FormattingEnabled = true;
        this.comboBoxPlotArea.Location = new Point(139, 228);
        this.comboBoxPlotArea.Name = "comboBoxPlotArea";
        this.comboBoxPlotArea.Size = new Size(121, 21);
        this.comboBoxPlotArea.TabIndex = 7;
        this.comboBoxPlotArea.SelectedIndexChanged += this.OnPlotAreaChanged;
        this.labelPlotArea.ForeColor = Color.GhostWhite;
        this.labelPlotArea.Location = new Point(6, 228);
        this.labelPlotArea.Name = "labelPlotArea";
        this.labelPlotArea.Size = new Size(127, 17);
        this.labelPlotArea.TabIndex = 12;
        this.labelPlotArea.Text = "Plot area";
        this.labelMaxSizeProcent.ForeColor = Color.GhostWhite;
        this.labelMaxSizeProcent.Location = new Point(6, 108);
        this.labelMaxSizeProcent.Name = "labelMaxSizeProcent";
        this.labelMaxSizeProcent.Size = new Size(127, 17);
        this.labelMaxSizeProcent.TabIndex = 10;
        this.labelMaxSizeProcent.Text = "Maximum height (%)";
        this.labelMinSizeProcent.ForeColor = Color.GhostWhite;
        this.labelMinSizeProcent.Location = new Point(6, 78);
        this.labelMinSizeProcent.Name = "labelMinSizeProcent";
        this.labelMinSizeProcent.Size = new Size(127, 17);
        this.labelMinSizeProcent.TabIndex = 9;
        this.labelMinSizeProcent.Text = "Minimum height (%)";
        this.labelColor.ForeColor = Color.GhostWhite;
        this.labelColor.Location = new Point(6, 48);
        this.labelColor.Name = "labelColor";
        this.labelColor.Size = new Size(39, 17);
        this.labelColor.TabIndex = 8;
        this.labelColor.Text = "Color";
        this.numericMaxSizeProcent.SetPrecision(0.0);
        this.numericMaxSizeProcent.SetDoubleValue(0.0);
        this.numericMaxSizeProcent.ForeColor = Color.Black;
        this.numericMaxSizeProcent.SetHexMode(false);
        this.numericMaxSizeProcent.SetIntValue(0);
        this.numericMaxSizeProcent.Location = new Point(139, 108);
        this.numericMaxSizeProcent.SetMaxValue(0.0);
        this.numericMaxSizeProcent.SetMinValue(0.0);
        this.numericMaxSizeProcent.Name = "numericTextBoxControlMaximumSizeProcent";
        this.numericMaxSizeProcent.Size = new Size(72, 20);
        this.numericMaxSizeProcent.TabIndex = 4;
        this.numericMaxSizeProcent.Text = "0.0";
        this.numericMaxSizeProcent.Validated += this.OnMaxSizeValidated;
        this.checkBoxRestoreColor.ForeColor = Color.GhostWhite;
        this.checkBoxRestoreColor.Location = new Point(239, 44);
        this.checkBoxRestoreColor.Name = "checkBoxRestoreToOriginalColor";
        this.checkBoxRestoreColor.Size = new Size(93, 28);
        this.checkBoxRestoreColor.TabIndex = 3;
        this.checkBoxRestoreColor.Text = "Restore color";
        this.checkBoxRestoreColor.UseVisualStyleBackColor = true;
        this.checkBoxRestoreColor.CheckedChanged += this.OnRestoreColorChanged;
        this.numericMinSizeProcent.SetPrecision(0.0);
        this.numericMinSizeProcent.SetDoubleValue(0.0);
        this.numericMinSizeProcent.ForeColor = Color.Black;
        this.numericMinSizeProcent.SetHexMode(false);
        this.numericMinSizeProcent.SetIntValue(0);
        this.numericMinSizeProcent.Location = new Point(139, 78);
        this.numericMinSizeProcent.SetMaxValue(0.0);
        this.numericMinSizeProcent.SetMinValue(0.0);
        this.numericMinSizeProcent.Name = "numericTextBoxControlMinSizeProcent";
        this.numericMinSizeProcent.Size = new Size(72, 20);
        this.numericMinSizeProcent.TabIndex = 3;
        this.numericMinSizeProcent.Text = "0.0";
        this.numericMinSizeProcent.Validated += this.OnMinSizeValidated;
        this.buttonSelectColor.BackColor = Color.FromArgb(55, 55, 60);
        this.buttonSelectColor.NormalBackColor = Color.FromArgb(55, 55, 60);
        this.buttonSelectColor.BorderColor = Color.FromArgb(102, 102, 111);
        this.buttonSelectColor.ContentPadding = 1;
        this.buttonSelectColor.CornerRadius = 4;
        this.buttonSelectColor.BorderWidth = 0;
        this.buttonSelectColor.Cursor = Cursors.Hand;
        this.buttonSelectColor.FlatAppearance.BorderSize = 0;
        this.buttonSelectColor.FlatStyle = FlatStyle.Flat;
        this.buttonSelectColor.Font = new Font("Microsoft Sans Serif", 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.buttonSelectColor.ForeColor = Color.White;
        this.buttonSelectColor.Location = new Point(139, 44);
        this.buttonSelectColor.Name = "buttonSelectColor";
        this.buttonSelectColor.Size = new Size(94, 28);
        this.buttonSelectColor.TabIndex = 2;
        this.buttonSelectColor.Text = "Select color";
        this.buttonSelectColor.TextColor = Color.White;
        this.buttonSelectColor.SetStyle(CaltaVex.DialogButton.ButtonStyle.Default);
        this.buttonSelectColor.UseVisualStyleBackColor = true;
        this.buttonSelectColor.Click += this.OnSelectColorClick;
        this.panelColor.BorderStyle = BorderStyle.FixedSingle;
        this.panelColor.ForeColor = Color.GhostWhite;
        this.panelColor.Location = new Point(60, 44);
        this.panelColor.Name = "panelColor";
        this.panelColor.Size = new Size(73, 28);
        this.panelColor.TabIndex = 1;
        this.groupBoxProperties.SetBorderColor(Color.FromArgb(61, 61, 61));
        this.groupBoxProperties.Controls.Add(this.panelColor);
        this.groupBoxProperties.Controls.Add(this.buttonSelectColor);
        this.groupBoxProperties.Controls.Add(this.numericMinSizeProcent);
        this.groupBoxProperties.Controls.Add(this.checkBoxRestoreColor);
        this.groupBoxProperties.Controls.Add(this.numericMaxSizeProcent);
        this.groupBoxProperties.Controls.Add(this.labelColor);
        this.groupBoxProperties.Controls.Add(this.labelMinSizeProcent);
        this.groupBoxProperties.Controls.Add(this.labelMaxSizeProcent);
        this.groupBoxProperties.Controls.Add(this.labelPlotArea);
        this.groupBoxProperties.Controls.Add(this.comboBoxPlotArea);
        this.groupBoxProperties.Controls.Add(this.numericFullScale);
        this.groupBoxProperties.Controls.Add(this.numericZeroValue);
        this.groupBoxProperties.Controls.Add(this.labelFullScale);
        this.groupBoxProperties.Controls.Add(this.labelZeroValue);
        this.groupBoxProperties.Controls.Add(this.checkBoxAutoRange);
        this.groupBoxProperties.SetFillColor(Color.Transparent);
        this.groupBoxProperties.Font = new Font("Microsoft Sans Serif", 8f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.groupBoxProperties.ForeColor = Color.White;
        this.groupBoxProperties.SetHoverIndex(0);
        this.groupBoxProperties.Location = new Point(311, 19);
        this.groupBoxProperties.Name = "groupBox2";
        this.groupBoxProperties.SetSelectedIndex(0);
        this.groupBoxProperties.Size = new Size(334, 318);
        this.groupBoxProperties.TabIndex = 56;
        this.groupBoxProperties.SetTabbed(true);
        this.groupBoxProperties.TabStop = false;
        this.groupBoxProperties.Text = "Properties";
        base.AutoScaleDimensions = new SizeF(6f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        this.BackColor = Color.FromArgb(25, 25, 25);
        base.ClientSize = new Size(658, 389);
        base.Controls.Add(this.groupBoxProperties);
        base.Controls.Add(this.groupBoxData);
        base.Controls.Add(this.buttonAddCurve);
        base.Controls.Add(this.buttonRemoveCurve);
        base.Controls.Add(this.buttonOK);
        base.Controls.Add(this.buttonCancel);
        base.Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
        base.Name = "fqv";
        this.Text = "Graph properties";
        base.Load += this.OnFormLoad;
        this.groupBoxData.ResumeLayout(false);
        this.groupBoxProperties.ResumeLayout(false);
        this.groupBoxProperties.PerformLayout();
        base.ResumeLayout(false);
    }

    /// <summary>
    /// Series being edited; every change is made on these objects directly, and the add dialog may
    /// add entries.
    /// </summary>
    public List<LogPlotSeries> Plots = new List<LogPlotSeries>();

    /// <summary>
    /// The series shown in the editors; it is null when nothing or a header row is selected.
    /// </summary>
    private LogPlotSeries selectedPlot;

    /// <summary>
    /// Passed to the channel selection dialog when adding series.
    /// </summary>
    public ILogPlotDataHandler DataContext;

    public int PendingIndex = -1;

    /// <summary>
    /// Number of plot areas; header rows and combo entries exist for areas 0 to PlotAreaCount - 1.
    /// </summary>
    public int PlotAreaCount;

    /// <summary>
    /// Colours passed to the channel selection dialog for newly added series.
    /// </summary>
    public List<Color> PlotColors;

    private IContainer components;

    private main.FenleLinGroupBox groupBoxData;

    private MinMaxInputBox numericFullScale;

    private MinMaxInputBox numericZeroValue;

    private Label labelFullScale;

    private Label labelZeroValue;

    private CheckBox checkBoxAutoRange;

    private Label labelPlotArea;

    private ComboBox comboBoxPlotArea;

    private Label labelColor;

    private Label labelMinSizeProcent;

    private Label labelMaxSizeProcent;

    private MinMaxInputBox numericMaxSizeProcent;

    private MinMaxInputBox numericMinSizeProcent;

    private CheckBox checkBoxRestoreColor;

    private Panel panelColor;

    private CaltaVex.DialogButton buttonAddCurve;

    private CaltaVex.DialogButton buttonRemoveCurve;

    private CaltaVex.DialogButton buttonOK;

    private CaltaVex.DialogButton buttonCancel;

    private CaltaVex.DialogButton buttonSelectColor;

    private Button buttonDown;

    private Button buttonUp;

    private ListView listViewProperties;

    private ColumnHeader columnHeader;

    private main.FenleLinGroupBox groupBoxProperties;
}
