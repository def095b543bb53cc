using System;

/// <summary>
/// A table view (the grid or the chart of a dynamic table) that reports the cell range selected
/// in it, so that the other view of the same table can follow the selection.
/// </summary>
public interface IChartHost
{
    event EventHandler<SelectionEventArgs> SelectionRangeChanged;
}
