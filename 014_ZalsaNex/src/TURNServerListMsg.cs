/*
 * Carries a server list as a single string that can be turned into JSON, XML or the transport
 * stream. Init fills in the endpoints and the list. GetJSON embeds the list text unquoted, and
 * InitFromJSON pulls it back from a ServerList property. GetXml and InitfromXmlInternal move the
 * list through the server-list element along with the status.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using ZalsaNex.Utilities;

namespace ZalsaNex
{
    [Serializable]
    public class TURNServerListMsg : BaseMessage<TURNServerListMsg>
    {
        /// <summary>
        /// Held as raw text. GetJSON inserts it unquoted, so for the output to parse it must
        /// already be JSON text, for example an array.
        /// </summary>
        public string _serverList;

        /// <summary>
        /// StatusResultId is not set here, so it keeps the base class default until Init or parsing
        /// sets it.
        /// </summary>
        public TURNServerListMsg()
        {
            base.SourceEndpoint = ApplicationEndpoint.Unknown;
            base.DestinationEndpoint = ApplicationEndpoint.Unknown;
            base.CommandId = DraneRenRemoteCmd.TURNServerListMsgCmd;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string serverList)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = DraneRenRemoteCmdResult.NoStatus;
            this._serverList = serverList;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // Example: a list text of ["a","b"] yields {"ServerList":["a","b"]}.
            return string.Concat("{\"ServerList\":", _serverList, "}");
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base result is ignored; only the ServerList read decides the return value.
            base.InitFromJSON(json_o);
            bool result = false;
            try
            {
                dynamic json = json_o;

                // If the dynamic lookup of ServerList throws, the outer catch returns false and
                // leaves the list unchanged.
                dynamic list = json.ServerList;
                try
                {
                    // Assigning a dynamic to a string throws a binder exception when the runtime
                    // value is not a string, and that sends control to the catch below.
                    this._serverList = list;
                }
                catch (Exception)
                {
                    // Values that are not strings, such as arrays, are kept as their JSON text.
                    this._serverList = list.ToString();
                }

                result = true;
            }
            catch (Exception)
            {
            }
            return result;
        }

        public override byte[] GetXml()
        {
            byte[] result = null;
            try
            {
                XmlDocument xmldoc = null;
                XmlNode xmlnode = null;
                CreateInitialXml(ref xmldoc, ref xmlnode);

                AddXmlElementLevel2(ref xmldoc, ref xmlnode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmldoc, ref xmlnode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmldoc, ref xmlnode, X_SERVERLIST, this._serverList);

                result = XmlDocument2ByteArray(xmldoc);
            }
            catch
            {
                result = null;
            }
            return result;
        }

        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                if (this.CommandId == DraneRenRemoteCmd.TURNServerListMsgCmd)
                {
                    this._serverList = GetXmlValueString(abstracts, X_SERVERLIST);
                    int value = GetXmlValueInt(abstracts, X_STATUS);
                    base.StatusResultId = (DraneRenRemoteCmdResult)value;
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
