/*
 * Runs the licensing side of the application. The constructor finds the license file and the
 * service address, loads or repairs the per-machine config file and reads the license, then starts
 * two background threads. One thread keeps reconnecting to EncounterConnection. Each incoming
 * message goes to EC_MessageHandler, which parses the command, builds a reply from the license
 * handler's state and sends it back, signing the app-list and status replies with the caller's
 * nonce. The other thread revalidates the license on a timer, or early when a check request sets
 * _checkLicenseEvent; it holds _licAccessLock while validating, and the reply builders take that
 * lock when reading the non-E4 license fields.
 */
using ZalsaNex;
using EvmeVik.Properties;
using RenviVex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Text;
using System.Threading;

namespace EvmeVik
{
    public class  AppConnection
    {
        public const int DAYS_LEFT_NOTIFICATION = 5;
        /// <summary>
        /// Number of days since the last successful service access at which MonitorLicense shortens
        /// its wait to the 4-second warning cycle; for example, 20 or more days with a good license
        /// status triggers it.
        /// </summary>
        public const int WARN_DAYS_SINCE_LAST_SERVER_ACCESS = 20;
        public const int ALLOWED_DAYS_SINCE_LAST_SERVER_ACCESS = 30;
        internal const int INTERNAL_PRODUCT_ID = 1001;
        private const string LICENSE_SERVICE_URL = "http://license-test.example/LicenseService.asmx";
        private const int CHECK_LICENSE_TO = 2400;

        private string _licenseServiceUrl = "";
        private string _licenseFilePath = "";
        /// <summary>
        /// Guards the license handler's fields. MonitorLicense holds it while ValidateLicense
        /// rewrites them, and the reply builders hold it while copying the non-E4 fields, so those
        /// copies are not taken mid-validation.
        /// </summary>
        private object _licAccessLock = new object();
        /// <summary>
        /// Set once by UpdateFromConfigFile during construction; UpdateConfigLicenseKey later
        /// changes this same object and writes it back to disk.
        /// </summary>
        private ConfigData _configData;
        /// <summary>
        /// Unencrypted machine id from the license handler, or "" when it cannot be read; it is
        /// compared with the config file's copy and passed to VerifyLicense on every validation.
        /// </summary>
        private string _machineId = "";
        /// <summary>
        /// One instance is shared by the reconnect thread and every reply path.
        /// </summary>
        private EC_Connection _EC_Connection;
        /// <summary>
        /// Optional sink; LogMessage drops output when it is null.
        /// </summary>
        private Action<LogMsgSource, string> _logger;
        private string _projectName;

        // Client Side cryptography for the client
        private const string PRIVATE_KEY = "REPLACE_WITH_BASE64_PRIVATE_KEY";

        // RSA private key parameters
        private System.Security.Cryptography.RSAParameters privParameters = new System.Security.Cryptography.RSAParameters();

        // EncounterConnection support
        private Thread _thEC;

        // License monitor thread
        private Thread _thLicMonitor;
        /// <summary>
        /// Manual-reset event. CheckLicense sets it to wake MonitorLicense early, and the monitor
        /// resets it itself after each wake.
        /// </summary>
        private ManualResetEvent _checkLicenseEvent;

        // What we are all about
        private LicenseHandler _licenseHandler;

        //--------------------------------------
        // Public Methods
        //--------------------------------------

        public AppConnection(Action<LogMsgSource, string> logger, string projectName)
        {
            // The order of the steps below matters. The project name must be fixed before the
            // license path, which embeds it, and before the config file is touched. The machine id
            // must be known before UpdateFromConfigFile compares it with the stored one.
            // _configData must exist before LastLicServiceAccessHandler receives it. The
            // connection and its handler must be in place before the threads that use them start.
            _logger = logger;
            // A null name becomes "Unknown", which then appears in the license path and in the
            // config file.
            _projectName = projectName != null ? projectName : "Unknown";


            // Initialize license file path
            _licenseFilePath = GetLicenseFilePath();

            // Initialize the license service URL
            _licenseServiceUrl = GetLicenseServiceUrl();


            LogMessage(RenviVex.LogMsgSource.Internal, "AppConnection() - starting; projectName: " + _projectName + "; _licenseFilePath: " + _licenseFilePath + "; service url: " + _licenseServiceUrl);

            // The key parameters must be built before any reply is signed, because SignData
            // imports privParameters on every call.
            BuildPrivateKeyParams();    // Build private key parameters for signing XML data

            _licenseHandler = new LicenseHandler(this);
            try
            {
                // A failure is logged and treated as an empty id, and a null result is normalised
                // below as well, so the later comparison and the config write never receive null.
                _machineId = _licenseHandler.GetMachineIdUnencrypted();
            }
            catch (Exception ex)
            {
                LogMessage(RenviVex.LogMsgSource.Error, "AppConnection() - error getting machineId; ex: " + ex.Message);
                _machineId = "";
            }
            if (null == _machineId)
            {
                _machineId = "";
            }



            // Before we set up the LastLicServiceAccessHandler lets make sure the config file 
            // has project name set
            ConfigManager.Instance.SetProjectName(_projectName);

            // Loads, creates or repairs the config file and leaves the result in _configData.
            UpdateFromConfigFile();
            LastLicServiceAccessHandler.Instance.SetInternalValues(_configData);

            // A missing or unreadable license file is only logged here; MonitorLicense's first
            // pass, a few seconds later, reads it again through ValidateLicense.
            if (_licenseHandler.ReadXml(_licenseFilePath))
            {
                LogMessage(RenviVex.LogMsgSource.Internal, "AppConnection() - the license File has been read");
            }
            else
            {
                LogMessage(RenviVex.LogMsgSource.Internal, "AppConnection() - the license File was not read.");
            }

            // Setup EC_Connection
            _EC_Connection = new EC_Connection();
            // Every inbound message is dispatched through EC_MessageHandler, and the replies go
            // back through this same connection.
            _EC_Connection.SetMessageHandler(EC_MessageHandler);


            // Both threads are background threads, so they end with the process even though their
            // loops never exit on their own.
            _thEC = new Thread(new ThreadStart(AlwaysConnectedToEncounterConnection));
            _thEC.IsBackground = true;
            _thEC.Start();

            // We will monitor the license
            _checkLicenseEvent = new ManualResetEvent(false);
            _thLicMonitor = new Thread(new ThreadStart(MonitorLicense));
            _thLicMonitor.IsBackground = true;
            _thLicMonitor.Start();

        }

