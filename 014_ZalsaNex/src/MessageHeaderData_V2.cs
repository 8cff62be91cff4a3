/*
 * Reads and writes the version-two header: a 10-byte primary block followed by a counted list of
 * sub-headers, each starting with an ID byte and a length byte. The endpoint and user-ID
 * properties live in sub-header 0 inside SubHeaderCol, so the same objects back both the
 * properties and the wire form. FromArray resets the primary fields and rebuilds the sub-header
 * objects before parsing, and it adds up HeaderLength while walking the sub-headers. ConvertTo
 * then uses that HeaderLength to split header from body, so it depends on FromArray having parsed
 * the same message first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalsaNex
{
    public class MessageHeaderData_V2 : MessageHeaderData
    {
        /// <summary>
        /// Primary block: 2 pattern + 4 message length + 2 command + 1 sub-header count + 1 XML
        /// flag.
        /// </summary>
        private const int primaryHeaderLength = 10;
        private interface ISubHeader
        {
            byte ID { get; }
            byte Length { get; }
            byte[] ToArray();
            bool FromArray(byte[] data, int offset);
        }

        /// <summary>
        /// The keys decide which sub-headers ToArray writes and which IDs FromArray decodes. The
        /// property accessors below cast entry 0 to SubHeader0, so that key must stay and must hold
        /// that type.
        /// </summary>
        private Dictionary<byte, ISubHeader> SubHeaderCol = new Dictionary<byte, ISubHeader>
        {
            { 0, new SubHeader0() },
        };

        private static class SubHeader
        {
            public static class Factory
            {
                /// <summary>
                /// Returns null for any ID other than 0, so every key in SubHeaderCol needs a case
                /// here, or ResetSubHeaderCollection stores null for it.
                /// </summary>
                public static ISubHeader Create(byte ID)
                {
                    ISubHeader _SH = null;
                    if (ID == 0) _SH = new SubHeader0();

                    return _SH;
                }
            }
        }

        private class SubHeader0 : ISubHeader
        {
            public ApplicationEndpoint SourceEndpoint;
            public ApplicationEndpoint DestinationEndpoint;
            public byte ID { get => 0x00; }
            /// <summary>
            /// 22 bytes: ID, length, 2-byte source and destination endpoints, then two 8-byte user
            /// IDs at offsets 6 and 14.
            /// </summary>
            public byte Length { get => 22; }
            public byte[] ToArray()
            {
                var arr = new byte[Length];
                arr[0] = ID;
                arr[1] = Length;
                Utilities.BytewiseHelper.InsertInt16InByteArr(arr, (short)SourceEndpoint, 2);
                Utilities.BytewiseHelper.InsertInt16InByteArr(arr, (short)DestinationEndpoint, 4);
                // The decimal user IDs are narrowed to long; fractions are dropped, and a value
                // outside the long range throws OverflowException.
                Utilities.BytewiseHelper.InsertInt64InByteArr(arr, (long)SourceUserID, 6);
                Utilities.BytewiseHelper.InsertInt64InByteArr(arr, (long)DestinationUserID, 14);

                return arr;
            }
            public bool FromArray(byte[] data, int offset)
            {
                // Success depends on the ID byte alone; a read that throws is swallowed and leaves
                // the later fields unchanged.
                if (data != null && data.Length > 2 &&
                    (data[offset] == ID))
                {
                    try
                    {
                        SourceEndpoint = (ApplicationEndpoint)Utilities.BytewiseHelper.GetInt16FromByteArr(data, offset + 2);
                        DestinationEndpoint = (ApplicationEndpoint)Utilities.BytewiseHelper.GetInt16FromByteArr(data, offset + 4);
                        SourceUserID = Utilities.BytewiseHelper.GetInt64FromByteArr(data, offset + 6);
                        DestinationUserID = Utilities.BytewiseHelper.GetInt64FromByteArr(data, offset + 14);
                    }
                    catch (Exception) { }

                    return true;
                }

                return false;
            }
            /// <summary>
            /// Both user IDs default to -1 until a sub-header is parsed or a value is set.
            /// </summary>
            public decimal SourceUserID = -1;
            public decimal DestinationUserID = -1;
        }

        #region Pattern: V2

        public override short MessageCheckPattern
        {
            get
            {
                return Version_To_CheckPattern_Map[MHDVersions.Two];
            }
        }

        #endregion

        #region Header Data, Accessors/Modifiers

        /// <summary>
        /// Set only by FromArray, as the primary length plus each parsed sub-header's length byte;
        /// ToArray does not update it.
        /// </summary>
        public override int HeaderLength { get; protected set; }
        public override int MessageLength { get; protected set; }
        public override CapSureRemoteCmd CommandId { get; set; }

        public override ApplicationEndpoint SourceEndpoint
        {
            get => (SubHeaderCol[0] as SubHeader0).SourceEndpoint;

            set => (SubHeaderCol[0] as SubHeader0).SourceEndpoint = value;
        }
        public override ApplicationEndpoint DestinationEndpoint
        {
            get => (SubHeaderCol[0] as SubHeader0).DestinationEndpoint;

            set => (SubHeaderCol[0] as SubHeader0).DestinationEndpoint = value;
        }

        public override decimal SourceUserID
        {
            get => (SubHeaderCol[0] as SubHeader0).SourceUserID;

            set => (SubHeaderCol[0] as SubHeader0).SourceUserID = value;
        }
        public override decimal DestinationUserID
        {
            get => (SubHeaderCol[0] as SubHeader0).DestinationUserID;

            set => (SubHeaderCol[0] as SubHeader0).DestinationUserID = value;
        }
        public override bool IsXml { get; set; }

        #endregion

        #region Internal Logic

        private void ResetPrimaryHeaderProperties()
        {
            HeaderLength = 0;
            MessageLength = 0;
            CommandId = CapSureRemoteCmd.InvalidCmd;
            IsXml = false;
        }

        private void ResetSubHeaderCollection()
        {
            foreach (var key in SubHeaderCol.Keys.ToArray())
            {
                // Each entry is replaced with a fresh instance from the factory, so endpoints and
                // user IDs return to their defaults (user IDs -1).
                SubHeaderCol[key] = SubHeader.Factory.Create(key);
            }
        }

        #endregion

        public override byte[] ToArray(int innerMessageLength)
        {
            byte[] arrPrimary = new byte[primaryHeaderLength];

            List<byte[]> subHeaders = new List<byte[]>();
            // The running total starts at the primary block's 10 bytes; with only sub-header 0
            // present it reaches 32.
            int subHeaderLength = arrPrimary.Length;
            if (SubHeaderCol != null)
            {
                foreach (var sh in SubHeaderCol.Values)
                {
                    var arr = sh.ToArray();
                    subHeaderLength += arr.Length;
                    subHeaders.Add(arr);
                }
            }

            // MessageLength covers the primary block, the sub-headers and the body: a 50-byte body
            // gives 32 + 50 = 82.
            MessageLength = subHeaderLength + innerMessageLength;
            Utilities.BytewiseHelper.InsertInt16InByteArr(arrPrimary, MessageCheckPattern, 0);
            Utilities.BytewiseHelper.InsertIntInByteArr(arrPrimary, MessageLength, 2);
            Utilities.BytewiseHelper.InsertInt16InByteArr(arrPrimary, (short)CommandId, 6);
            // FromArray reads this count to know how many sub-headers to walk.
            arrPrimary[8] = (byte)SubHeaderCol.Count;
            arrPrimary[9] = (IsXml ? (byte)0x01 : (byte)0x00);

            var arrOut = new byte[subHeaderLength];
            Buffer.BlockCopy(arrPrimary, 0, arrOut, 0, arrPrimary.Length);
            int cnt = arrPrimary.Length;
            foreach (var buf in subHeaders)
            {
                Buffer.BlockCopy(buf, 0, arrOut, cnt, buf.Length);
                cnt += buf.Length;
            }

            return arrOut;
        }

        public override bool FromArray(byte[] data)
        {
            // Both resets run before any checks, so a rejected array leaves defaults, not values
            // from an earlier message.
            ResetPrimaryHeaderProperties();
            ResetSubHeaderCollection();

            if (data != null && data.Length >= primaryHeaderLength)
            {
                try
                {
                    if (Utilities.BytewiseHelper.GetInt16FromByteArr(data, 0) == MessageCheckPattern)
                    {
                        MessageLength = Utilities.BytewiseHelper.GetIntFromByteArr(data, 2);
                        CommandId = (CapSureRemoteCmd)Utilities.BytewiseHelper.GetInt16FromByteArr(data, 6);
                        byte SubHeaderCount = data[8];
                        IsXml = (data[9] == 0x01);

                        //IMPORTANT!: Accumulate the HeaderLength as progressing forward...
                        HeaderLength = primaryHeaderLength;
                        int execOffset = primaryHeaderLength;
                        byte thisShId = 0x00;
                        byte thisShLength = 0x00;
                        // Each sub-header is stepped over by its own length byte, so IDs without
                        // an entry in SubHeaderCol are skipped without decoding.
                        for (int i = 0; i < SubHeaderCount; i++)
                        {
                            thisShId = data[execOffset];
                            thisShLength = data[execOffset + 1];
                            HeaderLength = HeaderLength + thisShLength;

                            //IMPORTANT! Sub-headers might be missing important properties in the collection (such as in the 0 ID...)
                            if (SubHeaderCol.ContainsKey(thisShId))
                            {
                                SubHeaderCol[thisShId].FromArray(data, execOffset);
                            }

                            // The offset advances by the length byte read from the data, not by a
                            // known sub-header size, so it stays correct for sub-headers of other
                            // sizes.
                            execOffset += thisShLength;
                        }

                        return true;
                    }
                }
                catch (Exception) { }
            }

            // False for a null or short array, a pattern mismatch, or a sub-header ID or length
            // byte lying past the end of the array. Fields parsed before the failure stay set.
            return false;
        }

        public override byte[] ConvertTo(short messageCheckPattern, byte[] message)
        {
            if (message != null && message.Length >= primaryHeaderLength)
            {
                try
                {
                    if (Utilities.BytewiseHelper.GetInt16FromByteArr(message, 0) == MessageCheckPattern)
                    {
                        // HeaderLength is the value left by the last FromArray call. With a
                        // 32-byte header and a 132-byte message, the body is 100 bytes.
                        int innerMessageLength = message.Length - HeaderLength;
                        MessageHeaderData HeaderV = Factory.Create(messageCheckPattern);
                        // The header fields come from this instance's properties, including its
                        // sub-header values, not from message.
                        CopyPropertiesTo(ref HeaderV);
                        var headerBytes = HeaderV.ToArray(innerMessageLength);

                        var messageOut = new byte[message.Length - HeaderLength + headerBytes.Length];
                        Buffer.BlockCopy(headerBytes, 0, messageOut, 0, headerBytes.Length);
                        Buffer.BlockCopy(message, HeaderLength, messageOut, headerBytes.Length, innerMessageLength);

                        return messageOut;
                    }
                }
                catch (Exception) { }
            }
            return null;
        }
    }
}
