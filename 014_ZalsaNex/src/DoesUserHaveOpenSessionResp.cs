/*
 * Carries the reply to an open-session query: a status result plus a session token Guid. GetXml
 * writes the reply to XML and InitfromXmlInternal reads it back, both through the BaseMessage
 * helpers. The sender fills the fields through Init before serializing. On the receiving side the
 * parse either fills status and token or, on a wrong command id or any exception, falls back to
 * Init with Unknown endpoints and Fail.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace ZalsaNex
{
    [Serializable()]
    public class DoesUserHaveOpenSessionResp : BaseMessage<DoesUserHaveOpenSessionResp>
    {
        /// <summary>
        /// Guid.Empty stands for no token; the field keeps that value until Init or a successful
        /// parse sets it.
        /// </summary>
        public Guid _SessionToken;

        public DoesUserHaveOpenSessionResp()
        {
            CommandId      = CapSureRemoteCmd.DoesUserHaveOpenSessionRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _SessionToken = Guid.Empty;
        }

        /// <summary>
        /// Unlike the other messages here, the caller supplies the status result. The command id
        /// stays as the constructor set it.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, Guid sessionToken)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = statusResultId;
            this._SessionToken = sessionToken; 
        }

        public Guid GetSessionToken()
        {
            return _SessionToken;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] returnStream = null;
            XmlDocument xmlDoc = null;
            XmlNode xmlNodeRoot = null;

            try
            {
                this.CreateInitialXml(ref xmlDoc, ref xmlNodeRoot);
                this.AddXmlElementLevel2(ref xmlDoc, ref xmlNodeRoot, X_COMMAND_ID, this.CommandId2Str());
                this.AddXmlElementLevel2(ref xmlDoc, ref xmlNodeRoot, X_STATUS, this.StatusResultId2Str());

                // The token is written in Guid.ToString's default form: 32 hex digits in five
                // hyphen-separated groups.
                this.AddXmlElementLevel2(ref xmlDoc, ref xmlNodeRoot, X_TOKEN, this.GetSessionToken().ToString());
                returnStream = this.XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any failure while building the document yields null rather than an exception, so
                // callers must check for null.
                returnStream = null;
            }

            return returnStream;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                // CommandId keeps the received value even when it does not match. Only a match
                // fills status and token.
                if (this.CommandId == CapSureRemoteCmd.DoesUserHaveOpenSessionRespCmd)
                {
                    var status = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)status;
                    // If reading the token throws, the status just assigned stays in place and the
                    // catch below still runs the fallback Init.
                    this._SessionToken = GetXmlValueGuid(abstracts, X_TOKEN);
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
