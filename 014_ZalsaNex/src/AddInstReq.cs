/*
 * Defines a request message carrying full and short names, an identifier, a naming convention,
 * optional logo bytes, and postal and contact fields, and converts it to and from three wire
 * forms. The constructor and Init fill the fields. GetJSON pairs with InitFromJSON, using
 * percent-escaped strings and a base64 logo. GetXml pairs with InitfromXmlInternal through the
 * base class's XML helpers, and GetTransportByteStream hands the whole object to the base class's
 * byte-stream helper. The readers report failure instead of throwing: InitFromJSON returns false,
 * and InitfromXmlInternal falls back to a Fail status.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace ZalsaNex
{
    [Serializable]
    public class AddInstReq : BaseMessage<AddInstReq>
	{
        #region Interface

        /// <summary>
        /// Every string field starts as an empty string; none may be null when GetJSON runs,
        /// because Uri.EscapeDataString throws on null.
        /// </summary>
        public string FullName;
        public string ShortName;
        public string Identifier;
        public string NamingConvention;
        /// <summary>
        /// Logo bytes travel as base64 text in both JSON and XML. Null is allowed, and GetJSON and
        /// GetXml then write an empty string in its place.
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

        /// <summary>
        /// Sets the command id that InitfromXmlInternal checks for, and fills every string with an
        /// empty string so a freshly built message can be turned into JSON without null errors.
        /// </summary>
        public AddInstReq() : base()
        {
            CommandId = DraneRenRemoteCmd.AddInstReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            FullName = "";
            ShortName = "";
            Identifier = "";
            NamingConvention = "";
            Logo = null;

            Street1 = "";
            Street2 = "";
            Country = "";
            City = "";
            StateProv = "";
            Zip = "";
            PhoneNumber = "";
            Website = "";
        }

        /// <summary>
        /// Overwrites all payload fields and both endpoints and clears the status to NoStatus,
        /// while CommandId keeps the value the constructor set. Arguments are stored as given, so
        /// passing a null string makes a later GetJSON call throw.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint,
                        ApplicationEndpoint destinationEndpoint,
                        string fullname,
                        string shortname,
                        string identifier,
                        string namingconvention,
                        byte[] logo,
                        string street1,
                        string street2,
                        string country,
                        string city,
                        string stateprov,
                        string zip,
                        string phone,
                        string website)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            FullName = fullname;
            ShortName = shortname;
            Identifier = identifier;
            NamingConvention = namingconvention;
            Logo = logo;

            Street1 = street1;
            Street2 = street2;
            Country = country;
            City = city;
            StateProv = stateprov;
            Zip = zip;
            PhoneNumber = phone;
            Website = website;
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        /// <summary>
        /// Serializing the whole object is left to the base class helper; this class only supplies
        /// itself.
        /// </summary>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Builds the JSON by string concatenation. Each string is percent-escaped first, so
        /// quotes, backslashes and other reserved characters cannot end a JSON string early: a Zip
        /// of "A B" is written as "A%20B". The base64 logo needs no escaping, because all of its
        /// characters are safe inside a JSON string.
        /// </summary>
        public string GetJSON()
        {
            string logostr = "";
            if (Logo != null)
                logostr = Convert.ToBase64String(Logo);
            return "{\"FullName\":\"" + Uri.EscapeDataString(FullName) +
                            "\",\"ShortName\":\"" + Uri.EscapeDataString(ShortName) +
                            "\",\"Identifier\":\"" + Uri.EscapeDataString(Identifier) +
                            "\",\"NamingConvention\":\"" + Uri.EscapeDataString(NamingConvention) +
                            "\",\"Logo\":\"" + logostr +
                            "\",\"Street1\":\"" + Uri.EscapeDataString(Street1) +
                            "\",\"Street2\":\"" + Uri.EscapeDataString(Street2) +
                            "\",\"Country\":\"" + Uri.EscapeDataString(Country) +
                            "\",\"City\":\"" + Uri.EscapeDataString(City) +
                            "\",\"StateProv\":\"" + Uri.EscapeDataString(StateProv) +
                            "\",\"Zip\":\"" + Uri.EscapeDataString(Zip) +
                            "\",\"PhoneNumber\":\"" + Uri.EscapeDataString(PhoneNumber) +
                            "\",\"Website\":\"" + Uri.EscapeDataString(Website) + "\"}";
        }

        /// <summary>
        /// Reads back what GetJSON writes and undoes the percent-escaping. A missing member, a
        /// non-string value or bad base64 throws inside the try, and the method returns false.
        /// Fields assigned before the failing one keep their new values.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            // The base class reads its part of the JSON first. Its result is discarded, so only
            // the fields below decide the return value.
            base.InitFromJSON((object)json_o);
            bool bGood = false;
            try
            {
                FullName = Uri.UnescapeDataString((string)json_o.FullName);
                ShortName = Uri.UnescapeDataString((string)json_o.ShortName);
                Identifier = Uri.UnescapeDataString((string)json_o.Identifier);
                NamingConvention = Uri.UnescapeDataString((string)json_o.NamingConvention);
                // An empty Logo string decodes to an empty array, not to null, unlike the XML
                // reader.
                Logo = Convert.FromBase64String((string)(json_o.Logo));
                Street1 = Uri.UnescapeDataString((string)json_o.Street1);
                Street2 = Uri.UnescapeDataString((string)json_o.Street2);
                Country = Uri.UnescapeDataString((string)json_o.Country);
                City = Uri.UnescapeDataString((string)json_o.City);
                StateProv = Uri.UnescapeDataString((string)json_o.StateProv);
                Zip = Uri.UnescapeDataString((string)json_o.Zip);
                PhoneNumber = Uri.UnescapeDataString((string)json_o.PhoneNumber);
                Website = Uri.UnescapeDataString((string)json_o.Website);
                bGood = true;
            }
            catch (Exception)
            {
            }
            return bGood;
        }

        /// <summary>
        /// Writes the command and status first, then the text fields, then the logo under X_BYTES.
        /// InitfromXmlInternal looks up each value by the same constant. Any failure while building
        /// returns null instead of a byte array.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] retBytes = null;
            XmlDocument xmlDoc = null;
            XmlNode rootNode = null;
            try
            {
                CreateInitialXml(ref xmlDoc, ref rootNode);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_FULLNAME, FullName);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_SHORTNAME, ShortName);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_IDENTIFIER, Identifier);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_NAMINGCON, NamingConvention);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_STREET1, Street1);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_STREET2, Street2);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_COUNTRY, Country);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_CITY, City);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_STATEPROV, StateProv);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_ZIP, Zip);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_PHONE, PhoneNumber);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_WEBSITE, Website);
                string cvtStr = "";
                // Convert.ToBase64String throws on a null Logo. Catching the error here leaves
                // cvtStr empty, so a message without a logo still produces XML.
                try
                {
                    cvtStr = Convert.ToBase64String(Logo);
                }
                catch
                {
                }
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_BYTES, cvtStr);

                retBytes = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                retBytes = null;
            }
            return retBytes;
        }

        /// <summary>
        /// Fills the fields only when cmd matches this message's command id. Otherwise, or on any
        /// exception such as bad base64, it calls the three-argument Init with Unknown endpoints
        /// and a Fail status.
        /// </summary>
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == DraneRenRemoteCmd.AddInstReqCmd)
                {
                    // The status is cast straight from the stored integer, so the integer values
                    // of DraneRenRemoteCmdResult must stay the same on both ends.
                    int statusRes = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)statusRes;
                    FullName = GetXmlValueString(abstracts, X_FULLNAME);
                    ShortName = GetXmlValueString(abstracts, X_SHORTNAME);
                    Identifier = GetXmlValueString(abstracts, X_IDENTIFIER);
                    NamingConvention = GetXmlValueString(abstracts, X_NAMINGCON);

                    Street1 = GetXmlValueString(abstracts, X_STREET1);
                    Street2 = GetXmlValueString(abstracts, X_STREET2);
                    Country = GetXmlValueString(abstracts, X_COUNTRY);
                    City = GetXmlValueString(abstracts, X_CITY);
                    StateProv = GetXmlValueString(abstracts, X_STATEPROV);
                    Zip = GetXmlValueString(abstracts, X_ZIP);
                    PhoneNumber = GetXmlValueString(abstracts, X_PHONE);
                    Website = GetXmlValueString(abstracts, X_WEBSITE);

                    string cvtstr = GetXmlValueString(abstracts, X_BYTES);
                    // An empty element maps back to a null Logo, so a null logo written by GetXml
                    // comes back as null.
                    if (!string.IsNullOrEmpty(cvtstr))
                    {
                        byte[] bcvt = Convert.FromBase64String(cvtstr);
                        Logo = bcvt;
                    }
                    else
                    {
                        Logo = null;
                    }
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        DraneRenRemoteCmdResult.Fail);
            }
        }
        #endregion
    }
}
