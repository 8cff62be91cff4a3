/*
 * Carries a request that asks for an identity by one query parameter and its value, and converts
 * it to and from JSON and XML. A sender builds it with the constructor and Init, then serializes
 * it through GetTransportByteStream, GetJSON or GetXml. A receiver fills it with InitFromJSON, or
 * through InitfromXmlInternal, which is given the XML root element and the command already read.
 * Both text forms carry queryParam as an integer, so both sides must share the enum's numeric
 * values.
 */
namespace ZalsaNex
{
    using System;
using System.Web;
    using System.Xml;
    using System.Xml.Linq;    

    [Serializable]
    public class ADQueryForIdentityReq : BaseMessage<ADQueryForIdentityReq>
    {
        public ADParam queryParam;
        public string queryValue;

        /// <summary>
        /// Defaults give an empty query with Unknown endpoints; StatusResultId is not set here.
        /// </summary>
        public ADQueryForIdentityReq()
        {
            CommandId = DraneRenRemoteCmd.ADQueryForIdentityReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            queryParam = ADParam.Unknown;
            queryValue = "";
        }

        /// <summary>
        /// Sets the status to NoStatus along with the query, and stores value as given.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint,
                         ApplicationEndpoint destinationEndpoint,
                         ADParam param,
                         string value)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;

            queryParam = param;
            queryValue = value;
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;       
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// queryParam is written as its integer value; queryValue is escaped as a JSON string.
        /// </summary>
        public string GetJSON()
        {          
            // For a queryParam whose integer is 3 and a queryValue of a"b, this builds
            // {"queryParam":3,"queryValue":"a\"b"}; the encoding keeps quotes and backslashes in
            // the value from ending the JSON string early.
            string jsonStr = "{" +
                             "\"queryParam\":" + (int)queryParam + "," +                             
                             "\"queryValue\":\"" + HttpUtility.JavaScriptStringEncode(queryValue) + "\"}";
            return jsonStr;
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base fields are read first. If reading queryParam fails, queryValue keeps its
            // old value and false is returned; a failure on queryValue leaves the new queryParam
            // in place.
            base.InitFromJSON(json_o);
            bool retVal = false;
            try
            {               
                queryParam = (ADParam)((dynamic)json_o).queryParam;                
                queryValue = (string)((dynamic)json_o).queryValue;                
                retVal = true;
            }
            catch (Exception)
            {                
            }
            return retVal;
        }

        public override byte[] GetXml()
        {           
            byte[] retBuff = null;
            XmlDocument xmlDoc = null;
            XmlNode _nodeLevel1 = null;

            try
            {                
                // CreateInitialXml fills both variables through ref, and the AddXmlElementLevel2
                // calls below add their elements under _nodeLevel1.
                CreateInitialXml(ref xmlDoc, ref _nodeLevel1);

                AddXmlElementLevel2(ref xmlDoc, ref _nodeLevel1, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref _nodeLevel1, X_STATUS, StatusResultId2Str());

                // The XML form carries the parameter as its integer value, as GetJSON does.
                AddXmlElementLevel2(ref xmlDoc, ref _nodeLevel1, X_PARAM, (int)queryParam);

                AddXmlElementLevel2(ref xmlDoc, ref _nodeLevel1, X_VALUE, queryValue);

                retBuff = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any failure gives null rather than a partial document, so callers must test for
                // null.
                retBuff = null;
            }

            return retBuff;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // Fields are read only when the command matches. On a mismatch or any read error,
                // the three-argument Init resolves to the base class, because this class's Init
                // takes four arguments; it passes Unknown endpoints and Fail status.
                if (CommandId == DraneRenRemoteCmd.ADQueryForIdentityReqCmd)
                {                 
                    int statusResultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)statusResultId;

                    queryParam = (ADParam)GetXmlValueInt(abstracts, X_PARAM);
                    queryValue = GetXmlValueString(abstracts, X_VALUE);
                }
                else
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