        //---
        // Build private key parameters for signing XML data
        //
        private void BuildPrivateKeyParams()
        {
            // Decode private key
            byte[] privateKey = System.Convert.FromBase64String(PRIVATE_KEY);
            
            // Build private key parameters
            privParameters = new System.Security.Cryptography.RSAParameters();

            // The decoded blob is a fixed layout of concatenated RSA fields: Exponent is 3 bytes
            // at offset 0, D is 256 bytes at 3, P is 128 at 259, Q is 128 at 387, DP is 128 at
            // 515, DQ is 128 at 643, InverseQ is 128 at 771, and Modulus is 256 at 899. Each
            // offset is the previous offset plus that field's length, for example 259 + 128 = 387.
            // The blob must therefore hold at least 1155 bytes, or BlockCopy throws.
            privParameters.Exponent = new byte[3];
            Buffer.BlockCopy(privateKey, 0, privParameters.Exponent, 0, 3);

            privParameters.D = new byte[256];
            Buffer.BlockCopy(privateKey, 3, privParameters.D, 0, 256);

            privParameters.P = new byte[128];
            Buffer.BlockCopy(privateKey, 259, privParameters.P, 0, 128);

            privParameters.Q = new byte[128];
            Buffer.BlockCopy(privateKey, 387, privParameters.Q, 0, 128);

            privParameters.DP = new byte[128];
            Buffer.BlockCopy(privateKey, 515, privParameters.DP, 0, 128);

            privParameters.DQ = new byte[128];
            Buffer.BlockCopy(privateKey, 643, privParameters.DQ, 0, 128);

            privParameters.InverseQ = new byte[128];
            Buffer.BlockCopy(privateKey, 771, privParameters.InverseQ, 0, 128);

            // A 256-byte modulus makes this a 2048-bit key, which matches the key size SignData
            // asks for.
            privParameters.Modulus = new byte[256];
            Buffer.BlockCopy(privateKey, 899, privParameters.Modulus, 0, 256);
        }

        //---
        // Sign data using private key
        //
        private byte[] SignData(byte[] data)
        {
            // Create RSA object and sign data using SHA1
            // Create a new RSA signing key
            using (System.Security.Cryptography.RSACryptoServiceProvider RSA = new System.Security.Cryptography.RSACryptoServiceProvider(2048))
            {
                // A fresh provider is created on each call, and the imported parameters replace
                // its generated key. RSACryptoServiceProvider.SignData uses PKCS#1 v1.5 padding,
                // so the signature is 256 bytes for this 2048-bit key, or 344 characters once the
                // callers base64-encode it.
                try
                {
                    // Import parameters from key
                    RSA.ImportParameters(privParameters);

                    // Create buffer space for data to be signed
                    byte[] dataToSignBytes = data;

                    // Sign dataToSign data with key
                    return RSA.SignData(dataToSignBytes, new System.Security.Cryptography.SHA1CryptoServiceProvider());
                }
                finally
                {
                    // Turning off PersistKeyInCsp before disposal means the imported private key
                    // is not kept in a key container after the provider is released.
                    RSA.PersistKeyInCsp = false;
                }
            }
        }


