/*
 * A service, exported for composition as IService, that saves captured items into a per-session
 * subfolder of a main folder and, optionally, of a mirror folder; it can also delete, preview and
 * list them. Init builds the settings panel and subscribes to core events. Once services are
 * loaded, it shows the panel and hooks session locking and unlocking, which disable and re-enable
 * the panel's folder controls. Folder paths and the mirror flag are cached in fields copied from
 * the panel. AddItem refreshes that copy on every call, while the other item methods use the copy
 * last taken by Init, AddItem or session locking. Static helpers read and write a session list
 * string in the current user's registry.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using CapSure2.Core;
using CapSure2.Core.UserInterface;
using CapSure2.Core.UserInterface.Panel;
using CapSure2.Core.SettingsPersistence;
using CapSure2.Core.Log;
using System.Diagnostics;
using System.IO;
using System.Security.Permissions;
using CapSure2.Core.StoreForward;
using CapSure2.Core.Session.Service;
using Microsoft.Win32;

namespace CapSure2.StoreForward
{
  [Export(typeof(IService))]
  class StoreForward : IService, IStoreForward
  {
    private SettingsPanel _settingsPanel;

    /// <summary>
    /// Cached copies of the panel's values. They go stale when the panel changes until one of the
    /// copying methods runs again.
    /// </summary>
    private string FolderLocation;
    private string BackupFolder;
    private bool MirrorStoreEnabled;
    private bool UseMirrorStore;

    #region IModuleBase Members

    public string Name
    {
      get { return "CapSure2.StoreForward"; }
    }

    private ICore _core;
    private ILogger _logger;

    /// <summary>
    /// Throws on a null core. The panel must exist before its loaded values are copied into the
    /// cache fields. The logger is obtained last, so _logger stays null, and logging is skipped,
    /// until then.
    /// </summary>
    public void Init(ICore core)
    {
      if (core == null)
        throw new ArgumentNullException("core");

      _core = core;
      _core.OnShutDown += new EventHandler(_core_OnShutDown);
      _core.OnServicesLoaded += new EventHandler(_core_OnServicesLoaded);
      _core.OnModulesLoaded += new EventHandler(_core_OnModulesLoaded);
      _core.OnSaveSettings += new EventHandler(_core_OnSaveSettings);

      _settingsPanel = new SettingsPanel(_core);

      FolderLocation = _settingsPanel.FolderLocation;
      BackupFolder = _settingsPanel.BackupFolder;
      MirrorStoreEnabled = _settingsPanel.MirrorStoreEnabled;
      UseMirrorStore = _settingsPanel.UseMirrorStore;

      ILoggerManagerService loggerManager = core.ServiceManager.GetService("CapSure2.Logging") as ILoggerManagerService;
      _logger = loggerManager.GetLogger(this.Name);
    }

    void _core_OnShutDown(object sender, EventArgs e)
    {
    }

    void _core_OnServicesLoaded(object sender, EventArgs e)
    {
      // args[0] is the executable path. The panel is added unless there are more than three
      // arguments and the first real one equals the fixed word, compared in lower case. For
      // example, an executable plus three arguments gives Length 4, which can skip the panel.
      string[] args = Environment.GetCommandLineArgs();
      if (args.Length <= 3 || args[1].ToLower() != "lanribex")
      {
        IUserInterface _userInterface = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
        _userInterface.RightPanel.Add(_settingsPanel);
      }

      // With no session manager, the panel is never locked, so folders stay editable throughout.
      ISessionManager session_manager = _core.ServiceManager.GetService("CapSure2.SessionManager") as ISessionManager;
      if (session_manager != null)
      {
        session_manager.ActiveSessionLocking += new SessionEventHandler(sm_ActivatedSession);
        session_manager.ActiveSessionUnlocked += new SessionEventHandler(sm_CloseSession);
      }
    }

    /// <summary>
    /// Writes the same three keys that the panel's GetSettings reads. Unlike SaveSettings, it does
    /// not call the persistence service's own SaveSettings. Failures are logged and not rethrown.
    /// </summary>
    void _core_OnSaveSettings(object sender, EventArgs e)
    {
      try
      {
        if (_logger != null)
        {
          _logger.Debug("StoreForward: OnSaveSettings started.");
        }
        ISettingsPersistence settings = _core.ServiceManager.GetService("CapSure2.SettingsPersistence") as ISettingsPersistence;
        settings.SetDataRef(this.Name, "store_folder", _settingsPanel.FolderLocation);
        settings.SetDataRef(this.Name, "mirror_folder", _settingsPanel.BackupFolder);
        settings.SetDataRef(this.Name, "mirror_checked", _settingsPanel.chkMirror.IsChecked.Value == true ? "Yes" : "No");
        if (_logger != null)
        {
          _logger.Debug("StoreForward: OnSaveSettings completed.");
        }
      }
      catch (Exception ex)
      {
        if (_logger != null)
        {
          _logger.Error("Failed save storeforward settings:" + ex.ToString());
        }
      }
    }

    /// <summary>
    /// Unlocking re-enables the folder controls so the user can edit them again between sessions.
    /// </summary>
    void sm_CloseSession(IBaseSession session)
    {
      _settingsPanel.RootStoreEnabled = true;
      _settingsPanel.MirrorStoreEnabled = true;
    }

    /// <summary>
    /// Only a session whose patient name and ID are both non-empty locks the panel. The values are
    /// copied after locking, so the cached MirrorStoreEnabled becomes false while UseMirrorStore
    /// keeps the user's choice.
    /// </summary>
    void sm_ActivatedSession(IBaseSession session)
    {
      ISessionManager session_manager = _core.ServiceManager.GetService("CapSure2.SessionManager") as ISessionManager;
      if (session_manager != null)
      {
        if (session_manager.ActiveSession != null)
        {
          if (!string.IsNullOrEmpty(session_manager.ActiveSession.PatientName) && !string.IsNullOrEmpty(session_manager.ActiveSession.PatientID))
          {
            _settingsPanel.RootStoreEnabled = false;
            _settingsPanel.MirrorStoreEnabled = false;

            this.FolderLocation = _settingsPanel.FolderLocation;
            this.BackupFolder = _settingsPanel.BackupFolder;
            this.MirrorStoreEnabled = _settingsPanel.MirrorStoreEnabled;
            this.UseMirrorStore = _settingsPanel.UseMirrorStore;
          }
        }
      }
    }

    void _core_OnModulesLoaded(object sender, EventArgs e)
    {
    }

    #endregion

    #region IStoreForward Members

    /// <summary>
    /// Same writes as the save-settings event handler, followed by the persistence service's
    /// SaveSettings. Any failure is logged and swallowed.
    /// </summary>
    public void SaveSettings()
    {
      try
      {
        if (_logger != null)
        {
          _logger.Debug("StoreForward: SaveSettings started.");
        }
        ISettingsPersistence settings = _core.ServiceManager.GetService("CapSure2.SettingsPersistence") as ISettingsPersistence;
        settings.SetDataRef(this.Name, "store_folder", _settingsPanel.FolderLocation);
        settings.SetDataRef(this.Name, "mirror_folder", _settingsPanel.BackupFolder);
        settings.SetDataRef(this.Name, "mirror_checked", _settingsPanel.chkMirror.IsChecked.Value == true ? "Yes" : "No");
        settings.SaveSettings();
        if (_logger != null)
        {
          _logger.Debug("StoreForward: SaveSettings completed.");
        }
      }
      catch (Exception ex)
      {
        if (_logger != null)
        {
          _logger.Error("Failed save storeforward settings:" + ex.ToString());
        }
      }
    }

    private void GetCurrentFolderLocations()
    {
      FolderLocation = _settingsPanel.FolderLocation;
      BackupFolder = _settingsPanel.BackupFolder;
      MirrorStoreEnabled = _settingsPanel.MirrorStoreEnabled;
      UseMirrorStore = _settingsPanel.UseMirrorStore;
    }

    /// <summary>
    /// Saves to the main store, then to the mirror. Each has its own try block, so a failure
    /// writing the main copy still lets the mirror copy be attempted. Missing session folders are
    /// created first.
    /// </summary>
    public void AddItem(StorableItem item, string sessionName)
    {
      GetCurrentFolderLocations();

      if (!string.IsNullOrEmpty(FolderLocation))
      {
        // For example, FolderLocation "D:\Store" and sessionName "S1" give "D:\Store\S1". The
        // session name is used as given, without the character replacement done by DeleteFile and
        // DeleteFolder.
        string folder = FolderLocation + "\\" + sessionName;
        try
        {
          if (Directory.Exists(folder) == false)
            Directory.CreateDirectory(folder);

          item.Save(folder, false);

          // The session is registered with the DICOM module, and an image is marked as taken, only
          // when that module implements IDicomPatient and has both a patient ID and a name.
          CapSure2.Core.Dicom.Interfaces.IDicomPatient modulePatient = _core.ModuleManager.GetModule("CapSure2.Dicom") as CapSure2.Core.Dicom.Interfaces.IDicomPatient;
          if (modulePatient != null)
          {
            if (!string.IsNullOrEmpty(modulePatient.GetPatientId) && !string.IsNullOrEmpty(modulePatient.GetPatientName))
            {
              modulePatient.UpdateSessionRegistry(sessionName);
              modulePatient.ImageTaken(true);
            }
          }
          modulePatient = null;
        }
        catch (Exception ex)
        {
          if (_logger != null)
          {
            _logger.Error("StoreForward->AddItem-Store: " + ex.ToString() + "\n" + ex.StackTrace);
          }
        }
      }

      // The mirror is skipped when it is the same folder as the store, compared without case, so
      // an item is not saved twice to one place. An unset FolderLocation never matches.
      if (UseMirrorStore && !string.IsNullOrEmpty(BackupFolder) && (string.IsNullOrEmpty(FolderLocation) || !FolderLocation.ToLower().Equals(BackupFolder.ToLower())))
      {
        string backup_folder = BackupFolder + "\\" + sessionName;
        try
        {
          if (Directory.Exists(backup_folder) == false)
            Directory.CreateDirectory(backup_folder);

          // The main store passes false as the second Save argument, while the mirror passes
          // UseMirrorStore, which is always true inside this branch.
          item.Save(backup_folder, UseMirrorStore);
        }
        catch (Exception ex)
        {
          if (_logger != null)
          {
            _logger.Error("StoreForward->AddItem-Mirror: " + ex.ToString() + "\n" + ex.StackTrace);
          }
        }
      }
    }

    /// <summary>
    /// Uses the cached folder values without refreshing them, and only deletes when the session
    /// folder exists. A mirror failure shows a localized message box only when a logger is present.
    /// </summary>
    public void DeleteItem(StorableItem item, string sessionName)
    {
      if (!string.IsNullOrEmpty(FolderLocation))
      {
        string folder = FolderLocation + "\\" + sessionName;
        try
        {
          if (Directory.Exists(folder))
            item.Delete(folder);
        }
        catch (Exception ex)
        {
          if (_logger != null)
          {
            _logger.Error("StoreForward->DeleteItem: " + ex.ToString() + "\n" + ex.StackTrace);
          }
        }
      }

      if (UseMirrorStore && !string.IsNullOrEmpty(BackupFolder) && (string.IsNullOrEmpty(FolderLocation) || !FolderLocation.ToLower().Equals(BackupFolder.ToLower())))
      {
        string folder = BackupFolder + "\\" + sessionName;
        try
        {
          if (Directory.Exists(folder))
            item.Delete(folder);
        }
        catch (Exception ex)
        {
          if (_logger != null)
          {
            System.Windows.MessageBox.Show(CapSure2.Core.Utilities.Instance.Localize("Could_not_delete_Mirror_Backup_folder"));
            _logger.Error(ex.ToString());
          }
        }
      }
    }

    /// <summary>
    /// Works only on the main store copy and only when the file exists. The previewer's registry
    /// key is tried in three places in turn: the machine key, the 32-bit view under Wow6432Node,
    /// then the current user. The first one found is used, and it must hold a Path value.
    /// </summary>
    public void PreviewItem(StorableItem item, string sessionName, String itemFileName)
    {
      if (!string.IsNullOrEmpty(FolderLocation))
      {
        String fileName = FolderLocation + "\\" + sessionName + "\\" + itemFileName;
        if (File.Exists(fileName))
        {
          RegistryKey rkCapSurePreviewer = Registry.LocalMachine.OpenSubKey("Software\\LANLEDEX GROUP LLC\\CapSure®PREviewer");
          if (rkCapSurePreviewer == null)
          {
            rkCapSurePreviewer = Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\LANLEDEX GROUP LLC\\CapSure®PREviewer");
          }
          if (rkCapSurePreviewer == null)
          {
            rkCapSurePreviewer = Registry.CurrentUser.OpenSubKey("Software\\LANLEDEX GROUP LLC\\CapSure®PREviewer");
          }

          if (rkCapSurePreviewer != null)
          {
            if (rkCapSurePreviewer.GetValue("Path") != null)
            {
              IUserInterface _userInterface = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
              string _styleName = _userInterface.ActiveSkin.ActiveStyle.Name;

              String executable = rkCapSurePreviewer.GetValue("Path").ToString();
              // The argument is a single semicolon-separated string: the file path, a font name,
              // three fixed numbers, and the active skin style name.
              String argument = String.Format("{0};{1};{2};{3};{4};{5}", fileName, "verdana", "18", "1", "15", _styleName);

              try
              {
                Process prc = new Process();
                ProcessStartInfo psi = new ProcessStartInfo(executable, argument);
                psi.Verb = "open";
                psi.UseShellExecute = true;
                prc.StartInfo = psi;
                prc.Start();
              }
              catch (Exception ex)
              {
                if (_logger != null)
                {
                  _logger.Error("StoreForward->PreviewItem: " + ex.ToString() + "\n" + ex.StackTrace);
                }
              }
            }
          }
        }
      }
    }

    public void DeleteFile(string folderName, string fileName)
    {
      try
      {
        string session = folderName;

        // Slashes and colons in the folder name become dashes, so "a/b:c" maps to "a-b-c" in both
        // folders.
        session = session.Replace('/', '-');
        session = session.Replace(':', '-');

        if (!string.IsNullOrEmpty(FolderLocation))
        {
          string folder = FolderLocation + "\\" + session;
          if (Directory.Exists(folder))
          {
            File.Delete(Path.Combine(folder, fileName));
          }
        }

        // Unlike AddItem, this does not skip a mirror that equals the main folder. One try block
        // covers both folders, so a failure in the main folder skips the mirror.
        if (UseMirrorStore && !string.IsNullOrEmpty(BackupFolder))
        {
          string folder = BackupFolder + "\\" + session;
          if (Directory.Exists(folder))
          {
            File.Delete(Path.Combine(folder, fileName));
          }
        }
      }
      catch (Exception ex)
      {
        if (_logger != null)
        {
          System.Windows.MessageBox.Show("Could not delete file from Mirror (Backup) folder");
          _logger.Error("StoreForward->DeleteFile: " + ex.Message + "\n" + ex.StackTrace);
        }
      }
    }

    /// <summary>
    /// Uses the same name mapping as DeleteFile, then removes the whole session folder from each
    /// location where it exists.
    /// </summary>
    public void DeleteFolder(string folderName)
    {
      try
      {
        //delete all files
        string session = folderName;

        session = session.Replace('/', '-');
        session = session.Replace(':', '-');

        if (!string.IsNullOrEmpty(FolderLocation))
        {
          string folder = FolderLocation + "\\" + session;
          if (Directory.Exists(folder))
          {
            DeleteFileAndDirectory(folder);
          }
        }

        if (UseMirrorStore && !string.IsNullOrEmpty(BackupFolder))
        {
          string folder = BackupFolder + "\\" + session;
          if (Directory.Exists(folder))
          {
            DeleteFileAndDirectory(folder);
          }
        }
      }
      catch (Exception ex)
      {
        if (_logger != null)
        {
          _logger.Error("StoreForward->DeleteFolder: " + ex.Message + "\n" + ex.StackTrace);
        }
      }
    }

    /// <summary>
    /// Deletes the top-level files one at a time, each failure logged separately, then deletes the
    /// folder recursively. The folder path, stripped of the main and mirror prefixes, gives the
    /// session name removed from the DICOM module's session list. For example, "D:\Store\S1" with
    /// FolderLocation "D:\Store" yields "S1". Called once per location, so the second call finds
    /// nothing left to remove.
    /// </summary>
    private void DeleteFileAndDirectory(string folderPath)
    {
      string mainLocation = string.Empty;
      string mirrorLocation = string.Empty;
      try
      {
        string[] files = Directory.GetFiles(folderPath);
        foreach (string file in files)
        {
          DeleteFile(file);
        }

        Directory.Delete(folderPath, true);

        if (!string.IsNullOrEmpty(FolderLocation))
        {
          mainLocation = FolderLocation + "\\";
        }

        if (UseMirrorStore && !string.IsNullOrEmpty(BackupFolder))
        {
          mirrorLocation = BackupFolder + "\\";
        }

        // string.Replace is case-sensitive here, so a prefix that differs only in case is not
        // stripped.
        string delPath = folderPath.Replace(mainLocation, "");
        if (mirrorLocation != string.Empty)
        {
          delPath = delPath.Replace(mirrorLocation, "");
        }

        CapSure2.Core.Dicom.Interfaces.IDicomPatient modulePatient = _core.ModuleManager.GetModule("CapSure2.Dicom") as CapSure2.Core.Dicom.Interfaces.IDicomPatient;
        if (modulePatient != null)
        {
          string sessionList = modulePatient.GetSessionList();
          // Only whole entries equal to the name are removed, so other names that contain it stay
          // intact. Collapsing ";;" tidies any gap left in the list.
          sessionList = string.Join(";", sessionList.Split(';').Where(s => s != delPath).ToArray());
          sessionList = sessionList.Replace(";;", ";");
          modulePatient.UpdateSessionList(sessionList);
        }
      }
      catch (Exception ex)
      {
        if (_logger != null)
        {
          _logger.Error("StoreForward->ShredFileAndDirectory: " + ex.Message + "\n" + ex.StackTrace);
        }
      }
    }

    /// <summary>
    /// Catches its own failure, so one locked file does not stop the loop in
    /// DeleteFileAndDirectory.
    /// </summary>
    private void DeleteFile(string fileName)
    {
      string fnameToDelete = fileName;
      try
      {
        File.Delete(fnameToDelete);
      }
      catch (Exception ex)
      {
        if (_logger != null)
        {
          _logger.Error("StoreForward->DeleteFile " + ex.Message + "\n" + ex.StackTrace);
        }
      }
    }

    /// <summary>
    /// Returns the top-level files of the session folder in the main store only. The list is empty
    /// when FolderLocation is unset, the folder is missing, or listing fails.
    /// </summary>
    public List<string> GetSessionFiles(string sessionName)
    {
      List<string> files = new List<string>();
      string sessionPath = string.Empty;

      if (!string.IsNullOrEmpty(FolderLocation))
      {
        // A sessionName that already contains FolderLocation (case-sensitive substring) is treated
        // as a full path. Otherwise the name is joined to the folder.
        if (sessionName.Contains(FolderLocation))
        {
          sessionPath = sessionName;
        }
        else
        {
          sessionPath = FolderLocation + "\\" + sessionName;
        }

        try
        {
          if (Directory.Exists(sessionPath))
          {
            files = Directory.GetFiles(sessionPath).ToList();
          }
          else
          {
            sessionPath = string.Empty;
          }
        }
        catch (Exception ex)
        {
          if (_logger != null)
          {
            _logger.Error("StoreForward->GetSessionFiles " + ex.ToString() + "\n" + ex.StackTrace);
          }
        }
      }

      return files;
    }     

    /// <summary>
    /// Returns null if the key cannot be created. If SessionList is missing or cannot be read, it
    /// is first set to an empty string and then read again.
    /// </summary>
    public static string ReadSessionRegistry()
    {
      object value = null;
      CapSure2.Core.QuickRegistry quickReg = new CapSure2.Core.QuickRegistry();
      if (quickReg.CreateKey("HKEY_CURRENT_USER", "Software\\LANLEDEX GROUP,LLC\\Sessions") && !quickReg.Error)
      {
        try
        {
          value = (string)quickReg.GetValue("SessionList");
          if (value == null)
          {
            quickReg.SetValue("SessionList", string.Empty);
            value = (string)quickReg.GetValue("SessionList");
          }
        }
        catch
        {
          quickReg.SetValue("SessionList", string.Empty);
          value = (string)quickReg.GetValue("SessionList");
        }
      }
      return (string)value;
    }

    /// <summary>
    /// Replaces the whole SessionList value with the given string. Failures to open the key or to
    /// write are ignored.
    /// </summary>
    public static void WriteSessionRegistry(string session)
    {
      CapSure2.Core.QuickRegistry quickReg = new CapSure2.Core.QuickRegistry();
      if (quickReg.OpenKey("HKEY_CURRENT_USER", "Software\\LANLEDEX GROUP,LLC\\Sessions", true) && !quickReg.Error)
      {
        try
        {
          quickReg.SetValue("SessionList", session);
        }
        catch
        {
        }
      }
    }


    /// <summary>
    /// These getters read the panel live, not the cached fields, so they reflect edits that no
    /// copying method has yet taken.
    /// </summary>
    public string GetFolderLocation()
    {
      return _settingsPanel.FolderLocation;
    }


    public string GetBackupFolder()
    {
      return _settingsPanel.BackupFolder;
    }

    public bool GetUseMirrorStore()
    {
      return _settingsPanel.UseMirrorStore;
    }

    #endregion
  }
}
