/*
 * Reassembles one WebSocket frame from byte chunks that may be split across several reads.
 * AppendBuffer fills a fixed header buffer and re-parses it on each call until validateHeader has
 * the length fields and mask key. It then copies payload bytes into a growing Message until LEN
 * bytes are held. When the frame completes, the payload is unmasked in place, and RunOffIndex and
 * RunOffCount mark where the frame ended in the last chunk. Clear resets the state so the instance
 * can parse the next frame.
 */
using TeldaVik.TCP.Servers;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Sockets;
using ZalsaNex;
using RenviVex;

namespace TeldaVik.Utilities
{
    public class WSMessageBuilder
    {
        //@see https://datatracker.ietf.org/doc/html/rfc6455#section-5.2
        //FIN      1bit
        //RSV1     1bit
        //RSV2     1bit
        //RSV3     1bit
        //OPCODE   4bit
        //MASK     1bit
        //LEN      7bit by default, if 126 then 16bit, if 127 then 64bit
        //MASKKey  32bit
        public byte FIN { get; private set; }
        public byte RSV1 { get; private set; }
        public byte RSV2 { get; private set; }
        public byte RSV3 { get; private set; }
        public byte OPCODE { get; private set; }
        public byte MASK { get; private set; }
        public long LEN { get; private set; }
        public byte[] MASKKEY { get; private set; }
        public byte[] Message { get; private set; }

        /// <summary>
        /// These are set when a frame completes: RunOffIndex counts the bytes consumed from the
        /// last chunk, relative to its offset, and RunOffCount counts the bytes after it.
        /// </summary>
        public int RunOffIndex { get; private set; }
        public int RunOffCount { get; private set; }

        private byte[] header;
        private int hIndex = 0;
        private int headerLength = 0;

        private int mIndex = 0;

        public WSMessageBuilder()
        {
            // 14 bytes is the largest header: 2 fixed bytes, 8 for a 64-bit length and 4 for the
            // mask key.
            header = new byte[14];//2+2+8+4
            MASKKEY = new byte[4];
        }

        /// <summary>
        /// Header bytes are not wiped, because restarting hIndex at 0 makes the next frame
        /// overwrite them.
        /// </summary>
        public void Clear()
        {
            hIndex = 0;
            headerLength = 0;

            FIN = 0;
            RSV1 = 0;
            RSV2 = 0;
            RSV3 = 0;
            OPCODE = 0;
            MASK = 0;
            LEN = 0;
            Message = null;
            mIndex = 0;
            RunOffIndex = 0;
            RunOffCount = 0;
        }

        private void AppendToHeader(byte[] buffer, int offset, int count)
        {
            Buffer.BlockCopy(buffer, offset, header, hIndex, count);
            hIndex += count;
        }

        private void AppendToMessage(byte[] buffer, int offset, int count)
        {
            if (Message.Length < mIndex + count)
            {
                // the payload buffer grows with what has arrived, up to LEN
                var temp = new byte[(int)Math.Max(mIndex + count, Math.Min(Message.Length * 2L, LEN))];
                Buffer.BlockCopy(Message, 0, temp, 0, mIndex);
                Message = temp;
            }
            Buffer.BlockCopy(buffer, offset, Message, mIndex, count);
            mIndex += count;
        }

        /// <summary>
        /// Returns false while too few header bytes have arrived, so AppendBuffer retries on the
        /// next chunk. Setting headerLength switches AppendBuffer to payload mode.
        /// </summary>
        private bool validateHeader()
        {
            if(hIndex <= 1) return false;

            FIN = (byte)((header[0] & 0x80) >> 7);
            RSV1 = (byte)((header[0] & 0x40) >> 6);
            RSV2 = (byte)((header[0] & 0x20) >> 5);
            RSV3 = (byte)((header[0] & 0x10) >> 4);
            OPCODE = (byte)(header[0] & 0x0F);

            MASK = (byte)((header[1] & 0x80) >> 7);
            LEN = header[1] & 0x7F;

            int attachment = 2;

            if (LEN == 126)
            {
                if (hIndex <= 3) return false;
                // A value of 126 means the next 2 bytes hold the length big-endian, so 0x01 0x00
                // gives 256.
                LEN = header[2];
                LEN = LEN << 8 | header[3];
                attachment = 4;
            }
            else if (LEN == 127)
            {
                if (hIndex <= 9) return false;
                LEN = 0;
                for(int i = 2; i <= 9; i++)
                {
                    LEN <<= 8;
                    LEN |= header[i];
                }
                attachment = 10;
                // A set top bit reads as negative. Lengths above int.MaxValue are rejected because
                // the payload lives in one int-indexed array.
                if (LEN < 0 || LEN > int.MaxValue)
                {
                    throw new FormatException("Invalid Message Length");
                }
            }

            MASKKEY = new byte[4];

            int mask_attachment = attachment;
            if (MASK == 1)
            {
                // A short masked frame needs 6 header bytes before the key can be read.
                if (hIndex <= attachment + 3) return false;//2+2+8+4
                MASKKEY[0] = header[attachment];
                MASKKEY[1] = header[attachment+1];
                MASKKEY[2] = header[attachment+2];
                MASKKEY[3] = header[attachment+3];
                mask_attachment = attachment + 4;
            }

            int totalsize = mask_attachment;

            headerLength = totalsize;
            // A zero-length frame is complete right here, since IsFullMessage compares mIndex 0
            // with LEN 0.
            Message = new byte[0];

            return true;
        }

        public bool IsFullMessage()
        {
            return headerLength > 0 && mIndex == LEN;
        }

        public void AppendBuffer(byte[] buffer, int offset, int count)
        {
            if(headerLength == 0)//header is not completed yet
            {
                // This may copy payload bytes into the header buffer; headerLength later decides
                // how many were really header.
                int remain = header.Length - hIndex;
                remain = Math.Min(count, remain);
                int beforeLength = hIndex;
                AppendToHeader(buffer, offset, remain);
                if(validateHeader())
                {
                    // For example, with 1 header byte from an earlier call, a 6-byte masked header
                    // and a 20-byte chunk, 13 bytes are copied but realappend is 5. The payload
                    // then starts at offset+5.
                    int realappend = headerLength - beforeLength;
                    int remain_count = count - realappend;
                    // Capping at LEN leaves bytes of a following frame unconsumed in the chunk.
                    remain_count = (int)Math.Min(LEN, remain_count);
                    AppendToMessage(buffer, offset + realappend, remain_count);//오프셋, 카운트 다시 잡기
                    if(IsFullMessage())
                    {
                        RunOffIndex = remain_count + realappend;
                        RunOffCount = count - RunOffIndex;

                        if (MASK == 1)
                        {
                            for (int i = 0; i < Message.Length; i++)
                            {
                                // XOR with the 4-byte key, cycling by position, removes the
                                // masking in place.
                                Message[i] = (byte)(Message[i] ^ MASKKEY[i % 4]);
                            }
                        }
                    }
                }
            }
            else if(headerLength > 0)//header completed
            {
                // Only the bytes still missing from the payload are taken; any surplus shows up in
                // RunOffCount.
                int remain = (int)LEN - mIndex;
                remain = Math.Min(count, remain);
                AppendToMessage(buffer, offset, remain);
                if (IsFullMessage())
                {
                    RunOffIndex = remain;
                    RunOffCount = count - RunOffIndex;

                    if (MASK == 1)
                    {
                        for (int i = 0; i < Message.Length; i++)
                        {
                            Message[i] = (byte)(Message[i] ^ MASKKEY[i % 4]);
                        }
                    }
                }
            }
        }
    }
}
