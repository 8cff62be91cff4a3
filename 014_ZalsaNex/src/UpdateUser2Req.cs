/*
 * Holds email, phone, postal address, SIP address and avatar data for the UpdateUser2ReqCmd
 * request and converts them to and from JSON text and XML bytes through BaseMessage helpers. The
 * constructor leaves every string empty, and Init overwrites them all and resets the status to
 * NoStatus. The sender then calls GetJSON, GetXml or GetTransportByteStream, while a receiver
 * refills the same fields through InitFromJSON or InitfromXmlInternal. In JSON, each text field is
 * percent-encoded on the way out and decoded on the way in, whereas avatarFileData passes through
 * as-is in both directions.
 */
namespace ZalsaNex
{
    using System;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    [Serializable]
    public class UpdateUser2Req : BaseMessage<UpdateUser2Req>
    {
        /// <summary>
        /// Each text field is written under its own name in JSON and under the matching X_ constant
        /// in XML.
        /// </summary>
        public string Email;
        public string Phone;
        public string Street1;
        public string Street2;
        public string Country;
        public string City;
        public string Stateprov;
        public string Zip;
        /// <summary>
        /// Unlike the other fields, this one is neither escaped nor unescaped in JSON, and GetJSON
        /// leaves it out when it is null.
        /// </summary>
        public string avatarFileData;
        public string SIPAddress;

        //Constructor
        public UpdateUser2Req()
        {
            this.CommandId = DraneRenRemoteCmd.UpdateUser2ReqCmd;
            this.SourceEndpoint     = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;

            // Empty strings instead of null give a freshly constructed request a value for every
            // element GetXml writes.
            this.Email          = "";
            this.Phone          = "";
            this.Street1        = "";
            this.Street2        = "";
            this.Country        = "";
            this.City           = "";
            this.Stateprov      = "";
            this.Zip            = "";
            this.avatarFileData = "";
            this.SIPAddress = "";
        }

        /// <summary>
        /// Every argument is copied as given, null included; GetJSON later turns null text fields
        /// into empty strings, except avatarFileData, which it then omits.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint,
            ApplicationEndpoint destinationEndpoint,

            string email,
            string phone,
            string street1,
            string street2,
            string country,
            string city,
            string stateprov,
            string zip,
            string aFileData,
            string sipAdd)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;

            this.Email = email;
            this.Phone = phone;
            this.Street1 = street1;
            this.Street2 = street2;
            this.Country = country;
            this.City = city;
            this.Stateprov = stateprov;
            this.Zip = zip;
            this.avatarFileData = aFileData;
            SIPAddress = sipAdd;

            // A request carries no outcome yet, so the status is reset to NoStatus even if an
            // earlier one was set.
            this.StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        //Overriden functions from common base class
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // Uri.EscapeDataString percent-encodes quotes, backslashes and spaces, which keeps the
            // hand-built text valid JSON; a City of "New York" is written as "New%20York". The ??
            // guards are needed because EscapeDataString throws on null.
            string js = "{" +
                "\"Email\":\"" + Uri.EscapeDataString(Email ?? "")  + "\"," +
                "\"Phone\":\"" + Uri.EscapeDataString(Phone ?? "")  + "\"," +
                "\"Street1\":\"" + Uri.EscapeDataString(Street1 ?? "")  + "\"," +
                "\"Street2\":\"" + Uri.EscapeDataString(Street2 ?? "")  + "\"," +
                "\"Country\":\"" + Uri.EscapeDataString( Country ?? "")  + "\"," +
                "\"City\":\"" + Uri.EscapeDataString( City ?? "")  + "\"," +
                "\"Stateprov\":\"" + Uri.EscapeDataString(Stateprov ?? "")  + "\"," +
                "\"Zip\":\"" + Uri.EscapeDataString(Zip ?? "") + "\"," +
                "\"SIPAddress\":\"" + Uri.EscapeDataString(SIPAddress ?? "") + "\"";
            // A null avatar drops the key entirely, and an empty one still emits an empty value.
            // The data is inserted raw, so it must not contain a quote or backslash for the result
            // to stay valid JSON.
            if (avatarFileData != null)
            {
                js = js + ",\"avatarFileData\":\"" + avatarFileData + "\"";
            }
            js = js + "}";
            return js;
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            // Base fields are read first and the base result is ignored.
            base.InitFromJSON((object)json_o);
            bool retVal = false;
            try
            {
                // Each field reverses the percent-encoding GetJSON applied, with null mapped to
                // empty. Fields are assigned in order, so an exception part-way through leaves the
                // earlier ones already updated when false is returned.
                this.Email          = Uri.UnescapeDataString((string)json_o.Email ?? "");
                this.Phone          = Uri.UnescapeDataString((string)json_o.Phone ?? "");
                this.Street1        = Uri.UnescapeDataString((string)json_o.Street1 ?? "");
                this.Street2        = Uri.UnescapeDataString((string)json_o.Street2 ?? "");
                this.Country        = Uri.UnescapeDataString((string)json_o.Country ?? "");
                this.City           = Uri.UnescapeDataString((string)json_o.City ?? "");
                this.Stateprov      = Uri.UnescapeDataString((string)json_o.Stateprov ?? "");
                this.Zip            = Uri.UnescapeDataString((string)json_o.Zip ?? "");
                this.SIPAddress = Uri.UnescapeDataString((string)json_o.SIPAddress ?? "");
                // Read without unescaping to mirror GetJSON; a null value stays null here, and
                // GetJSON would then omit it.
                this.avatarFileData = (string)json_o.avatarFileData ;
                retVal = true;
            }
            catch (Exception)
            {
            }

