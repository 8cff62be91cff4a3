/*
 * Reply to a file-chunk transfer, sent as XML. It carries a status together with the GUID, file
 * name and relative path; Init sets these and GetXml writes them as text elements.
 * InitfromXmlInternal reads all four back, or marks the message Fail on a wrong command id or any
 * read error.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using ZalsaNex.Utilities;

namespace ZalsaNex
{
    [Serializable]
    public class TransferFile2Resp : BaseMessage<TransferFile2Resp>
    {
        public Guid _id;

        public string _fileName;

        public string _relativePath;

        /// <summary>
        /// Name and path start as empty strings rather than null, so GetXml has text to write even
        /// before Init.
        /// </summary>
        public TransferFile2Resp()
        {
            base.CommandId = DraneRenRemoteCmd.TransferFile2RespCmd;
            base.SourceEndpoint = ApplicationEndpoint.Unknown;
            base.DestinationEndpoint = ApplicationEndpoint.Unknown;
            _id = default(Guid);
            _fileName = "";
            _relativePath = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, DraneRenRemoteCmdResult status, Guid id, string fileName, string relativePath)
        {
            base.SourceEndpoint = sourceEndpoint;
            base.DestinationEndpoint = destinationEndpoint;
            base.StatusResultId = status;
            _id = id;
            _fileName = fileName;
            _relativePath = relativePath;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] result = null;
            try
            {
                XmlDocument xmldoc = null;
                XmlNode xmlnode = null;
                CreateInitialXml(ref xmldoc, ref xmlnode);
                AddXmlElementLevel2(ref xmldoc, ref xmlnode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmldoc, ref xmlnode, X_STATUS, StatusResultId2Str());
                // The GUID goes out in its string form and comes back through GetXmlValueGuid.
                AddXmlElementLevel2(ref xmldoc, ref xmlnode, X_GUID, _id.ToString());
                AddXmlElementLevel2(ref xmldoc, ref xmlnode, X_NAME, _fileName);
                AddXmlElementLevel2(ref xmldoc, ref xmlnode, X_PATH, _relativePath);
                result = XmlDocument2ByteArray(xmldoc);
            }
            catch
            {
                result = null;
            }

            return result;
        }

        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                base.CommandId = cmd;
                if (base.CommandId == DraneRenRemoteCmd.TransferFile2RespCmd)
                {
                    // The status integer is cast to the enum without a range check.
                    int value = GetXmlValueInt(abstracts, X_STATUS);
                    base.StatusResultId = (DraneRenRemoteCmdResult)value;
                    // Fields are read in the order status, GUID, name, path. If a later read
                    // throws, the catch calls the base Init with Fail but does not reset fields
                    // already read here.
                    _id = GetXmlValueGuid(abstracts, X_GUID);
                    _fileName = GetXmlValueString(abstracts, X_NAME);
                    _relativePath = GetXmlValueString(abstracts, X_PATH);
                }
                else
                {
                    // Resolves to the base three-argument Init, because this class's Init takes
                    // six arguments.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
