/*
 * A MEF-exported module whose Init stores the core and subscribes an empty handler to
 * OnModulesLoaded. Init then looks up the acquisition service into a static field that PNGItem
 * constructors read, and registers PNGItemFactory with the session manager's settings manager.
 */
using System;

using CapSure2.Core;
using CapSure2.Core.Session.Modules;
using CapSure2.Core.Session.Service;

using System.Windows;
using System.ComponentModel.Composition;
using CapSure2.Core.Acqusition;

namespace CapSure2.PNGModule
{
    [Export(typeof(IModule))]
    public class PNGModule : IModule
    {
        private const string _name = "PNGModule";
        private ICore _core;
         /// <summary>
         /// Static so PNGItem can reach the service without a module reference. It stays null
         /// before Init, and also when the service is missing or does not implement
         /// IAcqusitionService, since the as-cast yields null.
         /// </summary>
         public static IAcqusitionService acqusition;
        #region IModuleBase Members

        public string Name
        {
            get { return _name; }
        }

        #endregion

        #region IModule Members

        public void Init(ICore core)
        {
            _core = core;
            _core.OnModulesLoaded += new EventHandler(_core_OnModulesLoaded);
            // The service is assigned before the factory is registered, so the first items created
            // already see it.
            acqusition = _core.ServiceManager.GetService("CapSure2.ImageAcqusition") as IAcqusitionService;
            CapSure2.Core.Session.Service.ISessionManager sm = _core.ServiceManager.GetService("CapSure2.SessionManager") as CapSure2.Core.Session.Service.ISessionManager;
            sm.SettingsManager.RegisterItemBaseFactory(new PNGItemFactory());
            
        }

        void _core_OnModulesLoaded(object sender, EventArgs e)
        {

        }

        void _core_OnServicesLoaded(object sender, EventArgs e)
        {

        }



        #endregion
    }

   
}
