/*
 * Defines a request to take control of the exam camera, with no payload of its own. Unlike the
 * other requests, its XML carries only the command id, and InitfromXmlInternal reads nothing from
 * the body; it only checks that the command matches. GetJSON returns an empty object, and
 * InitFromJSON accepts any input that the base call accepts.
 */
using System;
using System.Xml;

using System.Net.Sockets;

using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class TakeControlOfExamCameraReq : BaseMessage<TakeControlOfExamCameraReq>
    {

        public TakeControlOfExamCameraReq():base()
        {

            // InitfromXmlInternal requires exactly this command id; any other value triggers its
            // Fail reset.
            CommandId = DraneRenRemoteCmd.TakeControlOfExamCameraReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
           

        }

 
        
        //Used to initialize the object, usually after deserialization
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        //Used to serialize the object, for network transport
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream<TakeControlOfExamCameraReq>(this);
        }

        public string GetJSON()
        {
           
            // There are no fields of its own to expose, so the result is always the two characters
            // {}.
            return "{}";
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool res = false;

    
            
            try
            {
              
                // Nothing inside the try can throw, so true is returned whenever the base call
                // completes; the base return value is ignored.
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
                // No status element is written, which matches the reader below that never looks
                // for one.
                AddXmlElementLevel2(ref xmlDoc, ref noderoot, X_COMMAND_ID, CommandId2Str());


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


          
                // A matching command leaves every other field as it was; only a mismatch or an
                // exception triggers the Init reset with Unknown endpoints and Fail.
                if (CommandId != DraneRenRemoteCmd.TakeControlOfExamCameraReqCmd)
                {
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
