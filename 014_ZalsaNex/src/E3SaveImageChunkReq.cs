/*
 * Carries one chunk of an image file between application endpoints as a message that can be
 * written to and read from both JSON and XML. The constructor sets the chunk command id and empty
 * defaults. Init fills the payload and resets the status. GetXml and InitfromXmlInternal pair each
 * field with a fixed XML element, so a message written by one is restored by the other. Unlike
 * E3SaveImageReq, it also carries a file name and a total length alongside the chunk text.
 */
using System;
using System.Web;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class E3SaveImageChunkReq : BaseMessage<E3SaveImageChunkReq>
    {
        /// <summary>
        /// Sets the command id that InitfromXmlInternal later compares against, and gives every
        /// payload field an empty string or zero so the serializers never see null from a fresh
        /// instance.
        /// </summary>
        public E3SaveImageChunkReq() : base()
        {
            this.CommandId = CapSureRemoteCmd.E3SaveImageChunkReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            this.FolderName = "";
            this.FileChunkData = "";
            this.Extension = "";
            this.UID = "";
            this.FileName = "";
            this.TotalLength = 0;
        }
        /// <summary>
        /// Fills the payload but leaves CommandId as the constructor set it; status goes back to
        /// NoStatus so a reused instance does not keep an earlier result.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, String foldername,
            String filechunkdata, String extension, int totalLength, String uid, String filename)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.FolderName = foldername;
            this.FileChunkData = filechunkdata;
            this.Extension = extension;
            this.UID = uid;
            this.FileName = filename;
            this.TotalLength = totalLength;
            
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        /// <summary>
        /// Written as a bare JSON number and under the X_TAG2 XML element; stays zero until Init or
        /// one of the parse methods sets it.
        /// </summary>
        public int TotalLength;
        public String FolderName = "";
        public String FileChunkData = "";
        public String Extension = "";
        public String UID = "";
        public String FileName = "";

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        public String GetJSON()
        {
            // String values are escaped before concatenation; FileChunkData is expected to be
            // encoded text. TotalLength is written as a bare number, e.g. {"...","TotalLength":2048}.
            return
                "{\"FolderName\":\"" + HttpUtility.JavaScriptStringEncode(FolderName) +
                "\",\"FileChunkData\":\"" + HttpUtility.JavaScriptStringEncode(FileChunkData) +
                "\",\"Extension\":\"" + HttpUtility.JavaScriptStringEncode(Extension) +
                "\",\"UID\":\"" + HttpUtility.JavaScriptStringEncode(UID) +
                "\",\"FileName\":\"" + HttpUtility.JavaScriptStringEncode(FileName) +
                "\",\"TotalLength\":" + TotalLength + "}";
        }

        /// <summary>
        /// Runs the base parse first, then copies each member by dynamic access. If any access or
        /// cast throws, fields assigned before it keep their new values, later ones keep their old
        /// values, and false is returned.
        /// </summary>
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            Boolean ret_val = false;
            try
            {
                dynamic json = json_o;
                this.FolderName = (String)json.FolderName;
                this.FileChunkData = (String)json.FileChunkData;
                this.Extension = (String)json.Extension;
                this.UID = (String)json.UID;
                this.FileName = (String)json.FileName;
                this.TotalLength = (int)json.TotalLength;
                ret_val = true;
            }
            catch (System.Exception)
            {

            }
            return ret_val;
        }

        /// <summary>
        /// Elements are written in this order: command id, status, then the payload. Any exception
        /// discards the whole document and returns null, so callers must check for null before
        /// sending.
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
                AddXmlElementLevel2(ref xml_doc, ref xml_cmd_node, X_BYTES, FileChunkData);
                // Extension travels in X_IDENTIFIER and UID in X_TAG1; InitfromXmlInternal reads
                // the same element names, so renaming one side breaks the round trip.
                AddXmlElementLevel2(ref xml_doc, ref xml_cmd_node, X_IDENTIFIER, Extension);
                AddXmlElementLevel2(ref xml_doc, ref xml_cmd_node, X_TAG1, UID);
                // TotalLength is passed as an int and read back with GetXmlValueInt from the same
                // X_TAG2 element.
                AddXmlElementLevel2(ref xml_doc, ref xml_cmd_node, X_TAG2, TotalLength);
                AddXmlElementLevel2(ref xml_doc, ref xml_cmd_node, X_SHORTNAME, FileName);
                xml_out = XmlDocument2ByteArray(xml_doc);
            }
            catch
            {
                xml_out = null;
            }
            return xml_out;
        }

        /// <summary>
        /// CommandId is taken from cmd before the check. A non-matching command therefore keeps
        /// that id, while the three-argument Init marks the message as Fail.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.E3SaveImageChunkReqCmd)
                {
                    // The status is read as an integer and cast straight to
                    // CapSureRemoteCmdResult.
                    int stat = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)stat;
                    this.FolderName = GetXmlValueString(abstracts, X_PATH);
                    this.FileChunkData = GetXmlValueString(abstracts, X_BYTES);
                    this.Extension = GetXmlValueString(abstracts, X_IDENTIFIER);
                    this.UID = GetXmlValueString(abstracts, X_TAG1);
                    this.TotalLength = GetXmlValueInt(abstracts, X_TAG2);
                    this.FileName = GetXmlValueString(abstracts, X_SHORTNAME);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // If a read throws partway, the fields read so far stay in place and this Init
                // call sets the Fail result.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
