using System.Windows;
using System.Windows.Threading;
using CapSure2.Core.Log;
using CapSure2.Core.SettingsPersistence;
using CapSure2.Core.UserInterface;

namespace CapSure2.Core.BaseClasses
{
	/// <summary>
	/// This class is the base class to use if you want to create an instance of a module.
	/// </summary>
    public class ModuleBase : IModule, IModuleBase
    {
		#region Constructor
		/// <summary>
		/// Init Module Base
		/// </summary>
		/// <param name="moduleName">the name of the module</param>
        public ModuleBase(string moduleName)
        {
			// save the module name
            _moduleName = moduleName;
        }
		#endregion

		#region Protected Properties
		/// <summary>
        /// Gets the Core.
        /// </summary>
        protected ICore Core { get; private set; }

        /// <summary>
        /// Gets the Service Manager.
        /// </summary>
        /// <value>The Service Manager.</value>
        protected IServiceManager ServiceManager { get; private set; }

        /// <summary>
        /// Gets the Module Manager.
        /// </summary>
        /// <value>The Module Manager.</value>
        protected IModuleManager ModuleManager { get; private set; }
        
        /// <summary>
        /// Gets the Settings.
        /// </summary>
        /// <value>The Settings Service.</value>
        protected SettingsPersistence.ISettingsPersistence Settings { get; private set; }

        /// <summary>
        /// Gets the User Interface Service.
        /// </summary>
        /// <value>The UserInterface Service.</value>
        protected UserInterface.IUserInterface UserInterface { get; private set; }

        /// <summary>
        /// Gets the Logger.
        /// </summary>
        /// <value>The Logger.</value>
        protected Log.ILogger Logger { get; private set; }

        /// <summary>
        /// Gets the MainWindow Dispatcher.
        /// </summary>
        /// <value>The MainWindow Dispatcher.</value>
        protected Dispatcher MainDispatcher { get; private set; }
	
		#endregion

		#region Public Properties
		/// <summary>
        /// Gets the Name of the Module.
        /// </summary>
        /// <value>The Name.</value>
        public string Name
        {
            // Fixed at construction; Init uses it as the logger name.
            get { return _moduleName; }
        }
		#endregion

		#region Public Functions
		/// <summary>
        /// Called when the module will be initialized.
        /// </summary>
        /// <param name="core">The Core.</param>
        public void Init(ICore core)
        {
			// save the core, and init references and add channels to the core
			// to react to some events.
            try
            {
                // Order matters: ServiceManager must be set before the logger is fetched, and the
                // logger before the later lookups that log through it.
                Core = core;
                ServiceManager = Core.ServiceManager;
                ModuleManager = Core.ModuleManager;

                // The logger is named after the module so that log entries can be told apart per
                // module.
                CapSure2.Core.Log.ILoggerManagerService loggerManager = ServiceManager.GetServiceType<CapSure2.Core.Log.ILoggerManagerService>(eStdServices.Logging);
                Logger = loggerManager.GetLogger(Name);

                // Unlike ServiceBase, a module looks these services up during Init, so they are
                // expected to be available by then.
                Settings = ServiceManager.GetServiceType<SettingsPersistence.ISettingsPersistence>(eStdServices.SettingsPersistance);
                Logger.Debug("Got Settings Service");

                UserInterface = ServiceManager.GetServiceType<UserInterface.IUserInterface>(eStdServices.UserInterface);
                Logger.Debug("Got User Interface Service");

                // This captures the dispatcher of the thread that calls Init, which is the main
                // window's dispatcher only if Init runs on the UI thread.
                MainDispatcher = Dispatcher.CurrentDispatcher;
                Logger.Debug("Got Main Dispatcher");

                // Subscribed only after every lookup above succeeded. Calling Init twice would
                // subscribe twice, and each hook would then run twice.
                Core.OnShutDown += Core_OnShutDown;
                Core.OnModulesLoaded += Core_OnModulesLoaded;
                Core.OnSaveSettings += Core_OnSaveSettings;
                
                Logger.Debug("Init()");

            }
            catch (System.Exception e)
            {
                // Logger is still null if the failure happened during the logger lookup, and then
                // nothing is logged.
                if (Logger != null)
                    Logger.Fatal("Init() Exception", e);
                throw e;
            }

            // OnInit runs outside the try, so exceptions from a derived OnInit propagate without
            // the Fatal log entry.
            OnInit();
        }

        /// <summary>
        /// The core fires this event when the core has loaded the other modules and services.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Core_OnModulesLoaded(object sender, System.EventArgs e)
        {
            // Core events are forwarded to virtual hooks, so derived modules override methods
            // instead of subscribing.
            OnModulesLoaded();
        }

        /// <summary>
        /// The core fires this event when the core is shutting down.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Core_OnShutDown(object sender, System.EventArgs e)
        {
            OnShutDown();
        }

        /// <summary>
        /// The core fires this event when he thinks it is time to save settings.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Core_OnSaveSettings(object sender, System.EventArgs e)
        {
            OnSaveSettings();
        }
		#endregion
		
		#region Protected Virtual Functions
		/// <summary>
        /// Called after Init(ICore) has been successfully called an before any other modules
        /// or there functions has been or will be called.
        /// If you want to get Services or Modules in this function they need to get loaded
        /// in the cores config file BEFORE this module in order to get available in this function directly.
        /// otherwise you need to use OnModulesLoaded() and OnServiceModulesLoaded() function
        /// to get access to other services or modules.
        /// </summary>
        protected virtual void OnInit() { }

        /// <summary>
        /// Is called when the core is shutting down.
        /// </summary>
        protected virtual void OnShutDown()
        {
            // Logger is set before these hooks are subscribed, so it is null here only when a hook
            // is called before Init.
            if (Logger != null)
                Logger.Debug("ModuleBase: OnShutDown()");
        }

        /// <summary>
        /// Is called when the modules are all loaded should be able to access other services and modules.
        /// </summary>
        protected virtual void OnModulesLoaded()
        {
            if (Logger != null)
                Logger.Debug("OnModulesLoaded()");
        }

        /// <summary>
        /// Is called when the core says its time to save the settings.
        /// </summary>
        protected virtual void OnSaveSettings()
        {
            if (Logger != null)
                Logger.Debug("OnSaveSettings()");
        }
		#endregion

		#region Private Members
		/// <summary>
        /// The Name of the module will be get on contruction.
        /// </summary>
        private string _moduleName;
        #endregion
    }
}
