/*
 * Defines a video-start request whose single payload is a URL string, alongside the command id,
 * endpoints and status shared through BaseMessage. GetXml writes the command, the status and the
 * URL under X_VIDEOURL. InitfromXmlInternal reads the status and URL back when the command
 * matches. GetJSON and InitFromJSON exchange the URL as a one-key JSON object, and
 * GetTransportByteStream produces the binary form.
 */
using System;
using System.Xml;

using System.Net.Sockets;

using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class StartVideo2Req : BaseMessage<StartVideo2Req>
    {
        public string URL;

        public StartVideo2Req():base()
        {

            CommandId = DraneRenRemoteCmd.StartVideo2ReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            // URL starts as an empty string rather than null.
            URL = "";
        }

 
        
        //Used to initialize the object, usually after deserialization
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, String url)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
            URL = url;
        }

        //Used to serialize the object, for network transport
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream<StartVideo2Req>(this);
        }

        public string GetJSON()
        {
           
            // For a URL of "abc" the result is {"URL":"abc"}; the status is not part of the JSON
            // form.
            return "{\"URL\":\"" + URL + "\"}";
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool res = false;

    
            
            try
            {
    
                
                // A null URL property becomes an empty string; if the lookup throws, URL keeps its
                // previous value and false is returned.
                URL = (String)((dynamic)json_o).URL ?? ""; 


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
                // Status is written even though Init sets it to NoStatus, and the reader restores
                // it from this element.
                AddXmlElementLevel2(ref xmlDoc, ref noderoot, X_VIDEOURL, URL);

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


          
                if (CommandId == DraneRenRemoteCmd.StartVideo2ReqCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    // Both values are read before either is stored, so a failure reading the URL
                    // stores neither value before the catch resets the object.
                    string url = GetXmlValueString(abstracts, X_VIDEOURL);

                    StatusResultId = (DraneRenRemoteCmdResult)status;
                    URL = url;
          
                }
                else
                {
                    // A command other than StartVideo2ReqCmd leaves URL as it was and resets
                    // through Init with Unknown endpoints and Fail.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,  DraneRenRemoteCmdResult.Fail);
                }

            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,  DraneRenRemoteCmdResult.Fail);
            }
        }


    }
}
