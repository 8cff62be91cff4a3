/*
 * Carries one identifier string, uid, for the DeleteSnapshotNotifCmd command, beside the inherited
 * command id, endpoints and status. The JSON form holds only uid. The XML form holds the command
 * id, the status and uid, and InitfromXmlInternal reads those same elements back. An instance is
 * built empty and then filled by Init, InitFromJSON or the XML parse.
 */
using System;
using System.Xml.Linq;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class DeleteSnapshotNotif : BaseMessage<DeleteSnapshotNotif>
    {
        /// <summary>
        /// Starts as an empty string. It is stored under the X_IDENTIFIER element in XML and under
        /// the uid key in JSON.
        /// </summary>
        public string uid;

        //simple constructor. call specific initform or initfromxml methods later on
        public DeleteSnapshotNotif() : base()
        {
            CommandId = CapSureRemoteCmd.DeleteSnapshotNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            uid = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string _uid)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // This message sets NoStatus, so the status element that GetXml writes carries that
            // value rather than an outcome.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;

            uid = _uid;
        }

        //returns the entire packet serialized (since no prefixer is there as of now). 
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // Only uid goes into the JSON: for uid abc the output is {"uid":"abc"}, and the status
            // and endpoints are left out.
            var strjson = "{\"uid\":\"" + uid + "\"}";

            return strjson;
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool ok = false;
            try
            {
                // Any failure while reading or converting uid returns false, and uid then keeps
                // its earlier value.
                uid = (string)json_o.uid;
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
            System.Xml.XmlDocument XmlBinary = null;
            System.Xml.XmlNode dataxmlbody = null;

            try
            {
                CreateInitialXml(ref XmlBinary, ref dataxmlbody);
                AddXmlElementLevel2(ref XmlBinary, ref dataxmlbody, X_COMMAND_ID, (CommandId2Str()));
                AddXmlElementLevel2(ref XmlBinary, ref dataxmlbody, X_STATUS, (StatusResultId2Str()));

                // Written under X_IDENTIFIER, the same name InitfromXmlInternal reads uid from.
                AddXmlElementLevel2(ref XmlBinary, ref dataxmlbody, X_IDENTIFIER, uid);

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
                if (CommandId == CapSureRemoteCmd.DeleteSnapshotNotifCmd)
                {
                    int iresult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)iresult;
                    // The status is read before uid, so if reading uid throws, StatusResultId has
                    // already been replaced when the catch runs.
                    uid = GetXmlValueString(abstracts, X_IDENTIFIER);

                }
                else
                {
                    // The third argument is a result, not a string, so this call binds to an
                    // inherited Init overload and not to the uid overload declared above.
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
