/*
 * Carries one chunk of a file in a binary payload rather than XML. Init records the file metadata
 * and a slice of a caller's buffer. GetByteArrayEncapsulation writes the header, a 28-byte fixed
 * block of lengths, the GUID, name and path text, and then the slice.
 * InitfromByteArrayEncapsulationInternal reads the same layout back from a payload that starts at
 * the fixed block, so both sides must agree on the offsets 0, 8, 16, 20, 24 and 28.
 */
using System;
using System.Text;
using ZalsaNex.Utilities;

namespace ZalsaNex
{
    [Serializable]
    public class TransferFile2Req : BaseMessage<TransferFile2Req>
    {
        public string _fileName;

        public string _relativePath;

        /// <summary>
        /// After Init this is the caller's array itself, not a copy, so its contents must stay
        /// unchanged until the message is encoded. After parsing it holds exactly the chunk bytes.
        /// </summary>
        public byte[] _chunk;

        public long _chunkFileIndex;

        public Guid _id;

        public long _fileLength;

        /// <summary>
        /// Start and length of the slice of _chunk to send; they are set only by Init and used only
        /// when encoding.
        /// </summary>
        private int _chunkOffset;

        private int _chunkLength;

        public TransferFile2Req()
        {
            base.CommandId = DraneRenRemoteCmd.TransferFile2ReqCmd;
            base.SourceEndpoint = ApplicationEndpoint.Unknown;
            base.DestinationEndpoint = ApplicationEndpoint.Unknown;
            _chunk = new byte[0];
            _chunkFileIndex = 0L;
            _id = default(Guid);
            _fileLength = 0L;
            _fileName = "";
            _relativePath = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string fileName, string relativePath, byte[] chunk, int chunkLength, int chunkOffset, long chunkFileIndex, Guid id, long fileLength)
        {
            base.SourceEndpoint = sourceEndpoint;
            base.DestinationEndpoint = destinationEndpoint;
            _fileName = fileName;
            _relativePath = relativePath;
            _chunk = chunk;
            _chunkLength = chunkLength;
            _chunkOffset = chunkOffset;
            _chunkFileIndex = chunkFileIndex;
            _id = id;
            _fileLength = fileLength;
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
                // Guid.ToString uses the 36-character hyphenated form, so the GUID text is 36
                // bytes in UTF-8.
                byte[] guidByteArr = Encoding.UTF8.GetBytes(_id.ToString());
                byte[] fileNameByteArr = Encoding.UTF8.GetBytes(_fileName);
                byte[] relativePathByteArr = Encoding.UTF8.GetBytes(_relativePath);
                // The fixed block holds 8 bytes of file length, 8 bytes of chunk index, then three
                // 4-byte lengths for GUID, name and path. Example: name a.txt and an empty path
                // give 28 + 36 + 5 + 0 = 69 bytes before the chunk.
                int encapsulationLength = 28 + guidByteArr.Length + fileNameByteArr.Length + relativePathByteArr.Length;
                // The header is built for the whole payload, meaning the fixed block plus the text
                // plus the chunk. With a 1000-byte chunk in the example above, it receives 1069.
                byte[] messageHeadLength = messageHeader.ToArray(encapsulationLength + _chunkLength);
                ret = new byte[messageHeadLength.Length + encapsulationLength + _chunkLength];
                // All offsets are measured from the end of the header. Continuing the example with
                // header length H: the GUID starts at H+28, the name at H+64, and the path and
                // chunk both at H+69 because the path is empty.
                int OFFSET_FILE_LENGTH = messageHeadLength.Length;
                int OFFSET_FILE_INDEX = OFFSET_FILE_LENGTH + 8;
                int OFFSET_FILE_GUID_LENGTH = OFFSET_FILE_LENGTH + 16;
                int OFFSET_FILE_NAME_LENGTH = OFFSET_FILE_LENGTH + 20;
                int OFFSET_RELATIVE_PATH_LENGTH = OFFSET_FILE_LENGTH + 24;
                int GUID_OFFSET = OFFSET_FILE_LENGTH + 28;
                int FILE_NAME_OFFSET = GUID_OFFSET + guidByteArr.Length;
                int RELATIVE_PATH_OFFSET = FILE_NAME_OFFSET + fileNameByteArr.Length;
                Buffer.BlockCopy(messageHeadLength, 0, ret, 0, messageHeadLength.Length);
                ZalsaNex.Utilities.BytewiseHelper.InsertInt64InByteArr(ret, _fileLength, OFFSET_FILE_LENGTH);
                ZalsaNex.Utilities.BytewiseHelper.InsertInt64InByteArr(ret, _chunkFileIndex, OFFSET_FILE_INDEX);
                ZalsaNex.Utilities.BytewiseHelper.InsertIntInByteArr(ret, guidByteArr.Length, OFFSET_FILE_GUID_LENGTH);
                ZalsaNex.Utilities.BytewiseHelper.InsertIntInByteArr(ret, fileNameByteArr.Length, OFFSET_FILE_NAME_LENGTH);
                ZalsaNex.Utilities.BytewiseHelper.InsertIntInByteArr(ret, relativePathByteArr.Length, OFFSET_RELATIVE_PATH_LENGTH);
                Buffer.BlockCopy(guidByteArr, 0, ret, GUID_OFFSET, guidByteArr.Length);
                Buffer.BlockCopy(fileNameByteArr, 0, ret, FILE_NAME_OFFSET, fileNameByteArr.Length);
                Buffer.BlockCopy(relativePathByteArr, 0, ret, RELATIVE_PATH_OFFSET, relativePathByteArr.Length);
                // Only _chunkLength bytes starting at _chunkOffset are copied, so Init can be
                // given a larger buffer. A range past the end of _chunk makes BlockCopy throw, and
                // the method returns null.
                Buffer.BlockCopy(_chunk, _chunkOffset, ret, messageHeadLength.Length + encapsulationLength, _chunkLength);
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
                if (base.CommandId == DraneRenRemoteCmd.TransferFile2ReqCmd)
                {
                    // Offsets here start at 0, so bArray is the payload without the header; they
                    // match the offsets written above minus the header length.
                    _fileLength = ZalsaNex.Utilities.BytewiseHelper.GetInt64FromByteArr(bArray, 0);
                    _chunkFileIndex = ZalsaNex.Utilities.BytewiseHelper.GetInt64FromByteArr(bArray, 8);
                    int guidLength = ZalsaNex.Utilities.BytewiseHelper.GetIntFromByteArr(bArray, 16);
                    int nameLength = ZalsaNex.Utilities.BytewiseHelper.GetIntFromByteArr(bArray, 20);
                    int pathLength = ZalsaNex.Utilities.BytewiseHelper.GetIntFromByteArr(bArray, 24);
                    int index = 28;
                    int nameIndex = index + guidLength;
                    int pathIndex = nameIndex + nameLength;
                    // A negative or oversized length from the stream makes the allocation or the
                    // copy throw, which lands in the catch and marks the message Fail.
                    byte[] guidByteArr = new byte[guidLength];
                    Buffer.BlockCopy(bArray, index, guidByteArr, 0, guidLength);
                    // Constructing the Guid throws if the text is not a valid GUID, with the same
                    // Fail result.
                    _id = new Guid(Encoding.UTF8.GetString(guidByteArr));
                    byte[] nameByteArr = new byte[nameLength];
                    Buffer.BlockCopy(bArray, nameIndex, nameByteArr, 0, nameLength);
                    _fileName = Encoding.UTF8.GetString(nameByteArr);
                    byte[] pathByteArr = new byte[pathLength];
                    Buffer.BlockCopy(bArray, pathIndex, pathByteArr, 0, pathLength);
                    _relativePath = Encoding.UTF8.GetString(pathByteArr);
                    int dataIndex = 28 + guidLength + nameLength + pathLength;
                    // The chunk is whatever follows the path, so its size comes from the payload
                    // length rather than a stored field. _chunkOffset and _chunkLength are not set
                    // here.
                    _chunk = new byte[bArray.Length - dataIndex];
                    Buffer.BlockCopy(bArray, dataIndex, _chunk, 0, _chunk.Length);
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
