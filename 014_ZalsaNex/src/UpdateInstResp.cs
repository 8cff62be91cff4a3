/*
 * Carries one status result for the UpdateInstRespCmd command and converts it to and from JSON
 * text and XML bytes, using helpers from BaseMessage. A sender sets it up with the constructor and
 * Init, then calls GetJSON, GetXml or GetTransportByteStream. A receiver refills it through
 * InitFromJSON or InitfromXmlInternal. Both parse paths catch their errors: the JSON path returns
 * false, and the XML path falls back to a Fail status.
 */
namespace ZalsaNex
{
    using System;
    using System.Linq;
    using System.Web;
    using System.Xml;
    using System.Xml.Linq;

    [Serializable]
    public class UpdateInstResp : BaseMessage<UpdateInstResp>
    {
        //Constructor
        public UpdateInstResp()
        {
            // Fixing the command id here lets GetXml tag the message and lets InitfromXmlInternal
            // recognise it; the endpoints stay Unknown until Init supplies them.
            this.CommandId = DraneRenRemoteCmd.UpdateInstRespCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint,
            ApplicationEndpoint destinationEndpoint,
            DraneRenRemoteCmdResult statusResultId)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = statusResultId;
        }

        //Overriden functions from common base class
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The enum is written as its integer value, so a status whose underlying value is 3
            // produces {"Result":3}; InitFromJSON casts that number back.
            int iStatus = (int)this.StatusResultId;
            string js = "{" + "\"Result\":" + iStatus + "}";
            return js;
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            // Base fields are filled first and the base result is ignored; only the Result read
            // below decides the return value.
            base.InitFromJSON((object)json_o);
            bool retVal = false;
            try
            {
                // If Result is absent or cannot convert, the exception is swallowed,
                // StatusResultId keeps its previous value and false is returned.
                this.StatusResultId = (DraneRenRemoteCmdResult)json_o.Result;
                retVal = true;
            }
            catch (Exception)
            {
            }

            return retVal;
        }
        public override byte[] GetXml()
        {
            // Any exception while building the document yields null, so callers must treat null as
            // failure rather than wait for an exception.
            byte[] xmlByteArray = null;
            XmlDocument xmlDocument = null;
            XmlNode xmlParentNode = null;
            try
            {
                //First call this base class function to do the initialization
                CreateInitialXml(ref xmlDocument, ref xmlParentNode);

                //Now insert all "this" class member, one by one
                AddXmlElementLevel2(ref xmlDocument, ref xmlParentNode, X_COMMAND_ID, this.CommandId2Str());
                AddXmlElementLevel2(ref xmlDocument, ref xmlParentNode, X_STATUS, this.StatusResultId2Str());

                xmlByteArray = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                xmlByteArray = null;
            }

            return xmlByteArray;
        }


        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
		{
            try
            {
                this.CommandId = cmd; //Set up before the core base function is called

                //First figure out the test result
                if (this.CommandId == DraneRenRemoteCmd.UpdateInstRespCmd)
                {
                    // The status element is read as an integer and cast directly to the result
                    // enum.
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (DraneRenRemoteCmdResult)status;
                }
                else
                {
                    // A mismatched command keeps the CommandId set above, but the endpoints become
                    // Unknown and the result becomes Fail.
                    Init(ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Read errors end in the same Fail state, so this method does not pass exceptions
                // to its caller.
                Init(ApplicationEndpoint.Unknown,
                    ApplicationEndpoint.Unknown,
                    DraneRenRemoteCmdResult.Fail);
            }
		}
    }
}
