// Stand-in for WPFLocalizeExtension.Engine.LocalizeDictionary (WPFLocalizeExtension is not served
// by any registry here): holds the culture the lookups use.
using System.Globalization;

namespace WPFLocalizeExtension.Engine
{
    public class LocalizeDictionary
    {
        private static LocalizeDictionary _instance;

        public static LocalizeDictionary Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new LocalizeDictionary();
                return _instance;
            }
        }

        /// <summary>Culture of every lookup; starts as the UI culture of the thread.</summary>
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentUICulture;
    }
}
