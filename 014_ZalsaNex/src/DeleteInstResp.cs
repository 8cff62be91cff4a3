/*
 * Carries one status result for the DeleteInstRespCmd command, along with the inherited command id
 * and endpoints. A new instance starts with default values. It is then filled by Init,
 * InitFromJSON or the XML parse in InitfromXmlInternal, and emitted as JSON, as XML or as the
 * transport byte stream. The XML that GetXml writes holds the command id and the status, and the
 * status is the element InitfromXmlInternal reads back.
 */
using System;
using System.Xml.Linq;
using System.Xml;


namespace ZalsaNex
{
    [Serializable]
    public class DeleteInstResp : BaseMessage<DeleteInstResp>
    {

        //simple constructor. call specific initform or initfromxml methods later on
        public DeleteInstResp() : base()
        {
            // The constructor fixes the command id, but InitfromXmlInternal later overwrites it
            // with whatever command the parser passes in.
            CommandId = CapSureRemoteCmd.DeleteInstRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
        }

        //returns the entire packet serialized (since no prefixer is there as of now). 
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The enum is written as its integer, so a result whose value is 2 gives {"Result":2},
            // and InitFromJSON casts that number back.
            int resValue = (int)StatusResultId;
            return "{\"Result\":" + resValue + "}";
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            // Casting to object makes the base call bind at compile time instead of through the
            // dynamic binder. Its return value is ignored, so success depends only on reading
            // Result.
            base.InitFromJSON((object)json_o);
            bool ok = false;
            try
            {
                // If Result is absent or can't be converted, the exception is swallowed and false
                // is returned, and StatusResultId keeps its earlier value.
                StatusResultId = (CapSureRemoteCmdResult)json_o.Result;
                ok = true;
            }
            catch (Exception)
            {
                ok = false;
            }

            return ok;
        }

        public override byte[] GetXml()
        {
            byte[] rawRelease = null;
            XmlDocument XmlBinary = null;
            XmlNode dataxmlbody = null;

            // Any failure while building the document makes the method return null instead of
            // throwing, so callers must check for null.
            try
            {
                CreateInitialXml(ref XmlBinary, ref dataxmlbody);
                AddXmlElementLevel2(ref XmlBinary, ref dataxmlbody, X_COMMAND_ID, (CommandId2Str()));
                AddXmlElementLevel2(ref XmlBinary, ref dataxmlbody, X_STATUS, (StatusResultId2Str()));

                //Create release data
                rawRelease = XmlDocument2ByteArray(XmlBinary);

            }
            catch
            {
                rawRelease = null;
            }

            return rawRelease;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // For any other command nothing is parsed. CommandId keeps that other value, while
                // Init resets the endpoints to Unknown and the status to Fail.
                if (CommandId == CapSureRemoteCmd.DeleteInstRespCmd)
                {
                    int iresult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)iresult;
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // A failure while reading the status element ends in the same Fail state as a
                // mismatched command.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
