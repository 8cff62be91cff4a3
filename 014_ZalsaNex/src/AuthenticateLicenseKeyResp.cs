/*
 * Builds and parses the reply that says whether a license key was authenticated, along with a
 * command result status. The parameterless constructor sets Unknown endpoints and a false flag.
 * Init then fills in the real values before GetXml or GetTransportByteStream serialises the
 * message. On the receiving side, InitfromXmlInternal restores the status and the flag from XML,
 * and falls back to a Fail status when the command does not match or parsing throws.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    // Describes the message returned by ID Vision to CapSure Remote to request
    // to authenticate a license key on ID Vision.
    [Serializable]
    public class AuthenticateLicenseKeyResp : BaseMessage<AuthenticateLicenseKeyResp>
    {
        /// <summary>
        /// True when the key was authenticated; it is written to and read back from the
        /// X_AUTHSTATUS element.
        /// </summary>
        public bool    _authStatus;

        // required public constructor with no parameters for serialization
        public AuthenticateLicenseKeyResp() : base()
        {
            CommandId = CapSureRemoteCmd.AuthenticateLicenseKeyRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _authStatus = false;
        }

        public void Init(ApplicationEndpoint sourceEndpoint,
                         ApplicationEndpoint destinationEndpoint,
                         CapSureRemoteCmdResult statusResultId,
                         bool authStatus)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _authStatus = authStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[]          uRetVal = null;
            XmlDocument     uXmlDoc = null;
            XmlNode         uElement = null;

            try
            {
                CreateInitialXml(ref uXmlDoc, ref uElement);
                // Elements are added in the order command id, status, auth flag; any exception
                // while building makes the method return null rather than a partial document.
                AddXmlElementLevel2(ref uXmlDoc, ref uElement, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref uXmlDoc, ref uElement, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref uXmlDoc, ref uElement, X_AUTHSTATUS, _authStatus);
                uRetVal = XmlDocument2ByteArray(uXmlDoc);
            }
            catch
            {
                uRetVal = null;
            }

            return uRetVal;
        }
        
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {

                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.AuthenticateLicenseKeyRespCmd)
                {
                    // The status travels as its integer value and is cast back to the result enum
                    // here.
                    int iStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)iStatus;
                    _authStatus = GetXmlValueBool(abstracts, X_AUTHSTATUS);
                }
                else
                {
                    // This class's own Init needs an auth flag, so this three-argument call
                    // resolves to the base overload and marks the message as failed with Unknown
                    // endpoints.
                    Init(ApplicationEndpoint.Unknown,
                         ApplicationEndpoint.Unknown,
                         CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown,
                     ApplicationEndpoint.Unknown,
                     CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
