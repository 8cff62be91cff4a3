namespace Multimedia
{
    /// <summary>
    /// Minimum and maximum timer period, in the units of the timer API that fills it.
    /// </summary>
    public struct TimerCaps
    {
        public int periodMin;
        public int periodMax;
    }

    /// <summary>
    /// Values match the numbers the timer API expects.
    /// </summary>
    public enum TimerMode : int
    {
        OneShot = 0,   // event occurs once, then timer ends
        Periodic = 1,   // event occurs periodically
    };
}
