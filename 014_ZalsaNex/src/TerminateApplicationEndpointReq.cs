/*
 * Request that names one application endpoint, sent as XML together with the usual source,
 * destination and status. Init sets all three endpoints, and GetXml writes the named endpoint as
 * its integer value. InitfromXmlInternal casts that integer back to ApplicationEndpoint.
 */
using System;
using ZalsaNex.Utilities;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class TerminateApplicationEndpointReq : BaseMessage<TerminateApplicationEndpointReq>
    {
        /// <summary>
        /// The endpoint the request is about, separate from the message's own source and
        /// destination; it stays Unknown until set.
        /// </summary>
        public ApplicationEndpoint _appEndpoint;

        public TerminateApplicationEndpointReq()
        {
            base.SourceEndpoint = ApplicationEndpoint.Unknown;
            base.DestinationEndpoint = ApplicationEndpoint.Unknown;
            base.CommandId = DraneRenRemoteCmd.TerminateApplicationEndpointReqCmd;
            _appEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, ApplicationEndpoint appEndpoint)
        {
            base.SourceEndpoint = sourceEndpoint;
            base.DestinationEndpoint = destinationEndpoint;
            _appEndpoint = appEndpoint;
            base.StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] result = null;
            try
            {
                XmlDocument xmldoc = null;
                XmlNode xmlnode = null;
                CreateInitialXml(ref xmldoc, ref xmlnode);
                AddXmlElementLevel2(ref xmldoc, ref xmlnode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmldoc, ref xmlnode, X_STATUS, StatusResultId2Str());
                // Written as the enum's integer so that the parser can read it with GetXmlValueInt
                // and cast it back.
                AddXmlElementLevel2(ref xmldoc, ref xmlnode, X_ENDPOINT, (int)_appEndpoint);
                result = XmlDocument2ByteArray(xmldoc);
            }
            catch
            {
                result = null;
            }

            return result;
        }

        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                base.CommandId = cmd;
                if (base.CommandId == DraneRenRemoteCmd.TerminateApplicationEndpointReqCmd)
                {
                    int value = GetXmlValueInt(abstracts, X_STATUS);
                    base.StatusResultId = (DraneRenRemoteCmdResult)value;
                    // The cast does not check the value, so an integer with no named endpoint is
                    // kept as is.
                    _appEndpoint = (ApplicationEndpoint)GetXmlValueInt(abstracts, X_ENDPOINT);
                }
                else
                {
                    // The base. prefix makes explicit that the base three-argument Init runs here.
                    // This class's own Init also has three parameters, but all of them are
                    // endpoints.
                    base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
