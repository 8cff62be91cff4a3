/*
 * Defines a request to stop an encounter connection, carrying only the command id, endpoints and
 * status from BaseMessage. It is sent as the binary stream from GetTransportByteStream or as XML
 * from GetXml. InitfromXmlInternal restores the status from that XML when the command matches. It
 * declares no JSON methods of its own.
 */
using System;
using System.Xml;

using System.Net.Sockets;

using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class StopEncounterConnectReq : BaseMessage<StopEncounterConnectReq>
    {

        public StopEncounterConnectReq():base()
        {

            // This is the value InitfromXmlInternal compares incoming commands against.
            CommandId = DraneRenRemoteCmd.StopEncounterConnectReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
           

        }

 
        
        //Used to initialize the object, usually after deserialization
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // Init always clears the status, so any status must be assigned after Init.
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        //Used to serialize the object, for network transport
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream<StopEncounterConnectReq>(this);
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

                // Status is the only element written after the command id; helper exceptions are
                // swallowed and null is returned.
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


          
                // On a different command, or if reading X_STATUS throws, the object is reset
                // through Init with Unknown endpoints and Fail.
                if (CommandId == DraneRenRemoteCmd.StopEncounterConnectReqCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
              

                    // The int is cast directly, so values outside the defined results are stored
                    // unchanged.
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
