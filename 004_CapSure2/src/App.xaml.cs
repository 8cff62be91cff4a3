/*
 * Starts the desktop application and gates it behind a single-instance mutex, a hard kill date and
 * a license or evaluation check before loading any plugins. OnStartup sets the UI culture from a
 * settings file, cleans registry keys if asked to, then runs VerifyLicenseOrDemo, which uses the
 * shared _licHandler and may open modal reminder or activation windows. Only after the license
 * passes does it compose MEF services, then modules, from the Services and Modules folders; it
 * then fetches a logger, seeds registry values and starts the DICOM timers. OnExit raises
 * OnShutDown and reads _validationShutdown to decide whether to show the license error. Every step
 * writes through the static log method.
 */
using CapSure2.Core;
using CapSure2.Core.Dicom.Interfaces;
using CapSure2.Core.Log;
using CapSure2.Core.Modules;
using CyteBex;
using AlnoDex;
using RenviVex;
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using WPFLocalizeExtension.Engine;
using CapSure2.Core.UserInterface.Skin;

namespace CapSure2
{
    /// <summary>
    /// App Core.
    /// </summary>
    public partial class App : Application, ICore
    {
        // ------------------ Begin ------------------------
        // License Management:

        [DllImport("kernel32.dll")]
        [return : MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetDllDirectory(string lpDirectory);

        private const uint LICENSE_CHECK_INTERVAL = 60000;
        /// <summary>
        /// Day threshold for expiring license types. Within this many days, ValidateLicense forces
        /// a server check and VerifyLicenseOrDemo shows the expiration reminder instead of passing
        /// silently.
        /// </summary>
        private const int DAYS_LEFT_NOTIFICATION = 5;
        /// <summary>
        /// ValidateLicense skips the forced server check only when the last server access is fewer
        /// than this many days ago. In the offline branch, this many days or more (or an invalid
        /// date) opens NoServerConnWnd.
        /// </summary>
        private const int WARN_DAYS_SINCE_LAST_SERVER_ACCESS = 20;
        /// <summary>
        /// Offline grace period. Subtracting the days since the last server access gives
        /// daysLeftBeforeLockout. For example, 30 minus 22 leaves 8 days.
        /// </summary>
        private const int ALLOWED_DAYS_SINCE_LAST_SERVER_ACCESS = 30;

        /// <summary>
        /// Result of VerifyLicenseOrDemo. OnStartup continues only on Success and treats both other
        /// values as a license failure.
        /// </summary>
        public enum LicenseStatus
        {
            Failed = 0,
            Success = 1,
            InvalidLicHandler = 2,
        }

        /// <summary>
        /// Set in OnStartup before VerifyLicenseOrDemo runs. Both license methods check it for
        /// null. Fields such as _licenseType, _daysLeft and _expirationDate are read after
        /// ValidateLicense has called ReadXml and VerifyLicense on it.
        /// </summary>
        private CyteBex.LicenseHandler _licHandler;
        // ------------------ End ------------------------

        // ------------------ Begin ------------------------
        // Model/Dispatcher/Controller Plugin Management
        private CompositionContainer _compositionContainer = null;
        /// <summary>
        /// Created empty here. LoadServices fills it through MEF composition and then initializes
        /// it; the ServiceManager property exposes it to plugins.
        /// </summary>
        private ServiceManager _serviceManager = new ServiceManager();
        /// <summary>
        /// Filled by LoadModules through composition after the services are up; exposed through the
        /// ModuleManager property.
        /// </summary>
        private IModuleManager _moduleManager = new ModuleManager();
        // ------------------ End ------------------------

        private SplashScreen _splashScreen = null;
        /// <summary>
        /// Only _timer_Elapsed uses this timer; it pauses the timer while it writes a memory line
        /// and restarts it afterwards.
        /// </summary>
        private System.Timers.Timer _timer = null;
        /// <summary>
        /// Set to true when the license phase fails or throws. OnExit then shows the localized "no
        /// valid license" message. Other early exits leave it false, so they show no license
        /// message.
        /// </summary>
        private bool _validationShutdown = false;
        private bool _hardKillDateShutdown = false;
        /// <summary>
        /// Stays null until the logging service exists after LoadServicesAndModules, or for good if
        /// that service is missing; _timer_Elapsed checks for null before use.
        /// </summary>
        private ILogger _logger = null;
        // for SISCAPSURE-76
        private Mutex _singleInstanceMutex = null;

        /// <summary>
        /// Resolved on first call, which comes after the constructor has set the DLL search
        /// directory, so the native library is looked up in that folder too.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("BeyerConvert.dll", EntryPoint = "ForceDllLoad")]
        private static extern void ForceDllLoad();

        [System.Runtime.InteropServices.DllImport("BeyerConvert.dll", EntryPoint = "InitBeyerConvert")]
        private static extern void InitBeyerConvert();
        /// <summary>
        /// True only when the product id read in OnStartup is 1.
        /// </summary>
        private bool _iAmVista = false;
        /// <summary>
        /// Set from the command-line check in OnStartup.
        /// </summary>
        private bool _lanribex = false;
        /// <summary>
        /// App constructor.
        /// </summary>
        public App()
        {
           // Adds a fixed install folder to the native DLL search path before any P/Invoke call.
           // Native libraries such as the one behind ForceDllLoad can then load from there.
           String currentPath = "C:\\Program Files\\LANLEDEX GROUP LLC\\TotalExam HD Driver 64 bit\\Common";
            SetDllDirectory(currentPath);
        }

        /// <summary>
        /// Startup runs in a fixed order: single-instance check, logger and culture setup, hard
        /// kill date, license phase, native DLL load, plugin loading, then logger, registry and
        /// DICOM setup. Each failure path calls Shutdown and returns, so no later step runs.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            log("***OnStartup:begin at " + System.DateTime.Now.ToString("hh:mm:ss:fff tt"));
            base.OnStartup(e);
            bool createdNew;
            // The named mutex is created already owned. If another process already holds the name,
            // createdNew is false. Keeping it in a field holds the name for as long as this
            // instance runs.
            _singleInstanceMutex = new Mutex(true, @"LANLEDEX_GROUP_LLC.CapSure2.0", out createdNew);
            if (!createdNew)
            {
                // A second instance exits before any license or plugin work. _validationShutdown
                // is still false, so OnExit shows no license message.
                Shutdown();
                return;
            }

            // Configures the shared logger with a project name and a log file name pattern; the
            // logger fills in the {0} placeholder.
            RenviVex.Logger.Instance.SetProjectName("CapSure2.0", @"\C2Dicomlog{0}.txt");

            bool logOn = false;
            // Index 0 is the executable path, so cmdArgs[1] is the first user argument. "lanribex"
            // needs at least two more arguments after it. Exactly four arguments of another kind
            // set logOn, which later keeps SplashscreenDisplayed false.
            string[] cmdArgs = System.Environment.GetCommandLineArgs();

            // lanribex yes show loading splash displat logon parameter
            if (cmdArgs.Length > 3 && cmdArgs[1].ToLower() == "lanribex")
            {
                logOn = false;
                _lanribex = true;
            }
            // no need to show related to MD (link in order to close lanribex)
            else if (cmdArgs.Length == 5 && cmdArgs[1].ToLower() != "lanribex")
            {
                logOn = true;
                _lanribex = false;
            }
            else
            {
                // Any other argument count leaves both flags false, so the splash flag is still
                // set during loading.
                logOn = false;
                _lanribex = false;
            }

            // Get language saved in prefs file
            string languageString = CurrentLanguage();

            // Default without window selection

            string rawLanguageString = "en-US";

            // Lookup numerical format in supported table (capsure2.xml)
         
            for (int locc = 0; locc < WindowLanguageTemplate.SupportedLanguages.GetLength(0); locc++)
            {
                // SupportedLanguages is a two-column table. Column 1 holds the language name
                // compared with the saved setting, and column 0 holds the culture name. The first
                // match wins. With no match the culture stays en-US; for example, a saved
                // "Deutsch" missing from the table gives en-US.
                if (languageString == WindowLanguageTemplate.SupportedLanguages[locc, 1])
                {
                    rawLanguageString = WindowLanguageTemplate.SupportedLanguages[locc, 0];
                    break;
                }
            }

            // Use numeric string from table
            // Example: es-ES, zh-TW, en-US
           
            LocalizeDictionary.Instance.Culture = (System.Globalization.CultureInfo.GetCultureInfo(rawLanguageString));


            // Checked before the license phase. _validationShutdown is set to false so the user
            // sees only the expiry message and not the license error in OnExit.
            if (Utilities.Instance.CheckHardKillDate())
            {
                MessageBox.Show("This test version has expired");
                _validationShutdown = false;
                Shutdown();
                return;
            }

            // Any exception in this block, including from registry cleanup, handler creation,
            // product id or config lookup, or verification, is logged. It ends the app with the
            // license error shown in OnExit.
            try
            {
               
                // Runs before the license check so that keys removed on a cleanup start are gone
                // before anything reads them.
                InitRegKeysIfRequired();

                // ----------- Begin -----------
                // License Phase

                _licHandler = Utilities.Instance.GetLicenseHandler();

                int productId = Utilities.Instance.GetCapSureProductId();
                // An invalid product id shows its own message and exits without setting
                // _validationShutdown, so no second license message appears.
                if (productId == -1)
                {
                    MessageBox.Show(Utilities.Instance.Localize("The_Product_ID_is_invalid") + System.Environment.NewLine + Utilities.Instance.LocalizedContactMessage());
                    Shutdown();
                    return;
                }
                if (productId == 1)
                {
                    _iAmVista = true;
                }
                else
                {
                    _iAmVista = false;
                }
                Utilities.Instance.ProcessorType = "x64";
                // The license server URL is read from the serverURL entry of appSettings and
                // handed to every license window and to VerifyLicense.
                string licenseServiceUrl = CapSure2.Core.AppConfigManager.GetAttribute("appSettings", "serverURL");
                string licFilePath = Utilities.Instance.GetLicenseFilePath();
                // forceDialogPrompt is false here, so an evaluation dialog appears only when the
                // evaluation data calls for it. Failed and InvalidLicHandler both end the app with
                // the license message.
                if (VerifyLicenseOrDemo(productId, licenseServiceUrl, licFilePath, false) != LicenseStatus.Success)
                {
                    _validationShutdown = true;
                    Shutdown();
                    return;
                }
            }
            catch (Exception ex)
            {
                log(ex.Message + ex.StackTrace);
                _validationShutdown = true;
                Shutdown();
                return;
            }

       
            log("ForceDllLoad");
            try
            {
                // A failing native load is only logged; startup goes on without it.
                ForceDllLoad();
            }
            catch (Exception ex)
            {
                log(ex.Message + ex.StackTrace);
            }

           log("_splashScreen");
            if (!logOn)
            {
                Utilities.Instance.SplashscreenDisplayed = true;
            }

            // ----------- Begin -----------
            // Initialize application
            log("Calling LoadServicesAndModules " + System.DateTime.Now.ToString("hh:mm:ss:fff tt"));
            // On failure LoadServicesAndModules has already shown the error and called
            // Shutdown(1); returning here stops the rest of startup.
            if (!LoadServicesAndModules())
            {
                Shutdown();
                return;
            }
            // ----------- End -----------

            _splashScreen = null;
            Utilities.Instance.SplashscreenDisplayed = false;

            // The logging service exists only once services are loaded, so this lookup must follow
            // LoadServicesAndModules. A missing service or one of another type leaves _logger
            // null.
            ILoggerManagerService loggerManager = this.ServiceManager.GetService("CapSure2.Logging") as ILoggerManagerService;
            if (loggerManager != null)
            {
                _logger = loggerManager.GetLogger("CapSure2");
            }
            // Seeds the registry values after plugins load and on every start. Values that already
            // exist are kept.
            SetupSSO();

            // Looks up the Dicom module by name. A missing module, or one that does not implement
            // IDicomPatient, is only logged, and startup still completes.
            IDicomPatient _vsciModule = this.ModuleManager.GetModule("CapSure2.Dicom") as IDicomPatient; 
            if (_vsciModule != null)
            {
                // Disable VSci tab
                if (Utilities.Instance.IsCapSure2Vista())
                    _vsciModule.SetVisibilityByTabIndex(2, false);

                // The timers start only after the tab setup above. The local reference is cleared
                // afterwards because the module manager keeps its own.
                _vsciModule.StartDicomTimers();
                _vsciModule = null;
            }
            else
            {
                log("DicomPatient Module is not loaded");
            }
            log("***OnStartup:end at " + System.DateTime.Now.ToString("hh:mm:ss:fff tt"));
        }

