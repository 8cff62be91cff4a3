/*
 * Holds a pair of 32-bit integers: a flag and a data value.
 */
using System;

namespace GM_WAVitalsManager
{
    public struct Wave
    {
        public Int32 nFlag;
        public Int32 nData;
    }
}
