/*
 * Holds the status result of an AddInstRespCmd reply and converts it to and from JSON, XML and a
 * transport byte array. A new instance is tagged with AddInstRespCmd and unknown endpoints, and
 * Init then sets the endpoints and status. The parsers report failure by returning false or by
 * falling back to a Fail status rather than throwing.
 */
namespace ZalsaNex
{
    using System;
    using System.Xml;
    using System.Xml.Linq;

    [Serializable]
    public class AddInstResp : BaseMessage<AddInstResp>
    {
        public AddInstResp()
        {
            this.CommandId = CapSureRemoteCmd.AddInstRespCmd;

            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = statusResultId;
        }

        /// <summary>
        /// Serilize data to binary array for socket transportation
        /// </summary>
        /// <returns>Transport binary array</returns>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // Writes the status as its numeric enum value, so a status whose value is 3 gives
            // {"Result":3}; endpoints and the command id are left out.
            return "{\"Result\":" + (int)this.StatusResultId + "}";
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);

            bool isSuccess = false;

            // Success depends only on reading Result; a missing or non-convertible member throws
            // here, so the method returns false and the status is left unchanged.
            try
            {
                this.StatusResultId = (CapSureRemoteCmdResult)json_o.Result;
                isSuccess = true;
            }
            catch (Exception)
            {
            }

            return isSuccess;
        }

        /// <summary>
        /// Get XML Byte Array
        /// </summary>
        /// <returns>XML Byte Array</returns>
        public override byte[] GetXml()
        {
            byte[] buffer = null;
            XmlDocument xmlDoc = null;
            XmlNode rootNode = null;

            try
            {
                // Any failure while building or serializing is caught and turns the result into
                // null, so callers must check for it.
                CreateInitialXml(ref xmlDoc, ref rootNode);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_COMMAND_ID, this.CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_STATUS, this.StatusResultId2Str());

                buffer = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                buffer = null;
            }

            return buffer;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // The id is stored before the check, so a mismatching id stays on the object while
                // Init below resets only the endpoints and status to Fail.
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.AddInstRespCmd)
                {
                    int tmpStatusResultId = this.GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)tmpStatusResultId;
                }
                else
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Errors reading or converting the status element end in the same Fail state as a
                // wrong command id.
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
