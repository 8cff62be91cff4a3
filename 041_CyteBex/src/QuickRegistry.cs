using System;
using System.Security;
using Microsoft.Win32;

namespace CapSure2.Core
{
    /// <summary>
    /// Registry helper that walks keys from one "current" key. Hives are named by their full names
    /// ("HKEY_CURRENT_USER", "HKEY_LOCAL_MACHINE", ...). A failed open leaves the current key as it
    /// was; Error tells whether the last call failed with an exception (e.g. access denied).
    /// </summary>
    public class QuickRegistry
    {
        private RegistryKey _currentKey = null;

        public bool Error { get; private set; }

        private static RegistryKey GetHive(string hive)
        {
            switch (hive)
            {
                case "HKEY_CURRENT_USER": return Registry.CurrentUser;
                case "HKEY_LOCAL_MACHINE": return Registry.LocalMachine;
                case "HKEY_CLASSES_ROOT": return Registry.ClassesRoot;
                case "HKEY_USERS": return Registry.Users;
                case "HKEY_CURRENT_CONFIG": return Registry.CurrentConfig;
                default: throw new ArgumentException("Unknown registry hive: " + hive);
            }
        }

        private bool SetCurrent(Func<RegistryKey> open)
        {
            Error = false;
            try
            {
                RegistryKey key = open();
                if (key == null)
                    return false;
                if (_currentKey != null)
                    _currentKey.Close();
                _currentKey = key;
                return true;
            }
            catch
            {
                Error = true;
                return false;
            }
        }

        /// <summary>Opens hive\subKey and makes it the current key.</summary>
        public bool OpenKey(string hive, string subKey, bool writable = false)
        {
            return SetCurrent(() => OpenSubKey(GetHive(hive), subKey, writable));
        }

        /// <summary>Opens a sub-key of the current key and makes it the current key.</summary>
        public bool OpenKeyFromCurrentKey(string name, bool writable = false)
        {
            return _currentKey != null && SetCurrent(() => OpenSubKey(_currentKey, name, writable));
        }

        /// <summary>
        /// A key asked for writable that this user may only read (HKLM for a standard Windows user)
        /// is opened read-only, so its values can still be read; writing to it then fails.
        /// </summary>
        private static RegistryKey OpenSubKey(RegistryKey key, string name, bool writable)
        {
            try
            {
                return key.OpenSubKey(name, writable);
            }
            catch (Exception e) when (writable && (e is SecurityException || e is UnauthorizedAccessException))
            {
                return key.OpenSubKey(name, false);
            }
        }

        /// <summary>Creates (or opens) hive\subKey writable and makes it the current key.</summary>
        public bool CreateKey(string hive, string subKey)
        {
            return SetCurrent(() => GetHive(hive).CreateSubKey(subKey));
        }

        /// <summary>Creates (or opens) a sub-key of the current key; it becomes current when makeCurrent is set.</summary>
        public bool CreateKey(string name, bool writable, bool makeCurrent)
        {
            if (_currentKey == null)
                return false;
            if (makeCurrent)
                return SetCurrent(() => _currentKey.CreateSubKey(name, writable ? RegistryKeyPermissionCheck.ReadWriteSubTree : RegistryKeyPermissionCheck.Default));
            return Try(() => _currentKey.CreateSubKey(name).Close());
        }

        private bool Try(Action action)
        {
            Error = false;
            try
            {
                action();
                return true;
            }
            catch
            {
                Error = true;
                return false;
            }
        }

        /// <summary>True when the current key has a sub-key of that name.</summary>
        public bool DoesKeyExist(string name)
        {
            if (_currentKey == null)
                return false;
            bool exists = false;
            Try(() =>
            {
                using (RegistryKey key = _currentKey.OpenSubKey(name, false))
                    exists = key != null;
            });
            return exists;
        }

        /// <summary>Value of the current key, or null when there is no such value or no current key.</summary>
        public object GetValue(string name)
        {
            object value = null;
            if (_currentKey != null)
                Try(() => value = _currentKey.GetValue(name));
            return value;
        }

        public bool SetValue(string name, object value)
        {
            return _currentKey != null && Try(() => _currentKey.SetValue(name, value));
        }

        public string[] GetValueNames()
        {
            string[] names = new string[0];
            if (_currentKey != null)
                Try(() => names = _currentKey.GetValueNames());
            return names;
        }

        /// <summary>Deletes hive\subKey (with its sub-keys when recursive); a missing key is no error.</summary>
        public bool DeleteRootKey(string hive, string subKey, bool recursive)
        {
            return Try(() =>
            {
                if (recursive)
                    GetHive(hive).DeleteSubKeyTree(subKey, false);
                else
                    GetHive(hive).DeleteSubKey(subKey, false);
            });
        }

        /// <summary>Closes the current key, writing it out first when flush is set.</summary>
        public void Close(bool flush)
        {
            if (_currentKey == null)
                return;
            Try(() =>
            {
                if (flush)
                    _currentKey.Flush();
                _currentKey.Close();
            });
            _currentKey = null;
        }
    }
}
