/*
 * Carries one chunk of a session file as a response message, with the file's identifiers, the
 * chunk text, the chunk's size and its position within the whole file. A sender fills it through
 * the constructor and Init, then serializes it as JSON with GetJSON or as XML with GetXml, while
 * GetTransportByteStream passes the object to the base class's GetByteStream. A receiver rebuilds
 * it with InitFromJSON or InitfromXmlInternal. The JSON member names and XML tags used for writing
 * must match those read back, so renaming one on only one side breaks round-tripping.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class E3GetSessionFileResp : BaseMessage<E3GetSessionFileResp>
    {
        public string _chunk;
        public int _chunkSize;
        public long _fileOffset;
        public long _fileSize;
        public string _uid = "";
        public string _folderName = "";
        public string _fileName = "";

        public E3GetSessionFileResp()
        {
            // Fixes the command id so the XML writer emits it and the check in InitfromXmlInternal
            // accepts the message; endpoints stay Unknown until Init is called.
            CommandId = CapSureRemoteCmd.E3GetSessionFileRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _uid = "";
            _folderName = "";
            _fileName = "";
            _chunk = "";
            _chunkSize = 0;
            _fileOffset = 0;
            _fileSize = 0;
        }

        /// <summary>
        /// Overwrites every payload field and the status in one call but leaves the command id set
        /// by the constructor. fileOffset and fileSize are longs, so positions beyond the int range
        /// fit, while chunkSize stays an int.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint,
        ApplicationEndpoint destinationEndpoint,
        CapSureRemoteCmdResult status,
        string uid,
        string foldername,
        string filename,
        string chunk,
        int chunkSize,
        long fileOffset,
        long fileSize)
        {

            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _uid = uid;
            _folderName = foldername;
            _fileName = filename;
            _chunk = chunk;
            _chunkSize = chunkSize;
            _fileOffset = fileOffset;
            _fileSize = fileSize;
            StatusResultId = status;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // Status is written as its numeric enum value, e.g. a result whose underlying value is
            // 0 appears as "Result":0, which InitFromJSON casts straight back to the enum.
            int tempstatus = (int)StatusResultId;
            // Strings are quoted and numbers left bare; every member name here is exactly one that
            // InitFromJSON reads.
            string jsOut = "{\"Result\":" + tempstatus + ",\"uid\":\"" + _uid + "\",\"FolderName\":\"" +
                   _folderName + "\",\"FileName\":\"" + _fileName + "\",\"chunk\":\"" +
                   _chunk + "\",\"chunkSize\":" + _chunkSize + ",\"fileOffset\":" + _fileOffset + ",\"fileSize\":" + _fileSize + "}";
            return jsOut;
        }

        public override bool InitFromJSON(Object json_o)
        {
            // The base call sits outside the try, so an exception it raises is not caught by this
            // method.
            base.InitFromJSON(json_o);

            bool retvalue = false;

            try
            {
                // With dynamic binding, a missing member or a wrong type throws at runtime; the
                // catch turns that into a false return, but fields assigned before the failing one
                // keep their new values.
                dynamic dynamicObject = json_o;

                StatusResultId = (CapSureRemoteCmdResult)dynamicObject.Result;
                _uid = (string)dynamicObject.uid;

                _folderName = (string)dynamicObject.FolderName;
                _fileName = (string)dynamicObject.FileName;
                _chunk = (string)dynamicObject.chunk;
                _chunkSize = (int)dynamicObject.chunkSize;
                _fileOffset = (long)dynamicObject.fileOffset;
                _fileSize = (long)dynamicObject.fileSize;

                retvalue = true;
            }
            catch (Exception)
            {
            }
            return retvalue;

        }

        public override byte[] GetXml()
        {
            byte[] UserByteStream = null;

            XmlDocument XmlDoc = null;
            XmlNode Root = null;

            try
            {
                CreateInitialXml(ref XmlDoc, ref Root);
                // Payload uses generic tags: chunkSize, fileOffset and fileSize go under X_TAG1,
                // X_TAG2 and X_TAG3 in that order, and InitfromXmlInternal reads them back by the
                // same tags, so the mapping must change on both sides together.
                AddXmlElementLevel2(ref XmlDoc, ref Root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref XmlDoc, ref Root, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref XmlDoc, ref Root, X_IDENTIFIER, _uid);
                AddXmlElementLevel2(ref XmlDoc, ref Root, X_PATH, _folderName);
                AddXmlElementLevel2(ref XmlDoc, ref Root, X_FULLNAME, _fileName);
                AddXmlElementLevel2(ref XmlDoc, ref Root, X_BYTES, _chunk);
                AddXmlElementLevel2(ref XmlDoc, ref Root, X_TAG1, _chunkSize);
                AddXmlElementLevel2(ref XmlDoc, ref Root, X_TAG2, _fileOffset);
                AddXmlElementLevel2(ref XmlDoc, ref Root, X_TAG3, _fileSize);
                UserByteStream = XmlDocument2ByteArray(XmlDoc);
            }
            catch
            {
                // Any failure while building yields null instead of a partly built document, so
                // callers must check for null.
                UserByteStream = null;
            }
            return UserByteStream;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Only a matching command id fills the payload; any other id, or any read error,
                // resets the message through the three-argument Init with unknown endpoints and a
                // Fail status.
                if (CommandId == CapSureRemoteCmd.E3GetSessionFileRespCmd)
                {
                    int temp = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)temp;
                    _uid = GetXmlValueString(abstracts, X_IDENTIFIER);

                    _folderName = GetXmlValueString(abstracts, X_PATH);
                    _fileName = GetXmlValueString(abstracts, X_FULLNAME);
                    _chunk = GetXmlValueString(abstracts, X_BYTES);
                    _chunkSize = GetXmlValueInt(abstracts, X_TAG1);
                    // Offset and size are read as longs to match the long values written by
                    // GetXml.
                    _fileOffset = GetXmlValueLong(abstracts, X_TAG2);
                    _fileSize = GetXmlValueLong(abstracts, X_TAG3);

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
