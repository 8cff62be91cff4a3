/*
 * Carries one session's chosen base item factory and its decorator factories; the constructor
 * starts an empty decorator list so callers can add to it directly.
 */
using System.Collections.Generic;
using CapSure2.Core.Session.Modules;

namespace CapSure2.SessionManager.ModuleService
{
    public class ModuleSessionSettings : IModuleSessionSettings
    {
        public ModuleSessionSettings()
        {
            this.DecoratorsFactory = new List<ISessionItemDecoratorFactory>();
        }

        public ISessionItemBaseFactory ModuleItemFactory { get; set; }

        public List<ISessionItemDecoratorFactory> DecoratorsFactory { get; set; }
    }
}
