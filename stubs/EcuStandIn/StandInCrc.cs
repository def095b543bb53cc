// Stand-in for the ECU device: the checksum its frames carry, as the ECU's STM32 CRC unit
// computes it (polynomial 0x04C11DB7, start 0xFFFFFFFF, 32-bit little-endian words, no final
// xor; a short tail is zero-padded to a whole word), the same sum as the program's Crc32.
using System;

namespace EcuStandIn
{
    public static class StandInCrc
    {
        public static uint Compute(byte[] data, int offset, int length)
        {
            uint crc = 0xFFFFFFFFu;
            for (int start = 0; start < length; start += 4)
            {
                uint word = 0;
                for (int index = 0; index < 4 && start + index < length; index++)
                    word |= (uint)data[offset + start + index] << (8 * index);
                crc ^= word;
                for (int bit = 0; bit < 32; bit++)
                    crc = (crc & 0x80000000u) != 0 ? (crc << 1) ^ 0x04C11DB7u : crc << 1;
            }
            return crc;
        }

        /// <summary>Appends the CRC of data[0..length) after it, little-endian.</summary>
        public static void Append(byte[] data, int length)
        {
            Array.Copy(BitConverter.GetBytes(Compute(data, 0, length)), 0, data, length, 4);
        }
    }
}
