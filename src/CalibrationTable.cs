/// <summary>
/// Holds a grid of numbers stored in device units and converts each cell to and from display units
/// through the settings object's value converter and the ratio of its current scale to its default
/// scale. ToArray and Assign both go through the indexer, so bulk copies get the same conversion as
/// single cells. With autoNotify set, Assign raises one change event per cell it writes. WriteXml
/// and ReadXml save and load the raw grid as one element with row, column and depth attributes and
/// a column-major text body.
/// </summary>
public sealed class CalibrationTable
{
	private FenleLin.ECUCom.ECUSetting setting;

	private int depth;

	/// <summary>
	/// Cells are stored in device units and indexed [row, column]; the array's lengths are what
	/// GetRows and GetColumns report.
	/// </summary>
	public double[,] values = new double[1, 1];

	/// <summary>
	/// Reallocated and zeroed, at the same dimensions as values, whenever values is reallocated in
	/// Assign or ParseValues.
	/// </summary>
	public double[,] shadow = new double[1, 1];

	public bool autoNotify = true;

	private System.Text.StringBuilder builder = new System.Text.StringBuilder();

	public CalibrationTable(FenleLin.ECUCom.ECUSetting setting)
	{
		SetSettings(setting);
	}

	public FenleLin.ECUCom.ECUSetting GetSettings()
	{
		return setting;
	}

	public void SetSettings(FenleLin.ECUCom.ECUSetting value)
	{
		setting = value;
	}

	public double this[int row, int column]
	{
		get
		{
			FenleLin.Helpers.IValueConverter valueConverter = GetSettings().ValueConverter;
			// The stored value is multiplied by GetScale before conversion; with Scale 2 and
			// DefaultScale 1, a stored 5 reaches the converter as 10. The setter divides by the
			// same ratio after conversion, so a set followed by a get returns the same value when
			// the converter does.
			double value = values[row, column] * GetScale();
			return valueConverter.ECUValueToDisplayValue(value, GetSettings().Scale);
		}
		set
		{
			values[row, column] = GetSettings().ValueConverter.DisplayValueToECUValue(value, GetSettings().Scale, false) / GetScale();
			if (autoNotify)
			{
				GetSettings().SendChangedEvent();
			}
		}
	}

	/// <summary>
	/// Returns the ratio of the current scale to the default scale, or 1.0 when no settings object
	/// is set.
	/// </summary>
	public double GetScale()
	{
		if (GetSettings() != null)
		{
			return GetSettings().Scale / GetSettings().DefaultScale;
		}
		return 1.0;
	}

	public int GetRows()
	{
		return values.GetLength(0);
	}

	public int GetColumns()
	{
		return values.GetLength(1);
	}

	public int GetDepth()
	{
		return depth;
	}

	public void SetDepth(int value)
	{
		depth = value;
	}

	public double[,] ToArray()
	{
		int num = GetRows();
		int num2 = GetColumns();
		double[,] array = new double[num, num2];
		for (int i = 0; i < num2; i++)
		{
			for (int j = 0; j < num; j++)
			{
				array[j, i] = this[j, i];
			}
		}
		return array;
	}

	public void Assign(double[,] source)
	{
		int length = source.GetLength(0);
		int length2 = source.GetLength(1);
		// Only a size mismatch reallocates, which also zeroes shadow; an assignment of the same
		// size overwrites values in place and leaves shadow as it was.
		if (length != GetRows() || length2 != GetColumns())
		{
			values = new double[length, length2];
			shadow = new double[length, length2];
		}
		for (int i = 0; i < length2; i++)
		{
			for (int j = 0; j < length; j++)
			{
				// Each write goes through the indexer setter, so source is read as display values;
				// with autoNotify on, a 3x4 source raises 12 change events.
				this[j, i] = source[j, i];
			}
		}
	}

	public static int ComputeSize(int rows, int columns)
	{
		// For example, 2 rows by 3 columns gives 1 + 12 + 4 = 17.
		return 1 + rows * columns * 2 + 4;
	}

	public int GetSize()
	{
		int size = GetRows();
		int num = GetColumns();
		int length = ComputeSize(size, num);
		return length;
	}

	public void WriteXml(System.Xml.XmlWriter writer)
	{
		writer.WriteStartElement(StringLookup.GetString(-766098679));
		writer.WriteAttributeString(StringLookup.GetString(-766098545), GetRows().ToString());
		writer.WriteAttributeString(StringLookup.GetString(-766098533), GetColumns().ToString());
		writer.WriteAttributeString(StringLookup.GetString(-766098537), GetDepth().ToString());
		writer.WriteString(FormatValues());
		writer.WriteEndElement();
	}

	public void ReadXml(System.Xml.XmlReader reader)
	{
		int num = System.Convert.ToInt32(reader.GetAttribute(StringLookup.GetString(-766098545)));
		int num2 = System.Convert.ToInt32(reader.GetAttribute(StringLookup.GetString(-766098533)));
		SetDepth(System.Convert.ToInt32(reader.GetAttribute(StringLookup.GetString(-766098537))));
		// Passes the row and column counts it read to the settings' dynamic table before the body
		// is parsed.
		GetSettings().DynamicTable.ecw().teo(num);
		GetSettings().DynamicTable.ecx().teo(num2);
		string text = reader.ReadElementString();
		// When the body is null, the previous grid is kept unchanged.
		if (text != null)
		{
			ParseValues(text, num, num2);
		}
	}

	private string FormatValues()
	{
		builder.Clear();
		int num = GetColumns();
		for (int i = 0; i < num; i++)
		{
			int num2 = GetRows();
			for (int j = 0; j < num2; j++)
			{
				// Writes the raw stored values rather than the indexer's output, so the saved text
				// is in device units whatever the current scale is.
				builder.Append(System.Convert.ToString(values[j, i], System.Globalization.CultureInfo.InvariantCulture));
				if (j != GetRows() - 1)
				{
					builder.Append(',');
				}
			}
			if (i != GetColumns() - 1)
			{
				builder.Append(StringLookup.GetString(-766035397));
			}
		}
		return builder.ToString();
	}

	private void ParseValues(string text, int rows, int columns)
	{
		string[] separator = new string[2] { StringLookup.GetString(-766035404), StringLookup.GetString(-766035397) };
		string[] array = text.Split(separator, System.StringSplitOptions.RemoveEmptyEntries);
		values = new double[rows, columns];
		shadow = new double[rows, columns];
		for (int num = 0; num < array.Length; num++)
		{
			string[] separator2 = new string[3] { StringLookup.GetString(-766034436), StringLookup.GetString(-765997539), StringLookup.GetString(-766004847) };
			string[] array2 = array[num].Split(separator2, System.StringSplitOptions.RemoveEmptyEntries);
			for (int num2 = 0; num2 < array2.Length; num2++)
			{
				// Entries beyond the declared rows or columns are dropped, and cells with no entry
				// stay zero.
				if (num2 < rows && num < columns)
				{
					values[num2, num] = double.Parse(array2[num2], System.Globalization.CultureInfo.InvariantCulture);
				}
			}
		}
	}
}