        /// <summary>
        /// Returns the first word of a language name. The default is the current UI culture's
        /// display name, such as "English (United States)", which gives "English". If settings.xml
        /// exists, the first &lt;activelang line can replace it. For example,
        /// "&lt;activelang&gt;Spanish&lt;/activelang&gt;" gives "Spanish", the text between the
        /// first '&gt;' and the next '&lt;'.
        /// </summary>
        private string CurrentLanguage()
        {
            String returnLanguage = CultureInfo.CurrentUICulture.DisplayName;
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            dir = System.IO.Path.Combine(dir, @"LANLEDEX GROUP LLC\CapSure2.0");
            string LNGFile = System.IO.Path.Combine(dir, @"settings.xml");


            if (System.IO.File.Exists(LNGFile) == true)
            {
                using (System.IO.StreamReader _logFile = new System.IO.StreamReader(LNGFile))
                {
                    string currentLine = null;
                    while ((currentLine = _logFile.ReadLine()) != null)
                    {
                        // Lines of 15 characters or fewer are skipped, so a short line such as
                        // "<activelang/>" (13 characters) is never read as the setting.
                        if (currentLine.Length > 15)
                        {
                            // Trimming allows indentation, and lower-casing makes the tag match
                            // case-insensitive; the comparison itself is ordinal.
                            if (currentLine.Trim().ToLower().StartsWith("<activelang", StringComparison.Ordinal))
                            {
                                if (currentLine.Split('>')[1].Split('<')[0] != String.Empty)
                                {
                                    returnLanguage = currentLine.Split('>')[1].Split('<')[0];
                                }
                                // The scan stops at the first activelang line even when its value
                                // is empty. An empty value keeps the culture default.
                                break;
                            }
                        }
                    }
                }
            }
            // Only the first space-separated word is compared with the SupportedLanguages table,
            // so "German (Germany)" becomes "German".
            return returnLanguage.Split(' ')[0];
        }

