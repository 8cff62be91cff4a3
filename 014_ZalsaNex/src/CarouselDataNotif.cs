/*
 * Carries one chunk of bytes, tagged with an integer uid and a long offset, as a notification
 * message. The message can be written and read as the base transport byte stream, as a hand-built
 * JSON string, or as an XML document. Init fills the payload before sending. GetJSON and GetXml
 * both Base64-encode the chunk, and InitFromJSON and InitfromXmlInternal decode it back. A null or
 * empty chunk travels as an empty string and is read back as an empty array. On the XML side, a
 * wrong command id or a caught exception marks the message Fail through the three-argument Init.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class CarouselDataNotif : BaseMessage<CarouselDataNotif>
    {
        /// <summary>
        /// Defaults to -1 in the constructor, and GetJSON and GetXml write it as a plain integer.
        /// </summary>
        public int uid;
        public byte[] chunk;
        public long offset;

        public CarouselDataNotif()
        {
            CommandId = CapSureRemoteCmd.CarouselDataNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // These defaults give a non-null, empty chunk, so the encoders have something to write
            // before Init is called.
            uid = -1;
            chunk = new byte[0];
            offset = 0;
        }

        /// <summary>
        /// Sets the payload and resets status to NoStatus. The array is stored by reference, so
        /// later changes the caller makes to it show up in what is sent.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, int _uid, byte[] _chunk, long _offset)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            uid = _uid;
            chunk = _chunk;
            offset = _offset;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return base.GetByteStream(this);
        }
        public string GetJSON()
        {
            string base64 = "";
            if (chunk != null && chunk.Length > 0)
            {
                base64 = Convert.ToBase64String(chunk);
            }
            // Base64 can contain '+', '/' and '=', so it is percent-encoded before it goes into
            // the string. For example, the single byte 0xFB becomes "+w==" and then "%2Bw%3D%3D".
            // uid and offset are written unquoted, as JSON numbers.
            return "{\"chunk\":\"" + Uri.EscapeDataString(base64) + "\",\"uid\":" + uid + ",\"offset\":" + offset + "}";
        }
        /// <summary>
        /// Returns true only when chunk, uid and offset were all read, and the result of
        /// base.InitFromJSON does not affect it. A failed cast or bad Base64 is caught and leaves
        /// rc false, and any fields assigned before the failure keep their new values.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool rc = false;
            try
            {
                // A null chunk value becomes an empty string before unescaping, so it ends up as
                // an empty array, the same as an empty value.
                string base64 = Uri.UnescapeDataString(((string)json_o.chunk) ?? "");
                if (!string.IsNullOrEmpty(base64))
                {
                    chunk = Convert.FromBase64String(base64);
                }
                else
                {
                    chunk = new byte[0];
                }
                uid = (int)json_o.uid;
                offset = (long)json_o.offset;
                rc = true;
            }
            catch(Exception)
            {
            }
            return rc;
        }

        public override byte[] GetXml()
        {
            byte[] rc = null;
            XmlDocument xml = null;
            XmlNode root = null;
            try
            {
                CreateInitialXml(ref xml, ref root);
                // Command id and status are written first, followed by the chunk as Base64, then
                // uid and offset.
                AddXmlElementLevel2(ref xml, ref root, ZalsaNex.BaseMessage<CarouselDataNotif>.X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xml, ref root, ZalsaNex.BaseMessage<CarouselDataNotif>.X_STATUS, StatusResultId2Str());
                string base64 = "";
                if (chunk != null && chunk.Length > 0)
                {
                    base64 = Convert.ToBase64String(chunk);
                }
                AddXmlElementLevel2(ref xml, ref root, ZalsaNex.BaseMessage<CarouselDataNotif>.X_BYTES, base64);
                AddXmlElementLevel2(ref xml, ref root, ZalsaNex.BaseMessage<CarouselDataNotif>.X_IDENTIFIER, uid);
                AddXmlElementLevel2(ref xml, ref root, ZalsaNex.BaseMessage<CarouselDataNotif>.X_OFFSET, offset);
                // Any exception while building returns null rather than a partial document.
                rc = XmlDocument2ByteArray(xml);
            }
            catch
            {
                rc = null;
            }
            return rc;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // CommandId is set from cmd before the check, so a mismatched message still
                // records the command it arrived with.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.CarouselDataNotifCmd)
                {
                    int intStatus = base.GetXmlValueInt(abstracts, ZalsaNex.BaseMessage<CarouselDataNotif>.X_STATUS);
                    // The enum cast does not check that the number names a defined result.
                    StatusResultId = (CapSureRemoteCmdResult)intStatus;

                    string base64 = base.GetXmlValueString(abstracts, ZalsaNex.BaseMessage<CarouselDataNotif>.X_BYTES);
                    if (!string.IsNullOrEmpty(base64))
                    {
                        // Convert.FromBase64String throws FormatException on malformed text, and
                        // that exception lands in the catch below.
                        chunk = Convert.FromBase64String(base64);
                    }
                    else
                    {
                        chunk = new byte[0];
                    }

                    uid = base.GetXmlValueInt(abstracts, ZalsaNex.BaseMessage<CarouselDataNotif>.X_IDENTIFIER);
                    offset = base.GetXmlValueLong(abstracts, ZalsaNex.BaseMessage<CarouselDataNotif>.X_OFFSET);
                }
                else
                {
                    // Not a carousel data notification, so fall back to the three-argument Init
                    // with Unknown endpoints and a Fail status.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // This method does not roll back fields assigned before the exception.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
