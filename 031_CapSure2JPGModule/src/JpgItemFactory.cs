/*
 * Builds JPGItem instances for the session manager under the name "Jpg". It creates new snapped
 * items, converts TIFF files, and reloads stored files. It makes no PDF items.
 */
using CapSure2.Core.Session.Modules;

namespace CapSure2.JPGModule
{
    public class JpgItemFactory : ISessionItemBaseFactory
    {
        /**********************************************************************
         * ISessionItemBaseFactory members
         *********************************************************************/
        #region ISessionItemBaseFactory members
        public string Name
        {
            get
            {
                return "Jpg";
            }
        }


        public ModuleItem CreateItem()
        {
            return new JPGItem();
        }

        /// <summary>
        /// The flag is not read; the file goes to the constructor that decodes it as TIFF.
        /// </summary>
        public ModuleItem CreateECGItem(string fileName, bool ECG)
        {
            return new JPGItem(fileName);
        }

        public ModuleItem CreatePDFItem(string fileName, bool PDF)
        {
            // Returns null, since this factory makes no PDF items.
            return null;
        }

        /// <summary>
        /// The item reads its bitmap back from the stored file.
        /// </summary>
        public ModuleItem CreateExistingItem(string fileName)
        {
            // A relative name is resolved against the current directory to build the absolute Uri.
            return new JPGItem(new System.Uri(System.IO.Path.GetFullPath(fileName)));
        }
        #endregion
    }
}
