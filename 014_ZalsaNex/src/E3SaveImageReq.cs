/*
 * Carries a whole image file, with its folder, extension and identifier, between application
 * endpoints as a message that can be written to and read from both JSON and XML. The constructor
 * sets the command id and empty defaults, and Init fills the payload and resets the status. GetXml
 * writes each field to a fixed XML element, and InitfromXmlInternal reads it back from the same
 * element. It uses the same element names as E3SaveImageChunkReq but has no X_TAG2 or X_SHORTNAME
 * fields.
 */
using System;
using System.Web;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class E3SaveImageReq : BaseMessage<E3SaveImageReq>
    {
        /// <summary>
        /// Sets the command id that InitfromXmlInternal checks, and empties every payload field so
        /// the serializers never see null from a fresh instance.
        /// </summary>
        public E3SaveImageReq() : base()
        {
            this.CommandId = CapSureRemoteCmd.E3SaveImageReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            this.FolderName = "";
            this.FileData = "";
            this.Extension = "";
            this.UID = "";
        }
        /// <summary>
        /// UID defaults to an empty string when omitted. CommandId is left as the constructor set
        /// it, and status is reset to NoStatus.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, String foldername,
            String filedata, String extension, String uid = "")
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.FolderName = foldername;
            this.FileData = filedata;
            this.Extension = extension;
            this.UID = uid;
            
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public String FolderName = "";
        /// <summary>
        /// Holds the file content as text; it is sent under X_BYTES in XML and as a JSON string.
        /// </summary>
        public String FileData = "";
        public String Extension = "";
        public String UID = "";

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        public String GetJSON()
        {
            // FileData is concatenated without escaping, so it must already be text that is
            // valid inside a JSON string.
            return
                "{\"FolderName\":\"" + HttpUtility.JavaScriptStringEncode(FolderName) +
                "\",\"FileData\":\"" + FileData +
                "\",\"Extension\":\"" + HttpUtility.JavaScriptStringEncode(Extension) +
                "\",\"UID\":\"" + HttpUtility.JavaScriptStringEncode(UID) + "\"}";
        }

        /// <summary>
        /// Runs the base parse first, then copies four members by dynamic access. A throw on any of
        /// them returns false and leaves the earlier assignments in place.
        /// </summary>
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            Boolean ret_val = false;
            try
            {
                dynamic json = json_o;
                this.FolderName = (String)json.FolderName;
                this.FileData = (String)json.FileData;
                this.Extension = (String)json.Extension;
                this.UID = (String)json.UID;
                ret_val = true;
            }
            catch (System.Exception)
            {

            }
            return ret_val;
        }

        /// <summary>
        /// Any exception while building the document returns null instead of a partial document, so
        /// callers must check for null.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] xml_out = null;
            XmlDocument xml_doc = null;
            XmlNode xml_cmd_node = null;

            try
            {
                CreateInitialXml(ref xml_doc, ref xml_cmd_node);
                AddXmlElementLevel2(ref xml_doc, ref xml_cmd_node, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xml_doc, ref xml_cmd_node, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xml_doc, ref xml_cmd_node, X_PATH, FolderName);
                // X_BYTES, X_IDENTIFIER and X_TAG1 must match the names read in
                // InitfromXmlInternal for a round trip to restore FileData, Extension and UID.
                AddXmlElementLevel2(ref xml_doc, ref xml_cmd_node, X_BYTES, FileData);
                AddXmlElementLevel2(ref xml_doc, ref xml_cmd_node, X_IDENTIFIER, Extension);
                AddXmlElementLevel2(ref xml_doc, ref xml_cmd_node, X_TAG1, UID);
                xml_out = XmlDocument2ByteArray(xml_doc);
            }
            catch
            {
                xml_out = null;
            }
            return xml_out;
        }

        /// <summary>
        /// CommandId is set from cmd first. A mismatched command therefore keeps that id while the
        /// three-argument Init marks the message as Fail.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.E3SaveImageReqCmd)
                {
                    int stat = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)stat;
                    this.FolderName = GetXmlValueString(abstracts, X_PATH);
                    this.FileData = GetXmlValueString(abstracts, X_BYTES);
                    this.Extension = GetXmlValueString(abstracts, X_IDENTIFIER);
                    this.UID = GetXmlValueString(abstracts, X_TAG1);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // A throw partway through reading leaves the fields read so far in place, and this
                // call sets the Fail result.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
