/*
 * Wraps a list of short rows and gives each row's minimum and maximum, plus a length taken from
 * the first row; a null array yields an empty grid.
 */
using System.Collections.Generic;
using System.Linq;

public sealed class ShortGrid
{
	public List<short[]> Rows;

	public ShortGrid(short[][] rows)
	{
		Rows = rows != null ? new List<short[]>(rows) : new List<short[]>(0);
	}

	public IReadOnlyList<short> this[int index]
	{
		get
		{
			return new ShortColumnView(Rows, index);
		}
	}

	public int GetLength()
	{
		if (Rows.Count > 0)
		{
			return Rows[0].Count();
		}
		return Rows.Count;
	}

	public short GetScaledMin(int row, double scale)
	{
		double scaled = Rows[row].Min() * scale;
		short result = 0;
		if (result > scaled)
		{
			result = Rows[row].Min();
		}
		return result;
	}

	/// <summary>
	/// LINQ Max throws InvalidOperationException on an empty row, and row must be a valid index.
	/// </summary>
	public short GetMax(int row)
	{
		return Rows[row].Max();
	}
}
