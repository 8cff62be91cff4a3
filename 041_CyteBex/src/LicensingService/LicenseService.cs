using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace CyteBex.LicensingService
{
    /// <summary>
    /// Client of the licence web service (SOAP 1.1, document/literal, LicenseService.asmx). The
    /// service answers each request with a LicenseData3; Status tells whether it authenticated.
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
        /// Authenticates a licence key for this machine and product; on success the answer carries
        /// the signed licence data.
        /// </summary>
        [SoapDocumentMethod(NAMESPACE + "AuthenticateLicense3", RequestNamespace = NAMESPACE, ResponseNamespace = NAMESPACE,
            Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public LicenseData3 AuthenticateLicense3(string licenseKey, string machineId, int productId, string productVersion)
        {
            object[] results = Invoke("AuthenticateLicense3", new object[] { licenseKey, machineId, productId, productVersion });
            return (LicenseData3)results[0];
        }
    }
}
