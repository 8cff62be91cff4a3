/*
 * Answers a credentials-validation request with only a status result, under the command id
 * ValidateWindowsCredentialsRespCmd. Init sets the endpoints and status. The JSON pair carries the
 * status as the integer Result, and the XML pair carries command id and status elements. A failed
 * JSON read returns false, and a failed XML build returns null. A failed or mismatched XML read
 * falls back to Unknown endpoints and Fail through this class's own Init.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class ValidateWindowsCredentialsResp : BaseMessage<ValidateWindowsCredentialsResp>
    {
        public ValidateWindowsCredentialsResp()
            : base()
        {
            CommandId = CapSureRemoteCmd.ValidateWindowsCredentialsRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }


        public string GetJSON()
        {
            int st = (int)StatusResultId;
            // The enum is written as its number: a status whose underlying value is 2 gives
            // {"Result":2}, which InitFromJSON casts back to the enum.
            string json = "{\"Result\":" + st + "}";

            return json;
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool retValue = false;

            try
            {
                dynamic d = json_o;
                // If the cast of Result throws, the catch leaves retValue false and StatusResultId
                // unchanged.
                StatusResultId = (CapSureRemoteCmdResult)d.Result;
                retValue = true;
            }
            catch (Exception ex)
            {

            }
            return retValue;
        }


        public override byte[] GetXml()
        {
            byte[] retValue = null;
            XmlDocument xmlDoc = null;
            XmlNode rootNode = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref rootNode);

                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_STATUS, StatusResultId2Str());
                
                retValue = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                retValue = null;
            }

            return retValue;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // This is assigned before the check, and this class's Init does not touch
                // CommandId, so after a fallback CommandId still holds the received cmd.
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.ValidateWindowsCredentialsRespCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;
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
