/*
 * Builds the response to an update-user command, which carries a result status and a failure
 * reason. It can be written out as a transport byte stream, a two-field JSON object or an XML
 * document. The JSON and XML writers each have a matching reader, and both formats store the two
 * enums as integers. The constructor and Init set the fields, and the readers overwrite them.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using ZalsaNex;

namespace ZalsaNex
{
    [Serializable]
    public class UpdateUser2Resp : BaseMessage<UpdateUser2Resp>
    {
        /// <summary>
        /// Failure reason, UnknownError until Init or a reader sets it.
        /// </summary>
        public UpdateUserFailureEnum _failureStatus;

        public UpdateUser2Resp()
        {
            // Fixed here so XML produced by GetXml passes the command check in
            // InitfromXmlInternal.
            this.CommandId = CapSureRemoteCmd.UpdateUser2RespCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this._failureStatus = UpdateUserFailureEnum.UnknownError;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, UpdateUserFailureEnum failureStatus = UpdateUserFailureEnum.UnknownError)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = statusResultId;
            this._failureStatus = failureStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        private string UpdateUserFailureStatus2Str(UpdateUserFailureEnum updateUserFailure)
        {
            // Written as the integer value rather than the enum name, so the XML reader can parse
            // it back with GetXmlValueInt.
            return ((int)updateUserFailure).ToString();
        }

        public string GetJSON()
        {
            int result = (int)this.StatusResultId;
            int reason = (int)this._failureStatus;

            // If the status casts to 1 and the reason to 4, the output is {"Result":1,"Reason":4}.
            return "{\"Result\":" + result + ",\"Reason\":" + reason + "}";
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool ret = false;

            // Any missing member or failed cast on the dynamic object returns false; if only
            // Reason fails, StatusResultId has already been overwritten.
            try
            {
                this.StatusResultId = (CapSureRemoteCmdResult)json_o.Result;
                this._failureStatus = (UpdateUserFailureEnum)json_o.Reason;
                ret = true;
            }
            catch (Exception)
            {
            }

            return ret;
        }

        public override byte[] GetXml()
        {
            byte[] b = null;

            XmlDocument doc = null;
            XmlNode n = null;

            try
            {
                // Common XML header for all messages
                this.CreateInitialXml(ref doc, ref n);

                // Message specific
                this.AddXmlElementLevel2(ref doc, ref n, BaseMessage<UpdateUser2Resp>.X_COMMAND_ID, this.CommandId2Str());
                this.AddXmlElementLevel2(ref doc, ref n, BaseMessage<UpdateUser2Resp>.X_STATUS, this.StatusResultId2Str());
                this.AddXmlElementLevel2(ref doc, ref n, BaseMessage<UpdateUser2Resp>.X_FAILURESTATUS, this.UpdateUserFailureStatus2Str(this._failureStatus));

                b = this.XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any failure while building yields null instead of partial bytes, so callers must
                // check for null.
                b = null;
            }
            return b;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                // Only this command's XML is parsed; any other command resets the message to Fail,
                // UnknownError and Unknown endpoints.
                if (this.CommandId == CapSureRemoteCmd.UpdateUser2RespCmd)
                {
                    int statusResultId = GetXmlValueInt(abstracts, BaseMessage<UpdateUser2Resp>.X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)statusResultId;
                    this._failureStatus = (UpdateUserFailureEnum)GetXmlValueInt(abstracts, BaseMessage<UpdateUser2Resp>.X_FAILURESTATUS);
                }
                else
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail, UpdateUserFailureEnum.UnknownError);
                }
            }
            catch
            {
                // A missing or non-integer element lands here with the same reset, but CommandId
                // keeps the value passed in, because Init does not touch it.
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail, UpdateUserFailureEnum.UnknownError);
            }
        }
    }
}
