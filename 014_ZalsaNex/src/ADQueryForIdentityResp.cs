/*
 * Carries the answer to an identity query, which is a result status and a guid string. The
 * replying side builds it with the constructor and Init and sends it through GetJSON or GetXml.
 * The receiving side rebuilds it with InitFromJSON or InitfromXmlInternal. The JSON key for the
 * status is Result, so GetJSON and InitFromJSON must change together.
 */
namespace ZalsaNex
{
    using System;
    using System.Xml;
    using System.Xml.Linq;

    [Serializable]
    public class ADQueryForIdentityResp : BaseMessage<ADQueryForIdentityResp>
    {
        public string guid;

        public ADQueryForIdentityResp()
        {
            CommandId = DraneRenRemoteCmd.ADQueryForIdentityRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            guid = "";
        }

        /// <summary>
        /// Unlike the request, the status comes from the caller, and _GUID is stored as given.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint,
                         ApplicationEndpoint destinationEndpoint,
                         DraneRenRemoteCmdResult status, string _GUID)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = status;
            guid = _GUID;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {          
            int statusResultId = (int)StatusResultId;
            // With a status whose integer is 0 and a guid of abc, this yields
            // {"Result":0,"guid":"abc"}.
            string jsonStr = "{" +
                "\"Result\":" + statusResultId + "," +
                "\"guid\":\"" + guid + "\"}";
            return jsonStr;
        }

        public override bool InitFromJSON(object json_o)
        {
            // If Result is missing or cannot be cast, guid keeps its old value and false is
            // returned.
            base.InitFromJSON(json_o);
            bool retVal = false;
            try
            {
                StatusResultId = (DraneRenRemoteCmdResult)((dynamic)json_o).Result;                
                guid = (string)((dynamic)json_o).guid;               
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
                CreateInitialXml(ref xmlDoc, ref _nodeLevel1);

                AddXmlElementLevel2(ref xmlDoc, ref _nodeLevel1, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref _nodeLevel1, X_STATUS, StatusResultId2Str());
                // The guid is written under X_GUID, the same element that InitfromXmlInternal
                // reads back.
                AddXmlElementLevel2(ref xmlDoc, ref _nodeLevel1, X_GUID, guid);

                retBuff = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                retBuff = null;
            }

            return retBuff;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // On a mismatched command or any read error, the fallback calls the base Init with
                // Fail status, because the four-argument Init here has no default for _GUID; that
                // call passes no guid.
                if (CommandId == DraneRenRemoteCmd.ADQueryForIdentityRespCmd)
                {                 
                    int statusResultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)statusResultId;

                    guid = GetXmlValueString(abstracts, X_GUID);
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
