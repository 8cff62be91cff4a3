/*
 * Requests a file transfer by carrying a file path as text, with transport-byte and XML forms
 * only. GetXml writes the command id, the status and the path. InitfromXmlInternal reads the
 * status and path back when the command id matches, and otherwise falls back to a Fail status.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex {
   [Serializable()]
   public class SendFileReq : BaseMessage<SendFileReq> {
      public string FilePath;
      public SendFileReq() : base() {
         CommandId = CapSureRemoteCmd.SendFileReqCmd;
         SourceEndpoint = ApplicationEndpoint.Unknown;
         DestinationEndpoint = ApplicationEndpoint.Unknown;
         // An empty path marks a request that has not been initialised.
         FilePath = "";
      }
      public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, String filepath) {
         SourceEndpoint = sourceEndpoint;
         DestinationEndpoint = destinationEndpoint;
         FilePath = filepath;
         // Init resets the status to NoStatus, so a reused message does not carry an earlier
         // result.
         StatusResultId = CapSureRemoteCmdResult.NoStatus;
      }
      public override byte[] GetTransportByteStream() {
         return GetByteStream(this);
      }

      public override byte[] GetXml() {
         byte[] retArr = null;
         XmlDocument doc = null;
         XmlNode commandNode = null;
         try {

            CreateInitialXml(ref doc, ref commandNode);
            AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
            AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
            // The path is sent as plain text; this class reads or attaches no file contents.
            AddXmlElementLevel2(ref doc, ref commandNode, X_PATH, FilePath);

            retArr = XmlDocument2ByteArray(doc);
         } catch {
            retArr = null;
         }
         return retArr;
      }

      protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd) {
         try {
            CommandId = cmd;
            if (CommandId == CapSureRemoteCmd.SendFileReqCmd) {
               int cmdResult = GetXmlValueInt(abstracts, X_STATUS);
               // The status integer is cast without a range check.
               StatusResultId = (CapSureRemoteCmdResult)cmdResult;
               FilePath = GetXmlValueString(abstracts, X_PATH);

               return;
            }
            Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
         } catch {
            // Any read failure, such as a missing or non-integer status, ends in the Fail
            // fallback.
            Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
         }
      }

   }
}
