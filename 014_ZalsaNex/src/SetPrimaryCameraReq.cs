/*
 * Names a camera to be made primary, carried as a message with transport-byte and XML forms. Init
 * sets the endpoints and the camera name and resets the status to NoStatus. GetXml writes command
 * id, status and name. InitfromXmlInternal reads them back only when the command id matches.
 */
using System;
using System.Xml;
using System.Xml.Linq;


namespace ZalsaNex
{
    [Serializable()]
    public class SetPrimaryCameraReq : BaseMessage<SetPrimaryCameraReq>
    {
        /// <summary>
        /// Empty by default, and passed through as given with no check on its content.
        /// </summary>
        public string _cameraName;

        public SetPrimaryCameraReq()
        {
            CommandId = CapSureRemoteCmd.SetPrimaryCameraReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _cameraName = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string cameraName)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this._cameraName = cameraName;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return (GetByteStream(this));
        }

        /// <summary>
        /// Any exception while building the document returns null, so callers must handle a null
        /// result.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] ret = null;
            XmlDocument xmlDoc = null;
            XmlNode element = null;
            try
            {
                CreateInitialXml(ref xmlDoc, ref element);
                AddXmlElementLevel2(ref xmlDoc, ref element, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref element, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref element, X_CAMERANAME, _cameraName);
                ret = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                ret = null;
            }
            return ret;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd command)
        {
            try
            {
                // CommandId keeps the received command even when it does not match, because it is
                // assigned before the check.
                CommandId = command;
                if (CommandId == CapSureRemoteCmd.SetPrimaryCameraReqCmd)
                {
                    // The integer status is cast to the enum without validation.
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;

                    _cameraName = GetXmlValueString(abstracts, X_CAMERANAME);
                }
                else
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // This fallback binds to an Init overload taking a CapSureRemoteCmdResult, not the
                // string one above.
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
