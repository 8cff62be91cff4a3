/*
 * Packs 16-, 32- and 64-bit integers and decimals into a caller-supplied byte array at a given
 * offset, and reads them back. The insert methods write the least significant byte first by
 * masking and shifting, while the Int16, Int32 and Int64 readers use BitConverter, which follows
 * the platform byte order. Every method first checks that the array is non-null and holds enough
 * bytes from the offset, and throws IndexOutOfRangeException otherwise. The decimal pair is built
 * on the Int32 pair.
 */
using System;

namespace ZalsaNex.Utilities
{
    public static class BytewiseHelper
    {
        /// <exception cref="IndexOutOfRangeException"></exception>
        public static void InsertInt16InByteArr(byte[] bArr, Int16 value, int arrOffset)
        {
            // Two bytes are needed from the offset: an offset of 3 on a 4-byte array gives 4 < 5
            // and throws.
            if (bArr == null || bArr.Length < arrOffset + 2)
                throw new IndexOutOfRangeException("Byte array range exceeded");

            // The low byte goes first, so -2 (0xFFFE) is written as FE then FF.
            bArr[arrOffset] = (Byte)(value & 0x000000FF);
            bArr[arrOffset + 1] = (Byte)((value & 0x0000FF00) >> 8);
        }

        /// <exception cref="IndexOutOfRangeException"></exception>
        public static void InsertIntInByteArr(byte[] bArr, Int32 value, int arrOffset)
        {
            if (bArr == null || bArr.Length < arrOffset + 4)
                throw new IndexOutOfRangeException("Byte array range exceeded");

            // For 0x12345678 at offset 0 the array receives 78 56 34 12.
            bArr[arrOffset] = (Byte)(value & 0x000000FF);
            bArr[arrOffset + 1] = (Byte)((value & 0x0000FF00) >> 8);
            bArr[arrOffset + 2] = (Byte)((value & 0x00FF0000) >> 16);
            bArr[arrOffset + 3] = (Byte)((value & 0xFF000000) >> 24);
        }

        public static void InsertInt64InByteArr(byte[] bArr, Int64 value, int arrOffset)
        {
            if (bArr == null || bArr.Length < arrOffset + 8)
                throw new IndexOutOfRangeException("Byte array range exceeded");

            bArr[arrOffset] = (Byte)(value & 0x00000000000000FF);
            bArr[arrOffset + 1] = (Byte)((value & 0x000000000000FF00) >> 8);
            bArr[arrOffset + 2] = (Byte)((value & 0x0000000000FF0000) >> 16);
            bArr[arrOffset + 3] = (Byte)((value & 0x00000000FF000000) >> 24);
            bArr[arrOffset + 4] = (Byte)((value & 0x000000FF00000000) >> 32);
            bArr[arrOffset + 5] = (Byte)((value & 0x0000FF0000000000) >> 40);
            bArr[arrOffset + 6] = (Byte)((value & 0x00FF000000000000) >> 48);
            // unchecked lets the top-byte mask, a ulong constant too large for Int64, be used as a
            // negative Int64; the UInt64 cast makes the shift fill with zeros, so the result is 0
            // to 255.
            bArr[arrOffset + 7] = (Byte)((UInt64)(value & unchecked((Int64)0xFF00000000000000)) >> 56);
        }

        /// <exception cref="IndexOutOfRangeException"></exception>
        /// <exception cref="FormatException"></exception>
        public static void InsertDecimalInByteArr(byte[] bArr, Decimal value, int arrOffset)
        {
            if (bArr == null || bArr.Length < arrOffset + 16)
                throw new IndexOutOfRangeException("Byte array range exceeded");

            // GetBits yields the lo, mid and hi words of the 96-bit integer and a flags word
            // holding scale and sign. For 1.5m it gives {15, 0, 0, 0x00010000}, so sixteen bytes
            // are written and the last four are 00 00 01 00.
            Int32[] intEquivalentArr = Decimal.GetBits(value);
            if (intEquivalentArr != null && intEquivalentArr.Length == 4)
            {
                InsertIntInByteArr(bArr, intEquivalentArr[0], arrOffset);       //lo
                InsertIntInByteArr(bArr, intEquivalentArr[1], arrOffset + 4);   //mid
                InsertIntInByteArr(bArr, intEquivalentArr[2], arrOffset + 8);   //hi
                InsertIntInByteArr(bArr, intEquivalentArr[3], arrOffset + 12);   //flag
            }
            else
                throw new FormatException("Invalid decimal value");
        }

        /// <exception cref="IndexOutOfRangeException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public static Int16 GetInt16FromByteArr(byte[] bArr, int arrOffset)
        {
            if (bArr == null || bArr.Length < arrOffset + 2)
                throw new IndexOutOfRangeException("Byte array range exceeded");

            return BitConverter.ToInt16(bArr, arrOffset);
        }

        public static Int32 GetIntFromByteArr(byte[] bArr, int arrOffset)
        {
            if (bArr == null || bArr.Length < arrOffset + 4)
                throw new IndexOutOfRangeException("Byte array range exceeded");

            return BitConverter.ToInt32(bArr, arrOffset);
        }

        public static Int64 GetInt64FromByteArr(byte[] bArr, int arrOffset)
        {
            if (bArr == null || bArr.Length < arrOffset + 8)
                throw new IndexOutOfRangeException("Byte array range exceeded");

            return BitConverter.ToInt64(bArr, arrOffset);
        }

        /// <exception cref="IndexOutOfRangeException"></exception>
        public static Decimal GetDecimalFromByteArr(byte[] bArr, int arrOffset)
        {
            if (bArr == null || bArr.Length < arrOffset + 16)
                throw new IndexOutOfRangeException("Byte array range exceeded");

            //Converting each chunk of data as Int32, read in little-endian order
            Int32 intEquivalent1 = BitConverter.ToInt32(bArr, arrOffset);
            Int32 intEquivalent2 = BitConverter.ToInt32(bArr, arrOffset + 4);
            Int32 intEquivalent3 = BitConverter.ToInt32(bArr, arrOffset + 8);
            Int32 intEquivalent4 = BitConverter.ToInt32(bArr, arrOffset + 12);

#pragma warning disable IDE0028
            // The constructor takes the same four-word layout the insert method writes, and throws
            // ArgumentException if the flags word holds an invalid scale or stray bits.
            return new Decimal(new Int32[] { intEquivalent1, intEquivalent2, intEquivalent3, intEquivalent4 });
#pragma warning restore IDE0028
        }
    }
}
