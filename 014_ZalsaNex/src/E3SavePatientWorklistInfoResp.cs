/*
 * Carries the reply to the save-patient-worklist request, and its only payload is a result code.
 * The result is written as an integer in JSON and as a status element in XML, and read back the
 * same two ways. GetTransportByteStream passes the object to the base GetByteStream.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class E3SavePatientWorklistInfoResp : BaseMessage<E3SavePatientWorklistInfoResp>
    {
        public E3SavePatientWorklistInfoResp()
        {
            CommandId = CapSureRemoteCmd.E3SavePatientWorklistInfoRespCmd;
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
            // The enum goes out as a bare integer, so a status whose underlying value is 0
            // produces {"Result":0}.
            string ret = "{\"Result\":" + aresult + "}";

            return ret;
        }
        public override bool InitFromJSON(object json_o)
        {
            // The base fields are read before Result. A missing or unconvertible Result is caught,
            // false is returned, and the previous status stays.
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
                // Failure while building the document returns null, never partial output.
                ret = null;
            }

            return ret;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.E3SavePatientWorklistInfoRespCmd)
                {
                    int aresult = 0;
                    aresult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)aresult;
                }
                else
                {
                    // A mismatched command id resets through Init to unknown endpoints and a Fail
                    // result. CommandId keeps the cmd that was passed in.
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
