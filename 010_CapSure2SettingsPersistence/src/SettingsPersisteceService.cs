using CapSure2.Core;
using CapSure2.Core.Log;
using CapSure2.Core.SettingsPersistence;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows.Markup;
using System.Xml;

namespace CapSure2.SettingsPersistence
{
    /// <summary>
    /// Provides a simple method of storing application-specific settings data for use 
    /// across multiple application sessions.
    /// </summary>
    [Export(typeof(IService))]
    public class SettingsPersisteceService : IService, IModuleBase, ISettingsPersistence
    {
        private string documentPath;
        /// <summary>
        /// With no resolver, loading does not fetch external entities or DTD references named in
        /// the file.
        /// </summary>
        private XmlDocument xmlDocument = new XmlDocument { XmlResolver = null };
        private ILogger _logger;

        /// <summary>
        /// Provides an initialization point.
        /// </summary>
        private void SettingsPersistence()
        {
        }

        /// <summary>
        /// Loads the persisted data
        /// </summary>
        private void LoadPersistedData()
        {
            // load persisted data
            string commonPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The file sits under the machine-wide application data folder, so every user on the
            // machine shares it.
            string filePath = Path.Combine(commonPath, @"LANLEDEX GROUP LLC\CapSure2.0");

            documentPath = Path.Combine(filePath, @"settings.xml");

            // if config file doesnt exist, then load default settings
            try
            {
                if (File.Exists(documentPath))

                    xmlDocument.Load(documentPath);
                else
                {
                    // The folder is created now so that a later SaveSettings can write the new
                    // file.
                    Directory.CreateDirectory(filePath);
                    // Every lookup is an XPath that starts at "capsure2", so this root name must
                    // match the prefix used everywhere below.
                    xmlDocument.LoadXml("<capsure2></capsure2>");
                }

            }
            catch (DirectoryNotFoundException)
            {
                // The folder is recreated if it is missing at load time, and the settings start
                // empty.
                Directory.CreateDirectory(filePath);
                xmlDocument.LoadXml("<capsure2></capsure2>");
            }
            catch (Exception ex)
            {
                xmlDocument.LoadXml("<capsure2></capsure2>");

                // _logger is assigned in Init only after this method runs. This check keeps a
                // failed load from throwing a second time here.
                if (_logger != null)
                    _logger.Error(ex.ToString());
            }
        }


        /// <summary>
        /// Clears persisted settings for a module
        /// </summary>
        /// <param name="module">Name of module to persist values.</param>
        public void ClearSettings(string module)
        {
            // detect and delete all nodes under this module
            XmlNode node = xmlDocument.SelectSingleNode("capsure2/" + module);
            // The module element itself is kept, and its children and attributes are removed. The
            // change reaches disk only through SaveSettings.
            if (node != null)
                node.RemoveAll();
        }


        /// <summary>
        /// Get an existing setting from config
        /// </summary>
        /// <param name="xPath">
        /// Xpath representing config item.
        /// </param>
        private string GetSetting(string xPath)
        {
            // When several elements match, only the first one's text is returned.
            XmlNode node = xmlDocument.SelectSingleNode("capsure2/" + xPath);

            if (node != null)
                return node.InnerText;
            else
                return null;
        }


        /// <summary>
        /// Insert or replace a string as a setting
        /// </summary>
        /// <param name="xPath">
        /// Xpath representing key to insert.
        /// </param>
        private void PutSetting(string xPath, string value)
        {
            // if node exists, simply update the value
            XmlNode node = xmlDocument.SelectSingleNode("capsure2/" + xPath);

            // Missing parent elements are built along the way, so a deep path can be written in a
            // single call.
            if (node == null)
                // if node doesnt exist build missing nodes
                node = createMissingNode("capsure2/" + xPath);

            // assign node text
            node.InnerText = value;
        }

        /// <summary>
        /// Insert or replace a string as a setting
        /// </summary>
        /// <param name="key">
        /// Key to insert.
        /// </param>
        private void PutSetting(string module, string key, string value)
        {
            XmlNode node = xmlDocument.SelectSingleNode("capsure2/" + module);

            if (node == null)
                // if node doesnt exist build missing modlue nodes
                node = createMissingNode("capsure2/" + module);

            //insert value node
            XmlNode newNode = xmlDocument.CreateNode(XmlNodeType.Element, key, node.NamespaceURI);
            // A new sibling is added even when an element with this key already exists.
            var valueNode = node.AppendChild(newNode);
            valueNode.InnerText = value;
        }

