/*
 * Notifies a peer that a group name changed, carrying only the new name. It is filled with Init
 * before sending and written by GetXml as the command id plus one group-name element;
 * InitfromXmlInternal reads that element back when the command matches.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GroupNameChangedMsg : BaseMessage<GroupNameChangedMsg>
    {
        /// <summary>
        /// Stays null until Init or the XML reader sets it, since the constructor does not assign
        /// it.
        /// </summary>
        public string newGroupName;

        public GroupNameChangedMsg()
        {
            // Constructor sets command and default endpoints
            CommandId = CapSureRemoteCmd.GroupNameChangedMsg;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string newName)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            newGroupName = newName;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] rvalue = null;

            XmlDocument doc = null;
            XmlNode rootNode = null;

            try
            {
                CreateInitialXml(ref doc, ref rootNode);

                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());          
                AddXmlElementLevel2(ref doc, ref rootNode, X_GROUPNAME, newGroupName);

                rvalue = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any exception while building the document yields null rather than a partial byte
                // array.
                rvalue = null;
            }

            return rvalue;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // A different command id is not parsed; Init is called with Unknown endpoints and
                // a Fail result instead, as it is when reading throws.
                if (CommandId == CapSureRemoteCmd.GroupNameChangedMsg)
                {
                    newGroupName = GetXmlValueString(abstracts, X_GROUPNAME);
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
