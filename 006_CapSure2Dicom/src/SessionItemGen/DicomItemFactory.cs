/*
 * Date: 2 Apr 2010
 * Purpose: To invoke the DICOM ModuleItem (Capsure procedure to export DICOM)
 */
using System;
using System.Linq;
using CapSure2.Core;
using CapSure2.Core.Session.Modules;

namespace CapSure2.Dicom.SessionItemGen
{
    /// <summary>
    /// The DicomItemFactory creates the DicomItem module items.
    /// </summary>
    class DicomItemFactory : ISessionItemBaseFactory
    {
        /// <summary>
        /// Name of the module created by this factory.
        /// </summary>
        const string _name = "DICOM";

        /// <summary>
        /// Contains a pointer to the main application.
        /// </summary>
        ICore _core;

        /// <summary>
        /// Property to retrieve the Name of this class.
        /// </summary>
        public String Name { get { return _name; } }

        /// <summary>
        /// Contructor sets the pointer to the main app.
        /// </summary>
        /// <param name="core"></param>
        public DicomItemFactory(ICore core) { _core = core; }

        /// <summary>
        /// Method to create a new DicomItem object.
        /// </summary>
        /// <returns>new DicomItem</returns>
        public ModuleItem CreateItem() { return new DicomItem(_core); }

        /// <summary>
        /// Create an existing item by its ECG filename.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="ECG"></param>
        /// <returns></returns>
        public ModuleItem CreateECGItem(string fileName, bool ECG)
        {
            // The same bool slot serves as the ECG flag here and the PDF flag in CreatePDFItem, so
            // both factory calls reach the same DicomItem constructor overload.
            return new DicomItem(fileName, ECG, _core);
        }
        /// <summary>
        /// Create an existing item by its PDF filename.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="PDF"></param>
        /// <returns></returns>
        public ModuleItem CreatePDFItem(string fileName, bool PDF) { return new DicomItem(fileName, PDF, _core); }

        /// <summary>
        /// Create a new DicomItem from an existing DicomItem file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public ModuleItem CreateExistingItem(string fileName) { return new DicomItem(fileName, (ICore)null); }
    }
}
