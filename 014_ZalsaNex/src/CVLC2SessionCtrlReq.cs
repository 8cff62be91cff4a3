/*
 * Builds and reads a request that carries one C2SessionActionEnum value between application
 * endpoints. A sender constructs it, calls Init to set the endpoints and the action, then calls
 * GetXml or GetTransportByteStream to encode it. On the receiving side, InitfromXmlInternal is
 * given the parsed command id and restores the status and the action. The action travels as its
 * integer value in the X_ACTIONCMD element.
 */
using System;
using System.Xml.Linq;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class CVLC2SessionCtrlReq : BaseMessage<CVLC2SessionCtrlReq>
    {
        /// <summary>
        /// Starts as MoveLeft, and falls back to MoveLeft when an incoming message has no readable
        /// action.
        /// </summary>
        public C2SessionActionEnum _sessionAction = C2SessionActionEnum.MoveLeft;

        public CVLC2SessionCtrlReq()
               : base()
        {
            CommandId = CapSureRemoteCmd.CVLC2SessionCtrlReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _sessionAction = C2SessionActionEnum.MoveLeft;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, C2SessionActionEnum sessionAction)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _sessionAction = sessionAction;
            // Status is reset to NoStatus on every Init, so a reused instance does not carry an
            // earlier result.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        private string C2SessionActionEnum2Str(C2SessionActionEnum sessionAction)
        {
            // Writes the numeric value, not the name: an action whose value is 3 becomes "3",
            // which InitfromXmlInternal casts straight back.
            return ((int)sessionAction).ToString();
        }


        public override byte[] GetXml()
        {
            byte[] retBytes = null;
            XmlDocument dom =  null;
            XmlNode commandNode = null;
            try
            {
                CreateInitialXml(ref dom, ref commandNode);
                AddXmlElementLevel2(ref dom, ref commandNode, X_COMMAND_ID, this.CommandId2Str());
                AddXmlElementLevel2(ref dom, ref commandNode, X_STATUS, this.StatusResultId2Str());
                AddXmlElementLevel2(ref dom, ref commandNode, X_ACTIONCMD, C2SessionActionEnum2Str(_sessionAction));

                retBytes = XmlDocument2ByteArray(dom);
            }
            catch
            {
                // Any failure while building the document yields null rather than an exception, so
                // callers must check for null.
                retBytes = null;
            }
            return retBytes;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd; // get real command id
                if (this.CommandId == CapSureRemoteCmd.CVLC2SessionCtrlReqCmd)
                {
                    int statusIntValue = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)statusIntValue;

                    try
                    {
                        // This inner try means a missing or non-numeric action only resets the
                        // action, while a bad status in the outer block fails the whole message.
                        _sessionAction = (C2SessionActionEnum)GetXmlValueInt(abstracts, X_ACTIONCMD);
                    }
                    catch (Exception ex)
                    {
                        _sessionAction = C2SessionActionEnum.MoveLeft;
                    }

                }
                else
                {
                    // A command id other than this request's marks the message as failed, with
                    // both endpoints Unknown.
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