        /// <summary>
        /// The base handler runs first, then plugins get OnShutDown, then the license message if
        /// needed. The container is disposed last so shutdown handlers still work with live
        /// exported parts.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);

            FireOnShutDown(e);

            if (_validationShutdown)
            {
                MessageBox.Show(Utilities.Instance.Localize("No_valid_license_was_available_to_run_CapSure") + System.Environment.NewLine + Utilities.Instance.LocalizedContactMessage(), @"", MessageBoxButton.OK, MessageBoxImage.Error);
            }    

            // Release exported plugin instances
            if (_compositionContainer != null)
            {
                // The container is null when the app exits before LoadServicesAndModules, such as
                // on a second instance or a license failure.
                _compositionContainer.Dispose();
            }
        }

        /// <summary>
        /// Exposes this object as the WPF application through the ICore interface handed to
        /// services and modules.
        /// </summary>
        public System.Windows.Application Application
        {
            get { return this; }
        }

        /// <summary>
        /// Plugins reach other services through this manager. It holds parts only after
        /// LoadServices has composed them.
        /// </summary>
        public IServiceManager ServiceManager
        {
            get { return _serviceManager; }
        }

        public IModuleManager ModuleManager
        {
            get { return _moduleManager; }
        }

        /// <summary>
        /// Raised once, after services are composed and initialized but before modules are
        /// composed. Only handlers attached by then receive it.
        /// </summary>
        public event EventHandler OnServicesLoaded;

        /// <summary>
        /// Raised once, after modules have been composed and initialized.
        /// </summary>
        public event EventHandler OnModulesLoaded;

        /// <summary>
        /// Raised from OnExit before the composition container is disposed.
        /// </summary>
        public event EventHandler OnShutDown;

        public event EventHandler OnSaveSettings;

        /// <summary>
        /// Handler exceptions are caught and logged so that exit continues. Once one handler
        /// throws, the handlers after it in the invocation list are not called.
        /// </summary>
        private void FireOnShutDown(EventArgs args)
        {
            try
            {
                log("App.xaml: Firing shutdown. " + System.DateTime.Now.ToString("hh:mm:ss.fff tt"));
                if (OnShutDown != null)
                    OnShutDown(this, args);
            }
            catch (Exception ex)
            {
                log(ex.Message);
            }
        }

        /// <summary>
        /// Called with null args from LoadServices. The null check skips the call when no handler
        /// is attached.
        /// </summary>
        private void FireOnServicesLoaded(EventArgs args)
        {
            if (OnServicesLoaded != null)
                OnServicesLoaded(this, args);
        }

        private void FireOnModulesLoaded(EventArgs args)
        {
            if (OnModulesLoaded != null)
                OnModulesLoaded(this, args);
        }