        //---
        // Get license properties
        //
        private LicenseProperties GetLicenseProperties()
        {
            // Under the lock, copies either the E4 fields or the locally licensed fields into a
            // new LicenseProperties. Dates become short date strings, apps become a list of names,
            // and refresh days is 0 in both branches.
            LicenseProperties prop = new LicenseProperties();
            lock (_licAccessLock)
            {
                if (_licenseHandler._useE4Licensing == true)
                {
                    prop._licenseKey = _licenseHandler._e4LicenseKey.ToString();
                    prop._productName = _licenseHandler._e4ProductName;
                    prop._institutionName = _licenseHandler._e4InstitutionAssignedTo;
                    prop._licenseType = _licenseHandler._e4LicenseType;
                    prop._licenseStatus = _licenseHandler._e4LicenseStatus;
                    prop._expirationDate = _licenseHandler._e4ExpirationDate.ToShortDateString();
                    // The E4 branch uses the stored day count as received.
                    prop._daysUntilExpiration = _licenseHandler._e4DaysLeft;
                    prop._refreshInNDays = 0;

                    List<string> licAppCol = new List<string>();
                    // A null or empty app collection yields an empty list rather than null, so the
                    // reply always carries a list.
                    if ((_licenseHandler._e4LicAppGuidCol != null) && (_licenseHandler._e4LicAppGuidCol.Count > 0))
                    {
                        foreach (LicenseAppData l in _licenseHandler._e4LicAppGuidCol)
                        {
                            licAppCol.Add(l.AppName);
                        }
                    }
                    prop._appCol = licAppCol;
                }
                else
                {
                    prop._licenseKey = _licenseHandler._licenseKey.ToString();
                    prop._productName = _licenseHandler._productName;
                    prop._licenseStatus = _licenseHandler._licenseStatus;
                    prop._refreshInNDays = 0;
                    prop._institutionName = _licenseHandler._institutionAssignedTo;
                    prop._licenseType = _licenseHandler._licenseType;
                    prop._expirationDate = _licenseHandler._expirationDate.ToShortDateString();
                    // Days left are recomputed here from the expiration date and license type at
                    // call time, not taken from the stored _daysLeft that the status reply uses.
                    prop._daysUntilExpiration = _licenseHandler.GetDaysUntilExpiration(_licenseHandler._expirationDate, _licenseHandler._licenseType);

                    List<string> licAppCol = new List<string>();
                    if ((_licenseHandler._licAppDataCol != null) && (_licenseHandler._licAppDataCol.Count > 0))
                    {
                        foreach (LicenseAppData l in _licenseHandler._licAppDataCol)
                        {
                            licAppCol.Add(l.AppName);
                        }
                    }
                    prop._appCol = licAppCol;
                }
            }
            return prop;
        }



        //---
        // Get License file path 
        private string GetLicenseFilePath()
        {
            // The path is the common application data folder, then a fixed top folder, then a
            // subfolder named after the project that holds License.lic, so each project on a
            // machine keeps its own license file.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LANLEDEX GROUP LLC\\" + _projectName + "\\License.lic");
        }

        //---
        // Get License service URL 
        private string GetLicenseServiceUrl()
        {
            // The service URL is read from the application settings.
            return Settings.Default.EvmeVik_LicensingService_LicenseService;
        }

        //---
        // Log message
        // This public method was added to expose the internal logging routine of the 
        // external dll because you will need this capability in the external DLL.
        public void LogMessage(LogMsgSource src, string msg)
        {
            // The message is dropped silently when no logger was supplied or the text is null.
            if (_logger != null)
            {
                if (msg != null)
                {
                    _logger(src, msg);
                }
            }
        }


        //---
        // Write default config data
        private ConfigData WriteDefaultConfigData()
        {
            // Only the machine id is filled in, and every other field keeps ConfigData's defaults.
            // The file is written before the object is returned, so disk and memory agree.
            ConfigData data = new ConfigData();
            data._machineId = _machineId;
            ConfigManager.Instance.WriteConfigFile(data);
            return data;
        }

        //---
        // Update and write license key to config file
        private void UpdateConfigLicenseKey(string licenseKey)
        {
            // Null becomes empty and surrounding whitespace is trimmed, so a key of only spaces
            // counts as empty; for example, "  AB-12 " is stored as "AB-12". Nothing is written if
            // the key is empty or no config was loaded.
            string lKey = (null != licenseKey) ? licenseKey.Trim() : "";

            if ((lKey != "") && (_configData != null))
            {
                LogMessage(RenviVex.LogMsgSource.Internal, "UpdateConfigLicenseKey() - new license key set");
                _configData._licenseKey = lKey;

                ConfigManager.Instance.WriteConfigFile(_configData);
            }
            else
            {
                LogMessage(RenviVex.LogMsgSource.Error, "UpdateConfigLicenseKey() - failed to update license key; lKey is empty.");
            }
        }

        //---
        // Update from config file
        private void UpdateFromConfigFile()
        {
            // There are three outcomes. With no file, defaults are written. A readable file is
            // kept, but its machine id is overwritten when it differs from the current one. An
            // unreadable file is replaced by defaults. For example, if the file says "X" and this
            // machine reports "Y", then "Y" is saved and the stored license key is kept.
            LogMessage(RenviVex.LogMsgSource.Internal, "UpdateFromConfigFile() ");

            ConfigData data;

            // Check to see if config file exists
            if (!ConfigManager.Instance.DoesConfigFileExist())
            {
                // If file doesn't exist, write default config data
                data = WriteDefaultConfigData();
                LogMessage(RenviVex.LogMsgSource.Internal, "UpdateFromConfigFile() - config data does not exist, writing default config file.");
            }
            else
            {
                // Read the config file
                if (ConfigManager.Instance.ReadConfigFile(out data))
                {
                    LogMessage(RenviVex.LogMsgSource.Internal, "UpdateFromConfigFile() - read config file. machineId : " + data._machineId);

                    // Check for mismatch
                    if (_machineId != data._machineId)
                    {
                        // Mismatch occurred, update config file with new _machineId
                        LogMessage(RenviVex.LogMsgSource.Warning, "UpdateFromConfigFile() - Machine Id mismatch, going to update config file: _machineId" + _machineId + "; config file machineId : " + data._machineId);
                        data._machineId = _machineId;
                        ConfigManager.Instance.WriteConfigFile(data);
                    }
                }
                else
                {
                    // Failed to read config file, rewrite it with default values
                    data = new ConfigData();
                    data._machineId = _machineId;
                    LogMessage(RenviVex.LogMsgSource.Error, "UpdateFromConfigFile() failed to read config file, creating new config file");
                    ConfigManager.Instance.WriteConfigFile(data);
                }
            }

            // Set config data
            _configData = data;
        }

