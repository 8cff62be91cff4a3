/*
 * Reassembles one framed message from chunks that arrive separately. The first chunk goes to
 * SaveBuffer or SavePooledBuffer, which allocate storage of the known message length, or of the
 * maximum size when the length is passed as zero. AppendBuffer then adds more chunks, learning the
 * length from the header when it was not known. HasFullMessage and GetMessage report and copy the
 * message once enough bytes are in. Every failure is swallowed and ends in ClearData, so callers
 * detect errors by HasData turning false or by a zero return.
 */
using ZalsaNex.Message;
using System;

namespace ZalsaNex
{
    public class PendingBuffer : BaseMessage<PendingBuffer>
    {
        /// <summary>
        /// Holds exactly _msgSize bytes, or _maxBufferSize bytes while the size is still unknown.
        /// </summary>
        private byte[] _buffer;
        private int _msgSize;
        /// <summary>
        /// Count of bytes stored so far, and also the position where the next chunk is written.
        /// </summary>
        private int _nextOffsetToWrite;
        private bool _hasData;
        private int _maxBufferSize;

        public PendingBuffer(int maxBufferSize)
        {
            _maxBufferSize = maxBufferSize;
            ClearData();
        }

        public int GetMaxBufferSize()
        {
            return _maxBufferSize;
        }

        public void ClearData()
        {
            _buffer = null;
            _msgSize = 0;
            _nextOffsetToWrite = 0;
            _hasData = false;
        }

        public bool HasData()
        {
            return _hasData;
        }

        public int GetMessageSize()
        {
            return _msgSize;
        }

        /// <summary>
        /// Always throws, because this type only collects received bytes and has no transport form.
        /// </summary>
        public override byte[] GetTransportByteStream()
        {
            throw new InvalidOperationException("Invalid call to GetTransportByteStream()");
        }

