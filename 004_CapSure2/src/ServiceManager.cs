using System;
using System.Collections.Generic;
using CapSure2.Core;
using System.ComponentModel.Composition;

namespace CapSure2
{
    /// <summary>
    /// Service Manager
    /// </summary>
    internal class ServiceManager : IServiceManager
    {
        private SortedList<string, IService> _serviceList = new SortedList<string, IService>();

        /// <summary>
        /// Filled by MEF composition. InitServices throws until composition has run.
        /// </summary>
        [ImportMany(typeof(IService))]
        private IService[] _services;

        #region IServiceManager
        /// <summary>
        /// Returns the service registered under the given name.
        /// </summary>
        /// <param name="name">Service Name</param>
        /// <returns>IService</returns>
        public IService GetService(string name)
        {
            // A null name returns null, because ContainsKey would throw on it.
            if (name != null)
            {
                if(_serviceList.ContainsKey(name))
                {
                    return _serviceList[name] as IService ;
                }
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Initializes the imported services with <paramref name="core"/> and registers them by name.
        /// </summary>
        /// <param name="core">ICore</param>
        public void InitServices(ICore core)
        {
            foreach (IService service in _services)
            {
                App.log("InitServices Start :" + service.Name + " " + DateTime.Now.ToString("hh:mm:ss.fff tt"));
                service.Init(core);
                App.log("InitServices End :" + service.Name + " " + DateTime.Now.ToString("hh:mm:ss.fff tt"));

                // Add throws on a duplicate or null name, which stops the loop so later services
                // are never initialised. A service whose Init throws is never registered.
                _serviceList.Add(service.Name, service);
            }
        }
        /// <summary>
        /// Returns null both for an unknown name and for a service that is not a T.
        /// </summary>
        public T GetServiceType<T>(string name) where T : class
        {
            return GetService(name) as T;
        }
    }
}
