/*
 * Registers with the host through MEF export as an IModule. Init keeps the core and subscribes to
 * its modules-loaded event. It then looks up the image acquisition service into a static field
 * that JPGItem reads, and registers a JpgItemFactory with the session manager's settings manager.
 */
using System;
using System.ComponentModel.Composition;

using CapSure2.Core;
using CapSure2.Core.Acqusition;
using CapSure2.Core.Session.Service;

namespace CapSure2.JPGModule
{
    [Export(typeof(IModule))]
    public class JPGModule : IModule, IModuleBase
    {
        private const string _name = "JPGModule";
        private ICore _core;

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public void Init(ICore core)
        {
            _core = core;
            _core.OnModulesLoaded += new EventHandler(_core_OnModulesLoaded);
            // The as cast gives null if the service is absent or of another type; new JPGItems
            // then snap nothing.
            acqusition = _core.ServiceManager.GetService("CapSure2.ImageAcqusition") as IAcqusitionService;

            JpgItemFactory jpgItemFactory = new JpgItemFactory();
            ISessionManager sessionManager = _core.ServiceManager.GetService("CapSure2.SessionManager") as ISessionManager;
            // Assumes the session manager service exists; a null here throws.
            sessionManager.SettingsManager.RegisterItemBaseFactory(jpgItemFactory);
        }

        public static IAcqusitionService acqusition;

        private void _core_OnModulesLoaded(object sender, EventArgs e)
        {
        }

        private void _core_OnServicesLoaded(object sender, EventArgs e)
        {
        }
     }
}
