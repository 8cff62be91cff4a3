/*
 * A serializable request message that carries one institution's key, names, identifier, naming
 * convention, logo bytes and address and contact details between application endpoints. The
 * constructor fixes the command id and gives every field a default, and Init overwrites them all
 * in one call. The message has three encodings. The base helper produces the binary transport
 * stream. GetJSON and InitFromJSON handle hand-built JSON with percent-escaped text. GetXml and
 * InitfromXmlInternal handle XML with plain text. Both JSON and XML carry the logo as base64.
 * Parse errors are swallowed: JSON reports false, and XML falls back to a Fail status.
 */
namespace ZalsaNex
{
    [System.Serializable]
    public class UpdateInstReq: BaseMessage<UpdateInstReq>
    {
        public decimal InstPk;
        public string FullName, ShortName, Identifier, NamingConvention;
        /// <summary>
        /// May be null. Both writers then emit an empty string, but only the XML reader turns that
        /// back into null.
        /// </summary>
        public byte[] Logo;
        public string Street1, Street2, Country, City, Stateprov, Zip, PhoneNumber, Website;

        /// <summary>
        /// Strings start as empty rather than null because GetJSON passes each one to
        /// Uri.EscapeDataString, which throws on null.
        /// </summary>
        public UpdateInstReq()
        {
            CommandId = CapSureRemoteCmd.UpdateInstReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            InstPk = -1;
            FullName = ShortName = Identifier = NamingConvention = "";
            Logo = null;
            Street1 = Street2 = Country = City = Stateprov = Zip = PhoneNumber = Website = "";
        }

        /// <summary>
        /// CommandId is not touched here, so it keeps the constructor's value. The status is reset
        /// to NoStatus. Arguments are stored as given, so a null string would later make GetJSON
        /// throw.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            decimal instPk, string fullName, string shortName, string identifier, string namingConvention, byte[] logo,
            string street1, string street2, string country, string city, string stateprov, string zip, string phonenumber, string website)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;

