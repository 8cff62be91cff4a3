/*
 * Acknowledges a configuration save by carrying only a status result. It writes that status as
 * JSON {"Result":n} or as XML with command id and status, and reads it back from either form. Its
 * Init sets the endpoints and the status together, and the XML reader uses it to fall back to
 * Fail.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex {
   [Serializable()]
   public class SaveECConfigResp : BaseMessage<SaveECConfigResp> {
      public SaveECConfigResp()
         : base() {
         this.CommandId = CapSureRemoteCmd.SaveECConfigRespCmd;
         this.SourceEndpoint = ApplicationEndpoint.Unknown;
         this.DestinationEndpoint = ApplicationEndpoint.Unknown;
      }
      public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId) {
         this.SourceEndpoint = sourceEndpoint;
         this.DestinationEndpoint = destinationEndpoint;
         this.StatusResultId = statusResultId;
      }
      public override byte[] GetTransportByteStream() {
         return GetByteStream(this);
      }
      public string GetJSON() {
         var result = (int)StatusResultId;
         // The enum goes out as its underlying integer, e.g. a status whose value is 3 becomes
         // {"Result":3}.
         return "{\"Result\":" + result + "}";
      }
      public override bool InitFromJSON(object json_o) {
         base.InitFromJSON(json_o);
         var ret = false;
         try {
            // A missing or non-numeric Result makes the dynamic cast throw, so the method returns
            // false and the status is unchanged.
            StatusResultId = (CapSureRemoteCmdResult)(((dynamic)json_o).Result);
            ret = true;
         } catch (Exception) { }
         return ret;
      }
      public override byte[] GetXml() {
         byte[] retArr = null;
         XmlDocument doc = null;
         XmlNode commandNode = null;
         try {

            CreateInitialXml(ref doc, ref commandNode);
            AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
            AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
            retArr = XmlDocument2ByteArray(doc);
         } catch {
            retArr = null;
         }
         return retArr;
      }
      protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd) {
         try {
            CommandId = cmd;
            if (CommandId == CapSureRemoteCmd.SaveECConfigRespCmd) {
               int cmdResult = GetXmlValueInt(abstracts, X_STATUS);
               StatusResultId = (CapSureRemoteCmdResult)cmdResult;
            } else {
               // Init leaves CommandId untouched, so a mismatched command keeps the received id,
               // with status Fail and unknown endpoints.
               Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
         } catch {
            // Any parse error, such as a status element that is not an integer, resets the message
            // to the same Fail state.
            Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
         }
      }
   }
}
