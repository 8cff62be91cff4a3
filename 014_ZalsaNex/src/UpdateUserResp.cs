/*
 * Carries the reply to a user update, a command result plus a failure code, and converts it to and
 * from XML, JSON and the transport byte form. The constructor fixes the command ID and starts with
 * Unknown endpoints and an UnknownError failure code. Init then fills in the endpoints, result and
 * failure code before the message is sent. On receipt, the base class passes parsed XML to
 * InitfromXmlInternal, which reads the values only when the command ID matches. Both enums travel
 * as their integer values in XML and in JSON.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class UpdateUserResp : BaseMessage<UpdateUserResp>
    {
        /// <summary>
        /// Failure detail sent beside StatusResultId. It stays UnknownError unless Init,
        /// InitFromJSON or an XML parse sets it.
        /// </summary>
        public UpdateUserFailureEnum _failureStatus;

        public UpdateUserResp()
            : base()
        {
            this.CommandId = CapSureRemoteCmd.UpdateUserRespCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this._failureStatus = UpdateUserFailureEnum.UnknownError;
        }

        /// <summary>
        /// failureStatus is optional, so a caller can leave it out and the message still carries
        /// UnknownError. CommandId is not touched here.
        /// </summary>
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

        /// <summary>
        /// Writes the enum as its integer text so that InitfromXmlInternal can read it back with
        /// GetXmlValueInt.
        /// </summary>
        private string UpdateUserFailureStatus2Str(UpdateUserFailureEnum updateUserFailure)
        {
            return ((int)updateUserFailure).ToString();
        }

        public string GetJSON()
        {
            int i = (int)this.StatusResultId;
            int i2 = (int)this._failureStatus;
            // Both enums go out as bare numbers under the member names InitFromJSON reads. If they
            // convert to 1 and 4, the text is {"Result":1,"failureStatus":4}.
            return String.Concat(new object[5] { "{\"Result\":", i, ",\"failureStatus\":", i2, "}" });
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            // The base fields are filled first, so they stay set even if the casts below throw.
            base.InitFromJSON((object)json_o);
            bool bInited = false;
            try
            {
                // Invalid value fall back on default
                this.StatusResultId = (CapSureRemoteCmdResult)json_o.Result;
                this._failureStatus = (UpdateUserFailureEnum)json_o.failureStatus;

                // Reached only when both casts succeed. If failureStatus is missing or can't be
                // converted, StatusResultId may already be overwritten while the method still
                // returns false.
                bInited = true;
            }
            catch (Exception)
            {
                // Remainder of status and command ID are default init values
            }

            return bInited;
        }

        public override byte[] GetXml()
        {
            byte[] bArrayXml = null;
            XmlDocument doc = null;
            XmlNode root = null;

            try
            {
                base.CreateInitialXml(ref doc, ref root);
                // Elements are written in this order: command ID, result, failure code.
                base.AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, base.CommandId2Str());
                base.AddXmlElementLevel2(ref doc, ref root, X_STATUS, base.StatusResultId2Str());
                base.AddXmlElementLevel2(ref doc, ref root, X_FAILURESTATUS, UpdateUserFailureStatus2Str(this._failureStatus));
                bArrayXml = base.XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any exception while building gives null rather than a partial document, so
                // callers must check for null.
                bArrayXml = null;
            }
            return bArrayXml;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // CommandId takes cmd before the check, and the Init overload shown in this class
                // does not reset it.
                this.CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.UpdateUserRespCmd)
                {
                    Int32 resultNr = this.GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = ((CapSureRemoteCmdResult)resultNr);
                    // The failure code is read back from its integer text and cast to the enum
                    // without a range check.
                    this._failureStatus = (UpdateUserFailureEnum)(this.GetXmlValueInt(abstracts, X_FAILURESTATUS));
                }
                else
                {
                    // Set default values
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail, UpdateUserFailureEnum.UnknownError);
                }
            }
            catch
            {
                // Set default values
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail, UpdateUserFailureEnum.UnknownError);
            }
        }
    }
}
