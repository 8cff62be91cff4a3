/*
 * Request message asking for a range of users of one institution, carrying the institution key, a
 * start and end index and a subscription id. A sender fills it through Init and sends it as a
 * binary stream, JSON text or XML, and a receiver rebuilds it from JSON or XML. The XML form
 * stores the indices and the subscription in the generic TAG1 to TAG3 slots. Parse errors are
 * caught: JSON parsing returns false, and XML parsing marks the message Fail.
 */
using System;
using System.Linq;

using System.Runtime.Serialization.Formatters.Binary;

using System.Runtime.Serialization.Json;

using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetUsersByRangeReq : BaseMessage<GetUsersByRangeReq>
    {

        public decimal institutionPk; 
        public int From_Index; 
        public int To_Index;
        public int SubscriptionID;
        /// <summary>
        /// A value of -1 for the key and both indices, and 0 for the subscription, mean the request
        /// has not been filled yet.
        /// </summary>
        public GetUsersByRangeReq()
        {
            CommandId = CapSureRemoteCmd.GetUsersByRangeReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown; 
            institutionPk = -1;
            From_Index = -1;
            To_Index = -1;
            SubscriptionID = 0;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, decimal instPk, int from, int to, int subscriptionID)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;  
            institutionPk = instPk;
            From_Index = from;
            To_Index = to; 
            SubscriptionID = subscriptionID;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The key is written as InstPk, not institutionPk, and InitFromJSON reads that same
            // key, so the two must change together.
            string ret = "{" +
                "\"InstPk\":" + institutionPk +
                ",\"From_Index\":" + From_Index +
                ",\"To_Index\":" + To_Index +
                ",\"SubscriptionID\":" + SubscriptionID +
                "}";
            return ret;
            }
        public override bool InitFromJSON(object json_o)
        {
            // The base fields are set first, so they stay set even when the fields below fail to
            // parse.
            base.InitFromJSON(json_o);
            bool ret = false;
            try
            {
                // Late binding throws if a property is missing or will not cast, so ret stays
                // false and any fields assigned before the failing one keep their new values.
                dynamic json = json_o;
                institutionPk = (decimal)json.InstPk;
                From_Index = (int)json.From_Index;
                To_Index = (int)json.To_Index;
                SubscriptionID = (int)json.SubscriptionID;

                ret = true;
            }
            catch (Exception) { 

            }
            return ret;
        }



        public override byte[] GetXml()
        {
            byte[] returnArray = null;
            XmlDocument xmlDocument = null;
            XmlNode myElement = null;

            try
            {
                CreateInitialXml(ref xmlDocument, ref myElement);
               
                AddXmlElementLevel2(ref xmlDocument, ref myElement, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDocument, ref myElement, X_STATUS, StatusResultId2Str());
                // TAG1 holds From_Index, TAG2 holds To_Index and TAG3 holds SubscriptionID, and
                // InitfromXmlInternal reads the same slots.
                AddXmlElementLevel2(ref xmlDocument, ref myElement, X_PK, institutionPk);
                AddXmlElementLevel2(ref xmlDocument, ref myElement, X_TAG1, From_Index);
                AddXmlElementLevel2(ref xmlDocument, ref myElement, X_TAG2, To_Index);
                AddXmlElementLevel2(ref xmlDocument, ref myElement, X_TAG3, SubscriptionID);

                returnArray = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                // Any failure while building the XML returns null instead of a partial document.
                returnArray = null;
            }
            return returnArray;
        }  
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // Only this request's command id is parsed; any other id, or an exception, resets
                // the message with unknown endpoints and a Fail status.
                if (CommandId == CapSureRemoteCmd.GetUsersByRangeReqCmd)
                {
                    int strResult = GetXmlValueInt(abstracts, X_STATUS);
                    // The stored integer is cast to the enum without a range check.
                    StatusResultId = (CapSureRemoteCmdResult)strResult;
                    institutionPk = GetXmlValueDecimal(abstracts, X_PK);

                    From_Index = GetXmlValueInt(abstracts, X_TAG1);
                    To_Index = GetXmlValueInt(abstracts, X_TAG2);
                    SubscriptionID = GetXmlValueInt(abstracts, X_TAG3);
                    
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }

    }

}
