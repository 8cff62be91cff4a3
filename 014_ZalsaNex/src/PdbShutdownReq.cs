/*
 * Asks the receiver to shut down after a delay given in seconds. Init sets the endpoints and the
 * delay and sets the status to NoStatus. The delay is then written as JSON, XML or transport bytes
 * and read back through InitFromJSON or InitfromXmlInternal. There, a failed read is reported by a
 * false return or a Fail status rather than by an exception.
 */
namespace ZalsaNex
{
    using System;
    using System.Xml;
    using System.Xml.Linq;
    using ZalsaNex;

    [Serializable]
	public class PdbShutdownReq : BaseMessage<PdbShutdownReq>
	{
        public int _secondsUntilShutdown;

        public PdbShutdownReq()
		{
            this.CommandId = CapSureRemoteCmd.PdbShutdownReqCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            // Zero is the delay for a request built without Init.
            this._secondsUntilShutdown = 0;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, int secondsUntilShutdown)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            // No range check is made, so zero or negative counts pass through unchanged to every
            // output.
            this._secondsUntilShutdown = secondsUntilShutdown;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }


        public string GetJSON()
        {
            string str;

            // ToLower has no effect on the digits: a delay of 30 becomes
            // {"SecondsUntilShutdown":30}, written as an unquoted JSON number.
            str = "{" + "\"SecondsUntilShutdown\":" + this._secondsUntilShutdown.ToString().ToLower() + "}";
            return str;
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool success = false;

            try
            {
                // If the int cast fails, success stays false and the previous delay stays in
                // place.
                this._secondsUntilShutdown = (int)json_o.SecondsUntilShutdown;
                success = true;
            }
            catch (System.Exception)
            {
            }

            return success;
        }

        public override byte[] GetXml()
        {
            byte[] bytes = null;
            XmlDocument xmlDoc = null;
            XmlNode domElement = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref domElement);

                AddXmlElementLevel2(ref xmlDoc, ref domElement, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref domElement, X_STATUS, StatusResultId2Str());
                // The delay is stored under X_SECONDS and read back from the same element in
                // InitfromXmlInternal, so the two names must stay matched.
                AddXmlElementLevel2(ref xmlDoc, ref domElement, X_SECONDS, _secondsUntilShutdown);

                bytes = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                bytes = null;
            }

            return bytes;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // Only this request's command is parsed; any other command resets the object with
                // unknown endpoints and a Fail status.
                if (CommandId == CapSureRemoteCmd.PdbShutdownReqCmd)
                {
                    int statusResult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusResult;
                    _secondsUntilShutdown = GetXmlValueInt(abstracts, X_SECONDS);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Exceptions from the reads end in the same Fail reset instead of propagating.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
