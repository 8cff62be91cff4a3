using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    /// <summary>
    /// Construct the message as the response to "Start Audiology Measure's" request message.
    /// </summary>
    [Serializable()]
    public class StartGMAudiologyResp : BaseMessage<StartGMAudiologyResp>        
    {
        /// <summary>
        /// (DataSend)
        /// Specifying the device type with partial structure
        /// </summary>      
        public AudiologyDeviceEnum AudiologyDevice;

        /// <summary>
        /// (DataSend)
        /// String of the base64_encoded version of Audiology PDF's ByteArray.
        /// </summary>
        public string PDF_Data_Base64;        

        /// <summary>
        /// Construct an empty data structure.
        /// </summary>
        public StartGMAudiologyResp()
        {
            // The response starts with an empty report string rather than null, so serialising it
            // before Init writes an empty element or value.
            CommandId = CapSureRemoteCmd.StartGMAudiologyRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            AudiologyDevice = AudiologyDeviceEnum.Unknown;
            PDF_Data_Base64 = "";
        }

        /// <summary>
        /// Invoke this method to initialize.
        /// </summary>
        /// <param name="sourceEndpoint">ApplicationEndpoint</param>
        /// <param name="destinationEndpoint">ApplicationEndpoint</param>
        /// <param name="status">CapSureRemoteCmdResult</param>
        /// <param name="audiologyDevice">Specifying the device utilized</param>
        /// <param name="pdfdata_base64">string of the base64_encoded version of the Audiology PDF's ByteArray</param>        
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult status, AudiologyDeviceEnum audiologyDevice, string pdfdata_base64)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            AudiologyDevice = audiologyDevice;
            PDF_Data_Base64 = pdfdata_base64;
            // Unlike the request, the response carries a caller-supplied status, which is written
            // out as "Result" in JSON and as the status element in XML.
            StatusResultId = status;
        }

        /// <summary>
        /// Invoke this method to Serialize the C# memory data structure into a byte array and return
        /// the binary byte array. This format is used on TCP socket
        /// </summary>
        /// <returns>A C# byte-array allocated on the fly.</returns>

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        private string DeviceEnum2Str(AudiologyDeviceEnum dev)
        {
            int result = (int)dev;
            return result.ToString();
        }

        /// <summary>
        /// Invoke this method to generate the JSON equivalent text.
        /// </summary>
        /// <returns>JSON of this object</returns>
        public string GetJSON()
        {
            int status = (int)StatusResultId;
            // Result is emitted as a bare number, while the device is a quoted string;
            // InitFromJSON expects exactly these two shapes. The base64 text is inserted as it
            // stands, which works because its alphabet has no quote or backslash.
            return "{\"Result\":" + status + ",\"AudiologyDevice\":\"" + DeviceEnum2Str(AudiologyDevice)
                + "\",\"PDF_Data_Base64\":\"" + PDF_Data_Base64 + "\"}";
        }

        /// <summary>
        /// Invoke this method to create object with a JSON object 
        /// </summary>
        /// <param name="json_o">server's JSON object</param>
        /// <returns>(bool) Is Success or not</returns>
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool isSuccess = false;
            try
            {
                dynamic d = json_o;
                // Result is cast straight from the dynamic value, so it must be a numeric JSON
                // value; a string such as "1" makes the cast throw and the method return false.
                StatusResultId = (CapSureRemoteCmdResult)d.Result;
                AudiologyDevice = (AudiologyDeviceEnum)Convert.ToInt32((string)d.AudiologyDevice);
                PDF_Data_Base64 = (string)d.PDF_Data_Base64;                
                isSuccess = true;
            }
            catch (Exception)
            {
                //do nothing, just return isSuccess false
            }

            return isSuccess;
        }

        /// <summary>
        /// Overwrite the XML Export method
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] result = null;
            XmlDocument doc = null;
            XmlNode parent = null;
            try
            {
                CreateInitialXml(ref doc, ref parent);
                //----------- Level 2 Begin.
                AddXmlElementLevel2(ref doc, ref parent, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref parent, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref parent, X_DEVICE, DeviceEnum2Str(AudiologyDevice));
                // The whole report goes into one element as base64 text, so the XML grows by about
                // a third over the raw bytes, for example 300 bytes become 400 characters.
                AddXmlElementLevel2(ref doc, ref parent, X_BYTES, PDF_Data_Base64);                              
                //---------- Level 2 Done.
                result = XmlDocument2ByteArray(doc);
            }
            catch
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Overwrite the XML Import method
        /// </summary>
        /// <param name="abstracts">Root node</param>
        /// <param name="cmd">Command id of the message</param>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.StartGMAudiologyRespCmd)
                {
                    int intStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)intStatus;
                    
                    try
                    {
                        AudiologyDevice = (AudiologyDeviceEnum)GetXmlValueInt(abstracts, X_DEVICE);
                    }
                    catch
                    {
                        AudiologyDevice = AudiologyDeviceEnum.Unknown;
                    }

                    // The report is not decoded or checked here; any text in the element is
                    // accepted as it stands.
                    PDF_Data_Base64 = GetXmlValueString(abstracts, X_BYTES);                  
                }
                else
                {
                    // A root carrying the wrong command id is turned into a failed, unaddressed
                    // message, the same as any parse error caught below.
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
