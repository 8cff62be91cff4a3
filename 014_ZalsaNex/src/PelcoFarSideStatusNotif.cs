/*
 * Carries one enabled flag as a status notification. Init sets the endpoints and the flag and sets
 * the status to NoStatus. The flag is written through GetXml or the transport byte stream and read
 * back through InitfromXmlInternal. This class produces only XML and the transport byte stream.
 */
namespace ZalsaNex
{
    using System;
    using System.Xml;
    using System.Xml.Linq;
    using ZalsaNex;

	[Serializable]
	public class PelcoFarSideStatusNotif : BaseMessage<PelcoFarSideStatusNotif>
	{
        public bool _enabled;

        public PelcoFarSideStatusNotif()
		{
            this.CommandId = CapSureRemoteCmd.PelcoFarSideStatusNotifCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            // Disabled is the state of a notification built without Init.
            this._enabled = false;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, bool enabled)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this._enabled = enabled;
            // The status is fixed to NoStatus for every notification built through Init.
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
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
                // The flag is stored under X_ENABLED and InitfromXmlInternal reads the same
                // element, so both must change together.
                AddXmlElementLevel2(ref xmlDoc, ref domElement, X_ENABLED, _enabled);

                bytes = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // A failed build is signalled by null rather than by an exception.
                bytes = null;
            }

            return bytes;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // A command other than this notification's resets the object with unknown
                // endpoints and a Fail status instead of reading the flag.
                if (CommandId == CapSureRemoteCmd.PelcoFarSideStatusNotifCmd)
                {
                    int statusResult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusResult;
                    _enabled = GetXmlValueBool(abstracts, X_ENABLED);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Exceptions from reading the status or the flag end in the same Fail reset.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