        /// <summary>
        /// Create missing nodes
        /// </summary>
        /// <param name="xPath">
        /// Xpath representing config item.
        /// </param>
        private XmlNode createMissingNode(string xPath)
        {
            // split xpath by / and loop thru them
            string xparent = xPath;
            // Each segment is concatenated into markup, so every module and key name must be a
            // valid XML element name.
            var xpaths = xparent.Split('/');

            string node = "";
            XmlNode foundNode = null;
            XmlNode parentNode = xmlDocument.SelectSingleNode("capsure2");

            // select missing nodes as needed
            foreach (var nodeName in xpaths)
            {
                node += nodeName;

                // Each prefix of the path is checked from the document root. For
                // "capsure2/Shell/WindowSize" the checks are "capsure2", then "capsure2/Shell",
                // then "capsure2/Shell/WindowSize". The first segment always matches the root
                // loaded at startup.
                if ((foundNode = xmlDocument.SelectSingleNode(node)) == null)
                    // insert missing node
                    parentNode.InnerXml = parentNode.InnerXml + "<" + nodeName + "></" + nodeName + ">";

                // Appending through InnerXml reparses every child of parentNode, which replaces
                // the earlier node objects. The node is selected again so the loop continues from
                // a node that is still in the document.
                parentNode = xmlDocument.SelectSingleNode(node);

                node += "/";
            }

            return parentNode;
        }



        /// <summary>
        /// Get existing setting data from config as value type nullable.
        /// </summary>
        /// <typeparam name="T">
        /// The type of data the setting will contain.
        /// </typeparam>
        /// <param name="module">
        /// Name of module requesting the setting
        /// </param>
        /// <param name="key">
        /// Key for setting
        /// </param>
        /// <returns>
        /// Returns null if no setting exists for Type T.
        /// </returns>
        public T? GetDataVal<T>(string module, string key) where T : struct
        {
            T? result = null;

            // perform the get value function
            string settingData = GetSetting(String.Format("{0}/{1}", module, key));
            // A missing element and an empty one both return null, not default(T). Storing null
            // through SetDataVal therefore reads back as null.
            if (!string.IsNullOrEmpty(settingData))
            {
                TypeConverter tc = TypeDescriptor.GetConverter(typeof(T));
                // Types with no string conversion return null without raising an error.
                if (tc.CanConvertFrom(typeof(string)))
                {
                    // A simple fix to avoid errors with different regions settings
                    if (key == "WindowSize" || key == "WindowLocation")
                    {
                        // Values stored with ';' between parts and ',' as the decimal mark are
                        // rewritten before conversion. For example, "10,5;20,5" becomes
                        // "10.5,20.5".
                        if (settingData.IndexOf(';') != -1)
                        {
                            settingData = settingData.Replace(',', '.');
                            settingData = settingData.Replace(';', ',');
                        }
                    }
                    // Malformed text makes the converter throw, and that exception is not caught
                    // here.
                    result = (T)tc.ConvertFrom(settingData);
                }
            }

            return result;
        }

        /// <summary>
        /// Get existing setting data from config as a reference.
        /// </summary>
        /// <typeparam name="T">
        /// The type of data the setting will contain.
        /// </typeparam>
        /// <param name="module">
        /// Name of module requesting the setting
        /// </param>
        /// <param name="key">
        /// Key for setting
        /// </param>
        /// <returns>
        /// Returns null if no setting exists for Type T.
        /// </returns>
        public T GetDataRef<T>(string module, string key) where T : class
        {
            T result = null;

            // perform the get value function
            string settingData = GetSetting(String.Format("{0}/{1}", module, key));
            if (!String.IsNullOrEmpty(settingData))
            {
                // convert our string to type T
                TypeConverter tc = TypeDescriptor.GetConverter(typeof(T));
                // Unlike GetDataVal, there is no CanConvertFrom check, so a converter without
                // string support throws.
                result = (T)tc.ConvertFromString(settingData);
            }

            return result;
        }


        /// <summary>
        /// Get existing setting data from config as a reference to an object type.
        /// </summary>
        /// <typeparam name="T">
        /// The type of data the setting will contain.
        /// </typeparam>
        /// <param name="module">
        /// Name of module requesting the setting
        /// </param>
        /// <param name="key">
        /// Key for setting
        /// </param>
        /// <returns>
        /// Returns null if no setting exists for Type T.
        /// </returns>
        public T GetDataRefObj<T>(string module, string key) where T : class
        {
            T result = null;

            // perform the get value function
            string settingData = GetSetting(String.Format("{0}/{1}", module, key));
            if (!String.IsNullOrEmpty(settingData))
            {
                // convert our string to type T
                StringReader sr = new StringReader(settingData);
                XmlReader xr = XmlReader.Create(sr);
                // The cast throws if the stored markup builds an object of a different type.
                result = (T)XamlReader.Load(xr);
            }

            return result;
        }

