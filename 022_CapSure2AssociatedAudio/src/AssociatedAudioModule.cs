/*
 * Exported through MEF as an IModule; Init fetches the session manager service by name, keeps it
 * in a static field, and registers the associated-audio decorator factory with it.
 */
using System;
using System.ComponentModel.Composition;
using CapSure2.Core;
using CapSure2.Core.Session.Service;
using CapSure2.Core.Session.Modules;

namespace Capsure2.AssociatedAudio
{
    [Export(typeof(IModule))]
    public class AssociatedAudioModule : IModule
    {
        private ICore _core;
        /// <summary>
        /// Static and public, and set only once Init has run.
        /// </summary>
        public static ISessionManager SessionManager;

        public string Name
        {
            get { return "Capsure2.AssociatedAudio"; }
        }

        public void Init(ICore core)
        {
            _core = core;
            SessionManager = _core.ServiceManager.GetService("CapSure2.SessionManager") as ISessionManager;
            SessionManager.SettingsManager.RegisterItemDecoratorFactory(new AssociatedAudioDecoratorFactory(), true);
        }
        private void _core_OnModulesLoaded(object sender, EventArgs e)
        {
        }
    }
}
