/*
 * Asks for the drawer lock state to change and carries a single flag. Init fills the endpoints and
 * the flag and sets the status to NoStatus. The flag then leaves as JSON, XML or the transport
 * byte stream and comes back through InitFromJSON or InitfromXmlInternal. Both readers reject bad
 * input only by catching exceptions.
 */
namespace ZalsaNex
{
    using System;
    using System.Xml;
    using System.Xml.Linq;
    using ZalsaNex;

	[Serializable]
	public class PdbDrawerLockStateChangeReq : BaseMessage<PdbDrawerLockStateChangeReq>
	{
        public bool _drawerLocked;

        public PdbDrawerLockStateChangeReq()
		{
            this.CommandId = CapSureRemoteCmd.PdbDrawerLockStateChangeReqCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this._drawerLocked = false;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, bool drawerLocked)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this._drawerLocked = drawerLocked;
            // The status is fixed to NoStatus whatever the caller does, so XML built after Init
            // always writes that value.
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }


        public string GetJSON()
        {
            string str;

            // ToLower turns "True" or "False" into JSON literals, so a locked drawer gives
            // {"DrawerLocked":true}.
            str = "{" + "\"DrawerLocked\":" + this._drawerLocked.ToString().ToLower() + "}";
            return str;
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool success = false;

            try
            {
                // If the explicit bool cast fails, the exception leaves success false and the flag
                // unchanged.
                this._drawerLocked = ((bool)json_o.DrawerLocked);
                success = true;
            }
            catch (System.Exception)
            {
            }

            return success;
        }

        public override byte[] GetXml()
        {
            byte[] bytes = null;
            XmlDocument xmlDoc = null;
            XmlNode domElement = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref domElement);

                AddXmlElementLevel2(ref xmlDoc, ref domElement, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref domElement, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref domElement, X_DRAWERLOCKED, _drawerLocked);

                bytes = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // A failed build yields null rather than an exception, so callers must test for
                // null.
                bytes = null;
            }

            return bytes;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // A command other than the drawer-lock request resets the object with unknown
                // endpoints and a Fail status instead of reading fields.
                if (CommandId == CapSureRemoteCmd.PdbDrawerLockStateChangeReqCmd)
                {
                    int statusResult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusResult;
                    _drawerLocked = GetXmlValueBool(abstracts, X_DRAWERLOCKED);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any exception while reading the status or the flag ends in the same Fail reset,
                // so callers detect bad input through StatusResultId.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
