/*
 * Reads and writes the fixed 13-byte version-one message header, and converts a message carrying
 * it to another header version. ToArray places the fields at fixed offsets and sets MessageLength
 * to header plus body. FromArray clears the header fields first, then fills them only when the
 * leading check pattern matches. ConvertTo checks the pattern, asks the factory for a header of
 * the target pattern, copies this instance's properties into it and puts its bytes in front of the
 * body.
 */
using System;

namespace ZalsaNex
{
    public class MessageHeaderData_V1 : MessageHeaderData
    {
        #region Pattern: V1

        public override short MessageCheckPattern
        {
            get
            {
                return Version_To_CheckPattern_Map[MHDVersions.One];
            }
        }

        #endregion

        #region Header Data, Accessors/Modifiers

        /// <summary>
        /// The length is fixed at 13 bytes and the setter ignores writes: 2 pattern + 4 length + 2
        /// command + 2 source + 2 destination + 1 XML flag.
        /// </summary>
        public override int HeaderLength { get => 13; protected set { } }
        public override int MessageLength { get; protected set; }
        public override CapSureRemoteCmd CommandId { get; set; }
        public override bool IsXml { get; set; }
        public override ApplicationEndpoint SourceEndpoint { get; set; }
        public override ApplicationEndpoint DestinationEndpoint { get; set; }

        #endregion

        public override byte[] ToArray(int innerMessageLength)
        {
            byte[] arrOut = new byte[HeaderLength];
            // MessageLength counts both header and body, so a 100-byte body gives 113.
            MessageLength = innerMessageLength + arrOut.Length;

            Utilities.BytewiseHelper.InsertInt16InByteArr(arrOut, MessageCheckPattern, 0);
            Utilities.BytewiseHelper.InsertIntInByteArr(arrOut, MessageLength, 2);
            Utilities.BytewiseHelper.InsertInt16InByteArr(arrOut, (short)CommandId, 6);
            Utilities.BytewiseHelper.InsertInt16InByteArr(arrOut, (short)SourceEndpoint, 8);
            Utilities.BytewiseHelper.InsertInt16InByteArr(arrOut, (short)DestinationEndpoint, 10);
            arrOut[12] = (IsXml ? (byte)0x01 : (byte)0x00);

            return arrOut;
        }

        public override bool FromArray(byte[] data)
        {
            // A rejected array (null, shorter than 13 bytes, or with the wrong pattern) leaves
            // reset defaults, not values from an earlier message.
            ResetHeaderProperties();

            if (data != null && data.Length >= HeaderLength)
            {
                try
                {
                    if (Utilities.BytewiseHelper.GetInt16FromByteArr(data, 0) == MessageCheckPattern)
                    {
                        MessageLength = Utilities.BytewiseHelper.GetIntFromByteArr(data, 2);
                        CommandId = (CapSureRemoteCmd)Utilities.BytewiseHelper.GetInt16FromByteArr(data, 6);
                        SourceEndpoint = (ApplicationEndpoint)Utilities.BytewiseHelper.GetInt16FromByteArr(data, 8);
                        DestinationEndpoint = (ApplicationEndpoint)Utilities.BytewiseHelper.GetInt16FromByteArr(data, 10);
                        // Only exactly 0x01 counts as XML; any other byte reads as false.
                        IsXml = (data[12] == 0x01);

                        return true;
                    }
                }
                catch (Exception) { }
            }

            return false;
        }

        public override byte[] ConvertTo(short messageCheckPattern, byte[] message)
        {
            if (message != null && message.Length >= HeaderLength)
            {
                try
                {
                    if (Utilities.BytewiseHelper.GetInt16FromByteArr(message, 0) == MessageCheckPattern)
                    {
                        // Example: a 113-byte message gives a 100-byte body, and a 32-byte target
                        // header then yields a 132-byte result.
                        int innerMessageLength = message.Length - HeaderLength;
                        MessageHeaderData HeaderV = Factory.Create(messageCheckPattern);
                        // The header fields written come from this instance's properties, not from
                        // message, so FromArray on the same message should run first; only the
                        // pattern in message is checked.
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
            // Null signals a null or short message, a pattern mismatch or any exception during
            // conversion.
            return null;
        }

        #region Internal Logic

        private void ResetHeaderProperties()
        {
            MessageLength = 0;
            CommandId = CapSureRemoteCmd.InvalidCmd;
            IsXml = false;

            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        #endregion
    }
}
