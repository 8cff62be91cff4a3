/*
 * Defines a request message that holds a set of text fields, SMS and inactivity settings, an
 * optional logo byte array and a string-to-string configuration map. It converts the message three
 * ways: to the base class's transport byte stream, to and from a hand-built JSON string, and to
 * and from an XML document. The constructor sets non-null defaults, and Init overwrites every
 * field and resets the status. GetJSON pairs with InitFromJSON, GetXml uses AddConfiguration, and
 * InitfromXmlInternal uses GetConfiguration. Failures show up as a null packet, a false return or
 * a reset to the Fail result rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Linq;

namespace ZalsaNex
{
    /// <summary>
    /// Each field is written and read separately by the constructor, Init, GetJSON, InitFromJSON,
    /// GetXml and InitfromXmlInternal, so a new field has to be added to all six or it will be
    /// missing from some forms.
    /// </summary>
    [Serializable]
    public class AddInst2Req : BaseMessage<AddInst2Req>
    {
        public string FullName;
        public string ShortName;
        public string Identifier;
        public string NamingConvention;
        public bool UseSMS;
        public int SMSLimit;
        /// <summary>
        /// A null Logo is written as an empty string in both JSON and XML. Reading XML turns that
        /// empty string back into null, but reading JSON gives an empty array instead, because
        /// Convert.FromBase64String("") returns a zero-length array.
        /// </summary>
        public byte[] Logo;
        public string Street1;
        public string Street2;
        public string Country;
        public string City;
        public string StateProv;
        public string Zip;
        public string PhoneNumber;
        public string Website;
        public bool LockInactiveAccounts;
        public int DaysOfInactivity;
        /// <summary>
        /// This can be null after Init if the caller passes null. GetJSON then writes an empty
        /// object and AddConfiguration an empty element. Both read paths always replace it with a
        /// new dictionary.
        /// </summary>
        public Dictionary<string, string> configuration;

        /// <summary>
        /// Text fields start as "" rather than null because GetJSON passes each one straight to
        /// Uri.EscapeDataString, which throws ArgumentNullException on null.
        /// </summary>
        public AddInst2Req()
        {
            CommandId = CapSureRemoteCmd.AddInst2ReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            FullName = "";
            ShortName = "";
            Identifier = "";
            NamingConvention = "";
            UseSMS = false;
            SMSLimit = 0;
            Logo = null;
            Street1 = "";
            Street2 = "";
            Country = "";
            City = "";
            StateProv = "";
            Zip = "";
            PhoneNumber = "";
            Website = "";
            LockInactiveAccounts = false;
            DaysOfInactivity = 0;
            configuration = new Dictionary<string, string>();
        }

        /// <summary>
        /// Reference arguments are stored as given, so the logo array and the configuration
        /// dictionary stay shared with the caller, and later changes on either side show up in
        /// both. CommandId keeps the value the constructor set. Passing a null string here makes a
        /// later GetJSON throw.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string fullname, string shortname, string identifier, string namingconvention, bool usesms, int smslimit, byte[] logo, 
            string street1, string street2, string country, string city, string stateprov, string zip, string phone, string website, bool lockInactiveAccounts, 
            int daysOfInactivity, Dictionary<string ,string> _configuration)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            FullName = fullname;
            ShortName = shortname;
            Identifier = identifier;
            NamingConvention = namingconvention;
            UseSMS = usesms;
            SMSLimit = smslimit;
            Logo = logo;
            Street1 = street1;
            Street2 = street2;
            Country = country;
            City = city;
            StateProv = stateprov;
            Zip = zip;
            PhoneNumber = phone;
            Website = website;
            LockInactiveAccounts = lockInactiveAccounts;
            DaysOfInactivity = daysOfInactivity;
            configuration = _configuration;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // Stays "" when there is no logo, so the member is always written as a string, never
            // as null.
            string l = "";
            if (Logo != null)
            {
                l = Convert.ToBase64String(Logo);
            }
            // Text fields are percent-encoded with Uri.EscapeDataString instead of JSON-escaped,
            // so quotes and backslashes never reach the output raw; InitFromJSON reverses this
            // with UnescapeDataString. Configuration goes out as one object of "key":"value"
            // members escaped the same way; a null value is sent as "", as the XML form carries it.
            string c = "";
            // Each pair ends with a comma, and TrimEnd removes only that last one because escaping
            // turns any comma inside a key or value into %2C. For example, pairs ("a b","1") and
            // ("x","") build "a%20b":"1","x":"", and the trimmed result is wrapped in braces.
            if (configuration != null)
            {
                foreach (KeyValuePair<string, string> kvp in configuration)
                {
                    c += "\"" + Uri.EscapeDataString(kvp.Key) + "\":\"" + Uri.EscapeDataString(InsureNotNull(kvp.Value)) + "\",";
                }
            }
            return
                "{" +
                "\"FullName\":\"" + Uri.EscapeDataString(FullName) + "\"," +
                "\"ShortName\":\"" + Uri.EscapeDataString(ShortName) + "\"," +
                "\"Identifier\":\"" + Uri.EscapeDataString(Identifier) + "\"," +
                "\"NamingConvention\":\"" + Uri.EscapeDataString(NamingConvention) + "\"," +
                "\"UseSMS\":" + UseSMS.ToString().ToLower() + "," +
                "\"SMSLimit\":" + SMSLimit + "," +
                "\"Logo\":\"" + l + "\"," +
                "\"Street1\":\"" + Uri.EscapeDataString(Street1) + "\"," +
                "\"Street2\":\"" + Uri.EscapeDataString(Street2) + "\"," +
                "\"Country\":\"" + Uri.EscapeDataString(Country) + "\"," +
                "\"City\":\"" + Uri.EscapeDataString(City) + "\"," +
                "\"StateProv\":\"" + Uri.EscapeDataString(StateProv) + "\"," +
                "\"Zip\":\"" + Uri.EscapeDataString(Zip) + "\"," +
                "\"PhoneNumber\":\"" + Uri.EscapeDataString(PhoneNumber) + "\"," +
                "\"Website\":\"" + Uri.EscapeDataString(Website) + "\"," +
                "\"LockInactiveAccounts\":" + LockInactiveAccounts.ToString().ToLower() + "," +
                "\"DaysOfInactivity\":" + DaysOfInactivity + "," +
                "\"configuration\":{" + c.TrimEnd(',') + "}" +
                "}";
        }

        /// <summary>
        /// json_o is read only through dynamic member access, so it must be an object whose members
        /// can be looked up by these names and cast to string, bool and int. The base fields are
        /// read first. Fields are assigned in order, so a failure partway through leaves the
        /// earlier fields already overwritten while the call still returns false.
        /// </summary>
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool b = false;
            try
            {
                FullName = Uri.UnescapeDataString((string)((dynamic)json_o).FullName);
                ShortName = Uri.UnescapeDataString((string)((dynamic)json_o).ShortName);
                Identifier = Uri.UnescapeDataString((string)((dynamic)json_o).Identifier);
                NamingConvention = Uri.UnescapeDataString((string)((dynamic)json_o).NamingConvention);
                UseSMS = (bool)((dynamic)json_o).UseSMS;
                SMSLimit = (int)((dynamic)json_o).SMSLimit;
                // An empty Logo string decodes to a zero-length array here, not null, unlike the
                // XML path.
                Logo = Convert.FromBase64String((string)((dynamic)json_o).Logo);
                Street1 = Uri.UnescapeDataString((string)((dynamic)json_o).Street1);
                Street2 = Uri.UnescapeDataString((string)((dynamic)json_o).Street2);
                Country = Uri.UnescapeDataString((string)((dynamic)json_o).Country);
                City = Uri.UnescapeDataString((string)((dynamic)json_o).City);
                StateProv = Uri.UnescapeDataString((string)((dynamic)json_o).StateProv);
                Zip = Uri.UnescapeDataString((string)((dynamic)json_o).Zip);
                PhoneNumber = Uri.UnescapeDataString((string)((dynamic)json_o).PhoneNumber);
                Website = Uri.UnescapeDataString((string)((dynamic)json_o).Website);
                // LockInactiveAccounts, DaysOfInactivity and configuration are the only members
                // allowed to be absent; they fall back to false, 0 and no pairs. Every other member
                // missing or of the wrong type throws and is reported as a false return.
                if (((dynamic)json_o).LockInactiveAccounts != null)
                    LockInactiveAccounts = (bool)((dynamic)json_o).LockInactiveAccounts;
                else
                    LockInactiveAccounts = false;
                if (((dynamic)json_o).DaysOfInactivity != null)
                    DaysOfInactivity = (int)((dynamic)json_o).DaysOfInactivity;
                else
                    DaysOfInactivity = 0;
                // As in the XML form the dictionary is always replaced.
                configuration = new Dictionary<string, string>();
                if (((dynamic)json_o).configuration != null)
                {
                    // Each member is expected to expose Name and Value. After unescaping, two
                    // names that collide make Dictionary.Add throw, which turns the whole call
                    // into a false return.
                    foreach (dynamic kvp in ((dynamic)json_o).configuration)
                    {
                        configuration.Add(Uri.UnescapeDataString((string)kvp.Name), Uri.UnescapeDataString((string)kvp.Value));
                    }
                }
                b = true;
            }
            catch (Exception)
            {
            }
            return b;
        }

        /// <summary>
        /// The configuration element is always appended, even when it is empty. Each pair becomes a
        /// child element whose key is an attribute and whose value is the text content, which
        /// GetConfiguration reads back. The ref parameters are never reassigned here.
        /// </summary>
        private void AddConfiguration(ref XmlDocument doc, ref XmlNode parentNode)
        {
            XmlNode configNode = doc.CreateElement(X_CONFIGURATION);
            parentNode.AppendChild(configNode);

            if (configuration != null && configuration.Count() > 0)
            {
                foreach(KeyValuePair<string, string> kvp in configuration)
                {
                    XmlNode keyValuePair = doc.CreateElement(X_KEYVALUEPAIR);
                    XmlAttribute keyNode = doc.CreateAttribute("key");
                    keyNode.InnerText = kvp.Key;
                    keyValuePair.Attributes.Append(keyNode);
                    keyValuePair.AppendChild(doc.CreateTextNode(kvp.Value));
                    configNode.AppendChild(keyValuePair);
                }
            }

        }

        /// <summary>
        /// A missing configuration node, or one without children, leaves an empty map. A pair
        /// element without a key attribute throws NullReferenceException, and a repeated key throws
        /// from Add. Both propagate to InitfromXmlInternal, whose catch resets the message to Fail.
        /// </summary>
        private void GetConfiguration(XElement configNode)
        {
            configuration = new Dictionary<string, string>();

            if (configNode != null && configNode.HasElements)
            {
                IEnumerable<XElement> keyValuePairs = configNode.Elements(X_KEYVALUEPAIR);
                foreach (XElement pair in keyValuePairs)
                {
                    string key = pair.Attribute("key").Value;
                    string value = pair.Value;
                    configuration.Add(key, value);
                }

            }
        }

        /// <summary>
        /// Elements are added in a fixed order after the command id and status. Any exception while
        /// building returns null rather than a partial packet, so callers have to check for null.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] packet = null;
            XmlDocument doc = null;
            XmlNode parentNode = null;

            try
            {
                CreateInitialXml(ref doc, ref parentNode);
                AddXmlElementLevel2(ref doc, ref parentNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref parentNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref parentNode, X_FULLNAME, FullName);
                AddXmlElementLevel2(ref doc, ref parentNode, X_SHORTNAME, ShortName);
                AddXmlElementLevel2(ref doc, ref parentNode, X_IDENTIFIER, Identifier);
                AddXmlElementLevel2(ref doc, ref parentNode, X_USESMS, UseSMS);
                AddXmlElementLevel2(ref doc, ref parentNode, X_SMSLIMIT, SMSLimit);
                AddXmlElementLevel2(ref doc, ref parentNode, X_NAMINGCON, NamingConvention);
                AddXmlElementLevel2(ref doc, ref parentNode, X_STREET1, Street1);
                AddXmlElementLevel2(ref doc, ref parentNode, X_STREET2, Street2);
                AddXmlElementLevel2(ref doc, ref parentNode, X_COUNTRY, Country);
                AddXmlElementLevel2(ref doc, ref parentNode, X_CITY, City);
                AddXmlElementLevel2(ref doc, ref parentNode, X_STATEPROV, StateProv);
                AddXmlElementLevel2(ref doc, ref parentNode, X_ZIP, Zip);
                AddXmlElementLevel2(ref doc, ref parentNode, X_PHONE, PhoneNumber);
                AddXmlElementLevel2(ref doc, ref parentNode, X_WEBSITE, Website);
                // When Logo is null, ToBase64String throws ArgumentNullException. The catch leaves
                // "" here, which writes the no-logo case as an empty element.
                string bytesB64string = "";
                try
                {
                    bytesB64string = Convert.ToBase64String(Logo);
                }
                catch
                {
                    // its not important exception
                }
                AddXmlElementLevel2(ref doc, ref parentNode, X_BYTES, bytesB64string);
                AddXmlElementLevel2(ref doc, ref parentNode, X_LOCKINACTIVEACCOUNTS, LockInactiveAccounts);
                AddXmlElementLevel2(ref doc, ref parentNode, X_DAYSOFINACTIVITY, DaysOfInactivity);
                AddConfiguration(ref doc, ref parentNode);
                packet = XmlDocument2ByteArray(doc);
            }
            catch
            {
                packet = null;
            }

            return packet;
        }

        /// <summary>
        /// Parses only when cmd is AddInst2ReqCmd. Any other command, or any exception during
        /// parsing, such as a malformed status number or bad Base64 in the logo, goes to the
        /// three-argument Init overload with a Fail result instead of this class's own Init.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.AddInst2ReqCmd)
                {
                    // The status is read as a plain integer and cast directly to the result enum.
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;
                    FullName = GetXmlValueString(abstracts, X_FULLNAME);
                    ShortName = GetXmlValueString(abstracts, X_SHORTNAME);
                    Identifier = GetXmlValueString(abstracts, X_IDENTIFIER);
                    NamingConvention = GetXmlValueString(abstracts, X_NAMINGCON);
                    UseSMS = GetXmlValueBool(abstracts, X_USESMS);
                    SMSLimit = GetXmlValueInt(abstracts, X_SMSLIMIT);
                    Street1 = GetXmlValueString(abstracts, X_STREET1);
                    Street2 = GetXmlValueString(abstracts, X_STREET2);
                    Country = GetXmlValueString(abstracts, X_COUNTRY);
                    City = GetXmlValueString(abstracts, X_CITY);
                    StateProv = GetXmlValueString(abstracts, X_STATEPROV);
                    Zip = GetXmlValueString(abstracts, X_ZIP);
                    PhoneNumber = GetXmlValueString(abstracts, X_PHONE);
                    Website = GetXmlValueString(abstracts, X_WEBSITE);
                    string bytesB64string = GetXmlValueString(abstracts, X_BYTES);
                    // Treating missing and empty the same mirrors GetXml, which writes "" for a
                    // null logo, so the null survives a round trip.
                    if (!String.IsNullOrEmpty(bytesB64string))
                    {
                        byte[] bytes = Convert.FromBase64String(bytesB64string);
                        Logo = bytes;
                    }
                    else
                    {
                        Logo = null;
                    }
                    LockInactiveAccounts = GetXmlValueBool(abstracts, X_LOCKINACTIVEACCOUNTS);
                    DaysOfInactivity = GetXmlValueInt(abstracts, X_DAYSOFINACTIVITY);
                    // Element returns null when configuration is absent, and GetConfiguration
                    // turns that into an empty map rather than failing.
                    XElement configNode = abstracts.Element(X_CONFIGURATION);
                    GetConfiguration(configNode);

                }
                else
                {
                    Init(ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown,
                    ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);

            }
        }
    }
}
