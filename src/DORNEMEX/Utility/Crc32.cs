/*
 * Computes the standard reflected CRC-32 with polynomial 0xEDB88320, starting from all ones and
 * inverting the result. The constructor builds a 256-entry lookup table once, and every checksum
 * call on the instance reuses it. ComputeChecksumBytes wraps the same value in a byte array.
 */
using System;
using System.Text;

namespace DORNEMEX.Utility
{
    public class Crc32
    {
        private uint[] table;

        public uint ComputeChecksum(byte[] bytes)
        {
            uint crc = 0xffffffff;
            for (int i = 0; i < bytes.Length; ++i)
            {
                // The low byte of the running value XOR the next input byte selects the table
                // entry; the value then shifts right by one byte and folds that entry in.
                var index = (byte)(((crc) & 0xff) ^ bytes[i]);
                crc = (uint)((crc >> 8) ^ table[index]);
            }
            return ~crc;
        }

        public byte[] ComputeChecksumBytes(byte[] bytes)
        {
            // BitConverter follows the machine's byte order, so on little-endian hardware the
            // lowest byte of the checksum comes first.
            return BitConverter.GetBytes(ComputeChecksum(bytes));
        }
        
        /// <summary>
        /// Each table entry is its index after eight shift-and-XOR steps with the polynomial, which
        /// covers all 256 possible byte values.
        /// </summary>
        public Crc32()
        {
            uint poly = 0xedb88320;
            table = new uint[256];
            uint temp = 0;
            for (uint i = 0; i < table.Length; ++i)
            {
                temp = i;
                for (int j = 8; j > 0; --j)
                {
                    if ((temp & 1) == 1)
                    {
                        temp = (uint)((temp >> 1) ^ poly);
                    }
                    else
                    {
                        temp >>= 1;
                    }
                }
                table[i] = temp;
            }
        }
    }
}
