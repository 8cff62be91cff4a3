/*
 * Carries a byte array of configuration from one endpoint to another as a request message. It
 * converts the message to and from transport bytes, JSON and XML. Both text forms hold the bytes
 * as Base64, and the JSON form also URI-escapes that Base64 text. When a reader cannot decode the
 * Base64, configuration becomes an empty array and the message does not fail.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex {
   [Serializable()]
   public class SaveECConfigReq : BaseMessage<SaveECConfigReq> {
      public byte[] configuration;

      public SaveECConfigReq(): base() {
         CommandId = CapSureRemoteCmd.SaveECConfigReqCmd;
         SourceEndpoint = ApplicationEndpoint.Unknown;
         DestinationEndpoint = ApplicationEndpoint.Unknown;
         // Starting with an empty array rather than null lets the Base64 encoders below produce ""
         // for a fresh message.
         configuration = new byte[0];
      }
      public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, byte[] config) {
         SourceEndpoint = sourceEndpoint;
         DestinationEndpoint = destinationEndpoint;
         configuration = config;
         StatusResultId = CapSureRemoteCmdResult.NoStatus;
      }
      public override byte[] GetTransportByteStream() {
         return GetByteStream(this);
      }
      public string GetJSON() {
         var bytes2json = "";
         try {
            // A null configuration makes ToBase64String throw; the catch leaves "" so the JSON
            // still contains the field.
            bytes2json = Convert.ToBase64String(configuration);
         } catch { }
         // Escaping turns the Base64 characters '+', '/' and '=' into percent codes, e.g. bytes
         // {1} give "AQ==", which is written as "AQ%3D%3D".
         return "{\"configuration\":\"" + Uri.EscapeDataString(bytes2json??"") + "\"}";
      }
      public override bool InitFromJSON(object json_o) {
         base.InitFromJSON(json_o);
         var ret = false;
         try {
            // If the member is missing or is not a string, the outer catch returns false and
            // configuration keeps its previous value.
            string bytes64 = Uri.UnescapeDataString((string)(((dynamic)json_o).configuration??""));
            configuration = new byte[0];
            try {
               // Invalid Base64 leaves the empty array in place, yet the method still returns
               // true.
               configuration = System.Convert.FromBase64String(bytes64);
            } catch { }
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
            String bytes2xml = "";
            try {
               bytes2xml = Convert.ToBase64String(configuration);
            } catch { }
            AddXmlElementLevel2(ref doc, ref commandNode, X_BYTES, bytes2xml);
            retArr = XmlDocument2ByteArray(doc);
         } catch {
            // Any failure while building the document yields null instead of a partial buffer.
            retArr = null;
         }
         return retArr;
      }
      protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd) {
         try {
            CommandId = cmd;
            if (CommandId == CapSureRemoteCmd.SaveECConfigReqCmd) {
               int cmdResult = GetXmlValueInt(abstracts, X_STATUS);
               // The integer is cast without a range check, so unknown status values pass through
               // unchanged.
               StatusResultId = (CapSureRemoteCmdResult)cmdResult;
               string bytes64 = GetXmlValueString(abstracts, X_BYTES);

               configuration = new byte[0];
               try {
                  configuration = System.Convert.FromBase64String(bytes64);
               } catch { }
               return;
            }
            // A command id that does not match falls through to the Init overload taking a status,
            // with Fail; CommandId keeps the received value set above.
            Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
         } catch {
            Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
         }
      }
   }
}
