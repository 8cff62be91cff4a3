// Stand-in for WPFLocalizeExtension.Providers.ResxLocalizationProvider (WPFLocalizeExtension is not
// served by any registry here): resolves "Assembly:Dictionary:Key" from the .resx resources named
// <Dictionary> in that assembly, in LocalizeDictionary's culture.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace WPFLocalizeExtension.Providers
{
    public class ResxLocalizationProvider
    {
        private static readonly Dictionary<string, ResourceManager> _managers = new Dictionary<string, ResourceManager>();

        /// <summary>Returns the resource object, or null when the key, dictionary or assembly is not found.</summary>
        public static object GetLocalizedObject(string fullKey, CultureInfo culture)
        {
            string[] parts = (fullKey ?? "").Split(':');
            if (parts.Length != 3)
                return null;
            try
            {
                ResourceManager rm = GetManager(parts[0], parts[1]);
                return rm == null ? null : rm.GetObject(parts[2], culture);
            }
            catch (MissingManifestResourceException)
            {
                return null;
            }
        }

        private static ResourceManager GetManager(string assemblyName, string dictionary)
        {
            string id = assemblyName + ":" + dictionary;
            lock (_managers)
            {
                ResourceManager rm;
                if (_managers.TryGetValue(id, out rm))
                    return rm;
                Assembly asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName);
                if (asm == null)
                {
                    try { asm = Assembly.Load(assemblyName); }
                    catch { return null; }
                }
                string res = asm.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("." + dictionary + ".resources"));
                rm = res == null ? null : new ResourceManager(res.Substring(0, res.Length - ".resources".Length), asm);
                _managers[id] = rm;
                return rm;
            }
        }
    }
}
