/*
 * Lets the session's settings manager turn requests into PNGItem instances. CreateItem snaps a new
 * frame, CreateECGItem converts a TIFF file, and CreateExistingItem reloads a stored PNG; PDF
 * requests return null.
 */
using CapSure2.Core.Session.Modules;

namespace CapSure2.PNGModule
{
    class PNGItemFactory : ISessionItemBaseFactory
    {
        #region ISessionItemBaseFactory Members

        public string Name
        {
            get { return "Png"; }
        }

        public CapSure2.Core.Session.Modules.ModuleItem CreateItem()
        {
            return new PNGItem();
        }
        /// <summary>
        /// The ECG flag is not read; the file is always converted as TIFF.
        /// </summary>
        public CapSure2.Core.Session.Modules.ModuleItem CreateECGItem(string fileName,bool ECG)
        {
            return new PNGItem(fileName);
        }

        public CapSure2.Core.Session.Modules.ModuleItem CreatePDFItem(string fileName, bool PDF)
        {
            return null;
        }

        /// <summary>
        /// The item reads its bitmap back from the stored file.
        /// </summary>
        public CapSure2.Core.Session.Modules.ModuleItem CreateExistingItem(string fileName)
        {
            // GetFullPath makes the path absolute, because the Uri string constructor throws
            // UriFormatException on a relative path.
            return new PNGItem(new System.Uri(System.IO.Path.GetFullPath(fileName)));
        }

        #endregion
    }
}
