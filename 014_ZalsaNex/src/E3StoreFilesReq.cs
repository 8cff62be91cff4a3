/*
 * Carries a request under the store-files command id, and its only payload is a folder name. The
 * name travels as escaped JSON through GetJSON and InitFromJSON. In XML it sits under the
 * file-path tag, which GetXml writes after the command id and status and InitfromXmlInternal reads
 * back. Init prepares an outgoing request with a NoStatus result.
 */
using System;
using System.Web;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class E3StoreFilesReq : BaseMessage<E3StoreFilesReq>
    {
        /// <summary>
        /// Starts empty in the constructor and is replaced by Init, InitFromJSON or
        /// InitfromXmlInternal.
        /// </summary>
        public string FolderName;
        public E3StoreFilesReq()
        {
            CommandId = CapSureRemoteCmd.E3StoreFilesReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            FolderName = "";
        }
        /// <summary>
        /// Sets endpoints and the folder name for an outgoing request, and clears the status to
        /// NoStatus.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string foldername)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            FolderName = foldername;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        public string GetJSON()
        {
            string ret;
            // The folder name is escaped so backslashes and quotes stay valid JSON.
            ret = "{\"FolderName\":\"" + HttpUtility.JavaScriptStringEncode(FolderName) + "\"}";
            return ret;
        }
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool ret = false;

            try
            {
                // If the member is missing or cannot convert to a string, the exception is caught
                // and false is returned with FolderName unchanged.
                FolderName = (string)((dynamic)json_o).FolderName;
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

                // The folder name uses X_FILEPATH here, not X_PATH as in the worklist request. The
                // reader below must use the same tag.
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_FILEPATH, FolderName);

                ret = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any failure returns null rather than partial XML.
                ret = null;
            }

            return ret;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Only this command id loads the folder name. Any other id falls back to unknown
                // endpoints and a Fail result, and CommandId keeps cmd.
                if (CommandId == CapSureRemoteCmd.E3StoreFilesReqCmd)
                {
                    int aresult = 0;
                    aresult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)aresult;

                    FolderName = GetXmlValueString(abstracts, X_FILEPATH);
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
