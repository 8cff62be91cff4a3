/*
 * Carries the result of a start-ECG request: a status, the ECG device type and a PDF held as a
 * Base64 string. The message can be written as a transport byte stream, as a hand-built JSON
 * object string or as XML, and it can be read back from JSON or XML. Both text forms write the
 * device as its integer value in string form, and both readers turn that integer back into
 * ECGDeviceEnum. A caller fills it with the constructor and then Init, or fills an empty instance
 * through InitFromJSON or the XML reader.
 */
using System;

namespace ZalsaNex
{
    [Serializable]
    public class StartGMECGResp : BaseMessage<StartGMECGResp>
    {
        //ECG Device enum type
        public ECGDeviceEnum ECGDevice;
        //Base64 Encoded PDF data
        public string PDF_Data_Base64;


        public StartGMECGResp()
        {
            // The command id is fixed here, and InitfromXmlInternal compares an incoming id
            // against this same value to decide whether to read the payload.
            CommandId = CapSureRemoteCmd.StartGMECGRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            ECGDevice = ECGDeviceEnum.Unknown;
            PDF_Data_Base64 = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult status,
            ECGDeviceEnum ecgDevice, string pdfdata_base64) 
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            ECGDevice = ecgDevice;
            PDF_Data_Base64 = pdfdata_base64;
            // The status argument becomes StatusResultId, so one call sets every payload field.
            StatusResultId = status;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Gives the numeric value as text: a device whose enum value is 3 becomes "3", which
        /// InitFromJSON turns back into 3 with Convert.ToInt32.
        /// </summary>
        private string ECGDeviceEnum2Str(ECGDeviceEnum dev)
        {
            // avoid using ToString, which can be internationalized.
            return ((int)dev).ToString();
        }

        public string GetJSON() 
        {
            int resp = (int)StatusResultId;
            // Result is written as a bare number but ECGDevice as a quoted string, which matches
            // InitFromJSON: it casts Result directly and reads ECGDevice as a string before
            // converting it.
            return "{\"Result\":" + resp + ",\"ECGDevice\":" + "\"" + ECGDeviceEnum2Str(ECGDevice) + "\"" + ",\"PDF_Data_Base64\":" + "\"" + PDF_Data_Base64 + "\"" + "}";
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);

            bool json_success = false;
            // Any failed read returns false, and fields assigned before the failing read keep
            // their new values; for example, a bad ECGDevice string leaves StatusResultId already
            // updated.
            try
            {
                dynamic json = json_o;
                StatusResultId = (CapSureRemoteCmdResult)json.Result;
                string Temp = (string)json.ECGDevice;
                ECGDevice = (ECGDeviceEnum)Convert.ToInt32(Temp);
                PDF_Data_Base64 = (string)json.PDF_Data_Base64;
                json_success = true;
            }
            catch (Exception)
            {
                
            }
            
            return json_success;
        }

        public override byte[] GetXml()
        {
            byte[] rgchStream = null;
            System.Xml.XmlDocument obXmlDoc = null;
            System.Xml.XmlNode obRootNode = null;
            try
            {
                // initial template
                CreateInitialXml(ref obXmlDoc, ref obRootNode);
                AddXmlElementLevel2(ref obXmlDoc, ref obRootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref obXmlDoc, ref obRootNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref obXmlDoc, ref obRootNode, X_DEVICE,   ECGDeviceEnum2Str(ECGDevice));
                AddXmlElementLevel2(ref obXmlDoc, ref obRootNode, X_BYTES, PDF_Data_Base64);

                rgchStream = XmlDocument2ByteArray(obXmlDoc);
            }
            catch
            {
                rgchStream = null;
            }
            return rgchStream;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.StartGMECGRespCmd)
                {
                    int statnum = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statnum;

                    // If reading the device throws, only ECGDevice falls back to Unknown, so the
                    // status already read and the PDF read next are kept.
                    try
                    {
                        ECGDevice = (ECGDeviceEnum)GetXmlValueInt(abstracts, X_DEVICE);
                    }
                    catch
                    {
                        ECGDevice = ECGDeviceEnum.Unknown;
                    }

                    PDF_Data_Base64 = GetXmlValueString(abstracts, X_BYTES);

                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any other exception, such as one from the status or PDF read, sets Unknown
                // endpoints and a Fail status for the whole message.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }


        }

    }
}
