/*
 * Loads the watchdog's settings from an XML file in a ProgramData folder named after the project,
 * filling a ConfigData with interval and timeout values and a list of WDProcess entries. Each
 * Process element is turned into a WDProcess by reading its install path and executable name from
 * HKEY_LOCAL_MACHINE. The native Software node is tried first, then Wow6432Node, and entries that
 * cannot be resolved are dropped. Typed getters read the first matching child element and fall
 * back to a default when it is missing or cannot be parsed. Separate helpers build a document with
 * a Command root and turn it into indented text.
 */
using CapSure2.Core;
using ZalsaNex;
using RenviVex;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace CVLWatchDog
{
    class ConfigManager
    {
        // used for reading reg keys for 32 vs 64 bit apps
        const String SubKey_32Bit = @"Wow6432Node";

        /// <summary>
        /// The leading backslash is needed because this is appended to GetDir() by plain string
        /// concatenation, not Path.Combine.
        /// </summary>
        const String CONFIG_FILE = "\\config.dat";


        private string _projectName = null;
        /// <summary>
        /// Element names shared by the writing and reading helpers; the reader parses whatever root
        /// element the file has and never checks that it is named Command.
        /// </summary>
        private string X_COMMAND = "Command";
        private string X_MONINTERVAL = "MonitorInterval";
        private string X_STARTDELAY = "StartDelay";
        private string X_PROCESS = "Process";
        private string X_EPNAME = "EpName";
        private string X_REGKEY = "RegKey";
        private string X_ISHIDDEN = "IsHidden";
        private string X_ARGUMENTS = "Arguments";
        private string X_CHECKAGGCONNECTION = "CheckAggConnection";
        private string X_AGGSTARTUPTIMEOUT = "AggStartupTimeout";
        private string X_AGGCONNECTIONTIMEOUT = "AggConnectionTimeout";

        public ConfigManager(string projectName)
        {
            _projectName = projectName;
        }

        /// <summary>
        /// Both ref arguments are overwritten: the caller gets a new document holding a UTF-8
        /// declaration and an empty Command root, to which AddXmlElementLevel2 then appends
        /// children.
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
        /// Appends &lt;tag&gt;value&lt;/tag&gt; as a direct child of commandNode; the overloads
        /// below convert with ToString, so a bool is written as True or False and reads back
        /// through Convert.ToBoolean.
        /// </summary>
        private void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode commandNode, string tag, string value)
        {
            XmlNode periodNode = doc.CreateElement(tag);
            periodNode.AppendChild(doc.CreateTextNode(value));
            commandNode.AppendChild(periodNode);
        }

        private void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode commandNode, string tag, bool value)
        {
            AddXmlElementLevel2(ref doc, ref commandNode, tag, value.ToString());
        }

        private void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode commandNode, string tag, int value)
        {
            AddXmlElementLevel2(ref doc, ref commandNode, tag, value.ToString());
        }

        private void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode commandNode, string tag, decimal value)
        {
            AddXmlElementLevel2(ref doc, ref commandNode, tag, value.ToString());
        }

        /// <summary>
        /// Writes the whole document, declaration included, with indentation and returns the text
        /// collected by the StringWriter.
        /// </summary>
        private string XmlDocument2String(XmlDocument doc)
        {
            StringWriter sw = new StringWriter();
            XmlTextWriter xw = new XmlTextWriter(sw);
            xw.Formatting = Formatting.Indented;
            doc.WriteTo(xw);
            return sw.ToString();
        }

        private string GetDir()
        {
            // Path.Combine keeps the trailing backslash of the first part, so project name
            // CVLWatchDog yields C:\ProgramData\<company folder>\CVLWatchDog.
            return Path.Combine(@"C:\ProgramData\", "LANLEDEX GROUP LLC\\" + _projectName);
        }

        /// <summary>
        /// Looks only at direct children, not deeper descendants; with duplicate tags the first one
        /// wins, and null means the tag is absent.
        /// </summary>
        private string GetXmlValueString(XElement abstracts, string tag)
        {
            string ret = null;
            List<string> values = abstracts.Elements(tag).Select(el => el.Value).ToList<string>();
            if (values.Count > 0)
            {
                ret = values[0];
            }
            return ret;
        }

        /// <summary>
        /// Absent and unparsable values give the same 0, e.g. "abc", "5.5" or "3000000000"
        /// (overflow) all return 0, so callers cannot tell them apart from a real 0.
        /// </summary>
        private int GetXmlValueInt(XElement abstracts, string tag)
        {
            int ret = 0;
            string val = GetXmlValueString(abstracts, tag);

            if (val != null)
            {
                try
                {
                    ret = Convert.ToInt32(val);
                }
                catch
                {
                    ret = 0;
                }
            }
            return ret;
        }

        /// <summary>
        /// Same fallback rules as the int getter; Convert.ToDecimal parses with the current
        /// culture.
        /// </summary>
        private decimal GetXmlValueDecimal(XElement abstracts, string tag)
        {
            decimal ret = 0.0m;
            string val = GetXmlValueString(abstracts, tag);

            if (val != null)
            {
                try
                {
                    ret = Convert.ToDecimal(val);
                }
                catch
                {
                    ret = 0.0m;
                }
            }
            return ret;
        }

        /// <summary>
        /// Only text that Convert.ToBoolean accepts, such as "true" or "False", gives a value; "1",
        /// "yes" or a missing tag give false.
        /// </summary>
        private bool GetXmlValueBool(XElement abstracts, string tag)
        {
            bool ret = false;
            string val = GetXmlValueString(abstracts, tag);

            if (val != null)
            {
                try
                {
                    ret = Convert.ToBoolean(val);
                }
                catch
                {
                    ret = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// Missing or malformed GUID text yields Guid.Empty.
        /// </summary>
        private Guid GetXmlValueGuid(XElement abstracts, string tag)
        {
            Guid ret = Guid.Empty;
            string val = GetXmlValueString(abstracts, tag);

            if (val != null)
            {
                try
                {
                    ret = new Guid(val);
                }
                catch
                {
                    ret = Guid.Empty;
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds a WDProcess from the registry entry named by subkey, or returns null when the
        /// endpoint name, Path or ExeName is empty.
        /// </summary>
        private WDProcess GetEndpointFromRegistry(string subkey, string endpointName, bool isHidden, string args, bool checkAggConnection)
        {
            // A null subkey is replaced by a fixed name so that the lookup below receives a string
            // instead of null.
            string skey = subkey == null ? "BadSubkey" : subkey.Trim();

            string epNameParsed = endpointName != null ? endpointName.Trim() : string.Empty;
            int epNumber;
            // A failed parse leaves epNumber at 0, and the cast does not check the range, so "99"
            // becomes (ApplicationEndpoint)99 even if no such member exists.
            int.TryParse(epNameParsed, out epNumber);
            ApplicationEndpoint epName = (ApplicationEndpoint)epNumber;


            RenviVex.Logger.Instance.log(LogMsgSource.Debug, "ConfigManager.GetEndpointFromRegistry() - skey: " + skey + ", epName: " + epNameParsed);
            QuickRegistry qreg = new QuickRegistry();
            bool couldOpenSubkey = false;

            // first look in non-32-bit nodes
            if (qreg.OpenKey("HKEY_LOCAL_MACHINE", "Software", false)
            && qreg.OpenKeyFromCurrentKey("LANLEDEX GROUP,LLC", false)
            && qreg.OpenKeyFromCurrentKey(skey, false))
            {
                couldOpenSubkey = true;
            }

            // if not found, look in 32-bit nodes
            if (!couldOpenSubkey && qreg.OpenKey("HKEY_LOCAL_MACHINE", "Software", false)
            && qreg.OpenKeyFromCurrentKey(SubKey_32Bit, false)
            && qreg.OpenKeyFromCurrentKey("LANLEDEX GROUP,LLC", false)
            && qreg.OpenKeyFromCurrentKey(skey, false))
            {
                couldOpenSubkey = true;
            }

            string path = "";
            string file = "";

            if (couldOpenSubkey)
            {
                // If either value is not a string, the cast throws and both values are reset to
                // empty, so a half-read entry is never used.
                try
                {
                    path = (string)qreg.GetValue("Path");
                    file = (string)qreg.GetValue("ExeName");
                }
                catch
                {
                    path = "";
                    file = "";
                }
            }

            // ensure not null (in case all other checks fail)

            if (path == null)
            {
                path = "";
            }

            if (file == null)
            {
                file = "";
            }

            // file path can be absolute or relative
            WDProcess ep = null;
            string log = "";
            // All three values are required; e.g. EpName "3" with a Path but no ExeName returns
            // null, and the caller drops the entry.
            if ((epNameParsed != "") && (path != "") && (file != ""))
            {
                ep = new WDProcess(epName, file, path, isHidden, args, checkAggConnection);
                log = string.Format("ConfigManager.GetEndpointFromRegistry() - built EndpointsDiscovered obj. endpointName: {0}; path: {1}; name: {2}, isHidden: {3}, checkAggConnection:{4}", endpointName, path, file, isHidden.ToString(), checkAggConnection);
            }
            else
            {
                log = string.Format("ConfigManager.GetEndpointFromRegistry() - failed to build EndpointsDiscovered obj. endpointName: {0}; path: {1}; name: {2}, isHidden: {3}, checkAggConnection:{4}", endpointName, path, file, isHidden, checkAggConnection);
            }
            // Both success and failure are logged with the Error source.
            RenviVex.Logger.Instance.log(LogMsgSource.Error, log);
            return ep;
        }
        /// <summary>
        /// Returns true only when the file exists, is non-empty and parses. A missing or empty
        /// file, or any exception, returns false, and cd then holds a fresh ConfigData.
        /// </summary>
        public bool ReadConfigFile(out ConfigData cd)
        {
            cd = new ConfigData();

            string filename = GetDir() + CONFIG_FILE;
            if (File.Exists(filename))
            {
                try
                {
                    // read file
                    string readText = "";
                    using (StreamReader sr = new StreamReader(filename))
                    {
                        readText = sr.ReadToEnd();
                    }

                    // parse file
                    if ((readText != null) && (readText != ""))
                    {
                        // Malformed XML throws here and is caught below, discarding everything
                        // read so far.
                        XElement commands = XElement.Parse(readText);

                        // top-level properties
                        cd.MonitorInterval = GetXmlValueInt(commands, X_MONINTERVAL);
                        // These values, like MonitorInterval, become 0 when absent or unparsable.
                        cd.StartDelay = GetXmlValueInt(commands, X_STARTDELAY);
                        cd.AggStartupTimeout = GetXmlValueInt(commands, X_AGGSTARTUPTIMEOUT);
                        cd.AggConnectionTimeout = GetXmlValueInt(commands, X_AGGCONNECTIONTIMEOUT);

                        // processes
                        List<WDProcess> list = new List<WDProcess>();
                        // Each Process element is handled on its own, so one bad entry is skipped
                        // without stopping the others.
                        foreach (XElement el in commands.Elements(X_PROCESS))
                        {
                            // first, get vals by names
                            XElement el_name = el.Element(X_EPNAME);
                            XElement el_key = el.Element(X_REGKEY);
                            XElement el_ishid = el.Element(X_ISHIDDEN);
                            XElement el_args = el.Element(X_ARGUMENTS);
                            XElement el_checkAggConnection = el.Element(X_CHECKAGGCONNECTION);
                            // local only
                            int iName = -1;
                            // A non-empty EpName that is not an integer, including whitespace
                            // only, is logged and skipped. An absent or empty EpName passes this
                            // check and is rejected later by GetEndpointFromRegistry.
                            if (el_name != null && !string.IsNullOrEmpty(el_name.Value) && !int.TryParse(el_name.Value, out iName))
                            {
                                RenviVex.Logger.Instance.log(LogMsgSource.Error, "Invalid EpName value in the config file:" + el_name.Value);
                                continue;
                            }

                            // create new process
                            bool isHidden = false;
                            // Accepts "true" in any letter case with surrounding whitespace; any
                            // other text, such as "1", leaves the entry visible.
                            if ((el_ishid != null) && (el_ishid.Value != null) && (el_ishid.Value.Trim().ToLower() == "true"))
                            {
                                isHidden = true;
                            }

                            bool checkAggConnection = false;
                            if (el_checkAggConnection != null && ! string.IsNullOrEmpty(el_checkAggConnection.Value))
                            {
                                // On failure TryParse sets checkAggConnection to false, so a bad
                                // value means no connection check.
                                bool.TryParse(el_checkAggConnection.Value, out checkAggConnection);
                            }
                            // A Process element without EpName or RegKey is passed on as null and
                            // rejected by the registry lookup; missing Arguments become empty.
                            WDProcess p = GetEndpointFromRegistry(el_key != null ? el_key.Value : null, el_name != null ? el_name.Value : null, isHidden, el_args != null ? el_args.Value : string.Empty, checkAggConnection);
                            if (p != null)
                            {
                                list.Add(p);
                            }
                        }
                        // The list can be empty when no entries resolve, and the method still
                        // returns true.
                        cd.WDProcessCol = list;

                        return true;
                    }
                }
                catch (Exception)
                {
                    // Replaces any partly filled object, so callers never see a mix of file values
                    // and defaults.
                    cd = new ConfigData();
                }
            }
            return false;
        }

        /// <summary>
        /// Checks the same path ReadConfigFile uses, but only whether the file exists, not whether
        /// it can be read or parsed.
        /// </summary>
        public bool DoesConfigFileExist()
        {
            bool exists = false;

            if (File.Exists(GetDir() + CONFIG_FILE))
            {
                exists = true;
            }
            return exists;
        }

        public string GetConfigFilePath()
        {
            return GetDir() + CONFIG_FILE;
        }
    }
}
