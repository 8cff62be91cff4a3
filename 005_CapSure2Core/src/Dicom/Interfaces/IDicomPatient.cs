/*
 * Contract for the patient and session service: patient name and ID in read-only and editable
 * forms, a session list passed around as strings, and vital signs taken from a device or entered
 * by hand. It also covers the workflow control window, visibility per tab index, ending sessions
 * and saving settings.
 */
using System.Windows;

namespace CapSure2.Core.Dicom.Interfaces
{
    /// <summary>
    /// Interface for the Dicom Service
    /// </summary>
	public interface IDicomPatient
	{
		string GetPatientName { get; }
		string GetPatientId { get; }
        string GetEditablePatientName { get; }
        string GetEditablePatientId { get; }
        void SetVisibilityByTabIndex(int tabIndex, bool visible);
        void ActivateNewPatient();
        void EndSession();
        void DiscontinueWorklist();
        void WebLogout();
        void UpdateSessionRegistry(string session);
        string GetSessionList();
        void UpdateSessionList(string sessions);
        void StartDicomTimers();
        void ImageTaken(bool value);
        bool DisplayOSD { get; set; }
        bool ShowVitalSigns();
        void ToggleShowValuesState();
        bool AreVitalsValuesLocked(); 
        void ClearVitalsValues(bool value);
        int GetSelectedVitalsDevice();
        bool GetBPFromDeviceChecked();
        bool GetTempFromDeviceChecked();
        bool GetTempInFahrenheitChecked();
        bool GetSpO2FromDeviceChecked();
        bool GetPulseFromDeviceChecked();
        string GetBPManualEnteredData();
        string GetTempManualEnteredData();
        string GetSpO2ManualEnteredData();
        string GetPulseRateManualEnteredData();
        string GetAllManualEnteredVitalsData();
        void SaveValsToRegistry();
        void WorkflowManagementWindowPosition(double top, double left);
        void ShowWorkflowControlWindow();
        bool IsWorkflowWindowVisible();
        void WorkflowNext();
        /// <summary>
        /// Vitals go out as separate values; temperature is a decimal, while the other readings are
        /// whole numbers.
        /// </summary>
        void SendVitalsToCVL(int sys, int dia, decimal temp, int spo2, int pulse);
        void SaveSettings();
    }
}
