/*
 * Sends a file's name and bytes in one binary payload. Init stores the endpoints, the byte array,
 * the name and a total length. GetByteArrayEncapsulation lays these out as an 8-byte length, a
 * 4-byte name length, the UTF-8 name and then the bytes, and hands the result to
 * ByteArrayEncapsulation. InitfromByteArrayEncapsulationInternal reads the same layout starting at
 * offset 0.
 */
using System;
using System.Text;
using ZalsaNex.Utilities;

namespace ZalsaNex
{
    [Serializable]
    public class TransferFileReq : BaseMessage<TransferFileReq>
    {
        public byte[] _BinaryMsg;

        public string _FileName;

        /// <summary>
        /// Sent as a separate 8-byte value, so it can differ from _BinaryMsg.Length; nothing here
        /// compares the two.
        /// </summary>
        public long _FullMsgLength;

        public TransferFileReq()
        {
            base.CommandId = DraneRenRemoteCmd.TransferFileReqCmd;
            base.SourceEndpoint = ApplicationEndpoint.Unknown;
            base.DestinationEndpoint = ApplicationEndpoint.Unknown;
            _BinaryMsg = new byte[0];
            // Default name, kept when Init receives a null or empty file name.
            _FileName = "temp.Unknown";
            _FullMsgLength = 0L;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, byte[] binmsg, string filename, long fullMsgLength)
        {
            base.SourceEndpoint = sourceEndpoint;
            base.DestinationEndpoint = destinationEndpoint;
            _BinaryMsg = binmsg;
            if (!string.IsNullOrEmpty(filename))
            {
                _FileName = filename;
            }

            _FullMsgLength = fullMsgLength;
            base.StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetByteArrayEncapsulation()
        {
            byte[] ret = null;
            try
            {
                byte[] bFileName = Encoding.UTF8.GetBytes(_FileName);
                // Example: the name a.bin (5 bytes) and 100 data bytes give 8 + 4 + 5 + 100 = 117
                // bytes, with the name at offset 12 and the data at 17.
                byte[] arrangedByteStream = new byte[_BinaryMsg.Length + 8 + 4 + bFileName.Length];
                BytewiseHelper.InsertInt64InByteArr(arrangedByteStream, _FullMsgLength, 0);
                BytewiseHelper.InsertIntInByteArr(arrangedByteStream, bFileName.Length, 8);
                Buffer.BlockCopy(bFileName, 0, arrangedByteStream, 12, bFileName.Length);
                Buffer.BlockCopy(_BinaryMsg, 0, arrangedByteStream, 12 + bFileName.Length, _BinaryMsg.Length);
                // The header is added by the base helper. Any exception before this point, such as
                // a null data array, makes the method return null.
                ret = ByteArrayEncapsulation(arrangedByteStream);
                return ret;
            }
            catch
            {
                return null;
            }
        }

        protected override void InitfromByteArrayEncapsulationInternal(byte[] bArray, DraneRenRemoteCmd cmd)
        {
            try
            {
                base.CommandId = cmd;
                if (base.CommandId == DraneRenRemoteCmd.TransferFileReqCmd)
                {
                    _FullMsgLength = BytewiseHelper.GetInt64FromByteArr(bArray, 0);
                    int fileNameLength = BytewiseHelper.GetIntFromByteArr(bArray, 8);
                    byte[] bFileName = new byte[fileNameLength];
                    Buffer.BlockCopy(bArray, 12, bFileName, 0, fileNameLength);
                    _FileName = Encoding.UTF8.GetString(bFileName);
                    // The data length is whatever remains after the name. A negative name length,
                    // or one longer than the payload, makes the allocation or copy throw, and the
                    // message is marked Fail.
                    _BinaryMsg = new byte[bArray.Length - 12 - fileNameLength];
                    Buffer.BlockCopy(bArray, 12 + fileNameLength, _BinaryMsg, 0, _BinaryMsg.Length);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
