/*
 * MEF-exported module. When the core initializes it, it stores the core and subscribes an empty
 * handler to the modules-loaded event. It then looks up the session manager service by name into a
 * static field and registers a GuiItemDecoratorFactory with that manager's settings manager. That
 * static field is how each decorator later reaches the active session.
 */
using System;
using System.ComponentModel.Composition;
using CapSure2.Core;
using CapSure2.Core.Session.Service;
using CapSure2.Core.Session.Modules;
namespace CapSure2.GUIItemDecorator
{
    [Export(typeof(IModule))]
    public class GuiItemModule : IModule
    {

        private string _moduleName = "GUIItemDecorator";
        public string Name
        {
            get { return _moduleName; }
        }
       
        private ICore _core;

        public static ISessionManager SessionManager;

        public void Init(ICore core)
        {
            _core = core;
            _core.OnModulesLoaded += new EventHandler(_core_OnModulesLoaded);

            SessionManager = _core.ServiceManager.GetService("CapSure2.SessionManager") as ISessionManager;
            SessionManager.SettingsManager.RegisterItemDecoratorFactory(new GuiItemDecoratorFactory(), false);
        }


        void _core_OnModulesLoaded(object sender, EventArgs e)
        {

        }



    }
}
