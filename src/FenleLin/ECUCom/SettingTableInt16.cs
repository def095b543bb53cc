/*
 * Holds a two-dimensional ECU setting as raw Int16 values, scaled the same way as the list type.
 * Native units are the raw value times the parent's Scale, and the indexer maps them to display
 * units through the parent's ValueConverter. Byte arrays store the cells row by row along Y.
 * Writes and loads can notify the parent through SendChangedEvent.
 */
using TelveFen;
using System;

namespace FenleLin.ECUCom
{
    public class SettingTableInt16
    {
        private Int16[,] data;
        
        ushort _SizeX = 0;
        ushort _SizeY = 0;
        ECUSetting _parent;

        public ECUSetting ParentSetting
        {
            get { return _parent; }
            set { _parent = value; }
        }

        /// <summary>
        /// When true, every single cell write and every load calls the parent's SendChangedEvent.
        /// Set it to false around bulk edits to avoid one event per cell. Saving never notifies.
        /// </summary>
        public bool SendChangedEvents = true;

        public SettingTableInt16(ushort SizeX, ushort SizeY, Double Scale, ECUSetting parent)
        {
            data = new Int16[SizeX, SizeY];

            _SizeX = SizeX;
            _SizeY = SizeY;

            _parent = parent;
        }
        
        public int ValueIntNoScaleNativeUnit(int X, int Y)
        {
            return data[X, Y];
        }

        public int SizeX
        {
            get
            {
                return _SizeX;
            }
        }
        public int SizeY
        {
            get
            {
                return _SizeY;
            }
        }

        public Double this[int X, int Y]
        {
            get
            {
                return _parent.ValueConverter.ECUValueToDisplayValue(ValueNativeUnit(X, Y), ParentSetting.Scale);
            }
            set
            {
                SetValueNativeUnit(X, Y, _parent.ValueConverter.DisplayValueToECUValue(value, ParentSetting.Scale));
            }
        }

        public Double[,] getArrayCopy(int Xsize, int Ysize)
        {
            Double[,] dataCopy = new Double[Xsize, Ysize];

            for (int y = 0; y < Ysize; y++)
            {
                for (int x = 0; x < Xsize; x++)
                {
                    dataCopy[x, y] = this[x, y];
                }
            }

            return dataCopy;
        }

        public Double ValueNativeUnit(int X, int Y)
        {
            // Coordinates at or past the size read as 0, so getArrayCopy fills the extra cells
            // when asked for a size larger than the table.
            if (X >= _SizeX || Y >= _SizeY)
                return 0;

            return (Double)(data[X, Y]) * ParentSetting.Scale;
        }


        public void SetValueNativeUnit(int X, int Y, Double newValue)
        {
            // Rounds to the nearest Int16 and throws OverflowException when the scaled value is
            // out of range.
            data[X, Y] = Convert.ToInt16(newValue / ParentSetting.Scale);
           
            if (SendChangedEvents) _parent.SendChangedEvent();
        }

        public void LoadFromByteArray(ref byte[] buffer, UInt32 offset)
        {
            for (ushort Y = 0; Y < _SizeY; Y++)
            {
                for (ushort X = 0; X < _SizeX; X++)
                {
                    // A cell starts at (Y * SizeX + X) * 2 bytes after offset. With SizeX 16, cell
                    // (3, 2) starts 70 bytes after offset.
                    data[X, Y] = BitConverter.ToInt16(buffer, (int)(offset + ((Y * _SizeX + X) * 2)));
                }
            }

            if (SendChangedEvents) _parent.SendChangedEvent();
        }

        public void SaveToByteArray(ref byte[] buffer, UInt32 offset)
        {
            for (ushort Y = 0; Y < _SizeY; Y++)
            {
                for (ushort X = 0; X < _SizeX; X++)
                {
                    // Uses the same cell offsets as LoadFromByteArray.
                    ECUStatic.ToBytes(data[X, Y], buffer, (int)(offset + ((Y * _SizeX + X) * 2)));
                }
            }
        }
    }
}
