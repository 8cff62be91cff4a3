/*
 * Defines the ultrasound-start request message, which has no payload of its own beyond the command
 * id, endpoints and status it shares with BaseMessage. It is built with the constructor and Init,
 * then sent in one of three forms: the binary stream from GetTransportByteStream, an XML byte
 * array from GetXml, or an empty JSON object from GetJSON. Received messages are restored through
 * InitFromJSON or through InitfromXmlInternal, which reads back the status element that GetXml
 * writes.
 */
using System;
using System.Xml;

using System.Net.Sockets;

using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class StartUltrasoundReq : BaseMessage<StartUltrasoundReq>
    {

        public StartUltrasoundReq():base()
        {

            // InitfromXmlInternal later compares incoming commands against this value; endpoints
            // stay Unknown until Init supplies them.
            CommandId = DraneRenRemoteCmd.StartUltrasoundReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
           

        }

 
        
        //Used to initialize the object, usually after deserialization
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // Every call resets the status to NoStatus, so an object reused after a failed parse
            // loses its Fail marker.
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        //Used to serialize the object, for network transport
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream<StartUltrasoundReq>(this);
        }

        public string GetJSON()
        {
           
            return "{}";
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base result is not used; with nothing to read, the try body cannot throw, so the
            // method returns true whenever the base call itself completes.
            base.InitFromJSON(json_o);
            bool res = false;

    
            
            try
            {
              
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
                // Only the command id and status are written; any exception from the helpers is
                // swallowed and null is returned, so callers must check for null.
                AddXmlElementLevel2(ref xmlDoc, ref noderoot, X_COMMAND_ID, CommandId2Str());

                AddXmlElementLevel2(ref xmlDoc, ref noderoot, X_STATUS, StatusResultId2Str());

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


          
                // The body is read only when the caller-supplied cmd matches this class; a
                // mismatch or any thrown error resets the object through Init with Unknown
                // endpoints and Fail.
                if (CommandId == DraneRenRemoteCmd.StartUltrasoundReqCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
              

                    // The integer is cast without a range check, so an undefined value such as 42
                    // is stored as is.
                    StatusResultId = (DraneRenRemoteCmdResult)status;

          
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
