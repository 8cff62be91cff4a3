/*
 * Holds three strings as a ClearStethItemReqCmd message and converts it to and from JSON and XML.
 * The constructor starts with empty strings and Unknown endpoints, and Init sets endpoints and
 * values and marks the status Success. GetXml writes command id, status and the three values, and
 * InitfromXmlInternal reads the same element names back. GetJSON writes only the keys var1, var2
 * and var3.
 */
using System;
using System.Web;

using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class ClearStethItemReq : BaseMessage<ClearStethItemReq>
    {
        public string _var1;
        public string _var2;
        public string _var3;

        public ClearStethItemReq()
        {
            CommandId = CapSureRemoteCmd.ClearStethItemReqCmd;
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

            // Every Init marks the message Success, with no separate step.
            StatusResultId = CapSureRemoteCmdResult.Success;
        }

        
        public override byte[] GetTransportByteStream()
        {
            return (GetByteStream(this));
        }

        public string GetJSON()
        {
            // JavaScriptStringEncode escapes each value, so a quote or backslash survives: a"b is
            // written as a\"b.
            string json_str;

            //Build JSON formatted object
            json_str = "{\"var1\":\"" + HttpUtility.JavaScriptStringEncode(_var1) + "\",\"var2\":\"" + HttpUtility.JavaScriptStringEncode(_var2) + "\",\"var3\":\"" + HttpUtility.JavaScriptStringEncode(_var3) + "\"}";
            return (json_str);
        }



        public override bool InitFromJSON(object json_o)
        {
            // The base class reads its part first; the returned flag reflects only the three reads
            // below.
            base.InitFromJSON(json_o);

            bool Success = false;
            try
            {
                // A failing dynamic read or cast lands in the catch and returns false, but values
                // assigned before the failure stay set.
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


            try
            {
                // Any exception while building makes the method return null rather than partial
                // bytes.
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

                // Only a ClearStethItemReqCmd id fills the fields; another id, or an exception
                // while reading, calls the three-argument Init overload with Fail.
                if (CommandId == (CapSureRemoteCmd.ClearStethItemReqCmd))
                {
                    // The integer is cast without a range check, so a number with no named result
                    // is kept as it is.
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
