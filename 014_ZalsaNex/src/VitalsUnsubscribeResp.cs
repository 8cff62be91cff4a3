/*
 * Represents the reply to a vitals unsubscribe request, whose only content is a status result, and
 * moves it between the object and JSON or XML forms. GetJSON and GetXml both write the status as
 * its numeric value, and GetXml also writes the command id. InitFromJSON and InitfromXmlInternal
 * restore StatusResultId. Errors in parsing are caught rather than thrown: JSON parsing reports
 * false, and XML parsing calls Init with Unknown endpoints and a Fail result.
 */
using System;
using System.Xml.Linq;
using System.Xml;

namespace ZalsaNex
{
    [Serializable()]
    public class VitalsUnsubscribeResp : BaseMessage<VitalsUnsubscribeResp>
    {
        public VitalsUnsubscribeResp()
        {
            // The command id is set at construction, so every new instance serializes as this
            // reply even before any other field is set.
            CommandId = CapSureRemoteCmd.VitalsUnsubscribeRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The enum is serialized by its integer value. For example, a status of 1 yields
            // {"Result":1}.
            int status = (int)StatusResultId;
            string JsonData = "{\"Result\":" + status + "}";
            return JsonData;
        }

        public override Boolean InitFromJSON(object json_o)
        {
            // This call is not inside the try block, so a failure in the base parsing propagates,
            // and its return value is not used.
            base.InitFromJSON(json_o);
            var ret = false;
            try
            {
                // Result is read through dynamic binding. If the member is absent or does not
                // convert, the exception is swallowed, the status keeps its earlier value and
                // false is returned.
                StatusResultId = (CapSureRemoteCmdResult)((dynamic)json_o).Result;
                ret = true;
            }
            catch (Exception)
            {

            }

            return ret;

        }

        public override byte[] GetXml()
        {
            byte[] DataReturn = null;
            XmlDocument xmlDoc = null;
            XmlNode nodeRoot = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref nodeRoot);

                AddXmlElementLevel2(ref xmlDoc, ref nodeRoot, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref nodeRoot, X_STATUS, StatusResultId2Str());
                DataReturn = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Callers receive null, not a truncated document, when any step of building the
                // XML throws.
                DataReturn = null;
            }
            return DataReturn;
        }
		
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // CommandId is overwritten with the received command before the check, so the
                // comparison is made against what arrived.
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.VitalsUnsubscribeRespCmd)
                {
                    var result = GetXmlValueInt(abstracts, X_STATUS);
                    // The int is cast to the enum without validation, so out-of-range numbers pass
                    // through unchanged.
                    StatusResultId = (CapSureRemoteCmdResult)result;
                }
                else
                {
                    Init(
                            ApplicationEndpoint.Unknown,
                            ApplicationEndpoint.Unknown,
                            CapSureRemoteCmdResult.Fail
                        );
                }
            }
            catch
            {
                // Failure to read X_STATUS lands here and results in the same Fail reset as a
                // wrong command.
                Init(
                        ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail
                    );
            }
        }

    }
}
