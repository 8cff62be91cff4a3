/*
 * Asks that a conference status be passed to a set of remote servers. It carries a subject user
 * key, a destination user key, a conference id and a list of server ids, with transport-byte and
 * XML forms only. GetXml writes the single values as elements and the ids as one list element
 * through AddServerIds. InitfromXmlInternal reads them back and uses GetServerIds for the list.
 * The constructor marks unset keys and ids with -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex {
   [Serializable()]
   public class SendConfStatusToRemoteServersReq : BaseMessage<SendConfStatusToRemoteServersReq> {
      /// <summary>
      /// Init stores the caller's list itself rather than a copy, so later changes to that list
      /// show up in this message.
      /// </summary>
      public List<int> serverIdCol;
      public decimal subjectUserPk;
      public decimal destinationUserPk;
      public int conferenceId;

      public SendConfStatusToRemoteServersReq(): base() {
         CommandId = CapSureRemoteCmd.SendConfStatusToRemoteServersReqCmd;
         SourceEndpoint = ApplicationEndpoint.Unknown;
         DestinationEndpoint = ApplicationEndpoint.Unknown;
         serverIdCol = new List<int>();
         subjectUserPk = Decimal.MinusOne;
         destinationUserPk = Decimal.MinusOne;
         conferenceId = -1;
      }
      public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, List<int> _serverIdCol, Decimal _subjectUserPk,  Decimal _destinationUserPk,int _conferenceId) {
         SourceEndpoint = sourceEndpoint;
         DestinationEndpoint = destinationEndpoint;
         this.serverIdCol = _serverIdCol;
         this.subjectUserPk = _subjectUserPk;
         this.destinationUserPk = _destinationUserPk;
         this.conferenceId = _conferenceId;
      }
      public override byte[] GetTransportByteStream() {
         return GetByteStream(this);
      }
      /// <summary>
      /// The list element is appended even when the collection is null or empty, so output from
      /// this method always holds exactly one list element.
      /// </summary>
      private void AddServerIds(ref XmlDocument doc, ref XmlNode commandNode) {
         XmlNode identifiers = doc.CreateElement(X_LIST);
         if (serverIdCol != null && serverIdCol.Count > 0) {
            foreach(var id in serverIdCol) {
               XmlNode idCell = doc.CreateElement(X_IDENTIFIER);
               idCell.AppendChild(doc.CreateTextNode(id.ToString()));
               identifiers.AppendChild(idCell);
            }
         }
         commandNode.AppendChild(identifiers);

      }
      /// <summary>
      /// Replaces the collection with a new one holding every child whose text parses as an int;
      /// for children "3", "x", "7" the result is [3, 7].
      /// </summary>
      private void GetServerIds(ref XElement listNode) {
         serverIdCol = null;
         serverIdCol = new List<int>();
         var idNodes = from el in listNode.Elements(X_IDENTIFIER) select el;
         foreach (var idElement in idNodes) {
            int id = -1;
            if (int.TryParse(idElement.Value, out id)) {
               serverIdCol.Add(id);
            }
         }
      }

      public override byte[] GetXml() {
         byte[] retArr = null;
         XmlDocument doc = null;
         XmlNode commandNode = null;
         try {

            CreateInitialXml(ref doc, ref commandNode);
            AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
            AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
            AddXmlElementLevel2(ref doc, ref commandNode, X_USERPK, subjectUserPk);
            // destinationUserPk travels under X_USERID, and the reader takes it from that same
            // element, so the writer and the reader must change together.
            AddXmlElementLevel2(ref doc, ref commandNode, X_USERID, destinationUserPk);
            AddXmlElementLevel2(ref doc, ref commandNode, X_CONFERENCEID, conferenceId);
            AddServerIds(ref doc, ref commandNode);
            retArr = XmlDocument2ByteArray(doc);
         } catch {
            retArr = null;
         }
         return retArr;
      }

      protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd) {
         try {
            CommandId = cmd;
            if (CommandId == CapSureRemoteCmd.SendConfStatusToRemoteServersReqCmd) {
               int cmdResult = GetXmlValueInt(abstracts, X_STATUS);
               StatusResultId = (CapSureRemoteCmdResult)cmdResult;


               subjectUserPk = GetXmlValueDecimal(abstracts, X_USERPK);
               destinationUserPk = GetXmlValueDecimal(abstracts, X_USERID);
               conferenceId = GetXmlValueInt(abstracts, X_CONFERENCEID);
               XElement[] lists = (from el in abstracts.Elements(X_LIST) select el).ToArray();
               // With no list element or more than one, serverIdCol keeps its prior value, which
               // after construction is an empty list.
               if (lists != null && lists.Length==1) {
                  GetServerIds(ref lists[0]);
               }
               return;
            }
            // A command id that does not match falls back to the Init overload taking a status,
            // with Fail, while CommandId keeps the received value.
            Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
         } catch {
            Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
         }
      }

   }
}
