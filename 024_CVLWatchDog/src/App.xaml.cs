using System.Windows;

namespace CVLWatchDog
{
    /// <summary>
    /// Interaction logic for App.xaml: the program opens MainWindow, whose constructor starts the
    /// watchdog.
    /// </summary>
    public partial class App : Application
    {
    }
}
