/*
 * Carries one visibility flag for the debug window between application endpoints, in three
 * encodings: transport bytes, a JSON string and an XML payload. A sender calls Init to set the
 * endpoints and the flag, which also resets the status to NoStatus, and then serializes. A
 * receiver rebuilds the fields through InitFromJSON or InitfromXmlInternal. The XML form lists
 * command id, status and then the flag.
 */
using ZalsaNex;
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable()]
    public class SetDebugWindowVisibility : BaseMessage<SetDebugWindowVisibility>
    {
        /// <summary>
        /// Defaults to false in the constructor and is left unchanged when JSON parsing fails.
        /// </summary>
        public bool _visible;

        public SetDebugWindowVisibility()
        {
            CommandId = CapSureRemoteCmd.SetDebugWindowVisibilityCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _visible = false;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, Boolean Visible)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
            this._visible = Visible;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Writes the flag as a quoted string built from bool.ToString, so true produces
        /// {"Visible":"True"} rather than a JSON boolean.
        /// </summary>
        public string GetJSON()
        {
            return "{" +
                "\"Visible\":\"" + _visible.ToString() + "\"" +
                "}";
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base result is ignored; the return value reflects only whether Visible could be
            // read and cast to bool, and any exception yields false.
            base.InitFromJSON(json_o);
            bool bRet = false;
            try
            {
                dynamic json = (dynamic)json_o;
                _visible = (bool)json.Visible;
                bRet = true;
            }
            catch (Exception e)
            {

            }

            return bRet;
        }

        /// <summary>
        /// Any exception while building the document returns null instead of throwing, so callers
        /// must check for null.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] ret = null;
            XmlDocument xmlDoc = null;
            XmlNode element = null;
            try
            {
                CreateInitialXml(ref xmlDoc, ref element);
                AddXmlElementLevel2(ref xmlDoc, ref element, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref element, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref element, X_VISIBLE, _visible);
                ret = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// CommandId takes the received command before the check, so on a mismatch it keeps that
        /// value; the fallback Init calls pass a CapSureRemoteCmdResult and so bind to a different
        /// Init overload than the one declared above.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd command)
        {
            try
            {
                CommandId = command;
                if (CommandId == CapSureRemoteCmd.SetDebugWindowVisibilityCmd)
                {
                    // The status arrives as an integer and is cast straight to the enum with no
                    // range check.
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;

                    _visible = GetXmlValueBool(abstracts, X_VISIBLE);
                }
                else
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
