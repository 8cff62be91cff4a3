/*
 * Carries a result status, an institution key and name, and a list of GroupStatus entries as a
 * message tagged with GetGroupsByI2RespCmd. Init sets all values at once and stores the caller's
 * list reference rather than a copy. GetJSON pairs with InitFromJSON and GetXml with
 * InitfromXmlInternal. The XML path hands the list to AddGroups when writing and to GetGroups when
 * reading, and both use X_GROUP elements holding X_GROUPNAME, X_PK and X_DESC children. Both
 * readers replace _groupStatusCol with a fresh list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetGroupsByI2Resp : BaseMessage<GetGroupsByI2Resp>
    {
        public decimal InstitutionPk;
        public String InstitutionName;
        /// <summary>
        /// Null is tolerated by GetJSON and AddGroups, which then emit no groups.
        /// </summary>
        public List<GroupStatus> _groupStatusCol;

        public GetGroupsByI2Resp()
        {
            this.CommandId = CapSureRemoteCmd.GetGroupsByI2RespCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            InstitutionPk = 0;
            InstitutionName = "";
            this._groupStatusCol = new List<GroupStatus>();
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, decimal instPk, String instName, List<GroupStatus> groupStatusCol)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = statusResultId;
            this.InstitutionPk = instPk;
            this.InstitutionName = instName;
            this._groupStatusCol = groupStatusCol;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The status goes out as its integer value under Result, which InitFromJSON casts back
            // to the enum.
            int s = (Int32)StatusResultId;
            String m_json = "{\"Result\":" + s + ",\"InstPk\":" + InstitutionPk + ",\"InstName\":\"" + Uri.EscapeDataString(InstitutionName ?? "") + "\",\"Groups\":[";
            if (_groupStatusCol != null && _groupStatusCol.Count > 0)
                for (int c = 0; c < _groupStatusCol.Count; c++)
                {
                    var entry = _groupStatusCol[c];
                    // Group name and description are percent-escaped like the institution name, so
                    // characters such as quotes cannot break the JSON text; a null description is
                    // sent as empty.
                    String g = "{\"GroupName\":\"" + Uri.EscapeDataString(entry.GroupName) + "\",\"Pk\":" + entry.Pk + ",\"Description\":\"" + Uri.EscapeDataString(entry.Description ?? "") + "\"}";
                    m_json += g;
                    // A comma follows every entry but the last, so two groups produce {..},{..}
                    // and an empty or null list produces Groups:[].
                    if (c != _groupStatusCol.Count - 1)
                        m_json += ",";
                }
            m_json += "]}";

            return m_json;
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);

            bool b = false;

            try
            {
                dynamic json = json_o;
                this.StatusResultId = (CapSureRemoteCmdResult)json.Result;
                InstitutionPk = (decimal)json.InstPk;
                InstitutionName = Uri.UnescapeDataString((string)json.InstName ?? "");
                // The list is replaced, not appended to, so reading into a reused object drops its
                // previous groups. If a later entry fails, the entries added so far remain and the
                // method returns false.
                this._groupStatusCol = new List<GroupStatus>();
                if (json.Groups != null)
                    foreach (var j in json.Groups)
                    {
                        // Each array item is converted to a GroupStatus first, and its two strings
                        // are then decoded in place to undo the escaping done by GetJSON.
                        var entry = (GroupStatus)j.ToObject<GroupStatus>();
                        entry.GroupName = Uri.UnescapeDataString(entry.GroupName);
                        entry.Description = Uri.UnescapeDataString(entry.Description ?? "");
                        this._groupStatusCol.Add(entry);
                    }

                b = true;
            }
            catch (Exception e)
            {
            }

            return b;
        }

        private void AddGroups(ref XmlDocument doc, ref XmlNode commandNode)
        {
            if (_groupStatusCol != null)
            {
                for (int i = 0; i < _groupStatusCol.Count; ++i)
                {
                    // Each entry becomes one X_GROUP element appended to the command node in list
                    // order. It holds its name, key and description as child elements, and the key
                    // is written with decimal.ToString.
                    XmlNode groupNode = doc.CreateElement(X_GROUP);
                    commandNode.AppendChild(groupNode);

                    XmlNode groupName = doc.CreateElement(X_GROUPNAME);
                    groupName.AppendChild(doc.CreateTextNode((_groupStatusCol[i]).GroupName));
                    groupNode.AppendChild(groupName);

                    XmlNode groupPk = doc.CreateElement(X_PK);
                    groupPk.AppendChild(doc.CreateTextNode((_groupStatusCol[i]).Pk.ToString()));
                    groupNode.AppendChild(groupPk);

                    XmlNode groupDescription = doc.CreateElement(X_DESC);
                    groupDescription.AppendChild(doc.CreateTextNode((_groupStatusCol[i]).Description));
                    groupNode.AppendChild(groupDescription);
                }
            }
        }

        private void GetGroups(ref XElement abstracts)
        {
            this._groupStatusCol = null;
            this._groupStatusCol = new List<GroupStatus>();
            var elements1 = abstracts.Elements(X_GROUP);

            // The try sits inside the loop, so a group element missing any of its three children
            // throws on .Value of a null element. Only that group is skipped; the others are still
            // added.
            foreach (var element in elements1.Select(e => e))
                try
                {
                    var groupName = new GroupStatus();
                    var elemGroup = element.Element(X_GROUPNAME);
                    groupName.GroupName = elemGroup.Value;

                    var elemGroupPk = element.Element(X_PK);
                    groupName.Pk = String2Decimal(elemGroupPk.Value);

                    var eleGroupDescription = element.Element(X_DESC);
                    groupName.Description = eleGroupDescription.Value;
                    this._groupStatusCol.Add(groupName);
                }
                catch
                {
                }
        }

        public override byte[] GetXml()
        {
            byte[] msg_b = null;
            XmlDocument doc = null;
            XmlNode commandNode = null;

            try
            {
                // Step 1 - create XmlDocument, create a declaration, and a document node
                // 'doc' and 'commandNode' are returned from this call.
                CreateInitialXml(ref doc, ref commandNode);

                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_PK, InstitutionPk.ToString());
                AddXmlElementLevel2(ref doc, ref commandNode, X_INSTITUTIONNAME, this.InstitutionName);
                // Groups are written after the scalar fields, as siblings of them under the
                // command node.
                AddGroups(ref doc, ref commandNode);

                // Finally, save the document into a memory stream
                msg_b = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Callers get null rather than partial bytes when any step throws.
                msg_b = null;
            }

            return msg_b;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                // Parsing happens only when the command matches this type's response command. Any
                // other command, or an exception in the scalar reads, falls back to Init with Fail
                // status, while errors inside single groups are absorbed by GetGroups.
                if (this.CommandId == CapSureRemoteCmd.GetGroupsByI2RespCmd)
                {
                    int result = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)result;

                    this.InstitutionPk = GetXmlValueDecimal(abstracts, X_PK);
                    this.InstitutionName = GetXmlValueString(abstracts, X_INSTITUTIONNAME);

                    GetGroups(ref abstracts);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
