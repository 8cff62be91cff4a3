/*
 * Reply carrying one enabled flag alongside its status. GetXml writes command id, status and the
 * flag as sibling elements under the command node. When the command id matches,
 * InitfromXmlInternal reads the status and the flag back from those same elements.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetPelcoFarSideCtrlResp : BaseMessage<GetPelcoFarSideCtrlResp>
    {
        /// <summary>
        /// False until Init or a decoded reply sets it.
        /// </summary>
        public bool _enabled;

        public GetPelcoFarSideCtrlResp()
        {
            CommandId = CapSureRemoteCmd.GetPelcoFarSideCtrlRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _enabled = false;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, bool enabled)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;

            _enabled = enabled;
            // Init always marks the reply Success; a failure status can only come from decoding or
            // from the base Init overload.
            StatusResultId = CapSureRemoteCmdResult.Success;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] ret = null;
            XmlDocument doc = null;
            XmlNode commandNode = null;

            try
            {
                CreateInitialXml(ref doc, ref commandNode);

                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_ENABLED, this._enabled);

                ret = XmlDocument2ByteArray(doc);
            }
            catch
            {
                ret = null;
            }

            return ret;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.GetPelcoFarSideCtrlRespCmd)
                {
                    int status = this.GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)status;
                    // Read after the status, so if reading the status throws, _enabled keeps its
                    // earlier value while the status falls back to Fail.
                    _enabled = this.GetXmlValueBool(abstracts, X_ENABLED);
                }
                else
                {
                    // Calls the base overload that takes a status, since this class's own Init
                    // takes the flag instead.
                    base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