        //---
        // Get config data license key
        private string GetConfigDataLicenseKey()
        {
            // Returns "" when there is no config or no stored key, so callers and replies always
            // get a string.
            string lKey = "";
            if ((_configData != null) && (_configData._licenseKey != null) && (_configData._licenseKey != ""))
            {
                lKey = _configData._licenseKey;
            }

            return lKey;
        }

        //---
        // EncounterConnection message handler - every message
        // from EncounterConnection will enter this function
        private void EC_MessageHandler(ref byte[] msg, ref MessageHeaderData mhd)
        {
            // Runs on whichever thread the connection delivers on, alongside MonitorLicense. Each
            // case parses the raw XML into its request type and passes it to a Process method that
            // sends its own reply. An unknown command id matches no case and gets no reply. Any
            // exception, including a parse failure, is logged with its stack trace, and the
            // message is then dropped.
            try
            {

                switch (mhd.CommandId)
                {

                    case CapSureRemoteCmd.QueryForLicensedAppsReqCmd:

                        QueryForLicensedAppsReq queryForLicAppsReq = new QueryForLicensedAppsReq();
                        queryForLicAppsReq.InitfromXml(msg, mhd);
                        ProcessQueryForLicensedAppsReq(queryForLicAppsReq);
                        break;
 
                    case CapSureRemoteCmd.QueryForLicenseStatusReqCmd:

                        QueryForLicenseStatusReq queryForLicStatusReq = new QueryForLicenseStatusReq();
                        queryForLicStatusReq.InitfromXml(msg, mhd);
                        ProcessQueryForLicenseStatusReq(queryForLicStatusReq);
                        break;

                    case CapSureRemoteCmd.GetLicensePropertiesReqCmd:

                        GetLicensePropertiesReq getLicPropertiesReq = new GetLicensePropertiesReq();
                        getLicPropertiesReq.InitfromXml(msg, mhd);
                        ProcessGetLicensePropertiesReq(getLicPropertiesReq);
                        break;

                    case CapSureRemoteCmd.GetConfigDataLicenseKeyReqCmd:

                        GetConfigDataLicenseKeyReq getConfigDataLicKeyReq = new GetConfigDataLicenseKeyReq();
                        getConfigDataLicKeyReq.InitfromXml(msg, mhd);
                        ProcessGetConfigDataLicenseKeyReq(getConfigDataLicKeyReq);
                        break;

                    case CapSureRemoteCmd.AuthenticateLicenseKeyReqCmd:

                        AuthenticateLicenseKeyReq authLicKeyReq = new AuthenticateLicenseKeyReq();
                        authLicKeyReq.InitfromXml(msg, mhd);
                        ProcessAuthenticateLicenseKeyReq(authLicKeyReq);
                        break;

                    // This command gets no reply; it only wakes the monitor thread.
                    case CapSureRemoteCmd.CheckLicenseReqCmd:

                        CheckLicenseReq checkLicenseReq = new CheckLicenseReq();
                        checkLicenseReq.InitfromXml(msg, mhd);
                        ProcessCheckLicenseReq(checkLicenseReq);
                        break;

                    case CapSureRemoteCmd.GetEncryptedMachineIdStrReqCmd:
                    {
                            GetEncryptedMachineIdStrReq getEncMachineIdStrReq = new GetEncryptedMachineIdStrReq();
                            getEncMachineIdStrReq.InitfromXml(msg, mhd);
                            ProcessGetEncryptedMachineIdStrReq(getEncMachineIdStrReq);
                            break;

                    }

                    case CapSureRemoteCmd.E3LicenseNotifCmd:
                        {
                            // E3 has acquired an encrypted license guid from RPMS
                            // decrypt it and host it.
                            E3LicenseNotif licNotif = new E3LicenseNotif();
                            licNotif.InitfromXml(msg, mhd);
                            ProcessE4LicenseData(licNotif);
                            break;
                        }

                    case CapSureRemoteCmd.E3ClearLicenseNotifCmd:
                        {
                            // User logged out of E3, E4 license is no longer valid
                            _licenseHandler.ClearE4LicenseData();
                            break;
                        }

                    case CapSureRemoteCmd.E3GetWindowsUserReqCmd:
                        {
                            // E4 is asking what user is running
                            LogMessage(RenviVex.LogMsgSource.Internal, "E3GetWindowsUserReq() - Returning username = " + Environment.UserName);
                            E3GetWindowsUserReq userReq = new E3GetWindowsUserReq();
                            userReq.InitfromXml(msg, mhd);

                            E3GetWindowsUserResp userResponse = new E3GetWindowsUserResp();
                            // The request's endpoints are passed in the same order that every
                            // other reply here uses, and the result is the zero value of the
                            // result enum.
                            userResponse.Init(
                                userReq.DestinationEndpoint,
                                userReq.SourceEndpoint,
                                default(CapSureRemoteCmdResult),
                                Environment.UserName);

                            byte[] userRespBytes = userResponse.GetXml();
                            // The reply is sent directly on the connection, like each reply built
                            // by the Process methods.
                            _EC_Connection.SendToRemote(userRespBytes);

                            break;
                        }

                } // switch

            }// try
            catch (Exception ex)
            {
                LogMessage(RenviVex.LogMsgSource.Error, "EC_MessageHandler() threw exception: " + ex.Message + ";" + ex.StackTrace);
            }

        } // EC_MessageHandler


