/*
 * Models the request to end a vitals subscription, which carries only endpoints and a status and
 * has no JSON payload. A sender calls Init with the two endpoints, which also sets the status to
 * NoStatus, and then serializes the request with GetXml or GetTransportByteStream. A receiver uses
 * InitfromXmlInternal, which reads the status back only when the command matches, or InitFromJSON,
 * which accepts any object once the base call returns.
 */
using System;
using System.Xml.Linq;
using System.Xml;

namespace ZalsaNex
{
    [Serializable()]
    public class VitalsUnsubscribeReq : BaseMessage<VitalsUnsubscribeReq>
    {
        public VitalsUnsubscribeReq()
        {
            // The command id is set here, so a request built with the parameterless constructor
            // already identifies itself, and its endpoints start Unknown.
            CommandId = CapSureRemoteCmd.VitalsUnsubscribeReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            // A request has no outcome yet, so the status is reset to NoStatus. Without a call to
            // Init, both endpoints stay Unknown from the constructor.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        // 请求报文没有JSON对象。
        public string GetJSON()
        {
            return "{}";
        }

        public override Boolean InitFromJSON(object json_o)
        {
            // The base call is outside the try block, so its exceptions propagate. Its result is
            // discarded, and this method returns true for any json_o.
            base.InitFromJSON(json_o);
            var ret = false;
            try
            {
                // 请求报文的JSON对象为空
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
                // The status is written even though this is a request, and InitfromXmlInternal
                // below reads X_STATUS back, so both directions use the same two elements.
                AddXmlElementLevel2(ref xmlDoc, ref nodeRoot, X_STATUS, StatusResultId2Str());
                DataReturn = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // An exception while building the XML gives null rather than a partial document.
                DataReturn = null;
            }
            return DataReturn;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // The received command is stored first and then compared with this request's own
                // command. Any other command takes the Fail branch.
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.VitalsUnsubscribeReqCmd)
                {
                    var result = GetXmlValueInt(abstracts, X_STATUS);
                    // The value is cast straight to the enum, so numbers that are not defined in
                    // it are kept as they are.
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
                // A missing or malformed status element is caught here and handled the same way as
                // a mismatched command.
                Init(
                        ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail
                    );
            }
        }
    }
}
