/*
 * Acknowledges an email request with a status only. The status is written as JSON {"Result":n} or
 * as XML with command id and status, and it is read back from either form. The class has no Init
 * of its own; the XML reader uses the inherited Init taking a status to fall back to Fail.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex {
   [Serializable()]
   public class SendEmailResp : BaseMessage<SendEmailResp> {
      public SendEmailResp() : base() {
         this.CommandId = CapSureRemoteCmd.SendEmailRespCmd;
         this.SourceEndpoint = ApplicationEndpoint.Unknown;
         this.DestinationEndpoint = ApplicationEndpoint.Unknown;

      }
      public override byte[] GetTransportByteStream() {
         return GetByteStream(this);
      }

      public string GetJSON() {
         var result = (int)this.StatusResultId;
         return "{" +
            "\"Result\":" + result + "" +
            "}";
      }
      public override bool InitFromJSON(object json_o) {
         base.InitFromJSON(json_o);
         var ret = false;
         try {
            // A missing or non-numeric Result throws inside the cast, so the method returns false
            // and the status stays as it was.
            this.StatusResultId = (CapSureRemoteCmdResult)(((dynamic)json_o).Result);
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
            if (CommandId == CapSureRemoteCmd.SendEmailRespCmd) {
               int cmdResult = GetXmlValueInt(abstracts, X_STATUS);
               StatusResultId = (CapSureRemoteCmdResult)cmdResult;
            } else {
               // The mismatched command falls back to Fail; CommandId was already set to the
               // received value above.
               Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
         } catch {
            // Any read error, such as a status element that is not an integer, ends in the same
            // Fail state.
            Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
         }
      }

   }
}
