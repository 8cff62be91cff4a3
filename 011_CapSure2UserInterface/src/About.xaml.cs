using System.Reflection;
using System.Windows;
using CapSure2.Core.Log;

namespace CapSure2.UserInterface
{
    /// <summary>
    /// About box of the main window (btnAbout): product name and the version of the program.
    /// </summary>
    public partial class About : Window
    {
        private ILogger _logger;

        public About(ILogger logger)
        {
            this.InitializeComponent();
            _logger = logger;

            Assembly exe = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            this.txtVersion.Text = "Version " + exe.GetName().Version;

            if (_logger != null)
            {
                _logger.Debug("About: " + this.txtVersion.Text);
            }
        }
    }
}
