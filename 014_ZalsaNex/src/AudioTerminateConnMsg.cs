/*
 * Defines the message that ends an audio connection, carrying only a channel type integer besides
 * the common command id and status. Init fills it for sending and sets the status to NoStatus.
 * GetXml writes the command id, status and channel type. InitfromXmlInternal reads the status and
 * channel type back only when the incoming command matches.
 */
using System;
using System.Xml;

namespace ZalsaNex
{
    [Serializable()]
    public class AudioTerminateConnMsg : BaseMessage<AudioTerminateConnMsg>
    {
        public int _ChannelType;


        public AudioTerminateConnMsg()
        {
            CommandId      = CapSureRemoteCmd.AudioTerminateConnMsgCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;            
            // Zero stays the channel type until Init or XML parsing sets it.
            _ChannelType   = (int)0;
        }


        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, int ChannelType)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _ChannelType = ChannelType;
            // Status is reset to NoStatus on every Init, whatever it held before.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }


        public override byte[] GetTransportByteStream()
        {
            return (GetByteStream(this));
        }




        #region "Xml Initialization Routines"

        public override byte[] GetXml()
        {
            byte[] pArry = null;
            //
            XmlDocument xmlDoc = null;
            XmlNode     root   = null;
            //
            try
            {
                CreateInitialXml(ref xmlDoc, ref root);
                AddXmlElementLevel2(ref xmlDoc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref root, X_STATUS, StatusResultId2Str());
                // This element name must match the one InitfromXmlInternal reads, so writer and
                // reader change together.
                AddXmlElementLevel2(ref xmlDoc, ref root, X_AUDIO_CHAN_TYPE, _ChannelType);
                pArry = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                pArry = null;
            }
            return (pArry);   
        }


        override protected void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.AudioTerminateConnMsgCmd)
                {
                    int temp = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)temp;
                    _ChannelType   = GetXmlValueInt(abstracts, X_AUDIO_CHAN_TYPE);
                }
                else
                {
                    // Naming base.Init selects the overload that takes a result, because this
                    // class's own Init has an int channel type as its third parameter.
                    base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Parse errors fall back to the same Fail state as a wrong command.
                base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
        #endregion
    }
}
