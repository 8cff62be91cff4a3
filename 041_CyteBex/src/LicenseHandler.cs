using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Services.Protocols;
using System.Xml;

using CyteBex.LicensingService;

namespace CyteBex
{
    public enum LicenseType
    {
        None,
        ExpiryDate,
        OneTimeUse,
        NoExpiration
    }

    public enum VerifyLicenseResult
    {
        Failed,
        Success,
        Invalid,
        CorruptFile,
        BadRsaKeys,
        Deactivated,
        Expired,
        UnableToConnectToLicServer
    }

    public enum AuthenticateLicenseStatus
    {
        Authenticated,
        /// <summary>The licence service answered and refused the key (errorMsg holds its text).</summary>
        Refused,
        UnableToConnect,
        /// <summary>The service authenticated, but its licence data could not be verified or saved.</summary>
        Failed
    }

    /// <summary>
    /// Licence client of CapSure2: reads and verifies License.lic, asks the licence web service,
    /// activates a key and identifies this machine. Each answer of the service is recorded through
    /// LastLicServiceAccessHandler.
    ///
    /// License.lic: &lt;License&gt; with the elements LicenseKey, MachineId, ProductId, LicenseType,
    /// IsActive, PollServer, ExpirationDate (yyyy-MM-dd), NumericId and Signature; Signature is the
    /// licence service's RSA (SHA-256) signature over the other element texts joined with '|'.
    /// </summary>
    public class LicenseHandler
    {
        // Placeholders, as CryptoEngine.KEY: the publisher's RSA public key (XML) that verifies
        // License.lic, and the secret that derives the verification key from the security key.
        private const string LICENSE_PUBLIC_KEY = "YOUR_LICENSE_PUBLIC_KEY";
        private const string VERIFICATION_SECRET = "YOUR_VERIFICATION_SECRET";

        private const int SERVICE_TIMEOUT_MS = 30000;

        private static readonly string[] SIGNED_ELEMENTS = { "LicenseKey", "MachineId", "ProductId", "LicenseType", "IsActive", "PollServer", "ExpirationDate", "NumericId" };

        private Guid _securityKey;
        private string _licMachineId;
        private int _licProductId;
        private string _signedText;
        private string _signature;

        public bool runningVistA;

        public LicenseType _licenseType;
        public bool _isActive;
        public bool _pollServer;
        /// <summary>End of the licence's last day; always holds a value.</summary>
        public DateTime _expirationDate;
        public int _daysLeft;
        public Guid _licenseKey;
        public int _numericId;

        public LicenseHandler(Guid securityKey)
        {
            _securityKey = securityKey;
            ClearLicenseData();
        }

        /// <summary>
        /// Product id from the installer's ProductId string: the product name gives the full
        /// edition (2), the name followed by "Vista" the Vista edition (1); anything else -1.
        /// </summary>
        public static int GetProductId(string prodIdString, string productName)
        {
            string id = (prodIdString ?? "").Trim();
            if (string.Equals(id, productName, StringComparison.OrdinalIgnoreCase))
                return 2;
            if (string.Equals(id, productName + "Vista", StringComparison.OrdinalIgnoreCase))
                return 1;
            return -1;
        }

