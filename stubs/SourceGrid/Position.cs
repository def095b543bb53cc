// Stand-in for SourceGrid (positions, ranges, regions and the grid's option enums), written from
// this project's callers.
using System;
using System.Collections.Generic;

namespace SourceGrid
{
    /// <summary>A cell's place in a grid: row first, then column.</summary>
    public struct Position : IEquatable<Position>
    {
        public const int EmptyIndex = -1;

        public static readonly Position Empty = new Position(EmptyIndex, EmptyIndex);

        private readonly int row;
        private readonly int column;

        public Position(int row, int column)
        {
            this.row = row;
            this.column = column;
        }

        public int Row { get { return row; } }

        public int Column { get { return column; } }

        public bool IsEmpty()
        {
            return row == EmptyIndex || column == EmptyIndex;
        }

        public bool Equals(Position other)
        {
            return row == other.row && column == other.column;
        }

        public override bool Equals(object obj)
        {
            return obj is Position && Equals((Position)obj);
        }

        public override int GetHashCode()
        {
            return (row * 397) ^ column;
        }

        public static bool operator ==(Position a, Position b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Position a, Position b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return row.ToString() + ";" + column.ToString();
        }
    }

    public class PositionCollection : List<Position>
    {
    }

    /// <summary>A rectangle of cells; Start is always the top-left and End the bottom-right corner.</summary>
    public struct Range
    {
        public static readonly Range Empty = new Range(Position.Empty, Position.Empty);

        private Position start;
        private Position end;

        public Range(int startRow, int startCol, int endRow, int endCol)
            : this(new Position(startRow, startCol), new Position(endRow, endCol))
        {
        }

        public Range(Position p1, Position p2)
        {
            start = new Position(Math.Min(p1.Row, p2.Row), Math.Min(p1.Column, p2.Column));
            end = new Position(Math.Max(p1.Row, p2.Row), Math.Max(p1.Column, p2.Column));
        }

        public Position Start { get { return start; } }

        public Position End { get { return end; } }

        public int RowsCount { get { return IsEmpty() ? 0 : end.Row - start.Row + 1; } }

        public int ColumnsCount { get { return IsEmpty() ? 0 : end.Column - start.Column + 1; } }

        public bool IsEmpty()
        {
            return start.IsEmpty() || end.IsEmpty();
        }

        public bool Contains(Position p)
        {
            return !IsEmpty() && p.Row >= start.Row && p.Row <= end.Row && p.Column >= start.Column && p.Column <= end.Column;
        }

        public bool IntersectsWith(Range r)
        {
            return !IsEmpty() && !r.IsEmpty() && r.start.Row <= end.Row && r.end.Row >= start.Row && r.start.Column <= end.Column && r.end.Column >= start.Column;
        }

        /// <summary>Every cell of the range, row by row.</summary>
        public PositionCollection GetCellsPositions()
        {
            PositionCollection list = new PositionCollection();
            if (IsEmpty())
                return list;
            for (int r = start.Row; r <= end.Row; r++)
                for (int c = start.Column; c <= end.Column; c++)
                    list.Add(new Position(r, c));
            return list;
        }

        public static bool operator ==(Range a, Range b)
        {
            return a.start == b.start && a.end == b.end;
        }

        public static bool operator !=(Range a, Range b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Range && this == (Range)obj;
        }

        public override int GetHashCode()
        {
            return start.GetHashCode() ^ (end.GetHashCode() * 31);
        }

        public override string ToString()
        {
            return start.ToString() + " - " + end.ToString();
        }
    }

    /// <summary>A set of cells kept as non-overlapping ranges.</summary>
    public class RangeRegion
    {
        private readonly List<Range> ranges = new List<Range>();

        public RangeRegion()
        {
        }

        public RangeRegion(Range range)
        {
            Add(range);
        }

        public int Count { get { return ranges.Count; } }

        public Range this[int index] { get { return ranges[index]; } }

        public bool IsEmpty()
        {
            return ranges.Count == 0;
        }

        public bool Contains(Position p)
        {
            foreach (Range r in ranges)
                if (r.Contains(p))
                    return true;
            return false;
        }

        /// <summary>Adds the cells of the range that are not already in the region.</summary>
        public void Add(Range range)
        {
            if (range.IsEmpty())
                return;
            // Take out the overlap first so that the ranges stay disjoint, then keep the new range whole.
            Remove(range);
            ranges.Add(range);
        }

