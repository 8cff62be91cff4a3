/*
 * Settings pairing one base item factory with its list of decorator factories.
 */
using System.Collections.Generic;

namespace CapSure2.Core.Session.Modules
{
    public interface IModuleSessionSettings
    {
        ISessionItemBaseFactory ModuleItemFactory { get; set; }
        List<ISessionItemDecoratorFactory> DecoratorsFactory { get; set; }
    }
}
