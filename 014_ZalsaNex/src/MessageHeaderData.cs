/*
 * Defines the abstract message header, whose version is identified by a 16-bit check pattern at
 * byte offset 0. Two dictionaries map each version to its pattern and back. Factory uses them to
 * build the matching concrete header from a version, a raw byte array or a pattern alone. The
 * virtual properties supply fixed defaults with setters that discard input, so concrete headers
 * override what they store, and CopyPropertiesTo moves the shared fields from one header to
 * another.
 */
using System;
using System.Collections.Generic;
using ZalsaNex.Utilities;

namespace ZalsaNex
{
    public abstract class MessageHeaderData
    {
        public const int MESSAGE_HEADER_DATA_BYTES = 6;
        /// <summary>
        /// These are byte offsets into a serialized header: the check pattern is read from offset 0
        /// and the message length sits at offset 2.
        /// </summary>
        public const int MSG_CHECK_PATTERN_OFFSET = 0;
        public const int MSG_LENGTH_OFFSET = 2;

        /// <summary>
        /// Latest has no pattern of its own and appears in neither map, so parsing never yields it;
        /// Factory builds a V2 header for it.
        /// </summary>
        public enum MHDVersions
        {
            One = 0,
            Two = 1,
            Latest = 2
        }

        /// <summary>
        /// Index 0 is the pattern for version One and index 1 the pattern for version Two.
        /// </summary>
        private static readonly short[] CheckPatterns = { 31915, 31660 };

        // a map of versions and check pattern
        protected static readonly Dictionary<MHDVersions, Int16> Version_To_CheckPattern_Map = new Dictionary<MHDVersions, Int16>()
        { { MHDVersions.One, CheckPatterns[0]}, 
          { MHDVersions.Two, CheckPatterns[1] } };

        /// <summary>
        /// This is the inverse of the previous map, and Factory uses it to identify the version
        /// from a header's first two bytes.
        /// </summary>
        protected static readonly Dictionary<Int16, MHDVersions> CheckPattern_To_Version_Map = new Dictionary<Int16, MHDVersions>()
        { {  CheckPatterns[0], MHDVersions.One },
          {  CheckPatterns[1], MHDVersions.Two } };

        /// <summary>
        /// The check looks only at the values of the version-to-pattern map, so only the two
        /// patterns listed there are valid.
        /// </summary>
        public static bool IsCheckPatternValid(Int16 mcp)
        { return Version_To_CheckPattern_Map.ContainsValue(mcp); }

        public static class Factory
        {
            /// <summary>
            /// An enum value outside the three members matches no case and returns null.
            /// </summary>
            public static MessageHeaderData Create(MHDVersions type)
            {
                MessageHeaderData mhd = null;
                switch (type)
                {
                    case MHDVersions.One:
                        mhd = new MessageHeaderData_V1();
                        break;

                    case MHDVersions.Two:
                    case MHDVersions.Latest:
                        mhd = new MessageHeaderData_V2();
                        break;
                }
                return mhd;
            }

            public static MessageHeaderData Create(byte[] message)
            {
                MessageHeaderData mhd = null;
                // At least three bytes are required before the 16-bit pattern is read at offset 0;
                // a null array, a shorter one or an unknown pattern returns null.
                if ((message != null) &&(message.Length > 2))
                {
                    try
                    {
                        Int16 mcp = BytewiseHelper.GetInt16FromByteArr(message, MSG_CHECK_PATTERN_OFFSET);
                        MHDVersions version;
                        if (CheckPattern_To_Version_Map.TryGetValue(mcp, out version))
                        {
                            mhd = Create(version);
                            // The new header is filled from the whole array, not just from the
                            // bytes after the pattern.
                            mhd.FromArray(message);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                return mhd;
            }

            /// <summary>
            /// Builds an empty header for the version matching the pattern without parsing
            /// anything, or returns null when the pattern is unknown.
            /// </summary>
            public static MessageHeaderData Create(Int16 messageCheckPattern)
            {
                MessageHeaderData mhd = null;
                try
                {
                    MHDVersions version;
                    if (CheckPattern_To_Version_Map.TryGetValue(messageCheckPattern, out version))
                    {
                        mhd = Create(version);
                    }
                }
                catch (Exception)
                {
                }
                return mhd;
            }
        }

        /// <summary>
        /// In this base class the getters return fixed values and the setters discard input, so a
        /// subclass must override a property for it to hold data.
        /// </summary>
        public virtual int MessageLength { get { return 0; } protected set { } }

        public virtual CapSureRemoteCmd CommandId { get { return CapSureRemoteCmd.InvalidCmd; } set { } }
        public virtual ApplicationEndpoint SourceEndpoint { get { return ApplicationEndpoint.Unknown; } set { } }
        public virtual ApplicationEndpoint DestinationEndpoint { get { return ApplicationEndpoint.Unknown; } set { } }

        public virtual bool IsXml { get { return false; } set { } }  // reserved
        public virtual decimal SourceUserID { get { return -1; } set { } }      // reserved
        public virtual decimal DestinationUserID { get { return -1; } set { } } // reserved

        public abstract Int16 MessageCheckPattern { get; }
        public abstract int HeaderLength { get; protected set; }

        /// <summary>
        /// Copies the six shared settable fields but not the message length or the check pattern,
        /// which differ between header versions.
        /// </summary>
        protected void CopyPropertiesTo(ref MessageHeaderData mhd)
        {
            mhd.CommandId = CommandId;
            mhd.SourceEndpoint = SourceEndpoint;
            mhd.DestinationEndpoint = DestinationEndpoint;
            mhd.IsXml = IsXml;
            mhd.SourceUserID = SourceUserID;
            mhd.DestinationUserID = DestinationUserID;
        }

        public abstract bool FromArray(byte[] data);
        public abstract byte[] ToArray(int innerMessageLength);
        public abstract byte[] ConvertTo(Int16 messageCheckPattern, byte[] message);
    }
}
