/*
 * Stores ConfigData_Main as an XML file in the project folder and reads it back. Writing emits the
 * scalar settings, a Servers section and a Products section as plain text, then swaps the file in
 * through a .tmp copy. Reading hashes the raw bytes for the checksum and parses them as UTF-8 XML;
 * only if that throws does it decrypt them with the base cipher and parse again. Values absent
 * from the file keep their defaults, but any exception while reading returns a fresh default
 * object.
 */
using SellaLin.Configuration.Base;
using SellaLin.ServerTests;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace SellaLin.Configuration
{
    /// <summary>
    /// Element names are shared by the Add and Get methods, and the reader finds values only by
    /// name, so a renamed tag must change on both sides.
    /// </summary>
    internal class ConfigManager_Main : ConfigManager
    {
        #region Const Variables

        //XML
        private string X_TIMEOUT = "Timeout";
        private string X_USEPROXY = "UseProxy";
        private string X_PROXYIP = "ProxyIP";
        private string X_PROXYPORT = "ProxyPort";
        private string X_SERVERS = "Servers";
        private string X_TCPSERVER = "TCPServer";
        private string X_CSTURNSERVERS = "ClearStethTURNServers";
        private string X_WEBRTCTURNSERVERS = "WebRTCTURNServers";
        private string X_WEBSERVICE = "WebService";

        private string X_ID = "ID";
        private string X_TITLE = "Title";
        private string X_URL = "URL";
        private string X_IP = "IP";
        private string X_PORT = "Port";
        private string X_ENABLESSL = "EnableSSL";
        private string X_IGNORECERTIFICATE = "IgnoreCertificate";
        private string X_ENABLEADAUTHENTICATION = "EnableADAuthentication";

        private string X_PRODUCTS = "Products";
        private string X_PRODUCT = "Product";
        private string X_DEPENDENCIES = "Dependencies";

        #endregion Const Variables

        #region Constructor

        public ConfigManager_Main(String projectName) : base(projectName) {
            // Paths are built as folder plus this string, so it keeps its leading separator.
            CONFIG_FILE = @"\config.dat";
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Any other ConfigData subtype throws on the cast before the try block; errors inside the
        /// try are swallowed, so a failed write leaves the old file, or none on a first write.
        /// </summary>
        override public void WriteConfigFile(ConfigData configdata)
        {
            if (configdata != null)
            {
                ConfigData_Main cd = (ConfigData_Main)configdata;
                XmlDocument doc = null;
                XmlNode commandNode = null;

                try
                {
                    //Create the document
                    CreateInitialXml(ref doc, ref commandNode);

                    //Add Elements
                    AddXmlElementLevel2(ref doc, ref commandNode, X_TIMEOUT, cd.Timeout);
                    AddXmlElementLevel2(ref doc, ref commandNode, X_USEPROXY, cd.UseProxy);
                    AddXmlElementLevel2(ref doc, ref commandNode, X_PROXYIP, cd.ProxyIP);
                    AddXmlElementLevel2(ref doc, ref commandNode, X_PROXYPORT, cd.ProxyPort);

                    AddServers(ref cd, ref doc, ref commandNode);

                    AddProducts(ref cd, ref doc, ref commandNode);

                    //Convert XML Doc into string
                    String xmlStr = XmlDocument2String(doc);

                    //Create the directory if it does not exist
                    string dir = GetDir();
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }

                    //Create the file, overwriting if it exists
                    string filePath = dir + CONFIG_FILE;
                    // The new settings are written beside the old file first, so a failed write
                    // leaves the old file as it was.
                    using (StreamWriter sw = File.CreateText(filePath + ".tmp"))
                    {
                        // File.CreateText writes UTF-8, matching the decoding in ReadConfigFile; a
                        // .tmp left by an earlier failed run is overwritten here.
                        sw.WriteLine(xmlStr);
                    }

                    // File.Move throws when the destination exists, so the old file is deleted
                    // first.
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    File.Move(filePath + ".tmp", filePath);
                }
                catch { }
            }
        }

        override public ConfigData ReadConfigFile()
        {
            ConfigData_Main cd = new ConfigData_Main();

            string filePath = GetDir() + CONFIG_FILE;
            if (File.Exists(filePath))
            {
                try
                {
                    byte[] fileBytes = File.ReadAllBytes(filePath);

                    // Hashed before any decryption, so the value equals CalculateChecksum() on the
                    // file as stored.
                    String checksum = CalculateChecksum(fileBytes);
                    cd.checksum = checksum;

                    XElement xe = null;
                    // Text that fails to parse as XML, such as encrypted bytes, throws here and
                    // falls through to the decrypt path.
                    try { 
                        String xmlString = Encoding.UTF8.GetString(fileBytes);
                        xe = ParseXml(xmlString); 
                    }
                    catch(Exception ex)
                    {
                        // If decryption fails, DecryptData returns null, GetString then throws,
                        // and the outer catch returns defaults.
                        byte[] outputBytes = DecryptData(fileBytes);
                        String xmlString = Encoding.UTF8.GetString(outputBytes);
                        xe = ParseXml(xmlString);
                    }

                    if (xe != null) {
                        // ?? keeps the constructor default when a tag is missing or unparseable;
                        // e.g. <Timeout>abc</Timeout> gives null, so Timeout stays 5000.
                        cd.Timeout = GetXmlValueInt(xe, X_TIMEOUT) ?? cd.Timeout;
                        cd.UseProxy = GetXmlValueBool(xe, X_USEPROXY) ?? cd.UseProxy;
                        cd.ProxyIP = GetXmlValueString(xe, X_PROXYIP) ?? cd.ProxyIP;
                        cd.ProxyPort = GetXmlValueInt(xe, X_PROXYPORT) ?? cd.ProxyPort;

                        GetServers(ref cd, ref xe);

                        GetProducts(ref cd, ref xe);
                    }
                }
                catch (Exception ex){ 
                    //return default config
                    cd = new ConfigData_Main(); 
                }
            }
            return cd;
        }

        #endregion Public Methods

        #region Private Methods

        private XElement ParseXml(String xmlString)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // With DTDs prohibited, a document containing a DOCTYPE throws instead of loading, and
            // the null resolver means no external resources are fetched.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(new StringReader(xmlString), settings))
            {
                // Returns the root element, so GetServers and GetProducts see the settings as its
                // direct children.
                return XElement.Load(reader);
            }
        }

        private void GetServers(ref ConfigData_Main cd, ref XElement abs) {
            // Replaces the whole dictionary, so a file without a Servers element yields no server
            // tests.
            cd.ServerTests = new Dictionary<int, IServerTest>();

            XElement servers = abs.Element(X_SERVERS);
            if (servers != null)
            {
                var tcpServers = servers.Elements(X_TCPSERVER);
                foreach (XElement tcpServer in tcpServers)
                {
                    // A missing ID becomes -1; two entries with the same id, including two with no
                    // ID, make Add throw, which sends ReadConfigFile to its defaults.
                    int id = GetXmlValueInt(tcpServer, X_ID) ?? -1;
                    String title = GetXmlValueString(tcpServer, X_TITLE) ?? "";
                    String ip = GetXmlValueString(tcpServer, X_IP) ?? "";
                    int port = GetXmlValueInt(tcpServer, X_PORT) ?? 0;
                    bool sslEnabled = GetXmlValueBool(tcpServer, X_ENABLESSL) ?? false;
                    bool ignoreCert = GetXmlValueBool(tcpServer, X_IGNORECERTIFICATE) ?? false;
                    bool enableAD = GetXmlValueBool(tcpServer, X_ENABLEADAUTHENTICATION) ?? false;

                    // Missing tags give an empty title and IP, port 0 and all three flags false.
                    ServerTests.ServerTest_TCPServer serverTest = new ServerTests.ServerTest_TCPServer(id, title, ip, port, sslEnabled, ignoreCert, enableAD);
                    cd.ServerTests.Add(id, serverTest);
                }

                // All three element kinds share one id key space; TCP entries are added first,
                // then the other two kinds, each in file order.
                var cstServers = servers.Elements(X_CSTURNSERVERS);
                foreach (XElement cstServer in cstServers)
                {
                    int id = GetXmlValueInt(cstServer, X_ID) ?? -1;
                    String title = GetXmlValueString(cstServer, X_TITLE) ?? "";
                    String url = GetXmlValueString(cstServer, X_URL) ?? "";

                    ServerTests.ServerTest_ClearSteth_TURNS serverTest = new ServerTests.ServerTest_ClearSteth_TURNS(id, title, url);
                    cd.ServerTests.Add(id, serverTest);
                }

                var wrtcServers = servers.Elements(X_WEBRTCTURNSERVERS);
                foreach (XElement wrtcServer in wrtcServers)
                {
                    int id = GetXmlValueInt(wrtcServer, X_ID) ?? -1;
                    String title = GetXmlValueString(wrtcServer, X_TITLE) ?? "";
                    String url = GetXmlValueString(wrtcServer, X_URL) ?? "";

                    ServerTests.ServerTest_WebRTC_TURNS serverTest = new ServerTests.ServerTest_WebRTC_TURNS(id, title, url);
                    cd.ServerTests.Add(id, serverTest);
                }
            }
        }

        private void GetProducts(ref ConfigData_Main cd, ref XElement abs)
        {
            // Unlike the constructor, this starts empty: a file with no Products element, or an
            // empty one, yields no products rather than the default "All" entry.
            cd.Products = new List<Product>();

            XElement products = abs.Element(X_PRODUCTS);
            if (products != null)
            {
                var productsE = products.Elements(X_PRODUCT);
                foreach (XElement productE in productsE)
                {
                    String title = GetXmlValueString(productE, X_TITLE) ?? "";
                    Product product = new Product(title);
                    product.Dependencies = new List<int>();

                    // A product without a Dependencies element keeps an empty list.
                    XElement dependencies = productE.Element(X_DEPENDENCIES);

                    var dependenciesE = dependencies != null ? dependencies.Elements(X_ID) : null;
                    if (dependenciesE != null)
                    {
                        foreach (XElement dependencyE in dependenciesE)
                        {
                            // int.Parse throws on text such as "x", so one bad dependency id
                            // discards all values read from the file, unlike the tolerant
                            // GetXmlValueInt used elsewhere.
                            int dependency = int.Parse(dependencyE.Value);
                            product.Dependencies.Add(dependency);
                        }
                    }
                    cd.Products.Add(product);
                }
            }
        }

        /// <summary>
        /// Builds one child of Servers per dictionary entry, choosing the element name and fields
        /// from the test's runtime type.
        /// </summary>
        private void AddServers(ref ConfigData_Main cd, ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode serversNode = doc.CreateElement(X_SERVERS);
            commandNode.AppendChild(serversNode);

            foreach (KeyValuePair<int, IServerTest> kvp in cd.ServerTests)
            {
                // The written ID is the dictionary key, not any id held by the test object, and
                // GetServers uses it as the key again.
                int id = kvp.Key;
                IServerTest test = kvp.Value;
                XmlNode tcpServer = null;

                if (test is SellaLin.ServerTests.ServerTest_TCPServer)
                {
                    tcpServer = doc.CreateElement(X_TCPSERVER);

                    XmlNode idN = doc.CreateElement(X_ID);
                    idN.AppendChild(doc.CreateTextNode(id.ToString()));
                    tcpServer.AppendChild(idN);

                    XmlNode titleN = doc.CreateElement(X_TITLE);
                    titleN.AppendChild(doc.CreateTextNode(test.Title));
                    tcpServer.AppendChild(titleN);

                    XmlNode ipN = doc.CreateElement(X_IP);
                    ipN.AppendChild(doc.CreateTextNode(((ServerTest_TCPServer)test).IP));
                    tcpServer.AppendChild(ipN);

                    XmlNode portN = doc.CreateElement(X_PORT);
                    portN.AppendChild(doc.CreateTextNode(((ServerTest_TCPServer)test).Port.ToString()));
                    tcpServer.AppendChild(portN);

                    XmlNode sslEnabledN = doc.CreateElement(X_ENABLESSL);
                    // Booleans are written as "True" or "False", which GetXmlValueBool parses
                    // back.
                    sslEnabledN.AppendChild(doc.CreateTextNode(((ServerTest_TCPServer)test).EnableSSL.ToString()));
                    tcpServer.AppendChild(sslEnabledN);

                    XmlNode ignoreCertN = doc.CreateElement(X_IGNORECERTIFICATE);
                    ignoreCertN.AppendChild(doc.CreateTextNode(((ServerTest_TCPServer)test).IgnoreCertificate.ToString()));
                    tcpServer.AppendChild(ignoreCertN);

                    XmlNode enableADN = doc.CreateElement(X_ENABLEADAUTHENTICATION);
                    enableADN.AppendChild(doc.CreateTextNode(((ServerTest_TCPServer)test).EnableADAuthentication.ToString()));
                    tcpServer.AppendChild(enableADN);
                }
                else if (test is SellaLin.ServerTests.ServerTest_ClearSteth_TURNS)
                {
                    tcpServer = doc.CreateElement(X_CSTURNSERVERS);

                    XmlNode idN = doc.CreateElement(X_ID);
                    idN.AppendChild(doc.CreateTextNode(id.ToString()));
                    tcpServer.AppendChild(idN);

                    XmlNode titleN = doc.CreateElement(X_TITLE);
                    titleN.AppendChild(doc.CreateTextNode(test.Title));
                    tcpServer.AppendChild(titleN);

                    XmlNode urlN = doc.CreateElement(X_URL);
                    urlN.AppendChild(doc.CreateTextNode(((ServerTest_ClearSteth_TURNS)test).URL));
                    tcpServer.AppendChild(urlN);
                }
                else if (test is SellaLin.ServerTests.ServerTest_WebRTC_TURNS)
                {
                    tcpServer = doc.CreateElement(X_WEBRTCTURNSERVERS);

                    XmlNode idN = doc.CreateElement(X_ID);
                    idN.AppendChild(doc.CreateTextNode(id.ToString()));
                    tcpServer.AppendChild(idN);

                    XmlNode titleN = doc.CreateElement(X_TITLE);
                    titleN.AppendChild(doc.CreateTextNode(test.Title));
                    tcpServer.AppendChild(titleN);

                    XmlNode urlN = doc.CreateElement(X_URL);
                    urlN.AppendChild(doc.CreateTextNode(((ServerTest_WebRTC_TURNS)test).URL));
                    tcpServer.AppendChild(urlN);
                }

                // Tests of any other type produce no element, so they are gone after the next
                // read.
                if (tcpServer != null)
                {
                    serversNode.AppendChild(tcpServer);
                }
            }
        }

        /// <summary>
        /// Writes each product with its list of dependencies.
        /// </summary>
        private void AddProducts(ref ConfigData_Main cd, ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode productsN = doc.CreateElement(X_PRODUCTS);
            commandNode.AppendChild(productsN);

            foreach(Product product in cd.Products)
            {
                XmlNode productN = doc.CreateElement(X_PRODUCT);
                productsN.AppendChild(productN);

                XmlNode titleN = doc.CreateElement(X_TITLE);
                titleN.AppendChild(doc.CreateTextNode(product.Title));
                productN.AppendChild(titleN);

                // Written even when the list is empty, giving an empty element that reads back as
                // an empty list.
                XmlNode dependenciesN = doc.CreateElement(X_DEPENDENCIES);
                productN.AppendChild(dependenciesN);

                foreach (int id in product.Dependencies)
                {
                    XmlNode idN = doc.CreateElement(X_ID);
                    idN.AppendChild(doc.CreateTextNode(id.ToString()));
                    dependenciesN.AppendChild(idN);
                }
            }
        }
        #endregion Private Methods
    }
}
