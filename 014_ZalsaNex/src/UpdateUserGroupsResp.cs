/*
 * Builds and reads the reply to an update-user-groups request, which carries only a result status.
 * The constructor sets the command id, and Init sets the status and endpoints. GetXml and GetJSON
 * write the status as an integer, and InitFromJSON and InitfromXmlInternal read it back.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [System.SerializableAttribute()]
    public class UpdateUserGroupsResp : BaseMessage<UpdateUserGroupsResp>
    {
        public UpdateUserGroupsResp()
        {
            CommandId = DraneRenRemoteCmd.UpdateUserGroupsRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        /// <summary>
        /// Leaves CommandId as set by the constructor or by parsing.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, DraneRenRemoteCmdResult status)
        {
            StatusResultId = status;
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// The status is written as its integer, so a status of 1 gives {"Result":1}.
        /// </summary>
        public string GetJSON()
        {
            int iResult = (int)StatusResultId;
            string result = "{\"Result\":" + iResult + "}";
            return result;
        }

        /// <summary>
        /// Returns true only when Result was read and cast without an exception. A missing field
        /// throws inside the try, and the method then returns false.
        /// </summary>
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool isdataerror = false;
            try
            {
                dynamic abstracts = json_o;
                StatusResultId = (DraneRenRemoteCmdResult)abstracts.Result;
                isdataerror = true;
            }
            catch (Exception exc)
            {
            }
            return isdataerror;
        }

        /// <summary>
        /// Writes the command id followed by the status. Any failure while building returns null
        /// instead of throwing.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] bytes = null;
            // Create the root document and add the container and a new item node
            XmlDocument doc = null;
            XmlNode command_node = null;
            try
            {
                CreateInitialXml(ref doc, ref command_node);
                AddXmlElementLevel2(ref doc, ref command_node, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref command_node, X_STATUS, StatusResultId2Str());
                bytes = XmlDocument2ByteArray(doc);
            }
            catch
            {
                bytes = null;
            }
            finally
            {
            }
            return bytes;
        }

        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Reads the status only for the matching command id; any other id resets the
                // message to Fail with unknown endpoints.
                if (CommandId == DraneRenRemoteCmd.UpdateUserGroupsRespCmd)
                {
                    int tempStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)tempStatus;
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // A missing or unparsable status element also lands here, so a bad reply reads as
                // Fail rather than throwing.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
