/*
 * Carries a request to add a group between application endpoints, with an installation key, a
 * name, a description and an address. Callers build it with the constructor and Init, then send it
 * as a byte stream, as JSON or as XML. The receiving side fills it back in through InitFromJSON or
 * InitfromXmlInternal. JSON string values are percent-encoded on the way out and decoded on the
 * way in. XML carries them as element text after the command id and status.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class AddGroupReq : BaseMessage<AddGroupReq>
    {
        /// <summary>
        /// The constructor sets this to -1 until Init or a decoder supplies a value.
        /// </summary>
        public decimal InstPk;
        public string GroupName;
        public string Description;
        public string Street1;
        public string Street2;
        public string Country;
        public string City;
        public string StateProv;
        public string Zip;

        public AddGroupReq() : base()
        {
            this.CommandId = CapSureRemoteCmd.AddGroupReqCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;

            // String fields start as empty strings rather than null, so GetJSON's
            // Uri.EscapeDataString calls, which throw on null, also work on a message that was
            // never initialised.
            this.InstPk = -1;
            this.Description = "";
            this.GroupName = "";
            this.Street1 = "";
            this.Street2 = "";
            this.Country = "";
            this.City = "";
            this.StateProv = "";
            this.Zip = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, decimal instpk, string groupName, string desciption, string street1, string street2, string country, string city, string stateprov, string zip)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.InstPk = instpk;
            this.GroupName = groupName;
            this.Description = desciption;
            this.Street1 = street1;
            this.Street2 = street2;
            this.Country = country;
            this.City = city;
            this.StateProv = stateprov;
            this.Zip = zip;
            // Init always resets the status to NoStatus, so a reused request drops any earlier
            // result.
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // Each string is percent-encoded so that quotes and backslashes cannot break the JSON.
            // For example, "Main St" becomes "Main%20St" and a double quote becomes %22. InstPk is
            // written unquoted as a number. A null string set through Init makes this throw.
            return "{" +
                "\"InstPk\":" + this.InstPk +
                ",\"GroupName\":\"" + Uri.EscapeDataString(this.GroupName) + "\"" +
                ",\"Description\":\"" + Uri.EscapeDataString(this.Description) + "\"" +
                ",\"Street1\":\"" + Uri.EscapeDataString(this.Street1) + "\"" +
                ",\"Street2\":\"" + Uri.EscapeDataString(this.Street2) + "\"" +
                ",\"Country\":\"" + Uri.EscapeDataString(this.Country) + "\"" +
                ",\"City\":\"" + Uri.EscapeDataString(this.City) + "\"" +
                ",\"StateProv\":\"" + Uri.EscapeDataString(this.StateProv) + "\"" +
                ",\"Zip\":\"" + Uri.EscapeDataString(this.Zip) + "\"" +
            "}";
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool retVal = false;
            try
            {
                // Fields are looked up by name at run time. A missing or wrongly typed member
                // throws, which is caught and returns false, but fields assigned before the
                // failing one keep their new values.
                dynamic json = json_o;
                this.InstPk = (decimal)json.InstPk;
                // UnescapeDataString reverses GetJSON's encoding, turning "Main%20St" back into
                // "Main St".
                this.GroupName = Uri.UnescapeDataString((string)json.GroupName);
                this.Description = Uri.UnescapeDataString((string)json.Description);
                this.Street1 = Uri.UnescapeDataString((string)json.Street1);
                this.Street2 = Uri.UnescapeDataString((string)json.Street2);
                this.Country = Uri.UnescapeDataString((string)json.Country);
                this.City = Uri.UnescapeDataString((string)json.City);
                this.StateProv = Uri.UnescapeDataString((string)json.StateProv);
                this.Zip = Uri.UnescapeDataString((string)json.Zip);
                retVal = true;
            }
            catch (Exception)
            { }
            return retVal;
        }

        public override byte[] GetXml()
        {
            byte[] retVal = null;
            XmlDocument xmlDocument = null;
            XmlNode root = null;
            try
            {
                // Elements are appended in a fixed order, command id and status first. Any
                // exception discards the whole document and returns null.
                CreateInitialXml(ref xmlDocument, ref root);
                AddXmlElementLevel2(ref xmlDocument, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDocument, ref root, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDocument, ref root, X_INSTPK, InstPk);
                AddXmlElementLevel2(ref xmlDocument, ref root, X_GROUPNAME, GroupName);
                AddXmlElementLevel2(ref xmlDocument, ref root, X_DESC, Description);
                AddXmlElementLevel2(ref xmlDocument, ref root, X_STREET1, Street1);
                AddXmlElementLevel2(ref xmlDocument, ref root, X_STREET2, Street2);
                AddXmlElementLevel2(ref xmlDocument, ref root, X_COUNTRY, Country);
                AddXmlElementLevel2(ref xmlDocument, ref root, X_CITY, City);
                AddXmlElementLevel2(ref xmlDocument, ref root, X_STATEPROV, StateProv);
                AddXmlElementLevel2(ref xmlDocument, ref root, X_ZIP, Zip);
                retVal = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                retVal = null;
            }
            return retVal;
        }

        override protected void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                // Payload fields are read only when the command matches this request's id. Any
                // other id, or a failure while reading, passes Unknown endpoints and Fail to a
                // three-argument Init instead.
                if (this.CommandId == CapSureRemoteCmd.AddGroupReqCmd)
                {
                    int val_a = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)val_a;
                    this.InstPk = GetXmlValueDecimal(abstracts, X_INSTPK);
                    this.GroupName = GetXmlValueString(abstracts, X_GROUPNAME);
                    this.Description = GetXmlValueString(abstracts, X_DESC);
                    this.Street1 = GetXmlValueString(abstracts, X_STREET1);
                    this.Street2 = GetXmlValueString(abstracts, X_STREET2);
                    this.Country = GetXmlValueString(abstracts, X_COUNTRY);
                    this.City = GetXmlValueString(abstracts, X_CITY);
                    this.StateProv = GetXmlValueString(abstracts, X_STATEPROV);
                    this.Zip = GetXmlValueString(abstracts, X_ZIP);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }

        }
    }
}
