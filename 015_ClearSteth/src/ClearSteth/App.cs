using System;
using System.Windows;

namespace ClearSteth
{
    /// <summary>
    /// Start of ClearSteth: keeps the command line ("Receiver" in it makes this side the receiver)
    /// and runs the main window.
    /// </summary>
    public class App : Application
    {
        public static string CommandLine = "";

        [STAThread]
        public static void Main(string[] args)
        {
            CommandLine = string.Join(" ", args);
            new App().Run(new MainWindow());
        }
    }
}
