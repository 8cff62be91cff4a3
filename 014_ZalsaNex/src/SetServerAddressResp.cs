/*
 * Carries a single result status for the set-server-address command and converts it to and from a
 * transport byte stream, a small JSON object and an XML document. The constructor fixes the
 * command id and unknown endpoints. GetXml writes the command id and the status.
 * InitfromXmlInternal reads the status back only when the incoming command id matches; otherwise
 * it resets through the inherited three-argument Init with a Fail result. InitFromJSON reads the
 * same Result number that GetJSON writes.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class SetServerAddressResp : BaseMessage<SetServerAddressResp>
    {
        // CTOR
        public SetServerAddressResp()
        {
            CommandId = CapSureRemoteCmd.SetServerAddressRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The enum is written as its underlying integer, so a status whose value is 3 gives
            // the text {"Result":3}, and InitFromJSON casts that number back.
            int resultType = (int)StatusResultId;

            return "{\"Result\":"+resultType+"}";
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);

            bool ret = false;

            try {
                // Dynamic member access throws when the object has no Result member or the member
                // won't convert. The catch then leaves the status unchanged and the method returns
                // false, although the base handler above has already run.
                StatusResultId = (CapSureRemoteCmdResult)((dynamic)json_o).Result;
                ret = true;
            } catch (Exception) {
            }

            return ret;
        }

        public override byte[] GetXml()
        {
            byte[] ret = null;

            // create root
            XmlDocument doc = null;
            XmlNode commandNode = null;

            try
            {
                CreateInitialXml(ref doc, ref commandNode);

                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());

                // Any exception while the document is built makes GetXml return null instead of
                // throwing, so callers must check for null.
                ret = XmlDocument2ByteArray(doc);
            }
            catch
            {
                ret = null;
            } // end try-catch

            // done.
            return ret;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.SetServerAddressRespCmd)
                {
                    // A C# enum cast does no range check, so an integer with no named member still
                    // becomes a CapSureRemoteCmdResult value.
                    int resultType = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)resultType;
                }
                else
                {
                    this.Init(ApplicationEndpoint.Unknown, 
                              ApplicationEndpoint.Unknown, 
                              CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                this.Init(ApplicationEndpoint.Unknown, 
                          ApplicationEndpoint.Unknown, 
                          CapSureRemoteCmdResult.Fail);
            } // end try-catch
        } // end InitfromXml

    }
}
