/*
 * Wraps the Win32 performance counter. The constructor reads the tick frequency once and rejects
 * machines that report none, GetTime returns raw counter ticks, and Duration converts the
 * difference between two such readings into seconds.
 */
using System.Runtime.InteropServices;

namespace MercuryAudio
{
    public class HighPerformanceTimer
    {
        private long ClockTicksPerSecond;

        public HighPerformanceTimer()
        {
            // If this fails, it means that you don't have
            // the appropriate hardware or OS environment to
            // support a high-performance Win32 timer.
            if (!QueryPerformanceFrequency(out ClockTicksPerSecond))
                throw new System.ComponentModel.Win32Exception("High Performance Timer not supported on this machine.");

            // A zero frequency would make Duration divide by zero.
            if (0 == ClockTicksPerSecond)
                throw new System.ComponentModel.Win32Exception("High Performance Timer not supported on this machine.");
        }

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);

        public long GetTime()
        {
            long PerfCount;
            QueryPerformanceCounter(out PerfCount);
            return PerfCount;
        }

        public double Duration(long StartTime, long EndTime)
        {
            // Casting to double before dividing keeps the fraction, so 5,000,000 ticks at
            // 10,000,000 ticks per second gives 0.5 seconds.
            return (double)(EndTime - StartTime) / (double)ClockTicksPerSecond;
        }
    }
}
