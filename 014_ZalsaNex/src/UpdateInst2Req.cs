/*
 * Holds one message whose command id is UpdateInst2ReqCmd: a set of named fields keyed by InstPk,
 * plus a Logo byte array and a configuration dictionary, and converts it to and from text. The
 * constructor fills non-null defaults, and Init overwrites every payload field at once. GetJSON
 * and InitFromJSON mirror each other: they percent-encode strings and carry Logo as Base64. GetXml
 * and InitfromXmlInternal do the same job through base helpers keyed by X_ constants. The
 * configuration is written by AddConfiguration and rebuilt from scratch by GetConfiguration, and
 * GetTransportByteStream hands the whole instance to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class UpdateInst2Req : BaseMessage<UpdateInst2Req>
    {

        /// <summary>
        /// Starts at -1 from the constructor; it is written as a bare number in JSON and read back
        /// with a decimal cast.
        /// </summary>
        public decimal InstPk;
        public string FullName;
        public string ShortName;
        public string Identifier;
        public string NamingConvention;
        public bool UseSMS;
        public int SMSLimit;
        /// <summary>
        /// A null Logo and an empty array both go out as an empty string in XML and in JSON. XML
        /// reading turns that back into null, while JSON reading gives an empty array, because
        /// Convert.FromBase64String("") returns zero bytes.
        /// </summary>
        public byte[] Logo;
        public string Street1;
        public string Street2;
        public string Country;
        public string City;
        public string Stateprov;
        public string Zip;
        public string PhoneNumber;
        public string Website;
        public bool LockInactiveAccounts;
        public int DaysOfInactivity;
        /// <summary>
        /// The lower-case name is also the JSON member name. Both readers replace this instance
        /// with a new dictionary rather than merging into it.
        /// </summary>
        public Dictionary<string, string> configuration;

        /// <summary>
        /// Every string starts as "" rather than null, which GetJSON needs because
        /// Uri.EscapeDataString throws on null. InstPk -1 and Logo null are the other starting
        /// values, and CommandId is fixed here, not in Init.
        /// </summary>
        public UpdateInst2Req()
        {
            this.CommandId = CapSureRemoteCmd.UpdateInst2ReqCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this.InstPk = -1;
            this.FullName = "";
            this.ShortName = "";
            this.Identifier = "";
            this.NamingConvention = "";
            this.UseSMS = false;
            this.SMSLimit = 0;
            this.Logo = null;
            this.Street1 = "";
            this.Street2 = "";
            this.Country = "";
            this.City = "";
            this.Stateprov = "";
            this.Zip = "";
            this.PhoneNumber = "";
            this.Website = "";
            this.LockInactiveAccounts = false;
            this.DaysOfInactivity = 0;
            this.configuration = new Dictionary<string, string>();
        }

        /// <summary>
        /// Overwrites every payload field and resets StatusResultId to NoStatus, while CommandId
        /// keeps the constructor's value. The dictionary reference is stored as given, so later
        /// changes by the caller show up in this message. Null strings passed here make GetJSON
        /// throw.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint,
                         ApplicationEndpoint destinationEndpoint,
                         decimal instPk,
                         string fullName,
                         string shortName,
                         string identifier,
                         string namingConvention,
                         bool usesms,
                         int smslimit, 
                         byte[] logo,
                         string street1,
                         string street2,
                         string country,
                         string city,
                         string stateprov,
                         string zip,
                         string phonenumber,
                         string website,
                         bool lockInactiveAccounts,
                         int daysOfInactivity,
                         Dictionary<string, string> _configuration)

        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
            this.InstPk = instPk;
            this.FullName = fullName;
            this.ShortName = shortName;
            this.Identifier = identifier;
            this.NamingConvention = namingConvention;
            this.UseSMS = usesms;
            this.SMSLimit = smslimit;
            this.Logo = logo;
            this.Street1 = street1;
            this.Street2 = street2;
            this.Country = country;
            this.City = city;
            this.Stateprov = stateprov;
            this.Zip = zip;
            this.PhoneNumber = phonenumber;
            this.Website = website;
            this.LockInactiveAccounts = lockInactiveAccounts;
            this.DaysOfInactivity = daysOfInactivity;
            this.configuration = _configuration;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Generate a JSON string
        /// </summary>
        /// <returns></returns>
        public  string GetJSON()
        {

            // A null Logo stays an empty string. Base64 output uses only letters, digits, +, / and
            // =, so it needs no escaping inside the quotes.
            string slogob64 = "";
            if (this.Logo != null)
            {
                slogob64 = Convert.ToBase64String( this.Logo  );
            }

            // Configuration goes out as one object of "key":"value" members, both escaped like
            // the other strings; a null value is sent as "", as the XML form carries it.
            string sconfig = "";
            if (this.configuration != null)
            {
                foreach (var kvp in this.configuration)
                {
                    // Each pair ends with a comma, which TrimEnd removes when the object is
                    // closed. For example, one pair "a b"/"x" gives "a%20b":"x", and an empty or
                    // null dictionary gives {}.
                    sconfig += "\"" + Uri.EscapeDataString(kvp.Key) + "\":\"" + Uri.EscapeDataString(InsureNotNull(kvp.Value)) + "\",";
                }
            }

            // Numbers use their default ToString, and booleans are lower-cased to true or false.
            // Every string goes through Uri.EscapeDataString, so a FullName of A "B" becomes
            // A%20%22B%22, which keeps quotes and backslashes out of the literal. The member is
            // spelled StateProv although the field is Stateprov, and InitFromJSON reads that same
            // spelling.
            string sjson =
                "{" +
                "\"InstPk\":" + this.InstPk + "," +
                "\"FullName\":" + "\"" + Uri.EscapeDataString(this.FullName) + "\"" + "," +
                "\"ShortName\":" + "\"" + Uri.EscapeDataString(this.ShortName) + "\"" + "," +
                "\"Identifier\":" + "\"" + Uri.EscapeDataString(this.Identifier) + "\"" + "," +
                "\"NamingConvention\":" + "\"" + Uri.EscapeDataString(this.NamingConvention) + "\"" + "," +
                "\"UseSMS\":" + this.UseSMS.ToString().ToLower() + "," +
                "\"SMSLimit\":" + this.SMSLimit + "," +
                "\"Logo\":" + "\"" + slogob64 + "\"" + "," +
                "\"Street1\":" + "\"" + Uri.EscapeDataString(this.Street1) + "\"" + "," +
                "\"Street2\":" + "\"" + Uri.EscapeDataString(this.Street2) + "\"" + "," +
                "\"Country\":" + "\"" + Uri.EscapeDataString(this.Country) + "\"" + "," +
                "\"City\":" + "\"" + Uri.EscapeDataString(this.City) + "\"" + "," +
                "\"StateProv\":" + "\"" + Uri.EscapeDataString(this.Stateprov) + "\"" + "," +
                "\"Zip\":" + "\"" + Uri.EscapeDataString(this.Zip) + "\"" + "," +
                "\"PhoneNumber\":" + "\"" + Uri.EscapeDataString(this.PhoneNumber) + "\"" + "," +
                "\"Website\":" + "\"" + Uri.EscapeDataString(this.Website) + "\"" + "," +
                "\"LockInactiveAccounts\":" + this.LockInactiveAccounts.ToString().ToLower() + "," +
                "\"DaysOfInactivity\":" + this.DaysOfInactivity + "," +
                "\"configuration\":{" + sconfig.TrimEnd(',') + "}" +
                "}";


            return sjson;


        }




        /// <summary>
        ///  Init from JSON
        /// </summary>
        /// <param name="json_o"></param>
        /// <returns></returns>
        public override bool InitFromJSON(dynamic json_o)
        {
            // Base fields are read first. Its bool result is ignored, so only the reads below
            // decide the return value.
            base.InitFromJSON((object)json_o);

            bool bRetCode = false;
            // Fields are assigned one at a time, so if a later read throws, the fields before it
            // keep their new values even though the method returns false.
            try
            {
                this.InstPk = (decimal)json_o.InstPk;
                this.FullName = Uri.UnescapeDataString((string)json_o.FullName);
                this.ShortName = Uri.UnescapeDataString((string)json_o.ShortName);
                this.Identifier = Uri.UnescapeDataString((string)json_o.Identifier);
                this.NamingConvention = Uri.UnescapeDataString((string)json_o.NamingConvention);
                this.UseSMS = (bool)json_o.UseSMS;
                this.SMSLimit = (int)json_o.SMSLimit;
                // An empty string yields an empty array, not null; text that is not valid Base64
                // throws, and the method returns false.
                this.Logo = Convert.FromBase64String((string)json_o.Logo);
                this.Street1 = Uri.UnescapeDataString((string)json_o.Street1);
                this.Street2 = Uri.UnescapeDataString((string)json_o.Street2);
                this.Country = Uri.UnescapeDataString((string)json_o.Country);
                this.City = Uri.UnescapeDataString((string)json_o.City);
                this.Stateprov = Uri.UnescapeDataString((string)json_o.StateProv);
                this.Zip = Uri.UnescapeDataString((string)json_o.Zip);
                this.PhoneNumber = Uri.UnescapeDataString((string)json_o.PhoneNumber);
                this.Website = Uri.UnescapeDataString((string)json_o.Website);
                // These two fields and configuration are checked for null so JSON without them
                // still parses, defaulting to false, 0 and no pairs; every other field is required
                // and a missing one makes the method return false.
                if (json_o.LockInactiveAccounts != null)
                {
                    this.LockInactiveAccounts = (bool)json_o.LockInactiveAccounts;
                }
                else
                {
                    this.LockInactiveAccounts = false;
                }
                if (json_o.DaysOfInactivity != null)
                {
                    this.DaysOfInactivity = (int)json_o.DaysOfInactivity;
                }
                else
                {
                    this.DaysOfInactivity = 0;
                }
                // As in the XML form the dictionary is always replaced.
                this.configuration = new Dictionary<string, string>();
                if (json_o.configuration != null)
                {
                    // Each member is read through Name and Value. Two keys that unescape to the
                    // same text, such as "a%20b" and "a b", make Dictionary.Add throw, and the
                    // method then returns false.
                    foreach (dynamic kvp in json_o.configuration)
                    {
                        this.configuration.Add(Uri.UnescapeDataString((string)kvp.Name), Uri.UnescapeDataString((string)kvp.Value));
                    }
                }


                // Reached only when every read above succeeded.
                bRetCode = true;

            }
            catch (Exception)
            {
                
            }

            return bRetCode;
        }

        /// <summary>
        /// Add configuration key/value pairs to xml
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parentNode"></param>
        private void AddConfiguration(ref System.Xml.XmlDocument doc, ref System.Xml.XmlNode parentNode)
        {
            // The configuration element is added even when the dictionary is null or empty.
            // GetConfiguration then finds no child elements and yields an empty dictionary.
            System.Xml.XmlNode child = doc.CreateElement(X_CONFIGURATION);
            parentNode.AppendChild(child);

            if ((configuration != null) && (configuration.Count() > 0))
            {
                foreach (var kvp in configuration)
                {
                    // Each pair becomes one X_KEYVALUEPAIR element, holding the key in its "key"
                    // attribute and the value as text; GetConfiguration reads back the same shape.
                    System.Xml.XmlNode childPair = doc.CreateElement(X_KEYVALUEPAIR);
                    System.Xml.XmlAttribute attKeyValue = doc.CreateAttribute("key");
                    attKeyValue.InnerText = kvp.Key;
                    childPair.Attributes.Append(attKeyValue);

                    childPair.AppendChild(doc.CreateTextNode(kvp.Value));
                    child.AppendChild(childPair);
                }
            }
        }

        /// <summary>
        /// Init configuration key/value pairs from xml
        /// </summary>
        /// <param name="configNode"></param>
        private void GetConfiguration(System.Xml.Linq.XElement configNode)
        {
            // Replaced before any check, so a missing or empty node leaves an empty dictionary,
            // never the previous contents.
            this.configuration = new Dictionary<string, string>();

            if ((configNode != null) && (configNode.HasElements == true))
            {
                // Only direct children with the pair element name are read; other child elements
                // are skipped.
                var results = configNode.Elements(X_KEYVALUEPAIR);
                foreach (var result in results)
                {
                    // A pair without a key attribute throws here, and a repeated key makes Add
                    // throw; both end in the catch of InitfromXmlInternal, which sets the Fail
                    // status. The value is the element's whole text, so an empty element gives "".
                    string skey = result.Attribute("key").Value;
                    string sValue = result.Value;
                    this.configuration.Add(skey, sValue);
                }
            }

        }

        public override byte[] GetXml()
        {
            // Stays null if any step throws, so callers get null rather than a partly built
            // document.
            byte[] data = null;
            System.Xml.XmlDocument doc = null;
            System.Xml.XmlNode node = null;
            try
            {
                // Create new XML and add elements that are const
                CreateInitialXml(ref doc, ref node);

                AddXmlElementLevel2(ref doc, ref node, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref node, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref node, X_PK, this.InstPk);
                AddXmlElementLevel2(ref doc, ref node, X_FULLNAME, this.FullName);
                AddXmlElementLevel2(ref doc, ref node, X_SHORTNAME, this.ShortName);
                AddXmlElementLevel2(ref doc, ref node, X_IDENTIFIER, this.Identifier);
                AddXmlElementLevel2(ref doc, ref node, X_NAMINGCON, this.NamingConvention);
                AddXmlElementLevel2(ref doc, ref node, X_USESMS, this.UseSMS);
                AddXmlElementLevel2(ref doc, ref node, X_SMSLIMIT, this.SMSLimit);
                AddXmlElementLevel2(ref doc, ref node, X_STREET1, this.Street1);
                AddXmlElementLevel2(ref doc, ref node, X_STREET2, this.Street2);
                AddXmlElementLevel2(ref doc, ref node, X_COUNTRY, this.Country);
                AddXmlElementLevel2(ref doc, ref node, X_CITY, this.City);
                AddXmlElementLevel2(ref doc, ref node, X_STATEPROV, this.Stateprov);
                AddXmlElementLevel2(ref doc, ref node, X_ZIP, this.Zip);
                AddXmlElementLevel2(ref doc, ref node, X_PHONE, this.PhoneNumber);
                AddXmlElementLevel2(ref doc, ref node, X_WEBSITE, this.Website);

                string sValueBase64 = "";
                // ToBase64String throws on a null Logo. The empty catch turns that into an empty
                // element, which InitfromXmlInternal reads back as null.
                try
                {
                    sValueBase64 = Convert.ToBase64String(this.Logo);
                }
                catch { }

                AddXmlElementLevel2(ref doc, ref node, X_BYTES, sValueBase64);
                AddXmlElementLevel2(ref doc, ref node, X_LOCKINACTIVEACCOUNTS, this.LockInactiveAccounts);
                AddXmlElementLevel2(ref doc, ref node, X_DAYSOFINACTIVITY, this.DaysOfInactivity);

                // The configuration element goes last, after all the scalar elements, as a child
                // of the same node.
                this.AddConfiguration(ref doc, ref node);

                data = XmlDocument2ByteArray(doc);
        }
            catch
            {
                data = null;
            }

            return data;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // CommandId is taken from the caller before the check, and only UpdateInst2ReqCmd
                // leads to decoding the payload.
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.UpdateInst2ReqCmd)
                {
                    // The integer is cast straight to the enum, so a number outside
                    // CapSureRemoteCmdResult's named values is kept as it is.
                    int istatus = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)istatus;

                    this.InstPk = GetXmlValueDecimal(abstracts, X_PK);
                    this.FullName = GetXmlValueString(abstracts, X_FULLNAME);
                    this.ShortName = GetXmlValueString(abstracts, X_SHORTNAME);
                    this.Identifier = GetXmlValueString(abstracts, X_IDENTIFIER);
                    this.NamingConvention = GetXmlValueString(abstracts, X_NAMINGCON);
                    this.UseSMS = GetXmlValueBool(abstracts, X_USESMS);
                    this.SMSLimit = GetXmlValueInt(abstracts, X_SMSLIMIT);
                    this.Street1 = GetXmlValueString(abstracts, X_STREET1);
                    this.Street2 = GetXmlValueString(abstracts, X_STREET2);
                    this.Country = GetXmlValueString(abstracts, X_COUNTRY);
                    this.City = GetXmlValueString(abstracts, X_CITY);
                    this.Stateprov = GetXmlValueString(abstracts, X_STATEPROV);
                    this.Zip = GetXmlValueString(abstracts, X_ZIP);
                    this.PhoneNumber = GetXmlValueString(abstracts, X_PHONE);
                    this.Website = GetXmlValueString(abstracts, X_WEBSITE);

                    // An empty or missing value means no logo. A non-empty value that is not valid
                    // Base64 makes FromBase64String throw, and the catch below sets the Fail
                    // status.
                    string sValueBase64 = GetXmlValueString(abstracts, X_BYTES);
                    if (String.IsNullOrEmpty(sValueBase64) == false)
                    {
                        byte[] byLogo = Convert.FromBase64String(sValueBase64);                        
                        this.Logo = byLogo;
                    }
                    else
                    {
                        this.Logo = null;
                    }

                    this.LockInactiveAccounts = GetXmlValueBool(abstracts, X_LOCKINACTIVEACCOUNTS);
                    this.DaysOfInactivity = GetXmlValueInt(abstracts, X_DAYSOFINACTIVITY);

                    // add configuration
                    System.Xml.Linq.XElement configNode =  abstracts.Element(X_CONFIGURATION);
                    // abstracts.Element returns null when there is no configuration element, which
                    // GetConfiguration treats as an empty dictionary.
                    this.GetConfiguration(configNode);
                }
                else
                {
                    // Any other command id leaves the payload fields untouched and sets a Fail
                    // status through the three-argument Init overload.
                    this.Init(ApplicationEndpoint.Unknown, 
                              ApplicationEndpoint.Unknown, 
                              CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any exception while decoding ends here, for example bad Base64 or a duplicate or
                // missing configuration key. Fields assigned before the exception keep their
                // decoded values.
                this.Init(ApplicationEndpoint.Unknown,
                          ApplicationEndpoint.Unknown,
                          CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
