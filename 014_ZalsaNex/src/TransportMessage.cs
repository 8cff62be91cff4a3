/*
 * Wraps a raw byte array with a command id and cannot produce a transport stream itself.
 */
using System;
using System.Net.Sockets;

namespace ZalsaNex
{
    [Serializable]
    public class TransportMessage : BaseMessage<TransportMessage>
    {
        public byte[] Obj;

        public TransportMessage()
        {
        }

        public void Init(DraneRenRemoteCmd commandId, byte[] obj)
        {
            base.CommandId = commandId;
            Obj = obj;
        }

        public override byte[] GetTransportByteStream()
        {
            // Calling this throws on every call.
            throw new Exception("Operation not allowed on TransportMessage");
        }
    }
}