        /// <summary>
        /// Needs both the data flag and a known nonzero size; while the size is unknown, no amount
        /// of data counts as complete.
        /// </summary>
        public bool HasFullMessage()
        {
            var ret = false;

            if (!_hasData || _msgSize == 0)
            {
                ret = false;
            }

            else if (_nextOffsetToWrite >= _msgSize)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Starts a new message from buf at offset and discards any previous one. With a known
        /// length, the 16-bit value at offset must pass the check-pattern test. Every byte from
        /// offset to the end of buf is copied, so that tail must fit the allocated array; otherwise
        /// the copy throws and the state is cleared.
        /// </summary>
        public void SaveBuffer(Byte[] buf, int offset, int messageLen)
        {
            try
            {
                _hasData = true;
                _msgSize = messageLen;
                _buffer = null;
                if (_msgSize > 0)
                {
                    var checkPattern = Utilities.BytewiseHelper.GetInt16FromByteArr(buf, offset);
                    if (!MessageHeaderData.IsCheckPatternValid(checkPattern))
                    {
                        throw new IndexOutOfRangeException("Invalid Check Pattern");
                    }
                    _buffer = new byte[_msgSize];
                }
                else
                {
                    _buffer = new byte[_maxBufferSize];
                }
                var end_len = buf.Length - offset;
                Buffer.BlockCopy(buf, offset, _buffer, 0, end_len);
                _nextOffsetToWrite = end_len;
            }
            catch
            {
                ClearData();
            }
        }

        /// <summary>
        /// Works like SaveBuffer on a slice of a larger pooled array: the message starts at
        /// bufferOffset + msgOffset, and the copied bytes run up to bufferOffset + bufferSize.
        /// </summary>
        public void SavePooledBuffer(Byte[] buf, int bufferOffset, int bufferSize, int msgOffset, int messageLen)
        {
            try
            {
                _hasData = true;
                _msgSize = messageLen;
                _buffer = null;
                if (_msgSize > 0)
                {
                    var checkPattern = Utilities.BytewiseHelper.GetInt16FromByteArr(buf, bufferOffset + msgOffset);
                    if (!MessageHeaderData.IsCheckPatternValid(checkPattern))
                    {
                        throw new IndexOutOfRangeException("Invalid Check Pattern");
                    }
                    _buffer = new byte[_msgSize];
                }
                else
                {
                    _buffer = new byte[_maxBufferSize];
                }
                var endLen = bufferSize - msgOffset; // should be the same as messageLen
                Buffer.BlockCopy(buf, bufferOffset + msgOffset, _buffer, 0, endLen);
                _nextOffsetToWrite = endLen;
            }
            catch
            {
                ClearData();
            }
        }

        /// <summary>
        /// Returns how many bytes of buf belong to the current message, so the caller can keep the
        /// rest for the next one. Example: with a known size of 100 and 40 bytes stored, an 80-byte
        /// chunk copies min(60, 80) = 60 and returns 60, leaving 20 bytes unconsumed.
        /// </summary>
        public int AppendBuffer(Byte[] buf)
        {
            var ret = 0;
            // If no message has been started, nothing is taken and 0 is returned.
            if (!_hasData)
            {
                return ret;
            }
            try
            {
                if (buf != null && buf.Length > 0)
                {
                    if (_msgSize > 0)
                    {
                        var lenToAdd = Math.Min(_msgSize - _nextOffsetToWrite, buf.Length);
                        Buffer.BlockCopy(buf, 0, _buffer, _nextOffsetToWrite, lenToAdd);
                        _nextOffsetToWrite += lenToAdd;
                        ret = lenToAdd;
                    }
                    else
                    {
                        // need to determine message size
                        var lenToAdd = Math.Min(_buffer.Length - _nextOffsetToWrite, buf.Length);
                        Buffer.BlockCopy(buf, 0, _buffer, _nextOffsetToWrite, lenToAdd);
                        // origoff records where this chunk began, so the return value can be
                        // measured against the size learned from this chunk.
                        var origoff = _nextOffsetToWrite;
                        _nextOffsetToWrite += lenToAdd;
                        // While the size is unknown, the check pattern is validated on every
                        // append, so a bad header clears the state.
                        var checkPattern = Utilities.BytewiseHelper.GetInt16FromByteArr(_buffer, MessageHeaderData.MSG_CHECK_PATTERN_OFFSET);
                        if (!MessageHeaderData.IsCheckPatternValid(checkPattern))
                        {
                            throw new IndexOutOfRangeException("Invalid Check Pattern");
                        }
                        _msgSize = DetermineMessageSize();
                        // Example: a 50-byte chunk written at offset 10 reveals a size of 30, so
                        // the method returns min(30 - 10, 50) = 20. The other 30 bytes stay in the
                        // array but lie outside the message. While the size is still 0, the whole
                        // copied length is returned.
                        ret = _msgSize > 0 ? Math.Min(_msgSize - origoff, lenToAdd) : lenToAdd;
                    }
                }
            }
            catch
            {
                ret = 0;
                ClearData();
            }

            return ret;
        }


        /// <summary>
        /// Works like AppendBuffer(byte[]) on the slice of buf starting at offset with the given
        /// length; the return value means the same.
        /// </summary>
        public int AppendBuffer(Byte[] buf, int offset, int length)
        {
            var ret = 0;
            if (!_hasData)
            {
                return ret;
            }
            try
            {
                if (buf != null && length > 0)
                {
                    if (_msgSize > 0)
                    {
                        var lenToAdd = Math.Min(_msgSize - _nextOffsetToWrite, length);
                        Buffer.BlockCopy(buf, offset, _buffer, _nextOffsetToWrite, lenToAdd);
                        _nextOffsetToWrite += lenToAdd;
                        ret = lenToAdd;
                    }
                    else
                    {
                        // need to determine message size
                        var lenToAdd = Math.Min(_buffer.Length - _nextOffsetToWrite, length);
                        Buffer.BlockCopy(buf, offset, _buffer, _nextOffsetToWrite, lenToAdd);
                        var origoff = _nextOffsetToWrite;
                        _nextOffsetToWrite += lenToAdd;
                        var checkPattern = Utilities.BytewiseHelper.GetInt16FromByteArr(_buffer, MessageHeaderData.MSG_CHECK_PATTERN_OFFSET);
                        if (!MessageHeaderData.IsCheckPatternValid(checkPattern))
                        {
                            throw new IndexOutOfRangeException("Invalid Check Pattern");
                        }
                        _msgSize = DetermineMessageSize();
                        ret = _msgSize > 0 ? Math.Min(_msgSize - origoff, lenToAdd) : lenToAdd;
                    }
                }
            }
            catch
            {
                ret = 0;
                ClearData();
            }

            return ret;
        }


        /// <summary>
        /// Once complete, returns a fresh copy of the first _msgSize bytes, otherwise null. The
        /// stored data stays, so ClearData or a new Save call is needed before the next message.
        /// </summary>
        public Byte[] GetMessage()
        {
            Byte[] ret = null;
            try
            {
                if (HasFullMessage())
                {
                    var outlen = GetMessageSize();
                    if (outlen > 0)
                    {
                        ret = new Byte[outlen];
                        Buffer.BlockCopy(_buffer, 0, ret, 0, outlen);
                    }
                }
            }
            catch
            {
                ret = null;
            }

            return ret;
        }

        /// <summary>
        /// Returns the live internal array, not a copy.
        /// </summary>
        public Byte[] TestBuffer { get { return _buffer; } }

        /// <summary>
        /// Yields 0 until a whole header is stored, then reads the 32-bit length field with
        /// BitConverter, which uses the machine's byte order.
        /// </summary>
        private int DetermineMessageSize()
        {
            var ret = 0;
            try
            {
                if (_buffer != null && _nextOffsetToWrite >= MessageHeaderData.MESSAGE_HEADER_DATA_BYTES)
                {
                    ret = BitConverter.ToInt32(_buffer, MessageHeaderData.MSG_LENGTH_OFFSET);
                }
            }
            catch
            {
                ret = 0;
            }
            return ret;
        }
    }
}
