/*
 * Carries a decimal conference id for the set-turn-conference-id request. The constructor and Init
 * prepare the id and status. GetXml writes the command id, the status and the id.
 * InitfromXmlInternal reads the status and the id back only for a matching command id; otherwise
 * it calls the base three-argument Init with unknown endpoints and Fail. Any exception during
 * building or parsing is absorbed: GetXml returns null, and the reader falls back to that same
 * reset.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class SetTurnConferenceIdReq : BaseMessage<SetTurnConferenceIdReq>
    {
        /// <summary>
        /// Being decimal, the id is stored without binary floating-point rounding, and
        /// GetXmlValueDecimal reads it back as decimal.
        /// </summary>
        public decimal _turnConfId;

        // CTOR
        public SetTurnConferenceIdReq()
        {
            CommandId = CapSureRemoteCmd.SetTurnConferenceIdReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _turnConfId = 0;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, 
            ApplicationEndpoint destinationEndpoint,
            decimal turnConfId)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;

            _turnConfId = turnConfId;
            // Init resets the status to NoStatus, so a request built this way sends NoStatus in
            // its status element.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] ret = null;

            // create root
            XmlDocument doc = null;
            XmlNode commandNode = null;

            try
            {
                CreateInitialXml(ref doc, ref commandNode);

                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                // The conference id is written after the command id and the status.
                AddXmlElementLevel2(ref doc, ref commandNode, X_CONFERENCEID, _turnConfId);

                ret = XmlDocument2ByteArray(doc);
            }
            catch
            {
                ret = null;
            } // end try-catch

            // done.
            return ret;
        }


        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.SetTurnConferenceIdReqCmd)
                {
                    int resultType = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)resultType;

                    // The status is assigned before the id is read. If reading the id throws, the
                    // new status stays until the catch's reset runs.
                    _turnConfId = GetXmlValueDecimal(abstracts, X_CONFERENCEID);
                }
                else
                {
                    // base.Init names the inherited three-argument overload directly instead of
                    // this class's Init that takes a decimal.
                    base.Init(ApplicationEndpoint.Unknown, 
                        ApplicationEndpoint.Unknown, 
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                base.Init(ApplicationEndpoint.Unknown, 
                    ApplicationEndpoint.Unknown, 
                    CapSureRemoteCmdResult.Fail);
            } // end try-catch
        } // end InitfromXml

    }
}
