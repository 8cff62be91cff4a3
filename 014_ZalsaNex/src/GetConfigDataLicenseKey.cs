/*
 * Defines a request and response pair for fetching a license key from configuration data; both are
 * converted to and from XML through the BaseMessage helpers. The request carries only its command
 * id and status. The response adds one string, the key. Each constructor sets the class's own
 * command id and leaves both endpoints Unknown. Init then fills in the endpoints and, for the
 * response, the status and key. InitfromXmlInternal restores fields only when the incoming command
 * equals the class's own id.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;

namespace ZalsaNex
{
    #region GetConfigDataLicenseKeyReq

    [Serializable()]
    public class GetConfigDataLicenseKeyReq : BaseMessage<GetConfigDataLicenseKeyReq>
    {
        public GetConfigDataLicenseKeyReq()
        {
            CommandId = CapSureRemoteCmd.GetConfigDataLicenseKeyReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // A new request carries NoStatus rather than a result value.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        #region XML

        public override byte[] GetXml()
        {
            byte[] d = null;
            XmlDocument doc = null;
            XmlNode root = null;

            try
            {
                CreateInitialXml(ref doc, ref root);

                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());

                d = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any exception during building makes the method return null instead of partial
                // bytes.
                d = null;
            }

            return d;
        }


        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // Only the status is read. A mismatched cmd, or an exception while reading it,
                // calls the three-argument Init with Unknown endpoints and Fail.
                if (CommandId == CapSureRemoteCmd.GetConfigDataLicenseKeyReqCmd)
                {
                    // GetConfigDataLicenseKeyReqCmd

                    int s = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)s;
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
        #endregion
    }
    #endregion

    #region GetConfigDataLicenseKeyResp

    [Serializable()]
    public class GetConfigDataLicenseKeyResp : BaseMessage<GetConfigDataLicenseKeyResp>
    {
        /// <summary>
        /// The key is held as a plain string. The constructor starts it as "", and Init or the XML
        /// reader replaces it.
        /// </summary>
        public string _licKey;

        public GetConfigDataLicenseKeyResp()
        {
            CommandId = CapSureRemoteCmd.GetConfigDataLicenseKeyRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _licKey = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            CapSureRemoteCmdResult statusResultId, string licKey)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            // The key is stored exactly as passed; a null is not turned into "".
            _licKey = licKey;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        #region XML

        public override byte[] GetXml()
        {
            byte[] d = null;
            XmlDocument doc = null;
            XmlNode root = null;

            try
            {
                CreateInitialXml(ref doc, ref root);

                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());
                // The key is written as its own element next to the command id and status.
                // InitfromXmlInternal reads it back by the same X_LICENSEKEY name.
                AddXmlElementLevel2(ref doc, ref root, X_LICENSEKEY, _licKey);

                d = XmlDocument2ByteArray(doc);
            }
            catch
            {
                d = null;
            }

            return d;
        }


        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // The status and the key are read only when cmd is the response's own id. Any
                // other id, or an exception from either read, goes to the Fail reset with Unknown
                // endpoints.
                if (CommandId == CapSureRemoteCmd.GetConfigDataLicenseKeyRespCmd)
                {
                    // GetConfigDataLicenseKeyRespCmd

                    int s = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)s;

                    // If the status read succeeds but this read throws, the catch below still
                    // applies the Fail reset.
                    _licKey = GetXmlValueString(abstracts, X_LICENSEKEY);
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
        #endregion
    }
    #endregion
}
