/*
 * Carries a single path string in a request message and converts it to and from JSON text and an
 * XML byte array. The constructor starts with an empty path and the matching command id. Init sets
 * the endpoints, the path and a NoStatus result, and the XML reader restores both the status and
 * the path.
 */
using System;
using Newtonsoft.Json;

namespace ZalsaNex
{
    [Serializable]
    public class StartExternalVideoConfReq : BaseMessage<StartExternalVideoConfReq>
    {
        /// <summary>
        /// Empty after construction, and replaced by Init, InitFromJSON or the XML reader.
        /// </summary>
        public string _path;

        public StartExternalVideoConfReq()
        {
            this.CommandId = CapSureRemoteCmd.StartExternalVideoConfReqCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this._path = "";
        }

        /// <summary>
        /// Clears any earlier status to NoStatus and stores the path as given, including null.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string path)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this._path = path;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return this.GetByteStream(this);
        }

        /// <summary>
        /// Concatenates the path into a one-property object: a path of clip1 gives
        /// {"Path":"clip1"}, and a null path concatenates as empty, giving {"Path":""}.
        /// </summary>
        public string GetJSON()
        {
            var json = "{\"Path\":\"" + this._path + "\"}";
            return json;
        }

        /// <summary>
        /// Loads the base fields first, then reads Path through dynamic binding. If that throws,
        /// false is returned and the earlier path is kept.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            var success = false;
            try
            {
                this._path = json_o.Path;
                success = true;
            }
            catch (Exception)
            {
            }
            return success;
        }

        /// <summary>
        /// Writes command id, status and path in that order, with the path as the text of its own
        /// element. Any exception gives null.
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
                this.AddXmlElementLevel2(ref doc, ref commandNode, X_PATH, this._path);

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
                this.CommandId = cmd;

                // Only the external video request command is accepted. The status integer is cast
                // to the enum without a range check, and any other command or read exception falls
                // back to the Init overload taking a Fail result.
                if (this.CommandId == CapSureRemoteCmd.StartExternalVideoConfReqCmd)
                {
                    var StatusResultIdValue = this.GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)StatusResultIdValue;
                    this._path = this.GetXmlValueString(abstracts, X_PATH);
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
