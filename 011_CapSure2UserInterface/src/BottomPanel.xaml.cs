/*
 * A WPF panel with two session buttons, one to discontinue and one to end. Each click handler asks
 * the shared core for the Dicom module and the session manager service by name. It calls the
 * matching action on whichever of them is found. Core must be assigned before any click, because
 * both handlers read it without a null check.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CapSure2.Core;
using CapSure2.Core.Session.Service;
using System.ComponentModel.Composition;
using CapSure2.Core.UserInterface;
using CapSure2.Core.Dicom.Interfaces;

namespace CapSure2.UserInterface
{
    public partial class BottomPanel : UserControl, IWpfControl
    {
        /// <summary>
        /// Stays null until the Core setter runs; the setter never stores null.
        /// </summary>
        private ICore _core;

        public BottomPanel()
        {
            this.InitializeComponent();
            // The second slide button starts out in its slided state.
            SlideButton2.IsSlided = true;
        }

        public ICore Core
        {
            get { return _core; }
            set
            {
                if (value == null) throw new ArgumentNullException("ICore");
                _core = value;
            }
        }

        public UIElement Control
        {
            // Hands back this same instance as the element a host displays.
            get { return this; }
        }


        private void btnDiscontinue_Click(object sender, RoutedEventArgs e)
        {
            // The "as" cast gives null when the module is missing or lacks IDicomPatient, and the
            // Dicom step is then skipped.
            IDicomPatient dicomPatient = Core.ModuleManager.GetModule("CapSure2.Dicom") as IDicomPatient;
            if (dicomPatient != null)
            {
                dicomPatient.DiscontinueWorklist();
            }
            
            // This lookup runs whether or not the Dicom step above ran.
            ISessionManager sessionManager = _core.ServiceManager.GetService("CapSure2.SessionManager") as ISessionManager;
            if (sessionManager != null)
            {
                // Only a session started from MDLive is discontinued there; other sessions are
                // left alone.
                if (sessionManager.ActiveSession != null && sessionManager.ActiveSession.StartedFromMDLive) { sessionManager.ActiveSession.DiscontinueMDLiveSession(); }
                
            }
        }

        private void btnEndSession_Click(object sender, RoutedEventArgs e)
        {
            IDicomPatient dicomPatient = Core.ModuleManager.GetModule("CapSure2.Dicom") as IDicomPatient;
            if (dicomPatient != null)
            {
                dicomPatient.EndSession();
            }

            ISessionManager sessionManager = _core.ServiceManager.GetService("CapSure2.SessionManager") as ISessionManager;
            if (sessionManager != null)
            {
                // Ending a session sends its images to MDLive, whereas the discontinue handler
                // only discontinues.
                if (sessionManager.ActiveSession != null && sessionManager.ActiveSession.StartedFromMDLive) { sessionManager.ActiveSession.SendImagesToMDLive(); }
            }

        }
    }
}
