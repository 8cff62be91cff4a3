/*
 * Carries the reply to an image-save command, and its only payload is a result code. The result
 * goes out as an integer in JSON through GetJSON and as a status element in XML through GetXml,
 * and InitFromJSON and InitfromXmlInternal read it back. GetTransportByteStream passes the whole
 * object to the base GetByteStream.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class E3SaveImageResp : BaseMessage<E3SaveImageResp>
    {
        public E3SaveImageResp()
        {
            CommandId = CapSureRemoteCmd.E3SaveImageRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            int aresult = (int)StatusResultId;
            // The enum is written as its integer value with no quotes, so a status whose
            // underlying value is 2 becomes {"Result":2}.
            string ret = "{\"Result\":" + aresult + "}";
            
            return ret;
        }
        public override bool InitFromJSON(object json_o)
        {
            // Base fields are read first. If Result is absent or cannot convert to the enum, the
            // exception is swallowed and false is returned, and StatusResultId is left unchanged.
            base.InitFromJSON(json_o);
            bool ret = false;

            try
            {
                StatusResultId = (CapSureRemoteCmdResult)((dynamic)json_o).Result;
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

                ret = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any failure while building the document returns null rather than partial bytes,
                // so callers must check for null.
                ret = null;
            }

            return ret;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.E3SaveImageRespCmd)
                {
                    int aresult = 0;
                    aresult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)aresult;
                }
                else
                {
                    // Any command id other than this reply's falls back to unknown endpoints and a
                    // Fail result. CommandId still keeps the value passed in as cmd.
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