        //---
        // Process E4 license data
        private void ProcessE4LicenseData(E3LicenseNotif req)
        {
            // The base64 decode sits outside both attempts, so malformed text goes straight to the
            // handler's catch. Legacy decryption is tried first and accepted only if the first
            // comma-separated field parses as a Guid. Any failure falls back to the current
            // decryption, which is checked the same way. If that also throws, the exception
            // reaches EC_MessageHandler and the E4 license is not changed.
            string decrypted = null;
            byte[] licGuids = Convert.FromBase64String(req.licenseGuids);
            try
            {
                //Old encryption method.
                byte[] decryptedBytes = CryptoEngine.Decrypt_legacy(licGuids);
                decrypted = System.Text.Encoding.UTF8.GetString(decryptedBytes);
                string[] guids = decrypted.Split(',');
                Guid testGuid = new Guid(guids[0]);
            }
            catch  //Assume the data is not encrypted with the old encryption method.  
            {
                byte[] decryptedBytes = CryptoEngine.Decrypt(licGuids);
                decrypted = System.Text.Encoding.UTF8.GetString(decryptedBytes);
                string[] guids = decrypted.Split(',');
                Guid testGuid = new Guid(guids[0]);
            }

            // Only the first GUID was checked above; the whole decrypted string, with all its
            // comma-separated values, goes to CreateE4License.
            _licenseHandler.CreateE4License(decrypted);
        }



        //---
        // Process query for license apps request
        private void ProcessQueryForLicensedAppsReq(QueryForLicensedAppsReq req)
        {
            // Replies with the GUIDs of the licensed apps plus a signature over them and the
            // caller's nonce. In E4 mode every non-null app GUID is listed. Otherwise apps are
            // listed only when the license type is known, the status is Success and days left is
            // not negative; if not, the list is empty. The result code is Success either way, so
            // an empty list, not the code, signals that no apps are licensed.
            if (req != null)
            {
                QueryForLicensedAppsResp resp = new QueryForLicensedAppsResp();
                List<string> licAppCol = new List<string>();
                CapSureRemoteCmdResult respStatus;

                if (_licenseHandler._useE4Licensing == true)
                {
                    if ((_licenseHandler._e4LicAppGuidCol != null) && (_licenseHandler._e4LicAppGuidCol.Count > 0))
                    {
                        foreach (LicenseAppData l in _licenseHandler._e4LicAppGuidCol)
                        {
                            if (l.AppGuid != null)
                                licAppCol.Add(l.AppGuid);
                        }
                    }
                }
                else
                {
                    lock (_licAccessLock)
                    {
                        if ((_licenseHandler != null) &&
                            (_licenseHandler._licenseType != LicenseType.Unknown) &&
                            (_licenseHandler._licenseStatus == LicenseStatus.Success) &&
                            (_licenseHandler._daysLeft >= 0) &&
                            (_licenseHandler._licAppDataCol != null) &&
                            (_licenseHandler._licAppDataCol.Count > 0))
                        {
                            foreach (LicenseAppData l in _licenseHandler._licAppDataCol)
                            {
                                if (l.AppGuid != null)
                                    licAppCol.Add(l.AppGuid);
                            }
                        }
                    }
                }
                respStatus = CapSureRemoteCmdResult.Success;


                // The signed text is the GUIDs concatenated in list order with no separator,
                // followed by the nonce; for example, apps "A" and "B" with nonce "N" give "ABN".
                // A receiver must rebuild exactly this string to check the signature, and the
                // nonce binds the signature to this one request.
                string hashString = "";
                foreach (string appStr in licAppCol)
                {
                    hashString += appStr;
                }

                hashString += req.nonce;

                // encode to UTF8 and sign it
                byte[] inArray = System.Text.Encoding.UTF8.GetBytes(hashString);
                string signedHash = System.Convert.ToBase64String(SignData(inArray));


                resp.Init(req.DestinationEndpoint, req.SourceEndpoint, respStatus, licAppCol, signedHash);

                // Send response to EncounterConnection
                byte[] respBytes = resp.GetXml();
                _EC_Connection.SendToRemote(respBytes);
            }
        }
        /// <summary>
        /// Turns null into "" so that the reply fields and the signed text carry an empty value
        /// instead of null.
        /// </summary>
        private string InsureNotNull(string s)
        {
            string rs = "";
            if( s != null )
            {
                rs = s;
            }
            return rs;
        }

