/*
 * Counts the 16-bit samples in a raw byte buffer that sit at either end of the signed 16-bit
 * range, 0x7fff or 0x8000.
 */
using System;

namespace MercuryAudio
{
    class AudioAnalyzer
    {
        static public int CheckClipping(byte[] Bytes)
        {
            int ClippingBytes = 0;
            // Integer division drops an odd trailing byte, so a 5-byte buffer is read as 2
            // samples.
            for (int i = 0; i < Bytes.Length / 2; i++)
            {
                byte[] ByteArray = new byte[2] { Bytes[2 * i], Bytes[2 * i + 1] };
                UInt16 Value = BitConverter.ToUInt16(ByteArray, 0);
                if (Value == 0x7fff || Value == 0x8000)
                    ClippingBytes++;
            }
            return ClippingBytes;
        }
    }
}
