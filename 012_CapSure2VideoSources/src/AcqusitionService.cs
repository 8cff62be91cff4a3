namespace CapSure2.VideoSources
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using CapSure2.Core;
    using CapSure2.Core.Acqusition;
    using CapSure2.Core.Session.Service;
    using CapSure2.Core.UserInterface;
    using CapSure2.Core.UserInterface.WorkSpace;
    using CapSure2.Core.VideoService.Interfaces;
    using DirectShowLib;

    /// <summary>
    /// The image acquisition service ("CapSure2.ImageAcqusition"): snapshots of the main workspace
    /// become items of the active session. The frame is the main source's still image when an HD
    /// snapshot is asked for (UseHiRes under the AV key, written by the session settings) and the
    /// source has a still pin; otherwise the rendered main workspace.
    /// </summary>
    [Export(typeof(IService))]
    internal class AcqusitionService : IAcqusitionService, IService
    {
        private ICore _core;

        public string Name => eStdServices.ImageAcqusition;

        public void Init(ICore core)
        {
            _core = core;
        }

        private IWorkSpace MainWorkSpace
        {
            get
            {
                var ui = _core.ServiceManager.GetService(eStdServices.UserInterface) as IUserInterface;
                return ui == null ? null : ui.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace;
            }
        }

        private IVideoSource MainSource
        {
            get
            {
                IWorkSpace ws = MainWorkSpace;
                return ws == null ? null : ws.Source;
            }
        }

        public bool HDImageCaptureRequested
        {
            get
            {
                QuickRegistry qr = new QuickRegistry();
                object useHiRes = qr.OpenKey("HKEY_CURRENT_USER", @"Software\LANLEDEX GROUP,LLC\AV", false) ? qr.GetValue("UseHiRes") : null;
                return useHiRes is int && (int)useHiRes == 1;
            }
        }

        public string VideoSourceName
        {
            get
            {
                IVideoSource source = MainSource;
                return source == null ? string.Empty : source.Name;
            }
        }

        public BitmapSource SnapFrame()
        {
            IWorkSpace ws = MainWorkSpace;
            if (ws == null)
                return null;
            IVideoSource source = ws.Source;
            if (source != null && source.HasStillPin && HDImageCaptureRequested)
            {
                source.CreateStillPinImage();
                BitmapSource still = source.GetStillImage();
                if (still != null)
                    return still;
            }
            return ws.RenderMainWorkArea();
        }

        /// <summary>
        /// The active session's image factory snaps the frame (SnapFrame) and the session names,
        /// shows and stores the item.
        /// </summary>
        public void StartSnapshot()
        {
            var sessions = _core.ServiceManager.GetService(eStdServices.SessionManager) as ISessionManager;
            if (sessions != null && sessions.ActiveSession != null)
                sessions.ActiveSession.CreateItem();
        }

        public void _captureFullBtn_Click(object sender, RoutedEventArgs e)
        {
            StartSnapshot();
        }

        /// <summary>
        /// Pauses the main source, or plays it again when it is paused.
        /// </summary>
        public void FreezeHiResImage(bool freeze)
        {
            IVideoSource source = MainSource;
            if (source == null)
                return;
            if (freeze)
                source.Pause();
            else if (source.GetMediaControlState() == FilterState.Paused)
                source.Play();
        }

        public void UnfreezeCameraOnSessionEnd()
        {
            FreezeHiResImage(false);
        }
    }
}
