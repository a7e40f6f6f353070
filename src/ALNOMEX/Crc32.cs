/*
 * Computes the standard reflected CRC-32 over bytes or strings, using a 256-entry lookup table
 * that the static constructor fills once. Every overload ends in the ranged byte version.
 */
using System;
using System.Text;

namespace ALNOMEX
{
    public static class Crc32
    {
        static readonly UInt32[] table;

        /// <summary>
        /// Each entry i is the CRC of the single byte i: eight shift steps, XORing in the reflected
        /// polynomial whenever the low bit is set.
        /// </summary>
        static Crc32()
        {
            UInt32 polynomial = 0xedb88320;
            table = new UInt32[256];
            UInt32 temp = 0;
            for (UInt32 i = 0; i < table.Length; i++)
            {
                temp = i;
                for (Int32 j = 8; j > 0; j--)
                {
                    if ((temp & 1) == 1)
                    {
                        temp = (temp >> 1) ^ polynomial;
                    }
                    else
                    {
                        temp >>= 1;
                    }
                }
                table[i] = temp;
            }
        }

        public static UInt32 ComputeChecksum(byte[] bytes, int startIndex, int length)
        {
            // Starting at all ones and inverting at the end gives the usual CRC-32 value, so an
            // empty range returns 0.
            UInt32 crc = 0xffffffff;
            for (int i = startIndex; i < startIndex + length; i++)
            {
                byte val =(byte)((crc & 0xff) ^ bytes[i]);
                crc = (crc >> 8) ^ table[val];
            }
            return ~crc;
        }

        public static UInt32 ComputeChecksum(string data)
        {
            // Encoding.Unicode is UTF-16 little-endian, so "A" is hashed as the bytes 41 00 and
            // gives a different checksum than the same text in UTF-8.
            byte[] buffer = Encoding.Unicode.GetBytes(data);
            return ComputeChecksum(buffer, 0, buffer.Length);
        }

        public static byte[] ComputeChecksumBytes(string data)
        {
            return BitConverter.GetBytes(ComputeChecksum(data));
        }

        public static byte[] ComputeChecksumBytes(byte[] bytes)
        {
            return BitConverter.GetBytes(ComputeChecksum(bytes, 0, bytes.Length));
        }

    }
}
