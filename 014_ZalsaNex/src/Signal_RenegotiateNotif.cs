using System;

namespace ZalsaNex
{
	/// <summary>
	/// Renegotiation notice with no parameters of its own; the command ID alone carries its
	/// meaning.
	/// </summary>
	[Serializable]
	public class Signal_RenegotiateNotif : BaseMessage<Signal_RenegotiateNotif>
	{
		public Signal_RenegotiateNotif() : base()
		{
            //Initialize empty message with default parameter values
            this.CommandId = CapSureRemoteCmd.Signal_RenegotiateNotifCmd;
			this.SourceEndpoint = ApplicationEndpoint.Unknown;
			this.DestinationEndpoint = ApplicationEndpoint.Unknown;
		}    

		/// <summary>
		/// Only endpoints are set; the status stays as the base class leaves it.
		/// </summary>
		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
		{
			this.SourceEndpoint = sourceEndpoint;
			this.DestinationEndpoint = destinationEndpoint;
		}

        public override byte[] GetTransportByteStream()
		{
            return GetByteStream(this);
		}

        /// <remarks>
        /// We do not use builtin serializer for XML because the XMLSerializer's reflection-based optimization is disabled for security reasons
        /// https://msdn.microsoft.com/en-us/library/system.xml.serialization.xmlserializer%28v=vs.110%29.aspx#ShareSection
        /// </remarks>
        public override byte[] GetXml()
        {
            byte[] retByteArray = null;
            System.Xml.XmlDocument xmlDocument = null;
            System.Xml.XmlNode commandNode = null;
            try
            {
                //1. Create the XML tree in memory
                CreateInitialXml(ref xmlDocument, ref commandNode);

                //8. Add our parameters to the XML tree
                AddXmlElementLevel2(ref xmlDocument, ref commandNode, BaseMessage<Signal_RenegotiateNotif>.X_COMMAND_ID, CommandId2Str());

                //9. Create and return the byte array (.Save may throw - so need to call within a try block)
                retByteArray = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                retByteArray = null;
            }
            return retByteArray;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                // With no fields to read, the only check is that the command ID matches; any other
                // ID marks the message as failed.
                if (this.CommandId != CapSureRemoteCmd.Signal_RenegotiateNotifCmd)
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                //Clear parameters, etc as appropriate
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }

	}

}
