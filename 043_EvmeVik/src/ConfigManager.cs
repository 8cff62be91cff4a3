/*
 * Stores ConfigData on disk as XML that is encrypted and then Base64-encoded, and reads it back.
 * WriteConfigFile builds a Command root with one child per field, serializes it with indentation,
 * encrypts it with CryptoEngine.Encrypt and replaces the file. ReadConfigFile reverses this,
 * trying CryptoEngine.Decrypt_legacy first and CryptoEngine.Decrypt if that throws, then maps the
 * tags into a new ConfigData. The folder path includes the project name, so SetProjectName should
 * run before any file access, and all file work shares one lock object on the singleton.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace EvmeVik
{
    internal class ConfigManager
    {
        private static ConfigManager _instance;
        private const string SubKey_32Bit = @"Wow6432Node";
        /// <summary>
        /// Begins with a backslash because it is appended to GetDir() by plain string
        /// concatenation, not Path.Combine.
        /// </summary>
        private const string CONFIG_FILE = @"\config.dat";
        private string _projectName;
        /// <summary>
        /// Element names for the XML; reading and writing must use the same tags, or values come
        /// back as empty, 0 or false.
        /// </summary>
        private string X_COMMAND = "Command";
        private string X_LICENSEKEY = "LicenseKey";
        private string X_MACHINEID = "MachineId";
        private string X_LASTSERVERACCESS = "LastServAccess";
        private string X_INVALIDDT = "InvalidDT";

        /// <summary>
        /// Guards existence checks, reads, deletes and writes of the file, so one caller on this
        /// instance cannot read a file another is midway through replacing.
        /// </summary>
        private Object _accessLock = new Object();

        private ConfigManager()
        {
        }

        public static ConfigManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ConfigManager();
                }

                return _instance;
            }//get
        }

        public void SetProjectName(string projectName)
        {
            // The name is read on every GetDir call, so changing it later sends subsequent reads
            // and writes to another folder.
            _projectName = projectName;
        }

        /// <summary>
        /// Creates a fresh document with an XML declaration and an empty Command root, handed back
        /// through both ref parameters for the AddXmlElementLevel2 overloads.
        /// </summary>
        private void CreateInitialXml(ref XmlDocument doc, ref XmlNode commandNode)
        {
            doc = new XmlDocument();
            XmlNode docNode = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            doc.AppendChild(docNode);

            commandNode = doc.CreateElement(X_COMMAND);
            doc.AppendChild(commandNode);
        }

        /// <summary>
        /// Appends a child element named tag, with value as its text, under the root; the typed
        /// overloads below format their value with ToString and forward here.
        /// </summary>
        private void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode commandNode, string tag, string value)
        {
            XmlNode xmlNode = doc.CreateElement(tag);

            XmlText xmlText = doc.CreateTextNode(value);
            xmlNode.AppendChild(xmlText);

            commandNode.AppendChild(xmlNode);
        }
        private void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode commandNode, string tag, bool value)
        {
            var valueStr = value.ToString();
            AddXmlElementLevel2(ref doc, ref commandNode, tag, valueStr);
        }
        private void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode commandNode, string tag, int value)
        {
            var valueStr = value.ToString();
            AddXmlElementLevel2(ref doc, ref commandNode, tag, valueStr);
        }
        private void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode commandNode, string tag, decimal value)
        {
            var valueStr = value.ToString();
            AddXmlElementLevel2(ref doc, ref commandNode, tag, valueStr);
        }
        protected void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode commandNode, string tag, long value)
        {
            var valueStr = value.ToString();
            AddXmlElementLevel2(ref doc, ref commandNode, tag, valueStr);
        }

        private string XmlDocument2String(XmlDocument doc)
        {
            StringWriter sw = new StringWriter();
            XmlTextWriter tx = new XmlTextWriter(sw);
            tx.Formatting = System.Xml.Formatting.Indented;
            doc.WriteTo(tx);

            var sourceXml = sw.ToString();
            return sourceXml;
        }

        /// <summary>
        /// Builds the folder from a fixed ProgramData path, a fixed folder name and the project
        /// name; with no project name set, the last segment is empty.
        /// </summary>
        private string GetDir()
        {
            string certDir = System.IO.Path.Combine(@"C:\ProgramData\", "LANLEDEX GROUP LLC" + @"\" + _projectName);
            return certDir;
        }

        /// <summary>
        /// Returns the text of the first direct child named tag, or null when there is none; later
        /// duplicates and nested elements are ignored.
        /// </summary>
        private string GetXmlValueString(XElement abstracts, string tag)
        {
            string ret = null;
            var vals = abstracts.Elements(tag).Select(el => el.Value).ToList();
            if (vals.Count > 0)
            {
                ret = vals[0];
            }
            return ret;
        }

        /// <summary>
        /// A missing tag and text that does not parse both give 0, so the caller cannot tell them
        /// apart from a stored 0.
        /// </summary>
        private int GetXmlValueInt(XElement abstracts, string tag)
        {
            int ret = 0;
            var valStr = GetXmlValueString(abstracts, tag);

            if (valStr != null)
            {
                try
                {
                    ret = Convert.ToInt32(valStr);
                }
                catch
                {
                    ret = 0;
                }
            }
            return ret;
        }

        private decimal GetXmlValueDecimal(XElement abstracts, string tag)
        {
            decimal ret = 0;
            var valStr = GetXmlValueString(abstracts, tag);

            if (valStr != null)
            {
                try
                {
                    ret = Convert.ToDecimal(valStr);
                }
                catch
                {
                    ret = 0;
                }
            }
            return ret;
        }

        private bool GetXmlValueBool(XElement abstracts, string tag)
        {
            bool ret = false;
            var valStr = GetXmlValueString(abstracts, tag);

            if (valStr != null)
            {
                try
                {
                    ret = Convert.ToBoolean(valStr);
                }
                catch
                {
                    ret = false;
                }
            }
            return ret;
        }

        private Guid GetXmlValueGuid(XElement abstracts, string tag)
        {
            var ret = Guid.Empty;
            var valStr = GetXmlValueString(abstracts, tag);

            if (valStr != null)
            {
                try
                {
                    ret = new Guid(valStr);
                }
                catch
                {
                    ret = Guid.Empty;
                }
            }
            return ret;
        }

        /// <summary>
        /// Used for the access time: a missing or bad value gives 0 ticks, which is earlier than
        /// the 1970 default in ConfigData.
        /// </summary>
        private long GetXmlValueLong(XElement abstracts, string tag)
        {
            long ret = 0;
            var valStr = GetXmlValueString(abstracts, tag);

            if (valStr != null)
            {
                try
                {
                    ret = Convert.ToInt64(valStr);
                }
                catch
                {
                    ret = 0;
                }
            }
            return ret;
        }

        public bool DoesConfigFileExist()
        {
            var config = GetDir() + CONFIG_FILE;
            bool ret = false;
            lock (_accessLock)
            {
                ret = (File.Exists(config)) ? true : false;
            }//lock
            return ret;
        }

        /// <summary>
        /// Returns true only when the file exists and its text decodes, decrypts and parses; on any
        /// failure cd is a fresh default ConfigData and the result is false. Missing tags leave
        /// strings empty, ticks at 0 and the flag false.
        /// </summary>
        public bool ReadConfigFile(out ConfigData cd)
        {
            cd = new ConfigData();

            var config = GetDir() + CONFIG_FILE;
            var configExists = DoesConfigFileExist();

            if (configExists)
            {
                try
                {
                    XElement xe = null;

                    // Holds the Base64-decoded file bytes, which are decrypted below.
                    byte[] unencryptedConfigData = null;

                    // The lock covers reading and Base64 decoding; decryption and parsing run
                    // after it is released.
                    lock (_accessLock)
                    {
                        using (StreamReader sr = new StreamReader(config))
                        {
                            var encryptedString = sr.ReadToEnd();
                            unencryptedConfigData = Convert.FromBase64String(encryptedString);
                        }//using
                    }//lock

                    if (unencryptedConfigData != null)
                    {
                        // The legacy decryption is tried first; if it or the parse throws, Decrypt
                        // is used, and if that also throws, the outer catch makes the method
                        // return false.
                        try
                        {
                            var unencrypted = CryptoEngine.Decrypt_legacy(unencryptedConfigData);
                            xe = XElement.Parse(Encoding.UTF8.GetString(unencrypted));
                        }
                        catch
                        {
                            var unencrypted = CryptoEngine.Decrypt(unencryptedConfigData);
                            xe = XElement.Parse(Encoding.UTF8.GetString(unencrypted));
                        }
                        cd._licenseKey = GetXmlValueString(xe, X_LICENSEKEY);
                        cd._machineId = GetXmlValueString(xe, X_MACHINEID);
                        cd._ticksLastServerAccess = GetXmlValueLong(xe, X_LASTSERVERACCESS);
                        cd._invalidDT = GetXmlValueBool(xe, X_INVALIDDT);

                        return true;
                    }

                }
                catch (Exception)
                {
                    // Discards any partly filled values, so the caller gets defaults together with
                    // false.
                    cd = new ConfigData();
                }
            }//configExists
            return false;
        }

        /// <summary>
        /// Does nothing for a null cd and catches every exception, so callers get no sign that the
        /// write did not happen.
        /// </summary>
        public void WriteConfigFile(ConfigData cd)
        {
            if (cd != null)
            {
                try
                {
                    XmlDocument doc = null;
                    XmlNode node = null;

                    CreateInitialXml(ref doc, ref node);

                    AddXmlElementLevel2(ref doc, ref node, X_LICENSEKEY, cd._licenseKey);
                    AddXmlElementLevel2(ref doc, ref node, X_MACHINEID, cd._machineId);
                    AddXmlElementLevel2(ref doc, ref node, X_LASTSERVERACCESS, cd._ticksLastServerAccess);
                    AddXmlElementLevel2(ref doc, ref node, X_INVALIDDT, cd._invalidDT);

                    var sourceXml = XmlDocument2String(doc);

                    // Encryption and encoding happen before taking the lock, so the lock is held
                    // only for the disk work.
                    var sourceEncrypted = CryptoEngine.Encrypt(Encoding.UTF8.GetBytes(sourceXml));
                    string encryptBase64 = Convert.ToBase64String(sourceEncrypted);

                    lock (_accessLock)
                    {
                        //create directory if we have to
                        string dir = GetDir();

                        if (!Directory.Exists(dir))
                        {
                            Directory.CreateDirectory(dir);
                        }

                        //get rid of old file, if any
                        string filePath = dir + CONFIG_FILE;

                        // Deleting first means File.CreateText starts from an empty file; if the
                        // process stops between the delete and the write, the file is gone and
                        // ReadConfigFile returns false.
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }

                        using (StreamWriter sw = File.CreateText(filePath))
                        {
                            // The Base64 text gets a trailing line break; Convert.FromBase64String
                            // skips whitespace, so reading it back still works.
                            sw.WriteLine(encryptBase64);
                            sw.Flush();
                            sw.Close();
                        }
                    }//lock
                }
                catch
                {
                }
            }
        }

        public string GetConfigFilePath()
        {
            var config = GetDir() + CONFIG_FILE;
            return config;
        }

    }
}