        /// <summary>Removes the cells of the range, splitting the ranges it cuts.</summary>
        public void Remove(Range range)
        {
            if (range.IsEmpty())
                return;
            for (int i = ranges.Count - 1; i >= 0; i--)
            {
                Range r = ranges[i];
                if (!r.IntersectsWith(range))
                    continue;
                ranges.RemoveAt(i);
                // Rows above and below the cut, full width; then the parts left and right of it.
                if (r.Start.Row < range.Start.Row)
                    ranges.Add(new Range(r.Start.Row, r.Start.Column, range.Start.Row - 1, r.End.Column));
                if (r.End.Row > range.End.Row)
                    ranges.Add(new Range(range.End.Row + 1, r.Start.Column, r.End.Row, r.End.Column));
                int top = Math.Max(r.Start.Row, range.Start.Row);
                int bottom = Math.Min(r.End.Row, range.End.Row);
                if (r.Start.Column < range.Start.Column)
                    ranges.Add(new Range(top, r.Start.Column, bottom, range.Start.Column - 1));
                if (r.End.Column > range.End.Column)
                    ranges.Add(new Range(top, range.End.Column + 1, bottom, r.End.Column));
            }
        }

        public void Clear()
        {
            ranges.Clear();
        }

        /// <summary>The rows that have a selected cell, in ascending order.</summary>
        public int[] GetRowsIndex()
        {
            SortedSet<int> rows = new SortedSet<int>();
            foreach (Range r in ranges)
                for (int i = r.Start.Row; i <= r.End.Row; i++)
                    rows.Add(i);
            return new List<int>(rows).ToArray();
        }

        /// <summary>Every cell of the region, range by range.</summary>
        public PositionCollection GetCellsPositions()
        {
            PositionCollection list = new PositionCollection();
            foreach (Range r in ranges)
                list.AddRange(r.GetCellsPositions());
            return list;
        }
    }

    public class RangeRegionChangedEventArgs : EventArgs
    {
        public RangeRegionChangedEventArgs(RangeRegion addedRange, RangeRegion removedRange)
        {
            AddedRange = addedRange;
            RemovedRange = removedRange;
        }

        public RangeRegion AddedRange { get; private set; }

        public RangeRegion RemovedRange { get; private set; }
    }

    public delegate void RangeRegionChangedEventHandler(object sender, RangeRegionChangedEventArgs e);

    public class IndexRangeEventArgs : EventArgs
    {
        public IndexRangeEventArgs(int startIndex, int count)
        {
            StartIndex = startIndex;
            Count = count;
        }

        public int StartIndex { get; private set; }

        public int Count { get; private set; }
    }

    public delegate void IndexRangeEventHandler(object sender, IndexRangeEventArgs e);

    public enum GridSelectionMode
    {
        Cell,
        Row,
        Column
    }

    [Flags]
    public enum ClipboardMode
    {
        None = 0,
        Copy = 1
    }

    [Flags]
    public enum GridSpecialKeys
    {
        None = 0,
        Arrows = 1,
        Tab = 2,
        Enter = 4,
        Escape = 8,
        Control = 16,
        Shift = 32,
        CtrlMouseSelection = 64,
        ShiftMouseSelection = 128,
        Default = Arrows | Tab | Enter | Escape | Control | Shift | CtrlMouseSelection | ShiftMouseSelection
    }

    /// <summary>What starts an edit on its own (a direct StartEdit call always can).</summary>
    [Flags]
    public enum EditableMode
    {
        None = 0,
        DoubleClick = 1,
        F2Key = 2,
        Default = DoubleClick | F2Key
    }

    public enum CellOptimizeMode
    {
        Both,
        ForRows,
        ForColumns
    }

    [Flags]
    public enum AutoSizeMode
    {
        None = 0,
        EnableAutoSize = 1,
        EnableStretch = 2,
        Default = EnableAutoSize | EnableStretch
    }

    public enum CellPositionType
    {
        Empty,
        FixedTopLeft,
        FixedTop,
        FixedLeft,
        Scrollable
    }

    /// <summary>Compares rows by the values in the given columns, in order.</summary>
    public class MultiColumnsComparer : IComparer<object[]>
    {
        private readonly int[] columns;

        public MultiColumnsComparer(params int[] columns)
        {
            this.columns = columns ?? new int[0];
        }

        /// <summary>x and y are whole rows of cell values.</summary>
        public int Compare(object[] x, object[] y)
        {
            foreach (int c in columns)
            {
                int result = CompareValues(c < x.Length ? x[c] : null, c < y.Length ? y[c] : null);
                if (result != 0)
                    return result;
            }
            return 0;
        }

        public static int CompareValues(object a, object b)
        {
            if (a == null)
                return b == null ? 0 : -1;
            if (b == null)
                return 1;
            if (a.GetType() == b.GetType() && a is IComparable)
                return ((IComparable)a).CompareTo(b);
            return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
        }
    }
}
