/*
 * Defines a snapshot request with no payload beyond the command id, endpoints and status shared
 * through BaseMessage. Callers create it, set the endpoints with Init and send it as the binary
 * stream from GetTransportByteStream, as XML from GetXml, or as the empty JSON object from
 * GetJSON. InitfromXmlInternal turns received XML back into an object, restoring the status when
 * the command matches; InitFromJSON has nothing to read.
 */
using System;
using System.Xml;

using System.Net.Sockets;

using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class TakeSnapshotReq : BaseMessage<TakeSnapshotReq>
    {


        public TakeSnapshotReq():base()
        {

            // InitfromXmlInternal requires exactly this command id before it reads the status.
            CommandId = DraneRenRemoteCmd.TakeSnapshotReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;


        }

 
        
        //Used to initialize the object, usually after deserialization
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // The status is cleared to NoStatus on every Init call, whatever it held before.
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
          
        }

        //Used to serialize the object, for network transport
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream<TakeSnapshotReq>(this);
        }

        public string GetJSON()
        {
           
            // The message has no fields of its own, so the result is always {}.
            return "{}";
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool res = false;

    
            
            try
            {
              
                // The try body cannot throw, so the result is true whenever the base call returns.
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

                // Unlike TakeControlOfExamCameraReq, the status element is written here and read
                // back below.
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


          
                // A different command, or any exception while reading X_STATUS, resets the object
                // through Init with Unknown endpoints and Fail.
                if (CommandId == DraneRenRemoteCmd.TakeSnapshotReqCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);

                    // An undefined integer such as 99 is stored as is, since enum casts do not
                    // check range.
                    StatusResultId = (DraneRenRemoteCmdResult)status;



          
                }
                else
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
