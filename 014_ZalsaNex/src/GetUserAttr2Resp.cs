/*
 * Carries one user's stored contact, address, SIP and avatar details as a response message, and
 * converts it to and from a byte stream, a JSON string and an XML document. The constructor gives
 * each field a default value, and Init then fills the fields in when the response is built.
 * GetJSON and InitFromJSON mirror each other: text is percent-escaped on the way out and unescaped
 * on the way in. GetXml writes the same fields under element names that InitfromXmlInternal reads
 * back, but only when the command id matches this message type.
 */
namespace ZalsaNex
{
    using System;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// The class is marked Serializable because .NET binary serialization refuses types that lack
    /// this attribute.
    /// </summary>
    [Serializable]
    public class GetUserAttr2Resp : BaseMessage<GetUserAttr2Resp>
    {
        /// <summary>
        /// -1 is the constructor's default, so a value of -1 means no user key has been set.
        /// </summary>
        public decimal UserPk;
        public string Email;
        public string Phone;
        public string Street1;
        public string Street2;
        public string Country;
        public string City;
        public string Stateprov;
        public string Zip;
        public string SIPAddress;
        /// <summary>
        /// Starts at -1, like UserPk, until Init or one of the parsers supplies a real version.
        /// </summary>
        public int avatarVersion;
        public string avatarFileLink;

        public GetUserAttr2Resp()
        {
            // Fixing the command id here is what lets InitfromXmlInternal recognise XML that
            // belongs to this type.
            this.CommandId = DraneRenRemoteCmd.GetUserAttr2RespCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this.UserPk = -1;
            this.Email = "";
            this.Street1 = "";
            this.Street2 = "";
            this.Country = "";
            this.City = "";
            this.Stateprov = "";
            this.Zip = "";
            this.SIPAddress = "";
            this.avatarVersion = -1;
            this.avatarFileLink = "";
        }

