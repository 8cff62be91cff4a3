/*
 * Carries a product configuration as string key/value pairs, together with a result status, and
 * converts it to and from JSON and XML. GetJSON and InitFromJSON use a numeric Result and a
 * configuration object of named string values. GetXml and InitfromXmlInternal use status and
 * configuration elements, with AddConfiguration and GetConfiguration handling the pairs. Both
 * readers start a new dictionary before filling it, so earlier entries never mix with parsed ones.
 * Parse failures show up as false from InitFromJSON, or as a Fail result on the XML path.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ZalsaNex
{
    [Serializable]
    public class GetProductConfigurationResp : BaseMessage<GetProductConfigurationResp>
    {
        /// <summary>
        /// Init can replace this dictionary, even with null. GetJSON and AddConfiguration treat
        /// null as an empty configuration.
        /// </summary>
        public Dictionary<string, string> configuration;
        
        public GetProductConfigurationResp()
        : base()
        {
            CommandId = CapSureRemoteCmd.GetProductConfigurationRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            configuration = new Dictionary<string,string>();
        }
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, 
            CapSureRemoteCmdResult statusResultId,
            Dictionary<string, string> _configuration
            )
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            // The caller's dictionary is stored by reference, so changes the caller makes
            // afterwards show up in this message.
            configuration = _configuration;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Builds the JSON by hand, e.g. Result 0 with {a:1} gives
        /// {"Result":0,"configuration":{"a":"1"}}. Keys and values are escaped as JSON strings.
        /// </summary>
        public string GetJSON()
        {
            int statusIntValue = (int)StatusResultId;
            string text = "{\"Result\":" + statusIntValue + ",\"configuration\":{";
            if (configuration != null)
            {
                //{\"key1\":\"value1\",\"key2\":\"value2\"}
                foreach (KeyValuePair<string, string> kvp in configuration)
                {
                    text = text + "\"" + HttpUtility.JavaScriptStringEncode(kvp.Key) + "\":\"" + HttpUtility.JavaScriptStringEncode(kvp.Value) + "\"" + ",";
                }
                // Drops the comma after the last pair. With an empty dictionary the text ends in
                // "{", so nothing is trimmed and result 0 gives {"Result":0,"configuration":{}}.
                text = text.TrimEnd(',');
            }
            text = text + "}}";
            return text;
        }
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool result = false;

            try
            {
                dynamic extendedObject = json_o;
                
                // The status is set before the configuration is rebuilt. A later failure therefore
                // returns false but leaves the new status in place.
                StatusResultId = (CapSureRemoteCmdResult)extendedObject.Result;                
                
                configuration = new Dictionary<string, string>();
                if (extendedObject.configuration != null)
                {
                    // Each item must expose Name and Value, as a JSON property does. A repeated
                    // name makes Add throw, which ends the loop and returns false with a partly
                    // filled dictionary.
                    foreach (dynamic s in extendedObject.configuration)
                    {
                        string configName = (string)s.Name;
                        string configValue = (string)s.Value;
                        configuration.Add(configName, configValue);
                    }
                }
                result = true;
            }
            catch (Exception)
            {
            }
            return result;
        }

        private void AddConfiguration(ref XmlDocument doc, ref XmlNode parentNode)
        {
            // The configuration element is written even when there are no pairs, so a reader
            // always finds it.
            XmlNode configNode = doc.CreateElement(X_CONFIGURATION);
            parentNode.AppendChild(configNode);

            if (configuration != null && configuration.Count() > 0)
            {
                XmlNode configElement = null;
                foreach (KeyValuePair<string, string> kvp in configuration)
                {
                    // Each pair becomes one element holding the key in a "key" attribute and the
                    // value as text. For example, a=1 gives an element with key="a" and text 1.
                    configElement = doc.CreateElement(X_KEYVALUEPAIR);

                    XmlAttribute configValueAtt = doc.CreateAttribute("key");
                    configValueAtt.InnerText = kvp.Key;
                    configElement.Attributes.Append(configValueAtt);

                    configElement.AppendChild(doc.CreateTextNode(kvp.Value));
                    configNode.AppendChild(configElement);                    
                }
            }
        }
        private void GetConfiguration(XElement configNode)
        {            
            configuration = new Dictionary<string, string>();
            if (configNode != null && configNode.HasElements)
            {
                // Only child elements named X_KEYVALUEPAIR are read. A missing key attribute or a
                // repeated key throws, and the caller's catch turns that into a Fail result.
                foreach (XElement e in configNode.Elements(X_KEYVALUEPAIR))
                {
                    string configName = e.Attribute("key").Value;
                    string configValue = e.Value;
                    configuration.Add(configName, configValue);
                }
            }
        }

        public override byte[] GetXml()
        {
            byte[] responseByteArray = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;
            try
            {
                // Elements are written in this order: command ID, status, configuration. Any
                // exception along the way makes the method return null.
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());
                AddConfiguration(ref doc, ref rootNode);
                responseByteArray = XmlDocument2ByteArray(doc);
            }
            catch
            {
                responseByteArray = null;
            }

            return responseByteArray;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {

                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.GetProductConfigurationRespCmd)
                {
                    int statusIntValue = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusIntValue;

                    // Element returns null when the configuration element is absent.
                    // GetConfiguration then leaves an empty dictionary rather than null.
                    XElement config = abstracts.Element(X_CONFIGURATION);                    
                    GetConfiguration(config);
                    
                }
                else
                {
                    // Any other command falls back to the three-argument Init with Unknown
                    // endpoints and a Fail result.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }

            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
