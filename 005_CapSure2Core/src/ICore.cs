using System;
using System.Windows;

namespace CapSure2.Core
{
	public interface ICore
	{
		/// <summary>
		/// WPF Application.
		/// </summary>
		Application Application { get; }

		/// <summary>
		/// Service Manager.
		/// Use to request for a service.
		/// </summary>
		IServiceManager ServiceManager { get; }
		
		/// <summary>
		/// Module Manager.
		/// Use to request for a module.
		/// </summary>
		IModuleManager ModuleManager { get; }

		/// <summary>
		/// Event Triggered after all Services are loaded.
		/// </summary>
        event EventHandler OnServicesLoaded;

		/// <summary>
		/// Event Triggered after all Modules are loaded.
		/// </summary>
        event EventHandler OnModulesLoaded;

        /// <summary>
        /// Plain EventHandler events carry no data beyond sender and EventArgs.
        /// </summary>
        event EventHandler OnShutDown;
        
        /// <summary>
        /// Subscribers to this event get no payload, so each one has to know where its own settings
        /// live.
        /// </summary>
        event EventHandler OnSaveSettings;


    }
}
