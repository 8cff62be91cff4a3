/*
 * Request message asking for the groups of one institution, identified by a decimal key plus a
 * subscription number. It is built with the constructor and Init, then serialized either as a
 * small JSON object through GetJSON or as XML through GetXml. It is read back through InitFromJSON
 * or through the XML parse hook that the base message class calls. Both readers fill the same two
 * fields, institutionPk and SubscriptionID, alongside the status inherited from the base.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Linq;


namespace ZalsaNex
{
    [Serializable]
    public class GetGroupsByIReq : BaseMessage<GetGroupsByIReq>
    {
        public decimal institutionPk = default(decimal);
        public int SubscriptionID = 0;

        public GetGroupsByIReq()
            : base()
        {
            // Fixing the command id here lets InitfromXmlInternal later accept only XML carrying
            // this same command.
            this.CommandId = DraneRenRemoteCmd.GetGroupsByIReqCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            institutionPk = default(decimal);
            SubscriptionID = 0;
        }

        /// <summary>
        /// subID defaults to 0, matching the constructor, and status is reset to NoStatus so a
        /// reused instance does not keep a previous result.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, decimal instPk, int subID = 0)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.institutionPk = instPk;
            this.SubscriptionID = subID;
            this.StatusResultId = DraneRenRemoteCmdResult.NoStatus;
           
        }

        public override byte[] GetTransportByteStream()
        {
            return base.GetByteStream(this);
        }

      
        public string GetJSON()
        {
            // For institutionPk 12 and SubscriptionID 3 this yields
            // {"InstPk":12,"SubscriptionID":3}; the keys must match the names InitFromJSON reads.
            string ret = "";
            ret = "{" + "\"InstPk\":" + institutionPk + ",\"SubscriptionID\":" + SubscriptionID + "}";
            return ret;
        }

        #region ----------XML Methods ---------------------

        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool ret = false;
            // A missing or unconvertible member throws and is swallowed, giving false;
            // institutionPk may already hold the new value if only SubscriptionID failed.
            try
            {
                dynamic o_json = (dynamic)json_o;
                this.institutionPk = (decimal)o_json.InstPk;
                this.SubscriptionID = (int)o_json.SubscriptionID;
                ret = true;
            }
            catch (Exception ex)
            {
            }
            return ret;

        }

         public override byte[] GetXml()
        {
            byte[] ret = null;
            XmlDocument doc = null;
            XmlNode commandNode = null;
            try
            {
                CreateInitialXml(ref doc, ref commandNode);
                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_PK, institutionPk.ToString());
                AddXmlElementLevel2(ref doc, ref commandNode, X_IDENTIFIER, SubscriptionID);
                // Any failure while building returns null rather than throwing, so callers must
                // check for null.
                ret = XmlDocument2ByteArray(doc);
                
            }
            catch (Exception ex)
            {
                ret = null;
            }
            return ret;
        }
        #endregion

        #region ----------Parse from Xml Methods ---------------------

        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                // XML for any other command is not parsed; the message is reset with unknown
                // endpoints and a Fail status instead.
                if (this.CommandId == DraneRenRemoteCmd.GetGroupsByIReqCmd)
                {
                    var val = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (DraneRenRemoteCmdResult)val;

                    this.institutionPk = GetXmlValueDecimal(abstracts, X_PK);
                    this.SubscriptionID = GetXmlValueInt(abstracts, X_IDENTIFIER);
                }
                else // cmd reported was something we were not interested in
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch (Exception)
            {
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }

        }
        #endregion

    }

}
