/*
 * Accumulates a byte stream into whole messages, growing its array as chunks arrive and reading
 * the message length from the header once enough bytes are present. Callers Append data, test
 * HasFullMessage and take the result with GetMessage. GetMessage keeps any bytes past the message
 * as the start of the next one. Unlike PendingBuffer, a bad check pattern or a length shorter than
 * a header is reported by throwing FormatException, not by clearing state.
 */
using ZalsaNex.Message;
using ZalsaNex.Utilities;
using System;

namespace ZalsaNex
{
    public class PendingBuffer2
    {
        /// <summary>
        /// The array may be longer than the bytes written; _bufferOffset marks the end of the
        /// filled part.
        /// </summary>
        private Byte[] _buffer;
        private int _bufferOffset;
        /// <summary>
        /// Length of the current message taken from its header; 0 means it is not yet known.
        /// </summary>
        private int _bufferLength;

        public PendingBuffer2()
        {
            Reset();
        }

        /// <summary>
        /// With no argument, starts empty with an array just large enough for a header. With
        /// run-off bytes, it adopts that array as already filled and parses its header at once when
        /// the array holds a whole one. It throws FormatException on a bad pattern or length.
        /// </summary>
        public void Reset(Byte[] runOff = null)
        {
            if (runOff == null)
            {
                _buffer = new byte[MessageHeaderData.MESSAGE_HEADER_DATA_BYTES];
                _bufferOffset = 0;
                _bufferLength = 0;
            }
            else
            {
                _buffer = runOff;
                _bufferOffset = runOff.Length;
                _bufferLength = 0;
                if(_bufferOffset >= MessageHeaderData.MESSAGE_HEADER_DATA_BYTES)
                {
                    var checkPattern = Utilities.BytewiseHelper.GetInt16FromByteArr(_buffer, MessageHeaderData.MSG_CHECK_PATTERN_OFFSET);
                    if (!MessageHeaderData.IsCheckPatternValid(checkPattern))
                    {
                        throw new FormatException("Invalid Check Pattern");
                    }
                    _bufferLength = Utilities.BytewiseHelper.GetIntFromByteArr(_buffer, MessageHeaderData.MSG_LENGTH_OFFSET);
                    if (_bufferLength < MessageHeaderData.MESSAGE_HEADER_DATA_BYTES)
                    {
                        throw new FormatException("Invalid Message Length");
                    }
                }
            }
        }

        /// <summary>
        /// The new size is the larger of the required size and double the current array capped at
        /// the message length. The 2L keeps the doubling in long arithmetic so it cannot overflow
        /// int. Example: a 20-byte array, a known length of 100 and 30 bytes needed give max(30,
        /// min(40, 100)) = 40. While the length is still 0, the cap makes the array grow to exactly
        /// the required size.
        /// </summary>
        private void Grow(int required)
        {
            var temp = new Byte[(int)Math.Max(required, Math.Min(_buffer.Length * 2L, _bufferLength))];
            Buffer.BlockCopy(_buffer, 0, temp, 0, _bufferOffset);
            _buffer = temp;
        }

        /// <summary>
        /// data must be non-null. All of it is appended, even past the end of the current message;
        /// GetMessage later splits off the surplus.
        /// </summary>
        public void Append(byte[] data)
        {
            if (_buffer.Length < _bufferOffset + data.Length)
            {
                // _buffer is not big enough, need to extend it.
                Grow(_bufferOffset + data.Length);
            }

            Buffer.BlockCopy(data, 0, _buffer, _bufferOffset, data.Length);
            _bufferOffset += data.Length;

            // The header is parsed only once per message, the first time the filled part covers a
            // whole header.
            if(_bufferLength == 0 && _bufferOffset >= MessageHeaderData.MESSAGE_HEADER_DATA_BYTES)
            {
                // we dont know what the length of the message is, we know a new header should contain it.
                var checkPattern = Utilities.BytewiseHelper.GetInt16FromByteArr(_buffer, MessageHeaderData.MSG_CHECK_PATTERN_OFFSET);
                if (!MessageHeaderData.IsCheckPatternValid(checkPattern))
                {
                    throw new FormatException("Invalid Check Pattern");
                }
                _bufferLength = Utilities.BytewiseHelper.GetIntFromByteArr(_buffer, MessageHeaderData.MSG_LENGTH_OFFSET);
                if (_bufferLength < MessageHeaderData.MESSAGE_HEADER_DATA_BYTES)
                {
                    throw new FormatException("Invalid Message Length");
                }
            }
        }

        /// <summary>
        /// Works like Append(byte[]) on length bytes of data starting at offset.
        /// </summary>
        public void Append(byte[] data, int offset, int length)
        {
            if (_buffer.Length < _bufferOffset + length)
            {
                // _buffer is not big enough, need to extend it.
                Grow(_bufferOffset + length);
            }

            Buffer.BlockCopy(data, offset, _buffer, _bufferOffset, length);
            _bufferOffset += length;

            if (_bufferLength == 0 && _bufferOffset >= MessageHeaderData.MESSAGE_HEADER_DATA_BYTES)
            {
                // we dont know what the length of the message is, we know a new header should contain it.
                var checkPattern = Utilities.BytewiseHelper.GetInt16FromByteArr(_buffer, MessageHeaderData.MSG_CHECK_PATTERN_OFFSET);
                if (!MessageHeaderData.IsCheckPatternValid(checkPattern))
                {
                    throw new FormatException("Invalid Check Pattern");
                }
                _bufferLength = Utilities.BytewiseHelper.GetIntFromByteArr(_buffer, MessageHeaderData.MSG_LENGTH_OFFSET);
                if (_bufferLength < MessageHeaderData.MESSAGE_HEADER_DATA_BYTES)
                {
                    throw new FormatException("Invalid Message Length");
                }
            }
        }

        /// <summary>
        /// True once the length is known and at least that many bytes are stored.
        /// </summary>
        public bool HasFullMessage()
        {
            var ret = false;
            if(_bufferLength != 0 && _bufferOffset >= _bufferLength)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Returns null when no whole message is stored. Otherwise it returns a copy of exactly
        /// _bufferLength bytes and restarts from either an empty header-sized array or the array's
        /// tail.
        /// </summary>
        public Byte[] GetMessage()
        {
            if (HasFullMessage())
            {
                // When the array length equals the message length, there is no tail to carry over.
                if (_buffer.Length == _bufferLength)
                {
                    // exactly one message, no processing required
                    var ret = new Byte[_bufferLength];
                    Buffer.BlockCopy(_buffer, 0, ret, 0, _bufferLength);
                    Reset(null);
                    return ret;
                }
                else
                {
                    var ret = new Byte[_bufferLength];
                    Buffer.BlockCopy(_buffer, 0, ret, 0, _bufferLength);
                    // The tail is everything in the array past the message, and Reset treats all
                    // of it as filled.
                    var runOff = new Byte[_buffer.Length - _bufferLength];
                    Buffer.BlockCopy(_buffer, _bufferLength, runOff, 0, runOff.Length);
                    try
                    {
                        Reset(runOff);
                    }
                    catch (FormatException)
                    {
                        // leave the header unparsed so the next Append validates it again and reports the error
                        _bufferLength = 0;
                    }
                    return ret;
                }
            }
            return null;
        }
    }
}
