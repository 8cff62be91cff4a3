/*
 * Response message carrying an institution's key and name, a subscription number, a result status
 * and a list of groups, each group held as a GroupStatus with name, key and description. The
 * response is serialized to JSON with GetJSON, where text values are percent-escaped, or to XML
 * with GetXml, which uses AddGroups for the list. InitFromJSON and the XML parse hook reverse
 * these, the latter via GetGroups. The JSON path carries group descriptions, while the XML path
 * writes and reads only group names and keys, so an XML round trip leaves each Description empty.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System.Collections;
namespace ZalsaNex
{
    public class GroupStatus : IComparable<GroupStatus>
    {
        public string GroupName { get; set; }
        public decimal Pk { get; set; }
        public string Description { get; set; }

        public GroupStatus()
        {
            GroupName = "";
            Pk = decimal.Zero;
            Description = "";
        }

        public GroupStatus(string name, decimal pk, string desc)
        {
            GroupName = name;
            Pk = pk;
            Description = desc;
        }

        /// <summary>
        /// Orders groups by the text of name followed by key, with no separator, so "A" with key 12
        /// and "A1" with key 2 both give "A12" and compare as equal; a null argument throws.
        /// </summary>
        public int CompareTo(GroupStatus obj)
        {
            string thisKey = this.GroupName + this.Pk.ToString();
            string otherKey = obj.GroupName + obj.Pk.ToString();
            return String.Compare(thisKey, otherKey);
        }
    }
    [Serializable]
    public class GetGroupsByIResp : BaseMessage<GetGroupsByIResp>
    {
        public decimal InstitutionPk = default(decimal);
        public string InstitutionName = "";
        /// <summary>
        /// Holds the group list; Init stores the caller's list reference, and both parsers replace
        /// it with a new list.
        /// </summary>
        public List<GroupStatus> _groupStatusCol = new List<GroupStatus>();
        public int SubscriptionID = 0;

        public GetGroupsByIResp() : base()
        {
            this.CommandId = DraneRenRemoteCmd.GetGroupsByIRespCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;            
            InstitutionPk = default(decimal);
            InstitutionName = "";
            _groupStatusCol = new List<GroupStatus>();
            SubscriptionID = 0;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, DraneRenRemoteCmdResult statusResultId, decimal instPk, string instName, List<GroupStatus> groupStatusCol, int subID)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = statusResultId;
            this.InstitutionPk = instPk;
            this.InstitutionName = instName;
            this._groupStatusCol = groupStatusCol;
            this.SubscriptionID = subID;
        }

        public override byte[] GetTransportByteStream()
        {
            return base.GetByteStream(this);
        }

       
        public string GetJSON()
        {
            int r = (int)this.StatusResultId;
            string ret = "";
            // Strings are passed through Uri.EscapeDataString so quotes and other special
            // characters become percent codes, e.g. "A B" becomes "A%20B"; InitFromJSON reverses
            // this with UnescapeDataString.
            ret = "{" + "\"Result\":" + r + ",\"InstPk\":" + InstitutionPk + ",\"InstName\":\"" + System.Uri.EscapeDataString(InstitutionName) + "\",\"SubscriptionID\":" + SubscriptionID + ",\"Groups\":[";
            // A null or empty list still produces an empty Groups array, so the output stays a
            // complete object.
            if (_groupStatusCol != null && _groupStatusCol.Count > 0)
            {
                for (int i = 0; i < this._groupStatusCol.Count; i++)
                {
                    var group = _groupStatusCol[i];
                    var g_json = "{\"GroupName\":\"" + System.Uri.EscapeDataString(group.GroupName) + "\",\"Pk\":" + group.Pk + ",\"Description\":\"" + System.Uri.EscapeDataString(group.Description) + "\"}";
                    ret += g_json;
                    // A comma goes between items only; for three groups it follows indexes 0 and 1
                    // but not 2.
                    if (i != _groupStatusCol.Count - 1)
                    {
                        ret += ",";
                    }
                }
            }
            ret += "]}";

            return ret;
        }

    

        #region ----------XML Methods ---------------------
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool ret = false;
            // Any missing or mistyped member throws and is swallowed, returning false with the
            // fields read so far already overwritten.
            try
            {
                dynamic o_json = (dynamic)json_o;
                this.StatusResultId = (DraneRenRemoteCmdResult)(o_json.Result);
                this.InstitutionPk = (decimal)o_json.InstPk;
                this.InstitutionName = System.Uri.UnescapeDataString((string)o_json.InstName);
                this.SubscriptionID = (int)o_json.SubscriptionID;
                this._groupStatusCol = new List<GroupStatus>();

                if (o_json.Groups != null)
                {
                    foreach (dynamic g in o_json.Groups)
                    {
                        // Each array item is converted to GroupStatus by matching property names,
                        // then its two text fields are unescaped to undo GetJSON's encoding.
                        GroupStatus g_obj = (GroupStatus)(g.ToObject<GroupStatus>());
                        g_obj.GroupName = System.Uri.UnescapeDataString(g_obj.GroupName);
                        g_obj.Description = System.Uri.UnescapeDataString(g_obj.Description);
                        this._groupStatusCol.Add(g_obj);
                    }
                }

                ret = true;
            }
            catch (Exception ex)
            {
            }
            return ret;

        }

        private void AddGroups(ref XmlDocument doc, ref XmlNode commandNode)
        {
            // Each group becomes an X_GROUP element under the command node with X_GROUPNAME and
            // X_PK children; Description is not written.
            if (_groupStatusCol != null && _groupStatusCol.Count > 0)
            {
                foreach (GroupStatus gs in _groupStatusCol)
                {
                    XmlNode g = doc.CreateElement(X_GROUP);
                    commandNode.AppendChild(g);

                    XmlNode name = doc.CreateElement(X_GROUPNAME);
                    name.AppendChild(doc.CreateTextNode(gs.GroupName));
                    g.AppendChild(name);

                    XmlNode pk = doc.CreateElement(X_PK);
                    pk.AppendChild(doc.CreateTextNode(gs.Pk.ToString()));
                    g.AppendChild(pk);
                }
            }
        }
        public override byte[] GetXml()
        {
            byte[] ret = null;
            XmlDocument doc = null;
            XmlNode commandNode = null;
            try
            {
                CreateInitialXml(ref doc, ref commandNode);
                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_PK, InstitutionPk.ToString()); 
                AddXmlElementLevel2(ref doc, ref commandNode, X_NAME, InstitutionName);
                AddXmlElementLevel2(ref doc, ref commandNode, X_IDENTIFIER, SubscriptionID);
                AddGroups(ref doc, ref commandNode);
                ret = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any failure while building returns null rather than throwing.
                ret = null;
            }

            return ret;
        }
        #endregion

        #region ----------Parse from Xml Methods ---------------------
        private void GetGroups(ref XElement abstracts)
        {
            this._groupStatusCol = null;
            this._groupStatusCol = new List<GroupStatus>();
            
            // Only direct children of abstracts named X_GROUP are read.
            IEnumerable groups = abstracts.Elements(X_GROUP)
                .Select(e => e);

            foreach (XElement grp in groups)
            {
                // A group whose name or key element is missing makes Element return null and the
                // Value access throw; the catch drops just that group and keeps reading the rest.
                try
                {
                    GroupStatus gs = new GroupStatus();
                    XElement name = grp.Element(X_GROUPNAME);
                    gs.GroupName = name.Value;
                    XElement pk = grp.Element(X_PK);
                    // String2Decimal converts the key text; if it throws, the catch below skips
                    // that group.
                    gs.Pk = String2Decimal(pk.Value);
                    _groupStatusCol.Add(gs);
                }
                catch
                {

                }
            }
            
        }

        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                // Only XML for the response command is parsed; status, institution fields and then
                // groups are read in that order, and any other command resets the message with
                // unknown endpoints and a Fail status.
                if (this.CommandId == DraneRenRemoteCmd.GetGroupsByIRespCmd)
                {
                    var val = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (DraneRenRemoteCmdResult)val;

                    this.InstitutionPk = GetXmlValueDecimal(abstracts, X_PK);
                    this.InstitutionName = GetXmlValueString(abstracts, X_NAME);
                    this.SubscriptionID = GetXmlValueInt(abstracts, X_IDENTIFIER);
                    this.GetGroups(ref abstracts);
                }
                else // cmd reported was something we were not interested in
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch (Exception)
            {
                // A failure while reading any field also ends in the same Fail reset.
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }

        }
        #endregion
        
    }
}
