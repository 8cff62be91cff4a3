using System;
using System.Windows;

namespace MercuryControl
{
    /// <summary>
    /// Start of the program: the window's constructor does all initialisation.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            App app = new App();
            app.Run(new MainWindow());
        }
    }
}
