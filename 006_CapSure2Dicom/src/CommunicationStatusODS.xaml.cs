using CapSure2.Core;
using CapSure2.Core.DesktopNotification;
using CapSure2.Core.Log;
using CapSure2.Core.ODS;
using CapSure2.Core.ViewModel;
using CapSure2.Dicom.Port;
using System.Windows;
using System.Windows.Controls;
using Dicom;
using System.Threading;
using EventHelper;

namespace CapSure2.Dicom
{
    /// <summary>
    /// ODS User Control
    /// </summary>
    public partial class CommunicationStatusODS : UserControl
    {
        /// <summary>
        /// System.Threading.Timer runs its callback on a thread-pool thread, not the UI thread, so
        /// code there must go through the Dispatcher before touching tbStatuses.
        /// </summary>
        private Timer displayTimer;

        /// <summary>
        /// Constructor
        /// </summary>
        public CommunicationStatusODS()
        {
            // This loads the XAML, which creates tbStatuses and attaches
            // UserControl_IsVisibleChanged, so neither exists before this call.
            InitializeComponent();
        }

        /// <summary>
        /// Is Visible Changed event handler
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        private void UserControl_IsVisibleChanged(object sender, 
            DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Timer callback
        /// </summary>
        /// <param name="state">state</param>
        private void ExecuteTimerCallback(object state)
        {
        }
    }
}
