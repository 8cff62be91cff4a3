/*
 * Derives a per-project settings folder and file path, and gives subclasses helpers to build and
 * read flat XML whose values are direct children of one root element. It also provides SHA-1
 * checksums and AES encryption and decryption of raw bytes under a fixed key and IV. Subclasses
 * implement WriteConfigFile and ReadConfigFile. Writers call CreateInitialXml, then
 * AddXmlElementLevel2 per value; readers fetch values with the GetXmlValue methods. Checksum,
 * parse and cipher failures are swallowed and come back as null, so callers test for null rather
 * than catch.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Linq;

namespace SellaLin.Configuration.Base
{
    abstract internal class ConfigManager
    {
        #region Const Variables

        //XML
        protected string CONFIG_FILE = @"\config.dat";
        private string X_COMMAND = "Command";

        //CIPHER
        const string _cipherPassword = "REPLACE_WITH_KEY";
        /// <summary>
        /// Each character of the key string above and of this IV becomes one byte of a 16-byte
        /// array in EncryptData and DecryptData, so neither may exceed 16 characters; a longer one
        /// overruns the array, and the swallowed exception makes both methods return null.
        /// </summary>
        const string _cipherIV = "REPLACE_WITH_IV_";

        #endregion Const Variables

        #region Private Variables

        private string _projectName = null;

        #endregion Private Variables

        #region Constructors

        public ConfigManager(string projectName)
        {
            _projectName = projectName;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Combines the fixed ProgramData root with a vendor folder and _projectName, giving a
        /// folder path with no trailing separator.
        /// </summary>
        public String GetDir() {

            string directory = "C:\\ProgramData\\";

            string dir = Path.Combine(
                    directory,
                    "LANLEDEX GROUP LLC\\" + _projectName);
            return dir;
        }

        public String GetFilePath()
        {
            // CONFIG_FILE starts with a backslash, so plain concatenation yields
            // folder\config.dat; a value without it would fuse with the folder name.
            return GetDir() + CONFIG_FILE;
        }

        /// <summary>
        /// With no argument, hashes the file currently on disk; ReadConfigFile passes bytes it
        /// already read to avoid a second read. Returns the Base64 SHA-1 digest (20 bytes, 28
        /// characters), or null if reading or hashing throws.
        /// </summary>
        public String CalculateChecksum(byte[] data = null) 
        {
            String checksum = null;
            try
            {
                if (data == null)
                {
                    data = File.ReadAllBytes(GetFilePath());
                }

                var sha1 = System.Security.Cryptography.SHA1.Create();
                checksum = Convert.ToBase64String(sha1.ComputeHash(data));
            }
            catch { /*Unable To Check Sum*/ }
            return checksum;
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Both parameters are ref so the caller's variables receive the new document and its root
        /// element, replacing anything passed in; this must run before AddXmlElementLevel2, which
        /// appends to that root.
        /// </summary>
        protected void CreateInitialXml(ref XmlDocument doc, ref XmlNode commandNode)
        {
            //Create the document and command node
            doc = new XmlDocument();
            XmlNode docNode = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            doc.AppendChild(docNode);
            commandNode = doc.CreateElement(X_COMMAND);
            doc.AppendChild(commandNode);
        }

        /// <summary>
        /// Nodes must be created by the document that owns them, which is why doc is passed
        /// alongside commandNode.
        /// </summary>
        protected void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode commandNode, string tag, string value)
        {
            XmlNode node = doc.CreateElement(tag);
            node.AppendChild(doc.CreateTextNode(value));
            commandNode.AppendChild(node);
        }

        protected void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode commandNode, string tag, bool value)
        {
            AddXmlElementLevel2(ref doc, ref commandNode, tag, value.ToString());
        }

        protected void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode commandNode, string tag, int value)
        {
            AddXmlElementLevel2(ref doc, ref commandNode, tag, value.ToString());
        }

        protected void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode commandNode, string tag, Decimal value)
        {
            // int and decimal values are formatted with the current culture, and the Get methods
            // parse with it too, so a value like 1.5 round-trips only when writer and reader share
            // a culture.
            AddXmlElementLevel2(ref doc, ref commandNode, tag, value.ToString());
        }

        protected String XmlDocument2String(XmlDocument doc)
        {
            StringWriter sw = new StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(sw);
            xtw.Formatting = Formatting.Indented;
            doc.WriteTo(xtw);
            return sw.ToString();
        }

        protected string GetXmlValueString(XElement abstracts, string tag)
        {
            string val = null;
            // Searches only direct children named tag and takes the first; Value joins all text
            // inside it, so an empty element yields "" and a missing one null.
            var xes = abstracts.Elements(tag).Select(el => el.Value);
            var values = xes.ToList();
            if (values.Count > 0)
            {
                val = values[0];
            }
            return val;
        }

        protected int? GetXmlValueInt(XElement abstracts, string tag)
        {
            int? val = null;
            string strVal = GetXmlValueString(abstracts, tag);
            if (strVal != null)
            {
                // Unparseable or out-of-range text, such as "abc", "" or "99999999999", leaves val
                // null so callers can fall back with ??.
                try { val = Convert.ToInt32(strVal); }
                catch { /*error*/ }
            }
            return val;
        }

        protected Decimal? GetXmlValueDecimal(XElement abstracts, string tag)
        {
            decimal? val = null;
            string strVal = GetXmlValueString(abstracts, tag);
            if (strVal != null)
            {
                try { val = Convert.ToDecimal(strVal); }
                catch { /*error*/ }
            }
            return val;
        }

        protected bool? GetXmlValueBool(XElement abstracts, string tag)
        {
            bool? val = null;
            string strVal = GetXmlValueString(abstracts, tag);
            if (strVal != null)
            {
                // Convert.ToBoolean accepts "True" or "False" in any letter case; "1" or "yes"
                // yields null.
                try { val = Convert.ToBoolean(strVal); }
                catch { /*error*/ }
            }
            return val;
        }

        protected Guid? GetXmlValueGuid(XElement abstracts, string tag)
        {
            Guid? val = null;
            string strVal = GetXmlValueString(abstracts, tag);
            if (strVal != null)
            {
                try { val = new Guid(strVal); }
                catch { /*error*/ }
            }
            return val;
        }

        #endregion Protected Methods

        #region Abstract Methods

        abstract public void WriteConfigFile(ConfigData cd);

        abstract public ConfigData ReadConfigFile();

        #endregion Abstract Methods

        public bool DoesConfigFileExist()
        {
            bool exists = false;
            string filePath = GetDir() + CONFIG_FILE;
            if (File.Exists(filePath))
            {
                exists = true;
            }
            return exists;
        }

        protected byte[] EncryptData(byte[] data)
        {
            byte[] val = null;
            try
            {
                // Both arrays are 16 bytes, so AES runs with a 128-bit key; each character is cast
                // to a byte, keeping only its low 8 bits.
                byte[] pwB = new byte[16];
                byte[] ivB = new byte[16];

                for (int i = 0; i < _cipherPassword.Length; i++)
                {
                    pwB[i] = (byte)_cipherPassword[i];
                }
                for (int i = 0; i < _cipherIV.Length; i++)
                {
                    ivB[i] = (byte)_cipherIV[i];
                }

                AesManaged aesA = (AesManaged)Aes.Create("AesManaged");
                aesA.BlockSize = 128;
                aesA.Padding = System.Security.Cryptography.PaddingMode.ANSIX923;
                aesA.Key = pwB;
                aesA.IV = ivB;
                ICryptoTransform encryptor = aesA.CreateEncryptor();

                using (MemoryStream outputStream = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(outputStream, encryptor, CryptoStreamMode.Write))
                    {
                        int bytesWritten = 0;
                        byte[] buf = new byte[16];
                        // Feeds the input in 16-byte chunks, running ceil(Length/16) rounds, each
                        // writing min(16, remaining); e.g. 40 bytes gives writes of 16, 16 and 8,
                        // and empty input runs no rounds.
                        for (int i = 0; i < Math.Ceiling((double)data.Length / (aesA.BlockSize / 8)); i++)
                        {
                            int bytesRead = (int)Math.Min(buf.Length, data.Length - bytesWritten);
                            Buffer.BlockCopy(data, bytesWritten, buf, 0, bytesRead);
                            bytesWritten += bytesRead;
                            csEncrypt.Write(buf, 0, bytesRead);
                        }

                        // Closing the CryptoStream emits the final padded block, so the 40-byte
                        // example yields 48 bytes and empty input one 16-byte block; reading the
                        // MemoryStream before this would lose that block, and ToArray still works
                        // after the stream is closed.
                        csEncrypt.Close();
                        outputStream.Flush();
                        val = outputStream.ToArray();
                    }
                }
            }
            catch (Exception)
            {
            }
            return val;
        }

        protected byte[] DecryptData(byte[] data)
        {
            byte[] val = null;
            try
            {
                byte[] pwB = new byte[16];
                byte[] ivB = new byte[16];

                for (int i = 0; i < _cipherPassword.Length; i++)
                {
                    pwB[i] = (byte)_cipherPassword[i];
                }
                for (int i = 0; i < _cipherIV.Length; i++)
                {
                    ivB[i] = (byte)_cipherIV[i];
                }

                AesManaged aesA = (AesManaged)Aes.Create("AesManaged");
                aesA.BlockSize = 128;
                aesA.Padding = System.Security.Cryptography.PaddingMode.ANSIX923;
                aesA.Key = pwB;
                aesA.IV = ivB;
                ICryptoTransform decryptor = aesA.CreateDecryptor();

                using (MemoryStream outputStream = new MemoryStream())
                {
                    using (CryptoStream csDecrypt = new CryptoStream(outputStream, decryptor, CryptoStreamMode.Write))
                    {
                        int bytesWritten = 0;
                        byte[] buf = new byte[16];
                        for (int i = 0; i < Math.Ceiling((double)data.Length / (aesA.BlockSize / 8)); i++)
                        {
                            int bytesRead = (int)Math.Min(buf.Length, data.Length - bytesWritten);
                            Buffer.BlockCopy(data, bytesWritten, buf, 0, bytesRead);
                            bytesWritten += bytesRead;
                            csDecrypt.Write(buf, 0, bytesRead);
                        }

                        // Close removes the ANSI X9.23 padding from the last block; input whose
                        // length is not a multiple of 16, or that was made with another key, IV or
                        // padding, usually throws here and the method returns null.
                        csDecrypt.Close();
                        outputStream.Flush();
                        val = outputStream.ToArray();
                    }
                }
            }
            catch (Exception)
            {
            }
            return val;
        }
    }
}
