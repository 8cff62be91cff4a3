using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using EvmeVik.LicensingService;
using RenviVex;

namespace EvmeVik
{
    public enum VerifyLicenseResult
    {
        Failed,
        VerificationSuccessful
    }

    /// <summary>Sent as int to VeldeVan and the other apps: the numbers stay fixed.</summary>
    public enum LicenseType
    {
        Unknown = 0,
        NoExpiration = 1,
        ExpiryDate = 2
    }

    /// <summary>Sent as int to VeldeVan and the other apps: the numbers stay fixed.</summary>
    public enum LicenseStatus
    {
        Fail = 0,
        Success = 1,
        Fail_InvalidKey = 2,
        Fail_ProductIdMismatch = 3,
        Fail_MachineIdMismatch = 4,
        Fail_LicenseExpired = 5,
        Fail_LicenseNotActive = 6,
        Failed_UnableToConnectToLicServer = 7,
        TimeoutOnMandatoryServerPing = 8
    }

    /// <summary>
    /// Licence of the GM apps: reads License.lic (LicenseData4 as XML), has the licence service
    /// confirm it and activates keys. The service is the authority; without an answer the file
    /// counts only while its signature holds and the last server contact is under
    /// ALLOWED_DAYS_SINCE_LAST_SERVER_ACCESS days old (TimeoutOnMandatoryServerPing from
    /// WARN_DAYS_SINCE_LAST_SERVER_ACCESS on). A licence the service refuses is removed.
    /// E4 licences are app GUIDs pushed by E3 (CreateE4License).
    /// </summary>
    public class LicenseHandler
    {
        // Placeholder, as AppConnection.PRIVATE_KEY: the licence service's RSA public key (XML)
        // that verifies the licence data it signs.
        private const string LICENSE_SERVICE_PUBLIC_KEY = "REPLACE_WITH_LICENSE_SERVICE_PUBLIC_KEY_XML";

        private const int SERVICE_TIMEOUT_MS = 30000;
        private const string E4_PRODUCT_NAME = "Encounter4";

        private AppConnection _owner;
        private LicenseData4 _licData;

        // Set by AppConnection.CheckLicense until the next validation: the license is then only
        // refreshed from the service, the last server access is not used.
        public bool refreshingLicense;

        public Guid _licenseKey;
        public string _productName;
        public LicenseStatus _licenseStatus;
        public string _institutionAssignedTo;
        public LicenseType _licenseType;
        public DateTime _expirationDate;
        public int _daysLeft;
        public List<LicenseAppData> _licAppDataCol;

        public bool _useE4Licensing;
        public Guid _e4LicenseKey;
        public string _e4ProductName;
        public string _e4InstitutionAssignedTo;
        public LicenseType _e4LicenseType;
        public LicenseStatus _e4LicenseStatus;
        public DateTime _e4ExpirationDate;
        public int _e4DaysLeft;
        public List<LicenseAppData> _e4LicAppGuidCol;

        public LicenseHandler(AppConnection owner)
        {
            _owner = owner;
            ClearLicenseData();
            ClearE4LicenseData();
        }

        public string GetMachineIdUnencrypted()
        {
            string machine = Environment.MachineName.ToUpperInvariant() + "|" + Environment.ProcessorCount + "|" + Environment.OSVersion.Platform;
            using (SHA1 sha = SHA1.Create())
            {
                byte[] id = new byte[16];
                Array.Copy(sha.ComputeHash(Encoding.UTF8.GetBytes(machine)), id, 16);
                return new Guid(id).ToString().ToUpperInvariant();
            }
        }