        //---
        // Process query for license status request
        private void ProcessQueryForLicenseStatusReq(QueryForLicenseStatusReq req)
        {
            // Every field starts at a no-license default with result NoLicenseFound. The fields
            // are overwritten only if every read succeeds, and an exception during the reads
            // restores all defaults, so a half-filled license is not sent.
            if (req != null)
            {
                QueryForLicenseStatusResp resp = new QueryForLicenseStatusResp();
                string licenseKey = "";
                string productName = "";
                string institutionName = "";
                int licenseType = 0;
                int licenseStatus = 0;
                string expirationDate = "";
                int daysUntilExpiration = -1;
                CapSureRemoteCmdResult respStatus = CapSureRemoteCmdResult.NoLicenseFound;


                // The E4 branch reads the E4 fields without taking _licAccessLock and reports the
                // stored E4 day count.
                if (_licenseHandler._useE4Licensing == true)
                {
                    if (_licenseHandler != null)
                    {
                        try
                        {
                            licenseKey = _licenseHandler._e4LicenseKey.ToString();
                            productName = _licenseHandler._e4ProductName;
                            institutionName = _licenseHandler._e4InstitutionAssignedTo;
                            licenseType = (int)_licenseHandler._e4LicenseType;
                            licenseStatus = (int)_licenseHandler._e4LicenseStatus;
                            expirationDate = _licenseHandler._e4ExpirationDate.ToShortDateString();
                            daysUntilExpiration = _licenseHandler._e4DaysLeft;
                            respStatus = CapSureRemoteCmdResult.Success;
                        }
                        catch
                        {
                            licenseKey = "";
                            productName = "";
                            institutionName = "";
                            licenseType = 0;
                            licenseStatus = 0;
                            expirationDate = "";
                            daysUntilExpiration = -1;
                            respStatus = CapSureRemoteCmdResult.NoLicenseFound;
                        }
                    }
                }
                else
                {
                    lock (_licAccessLock)
                    {
                        if (_licenseHandler != null)
                        {
                            try
                            {
                                licenseKey = _licenseHandler._licenseKey.ToString();
                                productName = InsureNotNull(_licenseHandler._productName);
                                institutionName = InsureNotNull(_licenseHandler._institutionAssignedTo);
                                licenseType = (int)_licenseHandler._licenseType;
                                licenseStatus = (int)_licenseHandler._licenseStatus;
                                expirationDate = _licenseHandler._expirationDate.ToShortDateString();
                                daysUntilExpiration = _licenseHandler._daysLeft;
                                respStatus = CapSureRemoteCmdResult.Success;
                            }
                            catch
                            {
                                licenseKey = "";
                                productName = "";
                                institutionName = "";
                                licenseType = 0;
                                licenseStatus = 0;
                                expirationDate = "";
                                daysUntilExpiration = -1;
                                respStatus = CapSureRemoteCmdResult.NoLicenseFound;
                            }
                        }
                    }
                }


                // The signed text joins the fields in this fixed order with no separators, writes
                // the numbers in decimal, and ends with the nonce. For example, key "K", product
                // "P", institution "I", type 1, status 0, date string D, 12 days and nonce "N"
                // give "KPI10" + D + "12N". The default reply is signed too, and becomes "00-1"
                // followed by the nonce.
                string hashString = "";
                hashString += licenseKey;
                hashString += productName;
                hashString += institutionName;
                hashString += licenseType.ToString();
                hashString += licenseStatus.ToString();
                hashString += expirationDate;
                hashString += daysUntilExpiration.ToString();
                hashString += req.nonce;

                // encode to UTF8 and sign it
                byte[] inArray = System.Text.Encoding.UTF8.GetBytes(hashString);
                string signedHash = System.Convert.ToBase64String(SignData(inArray));


                resp.Init(req.DestinationEndpoint, req.SourceEndpoint, respStatus, licenseKey, productName, institutionName, licenseType, licenseStatus, expirationDate, daysUntilExpiration, signedHash);

                // Send response to EncounterConnection
                byte[] respBytes = resp.GetXml();
                _EC_Connection.SendToRemote(respBytes);
            }
        }

        //---
        // Process get license properties request
        private void ProcessGetLicensePropertiesReq(GetLicensePropertiesReq req)
        {
            if (req != null)
            {
                GetLicensePropertiesResp resp = new GetLicensePropertiesResp();

                // Get the license properties
                LicenseProperties lp = GetLicenseProperties();

                // The result code is Success here whatever the license state; the license status
                // itself travels inside the properties.
                resp.Init(req.DestinationEndpoint, req.SourceEndpoint, CapSureRemoteCmdResult.Success, lp._licenseKey, (int)lp._licenseType, lp._productName, (int)lp._licenseStatus, lp._licenseStatusStr, lp._refreshInNDays, lp._institutionName, lp._expirationDate, lp._daysUntilExpiration, lp._appCol);

                // Send response to EncounterConnection
                byte[] respBytes = resp.GetXml();
                _EC_Connection.SendToRemote(respBytes);
            }
        }

