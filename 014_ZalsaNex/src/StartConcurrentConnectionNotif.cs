/*
 * Represents a notification with no payload beyond the command id and status shared by the
 * messages. Its JSON form is an empty object, its XML holds only those two elements, and reading
 * the XML back sets the command id and the status.
 */
using System;

namespace ZalsaNex
{
    [Serializable]
    public class StartConcurrentConnectionNotif : BaseMessage<StartConcurrentConnectionNotif>
    {
        public StartConcurrentConnectionNotif()
        {
            this.CommandId = CapSureRemoteCmd.StartConcurrentConnectionNotifCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public override byte[] GetTransportByteStream()
        {
            return this.GetByteStream(this);
        }

        /// <summary>
        /// Returns "{}" every time, because the message has no fields of its own.
        /// </summary>
        public string GetJSON()
        {
            var json = "{";
            json += "}";
            return json;
        }

        /// <summary>
        /// Only the base fields are read. Nothing inside the try can throw, so the method returns
        /// true whenever the base call returns.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            var success = false;
            try
            {
                success = true;
            }
            catch (Exception)
            {
            }
            return success;
        }

        /// <summary>
        /// Writes the command id and then the status. Any exception gives null instead of a partial
        /// array.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] xml_array = null;
            System.Xml.XmlDocument doc = null;
            System.Xml.XmlNode commandNode = null;

            try
            {
                this.CreateInitialXml(ref doc, ref commandNode);

                this.AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, this.CommandId2Str());
                this.AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, this.StatusResultId2Str());

                xml_array = this.XmlDocument2ByteArray(doc);
            }
            catch
            {
                xml_array = null;
            }
            return xml_array;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // cmd is stored before it is compared, so the check tests the value just assigned.
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.StartConcurrentConnectionNotifCmd)
                {
                    var StatusResultIdValue = this.GetXmlValueInt(abstracts, X_STATUS);
                    // The status integer is cast to the enum without a range check. Any other
                    // command, or an exception while reading, falls back to the Init overload
                    // taking a Fail result.
                    this.StatusResultId = (CapSureRemoteCmdResult)StatusResultIdValue;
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
    }
}
