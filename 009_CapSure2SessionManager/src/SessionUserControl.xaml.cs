/*
 * WPF control whose end-session and discontinue buttons look up the module registered as
 * "CapSure2.Dicom" and, if it implements IDicomPatient, call it to end the session or discontinue
 * the worklist.
 */
using System.Windows.Controls;
using System.Windows;
using CapSure2.Core.Dicom.Interfaces;

namespace CapSure2.SessionManager
{   
    public partial class SessionUserControl : UserControl
    {
        public SessionUserControl()
        { InitializeComponent();}

        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
        }

        private void btnDeleteSession_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnEndSession_Click(object sender, RoutedEventArgs e)
        {
            var dc = BaseSessionManager.Core.ModuleManager.GetModule("CapSure2.Dicom") as IDicomPatient;
            // The as-cast gives null when no module is found or it lacks IDicomPatient, so the
            // click silently does nothing.
            if(dc!= null)
            {
                dc.EndSession();
            }
            
        }

        private void btnDiscontinue_Click(object sender, RoutedEventArgs e)
        {
            // Same lookup and null guard as ending a session.
            var dc = BaseSessionManager.Core.ModuleManager.GetModule("CapSure2.Dicom") as IDicomPatient;
            if (dc != null)
            {
                dc.DiscontinueWorklist();
            }
        }

        
    }
}
