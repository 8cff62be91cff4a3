/*
 * Keeps an in-memory set of allowed link keys loaded from links.txt in the working directory and
 * answers membership checks against it. CheckLinkByFile reads the file once when constructed, then
 * hands the path to FileWatcher, which turns file-system notifications into a FileUpdated event
 * only when the file can be opened for reading. Each such event makes CheckLinkByFile clear and
 * rebuild the whole set. One lock guards the set, so Check never reads it while a reload is in
 * progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace TURNServer
{
    /// <summary>
    /// Raises FileUpdated when the watched file is created, written to or renamed, but only if the
    /// file can then be opened for reading.
    /// </summary>
    class FileWatcher
    {
        private Action<string> _logMethod;
        private FileSystemWatcher _fsw;

        public event EventHandler FileUpdated;

        public FileWatcher(string filepath)
        {
            string path = Path.GetDirectoryName(filepath);
            string filename = Path.GetFileName(filepath);

            _fsw = new FileSystemWatcher();
            _fsw.Path = path;
            _fsw.Filter = filename;
            _fsw.NotifyFilter = NotifyFilters.FileName
                              | NotifyFilters.DirectoryName
                              | NotifyFilters.LastWrite
                              | NotifyFilters.CreationTime;

            _fsw.Created += fsw_Changed;
            _fsw.Changed += fsw_Changed;
            _fsw.Renamed += fsw_Changed;
        }

        public void SetLog(Action<string> logMethod)
        {
            _logMethod = logMethod;
        }

        public void StartWatching()
        {
            _fsw.EnableRaisingEvents = true;
        }

        public void StopWatching()
        {
            _fsw.EnableRaisingEvents = false;
        }

        private void Log(string message)
        {
            if (_logMethod != null)
            {
                _logMethod(message);
            }
        }

        private void OnFileUpdated(EventArgs e)
        {
            if (FileUpdated != null)
            {
                FileUpdated(this, e);
            }
        }

        /// <summary>
        /// Opens and immediately closes the file with FileShare.ReadWrite, so a file another
        /// process still holds open for writing can count as ready; any open failure, such as a
        /// missing file or an exclusive lock, returns false without logging.
        /// </summary>
        private bool IsFileReady(string filepath) 
        {
            try 
            { 
                using (File.Open(filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) 
                { 
                    return true;
                }
            }
            catch 
            {
                // don't log anything since this is supposed to still report not ready just it hasn't writeen to flle in a while
            }

            return false;
        }

        /// <summary>
        /// Runs on a FileSystemWatcher thread, not the caller's. A file that cannot be opened yet
        /// raises no FileUpdated, so that change is picked up only if a later event for the file
        /// arrives.
        /// </summary>
        private void fsw_Changed(object sender, FileSystemEventArgs e)
        {
            Log("FileWatcher.fsw_Changed() - changed type:" + e.ChangeType.ToString());

            if (e.ChangeType == WatcherChangeTypes.Created ||
                e.ChangeType == WatcherChangeTypes.Changed ||
                e.ChangeType == WatcherChangeTypes.Renamed ||
                e.ChangeType == WatcherChangeTypes.Deleted)
            {
                if (IsFileReady(e.FullPath))
                {
                    OnFileUpdated(new EventArgs());
                }
            }
        }
    }

    /// <summary>
    /// Implements ILinkChecker by looking keys up in the set loaded from the links file;
    /// TryParseKey decides which key types can actually be loaded.
    /// </summary>
    class CheckLinkByFile<TKey> : ILinkChecker<TKey>
    {
        #region properties

        private FileWatcher _fileWatcher;
        private Action<string> _logMethod;
        private HashSet<TKey> _availableLinks;
        private object _al_Lock;
        private string FILE;

        #endregion

        #region constructor

        public CheckLinkByFile()
        {
            _availableLinks = new HashSet<TKey>();
            _al_Lock = new object();

            // Resolved against the process's current directory at construction time, so the file
            // read depends on where the server was started from, not where the executable lives.
            FILE = Path.Combine(Directory.GetCurrentDirectory(), "links.txt");

            // populate links based on the available links in the file
            UpdateFromFile();

            // watch the links file
            _fileWatcher = new FileWatcher(FILE);
            _fileWatcher.FileUpdated += _fileWatcher_FileUpdated;
            _fileWatcher.StartWatching();
        }

        private void Log(string message)
        {
            if (_logMethod != null)
            {
                _logMethod(message);
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Also passes the logger to the watcher. The initial load in the constructor runs before
        /// any logger can be set, so its errors are not logged.
        /// </summary>
        public void SetLog(Action<string> logMethod)
        {
            _logMethod = logMethod;
            _fileWatcher.SetLog(logMethod);
        }

        public bool Check(TKey key)
        {
            bool ret = false;
            lock (_al_Lock)
            {
                ret = _availableLinks.Contains(key);   
            }
            return ret;
        }

        #endregion

        #region private methods

        private void _fileWatcher_FileUpdated(object sender, EventArgs e)
        {
            UpdateFromFile();
        }

        private void UpdateFromFile()
        {
            try
            {
                lock (_al_Lock)
                {
                    // Clearing happens before the file is opened, so if opening fails the set
                    // stays empty and every Check returns false until a later successful reload;
                    // an exception partway through reading leaves only the keys read so far.
                    _availableLinks.Clear();
                    using (Stream stream = File.Open(FILE, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        StreamReader sr = new StreamReader(stream);
                        string line = "";
                        while ((line = sr.ReadLine()) != null)
                        {
                            TKey key;
                            // Lines that do not parse are skipped, so blank or bad lines do not
                            // stop the rest of the file from loading.
                            if (TryParseKey(line, out key))
                            {
                                _availableLinks.Add(key);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log("CheckLinkByFile.UpdateFromFile() threw exception: " + e.Message + ";" + e.StackTrace);
            }
        }

        /// <summary>
        /// Only decimal keys are handled: a line such as "12.5" becomes 12.5m through
        /// decimal.TryParse with the current culture, then is cast back to TKey. Any other TKey
        /// logs once per line and returns false, so no keys are loaded.
        /// </summary>
        private bool TryParseKey(string line, out TKey key)
        {
            Type tkeyType = typeof(TKey);
            key = default(TKey);
            try
            {
                bool converted = false;

                if (tkeyType == typeof(decimal))
                {
                    decimal d = 0;
                    if (decimal.TryParse(line, out d))
                    {
                        key = (TKey)Convert.ChangeType(d, tkeyType);
                        converted = true;
                    }
                    else 
                    {
                        Log("CheckLinkByFile.TryParseKey().decimal - failed to convert: " + line);
                    }
                }
                else
                {
                    Log("CheckLinkByFile.TryParseKey() Unhandled key type:" + tkeyType.ToString());
                }
                return converted;
            }
            catch (Exception e)
            {
                Log("CheckLinkByFile.TryParseKey() threw exception:" + e.Message + ";" + e.StackTrace);
            }
            return false;
        }

        #endregion
    }
}
