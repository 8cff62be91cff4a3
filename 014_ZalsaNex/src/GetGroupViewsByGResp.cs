/*
 * Response message for a group-views query: it carries the status, the queried GroupPk and a list
 * of GroupView_Object entries, each pairing an A group with a B group plus InstPk_B and a command
 * value. In JSON the list is an array whose names are percent-escaped with Uri.EscapeDataString on
 * output and restored with UnescapeDataString on input. In XML it is a run of X_GROUP elements,
 * written by AddGroupViews and read back by GetGroupViews. The command value travels only in JSON;
 * XML parsing sets it to None. Both serializers treat a null or empty list as no entries.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;


using System.Runtime.Serialization.Json;
using System.Xml;
using System.Text.RegularExpressions;


namespace ZalsaNex
{
    /// <summary>
    /// Entry with public setters. The keys that GetJSON writes equal these property names, which
    /// lets ToObject in InitFromJSON fill them.
    /// </summary>
    public class GroupView_Object
    {
        public decimal GroupPk_A { get; set; }
            public string GroupName_A { get; set; }
            public decimal GroupPk_B { get; set; }
            public string GroupName_B { get; set; }
            public decimal InstPk_B { get; set; }
            public GroupView_Command command { get; set; }

        public GroupView_Object()
        {

        }

        /// <summary>
        /// This form leaves both names null and InstPk_B at 0; GetJSON writes such null names as
        /// empty strings.
        /// </summary>
        public GroupView_Object(decimal grouppk_a, decimal grouppk_b,GroupView_Command c)
        {
            GroupPk_A = grouppk_a;
            GroupPk_B = grouppk_b;            
            command = c;
        }
        public GroupView_Object (decimal grouppk_a, string groupname_a, decimal grouppk_b, string groupname_b, decimal instpk_b, GroupView_Command c)
        {
            GroupPk_A = grouppk_a;
            GroupName_A = groupname_a;
            GroupPk_B = grouppk_b;
            GroupName_B = groupname_b;
            InstPk_B = instpk_b;
            command = c;
        }
    }

    [Serializable]
    public class GetGroupViewsByGResp : BaseMessage<GetGroupViewsByGResp>
    {
        public decimal GroupPk; // Unique ID of the specific Group.

        /// <summary>
        /// Init can store null here; GetJSON and AddGroupViews both treat null like an empty list.
        /// </summary>
        public List<GroupView_Object> GroupViewCol;

        public GetGroupViewsByGResp()
        {
            CommandId = CapSureRemoteCmd.GetGroupViewsByGRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            GroupPk = decimal.MinusOne;
            GroupViewCol = new List<GroupView_Object>();
        }
        //!Initialize object with command parameters.
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId,
            decimal grouppk, List<GroupView_Object> gvCol)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            GroupPk = grouppk;
            // The caller's list is stored by reference, so later changes to it show up in this
            // message's JSON and XML.
            GroupViewCol = gvCol;
        }
        public override byte[] GetTransportByteStream()
        {
            byte[] buf;
            buf = GetByteStream(this as BaseMessage<GetGroupViewsByGResp>);
            return buf;
        }

        public string GetJSON()
        {
            int iResult = (int)StatusResultId;


            // Opens the object. For example, Result 1, GroupPk 7 and no views end as
            // {"Result":1,"GroupPk":7,"GroupViews":[]}.
            string json = "{" + "\"Result\":" + iResult + "," + "\"GroupPk\":" + GroupPk + "," + "\"GroupViews\":[";

            if (GroupViewCol != null && GroupViewCol.Count > 0)
            {
                for (int i = 0; i < GroupViewCol.Count; i++)
                {
                    GroupView_Object obj = GroupViewCol[i];
                    // Names go through Uri.EscapeDataString, so quotes and spaces can't break the
                    // JSON string; for example, A B becomes A%20B. Null names become empty
                    // strings, and command is written as its integer value.
                    string tmpStr = "{" +
                        "\"GroupPk_A\":" + obj.GroupPk_A + "," +
                        "\"GroupName_A\":\"" + Uri.EscapeDataString(obj.GroupName_A ?? string.Empty) + "\"," +
                         "\"GroupPk_B\":" + obj.GroupPk_B + "," +
                         "\"GroupName_B\":\"" + Uri.EscapeDataString(obj.GroupName_B ?? string.Empty) + "\"," +
                         "\"InstPk_B\":" + obj.InstPk_B
                        + "," +
                         "\"command\":" + (int)obj.command + "}";

                    // A comma follows every entry but the last, so two entries give [{...},{...}]
                    // with no trailing comma.
                    if(i != GroupViewCol.Count - 1)
                    {
                        tmpStr += ",";
                    }

                    json += tmpStr;

                }
            }

            json += "]}";
            return json;
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool ret = false;

            try
            {
                dynamic json = json_o;

                // Result, GroupPk and GroupViews are read in that order. If Result or GroupPk
                // can't be converted, the exception returns false before GroupViewCol is replaced.
                StatusResultId = (CapSureRemoteCmdResult)json.Result;

                GroupPk = (decimal)json.GroupPk;

                GroupViewCol = new List<GroupView_Object>();
                if(json.GroupViews != null)
                {
                    foreach (var a in json.GroupViews)
                    {
                        // A missing GroupName leaves the property null, and UnescapeDataString
                        // rejects null with an exception. The whole parse then returns false, and
                        // GroupViewCol holds only the entries added before that one.
                        GroupView_Object gv_obj = (GroupView_Object)a.ToObject<GroupView_Object>();

                        gv_obj.GroupName_A = Uri.UnescapeDataString(gv_obj.GroupName_A);
                        gv_obj.GroupName_B = Uri.UnescapeDataString(gv_obj.GroupName_B);
                        GroupViewCol.Add(gv_obj);
                    }
                }

                ret = true;
            }
            catch (System.Exception)
            {
            }

            return ret;
        }

        private void AddGroupViews(ref XmlDocument doc, ref XmlNode commandNode)
        {

            if(GroupViewCol != null && GroupViewCol.Count > 0)
            {
                foreach (GroupView_Object obj in GroupViewCol)
                {
                    // Each entry becomes one X_GROUP child with five elements: GroupName_A in
                    // X_GROUPNAME, GroupPk_A in X_PK, then GroupName_B, GroupPk_B and InstPk_B in
                    // X_TAG1 to X_TAG3. The command value is not written.
                    XmlNode attrNode = doc.CreateElement(X_GROUP);
                    commandNode.AppendChild(attrNode);

                    XmlNode groupnameNode = doc.CreateElement(X_GROUPNAME);
                    groupnameNode.AppendChild(doc.CreateTextNode(obj.GroupName_A));
                    attrNode.AppendChild(groupnameNode);

                    XmlNode pkNode = doc.CreateElement(X_PK);
                    pkNode.AppendChild(doc.CreateTextNode(obj.GroupPk_A.ToString()));
                    attrNode.AppendChild(pkNode);
                    
                    XmlNode tag1Node = doc.CreateElement(X_TAG1);
                    tag1Node.AppendChild(doc.CreateTextNode(obj.GroupName_B));
                    attrNode.AppendChild(tag1Node);

                    XmlNode tag2Node = doc.CreateElement(X_TAG2);
                    tag2Node.AppendChild(doc.CreateTextNode(obj.GroupPk_B.ToString()));
                    attrNode.AppendChild(tag2Node);

                    XmlNode tag3Node = doc.CreateElement(X_TAG3);
                    tag3Node.AppendChild(doc.CreateTextNode(obj.InstPk_B.ToString()));
                    attrNode.AppendChild(tag3Node);
                }
            }

        }

        private void GetGroupViews(ref XElement abstracts)
        {
            GroupViewCol = null;
            GroupViewCol = new List<GroupView_Object>();

            // Only direct X_GROUP children of abstracts are read, in document order.
            var groupviews = from e in abstracts.Elements(X_GROUP) select e;
            foreach (XElement el in groupviews)
            {
                try
                {
                    // An entry is added only after all five child elements are read. If one is
                    // missing, .Value on null throws, the catch skips that entry, and the loop
                    // goes on to the next.
                    GroupView_Object obj = new GroupView_Object();
                    
                    XElement xgroupname = el.Element(X_GROUPNAME);
                    obj.GroupName_A = xgroupname.Value;

                    XElement xpk = el.Element(X_PK);
                    obj.GroupPk_A = String2Decimal(xpk.Value);

                    XElement xname = el.Element(X_TAG1);
                    obj.GroupName_B = xname.Value;

                    XElement xvalue = el.Element(X_TAG2);
                    obj.GroupPk_B = String2Decimal(xvalue.Value);

                    XElement xid = el.Element(X_TAG3);
                    obj.InstPk_B = String2Decimal(xid.Value);
                                                            
                    // XML carries no command, so every parsed entry gets None.
                    obj.command = GroupView_Command.None;

                    GroupViewCol.Add(obj);
                }
                catch
                {

                }
            }


        }
    
    public override byte[] GetXml()
        {
            byte[] byteArray = null;

            XmlDocument doc = null;
            XmlNode commandNode = null;
            try
            {
                CreateInitialXml(ref doc, ref commandNode);

                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                // The message key comes before the entries, which AddGroupViews appends after it;
                // any exception makes GetXml return null.
                AddXmlElementLevel2(ref doc, ref commandNode, X_PK, GroupPk);

                AddGroupViews(ref doc, ref commandNode);

                byteArray = XmlDocument2ByteArray(doc);
            }
            catch
            {
                byteArray = null;
            }
            return byteArray;
        }


        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.GetGroupViewsByGRespCmd)
                {

                    int statusid = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusid;

                    // Status and key are read first. GetGroupViews catches errors per entry, so
                    // one bad X_GROUP doesn't send the message to the Fail fallback.
                    GroupPk = GetXmlValueDecimal(abstracts, X_PK);

                    GetGroupViews(ref abstracts);

                }
                else
                {
                    // Any other command id, or an exception while reading status or key, ends in
                    // Init with Unknown endpoints and the Fail result.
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
