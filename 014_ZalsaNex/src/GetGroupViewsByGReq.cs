/*
 * Request message that carries one group key, GroupPk, and converts it to and from the transport
 * byte stream, a one-field JSON object and an XML command element. A sender uses the constructor,
 * then Init, then GetTransportByteStream, GetJSON or GetXml. A receiver runs InitFromJSON or the
 * XML parser, which restore GroupPk; only the XML parser also restores the status.
 */
using System;
using System.Xml.Linq;


using System.Runtime.Serialization.Json;
using System.Xml;
using System.Text.RegularExpressions;

namespace ZalsaNex
{
    [Serializable]
    public class GetGroupViewsByGReq : BaseMessage<GetGroupViewsByGReq>
    {
        public decimal GroupPk; // Unique ID of the specific Group.

        public GetGroupViewsByGReq()
        {
            CommandId = CapSureRemoteCmd.GetGroupViewsByGReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            // GroupPk starts at -1 until Init or one of the parsers sets it, so GetJSON on a fresh
            // object gives {"GroupPk":-1}.
            GroupPk = decimal.MinusOne;
        }
        //!Initialize object with command parameters.
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, decimal grouppk)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            GroupPk = grouppk;
            // Init resets StatusResultId to NoStatus, so a reused object doesn't keep an earlier
            // result.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }
        public override byte[] GetTransportByteStream()
        {
            byte[] buf;
            buf = GetByteStream(this as BaseMessage<GetGroupViewsByGReq>);
            return buf;
        }

        public string GetJSON()
        {
            // GroupPk is concatenated as a bare number and no other field is written; for example
            // 42 gives {"GroupPk":42}.
            string json = "{" + "\"GroupPk\":" + GroupPk + "}";
            return json;
        }

        public override bool InitFromJSON(object json_o)
        {
            // The return of base.InitFromJSON is not used. The result depends only on reading
            // GroupPk, and any exception from the dynamic access or the cast yields false.
            base.InitFromJSON(json_o);
            bool ret = false;

            try
            {
                dynamic json = json_o;
                GroupPk = (decimal)json.GroupPk;


                ret = true;
            }
            catch (System.Exception)
            {
            }

            return ret;
        }

        public override byte[] GetXml()
        {
            byte[] byteArray = null;

            XmlDocument doc = null;
            XmlNode commandNode = null;
            try
            {
                CreateInitialXml(ref doc, ref commandNode);

                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                // Elements go in the order command id, status, key, and the parser below reads
                // status and key back by the same tag names.
                AddXmlElementLevel2(ref doc, ref commandNode, X_PK, GroupPk);

                byteArray = XmlDocument2ByteArray(doc);
            }
            catch
            {
                byteArray = null;
            }
            return byteArray;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // Only the matching command id fills the fields. Any other id, and any exception
                // while reading, takes the same Init fallback with Unknown endpoints and the Fail
                // result, so callers can't tell the two cases apart.
                if (CommandId == CapSureRemoteCmd.GetGroupViewsByGReqCmd)
                {

                    int statusid = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusid;
                                        
                    GroupPk = GetXmlValueDecimal(abstracts, X_PK);
                    
                    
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
