/*
 * Defines the notification that carries a single integer lock level, in both a JSON form and an
 * XML form. Init sets the endpoints and the level and always marks the status NoStatus. GetJSON
 * and InitFromJSON handle the JSON side. GetXml writes the command id, status and level, and
 * InitfromXmlInternal reads the status and then the level back when the command matches. Any
 * decoding failure falls back to Unknown endpoints with a Fail status.
 */
using System;
using System.Xml;

namespace ZalsaNex
{
    public class SendLockLevelSettingsNotif : BaseMessage<SendLockLevelSettingsNotif>
    {
        /// <summary>
        /// Starts at 0 and changes only through Init, InitFromJSON or the XML decoder.
        /// </summary>
        public int _lockLevel;
        

        public SendLockLevelSettingsNotif()
            : base()
        {
            this.CommandId = CapSureRemoteCmd.SendLockLevelSettingsNotifCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this._lockLevel = 0;
        }

        /// <summary>
        /// The status is forced to NoStatus whatever the caller passed, since a notification
        /// carries no result.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, int lockLevel, bool isLevelLocked)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            
            this._lockLevel = lockLevel;
            
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        public string GetJSON()
        {
            // A lock level of 3 gives {"LockLevel":3}; nothing else is serialized in this form.
            return "{\"LockLevel\":" + _lockLevel.ToString() + "}";
        }
        public override bool InitFromJSON(object json_o)
        {
            // The base state is read before the level, so a missing LockLevel still leaves
            // whatever the base call set.
            base.InitFromJSON(json_o);
            bool bStatus = false;
            try
            {
                // The dynamic member lookup throws if LockLevel is absent or cannot convert to
                // int; the catch then leaves _lockLevel unchanged and the method returns false.
                this._lockLevel = ((dynamic)json_o).LockLevel;
                bStatus = true;
            }
            catch (Exception)
            {
            }
            return bStatus;
        }
        public override byte[] GetXml()
        {
            byte[] streamBytes;
            XmlDocument xmlDoc = null;
            XmlNode xmlRoot = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref xmlRoot);
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_STATUS, StatusResultId2Str());

                // The level is written after the command id and status, which is the same order
                // the decoder reads them.
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_LOCKLEVEL, _lockLevel);

                streamBytes = XmlDocument2ByteArray(xmlDoc);
            }
            catch (Exception )
            {
                streamBytes = null;
            }
            return streamBytes;
        }
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.SendLockLevelSettingsNotifCmd)
                {
                    int tempint = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)tempint;

                    // The level is read only after the status read succeeds; if the status throws,
                    // the catch path runs and the level is never read.
                    this._lockLevel = GetXmlValueInt(abstracts, X_LOCKLEVEL);
                }
                else
                {
                    // This three-argument Init resolves to an inherited overload, because this
                    // class's own Init takes four arguments.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch (Exception)
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
        
    }
}
