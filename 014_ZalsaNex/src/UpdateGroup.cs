/*
 * Defines the request and response messages for updating a group record, each of which can travel
 * as a binary stream, as JSON text or as XML. The request carries an institution key, a group key
 * and a set of name, description and address strings, while the response carries only a result
 * status. To build its XML, each class first creates the root node, then adds the command-id and
 * status header, then its own fields. When reading XML, a class fills itself only if the supplied
 * command matches its own type, and otherwise marks itself as failed. JSON string values are
 * percent-escaped on write and unescaped on read, so the two directions pair up.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class UpdateGroupReq : BaseMessage<UpdateGroupReq>
    {
        /// <summary>
        /// InstPk and GroupPk start at -1 in the constructor until Init or one of the parsers sets
        /// them.
        /// </summary>
        public decimal InstPk;
        public decimal GroupPk;
        public string GroupName;
        public string Description;
        public string Street1;
        public string Street2;
        public string Country;
        public string City;
        public string Stateprov;
        public string Zip;  

        /// <summary>
        /// Every string starts as "" rather than null because GetJSON passes each one through
        /// Uri.EscapeDataString, which throws on null, so a freshly built request can still produce
        /// JSON.
        /// </summary>
        public UpdateGroupReq()
        {
            this.CommandId = CapSureRemoteCmd.UpdateGroupReqCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this.InstPk = decimal.MinusOne;
            this.GroupPk = decimal.MinusOne;
            this.GroupName = "";
            this.Description = ""; 
            this.Street1 = "";
            this.Street2 = "";
            this.Country = "";
            this.City = "";
            this.Stateprov = "";
            this.Zip = "";

        }

        /// <summary>
        /// Init copies every argument and resets StatusResultId to NoStatus, but leaves CommandId
        /// as the constructor set it; a null string passed here makes a later GetJSON throw.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
                            decimal instpk, decimal grouppk, string groupname, string description, string street1, string street2, string country, string city, string stateprov, string zip)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
            this.InstPk = instpk;
            this.GroupPk = grouppk;
            this.GroupName = groupname;
            this.Description = description;
            this.Street1 = street1;
            this.Street2 = street2;
            this.Country = country;
            this.City = city;
            this.Stateprov = stateprov;
            this.Zip = zip;
        }

        //Converts the command into a serialized byte array for transport by TCP/UDP
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // Numbers are written bare while each string is percent-escaped, so quotes and other
            // reserved characters cannot break the JSON text; for example a GroupName of A"B is
            // written as A%22B, and InitFromJSON turns it back into A"B.
            return "{\"InstPk\":" + this.InstPk
                        + ",\"GroupPk\":" + this.GroupPk
                        + ",\"GroupName\":\"" + Uri.EscapeDataString(this.GroupName)
                        + "\",\"Description\":\"" + Uri.EscapeDataString(this.Description)
                        + "\",\"Street1\":\"" + Uri.EscapeDataString(this.Street1)
                        + "\",\"Street2\":\"" + Uri.EscapeDataString(this.Street2)
                        + "\",\"Country\":\"" + Uri.EscapeDataString(this.Country)
                        + "\",\"City\":\"" + Uri.EscapeDataString(this.City)
                        + "\",\"Stateprov\":\"" + Uri.EscapeDataString(this.Stateprov)
                        + "\",\"Zip\":\"" + Uri.EscapeDataString(this.Zip)
                        + "\"}";
        }

        public override bool InitFromJSON(Object json_o)
        {
            // The base fields are filled first, then this message's own members are read in a
            // fixed order.
            base.InitFromJSON(json_o);
            bool ret_b = false;
            try
            {
                // If any member is missing or of the wrong type, a cast or the unescape throws,
                // the exception is swallowed and false is returned, but fields assigned before the
                // failing member stay overwritten.
                dynamic json = json_o;
                this.InstPk = (decimal)json.InstPk;
                this.GroupPk = (decimal)json.GroupPk;
                this.GroupName = Uri.UnescapeDataString((string)json.GroupName);
                this.Description = Uri.UnescapeDataString((string)json.Description);
                this.Street1 = Uri.UnescapeDataString((string)json.Street1);
                this.Street2 = Uri.UnescapeDataString((string)json.Street2);
                this.Country = Uri.UnescapeDataString((string)json.Country);
                this.City = Uri.UnescapeDataString((string)json.City);
                this.Stateprov = Uri.UnescapeDataString((string)json.Stateprov);
                this.Zip = Uri.UnescapeDataString((string)json.Zip);

                ret_b = true;
            }
            catch (Exception) { }
            return ret_b;
        }

        public override Byte[] GetXml()
        {
            Byte[] byteXML_a = null;
            try
            {
                XmlDocument xmlDoc = null;
                XmlNode rootNode = null;
                // The root node has to exist before level-2 elements can be appended to it; the
                // header goes first, then the fields, which InitfromXmlInternal reads back using
                // the same tag constants.
                this.CreateInitialXml(ref xmlDoc, ref rootNode);            //Create the xml doc root node

                this.AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_COMMAND_ID, this.CommandId2Str());      //insert standard header
                this.AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_STATUS, this.StatusResultId2Str());
                this.AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_INSTPK, this.InstPk);
                this.AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_PK, this.GroupPk);
                this.AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_GROUPNAME, this.GroupName);
                this.AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_DESC, this.Description);
                this.AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_STREET1, this.Street1);
                this.AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_STREET2, this.Street2);
                this.AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_COUNTRY, this.Country);
                this.AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_CITY, this.City);
                this.AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_STATEPROV, this.Stateprov);
                this.AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_ZIP, this.Zip);

                byteXML_a = this.XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any exception while building gives null instead of a partial document, so
                // callers must check for null before sending.
                byteXML_a = null;
            }
            return byteXML_a;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // The command is stored before the check, so a non-matching cmd is still recorded
                // on the object.
                this.CommandId = cmd;
                if (this.CommandId == CapSureRemoteCmd.UpdateGroupReqCmd)
                {
                    // The status is read as an int and cast to the enum with no range check, so
                    // any integer is accepted as-is.
                    int tempi = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)tempi;
                    this.InstPk = GetXmlValueDecimal(abstracts, X_INSTPK);
                    this.GroupPk = GetXmlValueDecimal(abstracts, X_PK);
                    this.GroupName = GetXmlValueString(abstracts, X_GROUPNAME);
                    this.Description = GetXmlValueString(abstracts, X_DESC);
                    this.Street1 = GetXmlValueString(abstracts, X_STREET1);
                    this.Street2 = GetXmlValueString(abstracts, X_STREET2);
                    this.Country = GetXmlValueString(abstracts, X_COUNTRY);
                    this.City = GetXmlValueString(abstracts, X_CITY);
                    this.Stateprov = GetXmlValueString(abstracts, X_STATEPROV);
                    this.Zip = GetXmlValueString(abstracts, X_ZIP);

                }
                else
                {
                    // A message for another command leaves all group fields unread and is marked
                    // Fail with unknown endpoints through the three-argument Init.
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // A read error is handled the same way as a wrong command; fields read before the
                // error keep their new values.
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }

    [Serializable]
    public class UpdateGroupResp : BaseMessage<UpdateGroupResp>
    {
        /// <summary>
        /// The constructor does not set StatusResultId, so a response keeps the default status
        /// until Init or a parser sets it.
        /// </summary>
        public UpdateGroupResp()
        {
            this.CommandId = CapSureRemoteCmd.UpdateGroupRespCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        /// <summary>
        /// The status passed in here is the only payload the response carries in each of its three
        /// formats.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = statusResultId;
            
        }
        //Converts the command into a serialized byte array for transport by TCP/UDP
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The result is written as the enum's integer value; for example a status whose value
            // is 3 gives {"Result":3}, and InitFromJSON casts that number back to the enum.
            int result_i = (int)this.StatusResultId;

            string json = "{\"Result\":" + result_i + "}";
            return json;
         }

        public override bool InitFromJSON(Object json_o)
        {
            base.InitFromJSON(json_o);
            bool ret_b = false;
            try
            {
                dynamic json = json_o;
                // A missing or non-numeric Result makes the cast throw inside the try, so the
                // method returns false and the status keeps its previous value.
                this.StatusResultId = (CapSureRemoteCmdResult)json.Result;
                ret_b = true;
            }
            catch (Exception) { }
            return ret_b;
        }

        public override Byte[] GetXml()
        {
            Byte[] byteXML_a = null;
            try
            {
                XmlDocument xmlDoc = null;
                XmlNode rootNode = null;
                this.CreateInitialXml(ref xmlDoc, ref rootNode);            //Create the xml doc root node

                this.AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_COMMAND_ID, this.CommandId2Str());      //insert standard header
                // The response XML has only the standard header, because the command id and status
                // are all this message carries.
                this.AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_STATUS, this.StatusResultId2Str());

                byteXML_a = this.XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                byteXML_a = null;
            }
            return byteXML_a;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                // XML meant for any other command is rejected here, and the response is set to
                // Fail instead of reading its status.
                if (this.CommandId == CapSureRemoteCmd.UpdateGroupRespCmd)
                {
                    int tempi = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)tempi;
                }
                else
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
