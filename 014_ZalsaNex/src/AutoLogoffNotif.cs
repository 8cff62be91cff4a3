/*
 * Builds and parses the notification that a session was logged off automatically, with the reason
 * carried as an AutoLogoffReasonEnum. Init sets the endpoints and the reason and always forces the
 * status to NoStatus. The reason travels as its integer value in both formats, JSON through
 * GetJSON and InitFromJSON and XML through GetXml and InitfromXmlInternal, so Timeout becomes 1
 * and Unknown becomes 99 and each reads back to the same member. Parsing XML with a mismatched
 * command id, or hitting an exception, leaves the message with a Fail status and Unknown
 * endpoints.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    // Describes the message sent by ID Vision to CapSure Remote to notify 
    // of an automatic logoff by ID Vision.
    [Serializable]
    public class AutoLogoffNotif : BaseMessage<AutoLogoffNotif>
    {
        public AutoLogoffReasonEnum _reason;

        // required public constructor with no parameters for serialization
        public AutoLogoffNotif() : base()
        {
            CommandId = CapSureRemoteCmd.AutoLogoffNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _reason = AutoLogoffReasonEnum.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint,
                         ApplicationEndpoint destinationEndpoint,
                         AutoLogoffReasonEnum reason)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _reason = reason;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            int idx = (int)_reason;

            // The JSON text is assembled by hand; for FailedLicenseKeyVerification the result is
            // {"Reason":0}.
            return "{\"Reason\":" + idx + "}";
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            // The base fields are read first and the base result is ignored, so only the Reason
            // read decides what this method returns.
            base.InitFromJSON((object)json_o);

            bool res = false;

            try
            {
                // Any exception while reading or converting Reason is swallowed, which leaves
                // _reason unchanged and makes the method return false.
                _reason = (AutoLogoffReasonEnum)json_o.Reason;

                res = true;
            }
            catch (Exception)
            {
            }

            return res;
        }


        private string AutoLogoffReason2Str(AutoLogoffReasonEnum reason)
        {
            // Writes numeric text rather than the member name, so the XML reader can recover the
            // value with GetXmlValueInt.
            return ((int)reason).ToString();
        }

        public override byte[] GetXml()
        {
            byte[] uRetVal = null;
            XmlDocument uXmlDoc = null;
            XmlNode uElement = null;

            try
            {
                CreateInitialXml(ref uXmlDoc, ref uElement);
                AddXmlElementLevel2(ref uXmlDoc, ref uElement, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref uXmlDoc, ref uElement, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref uXmlDoc, ref uElement, X_REASON, AutoLogoffReason2Str(_reason));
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
                if (CommandId == CapSureRemoteCmd.AutoLogoffNotifCmd)
                {
                    int iStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)iStatus;
                    // Reverses AutoLogoffReason2Str, so a reason element holding "1" becomes
                    // Timeout.
                    _reason = (AutoLogoffReasonEnum)GetXmlValueInt(abstracts, X_REASON);
                }
                else
                {
                    // The three-argument base Init marks the message as failed with Unknown
                    // endpoints when the command id is not AutoLogoffNotifCmd.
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
            }
        }

    }
}
