/*
 * Carries three strings from one endpoint to another under the save-patient-worklist command id: a
 * folder name, text data and an extension. They travel as escaped JSON through GetJSON and
 * InitFromJSON, and as XML through GetXml and InitfromXmlInternal under the path, bytes and
 * identifier tags. The two XML methods must pair each field with the same tag, or a round trip
 * swaps or loses values. Init fills the fields for an outgoing request and sets the status to
 * NoStatus.
 */
using System;
using System.Web;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class E3SavePatientWorklistInfoReq : BaseMessage<E3SavePatientWorklistInfoReq>
    {
        /// <summary>
        /// The payload fields are public and start as empty strings. InitFromJSON and
        /// InitfromXmlInternal overwrite them in place on the same instance.
        /// </summary>
        public string FolderName = "";
        public string TextData = "";
        public string Extension = "";
        public E3SavePatientWorklistInfoReq()
        {
            CommandId = CapSureRemoteCmd.E3SavePatientWorklistInfoReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            FolderName = "";
            TextData = "";
            Extension = "";
        }
        /// <summary>
        /// Prepares an outgoing request: it sets endpoints and payload together and clears the
        /// status to NoStatus.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string foldername, string textdata, string extension)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            FolderName = foldername;
            TextData = textdata;
            Extension = extension;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            string ret;
            // Values are escaped as JSON string content before they are joined in.
            ret = "{\"FolderName\":\"" + HttpUtility.JavaScriptStringEncode(FolderName) + "\",\"TextData\":\"" + HttpUtility.JavaScriptStringEncode(TextData) + "\",\"Extension\":\"" + HttpUtility.JavaScriptStringEncode(Extension) + "\"}";
            return ret;
        }
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool ret = false;

            try
            {
                // The three members are read in order. If a later one is missing or will not
                // convert, the earlier fields keep their new values while the method still returns
                // false.
                FolderName = (string)((dynamic)json_o).FolderName;
                TextData = (string)((dynamic)json_o).TextData;
                Extension = (string)((dynamic)json_o).Extension;

                ret = true;
            }
            catch (Exception)
            {

            }
            return ret;
        }

        public override byte[] GetXml()
        {
            byte[] ret = null;
            XmlDocument xmlDoc = null;
            XmlNode xmlRoot = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref xmlRoot);

                // child1 -- Level2
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_COMMAND_ID, CommandId2Str());

                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_STATUS, StatusResultId2Str());

                // FolderName goes under X_PATH, TextData under X_BYTES and Extension under
                // X_IDENTIFIER. InitfromXmlInternal reads these same tags back.
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_PATH, FolderName);

                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_BYTES, TextData);

                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_IDENTIFIER, Extension);

                ret = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // An exception anywhere above returns null instead of a partly built document.
                ret = null;
            }

            return ret;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // The payload is loaded only for this request's command id. Any other id falls
                // back through the three-argument Init, not the five-argument one above, with
                // unknown endpoints and a Fail result.
                if (CommandId == CapSureRemoteCmd.E3SavePatientWorklistInfoReqCmd)
                {
                    int aresult = 0;
                    // The integer is cast to the enum without a range check, so a number with no
                    // named member is kept as is.
                    aresult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)aresult;

                    FolderName = GetXmlValueString(abstracts, X_PATH);
                    TextData = GetXmlValueString(abstracts, X_BYTES);
                    Extension = GetXmlValueString(abstracts, X_IDENTIFIER);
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
