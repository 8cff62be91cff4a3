/*
 * Carries a list of group-view entries as a request message and converts it to and from JSON and
 * XML. The constructor sets the request command id and an empty list. Init then sets the endpoints
 * and the list, and resets the status to NoStatus. The JSON form carries every field of each
 * entry, with the two names percent-escaped. The XML form holds only the two keys and the command,
 * and only for entries whose command is not None.
 */
using System;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.IO.Pipes;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ZalsaNex
{
	[Serializable]
	public class UpdateGroupViewsReq : BaseMessage<UpdateGroupViewsReq>
	{
		public List<GroupView_Object> GroupViews;

		public UpdateGroupViewsReq()
		{
			CommandId = CapSureRemoteCmd.UpdateGroupViewsReqCmd;
			SourceEndpoint = ApplicationEndpoint.Unknown;
			DestinationEndpoint = ApplicationEndpoint.Unknown;

			GroupViews = new List<GroupView_Object>();
		}

		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
			List<GroupView_Object> groupviews)
		{
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;
			// The list is stored by reference, so later changes by the caller show up in this
			// message.
			GroupViews = groupviews;
			StatusResultId = CapSureRemoteCmdResult.NoStatus;
		}

		public override byte[] GetTransportByteStream()
		{
			return GetByteStream(this);
		}

		public string GetJSON()
		{
			// The text is built by hand, so field order and quoting are fixed here. A null or
			// empty list gives {"GroupViews":[]}.
			string jsonSerializedObject = @"{""GroupViews"":[";

			if (GroupViews != null && GroupViews.Count > 0)
				for (int i = 0; i < GroupViews.Count; i++)
				{
					GroupView_Object G = GroupViews[i];
					// Names go through Uri.EscapeDataString, so quotes and spaces cannot break the
					// JSON. For example, a name "A B" is written as "A%20B", and InitFromJSON
					// reverses this.
					string myObject = @"{""GroupPk_A"":" + G.GroupPk_A + @",""GroupName_A"":""" +
					                  Uri.EscapeDataString(G.GroupName_A) + @""",""GroupPk_B"":" +
					                  G.GroupPk_B + @",""GroupName_B"":""" + Uri.EscapeDataString(G.GroupName_B) +
					                  @""",""InstPk_B"":" + G.InstPk_B + @",""command"":" + (int)G.command + @"}";

					// A comma is added after every entry but the last, so two entries give
					// [{...},{...}].
					if (i != (GroupViews.Count - 1))
						myObject += ",";

					jsonSerializedObject = jsonSerializedObject + myObject;
				}

			jsonSerializedObject += "]}";
			return jsonSerializedObject;
		}

		public override bool InitFromJSON(dynamic json_o)
		{
			// Base fields are read first, so they stay set even if the list below fails to parse.
			base.InitFromJSON((object)json_o);
			bool success = false;

			try
			{
				dynamic json_o1 = json_o;
				// The list is replaced, not merged. If an entry fails partway, the entries already
				// added remain and the method returns false.
				GroupViews = new List<GroupView_Object>();
				if (json_o1.GroupViews != null)
					foreach (dynamic el in json_o1.GroupViews)
					{
						GroupView_Object G = (GroupView_Object)el.ToObject<GroupView_Object>();
						// Uri.UnescapeDataString throws on a null name. The catch below turns that
						// into a false return.
						G.GroupName_A = Uri.UnescapeDataString(G.GroupName_A);
						G.GroupName_B = Uri.UnescapeDataString(G.GroupName_B);
						GroupViews.Add(G);
					}

				success = true;
			}
			catch (Exception) { }
			return success;
		}

		private void AddGroupViews(ref XmlDocument doc, ref XmlNode commandNode)
		{
			XmlNode listNode = doc.CreateElement(X_LIST);
			commandNode.AppendChild(listNode);

			if (GroupViews != null && GroupViews.Count > 0)
				foreach (GroupView_Object go in GroupViews)
				{
					// Entries with command None are left out of the XML. A round trip through XML
					// therefore drops them, along with both names and InstPk_B.
					if (go.command != GroupView_Command.None)
					{
						XmlNode groupNode = doc.CreateElement(X_GROUP);

						XmlNode GroupPk_AElement = doc.CreateElement(X_PK);
						GroupPk_AElement.AppendChild(doc.CreateTextNode(go.GroupPk_A.ToString()));
						groupNode.AppendChild(GroupPk_AElement);

						XmlNode GroupPk_BElement = doc.CreateElement(X_GROUPPK);
						GroupPk_BElement.AppendChild(doc.CreateTextNode(go.GroupPk_B.ToString()));
						groupNode.AppendChild(GroupPk_BElement);

						XmlNode command = doc.CreateElement(X_TAG1);
						command.AppendChild(doc.CreateTextNode(((int)go.command).ToString()));
						groupNode.AppendChild(command);


						listNode.AppendChild(groupNode);
					}
				}
		}

		private void GetGroupViews(ref XElement listNode)
		{
			GroupViews = null;
			GroupViews = new List<GroupView_Object>();

			IEnumerable<XElement> items = from el in listNode.Elements(X_GROUP)
				select el;

			foreach (var el in items)
			{
				GroupView_Object D = new GroupView_Object();

				// Only the two keys and the command are read back. The names and InstPk_B stay at
				// their defaults.
				D.GroupPk_A = GetXmlValueDecimal(el, X_PK);
				D.GroupPk_B = GetXmlValueDecimal(el, X_GROUPPK);
				D.command = (GroupView_Command)GetXmlValueInt(el, X_TAG1);
				GroupViews.Add(D);
			}
		}

		public override byte[] GetXml()
		{
			byte[] returnBytes = null;

			XmlDocument xmlDocument = null;
			XmlNode baseXmlNode = null;

			try
			{
				// The command id and status are written before the list, at the same level as the
				// list.
				CreateInitialXml(ref xmlDocument, ref baseXmlNode);

				AddXmlElementLevel2(ref xmlDocument, ref baseXmlNode, X_COMMAND_ID, CommandId2Str());
				AddXmlElementLevel2(ref xmlDocument, ref baseXmlNode, X_STATUS, StatusResultId2Str());
				AddGroupViews(ref xmlDocument, ref baseXmlNode);

				returnBytes = XmlDocument2ByteArray(xmlDocument);
			}
			catch
			{
				// Any failure while building the XML gives null instead of a partial byte array.
				returnBytes = null;
			}

			return returnBytes;
		}

		protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
		{
			try
			{
				CommandId = cmd;
				if (CommandId == CapSureRemoteCmd.UpdateGroupViewsReqCmd)
				{
					int intValue = GetXmlValueInt(abstracts, X_STATUS);
					StatusResultId = (CapSureRemoteCmdResult)intValue;

					IEnumerable<XElement> listItems = from el in abstracts.Elements(X_LIST)
						select el;

					XElement[] listItemsArray = listItems.ToArray<XElement>();
					// The list is parsed only when exactly one list element is present. With none
					// or several, GroupViews keeps its current value.
					if (listItemsArray != null && listItemsArray.Length == 1)
						GetGroupViews(ref listItemsArray[0]);
				}
				else
				{
					Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
				}
			}
			catch { Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail); }
		}
	}
}