        /// <summary>The encrypted machine id as digits (three per byte), for activation by phone.</summary>
        public string MachineId2EncryptedNumericString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in CryptoEngine.Encrypt(Encoding.UTF8.GetBytes(GetMachineIdUnencrypted())))
            {
                sb.Append(b.ToString("D3"));
            }
            return sb.ToString();
        }

        /// <summary>Whole days until the expiration date: 0 on its last day, negative once expired.</summary>
        public int GetDaysUntilExpiration(DateTime expirationDate, LicenseType licenseType)
        {
            if (licenseType == LicenseType.NoExpiration)
                return int.MaxValue;
            if (licenseType == LicenseType.Unknown)
                return -1;
            return (expirationDate.Date - DateTime.Today).Days;
        }

        /// <summary>Reads License.lic; false (licence data cleared) when it is missing or malformed.</summary>
        public bool ReadXml(string licFilePath)
        {
            try
            {
                using (FileStream fs = File.OpenRead(licFilePath))
                {
                    SetLicenseData((LicenseData4)new XmlSerializer(typeof(LicenseData4)).Deserialize(fs));
                }
                return true;
            }
            catch (Exception ex)
            {
                Log(LogMsgSource.Internal, "LicenseHandler.ReadXml() - " + ex.Message);
                ClearLicenseData();
                return false;
            }
        }

        /// <summary>Confirms the licence read by ReadXml with the service and sets _licenseStatus.</summary>
        public VerifyLicenseResult VerifyLicense(string url, string licFilePath, string machineId)
        {
            if (_licData == null)
            {
                _licenseStatus = LicenseStatus.Fail;
                return VerifyLicenseResult.Failed;
            }
            if (!string.Equals(_licData.MachineId, machineId, StringComparison.OrdinalIgnoreCase))
            {
                _licenseStatus = LicenseStatus.Fail_MachineIdMismatch;
                return VerifyLicenseResult.Failed;
            }
            if (_licData.ProductId != AppConnection.INTERNAL_PRODUCT_ID)
            {
                _licenseStatus = LicenseStatus.Fail_ProductIdMismatch;
                return VerifyLicenseResult.Failed;
            }

            LicenseData4 answer;
            if (AskLicenseService(_licenseKey.ToString(), machineId, url, out answer))
            {
                if (IsGenuine(answer, machineId))
                {
                    SetLicenseData(answer);
                    SaveLicenseFile(answer, licFilePath);
                    return CheckExpiration(LicenseStatus.Success);
                }
                _licenseStatus = ToLicenseStatus(answer);
                File.Delete(licFilePath);
                return VerifyLicenseResult.Failed;
            }

            // No answer from the service
            LastLicServiceAccessResult last = refreshingLicense ? null : LastLicServiceAccessHandler.Instance.GetDaysSinceLastAccess();
            if (last == null || last._invalidDT || last._daysSinceLastAccess >= AppConnection.ALLOWED_DAYS_SINCE_LAST_SERVER_ACCESS || !IsSignatureValid(_licData))
            {
                _licenseStatus = LicenseStatus.Failed_UnableToConnectToLicServer;
                return VerifyLicenseResult.Failed;
            }
            return CheckExpiration(last._daysSinceLastAccess >= AppConnection.WARN_DAYS_SINCE_LAST_SERVER_ACCESS ? LicenseStatus.TimeoutOnMandatoryServerPing : LicenseStatus.Success);
        }

        /// <summary>
        /// Has the service authenticate a key (GUID form) for this machine; unless validateOnly the
        /// licence it returns is taken and saved as licFilePath. A malformed key is refused without
        /// asking the service.
        /// </summary>
        public VerifyLicenseResult AuthenticateLicenseKey(string key, string url, string licFilePath, bool validateOnly)
        {
            Guid g;
            if (key == null || !Guid.TryParseExact(key.Trim(), "D", out g))
            {
                Log(LogMsgSource.Internal, "LicenseHandler.AuthenticateLicenseKey() - malformed key");
                return VerifyLicenseResult.Failed;
            }

            string machineId = GetMachineIdUnencrypted();
            LicenseData4 answer;
            if (!AskLicenseService(g.ToString(), machineId, url, out answer) || !IsGenuine(answer, machineId))
            {
                return VerifyLicenseResult.Failed;
            }
            if (!validateOnly)
            {
                SetLicenseData(answer);
                SaveLicenseFile(answer, licFilePath);
                return CheckExpiration(LicenseStatus.Success);
            }
            return VerifyLicenseResult.VerificationSuccessful;
        }

        /// <summary>Hosts the licensed app GUIDs E3 pushed (comma separated, each a GUID).</summary>
        public void CreateE4License(string decryptedGuidCsv)
        {
            List<LicenseAppData> apps = new List<LicenseAppData>();
            foreach (string s in decryptedGuidCsv.Split(','))
            {
                if (s.Trim() != "")
                {
                    string guid = new Guid(s.Trim()).ToString();
                    apps.Add(new LicenseAppData { AppName = guid, AppGuid = guid });
                }
            }
            _e4LicAppGuidCol = apps;
            _e4ProductName = E4_PRODUCT_NAME;
            _e4LicenseType = LicenseType.NoExpiration;
            _e4DaysLeft = GetDaysUntilExpiration(_e4ExpirationDate, _e4LicenseType);
            _e4LicenseStatus = LicenseStatus.Success;
            _useE4Licensing = true;
        }

        public void ClearE4LicenseData()
        {
            _useE4Licensing = false;
            _e4LicenseKey = Guid.Empty;
            _e4ProductName = "";
            _e4InstitutionAssignedTo = "";
            _e4LicenseType = LicenseType.Unknown;
            _e4LicenseStatus = LicenseStatus.Fail;
            _e4ExpirationDate = DateTime.MinValue;
            _e4DaysLeft = -1;
            _e4LicAppGuidCol = new List<LicenseAppData>();
        }

        //---
        // One call of the licence service, waited for at most SERVICE_TIMEOUT_MS. Any answer (a
        // SOAP fault too) is server contact and is recorded in LastLicServiceAccessHandler.
        private bool AskLicenseService(string licenseKey, string machineId, string url, out LicenseData4 data)
        {
            AuthenticateData authData = new AuthenticateData();
            authData._licenseKey = licenseKey;
            authData._machineId = machineId;
            authData._url = url;
            bool answered = false;

            Thread call = new Thread(() =>
            {
                try
                {
                    using (LicenseService service = new LicenseService(authData._url))
                    {
                        service.Timeout = SERVICE_TIMEOUT_MS;
                        authData._licData = service.AuthenticateLicense4(authData._licenseKey, authData._machineId, AppConnection.INTERNAL_PRODUCT_ID);
                    }
                    answered = true;
                }
                catch (SoapException ex)
                {
                    answered = true;
                    Log(LogMsgSource.Warning, "LicenseHandler - licence service fault: " + ex.Message);
                }
                catch (Exception ex)
                {
                    Log(LogMsgSource.Warning, "LicenseHandler - licence service not reached: " + ex.Message);
                }
                authData._event.Set();
            });
            call.IsBackground = true;
            call.Start();
            authData._timeoutOccured = !authData._event.WaitOne(SERVICE_TIMEOUT_MS + 1000);

            data = authData._licData;
            if (authData._timeoutOccured || !answered)
                return false;

            LastLicServiceAccessHandler.Instance.UpdateLastAccessDTAndInvalidateDT();
            Log(LogMsgSource.Internal, "LicenseHandler - licence service answer: " + (data != null ? data.Status + " " + data.ErrorMessage : "none"));
            return true;
        }

        private bool IsGenuine(LicenseData4 d, string machineId)
        {
            Guid g;
            return d != null && d.Status == LicenseServiceStatus.Authenticated && Guid.TryParse(d.LicenseKey, out g) &&
                string.Equals(d.MachineId, machineId, StringComparison.OrdinalIgnoreCase) &&
                d.ProductId == AppConnection.INTERNAL_PRODUCT_ID && IsSignatureValid(d);
        }

        private static bool IsSignatureValid(LicenseData4 d)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                try
                {
                    rsa.FromXmlString(LICENSE_SERVICE_PUBLIC_KEY);
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(GetSignedText(d)), new SHA1CryptoServiceProvider(), Convert.FromBase64String(d.Signature));
                }
                catch
                {
                    return false;
                }
                finally
                {
                    rsa.PersistKeyInCsp = false;
                }
            }
        }

        private static string GetSignedText(LicenseData4 d)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(d.LicenseKey).Append('|').Append(d.MachineId).Append('|').Append(d.ProductId.ToString(CultureInfo.InvariantCulture))
              .Append('|').Append(d.ProductName).Append('|').Append(d.InstitutionAssignedTo).Append('|').Append(d.LicenseType.ToString(CultureInfo.InvariantCulture))
              .Append('|').Append(d.ExpirationDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            if (d.Apps != null)
            {
                foreach (LicenseAppData a in d.Apps)
                {
                    sb.Append('|').Append(a.AppGuid).Append(',').Append(a.AppName).Append(',').Append(a.Installable);
                }
            }
            return sb.ToString();
        }

        private static LicenseStatus ToLicenseStatus(LicenseData4 d)
        {
            switch (d != null ? d.Status : LicenseServiceStatus.InvalidRequest)
            {
                case LicenseServiceStatus.InvalidKey: return LicenseStatus.Fail_InvalidKey;
                case LicenseServiceStatus.ProductIdMismatch: return LicenseStatus.Fail_ProductIdMismatch;
                case LicenseServiceStatus.MachineIdMismatch: return LicenseStatus.Fail_MachineIdMismatch;
                case LicenseServiceStatus.LicenseExpired: return LicenseStatus.Fail_LicenseExpired;
                case LicenseServiceStatus.LicenseNotActive: return LicenseStatus.Fail_LicenseNotActive;
                default: return LicenseStatus.Fail;
            }
        }

        private VerifyLicenseResult CheckExpiration(LicenseStatus status)
        {
            _daysLeft = GetDaysUntilExpiration(_expirationDate, _licenseType);
            _licenseStatus = _daysLeft < 0 ? LicenseStatus.Fail_LicenseExpired : status;
            return _daysLeft < 0 ? VerifyLicenseResult.Failed : VerifyLicenseResult.VerificationSuccessful;
        }

        private void SetLicenseData(LicenseData4 d)
        {
            _licData = d;
            _licenseKey = new Guid(d.LicenseKey);
            _productName = d.ProductName;
            _institutionAssignedTo = d.InstitutionAssignedTo;
            _licenseType = (LicenseType)d.LicenseType;
            _expirationDate = d.ExpirationDate;
            _daysLeft = GetDaysUntilExpiration(_expirationDate, _licenseType);
            _licAppDataCol = new List<LicenseAppData>(d.Apps ?? new LicenseAppData[0]);
        }

        private static void SaveLicenseFile(LicenseData4 d, string licFilePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(licFilePath)));
            using (FileStream fs = File.Create(licFilePath))
            {
                new XmlSerializer(typeof(LicenseData4)).Serialize(fs, d);
            }
        }

        private void ClearLicenseData()
        {
            _licData = null;
            _licenseKey = Guid.Empty;
            _productName = "";
            _institutionAssignedTo = "";
            _licenseType = LicenseType.Unknown;
            _licenseStatus = LicenseStatus.Fail;
            _expirationDate = DateTime.MinValue;
            _daysLeft = -1;
            _licAppDataCol = new List<LicenseAppData>();
        }

        private void Log(LogMsgSource src, string msg)
        {
            if (_owner != null)
                _owner.LogMessage(src, msg);
        }
    }
}
