using System;
using System.Windows.Threading;

namespace GM_WAVitalsManager
{
    /// <summary>
    /// Headless host of the vitals manager: it logs to the console and runs the dispatcher on
    /// which VitalsManager switches vitals devices (and SC_Functions runs its timers).
    /// </summary>
    static class Program
    {
        static void Main()
        {
            VitalsManager manager = new VitalsManager(Console.WriteLine, Dispatcher.CurrentDispatcher);
            Dispatcher.Run();
        }
    }
}