        /// <summary>
        /// Copies every argument as given, with no null checks, so a null string passed in stays
        /// null until GetJSON substitutes an empty string for it.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
                            DraneRenRemoteCmdResult statusResultId,
                            decimal userpk,
                            string email, string phone, string street1, string street2, string country, string city,
                            string stateprov, string zip, string sipadd, int aVersion, string aFileLink)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = statusResultId;
            this.UserPk = userpk;
            this.Email = email;
            this.Phone = phone;
            this.Street1 = street1;
            this.Street2 = street2;
            this.Country = country;
            this.City = city;
            this.Stateprov = stateprov;
            this.Zip = zip;
            this.SIPAddress = sipadd;
            this.avatarVersion = aVersion;
            this.avatarFileLink = aFileLink;

    }

        /// <summary>
        /// Passes this whole instance to the base helper, so every public field goes into the
        /// bytes.
        /// </summary>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        
        /// <summary>
        /// Builds the JSON by hand. Every string is run through Uri.EscapeDataString, so quotes,
        /// backslashes and non-ASCII characters become %XX escapes and cannot break the string
        /// literals. For example, Email "a b@c" is written as "a%20b%40c". The numeric fields
        /// Result, UserPk and avatarVersion are written without quotes.
        /// </summary>
        public string GetJSON()
        {
            // The status enum is written as its integer value, which InitFromJSON casts back to
            // the enum.
            int stid = (int)this.StatusResultId;
            return "{\"Result\":" + stid +
                                ",\"UserPk\":" + this.UserPk +
                                ",\"Email\":\"" + Uri.EscapeDataString((string)(this.Email != null ? this.Email : "")) + "\"" +
                                ",\"Phone\":\"" + Uri.EscapeDataString((string)(this.Phone != null ? this.Phone : "")) + "\"" +
                                ",\"Street1\":\"" + Uri.EscapeDataString((string)(this.Street1 != null ? this.Street1 : "")) + "\"" +
                                ",\"Street2\":\"" + Uri.EscapeDataString((string)(this.Street2 != null ? this.Street2 : "")) + "\"" +
                                ",\"Country\":\"" + Uri.EscapeDataString((string)(this.Country != null ? this.Country : "")) + "\"" +
                                ",\"City\":\"" + Uri.EscapeDataString((string)(this.City != null ? this.City : "")) + "\"" +
                                ",\"Stateprov\":\"" + Uri.EscapeDataString((string)(this.Stateprov != null ? this.Stateprov : "")) + "\"" +
                                ",\"Zip\":\"" + Uri.EscapeDataString((string)(this.Zip != null ? this.Zip : "")) + "\"" +
                                ",\"SIPAddress\":\"" + Uri.EscapeDataString((string)(this.SIPAddress != null ? this.SIPAddress : "")) + "\"" +
                                ",\"avatarVersion\":" + this.avatarVersion +
                                ",\"avatarFileLink\":\"" + Uri.EscapeDataString((string)(this.avatarFileLink != null ? this.avatarFileLink : "")) + "\"" +
                                "}";
        }

        /// <summary>
        /// Returns false if any member is missing or fails to convert, because the dynamic binder
        /// throws and the catch swallows the exception. Fields assigned before the failing member
        /// keep their new values.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            // The base class reads its own members first, and then this method reads the response
            // fields.
            base.InitFromJSON((object)json_o);
            bool rc = false;
            try
            {
                this.StatusResultId = (DraneRenRemoteCmdResult)json_o.Result;
                this.UserPk = (decimal)json_o.UserPk;
                // A null member becomes an empty string before unescaping, which reverses the
                // escaping done by GetJSON.
                this.Email = Uri.UnescapeDataString((string)json_o.Email ?? "");
                this.Phone = Uri.UnescapeDataString((string)json_o.Phone ?? "");
                this.Street1 = Uri.UnescapeDataString((string)json_o.Street1 ?? "");
                this.Street2 = Uri.UnescapeDataString((string)json_o.Street2 ?? "");
                this.Country = Uri.UnescapeDataString((string)json_o.Country ?? "");
                this.City = Uri.UnescapeDataString((string)json_o.City ?? "");
                this.Stateprov = Uri.UnescapeDataString((string)json_o.Stateprov ?? "");
                this.Zip = Uri.UnescapeDataString((string)json_o.Zip ?? "");
                this.SIPAddress = Uri.UnescapeDataString((string)json_o.SIPAddress ?? "");
                this.avatarVersion = (int)json_o.avatarVersion;
                this.avatarFileLink = Uri.UnescapeDataString((string)json_o.avatarFileLink ?? "");

                rc = true;
            }
            catch (Exception)
            {

            }
            return rc;
        }

        /// <summary>
        /// Returns null instead of throwing if building the document or converting it to bytes
        /// fails.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] rc = null;

            XmlDocument xmlDocument = null;
            XmlNode mainNode = null;

            try
            {
                CreateInitialXml(ref xmlDocument, ref mainNode);
                // The command id and status go first, as strings from the base helpers. The user
                // fields follow in the same order that InitfromXmlInternal reads them.
                AddXmlElementLevel2(ref xmlDocument, ref mainNode, X_COMMAND_ID, this.CommandId2Str());
                AddXmlElementLevel2(ref xmlDocument, ref mainNode, X_STATUS, this.StatusResultId2Str());

                AddXmlElementLevel2(ref xmlDocument, ref mainNode, X_USERPK, this.UserPk);
                AddXmlElementLevel2(ref xmlDocument, ref mainNode, X_EMAIL, this.Email);
                AddXmlElementLevel2(ref xmlDocument, ref mainNode, X_PHONE, this.Phone);
                AddXmlElementLevel2(ref xmlDocument, ref mainNode, X_STREET1, this.Street1);
                AddXmlElementLevel2(ref xmlDocument, ref mainNode, X_STREET2, this.Street2);
                AddXmlElementLevel2(ref xmlDocument, ref mainNode, X_COUNTRY, this.Country);
                AddXmlElementLevel2(ref xmlDocument, ref mainNode, X_CITY, this.City);
                AddXmlElementLevel2(ref xmlDocument, ref mainNode, X_STATEPROV, this.Stateprov);
                AddXmlElementLevel2(ref xmlDocument, ref mainNode, X_ZIP, this.Zip);
                AddXmlElementLevel2(ref xmlDocument, ref mainNode, X_SIPADDRESS, this.SIPAddress);
                AddXmlElementLevel2(ref xmlDocument, ref mainNode, X_AVATARVERSION, this.avatarVersion);
                AddXmlElementLevel2(ref xmlDocument, ref mainNode, X_AVATARFILELINK, this.avatarFileLink);

                rc = XmlDocument2ByteArray(xmlDocument);

            }
            catch
            {
                rc = null;
            }


            return rc;
        }

        /// <summary>
        /// Adopts the command id it is given, whatever it is, and reads the fields only when that
        /// id is this message type.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                if (this.CommandId == DraneRenRemoteCmd.GetUserAttr2RespCmd)
                {
                    // The status is read back as an integer and then cast to the result enum.
                    int resv = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (DraneRenRemoteCmdResult)resv;
                    this.UserPk = GetXmlValueDecimal(abstracts, X_USERPK);
                    this.Email = GetXmlValueString(abstracts, X_EMAIL);
                    this.Phone = GetXmlValueString(abstracts, X_PHONE);
                    this.Street1 = GetXmlValueString(abstracts, X_STREET1);
                    this.Street2 = GetXmlValueString(abstracts, X_STREET2);
                    this.Country = GetXmlValueString(abstracts, X_COUNTRY);
                    this.City = GetXmlValueString(abstracts, X_CITY);
                    this.Stateprov = GetXmlValueString(abstracts, X_STATEPROV);
                    this.Zip = GetXmlValueString(abstracts, X_ZIP);
                    this.SIPAddress = GetXmlValueString(abstracts, X_SIPADDRESS);
                    this.avatarVersion = GetXmlValueInt(abstracts, X_AVATARVERSION);
                    this.avatarFileLink = GetXmlValueString(abstracts, X_AVATARFILELINK);

                }
                else
                {
                    // An XML document for some other command passes Unknown endpoints and a Fail
                    // result to the three-argument Init, instead of parsing the fields.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any exception while reading gets the same Fail handling. Fields already assigned
                // before the exception keep their values.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
