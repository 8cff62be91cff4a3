/*
 * Runs as an exported core service that owns the list of capture sessions, the active session
 * shown in the bottom panel, and the settings panel control whose combo box holds the image-format
 * factories. Init must run first: it stores the core and subscribes to its lifecycle events, and
 * the real setup happens in those handlers. When services are loaded it gets the logger, checks
 * the command line, wires the UI and finds store-forward. When modules are loaded it restores the
 * saved settings and creates the first session. Setting ActiveSession raises unlock for the old
 * session and locking for the new one, which enable or disable the settings panel. Removing
 * sessions from the collection raises DeletedSession, whose handler deletes stored folders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Diagnostics.Eventing;
using System.Diagnostics.Eventing.Reader;
using CapSure2.Core;
using System.ComponentModel.Composition;
using CapSure2.Core.Log;
using CapSure2.Core.UserInterface;
using CapSure2.Core.UserInterface.WorkSpace;
using CapSure2.Core.SettingsPersistence;
using CapSure2.Core.Session.Modules;
using CapSure2.Core.StoreForward;
using CapSure2.Core.Session;
using CapSure2.Core.Session.Service;
using CapSure2.Core.Util;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows;
using CapSure2.SessionManager.ModuleService;
using System.Globalization;
using System.Windows.Threading;

namespace CapSure2.SessionManager
{
   /// <summary>
   /// Manages the capture sessions and the session settings panel.
   /// </summary>
   [Export(typeof(IService))]
   public class BaseSessionManager : IService, IModuleBase, ISessionManager  
   {       
       #region Private members
       /// <summary>
       /// Settings panel control: its combo selection is the active factory, and its BaseFileName
       /// text and checkboxes feed new sessions and the saved settings. It is created at field
       /// initialization so the constructor can enable it before Init runs.
       /// </summary>
       private ModuleService.ModuleSessionManagerControl _settings = new ModuleService.ModuleSessionManagerControl();
       /// <Summary> Keeps track of all the sessions </Summary>
       ObservableCollection<IBaseSession> sessions = new ObservableCollection<IBaseSession>();       
      /// <summary>
      /// Content control that shows the control of the active session
      /// </summary>
      ContentControl bottomPanel;
      /// <summary>
      /// Backing field for ActiveSession; assign through the property so the lock and unlock events
      /// and the bottom panel content stay in step.
      /// </summary>
      IBaseSession _activeSession;

       /// <summary>
       /// Both flags are loaded in _core_OnModulesLoaded, defaulting to true when no value was ever
       /// saved, and written back as bool.ToString strings by the save routines.
       /// </summary>
       bool singleImagePerSerie;
       bool autoSaveHDImages;

       /// <summary>
       /// Filled by CheckIfStartedFromMDLive from the -p, -e and -f command-line arguments; they
       /// stay empty on a normal launch.
       /// </summary>
       private string patientID = string.Empty;
       private string encounterID = string.Empty;
       private string facilityID = string.Empty;
       /// <summary>
       /// True only when the launch keyword was given and both patient and encounter IDs were
       /// found. It decides whether the settings panel is shown, how the first session is built and
       /// what shutdown does.
       /// </summary>
       private bool startedFromMDLive = false;
       #endregion

       #region Base Settings
       /// <summary>
       /// Returns if single image per series is enabled
       /// </summary>
       public bool SingleImagePerSeries
       {
           get { return singleImagePerSerie; }
           set { singleImagePerSerie = value; }
       }//SingleImagePerSeries

       /// <summary>
       /// Returns if auto save hd images is enabled
       /// </summary>
       public bool AutoSaveHDImages
       {
           get { return autoSaveHDImages; }
           set { autoSaveHDImages = value; }
       }//AutoSaveHDImages


       /// <summary>
       /// Returns the currently active factory
       /// </summary>
       public ISessionItemBaseFactory Factory
       {
           get 
           {
               // Null when nothing is selected; a selected item that is not a factory makes the
               // cast throw.
               return (ISessionItemBaseFactory)_settings.ActiveBaseModulesCombo.SelectedItem; 
           }
           set
           {
               _settings.ActiveBaseModulesCombo.SelectedItem = value;
           }
       }//Factory
       #endregion

       public BaseSessionManager()
       {
           // Subscribed before any session is added, so every later removal or replacement reaches
           // DeletedSession.
           sessions.CollectionChanged += new NotifyCollectionChangedEventHandler(sessions_CollectionChanged);
           _settings.IsEnabled = true;
       }//constructor


       /// <summary>
       /// This is invoked when a session is deleted.
       /// </summary>
       void sessions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
       {
           // Only Remove and Replace act: each old item is passed to DeletedSession, whose handler
           // deletes that session's stored folder. Add and Move do nothing.
           switch (e.Action)
           {
               case NotifyCollectionChangedAction.Add:
                   break;
               case NotifyCollectionChangedAction.Move:
                   break;
               case NotifyCollectionChangedAction.Remove:
                   if (null != DeletedSession)
                   {
                       foreach (IBaseSession session in e.OldItems)
                       {                           
                           DeletedSession(session);
                       }
                   }
                   break;
               case NotifyCollectionChangedAction.Replace:
                   if (null != DeletedSession)
                   {
                       foreach (IBaseSession session in e.OldItems)
                       {
                           DeletedSession(session);
                       }
                   }
                   break;
               case NotifyCollectionChangedAction.Reset:
                   // A Reset carries no OldItems, so a Clear would bypass the deletion handlers;
                   // it is rejected with an exception instead.
                   throw new Exception("Do not Call Clear Method");
           }
       }//sessions_CollectionChanged

       #region ISessionManager Members

       /// <summary>
       /// Returns the name
       /// </summary>
       public string Name
       {
           // Also serves as the section key for every saved value and as the logger name.
           get { return "CapSure2.SessionManager"; }
       }//Name

       /// <summary>
       /// Returns/sets if the session has pacs
       /// </summary>
       bool _hasPACS;
       public bool HasPACS
       {
           get { return _hasPACS; }
           set { _hasPACS = value; }
       }//HasPACS

       /// <Summary>
       /// Saves the settings.
       /// </Summary>
       public void SaveSettings()
       {
           try
           {
               // The four keys are written only when a factory is selected, then persistence is
               // flushed. Any exception is logged and swallowed, so callers never see a failure.
               if (null != _logger) _logger.Debug("Session Manager: SaveSettings started.");
               ISettingsPersistence persistence = _core.ServiceManager.GetServiceType<ISettingsPersistence>("CapSure2.SettingsPersistence");              
               IService service = Core.ServiceManager.GetService("CapSure2.SessionManager");

               ISessionItemBaseFactory fac = (ISessionItemBaseFactory)this._settings.ActiveBaseModulesCombo.SelectedItem;
               if (fac != null)
               {
                   persistence.SetDataRef<string>(Name, "image_format", fac.Name);

                   persistence.SetDataRef<string>(Name, "base_image_file_name", this._settings.BaseFile);

                   persistence.SetDataRef<string>(Name, "single_image_per_series", SingleImagePerSeries.ToString());

                   persistence.SetDataRef<string>(Name, "auto_save_hd_images", AutoSaveHDImages.ToString());
               }

               // Unlike _core_OnSaveSettings, this path calls persistence.SaveSettings to commit
               // the values.
               persistence.SaveSettings();
               if (null != _logger) _logger.Debug("Session Manager: SaveSettings completed.");
           }
           catch (Exception ex)
           {
               if (null != _logger)
                   _logger.Error("Failed save session manager settings:" + ex.Message);
           }
       }//SaveSettings

       void _core_OnShutDown(object sender, EventArgs e)
       {
           // On shutdown in the command-line launch mode, an active session that has files is
           // passed to DeletedSession; the handler's own patient name and ID checks decide whether
           // its folder is deleted.
           if (startedFromMDLive)
           {
               if (ActiveSession != null)
               {
                   if (ActiveSession.GetSessionFiles().Count > 0)
                   {
                       DeletedSession(ActiveSession);
                   }
               }
           }
       }

       /// <summary>
       /// Returns the logger
       /// </summary>
       public ILogger Logger
       {
           get { return _logger; }
       }//Logger

       /// <summary>
       /// Static, so shared by all instances; it stays null until services load and a logging
       /// service is found, hence the null checks before use.
       /// </summary>
       static ILogger _logger = null;

  
       #endregion


       #region IService Members

       /// <Summary> Returns the core </Summary>
        public static ICore Core 
        {
           get { return _core; }
        }//Core
 

       /// <summary>
       /// Static, so Core returns the core from the most recent Init call on any instance.
       /// </summary>
       private static ICore _core;
       public void Init(ICore core)
       {
           // A null core is rejected at once, since every handler below reads _core.
           if (core == null)
               throw new ArgumentNullException("core");

           _core = core;
           _core.OnShutDown += new EventHandler(_core_OnShutDown);
           _core.OnServicesLoaded += new EventHandler(_core_OnServicesLoaded);         
           _core.OnModulesLoaded += new EventHandler(_core_OnModulesLoaded);
           _core.OnSaveSettings += new EventHandler(_core_OnSaveSettings);
       }//Init


       /// <summary>
       /// The logger is fetched first so CheckIfStartedFromMDLive can log. bottomPanel is set here
       /// and must be set before ActiveSession is assigned, because the setter writes its Content.
       /// </summary>
       void _core_OnServicesLoaded(object sender, EventArgs e)
       {
           //Get the Logger
           ILoggerManagerService logger = _core.ServiceManager.GetServiceType<ILoggerManagerService>("CapSure2.Logging");
           if (logger != null)
           {
               _logger = logger.GetLogger(this.Name);
           }

           CheckIfStartedFromMDLive();
           IUserInterface ui = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
           bottomPanel = ui.BottomPanel;


           // The settings panel goes into the right panel only on a normal launch.
           if (!startedFromMDLive)
           {
               ui.RightPanel.Add(_settings);
           }

           ui.WorkSpaceManagerControl.WorkSpaceManager.WorkSpaceChanged += new WorkSpaceChangedEventHandler(WorkSpaceManager_WorkSpaceChanged);
           StoreForward = _core.ServiceManager.GetService("CapSure2.StoreForward") as IStoreForward;

           // The manager subscribes to its own events, so deletions and lock changes run the
           // handlers below alongside any outside subscribers.
           DeletedSession += new SessionEventHandler(BaseSessionManager_DeletedSession);
           ActiveSessionLocking += new SessionEventHandler(BaseSessionManager_ActiveSessionLocking);
           ActiveSessionUnlocked += new SessionEventHandler(BaseSessionManager_ActiveSessionUnLocked);
       }//_core_OnServicesLoaded

       /// <summary>
       /// Writes the same four keys as SaveSettings, only when a factory is selected, but does not
       /// call persistence.SaveSettings; committing is left to whoever raised the event.
       /// </summary>
       void _core_OnSaveSettings(object sender, EventArgs e)
       {  
            //Save the settings
           try
           {
               if (null != _logger) _logger.Debug("Session Manager: OnSaveSettings started.");
               ISettingsPersistence persistence = _core.ServiceManager.GetServiceType<ISettingsPersistence>("CapSure2.SettingsPersistence");              
               IService service = Core.ServiceManager.GetService("CapSure2.SessionManager");

               ISessionItemBaseFactory fac = (ISessionItemBaseFactory)this._settings.ActiveBaseModulesCombo.SelectedItem;               
               if (fac != null)
               {
                   persistence.SetDataRef<string>(Name, "image_format", fac.Name);

                   persistence.SetDataRef<string>(Name, "base_image_file_name", this._settings.BaseFile);

                   persistence.SetDataRef<string>(Name, "single_image_per_series", SingleImagePerSeries.ToString());

                   persistence.SetDataRef<string>(Name, "auto_save_hd_images", AutoSaveHDImages.ToString());
               }

               if (null != _logger) _logger.Debug("Session Manager: OnSaveSettings completed.");
           }
           catch (Exception ex)
           {
               if (null != _logger)
                   _logger.Error("Failed save session manager settings:" + ex.Message);
           }
           return;
       }//_core_OnSaveSettings

       /// <summary>
       /// Invoked when active workspace changes.
       /// </summary>
       void WorkSpaceManager_WorkSpaceChanged(IWorkSpace oldWS, IWorkSpace newWS)
       {
           // Detection is skipped while ModuleSession.Instance is null; otherwise HD and VL
           // modality detection run again for the new workspace.
           if (ModuleSession.Instance != null)
           {
               ModuleSession.Instance.DetectHD();
               ModuleSession.Instance.DetectVLModality();
           }
       }//WorkSpaceManager_WorkSpaceChanged
       #endregion

       void BaseSessionManager_ActiveSessionUnLocked(IBaseSession session)
       {
           // Re-enables the settings panel for the session that is losing active status.
           _settings.IsEnabled = true;
       }//BaseSessionManager_ActiveSessionUnLocked

       /// <summary>
       /// Settings lock only for a session with both patient name and ID: the panel's current
       /// settings are copied into the session and the panel is disabled. A session with a name but
       /// an empty ID leaves the panel enabled.
       /// </summary>
       void BaseSessionManager_ActiveSessionLocking(IBaseSession session)
       {
           //If a patient is set disable the settings
           if (!string.IsNullOrEmpty(session.PatientName) && !string.IsNullOrEmpty(session.PatientID))
           {
               (session as ModuleSession).Settings = this._settings.GetCurrentModuleSessionSetting();
               _settings.IsEnabled = false;
           }
           else
           {
               _settings.IsEnabled = true;
           }
       }//BaseSessionManager_ActiveSessionLocking

       /// <summary>
       /// Deletes the stored folder of the session
       /// </summary>
       void BaseSessionManager_DeletedSession(IBaseSession session)
       {
                //Assuming the session was saved we must delete it if deleted.
           if (!string.IsNullOrEmpty(session.PatientName) && !string.IsNullOrEmpty(session.PatientID) && StoreForward != null)
           {
               // A folder is deleted only for a session with patient name and ID, and only when a
               // store-forward service was found.
               StoreForward.DeleteFolder(session.FolderName);
           }
       }//BaseSessionManager_DeletedSession


       /// <summary>
       /// Restores the saved settings into the panel and flags, then creates and activates the
       /// first session, so it depends on the combo already holding the factories.
       /// </summary>
       void _core_OnModulesLoaded(object sender, EventArgs e)
       {
           //Initialize the modules to default
           ISettingsPersistence persistence = _core.ServiceManager.GetServiceType<ISettingsPersistence>("CapSure2.SettingsPersistence");
           if (persistence != null)
           {
               // Each value is null when the key was never saved.
               string imageFormat = persistence.GetDataRef<string>(this.Name, "image_format");

               string baseFile = persistence.GetDataRef<string>(this.Name, "base_image_file_name");

               string singlePerSerie = persistence.GetDataRef<string>(this.Name, "single_image_per_series");

               string autoSaveHD = persistence.GetDataRef<string>(this.Name, "auto_save_hd_images");

               // A saved format matching a factory name is selected. An unknown or blank format
               // falls back to the factory named "Jpg", and the selection becomes null if no
               // factory has that name.
               if (!string.IsNullOrWhiteSpace(imageFormat))
               {                             
                   List<ISessionItemBaseFactory> lst = _settings.ActiveBaseModulesCombo.Items.OfType<ISessionItemBaseFactory>().ToList();
                   ISessionItemBaseFactory f = lst.Where(it => it.Name.Equals(imageFormat)).FirstOrDefault();
                   if (null != f)
                   {
                       this._settings.ActiveBaseModulesCombo.SelectedItem = f;
                   }
                   else
                   {   
                      f = lst.Where(it => it.Name.Equals("Jpg")).FirstOrDefault();
                      this._settings.ActiveBaseModulesCombo.SelectedItem = f;  
                   }
               }
               else
               {
                   List<ISessionItemBaseFactory> lst = _settings.ActiveBaseModulesCombo.Items.OfType<ISessionItemBaseFactory>().ToList();
                   ISessionItemBaseFactory f = lst.Where(it => it.Name.Equals("Jpg")).FirstOrDefault();
                   this._settings.ActiveBaseModulesCombo.SelectedItem = f;      
               }
               
               //Set the base file name
               if (!string.IsNullOrWhiteSpace(baseFile))
               {
                   // A blank saved base name leaves the panel's current value untouched.
                   _settings.BaseFile = baseFile;
               }

               //Set the single per series
               if (!string.IsNullOrWhiteSpace(singlePerSerie))
               {
                   // Convert.ToBoolean accepts "True" or "False" in any case, and other text
                   // throws a FormatException out of this handler. A key never saved (null)
                   // defaults to true, while a whitespace-only value keeps the current flag.
                   SingleImagePerSeries = Convert.ToBoolean(singlePerSerie);                        
               }
               else if (singlePerSerie == null)
               {
                   SingleImagePerSeries = true;                            
               }
               // The checkbox mirrors the resolved flag, so the panel matches what was loaded.
               this._settings.checkboxOneImageSerie.IsChecked = SingleImagePerSeries;

               //Set the save hd
               if (!string.IsNullOrWhiteSpace(autoSaveHD))
               {
                   // Same rules as single image per series: parsed when present, true when never
                   // saved, unchanged when whitespace.
                   AutoSaveHDImages = Convert.ToBoolean(autoSaveHD);            
               }
               else if (autoSaveHD == null)
               {
                   AutoSaveHDImages = true;                            
               }
               this._settings.checkboxAutoSaveHiRes.IsChecked = AutoSaveHDImages;
           }

           //Create a new session
           if (startedFromMDLive)
           {
               // In the command-line launch mode the encounter ID becomes the session name and the
               // patient ID the session's ID, with an empty patient name; otherwise a date-named
               // session is built.
               ActiveSession  = CreateSession(encounterID, string.Empty, patientID);
           }
           else
           {
               ActiveSession = CreateSession();
           }
       }//_core_OnModulesLoaded

        private void CheckIfStartedFromMDLive()
        {
            // args[0] is the program path, so the keyword sits in args[1] and the length must
            // exceed 3. For example, the program path, the keyword, "-p123" and "-e456" give
            // length 4, patientID "123" and encounterID "456".
            string[] args = Environment.GetCommandLineArgs();

            if (args.Length > 3 && args[1].ToLower() == "mdlive")
            {
                startedFromMDLive = true;
                for (int i = 2; i < args.Length; i++)
                {
                    // Each later argument is matched on its first two characters and the rest
                    // becomes the value. Unknown prefixes are skipped, and a repeated prefix keeps
                    // the last value.
                    if (args[i].Substring(0, 2) == "-p")
                    {
                        patientID = args[i].Substring(2);
                    }
                    else if (args[i].Substring(0, 2) == "-e")
                    {
                        encounterID = args[i].Substring(2);
                    }
                    else if (args[i].Substring(0, 2) == "-f")
                    {
                        facilityID = args[i].Substring(2);
                    }
                }

                // Patient and encounter IDs are both required; if either is missing the mode is
                // switched off and the app starts normally. The facility ID is optional and only
                // logged.
                if (string.IsNullOrEmpty(patientID))
                {
                    startedFromMDLive = false;
                    Logger.Debug("Attempted to start from MD Live but missing Patient ID");
                }
                else if (string.IsNullOrEmpty(encounterID))
                {
                    startedFromMDLive = false;
                    Logger.Debug("Attempted to start from MD Live but missing Encounter ID");
                }
                else
                {
                    Logger.Debug("Started successfully from MD Live:  PatientID= " + patientID + ", EncounterID= " + encounterID + ", FacilityID= " + facilityID);
                }
            }
        }

       #region ISessionManager Members
       /// <summary>
       /// Returns the setting manager
       /// </summary>
       public IModuleSessionManager SettingsManager
       {
           get { return _settings; }
       }//SettingsManager

       /// <Summary> 
       /// Creates a new session.
       /// </Summary>
       public IBaseSession CreateSession()
       {
           IBaseSession newSession = null;

           //Gets the active language
           IUserInterface ui = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
           // The date uses the short-date pattern of the UI's active language culture, so
           // separator and part order vary by language.
           string lang = ui.ActiveSkin.ActiveLanguage.InternalName;
           CultureInfo cic = CultureInfo.CreateSpecificCulture(lang);
           string dtStr = DateTime.Now.ToString("d", cic);
           // Dots become slashes so dotted and slashed date patterns split into the same parts.
           dtStr = dtStr.Replace('.', '/');
           string[] tokens = dtStr.Split(new char[] { '/' });
           // With three or more parts, a one-digit first or second part gets a leading zero, so
           // parts 3, 5 and a year become "03/05/year". A date that does not split into three
           // parts keeps its formatted text.
           if (tokens.Length > 2)
           {
               if (tokens[0].Length == 1)
               {
                   tokens[0] = "0" + tokens[0];
               }

               if (tokens[1].Length == 1)
               {
                   tokens[1] = "0" + tokens[1];
               }

               dtStr = tokens[0] + "/" + tokens[1] + "/" + tokens[2];
           }           

           // A 24-hour clock is used, so the name is the padded date, a space and HH:mm:ss.
           String time = DateTime.Now.ToString("HH:mm:ss", cic.DateTimeFormat);
           newSession = new ModuleSession();
           (newSession as ModuleSession).SessionName = dtStr + " " + time;
           (newSession as ModuleSession).PanelButtons = false;
           (newSession as ModuleSession).BaseFileName = _settings.BaseFileName.Text;
           (newSession as ModuleSession).Settings = this._settings.GetCurrentModuleSessionSetting();
           // The panel keeps a delegate to this session's UpdateBaseFileName, so base file name
           // edits go to the session created last.
           _settings.UpdateBaseFileName = ((ModuleSession)newSession).UpdateBaseFileName;

           // Adding the session does not make it active; callers assign ActiveSession themselves.
           sessions.Add(newSession);
           return newSession;
       }//CreateSession


       /// <Summary> 
       /// Creates a new session with pat name and id and sets a session name.
       /// </Summary>
       public IBaseSession CreateSession(string patientName, string patientID)
       {
           // Builds a date-named session through the parameterless overload, so it is already in
           // the list, then overrides patient details and turns the panel buttons on.
           IBaseSession newSession = CreateSession();

           ((BaseSession)newSession).SetPatientNameAndID(patientName, patientID);
           ((BaseSession)newSession).PanelButtons = true;

           return newSession;
       }//CreateSession

       /// <Summary> 
       /// Creates a new session with pat name and id and sets a session name.
       /// </Summary>
       public IBaseSession CreateSession(string sessionName, string patientName, string patientID)
       {
           IBaseSession session = null;

           // The caller's sessionName is used as is, with no date-based name.
           session = new ModuleSession();
           (session as ModuleSession).SessionName = sessionName;

           (session as ModuleSession).SetPatientNameAndID(patientName, patientID);
           (session as ModuleSession).StartedFromMDLive = startedFromMDLive;

           // The UI-bound setup runs on the settings control's dispatcher at Background priority;
           // Invoke blocks until it finishes, so the session is complete before it is added and
           // returned.
           _settings.Dispatcher.Invoke(new Action(() =>
           {
                // In the command-line launch mode the base file name is the patient ID, a dash and
                // the session name, for example "123-456", and the discontinue and end-session
                // buttons are enabled. Otherwise the panel's base name is used and both buttons
                // are disabled.
                if (startedFromMDLive)
                {
                    (session as ModuleSession).BaseFileName = patientID + "-" + sessionName;

                    IUserInterface ui = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
                    ui.DiscontinueButtonEnabled(true);
                    ui.EndSessionButtonEnabled(true);
                }
                else
                {
                    (session as ModuleSession).BaseFileName = _settings.BaseFileName.Text;

                    IUserInterface ui = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
                    ui.DiscontinueButtonEnabled(false);
                    ui.EndSessionButtonEnabled(false);
                }
                (session as ModuleSession).Settings = this._settings.GetCurrentModuleSessionSetting();
                _settings.UpdateBaseFileName = ((ModuleSession)session).UpdateBaseFileName;            
           }), DispatcherPriority.Background);

           // Added only after the dispatcher work has finished.
           sessions.Add(session);
           return session;
       }//CreateSession

       /// <Summary> 
       /// Deletes a session.
       /// </Summary>
       public void DeleteSession(IBaseSession session)
       {  
           //deactivate if the session is delete
           if (ActiveSession == session) ActiveSession = null;
           // Clearing the active session first raises unlock and empties the bottom panel; the
           // removal then raises DeletedSession through sessions_CollectionChanged.
           sessions.Remove(session);
       }//DeleteSession

       public IBaseSession ActiveSession 
       { 
           get             
           { 
               return _activeSession; 
           }
           set
           {
               // Order matters: the old session is unlocked (settings enabled), the bottom panel
               // then shows the new session's control or nothing, and only then is the new session
               // locked. Reassigning the same session still fires both events.
               if (_activeSession != null)
               {
                   if (ActiveSessionUnlocked != null)
                       ActiveSessionUnlocked(_activeSession);
               }

               _activeSession = value;

               if (_activeSession != null)
               {                   
                   // The session must also implement IWpfControl, and bottomPanel must already be
                   // set by _core_OnServicesLoaded.
                   bottomPanel.Content = (_activeSession as IWpfControl).Control;                                       
               }
               else
               {
                   bottomPanel.Content = null;
               }
               
               if (_activeSession != null)
               {
                   if (ActiveSessionLocking != null)
                       ActiveSessionLocking(_activeSession);
               }
           }
       }//ActiveSession


       /// <summary>
       /// Returns an empty list when no store-forward service exists, so callers need no null
       /// check.
       /// </summary>
       public List<string> GetAnySessionFiles(string sessionName)
       {
           if (StoreForward != null)
           {           
               return StoreForward.GetSessionFiles(sessionName);
           }
           return new List<string>();
       }//GetAnySessionFiles

       /// <summary>
       /// Like BaseSessionManager_DeletedSession, nothing is deleted for a session lacking patient
       /// name or ID, or when store-forward is missing.
       /// </summary>
       public void DeleteSessionFile(IBaseSession session, string fileName)
       {
           //Assuming the session was saved we must delete it if deleted.
           if (!string.IsNullOrEmpty(session.PatientName) && !string.IsNullOrEmpty(session.PatientID) &&  StoreForward != null)
           {
               StoreForward.DeleteFile(session.FolderName, fileName);
           }
       }//DeleteSessionFile
              

       public event SessionEventHandler DeletedSession;

       public event SessionEventHandler ActiveSessionLocking;

       public event SessionEventHandler ActiveSessionUnlocked;

       /// <summary>
       /// Static and set in _core_OnServicesLoaded; it is null when the core has no store-forward
       /// service, and each use here checks for that.
       /// </summary>
       public static IStoreForward StoreForward { get; set; }

       private bool storeFailed;

       public bool StoreFailed
       {
           get { return storeFailed; }
           set { storeFailed = value; }
       }
      #endregion
   }//BaseSessionManager
}//CapSure2.SessionManager
