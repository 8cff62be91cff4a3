/*
 * Defines a video-start request that names the two sides of a call: a flag for whether the sender
 * is the caller, plus caller and callee id strings. It has no JSON methods. It travels either as
 * the binary stream from GetTransportByteStream or as XML from GetXml, whose status, flag and id
 * elements InitfromXmlInternal reads back when the command matches. Init sets the endpoints and
 * call fields together and clears the status to NoStatus.
 */
using System;
using System.Xml;

using System.Net.Sockets;

using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class StartVideoReq : BaseMessage<StartVideoReq>
    {


        /// <summary>
        /// Call-side fields; the constructor sets them to false and empty strings, so the XML
        /// writer has values before Init runs.
        /// </summary>
        public bool _isCaller;
        public string _callerId;
        public string _calleeId;


        public StartVideoReq():base()
        {

            CommandId = DraneRenRemoteCmd.StartVideoReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;



            _isCaller = false;
            _callerId = "";
            _calleeId = "";

        }

 
        
        //Used to initialize the object, usually after deserialization
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, bool isCaller, string callerId, string calleeId)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;

            _isCaller = isCaller;
            _callerId = callerId;
            _calleeId = calleeId;

            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
          
        }

        //Used to serialize the object, for network transport
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream<StartVideoReq>(this);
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


                // The flag is passed as a bool and is read back on the receiving side with
                // GetXmlValueBool from the same X_ISCALLER element.
                AddXmlElementLevel2(ref xmlDoc, ref noderoot, X_ISCALLER, _isCaller);
                AddXmlElementLevel2(ref xmlDoc, ref noderoot, X_CALLERID, _callerId);
                AddXmlElementLevel2(ref xmlDoc, ref noderoot, X_CALLEEID, _calleeId);

                result = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any failure yields null instead of a partially built document.
                result = null;
            }
            return result;
        }

 

            protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;


          
                if (CommandId == DraneRenRemoteCmd.StartVideoReqCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);

                    StatusResultId = (DraneRenRemoteCmdResult)status;



                    // Fields are assigned one at a time, so if a later read throws, earlier fields
                    // such as the status keep their new values while the catch resets the object.
                    _isCaller = GetXmlValueBool(abstracts, X_ISCALLER);
                    _callerId = GetXmlValueString(abstracts, X_CALLERID);
                    _calleeId = GetXmlValueString(abstracts, X_CALLEEID);
          
                }
                else
                {
                    // A mismatched command skips every read and goes straight to the Init reset
                    // with Unknown endpoints and Fail.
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