        /// <summary>
        /// Get all existing setting data from config as a List of an object type.
        /// </summary>
        /// <typeparam name="T">
        /// The type of data the setting will contain.
        /// </typeparam>
        /// <param name="module">
        /// Name of module requesting the setting
        /// </param>
        /// <param name="key">
        /// Key for setting
        /// </param>
        /// <returns>
        /// Returns an empty list if no setting exists for Type T.
        /// </returns>
        public List<T> GetDataRefObjList<T>(string module, string key) where T : class
        {
            List<T> result = new List<T>();
            // This selects every element with this key, not just the first one. Empty elements are
            // skipped, so the list can be shorter than the number of matches.
            XmlNodeList settings = xmlDocument.SelectNodes("capsure2/" + string.Format("{0}/{1}", module, key));
            T item = null;

            if (settings != null)
            {
                foreach (var node in settings)
                {
                    string settingData = ((XmlNode)node).InnerText;
                    if (!string.IsNullOrEmpty(settingData))
                    {
                        // convert our string to type T
                        StringReader stringReader = new StringReader(settingData);
                        XmlReader xmlReader = XmlReader.Create(stringReader);
                        item = (T)XamlReader.Load(xmlReader);
                        result.Add(item);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Insert a new setting into config as value type nullable.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the setting data to store.
        /// </typeparam>
        /// <param name="module">
        /// Name of module requesting the setting.
        /// </param>
        /// <param name="key">
        /// Key for the setting
        /// </param>
        /// <param name="data">
        /// Data to insert
        /// </param>
        public void SetDataVal<T>(string module, string key, T? data) where T : struct
        {
            // use typeconverter to store the data's string value in config
            string storedData = null;

            if (data != null)
            {
                TypeConverter tc = TypeDescriptor.GetConverter(typeof(T));
                storedData = tc.ConvertToString(data);
            }

            // Only the first matching element's text is replaced. Null data leaves that element
            // empty, and GetDataVal then reads it as null.
            PutSetting(String.Format("{0}/{1}", module, key), storedData);
        }

        /// <summary>
        /// Insert a new setting into config as reference.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the setting data to store.
        /// </typeparam>
        /// <param name="module">
        /// Name of module requesting the setting.
        /// </param>
        /// <param name="key">
        /// Key for the setting
        /// </param>
        /// <param name="data">
        /// Data to insert
        /// </param>
        public void SetDataRef<T>(string module, string key, T data) where T : class
        {
            // use typeconverter to store the data's string value in config
            string storedData = null;

            if (data != null)
            {
                TypeConverter tc = TypeDescriptor.GetConverter(typeof(T));
                storedData = tc.ConvertToString(data);
            }

            PutSetting(String.Format("{0}/{1}", module, key), storedData);
        }

        /// <summary>
        /// Insert a new setting into config as reference object type.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the setting data to store.
        /// </typeparam>
        /// <param name="module">
        /// Name of module requesting the setting.
        /// </param>
        /// <param name="key">
        /// Key for the setting
        /// </param>
        /// <param name="data">
        /// Data to insert
        /// </param>
        public void SetDataRefObj<T>(string module, string key, T data) where T : class
        {
            string storedData = null;

            if (data != null)
            {
                // use XamlWriter to store the data's string value in config
                storedData = XamlWriter.Save(data);
            }

            // This overload always appends a new element and never replaces one. Repeated calls
            // with the same key add further entries, which GetDataRefObjList returns.
            // GetDataRefObj reads only the first of them.
            PutSetting(module, key, storedData);
        }


        /// <summary>
        /// Write settings to file
        /// </summary>
        public void SaveSettings()

        {
            try
            {
                // documentPath is set only in LoadPersistedData, so Init must run before saving.
                // Failures are logged and not rethrown, so callers are never told that a save
                // failed.
                xmlDocument.Save(documentPath);
            }
            catch (DirectoryNotFoundException ex)
            {
                if (_logger != null)
                    _logger.Error(ex.ToString());
            }
            catch (System.Xml.XmlException ex)
            {
                if (_logger != null)
                    _logger.Error("Save Settings XML Exception: " + ex.Message);

            }
            catch (Exception ex)
            {
                if (_logger != null)
                    _logger.Error("Save Settings Exception: " + ex.Message);
            }
        }


        #region IService Members

        /// <summary>
        /// Gets the name of the service
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            // This name is also used as the logger name.
            get { return "CapSure2.SettingsPersistence"; }
        }

        /// <summary>
        /// Initializes the specified core.
        /// </summary>
        /// <param name="core">The core.</param>
        public void Init(ICore core)
        {
            // load our xml settings
            LoadPersistedData();

            // Get instance of the logging service
            ILoggerManagerService loggerSvc = core.ServiceManager.GetServiceType<ILoggerManagerService>("CapSure2.Logging");
            if (loggerSvc != null)
            {
                _logger = loggerSvc.GetLogger(Name);
                if (_logger != null)
                    _logger.Info("Service Initialized");
            }
        }
        #endregion

    }
}
