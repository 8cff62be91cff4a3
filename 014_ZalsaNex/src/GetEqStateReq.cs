/*
 * Builds a request that carries no payload beyond its command id and status, in both XML and JSON
 * form. GetXml writes only the two header elements. InitfromXmlInternal reads the status back when
 * the command matches and falls back to a failed state otherwise. The JSON form is an empty
 * object, and reading JSON defers to the base class.
 */
#region Using Directives

using System;
using System.Xml;
using System.Xml.Linq;

#endregion

namespace ZalsaNex
{
    public class GetEqStateReq : BaseMessage<GetEqStateReq>
    {
        public string fileName;

        /// <summary>
        /// Neither the constructor nor Init sets StatusResultId, so GetXml writes whatever value
        /// StatusResultId already holds.
        /// </summary>
        public GetEqStateReq()
        {
            CommandId = CapSureRemoteCmd.GetEqStateReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }


        public void Init(
            ApplicationEndpoint sourceEndpoint,
            ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
        }


        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }


        public string GetJSON()
        {
            // The request has no fields of its own to send, so its JSON is an empty object.
            return "{}";
        }

        public override bool InitFromJSON(Object json_o)
        {
            // Any exception from the base call is not caught here and reaches the caller; once
            // that call returns, the method reports true.
            base.InitFromJSON(json_o);
            bool success = false;
            try
            {
                success = true;
            }
            catch (Exception)
            {
                
            }

            return success;
        }

        public override byte[] GetXml()
        {
            byte[] bytes = null;
            XmlDocument xmlDoc = null;
            XmlNode xmlCmdNode = null;

            // Returns null rather than throwing if any step of building the document fails.
            try
            {
                CreateInitialXml(ref xmlDoc, ref xmlCmdNode);

                AddXmlElementLevel2(ref xmlDoc, ref xmlCmdNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlCmdNode, X_STATUS, StatusResultId2Str());


                bytes = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                bytes = null;
            }

            return bytes;
        }


        protected override void InitfromXmlInternal(
            XElement abstracts,
            CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.GetEqStateReqCmd)
                {
                    // Only the status is read; an integer that maps to no named member still casts
                    // to the enum without error.
                    var callAnalyticRespInt = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)callAnalyticRespInt;
                    
                }
                else
                {
                    // On a different command, or on any exception, the message falls back to
                    // Unknown endpoints and Fail status.
                    Init(
                        ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(
                    ApplicationEndpoint.Unknown,
                    ApplicationEndpoint.Unknown,
                    CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
