using System;

namespace ZalsaNex
{
    /// <summary>
    /// Codes naming the proprietary content a BinaryMsg2 carries.
    /// </summary>
    public enum ProprietaryMessageCode
    {
        MERCURY_AUDIO
    }

    /// <summary>
    /// Raw bytes carried as a message of their own: the header (IsXml cleared) followed by the
    /// bytes unchanged.
    /// </summary>
    [Serializable]
    public class BinaryMsg2 : BaseMessage<BinaryMsg2>
    {
        public byte[] _bMsg;

        public ProprietaryMessageCode _MessageCode;
        public ProprietaryMessageCode _SubMessageCode;

        public BinaryMsg2()
        {
            base.SourceEndpoint = ApplicationEndpoint.Unknown;
            base.DestinationEndpoint = ApplicationEndpoint.Unknown;
            _bMsg = new byte[0];
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, byte[] binmsg,
                         ProprietaryMessageCode messageCode, ProprietaryMessageCode subMessageCode, CapSureRemoteCmd cmd)
        {
            base.SourceEndpoint = sourceEndpoint;
            base.DestinationEndpoint = destinationEndpoint;
            base.CommandId = cmd;
            _bMsg = binmsg;
            _MessageCode = messageCode;
            _SubMessageCode = subMessageCode;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetByteArrayEncapsulation()
        {
            return ByteArrayEncapsulation(_bMsg);
        }

        protected override void InitfromByteArrayEncapsulationInternal(byte[] bArray, CapSureRemoteCmd cmd)
        {
            base.CommandId = cmd;
            _bMsg = bArray;
        }
    }
}
