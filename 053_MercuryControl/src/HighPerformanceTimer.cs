/*
 * Wraps the Windows performance counter. The constructor reads the counter frequency once, GetTime
 * returns raw counter ticks, and Duration converts the difference between two such readings into
 * seconds.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace MercuryControl
{
    public class HighPerformanceTimer
    {
        /// <summary>
        /// Counter frequency in ticks per second; it is set in the constructor and is nonzero in
        /// any instance that was successfully constructed.
        /// </summary>
        private long ClockTicksPerSecond = 0;

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);

        public HighPerformanceTimer()
        {
            // Construction fails with a Win32Exception if the frequency cannot be read or is zero,
            // so Duration never divides by zero.
            if (!HighPerformanceTimer.QueryPerformanceFrequency(out ClockTicksPerSecond))
            {
                throw new Win32Exception("High Performance Timer not supported on this machine.");
            }
            if (this.ClockTicksPerSecond == 0)
                throw new Win32Exception("High Performance Timer not supported on this machine.");
        }

        public long GetTime()
        {
            long time;
            bool rslt = HighPerformanceTimer.QueryPerformanceCounter(out time);
            return time;
        }

        /// <summary>
        /// Example: at 10,000,000 ticks per second, readings of 2,000,000 and 7,000,000 give 0.5
        /// seconds; a reversed pair gives a negative result.
        /// </summary>
        public double Duration(long StartTime, long EndTime)
        {
            return ((double)(EndTime - StartTime) / (double)this.ClockTicksPerSecond);
        }
    }
}
