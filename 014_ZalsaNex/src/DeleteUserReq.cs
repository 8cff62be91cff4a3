/*
 * Carries a decimal user key, UserPk, for the DeleteUserReqCmd command. The JSON form holds only
 * the key. The XML form holds the command id, the status and the key, and InitfromXmlInternal
 * reads all three back by the same element names. An instance is built with defaults and then
 * filled by Init, InitFromJSON or the XML parse. If the command is wrong or parsing fails, the
 * fallback is a Fail result.
 */
using System;
using System.Xml.Linq;
using System.Xml;


namespace ZalsaNex
{
    [Serializable]
    public class DeleteUserReq : BaseMessage<DeleteUserReq>
    {

        /// <summary>
        /// Holds -1 from the constructor until Init, InitFromJSON or the XML parse supplies a key.
        /// </summary>
        public decimal UserPk;

        //simple constructor. call specific initform or initfromxml methods later on
        public DeleteUserReq() : base()
        {
            CommandId = CapSureRemoteCmd.DeleteUserReqCmd;

            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            UserPk = -1;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, decimal userpk)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            UserPk = userpk;
            // Init for a request always sets NoStatus, so the X_STATUS element written by GetXml
            // carries that value.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        //returns the entire packet serialized (since no prefixer is there as of now). 
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The decimal is joined to the text through its ToString, so a key of 42 gives
            // {"UserPk":42}.
            string ret_string = "{\"UserPk\":" + UserPk + "}";

            return ret_string;
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool ok = false;
            try
            {
                // A UserPk that is absent or not numeric throws inside the cast, so the method
                // returns false and leaves UserPk unchanged.
                UserPk = (decimal)json_o.UserPk;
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

            try
            {
                CreateInitialXml(ref XmlBinary, ref dataxmlbody);
                AddXmlElementLevel2(ref XmlBinary, ref dataxmlbody, X_COMMAND_ID, (CommandId2Str()));
                AddXmlElementLevel2(ref XmlBinary, ref dataxmlbody, X_STATUS, (StatusResultId2Str()));
                // The key is passed as a decimal, not as a preformatted string, and
                // GetXmlValueDecimal reads the same X_PK element back.
                AddXmlElementLevel2(ref XmlBinary, ref dataxmlbody, X_PK, UserPk);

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
                if (CommandId == CapSureRemoteCmd.DeleteUserReqCmd)
                {
                    int iresult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)iresult;
                    // Read after the status, so a failure here reaches the catch with
                    // StatusResultId already taken from the message.
                    UserPk = GetXmlValueDecimal(abstracts, X_PK);
                }
                else
                {
                    // Calls the inherited Init, not the key overload declared here, passing Fail
                    // and Unknown endpoints. CommandId stays at the mismatched value.
                    base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
