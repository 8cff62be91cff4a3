/*
 * This class is exported through MEF as an IModule. Init saves the core and the acquisition
 * service in static fields, which the parameterless BMPItem constructor reads, and then registers
 * a BMPItemFactory with the session manager's settings. Items created before Init runs, or when
 * the acquisition service cannot be found, contain no snapped frame.
 */
using System;
using CapSure2.Core;
using System.ComponentModel.Composition;
using CapSure2.Core.Session.Service;

using CapSure2.Core.Acqusition;



namespace CapSure2.BMPModule
{
   [Export(typeof(IModule))]
    public class BMPModule : IModule
    {
        private const string _name = "BMPModule";
        public static ICore _core;
        /// <summary>
        /// This is shared by all items. It is null until Init runs, or if the service is missing or
        /// of another type, because of the as-cast.
        /// </summary>
        public static IAcqusitionService acqusition;
        

        #region IModule Members

        public string Name
        {
            get { return _name; }
        }

        public void Init(ICore core)
        {
            _core = core;

            acqusition = _core.ServiceManager.GetService("CapSure2.ImageAcqusition") as IAcqusitionService;
            ISessionManager _SessionManager = _core.ServiceManager.GetService("CapSure2.SessionManager") as ISessionManager;
            _SessionManager.SettingsManager.RegisterItemBaseFactory(new BMPItemFactory());
          
        }

        #endregion

        void _core_OnModulesLoaded(object sender, EventArgs e)
        {

        }

        void _core_OnServicesLoaded(object sender, EventArgs e)
        {
           
        }
    }
}