        //---
        // Process get config data license key request
        private void ProcessGetConfigDataLicenseKeyReq(GetConfigDataLicenseKeyReq req)
        {
            if (req != null)
            {
                GetConfigDataLicenseKeyResp resp = new GetConfigDataLicenseKeyResp();

                // Get license key
                string lKey = GetConfigDataLicenseKey();

                // An empty key is still sent as a Success reply.
                resp.Init(req.DestinationEndpoint, req.SourceEndpoint, CapSureRemoteCmdResult.Success, lKey);

                // Send response to EncounterConnection
                byte[] respBytes = resp.GetXml();
                _EC_Connection.SendToRemote(respBytes);
            }
        }

        //---
        // Process authenticate license key request
        private void ProcessAuthenticateLicenseKeyReq(AuthenticateLicenseKeyReq req)
        {
            if (req != null)
            {
                AuthenticateLicenseKeyResp resp = new AuthenticateLicenseKeyResp();

                // Authenticate license key
                bool isValidLicKey = AuthenticateLicenseKey(req._licenseKey, req._validateLicKeyOnly);

                // The boolean carries the outcome; the command result is Success even when the key
                // is rejected.
                resp.Init(req.DestinationEndpoint, req.SourceEndpoint, CapSureRemoteCmdResult.Success, isValidLicKey);

                // Send response to EncounterConnection
                byte[] respBytes = resp.GetXml();
                _EC_Connection.SendToRemote(respBytes);
            }
        }

        //---
        // Process check license request
        private void ProcessCheckLicenseReq(CheckLicenseReq req)
        {
            if (req != null)
            {
                // Returns at once; validation happens later on the monitor thread, and no reply is
                // sent from here.
                CheckLicense();
            }
        }

        //---
        // Process get encrypted machine id string request
        private void ProcessGetEncryptedMachineIdStrReq(GetEncryptedMachineIdStrReq req)
        {
            if (req != null)
            {
                GetEncryptedMachineIdStrResp resp = new GetEncryptedMachineIdStrResp();

                // Get encrypted machine Id as numeric string
                string machineIdStr = MachineId2EncryptedNumericString();

                // The string is empty when there is no license handler, and the result is still
                // Success.
                resp.Init(req.DestinationEndpoint, req.SourceEndpoint, CapSureRemoteCmdResult.Success, machineIdStr);

                // Send response to EncounterConnection
                byte[] respBytes = resp.GetXml();
                _EC_Connection.SendToRemote(respBytes);
            }
        }



        //--------------------------------------------------
        // EncounterConnection Private Methods
        //--------------------------------------------------

        //---
        // Constant attempt to connect to EncounterConnection
        private void AlwaysConnectedToEncounterConnection()
        {
            LogMessage(RenviVex.LogMsgSource.Internal, "AlwaysConnectedToEncounterConnection(): starting");

            while (true)
            {
                // Connection attempts repeat once per second forever, whatever the previous
                // attempt returned.
                _EC_Connection.ConnectToEncounterConnection();
                System.Threading.Thread.Sleep(1000);
            }
        }

        //---
        // Trigger License Monitor thread to validate the license
        private void CheckLicense()
        {
            // We need to tell MonitorLicense() not to access the last server access file until after the license has been refreshed.
            _licenseHandler.refreshingLicense = true;

            // The manual-reset event stays set until MonitorLicense wakes and resets it, so
            // several requests made before then collapse into one validation.
            _checkLicenseEvent.Set();
        }

