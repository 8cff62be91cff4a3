/*
 * Generic base for the messages here: each subclass passes itself as T and sets CommandId in its
 * constructor. GetByteStream serializes the object, wraps those bytes with the same command id in
 * a TransportMessage, and serializes that envelope. GetObjectInstance undoes both layers.
 * StatusResultId is set through Init, and both protected fields travel inside the serialized
 * object.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace GM_WAMessage
{
    /// <summary>
    /// BinaryFormatter also requires this attribute on base types, so removing it makes serializing
    /// any subclass fail.
    /// </summary>
    [Serializable]
    public abstract class BaseMessage<T>
    {

        protected GM_WA_Command CommandId;
        protected GM_WAStatusResult StatusResultId;

        public abstract byte[] GetTransportByteStream();


        public GM_WA_Command GetCommandId()
        {
            return this.CommandId;
        }

        public GM_WAStatusResult GetStatusResult()
        {
            return this.StatusResultId;
        }

        public void Init(GM_WAStatusResult statusResultId)
        {
            this.StatusResultId = statusResultId;
        }

        public virtual T GetObjectInstance(byte[] msg)
        {
            TransportMessage myTransportMessage = (TransportMessage) SerializeMessage<TransportMessage>.ByteArray2Object(msg);
            // The second layer turns the envelope's Obj bytes into T. If the payload is another
            // type, the cast throws InvalidCastException, and the envelope's command id is never
            // compared with T.
            T respType = (T)SerializeMessage<T>.ByteArray2Object(myTransportMessage.Obj);
            
            return respType;
         
        }
        

        protected byte[] GetByteStream(T t)
        {
            byte[] myT = SerializeMessage<T>.Object2ByteArray(t);
            TransportMessage myTransportMessage = new TransportMessage();
            myTransportMessage.Init(CommandId, myT);
            byte[] mybytestream = SerializeMessage<TransportMessage>.Object2ByteArray(myTransportMessage);
            return mybytestream;
        }



    }




}
