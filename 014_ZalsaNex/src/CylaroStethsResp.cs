/*
 * Carries a reply holding a status and two strings, the CylaroSteths value and the current
 * CylaroSteth, and converts it to and from JSON and XML. The sender fills every field through Init
 * before calling GetJSON or GetXml, which emit the status followed by both strings. On the
 * receiving side, InitFromJSON or InitfromXmlInternal restore the same three values. Both strings
 * start empty, so a message that is never initialized still serializes.
 */
using System;
using System.Linq;

using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Serialization;

namespace ZalsaNex
{
    [Serializable()]
    public class CylaroStethsResp : BaseMessage<CylaroStethsResp>
    {
        /// <summary>
        /// Both strings default to empty, so a message built without Init writes empty values
        /// instead of null ones.
        /// </summary>
        public string _CylaroSteths = "";
        public string _currentCylaroSteth = "";

        public CylaroStethsResp() : base()
        {
            this.CommandId = CapSureRemoteCmd.CylaroStethsRespCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            _CylaroSteths = "";
            _currentCylaroSteth = "";
        }

        /// <summary>
        /// Unlike the request, the caller supplies the status here, and all five values are copied
        /// in directly.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, string CylaroSteths, string CurrentCylaroSteth)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = statusResultId;
            _CylaroSteths = CylaroSteths;
            _currentCylaroSteth = CurrentCylaroSteth;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /*
         * {"Result":int,"CylaroSteths":string,"CurrentCylaroSteth":string}
         * */
        public string GetJSON()
        {
            int status = (int)this.StatusResultId;
            // The status is written as its integer. For example, status 1 with strings "a" and "b"
            // gives {"Result":1,"CylaroSteths":"a","CurrentCylaroSteth":"b"}.
            string jsonResp = "{\"Result\":" + status + ",\"CylaroSteths\":\"" + _CylaroSteths + "\",\"CurrentCylaroSteth\":\"" + _currentCylaroSteth + "\"}";
            return jsonResp;
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);

            bool retVal = false;

            try
            {
                //access from json_o
                dynamic json = json_o;

                // Fields are assigned one at a time. If a later member is missing or cannot
                // convert, the earlier fields keep their new values while the method returns
                // false.
                StatusResultId = (CapSureRemoteCmdResult)json.Result;
                _CylaroSteths = (string)json.CylaroSteths;
                _currentCylaroSteth = (string)json.CurrentCylaroSteth;
                retVal = true;
            }
            catch (Exception ex) { }

            return retVal;
        }

        public override byte[] GetXml()
        {
            byte[] reqMessagePayload = null;

            XmlDocument xmlDoc = null;
            XmlNode rootXmlNode = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref rootXmlNode);

                // Elements are written in the order command id, status, CylaroSteths, current
                // CylaroSteth, and InitfromXmlInternal reads them back by name.
                AddXmlElementLevel2(ref xmlDoc, ref rootXmlNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref rootXmlNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref rootXmlNode, X_CYLAROSTETHS, _CylaroSteths);
                AddXmlElementLevel2(ref xmlDoc, ref rootXmlNode, X_CURRENTCYLAROSTETH, _currentCylaroSteth);

                reqMessagePayload = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                reqMessagePayload = null;
            }

            return reqMessagePayload;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // Only CylaroStethsRespCmd reads the two strings; any other id produces a Fail
                // message.
                if (CommandId == CapSureRemoteCmd.CylaroStethsRespCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    // The status cast is not range-checked, so any integer read from the element
                    // becomes the StatusResultId.
                    StatusResultId = (CapSureRemoteCmdResult)status;
                    _CylaroSteths = GetXmlValueString(abstracts, X_CYLAROSTETHS);
                    _currentCylaroSteth = GetXmlValueString(abstracts, X_CURRENTCYLAROSTETH);
                }
                else
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // An exception from any of the three reads lands here, after some fields may
                // already have been overwritten.
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
