using System.ComponentModel.Composition;
using CapSure2.Core;
using CapSure2.Core.BaseClasses;
using CapSure2.Core.VideoService.Interfaces;
using DirectShowLib;

namespace CapSure2.DShowSources
{
    /// <summary>
    /// The DirectShow sources plug-in, exported through MEF as an IService. Once the services are
    /// loaded it registers a DShowVideo for each video capture device with the video service, whose
    /// sources window then lists them; with no device it registers none.
    /// </summary>
    [Export(typeof(IService))]
    internal class DShowSourcesService : ServiceBase
    {
        public DShowSourcesService()
            : base("CapSure2.DShowSources")
        {
        }

        protected override void OnServicesLoaded()
        {
            base.OnServicesLoaded();
            IVideoService videoService = ServiceManager.GetServiceType<IVideoService>(eStdServices.VideoSources);
            if (videoService == null)
            {
                return;
            }

            foreach (DsDevice device in DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice))
            {
                Logger.Debug("Registering video source " + device.Name);
                videoService.RegisterSource(new DShowVideo(device, Logger));
            }
        }
    }
}
