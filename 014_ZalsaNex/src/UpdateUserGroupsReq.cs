/*
 * Builds and reads a request that lists user–group pairs, each with a command saying what to do
 * with that pairing. Init stores the list and sets NoStatus. GetJSON and InitFromJSON exchange the
 * full entries, with names percent-escaped. GetXml (through AddUserGroups) and InitfromXmlInternal
 * (through GetUserGroups) exchange only the two keys and the command, inside a single list
 * element. Entries whose command is None appear in JSON but are left out of XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [System.SerializableAttribute()]
    public class UpdateUserGroupsReq : BaseMessage<UpdateUserGroupsReq>
    {
        /// <summary>
        /// The constructor starts this as an empty list; Init and JSON input can replace it.
        /// </summary>
        public List<UserGroup_Object> UserGroups;

        public UpdateUserGroupsReq()
        {
            CommandId = DraneRenRemoteCmd.UpdateUserGroupsReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            UserGroups = new List<UserGroup_Object>();
        }

        public void Init(ApplicationEndpoint sourceEndpoint,
            ApplicationEndpoint destinationEndpoint,
            List<UserGroup_Object> usergroups)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // Stores the caller's list itself, not a copy, so later changes the caller makes to
            // that list show up in the serialized output.
            UserGroups = usergroups;
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }



        /// <summary>
        /// A null or empty list yields {"UserGroups":[]}. Each entry's userName and groupName must
        /// be non-null, because Uri.EscapeDataString throws on null.
        /// </summary>
        public string GetJSON()
        {
            string json = "{\"UserGroups\":[";

            if (UserGroups != null && UserGroups.Count > 0)
            {
                for (int i = 0; i < UserGroups.Count; i++)
                {
                    UserGroup_Object ug = UserGroups[i];
                    // Escaping the names keeps quotes and other special characters from breaking
                    // the hand-built JSON; InitFromJSON undoes it with Uri.UnescapeDataString.
                    string temp = "{\"userPk\":" + ug.userPk + ",\"userName\":\"" + Uri.EscapeDataString(ug.userName) +
                        "\",\"groupPk\":" + ug.groupPk + ",\"groupName\":\"" + Uri.EscapeDataString(ug.groupName) + "\",\"command\":" + (int)ug.command + "}";

                    // A comma goes after every entry except the last; with three entries, indexes
                    // 0 and 1 get one and index 2 does not.
                    if (i != (UserGroups.Count - 1))
                    {
                        temp += ",";
                    }
                    json += temp;
                }
            }

            json += "]}";
            return json;
        }


        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool isdataerror = false;
            try
            {
                dynamic abstracts = json_o;
                // The old list is replaced before reading. If an element fails to convert, the
                // entries read so far are kept and the method returns false.
                UserGroups = new List<UserGroup_Object>();
                if (abstracts.UserGroups != null)
                {
                    foreach (dynamic dug in abstracts.UserGroups)
                    {
                        // Each JSON element is converted with ToObject, so its property names must
                        // match UserGroup_Object's members.
                        UserGroup_Object ug = (UserGroup_Object)dug.ToObject<UserGroup_Object>();
                        ug.userName = Uri.UnescapeDataString(ug.userName);
                        ug.groupName = Uri.UnescapeDataString(ug.groupName);
                        UserGroups.Add(ug);
                    }
                }
                isdataerror = true;
            }
            catch (Exception exc)
            {
            }
            return isdataerror;
        }

        /// <summary>
        /// The list element is always appended, even when there are no groups, so readers find
        /// exactly one list element.
        /// </summary>
        private void AddUserGroups(ref XmlDocument doc, ref XmlNode commandNode)
        {
            // users node (plural)
            XmlNode usersNode = doc.CreateElement(X_LIST);
            commandNode.AppendChild(usersNode);

            // List of user groups
            if (UserGroups != null && UserGroups.Count > 0)
            {
                foreach (UserGroup_Object ug in UserGroups)
                {
                    // Entries with command None are skipped entirely, so they are never sent in
                    // XML.
                    if (ug.command != UserGroup_Command.None)
                    {
                        // user Node(singular)
                        XmlNode user = doc.CreateElement(X_USER);

                        // user PK
                        XmlNode uPK = doc.CreateElement(X_PK);
                        uPK.AppendChild(doc.CreateTextNode(ug.userPk.ToString()));
                        user.AppendChild(uPK);

                        // group PK
                        XmlNode gPK = doc.CreateElement(X_GROUPPK);
                        gPK.AppendChild(doc.CreateTextNode(ug.groupPk.ToString()));
                        user.AppendChild(gPK);

                        // group Command
                        XmlNode gCommand = doc.CreateElement(X_TAG1);
                        gCommand.AppendChild(doc.CreateTextNode(((int)ug.command).ToString()));
                        user.AppendChild(gCommand);

                        usersNode.AppendChild(user);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new list rather than clearing the old one, so a reference to the previous list
        /// held elsewhere is not affected.
        /// </summary>
        private void GetUserGroups(ref XElement listNode)
        {
            if (UserGroups != null) UserGroups = null;
            UserGroups = new List<UserGroup_Object>();
            var elements = from el in listNode.Elements(X_USER) select el;
            foreach (XElement element in elements)
            {
                UserGroup_Object ug = new UserGroup_Object();
                // Only the keys and the command are read, because AddUserGroups writes no names;
                // userName and groupName are not set here.
                ug.userPk = GetXmlValueDecimal(element, X_PK);
                ug.groupPk = GetXmlValueDecimal(element, X_GROUPPK);
                ug.command = (UserGroup_Command)GetXmlValueInt(element, X_TAG1);
                UserGroups.Add(ug);
            }
        }

        /// <summary>
        /// The elements are written in this order: command id, status, then the group list. Any
        /// exception gives null.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] bytes = null;
            // Create the root document and add the container and a new item node
            XmlDocument doc = null;
            XmlNode command_node = null;
            try
            {
                CreateInitialXml(ref doc, ref command_node);
                AddXmlElementLevel2(ref doc, ref command_node, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref command_node, X_STATUS, StatusResultId2Str());
                AddUserGroups(ref doc, ref command_node);
                bytes = XmlDocument2ByteArray(doc);
            }
            catch
            {
                bytes = null;
            }
            finally
            {
            }
            return bytes;
        }

        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == DraneRenRemoteCmd.UpdateUserGroupsReqCmd)
                {
                    int tempStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)tempStatus;
                    var list = from el in abstracts.Elements(X_LIST)
                               select el;

                    XElement[] arr = list.ToArray<XElement>();
                    // Groups are read only when exactly one list element is present. With zero or
                    // several, UserGroups keeps its earlier value, which is the constructor's
                    // empty list for a fresh object.
                    if (arr != null && arr.Length == 1)
                    {
                        GetUserGroups(ref arr[0]);
                    }
                }
                else
                {
                    // The arguments are unknown endpoints and Fail; a mismatched command id or any
                    // parse exception ends up here.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
