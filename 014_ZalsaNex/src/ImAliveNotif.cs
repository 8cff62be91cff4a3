/*
 * Implements a heartbeat message whose only payload is an optional timeout. Both Init overloads
 * set the endpoints, and the second also sets the timeout. GetJSON and GetXml include the timeout
 * only when it has a value. InitFromJSON and InitfromXmlInternal assign it only when the incoming
 * data contains it, so a missing timeout leaves the field as it was.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class ImAliveNotif : BaseMessage<ImAliveNotif>
    {
        /// <summary>
        /// Null means no timeout is sent; the constructor starts it as null, and only the
        /// three-argument Init gives it a value.
        /// </summary>
        public int? HeartbeatTimeout;

        public ImAliveNotif()
        {
            CommandId = CapSureRemoteCmd.ImAliveNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            HeartbeatTimeout = null;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, int hbTimeout)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            HeartbeatTimeout = hbTimeout;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// With a timeout of 30 this returns {"HeartbeatTimeout":30}; with none it returns {}, an
        /// empty object.
        /// </summary>
        public string GetJSON()
        {
            string json = "{";
            if (this.HeartbeatTimeout.HasValue)
            {
                json += "\"HeartbeatTimeout\":" + this.HeartbeatTimeout.Value;
            }
            json += "}";
            return json;
        }

        /// <summary>
        /// A HeartbeatTimeout member that reads as null leaves the field unchanged; a value that
        /// cannot be cast to int throws, is swallowed, and makes the method return false.
        /// </summary>
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool res = false;
            try
            {
                dynamic json = json_o;
                if (json.HeartbeatTimeout != null)
                {
                    this.HeartbeatTimeout = (int)json.HeartbeatTimeout;
                }
                res = true;
            }
            catch (Exception )
            {
            }
            return res;
        }


        /// <summary>
        /// Only the command id and, when present, the timeout are written; the timeout is passed as
        /// an int to AddXmlElementLevel2.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] res = null;
            XmlDocument document = null;
            XmlNode level1 = null;
            try
            {
                CreateInitialXml(ref document, ref level1);

                AddXmlElementLevel2(ref document, ref level1, X_COMMAND_ID, CommandId2Str());
                if (HeartbeatTimeout.HasValue)
                {
                    AddXmlElementLevel2(ref document, ref level1, X_TIMEOUT, HeartbeatTimeout.Value);
                }

                res = XmlDocument2ByteArray(document);
            }
            catch
            {
                res = null;
            }

            return res;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.ImAliveNotifCmd)
                {
                    int ivalue = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)ivalue;
                    XElement xe_hbt = null;
                    // The element is optional; when present, its text must parse as an integer,
                    // because int.Parse throws otherwise and the catch below resets the message
                    // with a Fail status.
                    if ((xe_hbt=abstracts.Element(X_TIMEOUT))!=null)
                    {
                        HeartbeatTimeout =int.Parse(xe_hbt.Value);
                    }
                }
                else
                {
                    base.Init(ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                base.Init(ApplicationEndpoint.Unknown,
                    ApplicationEndpoint.Unknown,
                    CapSureRemoteCmdResult.Fail);
            }

        }
    }
}