        /// <summary>Answer to the caller's security key, derived with VERIFICATION_SECRET.</summary>
        public Guid GetVerificationKey()
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(VERIFICATION_SECRET)))
            {
                return ToGuid(hmac.ComputeHash(_securityKey.ToByteArray()));
            }
        }

        public string GetMachineIdUnencrypted()
        {
            string machine = Environment.MachineName.ToUpperInvariant() + "|" + Environment.ProcessorCount + "|" + Environment.OSVersion.Platform;
            using (SHA1 sha = SHA1.Create())
            {
                return ToGuid(sha.ComputeHash(Encoding.UTF8.GetBytes(machine))).ToString().ToUpperInvariant();
            }
        }

        /// <summary>The encrypted machine id as digits (three per byte), for activation by phone.</summary>
        public string MachineId2EncryptedNumericString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Convert.FromBase64String(CryptoEngine.Encrypt(GetMachineIdUnencrypted(), true)))
            {
                sb.Append(b.ToString("D3"));
            }
            return sb.ToString();
        }

        public string GetLasLicServiceAccessRegistryValueName(int productId)
        {
            return "Lval" + productId.ToString();
        }

        public bool LicenseFileExists(string licFilePath)
        {
            return File.Exists(licFilePath);
        }

        /// <summary>Reads License.lic into the licence fields; false (fields cleared) when missing or malformed.</summary>
        public bool ReadXml(string licFilePath)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(licFilePath);
                return ReadXml(doc);
            }
            catch
            {
                ClearLicenseData();
                return false;
            }
        }

        public VerifyLicenseResult VerifyLicense(int productId, string serviceUrl, string licFilePath, bool forceLicServiceAccess)
        {
            try
            {
                if (!ReadXml(licFilePath))
                    return VerifyLicenseResult.CorruptFile;
                if (_licProductId != productId || _licMachineId != GetMachineIdUnencrypted())
                    return VerifyLicenseResult.Invalid;

                if (forceLicServiceAccess)
                {
                    LicenseData3 data;
                    string errorMsg;
                    AuthenticateLicenseStatus status = AskLicenseService(_licenseKey.ToString(), productId, "", serviceUrl, licFilePath, out data, out errorMsg);
                    if (status == AuthenticateLicenseStatus.UnableToConnect)
                    {
                        // Offline, the licence file counts only when its signature holds.
                        VerifyLicenseResult local = VerifySignature();
                        return local == VerifyLicenseResult.Success ? VerifyLicenseResult.UnableToConnectToLicServer : local;
                    }
                    if (status == AuthenticateLicenseStatus.Refused)
                    {
                        if (data != null && data.Status == LicenseServiceStatus.LicenseNotActive)
                        {
                            _isActive = false;
                            return VerifyLicenseResult.Deactivated;
                        }
                        if (data != null && data.Status == LicenseServiceStatus.LicenseExpired)
                            return VerifyLicenseResult.Expired;
                        return VerifyLicenseResult.Invalid;
                    }
                    XmlDocument doc = BuildLicenseXml(data);
                    if (!ReadXml(doc))
                        return VerifyLicenseResult.CorruptFile;
                    if (VerifySignature() == VerifyLicenseResult.Success)
                        doc.Save(licFilePath);
                }

                VerifyLicenseResult result = VerifySignature();
                if (result != VerifyLicenseResult.Success)
                    return result;
                if (!_isActive)
                    return VerifyLicenseResult.Deactivated;
                if ((_licenseType == LicenseType.ExpiryDate || _licenseType == LicenseType.OneTimeUse) && DateTime.Now > _expirationDate)
                    return VerifyLicenseResult.Expired;
                return VerifyLicenseResult.Success;
            }
            catch
            {
                return VerifyLicenseResult.Failed;
            }
        }

        /// <summary>
        /// Activates licenseKey on this machine through the licence service and saves the signed
        /// licence it returns as licFilePath. Without overwriteKeyFromService, an answer for another
        /// key than the one entered is not taken.
        /// </summary>
        public AuthenticateLicenseStatus AuthenticateLicenseDataWithWebService(string licenseKey, int productId, string productVersion, string url, string licFilePath, bool overwriteKeyFromService, out string errorMsg)
        {
            try
            {
                LicenseData3 data;
                AuthenticateLicenseStatus status = AskLicenseService(licenseKey, productId, productVersion, url, licFilePath, out data, out errorMsg);
                if (status != AuthenticateLicenseStatus.Authenticated)
                    return status;

                Guid entered, answered;
                if (!overwriteKeyFromService && !(Guid.TryParse(licenseKey, out entered) && Guid.TryParse(data.LicenseKey, out answered) && entered == answered))
                {
                    errorMsg = "The license server returned another license key.";
                    return AuthenticateLicenseStatus.Failed;
                }
                XmlDocument doc = BuildLicenseXml(data);
                if (!ReadXml(doc) || VerifySignature() != VerifyLicenseResult.Success)
                {
                    errorMsg = "The license data from the license server could not be verified.";
                    return AuthenticateLicenseStatus.Failed;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(licFilePath)));
                doc.Save(licFilePath);
                return AuthenticateLicenseStatus.Authenticated;
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
                return AuthenticateLicenseStatus.Failed;
            }
        }

        /// <summary>
        /// One call of the licence service, waited for at most SERVICE_TIMEOUT_MS. Any answer counts
        /// as server contact and is recorded for the offline grace period.
        /// </summary>
        private AuthenticateLicenseStatus AskLicenseService(string licenseKey, int productId, string productVersion, string url, string licFilePath, out LicenseData3 data, out string errorMsg)
        {
            AuthenticateData authData = new AuthenticateData();
            authData._licenseKey = licenseKey;
            authData._machineId = GetMachineIdUnencrypted();
            authData._productId = productId;
            authData._prodVer = productVersion;
            authData._url = url;
            authData._licFilePath = licFilePath;

            Exception error = null;
            Thread call = new Thread(() =>
            {
                try
                {
                    using (LicenseService service = new LicenseService(authData._url))
                    {
                        service.Timeout = SERVICE_TIMEOUT_MS;
                        authData._licData = service.AuthenticateLicense3(authData._licenseKey, authData._machineId, authData._productId, authData._prodVer);
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                authData._event.Set();
            });
            call.IsBackground = true;
            call.Start();
            authData._timeoutOccured = !authData._event.WaitOne(SERVICE_TIMEOUT_MS);

            data = authData._licData;
            if (authData._timeoutOccured || (data == null && !(error is SoapException)))
            {
                data = null;
                errorMsg = "Unable to connect to the license server" + (error != null ? ": " + error.Message : ".");
                return AuthenticateLicenseStatus.UnableToConnect;
            }

            new LastLicServiceAccessHandler().UpdateLastAccessDTAndInvalidateVal(GetLasLicServiceAccessRegistryValueName(productId));

            if (data == null || data.Status != LicenseServiceStatus.Authenticated)
            {
                errorMsg = data != null ? data.ErrorMessage : error.Message;
                return AuthenticateLicenseStatus.Refused;
            }
            errorMsg = "";
            return AuthenticateLicenseStatus.Authenticated;
        }

        private bool ReadXml(XmlDocument doc)
        {
            try
            {
                XmlElement lic = doc.DocumentElement;
                if (lic == null || lic.Name != "License")
                    throw new FormatException("No License element");

                string[] texts = new string[SIGNED_ELEMENTS.Length];
                for (int i = 0; i < texts.Length; i++)
                {
                    texts[i] = lic[SIGNED_ELEMENTS[i]].InnerText;
                }
                _licenseKey = new Guid(texts[0]);
                _licMachineId = texts[1];
                _licProductId = int.Parse(texts[2], CultureInfo.InvariantCulture);
                _licenseType = (LicenseType)Enum.Parse(typeof(LicenseType), texts[3]);
                _isActive = XmlConvert.ToBoolean(texts[4]);
                _pollServer = XmlConvert.ToBoolean(texts[5]);
                _expirationDate = DateTime.ParseExact(texts[6], "yyyy-MM-dd", CultureInfo.InvariantCulture).AddDays(1).AddSeconds(-1);
                _numericId = int.Parse(texts[7], CultureInfo.InvariantCulture);
                _signature = lic["Signature"].InnerText;
                _signedText = string.Join("|", texts);
                _daysLeft = (_expirationDate - DateTime.Now).Days;
                return true;
            }
            catch
            {
                ClearLicenseData();
                return false;
            }
        }

        private static XmlDocument BuildLicenseXml(LicenseData3 data)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement lic = doc.CreateElement("License");
            doc.AppendChild(lic);
            string[] texts =
            {
                data.LicenseKey, data.MachineId, data.ProductId.ToString(CultureInfo.InvariantCulture), ((LicenseType)data.LicenseType).ToString(),
                XmlConvert.ToString(data.IsActive), XmlConvert.ToString(data.PollServer), data.ExpirationDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                data.NumericId.ToString(CultureInfo.InvariantCulture)
            };
            for (int i = 0; i < texts.Length; i++)
            {
                lic.AppendChild(doc.CreateElement(SIGNED_ELEMENTS[i])).InnerText = texts[i] ?? "";
            }
            lic.AppendChild(doc.CreateElement("Signature")).InnerText = data.Signature ?? "";
            return doc;
        }

        private VerifyLicenseResult VerifySignature()
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                try
                {
                    rsa.FromXmlString(LICENSE_PUBLIC_KEY);
                }
                catch
                {
                    return VerifyLicenseResult.BadRsaKeys;
                }
                try
                {
                    bool valid = rsa.VerifyData(Encoding.UTF8.GetBytes(_signedText), new SHA256CryptoServiceProvider(), Convert.FromBase64String(_signature));
                    return valid ? VerifyLicenseResult.Success : VerifyLicenseResult.Invalid;
                }
                catch
                {
                    return VerifyLicenseResult.Invalid;
                }
            }
        }

        private void ClearLicenseData()
        {
            _licenseType = LicenseType.None;
            _isActive = false;
            _pollServer = false;
            _expirationDate = DateTime.MinValue;
            _daysLeft = 0;
            _licenseKey = Guid.Empty;
            _numericId = 0;
            _licMachineId = "";
            _licProductId = -1;
            _signedText = "";
            _signature = "";
        }

        private static Guid ToGuid(byte[] hash)
        {
            byte[] bytes = new byte[16];
            Array.Copy(hash, bytes, 16);
            return new Guid(bytes);
        }
    }
}
