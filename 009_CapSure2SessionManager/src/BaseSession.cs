using System.Windows;

namespace CapSure2.SessionManager
{
    /// <summary>
    /// Patient, naming and DICOM series data of a capture session, and the session panel that
    /// shows it (SessionUserControl).
    /// </summary>
    public class BaseSession
    {
        protected SessionUserControl control = new SessionUserControl();

        public string PatientName { get; private set; }

        public string PatientID { get; private set; }

        public bool StartedFromMDLive { get; set; }

        public string PreviousSeriesUID { get; set; }

        public string PreviousModality { get; set; }

        public int SeriesCount { get; set; }

        public int ImageInSeriesCount { get; set; }

        public string StudyUID { get; set; }

        public string SessionName { get; set; }

        /// <summary>
        /// The session name (date and time) with '/' and ':' turned into '-', as the store names
        /// the session folder.
        /// </summary>
        public string FolderName
        {
            get { return SessionName.Replace('/', '-').Replace(':', '-'); }
        }

        /// <summary>
        /// Shows the End Session and Discontinue buttons of the session panel (sessions with a
        /// patient).
        /// </summary>
        public bool PanelButtons
        {
            get { return control.sessionButtonsPanel.Visibility == Visibility.Visible; }
            set { control.sessionButtonsPanel.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public void SetPatientNameAndID(string name, string id)
        {
            PatientName = name;
            PatientID = id;
        }

        public UIElement Control
        {
            get { return control; }
        }
    }
}
