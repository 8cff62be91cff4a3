/*
 * Keeps the system's installed font families, read once at construction, and looks them up by
 * name; a null or unmatched name returns index 0.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Markup;

namespace CapSure2.DrawingTool.Utilities
{
    class InstalledFontManager : List<FontFamily>
    {
        public int IndexOf(string familyName)
        {
            if (familyName != null)
            {
                FontFamily familyKey = new FontFamily(familyName);
                if (this.Contains(familyKey))
                    return IndexOf(familyKey);
            }
            return 0;
        }
       public InstalledFontManager() : base()
       {
        AddRange(Fonts.SystemFontFamilies);
      }
    }
}
