/*
 * Status notification with no payload of its own: only the command id and status result travel.
 * The constructor sets the command id and unknown endpoints. GetXml writes those two values and
 * InitfromXmlInternal reads the status back, while the JSON form is an empty object.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class ECGStatusNotif : BaseMessage<ECGStatusNotif>
    {
        public ECGStatusNotif()
        {
            CommandId           = CapSureRemoteCmd.ECGStatusNotifCmd;
            SourceEndpoint      = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        // Binary **************************************
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        // JSON ****************************************
        public string GetJSON()
        {
           // No field of this class is written, so the object is empty.
           return "{" + "}";
        }

        public override bool InitFromJSON(object json_o)
        {
            // Base parsing runs first. The try body cannot throw, so this returns true unless the
            // base call throws, whatever the JSON holds.
            base.InitFromJSON(json_o);
            bool    result  = false;

            try
            {
                result = true;
            }
            catch (Exception e)
            {
            }
            return result;
        }

        // XML *************************
        public override byte[] GetXml()
        {
            byte[] retVal = null;
            XmlDocument doc = null;
            XmlNode commandNode = null;

            try
            {
                // Only the command id and status are written, and any exception while building
                // yields null.
                CreateInitialXml(ref doc, ref commandNode);
                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                retVal = XmlDocument2ByteArray(doc);
            }
            catch
            {
                retVal = null;
            }
            return retVal;
        }

        // **********************************
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // Only the status notification command is accepted. Another command, or a throw
                // while reading the status, goes through the three-argument Init with Fail, and
                // the status integer is cast to the enum unchecked.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.ECGStatusNotifCmd)
                {
                    int temp = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId  = (CapSureRemoteCmdResult)temp;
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
