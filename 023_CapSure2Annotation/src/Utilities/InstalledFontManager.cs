using System.Collections.Generic;
using System.Windows.Media;

namespace CapSure2.Annotation.Utilities
{
    class InstalledFontManager : List<FontFamily>
    {
        public InstalledFontManager()
        {
            AddRange(Fonts.SystemFontFamilies);
        }

        /// <summary>
        /// Returns the position of the named family among the system fonts, or 0 when the name is
        /// null or not installed, so callers always get a usable index.
        /// </summary>
        public int IndexOf(string familyName)
        {
            if (familyName != null)
            {
                FontFamily family = new FontFamily(familyName);

                if (Contains(family))
                {
                    return IndexOf(family);
                }
            }

            // Couldn't find the font; return 0 for the first font in our
            // list or a sane default.
            return 0;
        }
    }
}
