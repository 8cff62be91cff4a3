using System.Collections.Generic;

namespace CapSure2.Core.Session.Service
{
	/// <summary>
	/// Has the same signature as SessionEventHandler; the events below use SessionEventHandler.
	/// </summary>
	public delegate void   LockEventHandler(IBaseSession session);
    public delegate void   SessionEventHandler(IBaseSession session);

	public interface ISessionManager
	{
		event SessionEventHandler ActiveSessionLocking;
		event SessionEventHandler ActiveSessionUnlocked;

		/// <summary>
		/// Creates a new session.
		/// Serves as a template for new session interfaces.
		/// The 'ActiveSession' property is NOT reset to the newly created session.
		/// Call 'SetItemBaseFactory' to set the sessions item factory.
		/// </summary>
		/// <returns>A newly created session.</returns>
		IBaseSession CreateSession();
		/// <summary>
		/// Overloads also take the patient name and id, and optionally a session name, in that
		/// order.
		/// </summary>
		IBaseSession CreateSession(string patientName, string patientID);
        IBaseSession CreateSession(string sessionName, string patientName, string patientID);
		void DeleteSession(IBaseSession session);
		void DeleteSessionFile(IBaseSession session, string fileName);
		/// <summary>
		/// Settable, so callers switch sessions through this property; CreateSession never sets it.
		/// </summary>
		IBaseSession ActiveSession { get; set; }
        /// <summary>
        /// HasPACS, StoreFailed and SingleImagePerSeries are plain flags with public setters.
        /// </summary>
        bool HasPACS { get; set; }
        List<string> GetAnySessionFiles(string sessionName);
        Modules.IModuleSessionManager SettingsManager { get; }
		bool StoreFailed { get; set; }
        bool SingleImagePerSeries { get; set; }
        void SaveSettings();
	}
}
