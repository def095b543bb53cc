/*
 * Holds a width-by-height grid of 16-bit raw values and converts them through its ECUSetting. A
 * raw value times the setting's Scale gives the scaled value, which the ValueConverter turns into
 * the display value read by the Value indexer; writes run the chain backwards. LoadFromBytes and
 * SaveToBytes move the grid through a byte buffer in row-major order, two bytes per cell. Changes
 * raise the setting's changed event unless NotifyOnChange is false.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using FenleLin.ECUCom;
using FenleLin.Helpers;

public sealed class MapTable
{
	private short[,] values;

	private ushort width;

	private ushort height;

	private ECUSetting setting;

	public bool NotifyOnChange = true;

	public MapTable(ushort width, ushort height, double scale, ECUSetting setting)
	{
		values = new short[(int)width, (int)height];
		this.width = width;
		this.height = height;
		this.setting = setting;
	}

	public ECUSetting GetSetting()
	{
		return setting;
	}

	public void SetSetting(ECUSetting setting)
	{
		this.setting = setting;
	}

	public int GetRawValue(int x, int y)
	{
		return values[x, y];
	}

	public int GetWidth()
	{
		return width;
	}

	public int GetHeight()
	{
		return height;
	}

	[IndexerName("Value")]
	public double this[int x, int y]
	{
		get
		{
			IValueConverter converter = setting.ValueConverter;
			return converter.ECUValueToDisplayValue(GetScaledValue(x, y), GetSetting().Scale);
		}
		set
		{
			SetScaledValue(x, y, setting.ValueConverter.DisplayValueToECUValue(value, GetSetting().Scale, false));
		}
	}

	public double[,] GetDisplayValues(int columns, int rows)
	{
		double[,] result = new double[columns, rows];
		for (int y = 0; y < rows; y++)
		{
			for (int x = 0; x < columns; x++)
			{
				result[x, y] = this[x, y];
			}
		}
		return result;
	}

	public double GetScaledValue(int x, int y)
	{
		// Reads at or past width/height return 0.0, so GetDisplayValues may ask for more columns
		// or rows than the grid holds.
		if (x >= width || y >= height)
		{
			return 0.0;
		}
		return (double)values[x, y] * GetSetting().Scale;
	}

	public void SetScaledValue(int x, int y, double value)
	{
		// Convert.ToInt16 rounds to nearest, ties to even, and throws OverflowException outside
		// -32768..32767; e.g. 12.5 with Scale 0.5 stores 25.
		values[x, y] = Convert.ToInt16(value / GetSetting().Scale);
		if (NotifyOnChange)
		{
			setting.SendChangedEvent();
		}
	}

	public void LoadFromBytes(ref byte[] data, uint offset)
	{
		for (int y = 0; y < height; y++)
		{
			int x = 0;
			while (x < width)
			{
				// Cell (x, y) sits at offset + (y*width + x)*2; with width 16, cell (3, 2) is at
				// offset+70.
				values[x, y] = BitConverter.ToInt16(data, (int)((ulong)offset + (ulong)((y * width + x) * 2)));
				x++;
			}
		}
		if (NotifyOnChange)
		{
			setting.SendChangedEvent();
		}
	}

	public void SaveToBytes(ref byte[] data, uint offset)
	{
		for (int y = 0; y < height; y++)
		{
			int x = 0;
			while (x < width)
			{
				AppUtilities.WriteLittleEndian(values[x, y], data, (int)((ulong)offset + (ulong)((y * width + x) * 2)));
				x++;
			}
		}
	}
}