        private void FireOnSaveSettings(EventArgs args)
        {
        }
        /// <summary>
        /// Builds the catalogs, then composes and initializes services before modules. Modules are
        /// given the same ICore and may look up services during their own initialization. Any
        /// exception shows its full text, ends the app with exit code 1 and returns false.
        /// </summary>
        private bool LoadServicesAndModules()
        {
            log("LoadServicesAndModules " + System.DateTime.Now.ToString("hh:mm:ss.fff tt"));
            InitCompositionContainer();
            log("Composition Container Initialized " + System.DateTime.Now.ToString("hh:mm:ss.fff tt"));
            try
            {
                LoadServices();
                LoadModules();
            }
            catch (CompositionException ex)
            {
                MessageBox.Show(ex.ToString());
                Shutdown(1);
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                Shutdown(1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The container wraps an AggregateCatalog, so catalogs added after it is created are still
        /// visible to it. Parts come from the running assembly and from the Services and Modules
        /// folders, both relative to the current directory.
        /// </summary>
        private void InitCompositionContainer()
        {
            AggregateCatalog catalog = new AggregateCatalog();
            _compositionContainer = new CompositionContainer(catalog);

            catalog.Catalogs.Add(new AssemblyCatalog(Assembly.GetExecutingAssembly()));
            // Add plugins (Services + Modules) to the catalog
            try
            {
                 // If adding the Services catalog throws, the Modules catalog is not added.
                 // Exceptions other than ReflectionTypeLoadException are dropped without a
                 // message.
                 catalog.Catalogs.Add(new DirectoryCatalog("./Services/"));
                 catalog.Catalogs.Add(new DirectoryCatalog("./Modules/"));
            }
            catch (Exception ex)
            {
                if (ex is ReflectionTypeLoadException)
                {
                    ReflectionTypeLoadException rftlex = ex as ReflectionTypeLoadException;
                    Exception[] loaderExceptions = rftlex.LoaderExceptions;
                    MessageBox.Show(ex.Message);
                    try
                    {
                        // Shows only the first loader exception; the empty catch keeps a missing
                        // or empty array from ending startup here.
                        MessageBox.Show(rftlex.LoaderExceptions[0].Message);
                    }
                    catch
                    {

                    }

                }
            }

        }

        private void LoadModules()
        {
            log("LoadModules Start : " + System.DateTime.Now.ToString("hh:mm:ss:fff tt"));
            // Fills the module manager's imports from the catalog. InitModules then receives this
            // object as ICore, and the event follows only after initialization.
            _compositionContainer.ComposeParts(_moduleManager);
            _moduleManager.InitModules(this);

            FireOnModulesLoaded(null);
            log("LoadModules End : " + System.DateTime.Now.ToString("hh:mm:ss:fff tt"));
        }

        /// <summary>
        /// Composition errors for services are caught here and go no further. InitServices still
        /// runs, and an exception from it reaches LoadServicesAndModules.
        /// </summary>
        private void LoadServices()
        {
            log("LoadServices Start : " + System.DateTime.Now.ToString("hh:mm:ss:fff tt"));
            try
            {
                _compositionContainer.ComposeParts(_serviceManager);
            }
            catch(Exception e)
            {
                e.ToString();
            }
            _serviceManager.InitServices(this);

            FireOnServicesLoaded(null);
            
            log("LoadServices End : " + System.DateTime.Now.ToString("hh:mm:ss:fff tt"));
        }

        /// <summary>
        /// A cleanup.stf file in the current directory triggers deletion of four keys under
        /// HKEY_CURRENT_USER. The file is then deleted so the cleanup runs once. If deleting the
        /// file fails, the failure is logged and the cleanup repeats on the next start.
        /// </summary>
        private void InitRegKeysIfRequired()
        {
            QuickRegistry quickRegistry = new QuickRegistry();
            if (File.Exists(Directory.GetCurrentDirectory() + @"\cleanup.stf"))
            {
                log("Cleaning Registry File");

                // Delete the old keys to make sure the Registry is clean
                quickRegistry.DeleteRootKey("HKEY_CURRENT_USER", @"SOFTWARE\Microsoft\Policies_Procedures\1.0\Encounter", true);
                quickRegistry.DeleteRootKey("HKEY_CURRENT_USER", @"SOFTWARE\Microsoft\Policies_Procedures\1.0\Requests", true);
                quickRegistry.DeleteRootKey("HKEY_CURRENT_USER", @"SOFTWARE\LANLEDEX GROUP,LLC\Sessions", true);
                quickRegistry.DeleteRootKey("HKEY_CURRENT_USER", @"SOFTWARE\LANLEDEX GROUP,LLC\VitalSignsConfig", true);

                log("Deleting Install File");
                try
                {
                    File.Delete(Directory.GetCurrentDirectory() + @"\cleanup.stf");
                }
                catch (Exception ex)
                {
                    log("Could not delete Install file because\n" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Builds two random hex strings from two new GUIDs, 64 hex characters once the hyphens are
        /// removed. It then makes sure the registry key exists and stores the strings as Dval1 and
        /// Dval2 only where no value is stored yet. Values from an earlier run are kept.
        /// </summary>
        private void SetupSSO()
        {

            Guid dvInfo = Guid.NewGuid();
            string allString = dvInfo.ToString() + Guid.NewGuid().ToString();
            allString = allString.Replace("-", "");

            //dVal1 is 16 characters or 8 bytes
            string dVal1 = allString.Substring(40, 4) + allString.Substring(52, 4) + allString.Substring(8, 4) + allString.Substring(16, 4);

            //dVal2 is 32 characters or 16 bytes
            char[] secondPortion = allString.Substring(24, 16).ToCharArray();

            //The reverse here along with concat is just to make it extra disorganized
            Array.Reverse(secondPortion);

            // 8 characters from offset 56, the 16 reversed characters from offset 24, and 8
            // characters from offset 0 give 32 hex characters.
            string dVal2 = allString.Substring(56, 8) + (new string(secondPortion)) + allString.Substring(0, 8);


            //Set everything up in the registry
            this.SetupRegistry();

            //Save the Registry keys we need to the static strings
            QuickRegistry quickRegistry = new QuickRegistry();
            string tempValue1 = string.Empty;
            string tempValue2 = string.Empty;
            // Values are written only when the key opened and the registry helper reports no
            // error.
            if (quickRegistry.OpenKey("HKEY_CURRENT_USER", @"SOFTWARE\Microsoft\Policies_Procedures\1.0\Encounter", true) && (!quickRegistry.Error))
            {
                try
                {
                    tempValue1 = (string)quickRegistry.GetValue("Dval1");
                    // SetupRegistry has just seeded empty strings, so on a first run this empty
                    // check is what triggers the write. A non-string value makes the cast throw,
                    // and the catch writes the new value.
                    if ((tempValue1 == null) || (tempValue1 == string.Empty))
                    {
                        quickRegistry.SetValue("Dval1", dVal1);
                    }
                }
                catch
                {
                    quickRegistry.SetValue("Dval1", dVal1);
                }

                try
                {
                    tempValue2 = (string)quickRegistry.GetValue("Dval2");
                    if ((tempValue2 == null) || (tempValue2 == string.Empty))
                    {
                        quickRegistry.SetValue("Dval2", dVal2);
                    }
                }
                catch
                {
                    quickRegistry.SetValue("Dval2", dVal2);
                }
            }
        }

        private void SetupRegistry()
        {
            QuickRegistry quickRegistry = new QuickRegistry();
            object readOut = null;
            if (quickRegistry.CreateKey("HKEY_CURRENT_USER", @"SOFTWARE\Microsoft\Policies_Procedures\1.0\Encounter"))
            {
                if (!quickRegistry.Error)
                {
                    try
                    {
                        readOut = (string)quickRegistry.GetValue("Dval1");
                        if (readOut == null)
                        {
                            quickRegistry.SetValue("Dval1", "");
                        }
                    }
                    catch
                    {
                        quickRegistry.SetValue("Dval1", "");
                    }
                    try
                    {
                        readOut = (string)quickRegistry.GetValue("Dval2");
                        if (readOut == null)
                        {
                            quickRegistry.SetValue("Dval2", "");
                        }
                    }
                    catch
                    {
                        quickRegistry.SetValue("Dval2", "");
                    }
                    try
                    {
                        readOut = (string)quickRegistry.GetValue("Dval3");
                        if (readOut == null)
                        {
                            quickRegistry.SetValue("Dval3", "");
                        }
                    }
                    catch
                    {
                        quickRegistry.SetValue("Dval3", "");
                    }
                    try
                    {
                        // Unboxing a missing value into int throws, so for a new key the catch is
                        // what writes 0.
                        readOut = (int)quickRegistry.GetValue("Counter");
                        if (readOut == null)
                        {
                            quickRegistry.SetValue("Counter", 0);
                        }
                    }
                    catch
                    {
                        quickRegistry.SetValue("Counter", 0);
                    }

                }

                // Logged whenever the key was created or opened, even when the registry helper
                // reported an error and nothing was seeded.
                log("SetupRegistry: Registry keys for encryption have been created.");

                //Vista has ACLs that causes these registry settings to not be able to be used
                if (!Utilities.Instance.IsCapSure2Vista())
                {
                    if (quickRegistry.CreateKey("HKEY_CURRENT_USER", @"SOFTWARE\Microsoft\Policies_Procedures\1.0\Requests") && !quickRegistry.Error)
                    {
                        try
                        {
                            readOut = (string)quickRegistry.GetValue("URL");
                            if (readOut == null)
                            {
                                quickRegistry.SetValue("URL", "");
                            }
                        }
                        catch
                        {
                            quickRegistry.SetValue("URL", "");
                        }
                        try
                        {
                            readOut = (string)quickRegistry.GetValue("JSON");
                            if (readOut == null)
                            {
                                quickRegistry.SetValue("JSON", "");
                            }
                        }
                        catch
                        {
                            quickRegistry.SetValue("JSON", "");
                        }

                        try
                        {
                            // As with Counter, a missing value throws during the int unboxing, and
                            // the catch writes 0.
                            readOut = (int)quickRegistry.GetValue("Done");
                            if (readOut == null)
                            {
                                quickRegistry.SetValue("Done", 0);
                            }
                        }
                        catch
                        {
                            quickRegistry.SetValue("Done", 0);
                        }
                        try
                        {
                            readOut = (int)quickRegistry.GetValue("VerifyDone");
                            if (readOut == null)
                            {
                                quickRegistry.SetValue("VerifyDone", 0);
                            }
                        }
                        catch
                        {
                            quickRegistry.SetValue("VerifyDone", 0);
                        }
                    }
                    log("SetupRegistry: Registry keys for web services have been created.");
                }
            }
        }

        /// <summary>
        /// Pauses the timer while it logs and re-enables it afterwards. It logs the peak working
        /// set in kilobytes; for example, 524288000 bytes gives "512000kb". It logs only when a
        /// logger was obtained at startup.
        /// </summary>
        private void _timer_Elapsed(object source, ElapsedEventArgs e)
        {
            _timer.Enabled = false;

            if (_logger != null)
            {
                Process proc = Process.GetCurrentProcess();
                StringBuilder sb = new StringBuilder("Validated: app memory=");
                sb.Append(proc.PeakWorkingSet64 / 1024);
                sb.Append("kb");
                _logger.Info(sb.ToString());
            }
            _timer.Enabled = true;
        }

        // ------------------ Begin ------------------------
        // License Management

        private string GetProductRegistryValueName(int productId)
        {
            // Builds the registry value name for the evaluation data; for example, product id 2
            // gives "Dval2".
            string regValueName = @"Dval" + productId.ToString();
            return regValueName;
        }

        /// <summary>
        /// Reads the license file and decides whether the license server must be contacted. It then
        /// calls VerifyLicense and shows a message for invalid, deactivated or expired results. A
        /// null handler, an unreadable file or an exception returns Failed after a message box.
        /// </summary>
        private CyteBex.VerifyLicenseResult ValidateLicense(string licFilePath, int productId, string licenseServiceUrl)
        {
            CyteBex.VerifyLicenseResult verifyLicResult = CyteBex.VerifyLicenseResult.Failed;

            log("ValidateLicense: entered");

            try
            {
                if (_licHandler != null)
                {
                    if (_licHandler.ReadXml(licFilePath))
                    {
                        CyteBex.LastLicServiceAccessHandler serverAccessHandler = new CyteBex.LastLicServiceAccessHandler();
                        CyteBex.LastLicServiceAccessResult accessResult = serverAccessHandler.GetDaysSinceLastAccess(_licHandler.GetLasLicServiceAccessRegistryValueName(productId));
                        int daysSinceLastAccess = accessResult._daysSinceLastAccess;
                        int daysTillLicExpires = GetDaysUntilExpiration(_licHandler._expirationDate);
                        bool forceLicServiceAccess = true;
                        // Server access is skipped only for an active, polling, typed license last
                        // checked fewer than 20 days ago. Expiring types also need more than 5
                        // days left. Example: ExpiryDate with 12 days since access and 6 days left
                        // is not forced; with 5 days left it is forced.
                        if (_licHandler._isActive && _licHandler._pollServer && (_licHandler._licenseType != CyteBex.LicenseType.None) && (daysSinceLastAccess < WARN_DAYS_SINCE_LAST_SERVER_ACCESS))
                        {
                            if ((_licHandler._licenseType == CyteBex.LicenseType.ExpiryDate) ||
                                (_licHandler._licenseType == CyteBex.LicenseType.OneTimeUse))
                            {
                                if (daysTillLicExpires > DAYS_LEFT_NOTIFICATION)
                                {
                                    forceLicServiceAccess = false;
                                }
                            }
                            else
                            {
                                forceLicServiceAccess = false;
                            }
                        }
                        verifyLicResult = _licHandler.VerifyLicense(productId, licenseServiceUrl, licFilePath, forceLicServiceAccess);
                        // These messages come before VerifyLicenseOrDemo acts on the same result,
                        // so the user sees this message before any activation window opens.
                        if ((verifyLicResult == CyteBex.VerifyLicenseResult.Invalid) ||
                            (verifyLicResult == CyteBex.VerifyLicenseResult.CorruptFile) ||
                            (verifyLicResult == CyteBex.VerifyLicenseResult.BadRsaKeys))
                        {
                            MessageBox.Show(Utilities.Instance.Localize("License_is_not_valid") + System.Environment.NewLine + Utilities.Instance.LocalizedContactMessage());
                        }
                        else if (verifyLicResult == CyteBex.VerifyLicenseResult.Deactivated)
                        {
                            MessageBox.Show(Utilities.Instance.Localize("License_is_not_active") + System.Environment.NewLine + Utilities.Instance.LocalizedContactMessage());
                        }
                        else if (verifyLicResult == CyteBex.VerifyLicenseResult.Expired)
                        {
                            MessageBox.Show(Utilities.Instance.Localize("License_has_expired") + System.Environment.NewLine + Utilities.Instance.LocalizedContactMessage());
                        }
                        log("ValidateLicense: VerifyLicense() returned: " + verifyLicResult.ToString());
                    }
                    else
                    {
                        MessageBox.Show(Utilities.Instance.Localize("Unable_to_read_license_file") + licFilePath + System.Environment.NewLine + Utilities.Instance.LocalizedContactMessage());
                        log("ValidateLicense: Unable to read license file: " + licFilePath);
                    }
                }
                else
                {
                    MessageBox.Show(Utilities.Instance.Localize("Invalid_LicenseHandler_object") + System.Environment.NewLine + Utilities.Instance.LocalizedContactMessage());
                    log("ValidateLicense: Invalid LicenseHandler object");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Exception in ValidateLicense(): " + e.Message + System.Environment.NewLine + Utilities.Instance.LocalizedContactMessage());
                log("ValidateLicense: exception: " + e.Message);
            }

            log("ValidateLicense: leaving");
            return verifyLicResult;
        }

        /// <summary>
        /// TimeSpan.Days drops the fractional part toward zero. Expiry 5 days and 23 hours ahead
        /// gives 5. Expiry 12 hours ago gives 0, not -1.
        /// </summary>
        private int GetDaysUntilExpiration(DateTime? dtExpiration)
        {
            int daysUntilExpiration = 0;
            DateTime dtToday = DateTime.Now;
            daysUntilExpiration = (dtExpiration.Value - dtToday).Days;
            return daysUntilExpiration;
        }


        /// <summary>
        /// Returns Success when a license file verifies, or when an offline or expiring license is
        /// still in its grace period, possibly after a reminder window grants access. Otherwise it
        /// falls back to the evaluation and activation prompt. That prompt also runs when no
        /// license file exists. A null handler gives InvalidLicHandler, and an exception gives
        /// Failed.
        /// </summary>
        private LicenseStatus VerifyLicenseOrDemo(int productId, string licenseServiceUrl, string licFilePath, bool forceDialogPrompt)
        {
            LicenseStatus licStatus = LicenseStatus.Failed;
            log("VerifyLicenseOrDemo: entered");
            try
            {
                if (_licHandler != null)
                {
                    bool forceActivationPrompt = false;
                    if (_licHandler.LicenseFileExists(licFilePath))
                    {
                        log("VerifyLicenseOrDemo: License file exists");
                        CyteBex.VerifyLicenseResult verifyLicResult = ValidateLicense(licFilePath, productId, licenseServiceUrl);
                        log("VerifyLicenseOrDemo: ValidateLicense() returned: " + verifyLicResult.ToString());

                        log("VerifyLicenseOrDemo: LicenseType: " + _licHandler._licenseType.ToString());
                        switch (verifyLicResult)
                        {
                            case CyteBex.VerifyLicenseResult.Success:
                                if ((_licHandler._licenseType == CyteBex.LicenseType.ExpiryDate) ||
                                    (_licHandler._licenseType == CyteBex.LicenseType.OneTimeUse))
                                {
                                    // At 5 days left or fewer, the reminder window decides, and
                                    // start-up continues only if it reports GrantAccess. Example:
                                    // _daysLeft 5 shows it, 6 does not.
                                    if (_licHandler._daysLeft <= DAYS_LEFT_NOTIFICATION)
                                    {
                                        log("VerifyLicenseOrDemo: showing ExpirationReminderWnd, days left: " + _licHandler._daysLeft.ToString());
                                        AlnoDex.ExpirationReminderWnd wndExpirationReminder = new AlnoDex.ExpirationReminderWnd(_licHandler._daysLeft, _licHandler, licFilePath, productId, "", licenseServiceUrl);
                                        wndExpirationReminder.ShowDialog();

                                        if (wndExpirationReminder.GetExpirationReminderStatus() == AlnoDex.ExpirationReminderStatus.GrantAccess)
                                        {
                                            licStatus = LicenseStatus.Success;
                                        }
                                    }
                                    else
                                    {
                                        licStatus = LicenseStatus.Success;
                                    }
                                }
                                else
                                {
                                    licStatus = LicenseStatus.Success;
                                }
                                break;

                            // ValidateLicense has already shown "not valid" for these results; the
                            // user is then sent to the activation prompt.
                            case CyteBex.VerifyLicenseResult.BadRsaKeys:
                            case CyteBex.VerifyLicenseResult.CorruptFile:
                            case CyteBex.VerifyLicenseResult.Invalid:
                                forceActivationPrompt = true;
                                break;

                            // Offline case. An inactive license goes to activation. An active
                            // license with polling off changes nothing here, so licStatus stays
                            // Failed and no prompt follows.
                            case CyteBex.VerifyLicenseResult.UnableToConnectToLicServer:
                                if (!_licHandler._isActive)
                                {
                                    MessageBox.Show(Utilities.Instance.Localize("License_is_not_active") + System.Environment.NewLine + Utilities.Instance.LocalizedContactMessage());
                                    forceActivationPrompt = true;
                                    log("VerifyLicenseOrDemo: License is not active.");
                                }
                                else
                                {
                                    if (_licHandler._pollServer) // if polling disabled, no wnd to display
                                    {
                                        if (_licHandler._licenseType == CyteBex.LicenseType.None)
                                        {
                                            forceActivationPrompt = true;
                                        }
                                        else
                                        {
                                            CyteBex.LastLicServiceAccessHandler serverAccessHandler = new CyteBex.LastLicServiceAccessHandler();
                                            CyteBex.LastLicServiceAccessResult accessResult = serverAccessHandler.GetDaysSinceLastAccess(_licHandler.GetLasLicServiceAccessRegistryValueName(productId));
                                            int daysSinceLastAccess = accessResult._daysSinceLastAccess;

                                            int daysLeftBeforeLockout = 0;
                                            // daysLeftBeforeLockout stays 0 when the stored date
                                            // is invalid or the day count is negative. Otherwise,
                                            // 22 days since access gives 30 minus 22 = 8.
                                            if ((!accessResult._invalidDT) && (daysSinceLastAccess >= 0))
                                            {
                                                daysLeftBeforeLockout = ALLOWED_DAYS_SINCE_LAST_SERVER_ACCESS - daysSinceLastAccess;
                                            }
                                            log("VerifyLicenseOrDemo: UnableToConnectToLicServer, daysSinceLastAccess: " + daysSinceLastAccess.ToString());
                                            log("VerifyLicenseOrDemo: UnableToConnectToLicServer, daysLeftBeforeLockout: " + daysLeftBeforeLockout.ToString());

                                            
                                            // A non-expiring license passes quietly while the last
                                            // access is under 20 days old. Otherwise the
                                            // NoServerConnWnd decides.
                                            if (_licHandler._licenseType == CyteBex.LicenseType.NoExpiration)
                                            {
                                                if ((accessResult._invalidDT) ||
                                                    ((!accessResult._invalidDT) && (daysSinceLastAccess >= WARN_DAYS_SINCE_LAST_SERVER_ACCESS)))
                                                {
                                                    log("VerifyLicenseOrDemo: Launching NoServerConnWnd for LicenseType.NoExpiration");
                                                    AlnoDex.NoServerConnWnd wndNoServerConn = new AlnoDex.NoServerConnWnd(daysLeftBeforeLockout, _licHandler, licFilePath, productId, "", licenseServiceUrl);
                                                    wndNoServerConn.ShowDialog();

                                                    if (wndNoServerConn.GetNoServerConnStatus() == AlnoDex.NoServerConnStatus.GrantAccess)
                                                    {
                                                        licStatus = LicenseStatus.Success;
                                                    }
                                                }
                                                else
                                                {
                                                    licStatus = LicenseStatus.Success;
                                                }
                                            }
                                            else
                                            {
                                                int daysUntilLicExpiration = GetDaysUntilExpiration(_licHandler._expirationDate);
                                                log("VerifyLicenseOrDemo: UnableToConnectToLicServer, daysUntilLicExpiration: " + daysUntilLicExpiration.ToString());

                                                // Whichever limit comes first decides the window.
                                                // Example: 4 days to expiry and 8 before lockout
                                                // takes this branch, and 4 ≤ 5 opens the expiration
                                                // reminder. 12 days to expiry takes the else branch,
                                                // and with 22 days since access it opens
                                                // NoServerConnWnd with 8.
                                                if (daysUntilLicExpiration <= daysLeftBeforeLockout)
                                                {
                                                    if (daysUntilLicExpiration <= DAYS_LEFT_NOTIFICATION)     // check for 5 days remaining
                                                    {
                                                        log("VerifyLicenseOrDemo: Launching ExpirationReminderWnd");

                                                        AlnoDex.ExpirationReminderWnd wndExpirationReminder = new AlnoDex.ExpirationReminderWnd(daysUntilLicExpiration, _licHandler, licFilePath, productId, "", licenseServiceUrl);
                                                        wndExpirationReminder.ShowDialog();

                                                        if (wndExpirationReminder.GetExpirationReminderStatus() == AlnoDex.ExpirationReminderStatus.GrantAccess)
                                                        {
                                                            licStatus = LicenseStatus.Success;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        licStatus = LicenseStatus.Success;
                                                    }
                                                }
                                                else
                                                {
                                                    // show other wnd
                                                    if ((accessResult._invalidDT) ||
                                                        ((!accessResult._invalidDT) && (daysSinceLastAccess >= WARN_DAYS_SINCE_LAST_SERVER_ACCESS)))
                                                    {
                                                        log("VerifyLicenseOrDemo: Launching NoServerConnWnd");
                                                        AlnoDex.NoServerConnWnd wndNoServerConn = new AlnoDex.NoServerConnWnd(daysLeftBeforeLockout, _licHandler, licFilePath, productId, "", licenseServiceUrl);
                                                        wndNoServerConn.ShowDialog();

                                                        if (wndNoServerConn.GetNoServerConnStatus() == AlnoDex.NoServerConnStatus.GrantAccess)
                                                        {
                                                            licStatus = LicenseStatus.Success;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        licStatus = LicenseStatus.Success;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                break;

                            // Any other result, such as Expired, Deactivated or Failed, goes to
                            // the activation prompt.
                            default:
                                forceActivationPrompt = true;
                                break;
                        }
                    }
                    else
                    {
                        forceActivationPrompt = true;
                        log("VerifyLicenseOrDemo: License file does not exist");
                    }
                                
                    if (forceActivationPrompt == true)
                    {
                        log("VerifyLicenseOrDemo: Processing License Activation");

                        // Evaluation data is looked up under the "Dval" name built from the
                        // product id.
                        CyteBex.EvaluationHandler evalHandler = new CyteBex.EvaluationHandler();
                        AlnoDex.ActivationReminderWnd wndActivationReminder = null;
                        bool skipLicenseActivation = false;

                        CyteBex.EvaluationDataResult evalDataResult = evalHandler.EvalDaysRemaining(GetProductRegistryValueName(productId));
                        // With days remaining, a dialog opens when forced, when 1 day or less
                        // remains, or when the last access lies before now. Example: 3 days with a
                        // past last access shows it; 3 days with a future last access skips it and
                        // passes. Negative remaining days open the dialog without exception.
                        if (evalDataResult._evalDaysRemaining >= 0)
                        {
                            // 0 > daysLeft >= 5 machine not registered if time has passed one day since last run or licensing dialog has been supressed
                            bool displayLicDialog = false;

                            if (forceDialogPrompt)
                            {
                                displayLicDialog = true;
                            }

                            if (evalDataResult._evalDaysRemaining > 1)
                            {
                                if (evalDataResult._lastAccess < DateTime.Now)
                                {
                                    displayLicDialog = true;
                                }
                            }
                            else
                            {
                                displayLicDialog = true;
                            }
                            if (displayLicDialog)
                            {
                                log("VerifyLicenseOrDemo: launching ActivationReminderWnd:1");
                                wndActivationReminder = new AlnoDex.ActivationReminderWnd(evalDataResult._evalDaysRemaining, _licHandler, licFilePath, productId, "", licenseServiceUrl);
                                wndActivationReminder.ShowDialog();
                            }
                            else
                            {
                                skipLicenseActivation = true;
                            }
                        }
                        else
                        {
                            log("VerifyLicenseOrDemo: launching ActivationReminderWnd:2");
                            wndActivationReminder = new AlnoDex.ActivationReminderWnd(evalDataResult._evalDaysRemaining, _licHandler, licFilePath, productId, "", licenseServiceUrl);
                            wndActivationReminder.ShowDialog();
                        }

                        // Without a dialog the evaluation passes; with one, only an
                        // ActivationReminderStatus of GrantAccess passes.
                        if (skipLicenseActivation)
                        {
                            licStatus = LicenseStatus.Success;
                        }
                        else
                        {
                            if (wndActivationReminder == null)
                            {
                                licStatus = LicenseStatus.Failed;
                            }
                            else
                            {
                                AlnoDex.ActivationReminderStatus actRemStatus = wndActivationReminder.GetActivationReminderStatus();
                                if (actRemStatus == AlnoDex.ActivationReminderStatus.GrantAccess)
                                {
                                    licStatus = LicenseStatus.Success;
                                }
                                else
                                {
                                    licStatus = LicenseStatus.Failed;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // OnStartup treats this value as a failure, the same as Failed.
                    licStatus = LicenseStatus.InvalidLicHandler;
                    log("VerifyLicenseOrDemo: Invalid License Handler object");
                }
            }
            catch (Exception e)
            {
                // Any exception, including one thrown from a modal window, ends as Failed after
                // logging.
                licStatus = LicenseStatus.Failed;
                log("VerifyLicenseOrDemo: exception: " + e.Message);
            }

            log("VerifyLicenseOrDemo: leaving, licStatus: " + licStatus.ToString());
            return licStatus;
        }
        // ------------------ End ------------------------

        public void LogFunction(string msg)
        { 
            // Instance wrapper so callers that hold an App object can log through the same static
            // writer.
            log(msg);
        }
        /// <summary>
        /// Static so it works before any logging service exists. Each call creates the folder under
        /// common application data if needed, appends one line to log.txt and closes the file.
        /// Callers add their own timestamps.
        /// </summary>
        public static void log(string msg)
        {
            string _programDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            _programDataPath = System.IO.Path.Combine(_programDataPath, @"LANLEDEX GROUP LLC\CapSure2.0") ;
            if (System.IO.Directory.Exists(_programDataPath) == false)
            {
                System.IO.Directory.CreateDirectory(_programDataPath);
            }
            FileInfo info = new FileInfo(_programDataPath + @"\log.txt");
            // AppendText creates log.txt when it does not exist yet and otherwise appends to its
            // end.
            StreamWriter writer = info.AppendText();
            writer.WriteLine(msg);
            // Closing flushes the line to disk and frees the file for the next call.
            writer.Close();
        }
    }
}
