/*
 * Holds settings objects for several client configurations, plus two managers that save the
 * CapSure3 and main settings as XML files under the directory returned by the base class's GetDir.
 * Each data class's constructor sets the defaults. A manager's ReadConfigFile starts from a fresh
 * default object and replaces each field with the value found in the file, keeping the default
 * field by field; any read or parse failure returns an all-default object instead. WriteConfigFile
 * builds a document with the base helpers CreateInitialXml and AddXmlElementLevel2, serializes it
 * with XmlDocument2String and replaces the file. The element-name strings serve both writing and
 * reading, so renaming one changes the file format in both directions.
 */
using SellaLin.Configuration.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace sydeNia.Configuration
{
    /// <summary>
    /// Settings saved by ConfigManager_CapSure3. The constructor's values are what ReadConfigFile
    /// and LoadConfigFromArray keep for an element that gives no value, and the two anonymous IDs
    /// are nullable so that "no value" is written as empty element text.
    /// </summary>
    class ConfigData_CapSure3 : ConfigData
    {
        #region Properties
        public string checksum { get; set; }
        public string RemoteIP { get; set; }
        public int RemotePort { get; set; }
        public int LanguageID { get; set; }
        public string AnonJoinID { get; set; }
        public Nullable<decimal> AnonUserID { get; set; }
        public Nullable<int> AnonConfID { get; set; }
        
        public string PexipConferenceNode { get; set; }
        public string PexipConferenceAddress { get; set; }
        public string PexipConferencePin { get; set; }
        public string PexipConferenceDisplayName { get; set; }
        #endregion
        #region Constructors
        public ConfigData_CapSure3() : base()
        {
            this.RemoteIP = "";
            this.RemotePort = 0;
            this.LanguageID = 0;
            this.AnonJoinID = "";
            // Null, not zero, marks an unset ID; WriteConfigFile turns null into an empty string
            // rather than a number.
            this.AnonUserID = null;
            this.AnonConfID = null;
            this.PexipConferenceNode = "";
            this.PexipConferenceAddress = "";
            this.PexipConferencePin = "";
            this.PexipConferenceDisplayName = "";
        }
        #endregion
    }
    /// <summary>
    /// Settings saved by ConfigManager_Main; Endpoints is written as a nested list of EpName/RegKey
    /// pairs, while every other property is a single element.
    /// </summary>
    class ConfigData_Main : ConfigData
    {
        #region Properties
        public string checksum { get; set; }
        public Aggregates.AggregateType AggType { get; set; }
        public string ListeningIP { get; set; }
        public int ListeningPort { get; set; }
        public int MaxClients { get; set; }
        public int ClientBufferSize { get; set; }
        public string WSIP { get; set; }
        public int WSPort { get; set; }
        public bool UseWSS { get; set; }
        public string WSCertName { get; set; }
        public string WSCertPassword { get; set; }
        public string BaseRegistryKey { get; set; }
        public List<InstalledApplication> Endpoints { get; set; }
        #endregion
        #region Constructors
        public ConfigData_Main() : base()
        {
            AggType = sydeNia.Aggregates.AggregateType.Normal;
            ListeningIP = "127.0.0.1";
            ListeningPort = 9104;
            MaxClients = 100;
            ClientBufferSize = 20000;
            WSIP = "127.0.0.1";
            WSPort = 9107;
            UseWSS = false;
            WSCertName = "localhost.pfx";
            WSCertPassword = "";
            BaseRegistryKey = "HKEY_LOCAL_MACHINE";
            // Starts as an empty list rather than null so callers can iterate it; ReadConfigFile
            // replaces it with the list parsed from the file, which is also empty when the
            // Endpoints element is missing.
            Endpoints = new List<InstalledApplication>();
        }
        #endregion
    }
    /// <summary>
    /// Only Endpoint and RegKey are written to and read from the main config file; Path and ExeName
    /// start empty and are not part of the XML, so they come back empty after a reload.
    /// </summary>
    public class InstalledApplication
    {
        #region Properties
        public string Endpoint { get; set; }
        public string RegKey { get; set; }
        public string Path { get; set; }
        public string ExeName { get; set; }
        #endregion
        #region Constructors
        public InstalledApplication(string endpoint, string regkey)
        {
            this.Endpoint = endpoint;
            this.RegKey = regkey;
            this.Path = "";
            this.ExeName = "";
        }
        #endregion
    }
    class ConfigData_Cloud : ConfigData
    {
        #region Properties
        public string checksum { get; set; }
        public string RemoteIP { get; set; }
        public int RemotePort { get; set; }
        public bool EnableVideo { get; set; }
        public bool ShowVideo { get; set; }
        public string VideoURL { get; set; }
        public string Browser { get; set; }
        public bool EnableFileTransfer { get; set; }
        public string PwdChangeURL { get; set; }
        public bool UseProxy { get; set; }
        public string ProxyIP { get; set; }
        public int ProxyPort { get; set; }
        public string EULAURL { get; set; }
        public int LanguageID { get; set; }
        public string AutoAnswer { get; set; }
        public string GMWIAddress { get; set; }
        public int GMWIPort { get; set; }
        public bool GMWIUseSSL { get; set; }
        public bool GMWIAllowAnyCert { get; set; }
        public bool UseADLogin { get; set; }
        public string AnonJoinID { get; set; }
        public Nullable<decimal> AnonUserID { get; set; }
        public Nullable<int> AnonConfID { get; set; }
        public int CheckForStethMinTime { get; set; }
        public int GetCSDevicesTime { get; set; }
        public int ShowStethConfMsgTime { get; set; }
        #endregion
        #region Constructors
        /// <summary>
        /// Text fields start empty, numbers at zero and flags false, except the three timing
        /// values, which get nonzero defaults.
        /// </summary>
        public ConfigData_Cloud() : base()
        {
            this.RemoteIP = "";
            this.RemotePort = 0;
            this.EnableVideo = false;
            this.ShowVideo = false;
            this.VideoURL = "";
            this.Browser = "";
            this.PwdChangeURL = "";
            this.UseProxy = false;
            this.ProxyIP = "";
            this.ProxyPort = 0;
            this.EULAURL = "";
            this.LanguageID = 0;
            this.AutoAnswer = "";
            this.GMWIAddress = "";
            this.GMWIPort = 0;
            this.GMWIUseSSL = false;
            this.GMWIAllowAnyCert = false;
            this.UseADLogin = false;
            this.AnonJoinID = "";
            this.AnonUserID = null;
            this.AnonConfID = null;
            this.CheckForStethMinTime = 1400;
            this.GetCSDevicesTime = 3000;
            this.ShowStethConfMsgTime = 2000;
        }
        #endregion
    }
    class ConfigData_CVL : ConfigData
    {
        #region Properties
        public string checksum { get; set; }
        public string RemoteIP { get; set; }
        public int RemotePort { get; set; }
        public bool UseHTTPS_Local { get; set; }
        public bool UseHTTPS_Remote { get; set; }
        public bool ShowBrowser { get; set; }
        public string WebServerIP { get; set; }
        public int HTTPSPort { get; set; }
        public int HTTPPort { get; set; }
        public string Webpage { get; set; }
        public bool MinimizeBrowser { get; set; }
        public string Browser { get; set; }
        public int StaticConfId { get; set; }
        public int StaticUserId { get; set; }
        #endregion
        #region Constructors
        /// <summary>
        /// Every setting starts empty, zero or false; no property gets a nonzero default here.
        /// </summary>
        public ConfigData_CVL() : base()
        {
            RemoteIP = "";
            RemotePort = 0;
            UseHTTPS_Local = false;
            UseHTTPS_Remote = false;
            ShowBrowser = false;
            WebServerIP = "";
            HTTPSPort = 0;
            HTTPPort = 0;
            Webpage = "";
            MinimizeBrowser = false;
            Browser = "";
            StaticConfId = 0;
            StaticUserId = 0;
        }
        #endregion
    }
    /// <summary>
    /// Saves ConfigData_CapSure3 as XML in the file named by CONFIG_FILE under GetDir(). It can
    /// also check the raw file bytes or rebuild settings from a byte array, using the same element
    /// names.
    /// </summary>
    class ConfigManager_CapSure3 : ConfigManager
    {
        #region private Strings (names of XML elements in config_capsure3.dat file)
        string _projectName;
        string X_REMOTEIP = "RemoteIP";
        string X_REMOTEPORT = "RemotePort";
        string X_LANGUAGEID = "LanguageID";
        string X_ANONJOINID = "AnonJoinID";
        string X_ANONUSERID = "AnonUserID";
        string X_ANONCONFID = "AnonConfID";
        string X_PEXIPCONFERENCENODE = "PexipConferenceNode";
        string X_PEXIPCONFERENCEADDRESS = "PexipConferenceAddress";
        string X_PEXIPCONFERENCEPIN = "PexipConferencePin";
        string X_PEXIPCONFERENCEDISPLAYNAME = "PexipConferenceDisplayName";
        #endregion
        #region Constructor
        public ConfigManager_CapSure3(string projectName) : base(projectName)
        {
            this._projectName = projectName;
            // The name starts with a backslash because every path in this class is built as
            // GetDir() + CONFIG_FILE, with no separator added between them.
            CONFIG_FILE = @"\config_capsure3.dat";
        }
        #endregion
        #region Write config file
        public override void WriteConfigFile(ConfigData configdata)
        {
            if (configdata != null)
            {
                // The cast sits outside the try, so passing another ConfigData subtype throws
                // InvalidCastException to the caller; failures after this point are swallowed by
                // the empty catch and nothing is written.
                ConfigData_CapSure3 capsure3Data = (ConfigData_CapSure3)configdata; //Casting 
                XmlDocument document = null;
                XmlNode settingsNode = null;
                try
                {
                    // CreateInitialXml must run first: it fills document and settingsNode, which
                    // start null and which every AddXmlElementLevel2 call appends to.
                    CreateInitialXml(ref document, ref settingsNode);
                    AddXmlElementLevel2(ref document, ref settingsNode, X_REMOTEIP, capsure3Data.RemoteIP);
                    AddXmlElementLevel2(ref document, ref settingsNode, X_REMOTEPORT, capsure3Data.RemotePort);
                    AddXmlElementLevel2(ref document, ref settingsNode, X_LANGUAGEID, capsure3Data.LanguageID);
                    AddXmlElementLevel2(ref document, ref settingsNode, X_ANONJOINID, capsure3Data.AnonJoinID);
                    // A nullable ID is written as its number, or as an empty string when unset;
                    // for example AnonUserID 42 becomes the text 42, and null becomes an empty
                    // element.
                    AddXmlElementLevel2(ref document, ref settingsNode, X_ANONUSERID, capsure3Data.AnonUserID.HasValue ? capsure3Data.AnonUserID.Value.ToString() : "");
                    AddXmlElementLevel2(ref document, ref settingsNode, X_ANONCONFID, capsure3Data.AnonConfID.HasValue ? capsure3Data.AnonConfID.Value.ToString() : "");
                    AddXmlElementLevel2(ref document, ref settingsNode, X_PEXIPCONFERENCENODE, capsure3Data.PexipConferenceNode);
                    AddXmlElementLevel2(ref document, ref settingsNode, X_PEXIPCONFERENCEADDRESS, capsure3Data.PexipConferenceAddress);
                    AddXmlElementLevel2(ref document, ref settingsNode, X_PEXIPCONFERENCEPIN, capsure3Data.PexipConferencePin);
                    AddXmlElementLevel2(ref document, ref settingsNode, X_PEXIPCONFERENCEDISPLAYNAME, capsure3Data.PexipConferenceDisplayName);

                    string str = XmlDocument2String(document);

                    string dir = GetDir();
                    // Creating the directory first lets the very first save succeed on a machine
                    // where the directory does not exist yet.
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    string filename = dir + CONFIG_FILE;
                    // The old file is removed before the new one is created, so if an exception
                    // occurs between the delete and the write, no file remains and the next
                    // ReadConfigFile returns defaults.
                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }
                    using (StreamWriter sw = File.CreateText(filename))
                    {
                        sw.WriteLine(str);
                    }
                }
                catch
                {
                }
            }
        }
        #endregion
        #region Read config file
        /// <summary>
        /// Returns defaults when the file is absent, empty or unparsable. Otherwise each field
        /// takes the file's value when the lookup yields one, and keeps its constructor default
        /// when the lookup yields null.
        /// </summary>
        public override ConfigData ReadConfigFile()
        {
            ConfigData_CapSure3 capsure3Data = new ConfigData_CapSure3();

            string filename = GetDir() + CONFIG_FILE;
            if (File.Exists(filename))
            {
                try
                {
                    string text = "";
                    using (StreamReader sr = new StreamReader(filename))
                    {
                        text = sr.ReadToEnd();
                    }
                    if (text != null && text != "")
                    {
                        XElement xmlSetting = XElement.Parse(text);

                        capsure3Data.RemoteIP = GetXmlValueString(xmlSetting, X_REMOTEIP) ?? capsure3Data.RemoteIP;
                        capsure3Data.RemotePort = GetXmlValueInt(xmlSetting, X_REMOTEPORT) ?? capsure3Data.RemotePort;
                        capsure3Data.LanguageID = GetXmlValueInt(xmlSetting, X_LANGUAGEID) ?? capsure3Data.LanguageID;
                        // These three assignments have no ?? fallback, so whatever the lookup
                        // returns, null included, replaces the default; the join ID can therefore
                        // end up null rather than empty.
                        capsure3Data.AnonJoinID = GetXmlValueString(xmlSetting, X_ANONJOINID);
                        capsure3Data.AnonUserID = GetXmlValueDecimal(xmlSetting, X_ANONUSERID);
                        capsure3Data.AnonConfID = GetXmlValueInt(xmlSetting, X_ANONCONFID);
                        capsure3Data.PexipConferenceNode = GetXmlValueString(xmlSetting, X_PEXIPCONFERENCENODE) ?? capsure3Data.PexipConferenceNode;
                        capsure3Data.PexipConferenceAddress = GetXmlValueString(xmlSetting, X_PEXIPCONFERENCEADDRESS) ?? capsure3Data.PexipConferenceAddress;
                        capsure3Data.PexipConferencePin = GetXmlValueString(xmlSetting, X_PEXIPCONFERENCEPIN) ?? capsure3Data.PexipConferencePin;
                        capsure3Data.PexipConferenceDisplayName = GetXmlValueString(xmlSetting, X_PEXIPCONFERENCEDISPLAYNAME) ?? capsure3Data.PexipConferenceDisplayName;
                    }
                }
                catch(Exception)
                {
                    // A read or parse error discards any fields already copied, so a half-read
                    // file never yields a mix of file values and defaults.
                    capsure3Data = new ConfigData_CapSure3(); //Essentially resetting it to defaults
                }
            }
            return capsure3Data; 
        }

        /// <summary>
        /// Returns the raw file bytes only when they decode as UTF-8 text that XElement.Parse
        /// accepts; a missing, empty or malformed file gives null. The parsed element is thrown
        /// away, because the parse only checks the content.
        /// </summary>
        public byte[] GetConfigFileData()
        {

            string filename = GetDir() + CONFIG_FILE;
            if (File.Exists(filename))
            {
                try
                {
                    byte[] bytes = File.ReadAllBytes(filename);
                    string text = Encoding.UTF8.GetString(bytes);
                    if (text != null && text != "")
                    {
                        XElement xmlSetting = XElement.Parse(text);
                        return bytes;
                    }
                }
                catch (Exception)
                {
                } 
            }
            return null;
        }

        /// <summary>
        /// Uses the same field mapping as ReadConfigFile, but reads from bytes decoded as UTF-8,
        /// such as those GetConfigFileData returns; a null or unparsable array gives defaults. Both
        /// mappings must be changed together when an element is added.
        /// </summary>
        public ConfigData_CapSure3 LoadConfigFromArray(byte[] configuration_b)
        {
            ConfigData_CapSure3 capsure3Data = new ConfigData_CapSure3();
            if (configuration_b != null)
            {
                try
                {
                    string text = Encoding.UTF8.GetString(configuration_b);
                    if (text != null && text != "")
                    {
                        XElement xmlSetting = XElement.Parse(text);
                        capsure3Data.RemoteIP = GetXmlValueString(xmlSetting, X_REMOTEIP) ?? capsure3Data.RemoteIP;
                        capsure3Data.RemotePort = GetXmlValueInt(xmlSetting, X_REMOTEPORT) ?? capsure3Data.RemotePort;
                        capsure3Data.LanguageID = GetXmlValueInt(xmlSetting, X_LANGUAGEID) ?? capsure3Data.LanguageID;
                        capsure3Data.AnonJoinID = GetXmlValueString(xmlSetting, X_ANONJOINID);
                        capsure3Data.AnonUserID = GetXmlValueDecimal(xmlSetting, X_ANONUSERID);
                        capsure3Data.AnonConfID = GetXmlValueInt(xmlSetting, X_ANONCONFID);
                        capsure3Data.PexipConferenceNode = GetXmlValueString(xmlSetting, X_PEXIPCONFERENCENODE) ?? capsure3Data.PexipConferenceNode;
                        capsure3Data.PexipConferenceAddress = GetXmlValueString(xmlSetting, X_PEXIPCONFERENCEADDRESS) ?? capsure3Data.PexipConferenceAddress;
                        capsure3Data.PexipConferencePin = GetXmlValueString(xmlSetting, X_PEXIPCONFERENCEPIN) ?? capsure3Data.PexipConferencePin;
                        capsure3Data.PexipConferenceDisplayName = GetXmlValueString(xmlSetting, X_PEXIPCONFERENCEDISPLAYNAME) ?? capsure3Data.PexipConferenceDisplayName;
                    }
                }
                catch(Exception)
                {
                    capsure3Data = new ConfigData_CapSure3(); //Essentially resetting it to defaults
                }
            }
            return capsure3Data;
        }
        #endregion
    }
    /// <summary>
    /// Saves ConfigData_Main in the file named by CONFIG_FILE under GetDir(), with a nested
    /// Endpoints section beside the flat settings.
    /// </summary>
    class ConfigManager_Main : ConfigManager
    {
        #region private Strings (names of XML elements in config_main.dat file)
        string X_LISTENINGIP = "ListeningIP";
        string X_LISTENINGPORT = "ListeningPort";
        string X_MAXCLIENTS = "MaxClients";
        string X_CLIENTBUFFERSIZE = "ClientBufferSize";
        string X_WSIP = "WSIP";
        string X_WSPORT = "WSPort";
        string X_USEWSS = "UseWSS";
        string X_WSCERTNAME = "WSCertName";
        string X_WSCERTPASSWORD = "WSCertPassword";
        string X_AGGTYPE = "AggregateType";
        string X_BASEREGKEY = "BaseRegistryKey";
        string X_ENDPOINTS = "Endpoints";
        string X_ENDPOINT = "Endpoint";
        string X_EPNAME = "EpName";
        string X_REGKEY = "RegKey";
        #endregion
        #region Constructor
        public ConfigManager_Main(string projectName) : base(projectName)
        {
            CONFIG_FILE = @"\config_main.dat";
        }
        #endregion
        #region Write config file
        /// <summary>
        /// Appends one Endpoints element under the settings node, holding one Endpoint child per
        /// list entry, each with EpName and RegKey text children. A null list writes no Endpoints
        /// element at all, while an empty list writes an empty one.
        /// </summary>
        private void AddEndpoints(ref XmlDocument doc, ref XmlNode commandNode, List<InstalledApplication> endpoints) 
        {
            if (endpoints != null)
            {
                XmlNode accountNode = doc.CreateElement(X_ENDPOINTS);
                commandNode.AppendChild(accountNode);
                foreach (InstalledApplication app in endpoints)
                {
                    XmlNode endpointNode = doc.CreateElement(X_ENDPOINT);
                    accountNode.AppendChild(endpointNode);

                    XmlNode appNode = doc.CreateElement(X_EPNAME);
                    appNode.AppendChild(doc.CreateTextNode(app.Endpoint));
                    endpointNode.AppendChild(appNode);

                    XmlNode rkNode = doc.CreateElement(X_REGKEY);
                    rkNode.AppendChild(doc.CreateTextNode(app.RegKey));
                    endpointNode.AppendChild(rkNode);
                }
            }
        }
        /// <summary>
        /// Rebuilds the list from the Endpoint children of the given element, and a null element
        /// gives an empty list. If an entry lacks EpName or RegKey, Element returns null and .Value
        /// throws; the catch skips just that entry, so the other entries still load.
        /// </summary>
        private List<InstalledApplication> GetEndpoints(XElement epsNode)
        {
            List<InstalledApplication> endpoints = new List<InstalledApplication>();
            if (epsNode != null)
            {
                IEnumerable<XElement> epNodes = epsNode.Elements(X_ENDPOINT);
                foreach (XElement ep in epNodes)
                {
                    try
                    {
                        string endpoint = ep.Element(X_EPNAME).Value;
                        string regkey = ep.Element(X_REGKEY).Value;
                        endpoints.Add(new InstalledApplication(endpoint, regkey));
                    }
                    catch
                    {
                    }
                }
            }
            return endpoints;
        }

        public override void WriteConfigFile(ConfigData configdata)
        {
            if (configdata != null)
            {
                // As in ConfigManager_CapSure3, a wrong subtype throws here, outside the try,
                // while later failures are swallowed.
                ConfigData_Main main = (ConfigData_Main)configdata; //Casting 
                XmlDocument document = null;
                XmlNode settingsNode = null;
                try
                {
                    CreateInitialXml(ref document, ref settingsNode);
                    AddXmlElementLevel2(ref document, ref settingsNode, X_LISTENINGIP, main.ListeningIP);
                    AddXmlElementLevel2(ref document, ref settingsNode, X_LISTENINGPORT, main.ListeningPort);
                    AddXmlElementLevel2(ref document, ref settingsNode, X_MAXCLIENTS, main.MaxClients);
                    AddXmlElementLevel2(ref document, ref settingsNode, X_WSIP, main.WSIP);
                    AddXmlElementLevel2(ref document, ref settingsNode, X_WSPORT, main.WSPort);
                    AddXmlElementLevel2(ref document, ref settingsNode, X_USEWSS, main.UseWSS);
                    AddXmlElementLevel2(ref document, ref settingsNode, X_WSCERTNAME, main.WSCertName);
                    AddXmlElementLevel2(ref document, ref settingsNode, X_WSCERTPASSWORD, main.WSCertPassword);
                    AddXmlElementLevel2(ref document, ref settingsNode, X_CLIENTBUFFERSIZE, main.ClientBufferSize);
                    // The enum is written as its integer value, and ReadConfigFile casts that
                    // integer back.
                    AddXmlElementLevel2(ref document, ref settingsNode, X_AGGTYPE, (int)main.AggType);
                    AddXmlElementLevel2(ref document, ref settingsNode, X_BASEREGKEY, main.BaseRegistryKey);

                    // Endpoints is written after all flat elements as a nested element;
                    // ReadConfigFile finds it by name with xmlSetting.Element.
                    AddEndpoints(ref document, ref settingsNode, main.Endpoints);

                    string str = XmlDocument2String(document);

                    string dir = GetDir();
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    string filename = dir + CONFIG_FILE;
                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }
                    using (StreamWriter sw = File.CreateText(filename))
                    {
                        sw.WriteLine(str);
                    }
                }
                catch
                {
                }
            }
        }
        #endregion
        #region Read config file
        /// <summary>
        /// Starts from ConfigData_Main defaults and replaces each setting found in the file; a
        /// missing file, empty text or a parse error yields defaults.
        /// </summary>
        public override ConfigData ReadConfigFile()
        {
            ConfigData_Main main = new ConfigData_Main();

            string filename = GetDir() + CONFIG_FILE;
            if (File.Exists(filename))
            {
                try
                {
                    string text = "";
                    using (StreamReader sr = new StreamReader(filename))
                    {
                        text = sr.ReadToEnd();
                    }
                    if (text != null && text != "")
                    {
                        XElement xmlSetting = XElement.Parse(text); //Convert into XElement

                        main.ListeningIP = GetXmlValueString(xmlSetting, X_LISTENINGIP) ?? main.ListeningIP;
                        main.ListeningPort = GetXmlValueInt(xmlSetting, X_LISTENINGPORT) ?? main.ListeningPort;
                        main.MaxClients = GetXmlValueInt(xmlSetting, X_MAXCLIENTS) ?? main.MaxClients;
                        main.WSIP = GetXmlValueString(xmlSetting, X_WSIP) ?? main.WSIP;
                        main.WSPort = GetXmlValueInt(xmlSetting, X_WSPORT) ?? main.WSPort;
                        main.UseWSS = GetXmlValueBool(xmlSetting, X_USEWSS) ?? main.UseWSS;
                        main.WSCertName = GetXmlValueString(xmlSetting, X_WSCERTNAME) ?? main.WSCertName;
                        main.WSCertPassword = GetXmlValueString(xmlSetting, X_WSCERTPASSWORD) ?? main.WSCertPassword;
                        main.ClientBufferSize = GetXmlValueInt(xmlSetting, X_CLIENTBUFFERSIZE) ?? main.ClientBufferSize;
                        // The stored integer is cast straight back to the enum. C# allows any
                        // integer in that cast, so a number with no matching member is kept as it
                        // is rather than rejected.
                        main.AggType = (Aggregates.AggregateType)(GetXmlValueInt(xmlSetting, X_AGGTYPE) ?? (int)main.AggType);
                        main.BaseRegistryKey = GetXmlValueString(xmlSetting, X_BASEREGKEY) ?? main.BaseRegistryKey;

                        // Assigned without a fallback: GetEndpoints returns an empty list, never
                        // null, when the Endpoints element is absent.
                        main.Endpoints = GetEndpoints(xmlSetting.Element(X_ENDPOINTS));
                    }
                }
                catch(Exception)
                {
                    // Any exception discards the fields already read, including a partly built
                    // endpoint list.
                    main = new ConfigData_Main(); //Essentially resetting it to defaults
                }
            }
            return main;
        }
        #endregion
    }
}
