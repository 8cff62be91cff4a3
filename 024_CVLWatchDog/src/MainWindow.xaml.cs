/*
 * Sets the logger's project name before the first log call, then starts the WatchDog singleton
 * when the main window is constructed.
 */
using RenviVex;
using System.Windows;

namespace CVLWatchDog
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            Logger.Instance.SetProjectName("CVLWatchDog", "");
            Logger.Instance.log(LogMsgSource.Debug, "MainWindow() - cvlWatchDog starting.");
			WatchDog.Instance.StartProcess();
		}
    }
}
