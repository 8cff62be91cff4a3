using System;
using ZalsaNex;

namespace MercuryAudio
{
    /// <summary>
    /// One buffer on the audio link: a 29-byte header (command, sequence number, number in the
    /// sequence, data length, the rest zero) followed by the data. The receiver copies the data
    /// from offset 29.
    /// </summary>
    public class BinaryMsg
    {
        public const int HEADER_SIZE = 29;

        public CapSureRemoteCmd CommandId;
        public int _sequenceNumber;
        public int _dataLength;
        public byte[] _bMsg;

        public bool InitOutgoingMsg(CapSureRemoteCmd Cmd, byte[] Data, int SequenceNumber, int TotalInSequence)
        {
            if (Data == null)
                return false;
            CommandId = Cmd;
            _sequenceNumber = SequenceNumber;
            _dataLength = Data.Length;
            _bMsg = new byte[HEADER_SIZE + Data.Length];
            BitConverter.GetBytes((int)Cmd).CopyTo(_bMsg, 0);
            BitConverter.GetBytes(SequenceNumber).CopyTo(_bMsg, 4);
            BitConverter.GetBytes(TotalInSequence).CopyTo(_bMsg, 8);
            BitConverter.GetBytes(Data.Length).CopyTo(_bMsg, 12);
            Buffer.BlockCopy(Data, 0, _bMsg, HEADER_SIZE, Data.Length);
            return true;
        }

        public bool InitIncomingMsg(byte[] Msg)
        {
            if (Msg == null || Msg.Length < HEADER_SIZE)
                return false;
            CommandId = (CapSureRemoteCmd)BitConverter.ToInt32(Msg, 0);
            _sequenceNumber = BitConverter.ToInt32(Msg, 4);
            _dataLength = BitConverter.ToInt32(Msg, 12);
            _bMsg = Msg;
            return true;
        }
    }
}
