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
        /// The flag is not read; fileName must be a TIFF because JPGItem decodes it with the TIFF
        /// decoder.
        /// </summary>
        public ModuleItem CreateECGItem(string fileName, bool ECG)
        {
            return new JPGItem(fileName);
        }

        /// <summary>
        /// This factory does not build PDF items.
        /// </summary>
        public ModuleItem CreatePDFItem(string fileName, bool PDF)
        {
            return null;
        }

        /// <summary>
        /// fileName is not read; the result is the same as CreateItem and snaps a new frame if
        /// acquisition is available.
        /// </summary>
        public ModuleItem CreateExistingItem(string fileName)
        {
            return new JPGItem();
        }
        #endregion
    }
}
