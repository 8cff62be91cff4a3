/*
 * Carries two message strings as a ClearStethYesNoReqCmd message and converts it to and from JSON
 * and XML. Init sets endpoints and both strings and sets the status to NoStatus. GetXml writes
 * command id, status and both messages, and InitfromXmlInternal reads the same element names back.
 * JSON uses the keys Message1 and Message2.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class ClearStethYesNoReq : BaseMessage<ClearStethYesNoReq>
    {
        public string _message1;
        public string _message2;

        public const string DontTranslateString = "NoTrans";

        /// <summary>
        /// The message fields are not set here, so they stay null until Init or a parse fills them.
        /// </summary>
        public ClearStethYesNoReq()
        {
            CommandId = CapSureRemoteCmd.ClearStethYesNoReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string Message1, string Message2)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;

            _message1 = Message1;
            _message2 = Message2;

            // Each Init resets the status to NoStatus.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }


        public override byte[] GetTransportByteStream()
        {
            return (GetByteStream(this));
        }

        /// <summary>
        /// Both helpers write an enum as its decimal integer, so a value of 3 becomes "3".
        /// </summary>
        private string ClearStethErrorEnum2Str(ClearStethErrorEnum reason)
        {
            return ((int)reason).ToString();
        }

        private string ClearStethErrorSource2Str(ErrorSource Source)
        {
            return ((int)Source).ToString();
        }

        public string GetJSON()
        {
            // For Message1 Ok and Message2 Go the result is {"Message1":"Ok","Message2":"Go"}.
            string json_str;

            //Build JSON formatted object
            json_str = "{\"Message1\":\"" + _message1 + "\",\"Message2\":\"" + _message2 + "\"}";
            return (json_str);
        }


        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);

            bool Success = false;
            try
            {
                // The dynamic values are converted to string at runtime; if a read or conversion
                // throws, false is returned and _message1 may already be set.
                dynamic json = json_o;

                _message1 = json.Message1;
                _message2 = json.Message2;

                Success = true;
            }
            catch (Exception)
            {

            }

            return (Success);
        }

        public override byte[] GetXml()
        {
            byte[] XmlStream = null;
            XmlDocument XmlDoc = null;
            XmlNode RootXmlDocNode = null;


            // Any exception while building the document gives null instead of bytes.
            try
            {
                CreateInitialXml(ref XmlDoc, ref RootXmlDocNode);

                AddXmlElementLevel2(ref XmlDoc, ref RootXmlDocNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref XmlDoc, ref RootXmlDocNode, X_STATUS, StatusResultId2Str());

                AddXmlElementLevel2(ref XmlDoc, ref RootXmlDocNode, X_MESSAGE1, _message1);
                AddXmlElementLevel2(ref XmlDoc, ref RootXmlDocNode, X_MESSAGE2, _message2);

                XmlStream = XmlDocument2ByteArray(XmlDoc);
            }
            catch
            {
                XmlStream = null;
            }

            return (XmlStream);
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // Only a ClearStethYesNoReqCmd id fills the fields; anything else, or a read
                // failure, calls the three-argument Init overload with Fail.
                if (CommandId == (CapSureRemoteCmd.ClearStethYesNoReqCmd))
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;

                    _message1 = GetXmlValueString(abstracts, X_MESSAGE1);
                    _message2 = GetXmlValueString(abstracts, X_MESSAGE2);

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

            return;
        }

    }
}
