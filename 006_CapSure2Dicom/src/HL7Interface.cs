using System;
using System.Net.Sockets;
using System.Text;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Registers new patients with the HL7 server (HL7Host/HL7Port of the panel view model) as an
    /// ADT^A04 message over MLLP.
    /// </summary>
    public class HL7Interface
    {
        /// <summary>
        /// HL7 versions; the number equals the version digits, so the stored setting ("251")
        /// parses back to the member.
        /// </summary>
        public enum HL7Versions
        {
            NA = 0,
            V251 = 251
        }

        private static readonly HL7Interface _instance = new HL7Interface();
        public static HL7Interface Instance { get { return _instance; } }

        private HL7Interface()
        {
        }

        public HL7Versions HL7Version { get; set; }
        public HL7Versions HL7Available { get; set; }

        /// <summary>
        /// The configured version with dots, e.g. "2.5.1"; "NA" when none.
        /// </summary>
        public string HL7VersionStr
        {
            get
            {
                if (HL7Version == HL7Versions.NA)
                    return "NA";
                return string.Join(".", ((int)HL7Version).ToString().ToCharArray());
            }
        }

        public bool IsHL7ConfigEntered
        {
            get
            {
                DicomPanelViewModel vm = DicomPanelViewModel.Instance;
                return !string.IsNullOrWhiteSpace(vm.HL7Host) && vm.HL7Port > 0 && HL7Version != HL7Versions.NA;
            }
        }

        /// <summary>
        /// The configured version when the HL7 server accepts a connection, else NA.
        /// </summary>
        public HL7Versions Check4HL7Availability()
        {
            if (!IsHL7ConfigEntered)
                return HL7Versions.NA;
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    IAsyncResult ar = client.BeginConnect(DicomPanelViewModel.Instance.HL7Host, DicomPanelViewModel.Instance.HL7Port, null, null);
                    if (ar.AsyncWaitHandle.WaitOne(3000) && client.Connected)
                        return HL7Version;
                }
            }
            catch (Exception ex)
            {
                DicomPanelViewModel.Instance.Logger.Error("HL7 server not available: " + ex.Message);
            }
            return HL7Versions.NA;
        }

        /// <summary>
        /// Sends ADT^A04 (register a patient) and reads the acknowledgement.
        /// </summary>
        public void SaveNewHL7Patient(Patient patient)
        {
            if (HL7Available == HL7Versions.NA)
                return;
            DicomPanelViewModel vm = DicomPanelViewModel.Instance;
            string now = DateTime.Now.ToString("yyyyMMddHHmmss");
            string msg = "MSH|^~\\&|CapSure2|" + vm.InstitutionName + "|||" + now + "||ADT^A04^ADT_A01|" + now + "|P|" + HL7VersionStr + "\r" +
                "EVN|A04|" + now + "\r" +
                "PID|1||" + patient.PatientID + "||" + patient.LastName + "^" + patient.FirstName + "||" + patient.DateOfBirth.ToString("yyyyMMdd") +
                "|" + patient.Gender + "|||" + patient.Address.AddressLine1 + "^" + patient.Address.AddressLine2 + "^" + patient.Address.City + "^" +
                patient.Address.StateOrProvince + "^" + patient.Address.ZipCode + "^" + patient.Address.Country + "||" + patient.PhoneNumber + "\r";
            try
            {
                using (TcpClient client = new TcpClient(vm.HL7Host, vm.HL7Port))
                {
                    NetworkStream stream = client.GetStream();
                    stream.ReadTimeout = 10000;
                    byte[] body = Encoding.UTF8.GetBytes(msg);
                    byte[] frame = new byte[body.Length + 3];
                    frame[0] = 0x0b;
                    Buffer.BlockCopy(body, 0, frame, 1, body.Length);
                    frame[frame.Length - 2] = 0x1c;
                    frame[frame.Length - 1] = 0x0d;
                    stream.Write(frame, 0, frame.Length);
                    byte[] ack = new byte[4096];
                    int n = stream.Read(ack, 0, ack.Length);
                    string reply = Encoding.UTF8.GetString(ack, 0, n);
                    if (reply.Contains("MSA|AA"))
                        vm.Logger.Info("HL7 patient registered: " + patient.PatientID);
                    else
                        vm.Logger.Error("HL7 patient registration not accepted: " + reply.Trim('\x0b', '\x1c', '\r'));
                }
            }
            catch (Exception ex)
            {
                vm.Logger.Error("HL7 patient registration failed: " + ex.Message);
            }
        }
    }
}
