using System;
using System.Xml.Serialization;

namespace CyteBex.LicensingService
{
    /// <summary>Answer of the licence web service.</summary>
    public enum LicenseServiceStatus
    {
        Authenticated,
        InvalidKey,
        ProductIdMismatch,
        MachineIdMismatch,
        LicenseExpired,
        LicenseNotActive,
        InvalidRequest
    }

    /// <summary>
    /// Licence data as the web service sends it. Signature is the service's RSA signature over the
    /// other licence fields (see LicenseHandler).
    /// </summary>
    [XmlType(Namespace = LicenseService.NAMESPACE)]
    public class LicenseData3
    {
        public LicenseServiceStatus Status;
        public string ErrorMessage;
        public string LicenseKey;
        public string MachineId;
        public int ProductId;
        public int LicenseType;
        public bool IsActive;
        public bool PollServer;
        public DateTime ExpirationDate;
        public int NumericId;
        public string Signature;
    }
}
