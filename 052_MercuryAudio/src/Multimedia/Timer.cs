using System;
using System.Runtime.InteropServices;

namespace Multimedia
{
    /// <summary>
    /// Periodic multimedia timer (winmm timeSetEvent). Tick is raised on the timer's own thread
    /// every Period milliseconds between Start and Stop.
    /// </summary>
    public class Timer
    {
        private delegate void TimeProc(int id, int msg, IntPtr user, int param1, int param2);

        [DllImport("winmm.dll")]
        private static extern int timeGetDevCaps(ref TimerCaps caps, int sizeOfTimerCaps);

        [DllImport("winmm.dll")]
        private static extern int timeSetEvent(int delay, int resolution, TimeProc proc, IntPtr user, int mode);

        [DllImport("winmm.dll")]
        private static extern int timeKillEvent(int id);

        private int _timerId = 0;
        private TimeProc _timeProc;     // kept so the callback is not collected while the timer runs

        public int Period { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            if (_timerId != 0)
                return;
            TimerCaps caps = new TimerCaps();
            timeGetDevCaps(ref caps, Marshal.SizeOf(caps));
            _timeProc = new TimeProc(OnTimer);
            _timerId = timeSetEvent(Period, caps.periodMin, _timeProc, IntPtr.Zero, (int)TimerMode.Periodic);
        }

        public void Stop()
        {
            if (_timerId == 0)
                return;
            timeKillEvent(_timerId);
            _timerId = 0;
        }

        private void OnTimer(int id, int msg, IntPtr user, int param1, int param2)
        {
            EventHandler tick = Tick;
            if (tick != null) tick(this, EventArgs.Empty);
        }
    }
}
