using System;
using System.Web;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    //command to open the cle3d on spercified folder and file using e3api in ssCapSure
    [Serializable]
    public class E3OpenSessionFileReq : BaseMessage<E3OpenSessionFileReq> // ssCapSure receives this command
    {
        public string _folderName = "";
        public string _fileName = "";

        //Constructor
        public E3OpenSessionFileReq() : base()
        {
            // The command ID is fixed here so the receiver can route the message to this type.
            CommandId = CapSureRemoteCmd.E3OpenSessionFileReqCmd;// Apply Command ID based on the class being used.
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _folderName = "";
            _fileName = "";
        }

        //Additional Initialization Function
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string foldername, string filename)	// Data set function when sending
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _folderName = foldername;
            _fileName = filename;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        //Get the byte stream of the data to be transmitted
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this); // GetByteStream ( object )
        }

        //Get JSON String to post to ssRemote API
        public string GetJSON()
        {
            // Field values have quotes and backslashes escaped before concatenation. Both are
            // empty strings unless Init or a parser set them.
            return "{\"FolderName\":\"" + HttpUtility.JavaScriptStringEncode(_folderName) + "\",\"FileName\":\"" + HttpUtility.JavaScriptStringEncode(_fileName) + "\"}";
        }

        //Decryption from JSON
        public override bool InitFromJSON(Object json_o)		// json_o : parsed JSON object, accessed dynamically
        {
            // The base parse runs first; its result is ignored and only this method's own parse
            // decides the return value.
            base.InitFromJSON(json_o);
            bool isParseSuccessful = false;
            try
            {
                // Receive processing of Command I parse the variable size of the structure
                _folderName = (string)((dynamic)json_o).FolderName;
                _fileName = (string)((dynamic)json_o).FileName;
                isParseSuccessful = true;
            }
            catch (Exception)
            {
                //Do nothing
            }
            return isParseSuccessful;
        }

        //Generate byte array to store in xml for E3OpenSessionFileReq
        public override byte[] GetXml()
        {
            byte[] retByteArray = null;
            XmlDocument xmlDocument = null;
            XmlNode rootNode = null;
            try
            {
                //Create xml root
                CreateInitialXml(ref xmlDocument, ref rootNode);

                //Create xml node for different data
                AddXmlElementLevel2(ref xmlDocument, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDocument, ref rootNode, X_STATUS, StatusResultId2Str());
                // X_PATH carries the folder and X_FULLNAME the file name; InitfromXmlInternal
                // reads them back under the same keys.
                AddXmlElementLevel2(ref xmlDocument, ref rootNode, X_PATH, _folderName);
                AddXmlElementLevel2(ref xmlDocument, ref rootNode, X_FULLNAME, _fileName);

                //Convert XmlDocument to Byte Array
                retByteArray = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                // Any failure while building the XML gives null rather than a partial byte array,
                // so callers must check for null.
                retByteArray = null;
            }
            return retByteArray;
        }
 

        //Private function for InitfromXml that initializes data using XElement
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.E3OpenSessionFileReqCmd)
                {
                    int statusInt = GetXmlValueInt(abstracts, X_STATUS);
                    // The stored integer is cast straight to the enum, so a value with no matching
                    // member is kept as is.
                    StatusResultId = (CapSureRemoteCmdResult)statusInt;
                    _folderName = GetXmlValueString(abstracts, X_PATH);
                    _fileName = GetXmlValueString(abstracts, X_FULLNAME);
                }
                else
                {
                    // A mismatched command ID resets the message through the three-argument Init
                    // overload, marking it Fail rather than keeping partial data.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                //Handle Error
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }

    }

}