            InstPk = instPk;
            FullName = fullName;
            ShortName = shortName;
            Identifier = identifier;
            NamingConvention = namingConvention;
            Logo = logo;
            Street1 = street1;
            Street2 = street2;
            Country = country;
            City = city;
            Stateprov = stateprov;
            Zip = zip;
            PhoneNumber = phonenumber;
            Website = website;
        }

        /// <summary>
        /// Passes this instance to the base class helper that produces the binary transport form.
        /// </summary>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// The text is built by concatenation. Each text field is percent-encoded so that quotes
        /// and backslashes cannot break the JSON; for example "A&amp;B" becomes "A%26B". The base64
        /// logo needs no escaping. InstPk is written unquoted as a number.
        /// </summary>
        public string GetJSON()
        {
            string jsonLogo = "";
            // A null logo becomes an empty string instead of calling ToBase64String on null.
            if (Logo != null) jsonLogo = System.Convert.ToBase64String(Logo);

            return "{" +
                "\"InstPk\":" + InstPk + "," +
                "\"FullName\":\"" + System.Uri.EscapeDataString(FullName) + "\"," +
                "\"ShortName\":\"" + System.Uri.EscapeDataString(ShortName) + "\"," +
                "\"Identifier\":\"" + System.Uri.EscapeDataString(Identifier) + "\"," +
                "\"NamingConvention\":\"" + System.Uri.EscapeDataString(NamingConvention) + "\"," +
                "\"Logo\":\"" + jsonLogo + "\"," +
                "\"Street1\":\"" + System.Uri.EscapeDataString(Street1) + "\"," +
                "\"Street2\":\"" + System.Uri.EscapeDataString(Street2) + "\"," +
                "\"Country\":\"" + System.Uri.EscapeDataString(Country) + "\"," +
                "\"City\":\"" + System.Uri.EscapeDataString(City) + "\"," +
                "\"StateProv\":\"" + System.Uri.EscapeDataString(Stateprov) + "\"," +
                "\"Zip\":\"" + System.Uri.EscapeDataString(Zip) + "\"," +
                "\"PhoneNumber\":\"" + System.Uri.EscapeDataString(PhoneNumber) + "\"," +
                "\"Website\":\"" + System.Uri.EscapeDataString(Website) + "\"" +
                "}";
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            // The base class reads its shared part of the object first; the cast to object binds
            // that call statically.
            base.InitFromJSON((object)json_o);

            bool res = false;

            // Any missing member or failed cast jumps to the catch. Fields assigned before the
            // failure keep their new values, the rest keep their old ones, and the method returns
            // false.
            try
            {
                InstPk = (decimal)json_o.InstPk;
                FullName = System.Uri.UnescapeDataString((string)(json_o.FullName));
                ShortName = System.Uri.UnescapeDataString((string)(json_o.ShortName));
                Identifier = System.Uri.UnescapeDataString((string)(json_o.Identifier));
                NamingConvention = System.Uri.UnescapeDataString((string)json_o.NamingConvention);

                // Convert.FromBase64String("") returns a zero-length array, so a logo sent as null
                // comes back empty, not null.
                Logo = System.Convert.FromBase64String((string)json_o.Logo);

                Street1 = System.Uri.UnescapeDataString((string)json_o.Street1);
                Street2 = System.Uri.UnescapeDataString((string)json_o.Street2);
                Country = System.Uri.UnescapeDataString((string)json_o.Country);
                City = System.Uri.UnescapeDataString((string)json_o.City);
                // The key is "StateProv", matching the spelling GetJSON writes rather than the
                // field name.
                Stateprov = System.Uri.UnescapeDataString((string)json_o.StateProv);
                Zip = System.Uri.UnescapeDataString((string)json_o.Zip);
                PhoneNumber = System.Uri.UnescapeDataString((string)json_o.PhoneNumber);
                Website = System.Uri.UnescapeDataString((string)json_o.Website);

                res = true;
            }
            catch (System.Exception)
            {

            }

            return res;
        }

        /// <summary>
        /// Text values go in unescaped, because XmlDocument escapes element text itself. Any
        /// failure while building the document makes the method return null.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] result = null;
            System.Xml.XmlDocument doc = null;
            System.Xml.XmlNode mainNode = null;

            try
            {
                CreateInitialXml(ref doc, ref mainNode);

                // Command and status are written before the payload fields.
                AddXmlElementLevel2(ref doc, ref mainNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref mainNode, X_STATUS, StatusResultId2Str());
                
                AddXmlElementLevel2(ref doc, ref mainNode, X_PK, InstPk);
                AddXmlElementLevel2(ref doc, ref mainNode, X_FULLNAME, FullName);
                AddXmlElementLevel2(ref doc, ref mainNode, X_SHORTNAME, ShortName);
                AddXmlElementLevel2(ref doc, ref mainNode, X_IDENTIFIER, Identifier);
                AddXmlElementLevel2(ref doc, ref mainNode, X_NAMINGCON, NamingConvention);

                AddXmlElementLevel2(ref doc, ref mainNode, X_STREET1, Street1);
                AddXmlElementLevel2(ref doc, ref mainNode, X_STREET2, Street2);
                AddXmlElementLevel2(ref doc, ref mainNode, X_COUNTRY, Country);
                AddXmlElementLevel2(ref doc, ref mainNode, X_CITY, City);
                AddXmlElementLevel2(ref doc, ref mainNode, X_STATEPROV, Stateprov);
                AddXmlElementLevel2(ref doc, ref mainNode, X_ZIP, Zip);
                AddXmlElementLevel2(ref doc, ref mainNode, X_PHONE, PhoneNumber);
                AddXmlElementLevel2(ref doc, ref mainNode, X_WEBSITE, Website);

                string logoB64 = "";
                // ToBase64String throws on a null array; catching that leaves an empty element for
                // a missing logo.
                try { logoB64 = System.Convert.ToBase64String(Logo); } // base64 encode
                catch { }
                AddXmlElementLevel2(ref doc, ref mainNode, X_BYTES, logoB64);

                result = XmlDocument2ByteArray(doc);
            }
            catch
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Payload fields are read only when the command matches this message type. Any other
        /// command is reset through the three-argument Init with a Fail status.
        /// </summary>
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.UpdateInstReqCmd)
                {
                    // The status is read as an integer and cast directly to the enum, with no
                    // range check here.
                    int r = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)r;

                    InstPk = GetXmlValueDecimal(abstracts, X_PK);
                    FullName = GetXmlValueString(abstracts, X_FULLNAME);
                    ShortName = GetXmlValueString(abstracts, X_SHORTNAME);
                    Identifier = GetXmlValueString(abstracts, X_IDENTIFIER);
                    NamingConvention = GetXmlValueString(abstracts, X_NAMINGCON);

                    Street1 = GetXmlValueString(abstracts, X_STREET1);
                    Street2 = GetXmlValueString(abstracts, X_STREET2);
                    Country = GetXmlValueString(abstracts, X_COUNTRY);
                    City = GetXmlValueString(abstracts, X_CITY);
                    Stateprov = GetXmlValueString(abstracts, X_STATEPROV);
                    Zip = GetXmlValueString(abstracts, X_ZIP);
                    PhoneNumber = GetXmlValueString(abstracts, X_PHONE);
                    Website = GetXmlValueString(abstracts, X_WEBSITE);

                    string s = GetXmlValueString(abstracts, X_BYTES);
                    // An empty or missing logo element maps back to null, which mirrors how GetXml
                    // writes a null logo.
                    if (!string.IsNullOrEmpty(s))
                    {
                        byte[] array = System.Convert.FromBase64String(s);
                        Logo = array;
                    }
                    else Logo = null;
                }
                else Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
            catch
            {
                // Any exception, such as malformed base64 in the logo element, ends with the same
                // Fail initialisation as an unexpected command.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
            return;
        }
    }
}
