/*
 * Defines the ultrasound-start response, which adds a JPEG image carried as a Base64 string to the
 * shared command id, endpoints and status. The same data travels in three forms: the binary stream
 * from GetTransportByteStream; an XML byte array whose status and image elements
 * InitfromXmlInternal reads back; and a JSON object with Result and JPG_Data_Base64 keys that
 * InitFromJSON reads back. Init sets the endpoints, status and image together.
 */
using System;
using System.Xml;

using System.Net.Sockets;

using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class StartUltrasoundResp : BaseMessage<StartUltrasoundResp>
    {
        /// <summary>
        /// Image payload as Base64 text; the constructor sets it to an empty string, not null, and
        /// Init or either parser may replace it.
        /// </summary>
        public String JPG_Data_Base64;


        public StartUltrasoundResp():base()
        {

            CommandId = DraneRenRemoteCmd.StartUltrasoundRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            JPG_Data_Base64 = "";
        }

 
        
        //Used to initialize the object, usually after deserialization
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, DraneRenRemoteCmdResult status, String jpgdata_base64)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            JPG_Data_Base64 = jpgdata_base64;
            StatusResultId = status;
        }

        //Used to serialize the object, for network transport
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream<StartUltrasoundResp>(this);
        }

        public string GetJSON()
        {
            var statid = (int)StatusResultId;
            
            // The string is built by hand from the numeric enum value, so a status of 1 with data
            // "QUJD" gives {"Result":1,"JPG_Data_Base64":"QUJD"}.
            return "{\"Result\":"+statid+",\"JPG_Data_Base64\":\"" + JPG_Data_Base64 + "\"}";
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool res = false;

    
            
            try
            {
               
                // Status is assigned before the image, so if reading JPG_Data_Base64 throws, the
                // new status is kept, the image keeps its old value and false is returned.
                StatusResultId = (DraneRenRemoteCmdResult)((dynamic)json_o).Result;
                JPG_Data_Base64 = (String)((dynamic)json_o).JPG_Data_Base64;


                res = true;

            }
            catch (Exception )
            {
                
            }

            return res;
        }


        public override byte[] GetXml()
        {
            byte[] result = null;
            XmlDocument xmlDoc = null;
            XmlNode noderoot = null;
            try
            {

                CreateInitialXml(ref xmlDoc, ref noderoot);
                AddXmlElementLevel2(ref xmlDoc, ref noderoot, X_COMMAND_ID, CommandId2Str());

                AddXmlElementLevel2(ref xmlDoc, ref noderoot, X_STATUS, StatusResultId2Str());
                // X_BYTES carries the Base64 text, and InitfromXmlInternal reads the same element
                // name back into JPG_Data_Base64.
                AddXmlElementLevel2(ref xmlDoc, ref noderoot, X_BYTES, JPG_Data_Base64);

                result = XmlDocument2ByteArray(xmlDoc);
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
                CommandId = cmd;


          
                // Status and image are read only for a matching response command; any other
                // command, or an exception from either read, leads to the Init call with Unknown
                // endpoints and Fail.
                if (CommandId == DraneRenRemoteCmd.StartUltrasoundRespCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);

                    // The status integer is cast without a range check, so undefined values are
                    // kept unchanged.
                    StatusResultId = (DraneRenRemoteCmdResult)status;
                    JPG_Data_Base64 = GetXmlValueString(abstracts, X_BYTES);

          
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }

            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,  DraneRenRemoteCmdResult.Fail);
            }
        }


    }
}
