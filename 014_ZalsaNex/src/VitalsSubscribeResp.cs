/*
 * Carries the reply to a vitals subscription as a message whose only payload is a status result,
 * and converts it to and from JSON and XML. To send it, GetXml writes the command id and the
 * status, and GetTransportByteStream passes the object to the base GetByteStream. To receive it,
 * InitFromJSON or InitfromXmlInternal fill StatusResultId. Parse failures are caught: JSON parsing
 * returns false, and XML parsing calls Init with Unknown endpoints and a Fail result.
 */
using System;
using System.Xml.Linq;
using System.Xml;

namespace ZalsaNex
{
    [Serializable()]
    public class VitalsSubscribeResp : BaseMessage<VitalsSubscribeResp>
    {
        public VitalsSubscribeResp()
        {
            // The constructor fixes the command id so that a new instance serializes as this
            // reply, and both endpoints stay Unknown until they are set.
            CommandId = CapSureRemoteCmd.VitalsSubscribeRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The enum is written as its number, so a status whose underlying value is 2 gives
            // {"Result":2}, and no other field goes into the JSON.
            int status = (int)StatusResultId;
            string JsonData = "{\"Result\":" + status + "}";
            return JsonData;
        }

        public override Boolean InitFromJSON(object json_o)
        {
            // The base call runs outside the try block, so an exception from it reaches the
            // caller, and its return value is ignored.
            base.InitFromJSON(json_o);
            var ret = false;
            try
            {
                // Result is bound at run time. If json_o has no Result member or it cannot be
                // cast, the exception is caught, StatusResultId keeps its earlier value and false
                // is returned.
                StatusResultId = (CapSureRemoteCmdResult)((dynamic)json_o).Result;
                ret = true;
            }
            catch (Exception)
            {

            }

            return ret;

        }

        public override byte[] GetXml()
        {
            byte[] DataReturn = null;
            XmlDocument xmlDoc = null;
            XmlNode nodeRoot = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref nodeRoot);

                AddXmlElementLevel2(ref xmlDoc, ref nodeRoot, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref nodeRoot, X_STATUS, StatusResultId2Str());
                DataReturn = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any exception while the document is built gives null instead of a partial byte
                // array, so callers must check for null.
                DataReturn = null;
            }
            return DataReturn;
        }
		
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // CommandId is taken from the caller before the check, so the comparison tests the
                // received command rather than the constructor's value.
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.VitalsSubscribeRespCmd)
                {
                    var result = GetXmlValueInt(abstracts, X_STATUS);
                    // The integer is cast without range checking, so a received 99 becomes an
                    // undefined result value instead of failing.
                    StatusResultId = (CapSureRemoteCmdResult)result;
                }
                else
                {
                    Init(
                            ApplicationEndpoint.Unknown,
                            ApplicationEndpoint.Unknown,
                            CapSureRemoteCmdResult.Fail
                        );
                }
            }
            catch
            {
                // A missing or unreadable status element ends here, with the same Fail reset as a
                // wrong command.
                Init(
                        ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail
                    );
            }
        }

    }
}
