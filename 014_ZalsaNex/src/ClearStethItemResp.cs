/*
 * Holds three strings as a ClearStethItemRespCmd message, with the same fields, keys and element
 * names as ClearStethItemReq, and converts it to and from JSON and XML. The constructor gives
 * empty strings and Unknown endpoints; Init sets endpoints and values and marks the status
 * Success. GetXml writes command id, status and the three values, and InitfromXmlInternal accepts
 * them back only under the response command id.
 */
using System;
using System.Web;

using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class ClearStethItemResp : BaseMessage<ClearStethItemResp>
    {
        public string _var1;
        public string _var2;
        public string _var3;

        public ClearStethItemResp()
        {
            CommandId = CapSureRemoteCmd.ClearStethItemRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            _var1 = "";
            _var2 = "";
            _var3 = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string var1, string var2, string var3)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;

            _var1 = var1;
            _var2 = var2;
            _var3 = var3;

            // Init always leaves the status at Success.
            StatusResultId = CapSureRemoteCmdResult.Success;
        }

        
        public override byte[] GetTransportByteStream()
        {
            return (GetByteStream(this));
        }

        public string GetJSON()
        {
            // Each value is escaped with JavaScriptStringEncode, so an embedded quote turns into
            // \" and the JSON stays well formed.
            string json_str;

            //Build JSON formatted object
            json_str = "{\"var1\":\"" + HttpUtility.JavaScriptStringEncode(_var1) + "\",\"var2\":\"" + HttpUtility.JavaScriptStringEncode(_var2) + "\",\"var3\":\"" + HttpUtility.JavaScriptStringEncode(_var3) + "\"}";
            return (json_str);
        }



        public override bool InitFromJSON(object json_o)
        {
            // Base fields are read first; Success below depends only on var1, var2 and var3.
            base.InitFromJSON(json_o);

            bool Success = false;
            try
            {
                // If any read or string cast throws, the catch swallows it and false is returned,
                // with earlier fields already overwritten.
                dynamic json = json_o;

                _var1 = (string)json.var1;
                _var2 = (string)json.var2;
                _var3 = (string)json.var3;

                Success = true;
            }
            catch (Exception)
            {

            }

            return (Success);
        }

        public override byte[] GetXml()
        {
            byte[] XmlStream = null;
            XmlDocument XmlDoc = null;
            XmlNode RootXmlDocNode = null;


            // On any exception the result is null, never a partial document.
            try
            {
                CreateInitialXml(ref XmlDoc, ref RootXmlDocNode);

                AddXmlElementLevel2(ref XmlDoc, ref RootXmlDocNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref XmlDoc, ref RootXmlDocNode, X_STATUS, StatusResultId2Str());

                AddXmlElementLevel2(ref XmlDoc, ref RootXmlDocNode, X_VAR1, _var1);
                AddXmlElementLevel2(ref XmlDoc, ref RootXmlDocNode, X_VAR2, _var2);
                AddXmlElementLevel2(ref XmlDoc, ref RootXmlDocNode, X_VAR3, _var3);

                XmlStream = XmlDocument2ByteArray(XmlDoc);
            }
            catch
            {
                XmlStream = null;
            }

            return (XmlStream);
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // A request id or any other id here does not fill the fields; it and a read
                // failure both end in Init with Fail.
                if (CommandId == (CapSureRemoteCmd.ClearStethItemRespCmd))
                {
                    // Status is cast straight from the integer, so an unnamed number passes
                    // through unchanged.
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;

                    _var1 = GetXmlValueString(abstracts, X_VAR1);
                    _var2 = GetXmlValueString(abstracts, X_VAR2);
                    _var3 = GetXmlValueString(abstracts, X_VAR3);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }

            return;
        }
    }
    
}
