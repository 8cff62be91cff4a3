/*
 * Envelope used by BaseMessage: Init stores a command id and the inner message bytes in Obj, and
 * the whole envelope is then serialized around them. Until Init runs, CommandId stays InvalidCmd.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using MelreFen;

namespace GM_WAMessage
{   
    [Serializable]
    public class TransportMessage:BaseMessage<TransportMessage>
    {

        public byte[] Obj;


        public TransportMessage()
        { 
        }

        public void Init(GM_WA_Command commandId, byte[] obj)
        {
            CommandId = commandId;
            Obj = obj;
        }

        /// <summary>
        /// Unwraps only the envelope layer; Obj stays as raw bytes for the caller to deserialize
        /// with the matching message type.
        /// </summary>
        public override TransportMessage GetObjectInstance(byte[] msg)
        {
            TransportMessage respType = (TransportMessage)SerializeMessage<TransportMessage>.ByteArray2Object(msg);

            return respType;
        }

        public override byte[] GetTransportByteStream()
        {

            // Always throws, so an envelope is never wrapped in another envelope; its bytes come
            // from BaseMessage.GetByteStream serializing it directly.
            throw new System.Exception("Operation not allowed on TransportMessage");
            
        }




    }


   
}
