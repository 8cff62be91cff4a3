using System.Windows;
using System.Windows.Threading;
using CapSure2.Core.Log;
using CapSure2.Core.SettingsPersistence;
using CapSure2.Core.UserInterface;

namespace CapSure2.Core.BaseClasses
{
    /// <summary>
    /// The service base class to inherit from when creating a service.
    /// </summary>
    public class ServiceBase : IService, IModuleBase
    {
        /// <summary>
        /// Gets the Core.
        /// </summary>
        protected ICore Core { get; private set; }

        /// <summary>
        /// Gets the service manager.
        /// </summary>
        /// <value>The service manager.</value>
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
        protected ISettingsPersistence Settings { get; private set; }

        /// <summary>
        /// Gets the UserInterface Service.
        /// </summary>
        /// <value>The UserInterface Service.</value>
        protected IUserInterface UserInterface { get; private set; }

        /// <summary>
        /// Set in Init from the logging service and named after this service.
        /// </summary>
        protected Log.ILogger Logger { get; private set; }

        /// <summary>
        /// Gets the MainWindow Dispatcher.
        /// </summary>
        /// <value>The MainWindow Dispatcher.</value>
        protected Dispatcher MainDispatcher { get; private set; }

        /// <summary>
        /// The Name of the module this is passed in the constructor.
        /// </summary>
        private string _serviceName;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceName">Name Of this service</param>
        public ServiceBase(string serviceName)
        {
            // Fixed at construction; Init uses it as the logger name.
            _serviceName = serviceName;
        }

        /// <summary>
        /// Gets the Name of the Service.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return _serviceName; }
        }

        /// <summary>
        /// This method will be called when we init the service.	
        /// </summary>
        /// <param name="core"></param>
        public void Init(ICore core)
        {
            // Unlike ModuleBase, Init fetches only the logger. Settings and UserInterface stay
            // null until OnServicesLoaded runs, so OnInit must not use them.
            try
            {
                Core = core;
                ServiceManager = Core.ServiceManager;
                ModuleManager = Core.ModuleManager;
                
                // The logging service has to be resolvable during every service's Init, because it
                // is looked up here before any services-loaded event.
                ILoggerManagerService loggerManager = ServiceManager.GetServiceType<CapSure2.Core.Log.ILoggerManagerService>(eStdServices.Logging);
                Logger = loggerManager.GetLogger(Name);

                // This captures the dispatcher of the thread that calls Init, which is the main
                // window's dispatcher only if Init runs on the UI thread.
                MainDispatcher = Dispatcher.CurrentDispatcher;
                Logger.Debug("Got Main Dispatcher");

                // Services also subscribe to OnServicesLoaded, which modules do not. A second Init
                // would subscribe every hook twice.
                Core.OnShutDown += Core_OnShutDown;
                Core.OnServicesLoaded += Core_OnServicesLoaded;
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

        private void Core_OnModulesLoaded(object sender, System.EventArgs e)
        {
            OnModulesLoaded();
        }

        /// <summary>
        /// Core events are forwarded to virtual hooks, so derived services override methods instead
        /// of subscribing.
        /// </summary>
        private void Core_OnServicesLoaded(object sender, System.EventArgs e) { OnServicesLoaded();
        }

        private void Core_OnShutDown(object sender, System.EventArgs e)
        {
            if (Logger != null)
                Logger.Debug("Core_OnShutDown()");
            OnShutDown();
        }

        private void Core_OnSaveSettings(object sender, System.EventArgs e)
        {
            if (Logger != null)
                Logger.Debug("Core_OnSaveSettings()");
            OnSaveSettings();
        }

        /// <summary>
        /// Called after Init(ICore) has been successfully called an before any other serviceModules
        /// or there functions has been or will be called.
        /// If you want to get services in this function that service need to get loaded
        /// in the cores config file BEFORE this module in order to get available in this function directly.
        /// otherwise you need to use OnModulesLoaded() and OnServiceLoaded() function
        /// to get access to other services.
        /// </summary>
        protected virtual void OnInit() { }

        /// <summary>
        /// Is called when the core is shuting down.
        /// </summary>
        protected virtual void OnShutDown()
        {
            if (Logger != null)
                Logger.Debug("Core: OnShutDown()");
        }

        /// <summary>
        /// Is called when the core has loaded all serviceModules.
        /// So we should be able to access other Services now.
        /// </summary>
        protected virtual void OnServicesLoaded()
        {
            // Overrides must call base.OnServicesLoaded, or Settings and UserInterface stay null.
            try
            {
                Settings = ServiceManager.GetServiceType<SettingsPersistence.ISettingsPersistence>(eStdServices.SettingsPersistance);
                Logger.Debug("Got Settings Service");

                UserInterface = ServiceManager.GetServiceType<UserInterface.IUserInterface>(eStdServices.UserInterface);
                Logger.Debug("Got User Interface Service");
            }
            catch (System.Exception e)
            {
                if (Logger != null)
                    Logger.Fatal("OnServicesLoaded() Exception", e);
                throw e;
            }

        }

        protected virtual void OnModulesLoaded()
        {
            if (Logger != null)
                Logger.Debug("OnModulesLoaded()");
        }

        protected virtual void OnSaveSettings()
        {
            if (Logger != null)
                Logger.Debug("Core: OnSaveSettings()");
        }
    }
}
