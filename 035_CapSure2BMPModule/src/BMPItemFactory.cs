/*
 * Lets the session settings manager make BMP items. New items are snapped from acquisition, ECG
 * items are converted from a TIFF file path, and stored items are reloaded from disk. PDF items
 * are not produced.
 */
using CapSure2.Core.Session.Modules;

namespace CapSure2.BMPModule
{
    class BMPItemFactory : ISessionItemBaseFactory
    {
        #region ISessionItemBaseFactory Members

        public string Name
        {
            get { return "Bmp"; }
        }

        public ModuleItem CreateItem()
        {
            return new BMPItem();
        }
       /// <summary>
       /// The ECG flag is not used; the path goes to the TIFF-converting constructor.
       /// </summary>
       public ModuleItem CreateECGItem(string fileName, bool ECG)
        {
            return new BMPItem(fileName);
        }
       public ModuleItem CreatePDFItem(string fileName, bool PDF)
       {
           return null;
       }

        #endregion


        /// <summary>
        /// The item reads its bitmap back from the stored file.
        /// </summary>
        public ModuleItem CreateExistingItem(string fileName)
        {
            // GetFullPath resolves a relative name against the current directory, because the Uri
            // constructor needs an absolute path here.
            return new BMPItem(new System.Uri(System.IO.Path.GetFullPath(fileName)));
        }
    }
}
