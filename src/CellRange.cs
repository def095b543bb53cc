/*
 * Holds a rectangular block of grid cells as a start and an end column and row, with value
 * equality. The four-argument constructor, SetStart and SetEnd finish with Normalize, so
 * afterwards the start never lies past the end on either axis. Equality compares all four
 * coordinates. The hash code and the == and != operators are built on that same comparison, so
 * ranges can serve as dictionary keys or be compared with ==.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// A CellRange defines Start and End positions in a Grid
/// </summary>
public sealed class CellRange : IEquatable<CellRange>
{
    /// <summary>
    /// Start and end are ordered by Normalize only where it is called; the single-coordinate
    /// setters store any value as given, so a caller using them can leave start past end.
    /// </summary>
    int startColumn;
    int startRow;
    int endColumn;
    int endRow;

    public CellRange(int startColumn, int startRow, int endColumn, int endRow)
    {
        SetStartColumn(startColumn);
        SetStartRow(startRow);
        SetEndColumn(endColumn);
        SetEndRow(endRow);
        // Normalize orders the range. For example, (5, 2, 1, 7) becomes columns 1 to 5 and rows 2
        // to 7.
        Normalize();
    }

    public CellRange()
    {
        SetStartColumn(0);
        SetStartRow(0);
        SetEndColumn(0);
        SetEndRow(0);
    }

    /// <summary>
    /// Each axis is swapped on its own, so a range reversed only in columns keeps its rows
    /// unchanged.
    /// </summary>
    public void Normalize()
    {
        if (GetStartColumn() > GetEndColumn())
        {
            Int32 tempEndColumn = GetStartColumn();
            SetStartColumn(GetEndColumn());
            SetEndColumn(tempEndColumn);
        }
        if (GetStartRow() > GetEndRow())
        {
            Int32 tempEndRow = GetStartRow();
            SetStartRow(GetEndRow());
            SetEndRow(tempEndRow);
        }
    }

    public int GetStartColumn()
    {
        return startColumn;
    }

    public void SetStartColumn(int startColumn)
    {
        this.startColumn = startColumn;
    }

    public int GetStartRow()
    {
        return startRow;
    }

    public void SetStartRow(int startRow)
    {
        this.startRow = startRow;
    }

    public int GetEndColumn()
    {
        return endColumn;
    }

    public void SetEndColumn(int endColumn)
    {
        this.endColumn = endColumn;
    }

    public int GetEndRow()
    {
        return endRow;
    }

    public void SetEndRow(int endRow)
    {
        this.endRow = endRow;
    }

    /// <summary>
    /// SourceGrid.Position is built row first and column second, the reverse of this class's
    /// column-first constructor.
    /// </summary>
    public SourceGrid.Position ToStartPosition()
    {
        Int32 row = GetStartRow();
        Int32 column = GetStartColumn();
        return new SourceGrid.Position(row, column);
    }

    /// <summary>
    /// Because Normalize runs afterwards, a start placed past the end swaps with it. For example,
    /// with end (column 3, row 3), SetStart(row 1, column 5) leaves columns 3 to 5 and rows 1 to 3.
    /// </summary>
    public void SetStart(SourceGrid.Position position)
    {
        SetStartColumn(position.Column);
        SetStartRow(position.Row);
        Normalize();
    }

    public SourceGrid.Position ToEndPosition()
    {
        Int32 row = GetEndRow();
        Int32 column = GetEndColumn();
        return new SourceGrid.Position(row, column);
    }

    public void SetEnd(SourceGrid.Position position)
    {
        SetEndColumn(position.Column);
        SetEndRow(position.Row);
        Normalize();
    }

    /// <summary>
    /// The cast yields null for a non-CellRange object, which the typed overload rejects.
    /// </summary>
    public override bool Equals(object obj)
    {
        return Equals(obj as CellRange);
    }

    public bool Equals(CellRange other)
    {
        if (other != null)
        {
            if (GetStartColumn() == other.GetStartColumn())
            {
                if (GetStartRow() == other.GetStartRow() && GetEndColumn() == other.GetEndColumn())
                {
                    return GetEndRow() == other.GetEndRow();
                }
            }
        }
        return false;
    }

    public override int GetHashCode()
    {
        // Each coordinate is added in turn and the sum multiplied by a constant. Overflow wraps
        // rather than throwing, because arithmetic is unchecked by default. Ranges that are equal
        // share all four values and therefore share a hash.
        int hashCode = 424174718;
        hashCode = (hashCode + GetStartColumn().GetHashCode()) * -1521134295;
        hashCode = (hashCode + GetStartRow().GetHashCode()) * -1521134295;
        hashCode = (hashCode + GetEndColumn().GetHashCode()) * -1521134295;
        return hashCode + GetEndRow().GetHashCode();
    }

    public override string ToString()
    {
        // The four coordinates are joined with separator text taken from StringLookup.
        return StringLookup.GetString(-766053605) + GetStartColumn() + StringLookup.GetString(-765997492) + GetStartRow()
            + StringLookup.GetString(-765997478) + GetEndColumn() + StringLookup.GetString(-765997463) + GetEndRow();
    }

    /// <summary>
    /// EqualityComparer.Default returns true when both sides are null and false when only one is.
    /// Otherwise it calls Equals(CellRange), so == never dereferences a null range.
    /// </summary>
    public static bool operator ==(CellRange sector1, CellRange sector2)
    {
        return EqualityComparer<CellRange>.Default.Equals(sector1, sector2);
    }

    public static bool operator !=(CellRange sector1, CellRange sector2)
    {
        return !(sector1 == sector2);
    }
}
