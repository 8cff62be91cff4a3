/*
 * Defines the reply to a take-control-of-exam-camera request, whose only content beyond the
 * command id and endpoints is the result status. The status travels as the Result number in JSON
 * through GetJSON and InitFromJSON, or as the X_STATUS element through GetXml and
 * InitfromXmlInternal. GetTransportByteStream gives the binary form. The class declares no Init of
 * its own, so the constructor leaves the endpoints Unknown.
 */
using System;
using System.Xml;

using System.Net.Sockets;

using System.Xml.Linq;

namespace ZalsaNex
{
    public class TakeControlOfExamCameraResp : BaseMessage<TakeControlOfExamCameraResp>
    {

        public TakeControlOfExamCameraResp():base()
        {

            // StatusResultId is not set here and keeps whatever value BaseMessage gives it.
            CommandId = DraneRenRemoteCmd.TakeControlOfExamCameraRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;


        }

 

        //Used to serialize the object, for network transport
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream<TakeControlOfExamCameraResp>(this);
        }

        public string GetJSON()
        {
            var statid = (int)StatusResultId;

            // With a status whose integer value is 2, the output is {"Result":2}.
            return "{\"Result\":"+statid+"}";
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool res = false;

    
            
            try
            {
    
                
                // The dynamic Result value is cast straight to the enum; if the property is
                // missing or not convertible, the exception is caught, the status is unchanged and
                // false is returned.
                StatusResultId = (DraneRenRemoteCmdResult)((dynamic)json_o).Result;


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

                // Unlike the matching request, this reply writes the status so the receiver can
                // read the outcome.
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


          
                // Only a matching command has its status read; any other command or a thrown error
                // leads to the Fail reset through Init.
                if (CommandId == DraneRenRemoteCmd.TakeControlOfExamCameraRespCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);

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