        // Monitor the license
        private void MonitorLicense()
        {
            // The first wait is 3 seconds, the next is 4 minutes, and each one after that is 24
            // hours. A CheckLicense signal ends the current wait early and cancels the 4-minute
            // startup step. While a good license has gone WARN_DAYS_SINCE_LAST_SERVER_ACCESS days
            // or more without service access, the next wait drops to 4 seconds, so validation
            // repeats every 4 seconds until that no longer holds.
            LogMessage(RenviVex.LogMsgSource.Internal, "MonitorLicense(): starting");

            TimeSpan licenseCheckTimeout = new TimeSpan(0, 0, 3); // 3 seconds at startup to validate the license
            // Clears any earlier signal before the first wait begins.
            _checkLicenseEvent.Reset();
            bool checkAtStartup = true;

            while (true)
            {
                // Returns true on a CheckLicense signal and false when the timeout passes;
                // validation runs in both cases.
                bool eventFired = _checkLicenseEvent.WaitOne(licenseCheckTimeout);
                bool warnMsgNeeded = false; 
                if (eventFired == true)
                {
                    //CheckLicense event fired, reset it
                    _checkLicenseEvent.Reset();
                    checkAtStartup = false;
                }

                try
                {
                    // The lock is held for the whole validation, so reply builders that take the
                    // same lock wait until the fresh values are in place.
                    lock (_licAccessLock)
                    {
                        if (_licenseHandler != null)
                        {
                            VerifyLicenseResult vlRes = ValidateLicense();
                            // The flag is cleared whether validation passed or failed, so the flag
                            // set by CheckLicense does not stay on.
                            _licenseHandler.refreshingLicense = false; // We want to again allow MonitorLicense() to access has system last access file

                            if (vlRes == VerifyLicenseResult.VerificationSuccessful)
                            {
                                if (_licenseHandler._licenseStatus == LicenseStatus.Success ||
                                    _licenseHandler._licenseStatus == LicenseStatus.TimeoutOnMandatoryServerPing)
                                {
                                    // TimeoutOnMandatoryServerPing counts as a good status here,
                                    // so it also triggers the warning; for example, 21 days since
                                    // the last access meets the 20-day threshold.
                                    if (LastLicServiceAccessHandler.Instance.GetDaysSinceLastAccess()._daysSinceLastAccess >= AppConnection.WARN_DAYS_SINCE_LAST_SERVER_ACCESS)
                                    {
                                        warnMsgNeeded = true;       // We have a successful license but not checked online for awhile
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and the timeout choice below still runs, so the loop
                    // continues.
                    LogMessage(LogMsgSource.Error, "MonitorLicense(): exception: " + ex.Message);
                }

                if (warnMsgNeeded == true)
                {
                    licenseCheckTimeout = new TimeSpan(0, 0, 4); // 4 seconds to trigger a warning message
                    warnMsgNeeded = false;
                }
                else if (checkAtStartup == true)
                {
                    licenseCheckTimeout = new TimeSpan(0, 4, 0); // on start we will check
                    checkAtStartup = false;
                }
                else
                {
                    // If the license is fine, check it once a day 
                    licenseCheckTimeout = new TimeSpan(24, 0, 0); // 24 hour license recheck
                }
            } // while (true)
        }


        //--------------------------------------------------
        // License Private Methods
        //--------------------------------------------------

        //---
        // Authenticate license key - this method saves the key
        private bool AuthenticateLicenseKey(string licenseKey, bool validateLicKeyOnly)
        {
            // When validateLicKeyOnly is true, the key is only checked. Otherwise a successful
            // check also stores the trimmed key in the config file. A missing handler or any
            // exception leaves the result at Failed, so the method returns false rather than
            // throwing.
            bool isAuthenticated = false;

            LogMessage(RenviVex.LogMsgSource.Internal, "AuthenticateLicenseKey(): entered");

            VerifyLicenseResult vlRes = VerifyLicenseResult.Failed;
            try
            {
                if (_licenseHandler != null)
                {
                    vlRes = _licenseHandler.AuthenticateLicenseKey(licenseKey, _licenseServiceUrl, _licenseFilePath, validateLicKeyOnly);
                    if ((vlRes == VerifyLicenseResult.VerificationSuccessful) &&
                        (validateLicKeyOnly == false))
                    {
                        UpdateConfigLicenseKey(licenseKey);
                    }
                }
                else
                {
                    LogMessage(RenviVex.LogMsgSource.Error, "ValidateLicense: Invalid LicenseHandler object");
                }
            }
            catch (Exception ex)
            {
                LogMessage(RenviVex.LogMsgSource.Error, "AuthenticateLicenseKey(): exception: " + ex.Message);
            }

            if (vlRes == VerifyLicenseResult.VerificationSuccessful)
            {
                isAuthenticated = true;
            }
            else
            {
                isAuthenticated = false;
            }


            LogMessage(RenviVex.LogMsgSource.Internal, "AuthenticateLicenseKey(): leaving; vlRes = " + vlRes + "; isAuthenticated: " + isAuthenticated);
            return isAuthenticated;
        }

        //---
        // Get days until Expiration
        private int GetDaysUntilExpiration(DateTime? dtExpiration)
        {
            DateTime curDt = DateTime.Now;
            TimeSpan tsDaysLeft = (DateTime)dtExpiration - curDt;
            return (int)tsDaysLeft.Days;
        }

        //---
        // Validate license
        private VerifyLicenseResult ValidateLicense()
        {
            // Reads the license file again on every call, so changes on disk are picked up, then
            // verifies it against the service URL, the file path and this machine's id. An
            // unreadable file, a missing handler or an exception all return Failed. MonitorLicense
            // calls this inside _licAccessLock.
            VerifyLicenseResult vlRes = VerifyLicenseResult.Failed;

            LogMessage(RenviVex.LogMsgSource.Internal, "ValidateLicense(): entered");

            try
            {
                if (_licenseHandler != null)
                {
                    if (_licenseHandler.ReadXml(_licenseFilePath))
                    {
                        vlRes = _licenseHandler.VerifyLicense(_licenseServiceUrl, _licenseFilePath, _machineId);
                    }
                    else
                    {
                        LogMessage(RenviVex.LogMsgSource.Internal, "ValidateLicense: Unable to read license file: " + _licenseFilePath);
                    }
                }
                else
                {
                    LogMessage(RenviVex.LogMsgSource.Error, "ValidateLicense: Invalid LicenseHandler object");
                }
            }
            catch (Exception ex)
            {
                LogMessage(RenviVex.LogMsgSource.Error, "ValidateLicense: exception: " + ex.Message);
            }

            LogMessage(RenviVex.LogMsgSource.Internal, "ValidateLicense(): leaving; vlRes = " + vlRes);

            return vlRes;
        }

        /// <summary>
        /// Returns "" when there is no license handler; otherwise it passes through the handler's
        /// encrypted numeric form of the machine id.
        /// </summary>
        private string MachineId2EncryptedNumericString()
        {
            string machineIdStr = "";
            if (_licenseHandler != null)
            {
                machineIdStr = _licenseHandler.MachineId2EncryptedNumericString();
            }

            return machineIdStr;
        }

    }// Class AppConnection
}// namespace EvmeVik
