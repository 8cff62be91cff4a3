using System;
using System.Windows;
using System.Diagnostics;
using System.Threading;

namespace CVLConnect
{
    /// <summary>
    /// Interaction logic for MainApp.xaml
    /// </summary>
    public partial class MainApp : Application
    {
        /// <summary>
        /// The named mutex is created already owned, so result is false when another copy holds it
        /// and this copy exits without ever opening a window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Trace.WriteLine("MAIN()");
            bool result;
            // The mutex stays owned for the whole of Run, so a second copy stays blocked until
            // this one exits.
            using (Mutex mutex = new Mutex(true, "CVLCONNECT{3dbddb6f-e413-4937-a784-5f4a8a119f0f}", out result))
            {
                if (result)
                {
                    Trace.WriteLine("MAIN() - Running application");
                    MainApp myApp = new MainApp();
                    myApp.InitializeComponent();
                    myApp.Run();
                }
                else
                {
                    Trace.WriteLine("MAIN() - Application is already running");
                }
            }
        }
    }
}
