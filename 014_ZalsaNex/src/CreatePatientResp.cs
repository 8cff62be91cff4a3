/*
 * Reply to a patient-creation request, returning a name and number with a status chosen by the
 * sender. Init sets every value, and GetXml writes the command id, status, name and number.
 * InitfromXmlInternal reads those values back only for CreatePatientRespCmd, and otherwise marks
 * the message Fail.
 */
using System;
using System.Xml.Linq;
using System.Xml;
namespace ZalsaNex
{
    [Serializable()]
    public class CreatePatientResp :
        BaseMessage<CreatePatientResp>
    {
        public string Name;
        public string Number;

        public CreatePatientResp()
        {
            CommandId = CapSureRemoteCmd.CreatePatientRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            Name = "";
            Number = "";
        }


        /// <summary>
        /// Unlike the request's Init, which always sets NoStatus, this one takes the status from
        /// the caller.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint,
                         ApplicationEndpoint destinationEndpoint,
                         CapSureRemoteCmdResult statusResultId,
                         string name,
                         string number)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            Name = name;
            Number = number;
        }


        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        /// <summary>
        /// If any step throws, the method returns null instead of a partial document.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] xml = null;
            XmlDocument doc = null;
            XmlNode commandNode = null;
            try
            {
                CreateInitialXml(ref doc, ref commandNode);

                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_NAME, Name);
                AddXmlElementLevel2(ref doc, ref commandNode, X_NUMBER, Number);

                xml = XmlDocument2ByteArray(doc);
            }
            catch
            {
                xml = null;
            }
            return xml;
        }
        protected override void InitfromXmlInternal(XElement abstracts, 
                                                    CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // The incoming command was stored just above, so this check tests the received
                // type rather than the constructor's default.
                if (CommandId == CapSureRemoteCmd.CreatePatientRespCmd)
                {
                    // The integer status is cast back to the enum.
                    int resText = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)resText;
                    Name = GetXmlValueString(abstracts, X_NAME);
                    Number = GetXmlValueString(abstracts, X_NUMBER);
                }
                else
                {
                    // A wrong command type resets the message to Unknown endpoints with a Fail
                    // status; an exception while reading takes the same path below.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                         CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                     CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