            return retVal;
        }
        public override byte[] GetXml()
        {
            // Returns null instead of throwing when any step fails.
            byte[] xmlByteArray = null;
            XmlDocument xmlDocument = null;
            XmlNode xmlParentNode = null;
            try
            {
                //First call this base class function to do the initialization
                CreateInitialXml(ref xmlDocument, ref xmlParentNode);

                //Now insert all "this" class member, one by one
                AddXmlElementLevel2(ref xmlDocument, ref xmlParentNode, X_COMMAND_ID, this.CommandId2Str());
                // After the command id and the status come the contact fields, then the SIP
                // address, and the avatar data last.
                AddXmlElementLevel2(ref xmlDocument, ref xmlParentNode, X_STATUS, this.StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDocument, ref xmlParentNode, X_EMAIL, this.Email);
                AddXmlElementLevel2(ref xmlDocument, ref xmlParentNode, X_PHONE, this.Phone);
                AddXmlElementLevel2(ref xmlDocument, ref xmlParentNode, X_STREET1, this.Street1);
                AddXmlElementLevel2(ref xmlDocument, ref xmlParentNode, X_STREET2, this.Street2);
                AddXmlElementLevel2(ref xmlDocument, ref xmlParentNode, X_COUNTRY, this.Country);
                AddXmlElementLevel2(ref xmlDocument, ref xmlParentNode, X_CITY, this.City);
                AddXmlElementLevel2(ref xmlDocument, ref xmlParentNode, X_STATEPROV, this.Stateprov);
                AddXmlElementLevel2(ref xmlDocument, ref xmlParentNode, X_ZIP, this.Zip);
                AddXmlElementLevel2(ref xmlDocument, ref xmlParentNode, X_SIPADDRESS, this.SIPAddress);
                AddXmlElementLevel2(ref xmlDocument, ref xmlParentNode, X_AVATARFILEDATA, this.avatarFileData);

                xmlByteArray = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                xmlByteArray = null;
            }

            return xmlByteArray;
        }


        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
		{
            try
            {
                this.CommandId = cmd; //Set up before the core base function is called

                //First figure out the test result
                if (this.CommandId == DraneRenRemoteCmd.UpdateUser2ReqCmd)
                {
                    // The status is cast straight from the integer element.
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (DraneRenRemoteCmdResult)status;
                    this.Email = GetXmlValueString(abstracts, X_EMAIL);
                    this.Phone = GetXmlValueString(abstracts, X_PHONE);
                    this.Street1 = GetXmlValueString(abstracts, X_STREET1);
                    this.Street2 = GetXmlValueString(abstracts, X_STREET2);
                    this.Country = GetXmlValueString(abstracts, X_COUNTRY);
                    this.City = GetXmlValueString(abstracts, X_CITY);
                    this.Stateprov = GetXmlValueString(abstracts, X_STATEPROV);
                    this.Zip = GetXmlValueString(abstracts, X_ZIP);
                    this.SIPAddress = GetXmlValueString(abstracts, X_SIPADDRESS);
                    // Unlike the JSON path, XML reads the avatar data through the same string
                    // helper as every other field.
                    this.avatarFileData = GetXmlValueString(abstracts, X_AVATARFILEDATA);
                }
                else
                {
                    // A different command id stays in CommandId, and the three-argument Init is
                    // called with Unknown endpoints and a Fail result.
                    Init(ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any read error lands in the same fallback, so a bad element does not escape to
                // the caller as an exception.
                Init(ApplicationEndpoint.Unknown,
                    ApplicationEndpoint.Unknown,
                    DraneRenRemoteCmdResult.Fail);
            }
		}
    }
}
