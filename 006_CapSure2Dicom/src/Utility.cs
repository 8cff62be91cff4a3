/*
 * Provides static helpers for license lookup, host network details, password hashing, and a
 * per-user registry store. The registry store encrypts its string values with an IV/key pair
 * (Dval1, Dval2) read from the Encounter key. Encrypted writes and reads under Encounter and
 * Requests need that pair first, and WSKeysExist checks that both keys hold a complete set. Image
 * datasets and patient strings use Rijndael with a 256-bit key and block, whose key and IV come
 * from the SHA-256 of the enclosing folder's name, so encrypt and decrypt must be given paths in
 * folders with the same name. Registry failures are reported through ShowMessageBox, which
 * marshals onto the UI thread.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Web.Configuration;
using System.Windows;
using CyteBex;
using CapSure2.Core;

namespace CapSure2.Dicom
{
    public class Utility
    {
        /// <summary>
        /// Passed to the license handler's constructor; the handler is accepted only if it then
        /// reports _verificationKey from GetVerificationKey.
        /// </summary>
        private Guid _securityKey = new Guid("00000000-0000-0000-0000-000000000001");
        private Guid _verificationKey = new Guid("00000000-0000-0000-0000-000000000002");
       /// <summary>
       /// Shared by encrypt and decrypt. Each call builds a fresh transform from it, so the IV and
       /// key lengths handed in must be sizes this algorithm accepts, or CreateEncryptor or
       /// CreateDecryptor throws.
       /// </summary>
       private static SymmetricAlgorithm _rijn_ = SymmetricAlgorithm.Create(); // Create RijndaelManaged object

        #region Session Validation methods
        
        /// <summary>
        /// Get License key
        /// </summary>
        /// <returns>LicenseHandler</returns>
        public LicenseHandler GetLicenseHandler()
        {
            // Callers must null-check the result. A handler is returned only when construction
            // succeeds and its verification key matches; every other path shows a message box and
            // returns null.
            LicenseHandler lh = null;
            try
            {
                // An exception during construction, mode setup or verification goes to the catch,
                // which shows the exception text and returns null.
                lh = new LicenseHandler(_securityKey);

                // Inform the LicenseHandler that the app is running in VistA mode
                lh.runningVistA = Utilities.Instance.IsCapSure2Vista();
                                           
                // Verify we have the correct version of the DLL using our snake oil
                Guid verificationKey = lh.GetVerificationKey();

                // Any other key rejects the handler; the code falls through to the final return,
                // which then yields null.
                if (verificationKey == _verificationKey)
                    return lh;
                else
                {
                    lh = null;
                    MessageBox.Show(Utilities.Instance.Localize("The_CyteBex_dll_is_invalid")
                        + Environment.NewLine + Utilities.Instance.LocalizedContactMessage());
                }
            }
            catch (Exception ex)
            {
                lh = null;
                MessageBox.Show(Utilities.Instance.Localize("Unable_to_instantiate_LicenseHandler")
                    + ex.ToString() + Environment.NewLine + Utilities.Instance.LocalizedContactMessage());
            }
            return lh;

        }

        /// <summary>
        /// Get the machine id
        /// </summary>
        /// <returns></returns>
         public static string GetMachineId()
        {
            // Starts empty so the method never returns null. A missing handler and a null id from
            // the handler both give an empty string.
            string machineId = "";
            // A throwaway instance is needed because GetLicenseHandler is an instance method; on
            // failure it shows its own message box before this returns.
            Utility vu = new Utility();
            LicenseHandler lh = vu.GetLicenseHandler();
            if (lh != null)
            {
                machineId = lh.GetMachineIdUnencrypted();
                if (machineId == null)
                    machineId = "";
            }
              
            return machineId;
        }

        /// <summary>
        /// Get local IP address
        /// </summary>
        /// <returns>Local IP address string</returns>
        public static String GetLocalIPAddress()
        {
             System.Net.IPHostEntry host;
            string localIP = string.Empty ;
            // Resolves this machine's own host name and walks every address it returns.
            host = System.Net.Dns.GetHostEntry(Dns.GetHostName());
            foreach (System.Net.IPAddress ip in host.AddressList)
            {
                // Matching the enum's name "InterNetwork" keeps IPv4 only. Each later match
                // overwrites the earlier one, so the last IPv4 address wins, and the result stays
                // empty when there is none.
                if (ip.AddressFamily.ToString() == "InterNetwork")
                {
                    localIP = ip.ToString();
                }
            }
            return localIP;
        }

        /// <summary>
        /// Check whether a network connection is available
        /// </summary>
        /// <returns>bool</returns>
        public static bool IsNetworkAvailable()
        {
            // Reports the framework's view that some non-loopback interface is up; this does not
            // test whether any particular host can be reached.
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// Hash a password with SHA256
        /// </summary>
        /// <param name="pw">password</param>
        /// <returns>hex string of the hash</returns>
        public static string HashPassword256(string pw)
        {
            string hashRetVal = string.Empty;
            SHA256Managed sha256 = new SHA256Managed();
            // The UTF-8 bytes of the whole password are hashed, and a null password throws here.
            byte[] hashBytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(pw), 0, Encoding.UTF8.GetByteCount(pw));

            // Each of the 32 hash bytes becomes two lowercase hex digits, giving a 64-character
            // string. For example, byte 0x0A appends "0a".
            foreach (byte b in hashBytes)
                hashRetVal += b.ToString("x2");

            return hashRetVal;
        }

        /// <summary>
        /// Get MAC address
        /// </summary>
        /// <returns>MAC string</returns>
        public static String GetMACAddress()
        {
            string macAddresses = string.Empty;

            // Every interface is examined, and each qualifying one overwrites the previous result,
            // so the last match is returned.
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Qualifies when the interface is up, its description contains neither "Virtual"
                // nor "Pseudo" (case-sensitive), and it has a non-empty address. The address is
                // the bare hex digits without separators, and the result is empty when nothing
                // qualifies.
                if (nic.OperationalStatus == OperationalStatus.Up && !nic.Description.Contains("Virtual") && !nic.Description.Contains("Pseudo") && nic.GetPhysicalAddress().ToString() != "")
                {
                    macAddresses = nic.GetPhysicalAddress().ToString();
                }
            }
          
            return macAddresses;
            
        }

        public static string GetLicense()
        {
            // The license file lives under the all-users application data folder.
            string configPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"LANLEDEX GROUP LLC\CapSure2.0\License.lic");
            string license = string.Empty;

            // Any failure to open or read the file, including a missing file, yields an empty
            // string rather than an exception.
            try
            {
                using (StreamReader sr = new StreamReader(configPath))
                {
                    license = sr.ReadToEnd();
                    // Only CR-LF pairs are removed, so "AB\r\nCD\r\n" becomes "ABCD", while a lone
                    // LF would survive.
                    license = license.Replace("\r\n", "");
                }
            }
            catch
            {
                license = string.Empty;
            }

            return license;
        }

        /// <summary>
        /// Encrypts data with the Dval1/Dval2 pair and stores the Base64 result as Dval3, replacing
        /// any earlier value. If the key cannot be opened, nothing happens and no message is shown.
        /// A missing pair member or an exception shows a message box instead.
        /// </summary>
        public static void WriteRegistry(string data)
        {
            string connectKey = "SOFTWARE\\Microsoft\\Policies_Procedures\\1.0\\Encounter";
            QuickRegistry reg = new QuickRegistry();
            string valueOne = string.Empty; 
            string valueTwo = string.Empty; 

            if (reg.OpenKey("HKEY_CURRENT_USER", connectKey, true) && !reg.Error)
            {
                try
                {
                    valueOne = (string)reg.GetValue("Dval1");
                    valueTwo = (string)reg.GetValue("Dval2");
                    // Dval1 is passed as the IV and Dval2 as the key; ReadRegistry() must use the
                    // same order to get the text back.
                    if (valueOne != null && valueTwo != null)
                        reg.SetValue("Dval3", encrypt(data, valueOne, valueTwo));
                    else
                        ShowMessageBox(Utilities.Instance.Localize("Could_not_create_registry_value") + Environment.NewLine + Utilities.Instance.Localize("Encryption_data_invalid"), "");
                }
                catch
                {
                    ShowMessageBox("Exception: " + Utilities.Instance.Localize("Could_not_create_registry_value"), "Exception"); 
                }
            }
        }

        /// <summary>
        /// Counterpart of WriteRegistry(string). It returns the decrypted Dval3, or an empty string
        /// when the key cannot be opened, Dval3 is absent or empty, the pair is missing, or
        /// decryption throws (the last two with a message box).
        /// </summary>
        public static string ReadRegistry()
        {
            string connectKey = "SOFTWARE\\Microsoft\\Policies_Procedures\\1.0\\Encounter";
            QuickRegistry reg = new QuickRegistry();
            string valueOne = string.Empty;
            string valueTwo = string.Empty;
            string currentValue = string.Empty; 
            string  decryptedValue = string.Empty; 

            // Opened read-only (false), so reading never needs write access to the key.
            if (reg.OpenKey("HKEY_CURRENT_USER", connectKey, false) && !reg.Error)
            {
                try
                {
                    valueOne = (string)reg.GetValue("Dval1");
                    valueTwo = (string)reg.GetValue("Dval2");
                    if (valueOne != null && valueTwo != null)
                    {
                        currentValue = (string)reg.GetValue("Dval3");
                        if (currentValue != null && currentValue != string.Empty)
                            decryptedValue = decrypt(currentValue, valueOne, valueTwo);
                    }
                    else
                    {
                        decryptedValue = string.Empty; 
                        ShowMessageBox(Utilities.Instance.Localize("Could_not_read_registry_value") + Environment.NewLine + Utilities.Instance.Localize("Encryption_data_invalid"), "");
                    }
                }
                catch
                {
                     ShowMessageBox("Exception: " + Utilities.Instance.Localize("Could_not_read_registry_value"), "Exception"); 
                }
            }
            return decryptedValue; 
        }

        /// <summary>
        /// Any failure gives 0. An unopenable key skips the read, and an absent or non-integer
        /// Counter value makes the unboxing cast throw, which is caught.
        /// </summary>
        public static int ReadPatientCounter()
        {
            string connectKey = @"SOFTWARE\Microsoft\Policies_Procedures\1.0\Encounter";
            QuickRegistry reg = new QuickRegistry();
            int value = 0; 

            if (reg.OpenKey("HKEY_CURRENT_USER", connectKey, false) && !reg.Error)
            {
                try
                {
                    value = (int)reg.GetValue("Counter");
                }
                catch
                {
                    value = 0;
                }
            }
            return value; 
        }

        /// <summary>
        /// Stores the counter unencrypted as an integer value. An unopenable key is skipped
        /// silently, while a failing write shows a message box.
        /// </summary>
        public static void WritePatientCounter(int data)
        {
            string connectKey = @"SOFTWARE\Microsoft\Policies_Procedures\1.0\Encounter";
            QuickRegistry reg = new QuickRegistry();

            if (reg.OpenKey("HKEY_CURRENT_USER", connectKey, true) && !reg.Error)
            {
                try
                {
                    reg.SetValue("Counter", data);
                }
                catch
                {
                    ShowMessageBox("Exception: " + Utilities.Instance.Localize("Could_not_write_registry_value"), "Exception"); 
                }
            }
        }

        /// <summary>
        /// Reads the IV/key pair from Encounter, then reuses the same QuickRegistry instance on the
        /// Requests key. Names are matched case-insensitively: json and url take string values that
        /// are encrypted, done and verifydone take int values stored as they are, and any other
        /// name is ignored. Every exception, including a value failing its cast, is swallowed
        /// without notice.
        /// </summary>
        public static void WriteRegistry(string key, object value)
        {
            string connectKey = "SOFTWARE\\Microsoft\\Policies_Procedures\\1.0\\Encounter";
            QuickRegistry reg = new QuickRegistry();
            string valueOne = string.Empty;
            string valueTwo = string.Empty;

            if (reg.OpenKey("HKEY_CURRENT_USER", connectKey, true) && !reg.Error)
            {
                try
                {
                    // get keys
                    valueOne = (string)reg.GetValue("Dval1");
                    valueTwo = (string)reg.GetValue("Dval2");
                }
                catch { }
            }

            // Requests is opened for writing only when neither pair value was read back as null.
            if (valueOne != null && valueTwo != null && reg.OpenKey("HKEY_CURRENT_USER", @"SOFTWARE\Microsoft\Policies_Procedures\1.0\Requests", true) && !reg.Error)
            {
                try
                {
                    // The name is compared in lower case but written under the caller's own
                    // spelling.
                    if (key.ToLower() == "json")
                    {
                        reg.SetValue(key, encrypt((string)value, valueOne, valueTwo));
                    }
                    else if (key.ToLower() == "url")
                    {
                        reg.SetValue(key, encrypt((string)value, valueOne, valueTwo));
                    }
                    else if (key.ToLower() == "done")
                    {
                        reg.SetValue(key, (int)value);
                    }
                    else if (key.ToLower() == "verifydone")
                    {
                        reg.SetValue(key, (int)value);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Counterpart of WriteRegistry(key, value). json and url come back decrypted as strings,
        /// and done and verifydone come back as the stored object. An unknown name, an absent or
        /// empty json/url value, or any exception returns null.
        /// </summary>
        public static object ReadRegistry(string key)
        {
            string connectKey = "SOFTWARE\\Microsoft\\Policies_Procedures\\1.0\\Encounter";
            QuickRegistry reg = new QuickRegistry();
            string valueOne = string.Empty;
            string valueTwo = string.Empty;
            string currentValue = string.Empty;
            object decryptedValue = null;

            if (reg.OpenKey("HKEY_CURRENT_USER", connectKey, false) && !reg.Error)
            {
                try
                {
                    valueOne = (string)reg.GetValue("Dval1");
                    valueTwo = (string)reg.GetValue("Dval2");
                }
                catch { }
            }

            // Requests is opened read-only and only when both pair values are non-null.
            if (valueOne != null && valueTwo != null && reg.OpenKey("HKEY_CURRENT_USER", @"SOFTWARE\Microsoft\Policies_Procedures\1.0\Requests", false) && !reg.Error)
            {
                try
                {
                    if (key.ToLower() == "json")
                    {
                        currentValue = (string)reg.GetValue(key);
                        if (currentValue != null && currentValue != string.Empty)
                            decryptedValue = decrypt(currentValue, valueOne, valueTwo);
                    }
                    else if (key.ToLower() == "url")
                    {
                        currentValue = (string)reg.GetValue(key);
                        if (currentValue != null && currentValue != string.Empty)
                            decryptedValue = decrypt(currentValue, valueOne, valueTwo);
                    }
                    else if (key.ToLower() == "done")
                    {
                        decryptedValue = reg.GetValue(key); 
                    }
                    else if (key.ToLower() == "verifydone")
                    {
                        decryptedValue = reg.GetValue(key);
                    }
                }
                catch { }
            }

            return decryptedValue;
        }

        //
        //---- REGISTRY SESSION LIST  -----
        //
        static string _sessionList = string.Empty;
        /// <summary>
        /// The list is held only in this static field for the life of the process.
        /// ReadSessionRegistry and WriteSessionRegistry just return and replace it, and nothing is
        /// written to the registry.
        /// </summary>
        public static string SessionList
        {
            get { return _sessionList; }
            set { _sessionList = value; }
        }

        /// <summary>
        ///  Return cached session list
        /// </summary>
        /// <returns>registry string</returns>
        public static string ReadSessionRegistry()
        {
            return SessionList; 
        }

        /// <summary>
        /// Write session list
        /// </summary>
        /// <param name="session">session string</param>
        public static void WriteSessionRegistry(string session)
        {
            SessionList = session; 
        }

        //
        //---- VALID WEB SERVICE REGISTRY VALUES  -----
        //

        /// <summary>
        /// Check for valid web service registry values
        /// </summary>
        /// <returns>bool</returns>
        public static bool WSKeysExist()
        {
            // Returns true only when Encounter holds Dval1 and Dval2 and Requests holds json, url,
            // done and verifydone. Each chain stops at its first absent value, and values are
            // checked for presence only, not for content.
            bool retVal1 = false;
            bool retVal2 = false;
            object value = null;
            QuickRegistry reg = new QuickRegistry();

            if (reg.OpenKey("HKEY_CURRENT_USER", @"SOFTWARE\Microsoft\Policies_Procedures\1.0\Encounter", false))
            {
                retVal1 = true;
                value = reg.GetValue("Dval1");
                if (value == null)
                    retVal1 = false;
                else
                {
                    value = reg.GetValue("Dval2");
                    if (value == null)
                        retVal1 = false;
                }
            }
            else
                retVal1 = false;
            // Closed before the same instance opens Requests; both checks always run, whatever the
            // first one found.
            reg.Close(false);

            if (reg.OpenKey("HKEY_CURRENT_USER", @"SOFTWARE\Microsoft\Policies_Procedures\1.0\Requests", false))
            {
                retVal2 = true; 
                value = reg.GetValue("json");
                if (value == null)
                    retVal2 = false;
                else
                {
                    value = reg.GetValue("url");
                    if (value == null)
                        retVal2 = false;
                    else
                    {
                        value = reg.GetValue("done");
                        if (value == null)
                            retVal2 = false;
                        else
                        {
                            value = reg.GetValue("verifydone");
                            if (value == null)
                                retVal2 = false;
                        }
                    }
                }
            }
            reg.Close(false);

            // Equivalent to retVal1 && retVal2.
            if (retVal1)
                return retVal2;
            else 
                return false; 
        }

        // encryption key and vector stored in "HKEY_CURRENT_USER", @"SOFTWARE\Microsoft\Policies_Procedures\1.0\Encounter", Dval1, Dval2
        // encrypted strings stored in "HKEY_CURRENT_USER", @"SOFTWARE\Microsoft\Policies_Procedures\1.0\Encounter", Dval3
        // single patient counter stored in "HKEY_CURRENT_USER", @"SOFTWARE\Microsoft\Policies_Procedures\1.0\Encounter", Counter

        // Auto-launch web service strings stored in "HKEY_CURRENT_USER", @"SOFTWARE\Microsoft\Policies_Procedures\1.0\Requests"

        // strings to encrypt
        private static string encrypt(string stream, string iv, string key)
        {
            // Get the bytes of the string
            byte[] bytesIV = Encoding.ASCII.GetBytes(iv);
            // The iv and key strings become ASCII bytes, so their character counts are the byte
            // lengths the shared algorithm must accept. The plaintext itself is encoded as UTF-8.
            byte[] bytesKey = Encoding.ASCII.GetBytes(key);
            byte[] bytesToBeEncrypted = Encoding.UTF8.GetBytes(stream);
            string encryptedString = string.Empty; 

            using (MemoryStream ms = new MemoryStream())
            {
                // The CryptoStream is disposed before ms.ToArray so the final padded block is
                // flushed into ms; reading earlier would lose that block.
                using (CryptoStream cs = new CryptoStream(ms, _rijn_.CreateEncryptor(bytesKey, bytesIV), CryptoStreamMode.Write))
                    cs.Write(bytesToBeEncrypted, 0, bytesToBeEncrypted.Length);
                
                // Base64 makes the ciphertext storable as a registry string value.
                encryptedString =  Convert.ToBase64String(ms.ToArray());
            }

            return encryptedString;
        }

        // strings to decrypt
        private static string decrypt(string stream, string iv, string key)
        {
            // Get the bytes of the string
            byte[] bytesIV = Encoding.ASCII.GetBytes(iv);
            byte[] bytesKey = Encoding.ASCII.GetBytes(key);
            // Input that is not Base64 throws FormatException here; both registry readers catch
            // it.
            byte[] bytesToBeDecrypted = Convert.FromBase64String(stream);
            string decryptedString = string.Empty; 

            using (MemoryStream ms = new MemoryStream())
            {
                // A wrong pair or altered ciphertext normally fails the PKCS7 padding check as the
                // stream is disposed, throwing to the caller's catch.
                using (CryptoStream cs = new CryptoStream(ms, _rijn_.CreateDecryptor(bytesKey, bytesIV), CryptoStreamMode.Write))
                    cs.Write(bytesToBeDecrypted, 0, bytesToBeDecrypted.Length);

                decryptedString = Encoding.UTF8.GetString(ms.ToArray());
            }

            return decryptedString;
        }

        // encyrpt and decrypt methods for Dicom images stored on disk until TIU not needed
        public static MemoryStream EncryptDataset256(MemoryStream stream, string fileName)
        {
            // The file named by fileName is never read here; only its directory name feeds the
            // key.
            CryptoStream cryptoStream = null;
            RijndaelManaged rm = new RijndaelManaged();
            // ToArray copies the whole buffer regardless of Position, so the caller's stream is
            // left as it was.
            byte[] pixelData = stream.ToArray();
            // A 256-bit block is Rijndael rather than AES, so only RijndaelManaged with the same
            // sizes, mode and padding can reverse this.
            rm.KeySize = 256;
            rm.BlockSize = 256;
            rm.Mode = CipherMode.CBC;
            rm.Padding = PaddingMode.PKCS7;

            string fullPath = System.IO.Path.GetFullPath(fileName);
            // For C:\Data\P123\img.dcm the directory C:\Data\P123 splits on backslashes into C:,
            // Data and P123, so patientKey is "P123". Every file in that folder therefore shares
            // one key and IV.
            string[] patientFolder = System.Text.RegularExpressions.Regex.Split(System.IO.Path.GetDirectoryName(fullPath), @"\\");
            string patientKey = patientFolder[patientFolder.Length - 1];

            string hashRetVal = string.Empty;
            SHA256 sha256 = SHA256.Create();
            byte[] hashBytes = sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(patientKey));

            foreach (byte b in hashBytes)
                hashRetVal += b.ToString("x2");

            // The 64-character hex digest is split into two 32-character halves. As ASCII these
            // give a 32-byte (256-bit) key and a 32-byte IV, which matches the 256-bit block size.
            string key = hashRetVal.Substring(0, 32);
            string iv = hashRetVal.Substring(32);

            rm.Key = Encoding.ASCII.GetBytes(key);
            rm.IV = Encoding.ASCII.GetBytes(iv);

            // Take the data stream inside the MemoryStream to encrypt
            using (ICryptoTransform cryptor = rm.CreateEncryptor(rm.Key, rm.IV))
            {
                try
                {
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        using (cryptoStream = new CryptoStream(memStream, cryptor, CryptoStreamMode.Write))
                            cryptoStream.Write(pixelData, 0, pixelData.Length);
                        // The CryptoStream is disposed first so the padded last block is flushed.
                        // The returned stream is a fresh copy positioned at 0.
                        return new MemoryStream(memStream.ToArray());
                    }
                }
                catch (Exception ex)
                {
                    // Encryption failures are logged and returned as null. Exceptions from path
                    // handling above the try are not caught and reach the caller.
                    DicomPanelViewModel.Instance.Logger.Error("Exception encrypting image file: " + ex.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Reads the whole encrypted file and decrypts it with the key and IV derived from its
        /// folder name, the same way EncryptDataset256 derives them. A file moved into a
        /// differently named folder therefore no longer decrypts.
        /// </summary>
        public static MemoryStream DecryptDataset256(string fileName)
        {
            CryptoStream cryptoStream = null;
            RijndaelManaged rm = new RijndaelManaged();
            rm.KeySize = 256;
            rm.BlockSize = 256;
            rm.Mode = CipherMode.CBC;
            rm.Padding = PaddingMode.PKCS7;

            string fullPath = System.IO.Path.GetFullPath(fileName);
            string[] patientFolder = System.Text.RegularExpressions.Regex.Split(System.IO.Path.GetDirectoryName(fullPath), @"\\");
            string patientKey = patientFolder[patientFolder.Length - 1];

            string hashRetVal = string.Empty;
            SHA256 sha256 = SHA256.Create();
            byte[] hashBytes = sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(patientKey));

            foreach (byte b in hashBytes)
                hashRetVal += b.ToString("x2");

            string key = hashRetVal.Substring(0, 32);
            string iv = hashRetVal.Substring(32);

            rm.Key = Encoding.ASCII.GetBytes(key);
            rm.IV = Encoding.ASCII.GetBytes(iv);

            using (ICryptoTransform cryptor = rm.CreateDecryptor(rm.Key, rm.IV))
            {
                byte[] pixelData = null;

                // Opening and reading happen outside the try, so a missing or locked file throws
                // to the caller instead of returning null.
                using (FileStream fn = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader reader = new BinaryReader(fn))
                    {
                        FileInfo fileInfo = new FileInfo(fileName);
                        long numBytes = fileInfo.Length;
                        // The length is cast to int, so only files under 2 GB can be read in one
                        // call.
                        pixelData = reader.ReadBytes((int)numBytes);
                    }
                }

                try
                {
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        using (cryptoStream = new CryptoStream(memStream, cryptor, CryptoStreamMode.Write))
                            cryptoStream.Write(pixelData, 0, pixelData.Length);

                        return new MemoryStream(memStream.ToArray());
                    }
                }
                catch (Exception ex)
                {
                    // A wrong folder name or corrupted bytes normally fails the padding check and
                    // ends here, logged and returned as null.
                    DicomPanelViewModel.Instance.Logger.Error("Exception decrypting image file: " + ex.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Encrypts UTF-8 text with the same folder-derived key and IV as the image methods and
        /// returns Base64. If encryption throws, the error is logged and an empty string is
        /// returned.
        /// </summary>
        public static string EncryptPatient256(string patient, string fileName)
        {
            CryptoStream cryptoStream = null;
            string encryptedData = string.Empty; 
            // A null patient throws here, before the try, so the exception reaches the caller.
            byte[] sourceData = Encoding.UTF8.GetBytes(patient);

            RijndaelManaged rm = new RijndaelManaged();
            rm.KeySize = 256;
            rm.BlockSize = 256;
            rm.Mode = CipherMode.CBC;
            rm.Padding = PaddingMode.PKCS7;

            string fullPath = System.IO.Path.GetFullPath(fileName);
            string[] patientFolder = System.Text.RegularExpressions.Regex.Split(System.IO.Path.GetDirectoryName(fullPath), @"\\");
            string patientKey = patientFolder[patientFolder.Length - 1];

            string hashRetVal = string.Empty;
            SHA256 sha256 = SHA256.Create();
            byte[] hashBytes = sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(patientKey));

            foreach (byte b in hashBytes)
                hashRetVal += b.ToString("x2");

            string key = hashRetVal.Substring(0, 32);
            string iv = hashRetVal.Substring(32);

            rm.Key = Encoding.ASCII.GetBytes(key);
            rm.IV = Encoding.ASCII.GetBytes(iv);

            using (ICryptoTransform cryptor = rm.CreateEncryptor(rm.Key, rm.IV))
            {
                try
                {
                    using (MemoryStream strm = new MemoryStream())
                    {
                        using (cryptoStream = new CryptoStream(strm, cryptor, CryptoStreamMode.Write))
                            cryptoStream.Write(sourceData, 0, sourceData.Length);
                        
                        // The CryptoStream has already been disposed at this point, so strm holds
                        // every block, including the padding.
                        encryptedData = Convert.ToBase64String(strm.ToArray());
                    }
                }

                catch (Exception ex)
                {
                    DicomPanelViewModel.Instance.Logger.Error("Exception encrypting patient file: " + ex.Message);
                }
            }

            return encryptedData;
        }

        /// <summary>
        /// Reverses EncryptPatient256 and needs a path in a folder with the same name as the one
        /// used to encrypt. A decryption failure is logged and gives an empty string.
        /// </summary>
        public static string DecryptPatient256(string patient, string fileName)
        {
            CryptoStream cryptoStream = null;
            // Decoding runs before the try, so malformed Base64 throws FormatException to the
            // caller rather than returning empty.
            byte[] sourceData = Convert.FromBase64String(patient); 
            string decryptedData = string.Empty; 

            RijndaelManaged rm = new RijndaelManaged();
            rm.KeySize = 256;
            rm.BlockSize = 256;
            rm.Mode = CipherMode.CBC;
            rm.Padding = PaddingMode.PKCS7;

            string fullPath = System.IO.Path.GetFullPath(fileName);
            string[] patientFolder = System.Text.RegularExpressions.Regex.Split(System.IO.Path.GetDirectoryName(fullPath), @"\\");
            string patientKey = patientFolder[patientFolder.Length - 1];

            string hashRetVal = string.Empty;
            SHA256 sha256 = SHA256.Create();
            byte[] hashBytes = sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(patientKey));

            foreach (byte b in hashBytes)
                hashRetVal += b.ToString("x2");

            string key = hashRetVal.Substring(0, 32);
            string iv = hashRetVal.Substring(32);

            rm.Key = Encoding.ASCII.GetBytes(key);
            rm.IV = Encoding.ASCII.GetBytes(iv);

            using (ICryptoTransform cryptor = rm.CreateDecryptor(rm.Key, rm.IV))
            {
                try
                {
                    using (MemoryStream decryptedStream = new MemoryStream()) 
                    {
                        using (cryptoStream= new CryptoStream(decryptedStream, cryptor, CryptoStreamMode.Write))
                            cryptoStream.Write(sourceData, 0, sourceData.Length);
                        // The bytes are read only after the CryptoStream is disposed, so the last
                        // block has already been unpadded and written.
                        decryptedData = Encoding.UTF8.GetString(decryptedStream.ToArray());
                    }
                }

                catch (Exception ex)
                {
                    DicomPanelViewModel.Instance.Logger.Error("Exception decrypting patient file: " + ex.Message);
                }
            }

            return decryptedData; 
        }

        // Message box call on the dispatcher thread
        public static void ShowMessageBox(string msg, string caption)
        {
            // Invoke is synchronous: a worker thread waits until the box is closed on the UI
            // thread. Without a running Application, nothing is shown.
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                MessageBox.Show(Application.Current.MainWindow, msg, caption);
            }
                ));
            }
        }

        // Message box call on the dispatcher thread
        public static MessageBoxResult ShowMessageBoxWithResult(string msg, string caption, MessageBoxButton btn, MessageBoxImage img)
        {
            // Stays None when there is no Application. Because Invoke returns only after the
            // lambda has run, the captured local holds the user's choice when it is returned.
            MessageBoxResult messageBoxResult = MessageBoxResult.None;
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                messageBoxResult = MessageBox.Show(Application.Current.MainWindow, msg, caption, btn, img);
            }
                ));
            }
            return messageBoxResult;
        }

        /// <summary>
        /// Removes special chars from the caller string
        /// and returns a safe string.
        /// </summary>
        /// <param name="str2Xform"></param>
        /// <returns></returns>
        public static string TransformSpecialChars(string str2Xform)
        {
            string ret = string.Empty;
            // test for null or empty string and return
            if (!string.IsNullOrEmpty(str2Xform))
            {
                // Deletes & < > ' " and / outright rather than escaping them, so "a<b>&'c" becomes
                // "abc". Null or empty input returns an empty string.
                ret = str2Xform.Replace("&","").Replace("<","").Replace(">","").Replace("'","").Replace("\"","").Replace("/","");
            }
            
            return ret;
        }

        /// <summary>
        /// Localization helper method
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string Localize(string key)
        {
            try
            {
                string localizedValue;
                // Builds a prefixed lookup string from key and resolves it through the
                // localization extension.
                WPFLocalizeExtension.Extensions.LocExtension locExtension = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:" + key);
                locExtension.ResolveLocalizedValue(out localizedValue);
                return localizedValue;
            }
            catch
            {
                // On any exception the key itself is returned unchanged, so a failed lookup still
                // yields text.
                return key;
            }
        }

        #endregion
    }
}
