using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace EvmeVik.LicensingService
{
    /// <summary>
    /// Client of the licence web service (SOAP 1.1, document/literal, LicenseService.asmx); its
    /// address is Settings.Default.EvmeVik_LicensingService_LicenseService.
    /// </summary>
    [WebServiceBinding(Name = "LicenseServiceSoap", Namespace = LicenseService.NAMESPACE)]
    [DesignerCategory("code")]
    public class LicenseService : SoapHttpClientProtocol
    {
        public const string NAMESPACE = "http://tempuri.org/";

        public LicenseService(string url)
        {
            Url = url;
        }

        /// <summary>
        /// Asks the service about a licence key for this machine and product; when Status is
        /// Authenticated the answer carries the licence data signed by the service.
        /// </summary>
        [SoapDocumentMethod(NAMESPACE + "AuthenticateLicense4", RequestNamespace = NAMESPACE, ResponseNamespace = NAMESPACE,
            Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public LicenseData4 AuthenticateLicense4(string licenseKey, string machineId, int productId)
        {
            object[] results = Invoke("AuthenticateLicense4", new object[] { licenseKey, machineId, productId });
            return (LicenseData4)results[0];
        }
    }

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
    /// Licence data as the service sends it; License.lic holds it as XML. Signature is the
    /// service's RSA (SHA-1) signature over the other licence fields (LicenseHandler.GetSignedText).
    /// </summary>
    [XmlType(Namespace = LicenseService.NAMESPACE)]
    public class LicenseData4
    {
        public LicenseServiceStatus Status;
        public string ErrorMessage;
        public string LicenseKey;
        public string MachineId;
        public int ProductId;
        public string ProductName;
        public string InstitutionAssignedTo;
        public int LicenseType;
        public DateTime ExpirationDate;
        public LicenseAppData[] Apps;
        public string Signature;
    }
}
