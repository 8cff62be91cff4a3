using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace CapSure2.Core.Modules
{
    /// <summary>
    /// Module Manager: the modules MEF finds (IModule exports), initialised with the core and
    /// registered by name, as ServiceManager does for services.
    /// </summary>
    internal class ModuleManager : IModuleManager
    {
        private SortedList<string, IModule> _moduleList = new SortedList<string, IModule>();

        /// <summary>
        /// Filled by MEF composition.
        /// </summary>
        [ImportMany(typeof(IModule))]
        private IModule[] _modules;

        /// <summary>
        /// Returns the module registered under the given name, or null.
        /// </summary>
        public IModule GetModule(string name)
        {
            IModule module = null;
            if (name != null)
            {
                _moduleList.TryGetValue(name, out module);
            }
            return module;
        }

        /// <summary>
        /// Returns the first registered module that is a T, or null.
        /// </summary>
        public T GetImplementation<T>() where T : class
        {
            foreach (IModule module in _moduleList.Values)
            {
                if (module is T)
                {
                    return module as T;
                }
            }
            return null;
        }

        /// <summary>
        /// Initializes the imported modules with <paramref name="core"/> and registers them by name.
        /// </summary>
        public void InitModules(ICore core)
        {
            foreach (IModule module in _modules)
            {
                CapSure2.App.log("InitModules Start :" + module.Name + " " + DateTime.Now.ToString("hh:mm:ss.fff tt"));
                module.Init(core);
                CapSure2.App.log("InitModules End :" + module.Name + " " + DateTime.Now.ToString("hh:mm:ss.fff tt"));

                _moduleList.Add(module.Name, module);
            }
        }
    }
}
