/*
 * Contract for a patient session that is also a WPF control: patient and study identifiers, series
 * and image counters, and creating items of several kinds. It also covers deleting and previewing
 * items by name, stepping through and acting on the selected image, and listing the session's
 * files.
 */
using System.Collections.Generic;

namespace CapSure2.Core.Session.Service
{
    public interface IBaseSession : UserInterface.IWpfControl
    {
        string PatientName { get; }
        string PatientID { get; }
        bool StartedFromMDLive { get; }
        string PreviousSeriesUID { get; set; }
        string PreviousModality { get; set; }
        int SeriesCount { get; set; }
        int ImageInSeriesCount { get; set; }
        string SessionName { get; }
        string FolderName { get; }
        string StudyUID { get; set; }
        IBaseItem CreateItem();
        IBaseItem CreateItem(string fileName);
        IBaseItem CreateECGItem(string fileName);
        IBaseItem CreatePDFItem(string fileName);
        void DeleteItem(string itemName);
        void PreviewItem(string itemName);
        void DiscontinueMDLiveSession();
        void SendImagesToMDLive();
        bool CVL_ImageSelected { get; }
        void SelectNextImage();
        void SelectPreviousImage();
        void ViewSelectedImage(bool view);
        void DeleteSelectedImage();
        List<string> GetSessionFiles();
        void SetSessionItems();
    }
}
