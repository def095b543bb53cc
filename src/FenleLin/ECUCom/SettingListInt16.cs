/*
 * Holds a one-dimensional ECU setting as raw Int16 values and converts them through the parent
 * ECUSetting. Native units are the raw value times the parent's Scale. The indexer then maps
 * native units to display units through the parent's ValueConverter, so a parent must be set
 * before use. Byte arrays hold two bytes per element, in index order.
 */
using TelveFen;
using System;
using System.Collections.Generic;

namespace FenleLin.ECUCom
{
    public class SettingListInt16
    {
        private Int16[] data;
        private ECUSetting _parent;

        ushort _Size = 0;

        public ECUSetting ParentSetting
        {
            get { return _parent; }
            set { _parent = value; }
        }
        
        public SettingListInt16(ushort Size, Double Scale, ECUSetting parent)
        {
            data = new Int16[Size];

            _Size = Size;

            _parent = parent;
        }

        public int Size
        {
            get
            {
                return _Size;
            }
        }


        public Double this[int X]
        {
            get
            {
                return _parent.ValueConverter.ECUValueToDisplayValue(ValueNativeUnit(X), ParentSetting.Scale);
            }
            set
            {
                SetValueNativeUnit(X, _parent.ValueConverter.DisplayValueToECUValue(value, ParentSetting.Scale));
            }
        }

        public Double ValueNativeUnit(int X)
        {
            if (X >= Size)
                return 0;

            return (Double)(data[X]) * ParentSetting.Scale;
        }

        public void SetValueNativeUnit(int X, Double newValue)
        {
            // Convert.ToInt16 rounds to the nearest integer and throws OverflowException outside
            // the Int16 range. Example: with Scale 0.1, the value 12.34 is stored as 123 and reads
            // back as 12.3.
            data[X] = Convert.ToInt16(newValue / ParentSetting.Scale);
        }

        public int ValueIntNoScaleNativeUnit(int X)
        {
            return data[X];
        }

        public void SetValueIntNoScaleNativeUnit(int X, int val)
        {
            data[X] = (Int16)val;
        }

        public void LoadFromByteArray(ref byte[] buffer, UInt32 offset)
        {
            for (ushort i = 0; i < data.Length; i++)
            {
                // BitConverter uses the machine's byte order, and element i starts at offset + 2i.
                data[i] = BitConverter.ToInt16(buffer, (int)(offset + (i * 2)));
            }
        }

        public void SaveToByteArray(ref byte[] buffer, int offset)
        {
            for (ushort i = 0; i < data.Length; i++)
            {
                ECUStatic.ToBytes(data[i], buffer, offset + i * 2);
            }
        }

        /// <summary>
        /// length may exceed Size; the extra entries come from a native value of 0 passed through
        /// the converter.
        /// </summary>
        public List<Double> createNewList(int length)
        {
            List<Double> newList = new List<Double>();

            for (int i = 0; i < length; i++)
            {
                newList.Add(this[i]);
            }

            return newList;
        }

        public List<Double> createNewListNative(int length)
        {
            List<Double> newList = new List<Double>();

            for (int i = 0; i < length; i++)
            {
                newList.Add(ValueNativeUnit(i));
            }

            return newList;
        }

        /// <summary>
        /// Writes through the display-unit indexer, so the list must not be longer than Size.
        /// </summary>
        public void setFromList(List<Double> setList)
        {
            for (int i = 0; i < setList.Count; i++)
            {
                this[i] = setList[i];
            }
        }

        /// <summary>
        /// Only column 0 is filled; all other columns stay 0.
        /// </summary>
        public Double[,] get2DArrayCopy(int Xsize, int Ysize)
        {
            Double[,] dataCopy = new Double[Xsize, Ysize];

            for (int x = 0; x < Xsize; x++)
            {
                dataCopy[x, 0] = this[x];
            }

            return dataCopy;
        }
    }
}
