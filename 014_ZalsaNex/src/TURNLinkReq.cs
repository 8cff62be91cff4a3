/*
 * Carries one decimal identifier as an XML message and rebuilds it from XML. The constructor fixes
 * the command id and sets the identifier to -1. Init or InitfromXmlInternal then replaces it.
 * GetXml writes the command id and the identifier but no status element.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using ZalsaNex.Utilities;

namespace ZalsaNex
{
    [Serializable]
    public class TURNLinkReq : BaseMessage<TURNLinkReq>
    {
        /// <summary>
        /// Holds -1 until Init or a parsed message supplies a value, and is serialized under the
        /// X_CONFERENCEID element.
        /// </summary>
        public decimal id;
        
        public TURNLinkReq()
        {
            base.CommandId = DraneRenRemoteCmd.TURNLinkReqCmd;
            base.SourceEndpoint = ApplicationEndpoint.Unknown;
            base.DestinationEndpoint = ApplicationEndpoint.Unknown;
            base.StatusResultId = DraneRenRemoteCmdResult.NoStatus;
            this.id = decimal.MinusOne;
        }

        public void Init(decimal identifier)
        {
            this.id = identifier;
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
                AddXmlElementLevel2(ref xmldoc, ref xmlnode, X_CONFERENCEID, this.id);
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
                // Any other command id marks the message failed through the base three-argument
                // Init, because this class's own Init takes only the identifier. A parse error in
                // the identifier takes the same path through the catch.
                if (base.CommandId == DraneRenRemoteCmd.TURNLinkReqCmd)
                {
                    this.id = GetXmlValueDecimal(abstracts, X_CONFERENCEID);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
