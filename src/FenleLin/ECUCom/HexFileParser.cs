/*
 * Parses Intel HEX text held in a string into one contiguous byte image and records its start
 * address, its length and a CRC of the data. Each line is checked against its own checksum. Data
 * records are copied into dataBuffer at their absolute address minus the address of the first data
 * record. Type 04 records set the upper 16 bits of the address used for the records that follow.
 * The public fields are meaningful only after LoadHexFile returns true.
 */
using System;
using System.Linq;
using System.IO;

namespace FenleLin.ECUCom
{
    public class HexFileParser
    {
        /// <summary>
        /// Absolute address of the first data record; index 0 of dataBuffer corresponds to it.
        /// </summary>
        public UInt32 startAddr;
        public UInt32 dataLength;
        public UInt32 dataCRC;

        public Byte[] dataBuffer = null;

        public bool LoadHexFile(String hexDataFile)
        {
            if (hexDataFile == null)
                return false;

            StringReader reader = new StringReader(hexDataFile);

            String line = null;

            int currentBaseAddr = 0;

            // The image is limited to 1 MiB counted from startAddr, and each call replaces the
            // buffer.
            dataBuffer = new Byte[1024 * 1024]; // have a 1MB buffer

            int startAddr = 0;
            int dataEndIdx = 0;

            // Whichever data record comes first in the text fixes startAddr, even if a later
            // record has a lower address.
            bool firstDataFound = true;

            while ((line = reader.ReadLine()) != null)
            {
                // Shorter lines, and lines that do not start with a colon, are skipped without
                // error. Eleven characters is the size of a record with no data: colon, count,
                // address, type and checksum.
                if ((line.Length >= 11)) // if line is long enough to be a valid record
                {
                    // Is first character a colon? if so, the record is valid
                    if (line.Substring(0, 1).CompareTo(":") == 0)
                    {
                        // data byte count is 2 characters from 1st position
                        int count = int.Parse(line.Substring(1, 2), System.Globalization.NumberStyles.AllowHexSpecifier);

                        // data offset is 4 characters from 3rd position (big-endian format)
                        int address = int.Parse(line.Substring(3, 4), System.Globalization.NumberStyles.AllowHexSpecifier);

                        // record type is 2 characters from 7th position
                        int type = int.Parse(line.Substring(7, 2), System.Globalization.NumberStyles.AllowHexSpecifier);

                        // checksum is the last two characters
                        int chksum = int.Parse(line.Substring(line.Length - 2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);

                        #region Checksum generation
                        // The checksum is the two's complement of the byte sum of the count, both
                        // address bytes, the type and the data. Example: count 02, address 0000,
                        // type 04 and data 00 01 sum to 07, so 256 - 7 gives F9.
                        byte csVerify = 0;
                        csVerify += (byte)count;
                        csVerify += (byte)((address >> 8) & 0xFF);
                        csVerify += (byte)(address & 0xFF);
                        csVerify += (byte)(type);

                        byte[] byteArray = new byte[count];

                        for (int i = 0; i < count; i++)
                        {
                            byteArray[i] = byte.Parse(line.Substring(9 + (i * 2), 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                            csVerify += byteArray[i];
                        }

                        // When the sum is 0, the result 256 is cast back to 0.
                        csVerify = (byte)(256 - csVerify);
                        #endregion

                        // Verify checksum with one we just parsed, if don't match we have an error
                        if (chksum != csVerify)
                        {
                            return false;
                        }

                        switch (type)
                        {
                            case 0x00: // Data Record
                                if (firstDataFound)
                                {
                                    firstDataFound = false;
                                    startAddr = currentBaseAddr + address;
                                }

                                for (int i = 0; i < count; i++)
                                {
                                    dataBuffer[currentBaseAddr + address + i - startAddr] = byteArray[i];
                                }

                                // dataEndIdx tracks the highest absolute end address, so any gaps
                                // between records stay as zero bytes in the image.
                                if ((currentBaseAddr + address + count) > dataEndIdx)
                                {
                                    dataEndIdx = currentBaseAddr + address + count;
                                }
                                break;

                            case 0x01: // End of File Record
                                break;

                            case 0x04: // base address
                                // Extended linear address: data bytes 00 01 give a base of 0x10000
                                // for the records that follow.
                                currentBaseAddr = ((byteArray[0] * 256) + byteArray[1]) << 16;
                                break;

                            // A type 05 record is accepted and ignored. Any other type throws
                            // instead of returning false.
                            case 0x05:
                                break;

                            default:
                                throw new NotImplementedException("Unknown record type!");
                        }
                    }
                }
            }

            this.startAddr = (UInt32)startAddr;
            // Example: a first record at 0x10000 and a highest end at 0x10100 give a length of
            // 0x100. If there are no data records, the length is 0 and the load fails.
            this.dataLength = (UInt32)(dataEndIdx - startAddr);

            if (this.dataLength == 0)
            {
                return false;
            }

            // The CRC covers only the first dataLength bytes of the buffer.
            this.dataCRC = Crc32.Compute(dataBuffer, (int)this.dataLength);

            reader.Close();

            return true;
        }
    }
}
