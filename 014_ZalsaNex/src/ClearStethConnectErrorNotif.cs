/*
 * Reports a connection error to an endpoint as a single ClearStethConnectErrorEnum reason,
 * converts it to a transport byte stream or an XML payload, and reads it back from XML. GetXml
 * writes the command id, the status and the reason's integer value. InitfromXmlInternal reads the
 * status and reason, falling back to NoError when only the reason cannot be read. If the command
 * id does not match or the status read fails, it resets the message with Fail.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class ClearStethConnectErrorNotif : BaseMessage<ClearStethConnectErrorNotif>
    {
        // Members
        public ClearStethConnectErrorEnum _reason;

        public ClearStethConnectErrorNotif()
        {
            CommandId = CapSureRemoteCmd.ClearStethConnectErrorNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _reason = ClearStethConnectErrorEnum.NoError;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, ClearStethConnectErrorEnum reason)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _reason = reason;
            // Clears the result status to NoStatus along with setting the reason.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return base.GetByteStream(this);
        }

        /// <summary>
        /// Returns the reason's underlying integer as text; for example, a member with value 3
        /// gives "3". The initial "0" is always overwritten.
        /// </summary>
        private string ClearStethConnectErrorEnum2Str(ClearStethConnectErrorEnum reason)
        {
            string setting = "0";
            
            setting = ((int)reason).ToString();
            return setting;
        }

        public override byte[] GetXml()
        {
            byte[] ret = null;
            XmlDocument doc  = null;
            XmlNode nodeRoot = null;

            try
            {
                // If any step here throws, the catch returns null instead of a partial document.
                CreateInitialXml(ref doc, ref nodeRoot);
                AddXmlElementLevel2(ref doc, ref nodeRoot, ZalsaNex.BaseMessage<object>.X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref nodeRoot, ZalsaNex.BaseMessage<object>.X_STATUS, StatusResultId2Str());

                AddXmlElementLevel2(ref doc, ref nodeRoot, ZalsaNex.BaseMessage<object>.X_REASON, ClearStethConnectErrorEnum2Str(_reason));

                ret = XmlDocument2ByteArray(doc);    
            }
            catch
            {
                ret = null;
            }

            return ret;
        }

        /// <summary>
        /// Overrided method from Base class with the implementation of serialization.
        /// </summary>
        /// <param name="abstracts">Message source.</param>
        /// <param name="cmd">Command id.</param>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.ClearStethConnectErrorNotifCmd)
                {
                    int TmpStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)TmpStatus;
                    // The inner catch keeps a missing or unreadable reason from failing the whole
                    // message. The status read above is kept, and _reason falls back to NoError. A
                    // number with no matching enum member is cast without error.
                    try { _reason = (ClearStethConnectErrorEnum)GetXmlValueInt(abstracts, X_REASON); }
                    catch {	_reason = ClearStethConnectErrorEnum.NoError;}
                }
                else
                {
                    // Calls the base overload explicitly; a wrong command id and an exception from
                    // the status read both end in this Fail reset.
                    base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
