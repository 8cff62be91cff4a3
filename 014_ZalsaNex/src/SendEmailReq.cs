/*
 * Requests that an email with a subject and message be sent for a user key. It converts to
 * transport bytes, to a flat JSON object with URI-escaped text fields, and to XML with the raw
 * text. It reads both the JSON and the XML form back. Init sets the status to NoStatus, while XML
 * reading takes the status from the message.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex {
   [Serializable()]
   public class SendEmailReq : BaseMessage<SendEmailReq> {
      public decimal UserPk;
      public string Subject;
      public string Message;
      public SendEmailReq() : base() {
         CommandId = CapSureRemoteCmd.SendEmailReqCmd;
         SourceEndpoint = ApplicationEndpoint.Unknown;
         DestinationEndpoint = ApplicationEndpoint.Unknown;
         // -1 marks a request whose user key has not been set.
         UserPk = Decimal.MinusOne;
         Subject = "";
         Message = "";
      }
      public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, decimal userpk, string sub, string msg) {
         SourceEndpoint = sourceEndpoint;
         DestinationEndpoint = destinationEndpoint;
         UserPk = userpk;
         Subject = sub;
         Message = msg;
         StatusResultId = CapSureRemoteCmdResult.NoStatus;
      }
      public override byte[] GetTransportByteStream() {

         return GetByteStream(this);
      }
      
      public string GetJSON() {
         // URI escaping stops quotes and backslashes from breaking the JSON strings, e.g. a"b is
         // written as a%22b; UserPk goes out as an unquoted number.
         return "{" +
            "\"UserPk\":" + UserPk + "," +
            "\"Subject\":\"" + Uri.EscapeDataString(Subject??"") + "\"," +
            "\"Message\":\"" + Uri.EscapeDataString(Message??"") + "\"" +
            "}";
      }
      public override bool InitFromJSON(object json_o) {
         base.InitFromJSON(json_o);
         var ret = false;
         try {
            // Fields are assigned in order, so if reading Subject or Message then fails, UserPk is
            // already updated while the method returns false.
            UserPk = (decimal)(((dynamic)json_o).UserPk);
            // A missing text member falls back to "" through ??, and unescaping reverses the
            // escaping done in GetJSON.
            Subject = Uri.UnescapeDataString((string)(((dynamic)json_o).Subject??""));
            Message = Uri.UnescapeDataString((string)(((dynamic)json_o).Message??""));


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
            AddXmlElementLevel2(ref doc, ref commandNode, X_USERPK, UserPk);
            // Unlike the JSON form, subject and message go into the XML without URI escaping, and
            // the reader takes them back as they are through GetXmlValueString.
            AddXmlElementLevel2(ref doc, ref commandNode, X_SUBJECT, Subject);
            AddXmlElementLevel2(ref doc, ref commandNode, X_MESSAGE, Message);

            retArr = XmlDocument2ByteArray(doc);
         } catch {
            retArr = null;
         }
         return retArr;
      }

      protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd) {
         try {
            CommandId = cmd;
            if (CommandId == CapSureRemoteCmd.SendEmailReqCmd) {
               int cmdResult = GetXmlValueInt(abstracts, X_STATUS);
               StatusResultId = (CapSureRemoteCmdResult)cmdResult;

               UserPk = GetXmlValueDecimal(abstracts, X_USERPK);
               Subject = GetXmlValueString(abstracts, X_SUBJECT);
               Message = GetXmlValueString(abstracts, X_MESSAGE);
               return;
            }
            // A command id that does not match falls back to the Init overload taking a status,
            // with Fail.
            Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
         } catch {
            Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
         }
      }

   }
}
