/*
 * Carries a notification that a group changed: its previous and current names, its key, its
 * institution key, a description and a notification kind. It converts these to and from JSON text
 * and XML bytes. A sender fills the fields through the constructor and Init, then calls GetJSON,
 * GetXml or GetTransportByteStream. A receiver rebuilds an instance through InitFromJSON or
 * through the XML path that ends in InitfromXmlInternal. The XML form also carries the command id
 * and status, which the JSON text built here leaves out.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GroupUpdateNotif : BaseMessage<GroupUpdateNotif>
    {
        /// <summary>
        /// Name before the change, paired with GroupName; the constructor sets both to empty
        /// strings rather than null.
        /// </summary>
        public string old_GroupName;
        public string GroupName;
        public decimal GroupPk;
        public decimal InstitutionPk;
        public string GroupDescription;
        public UpdateNotifType NotifType;

        public GroupUpdateNotif()
        {
            CommandId = CapSureRemoteCmd.GroupUpdateNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            old_GroupName = "";
            GroupName = "";
            GroupPk = 0;
            InstitutionPk = 0;
            GroupDescription = "";
            NotifType = UpdateNotifType.None;
        }

        /// <summary>
        /// Sets the endpoints and every payload field in one call; StatusResultId is not touched
        /// here, so it keeps whatever value it already had.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, 
                         string old_name, string new_name, 
                         decimal groupPk, decimal instPk, string description, UpdateNotifType notifType)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.old_GroupName = old_name;
            this.GroupName = new_name;
            this.GroupPk = groupPk;
            this.InstitutionPk = instPk;
            this.GroupDescription = description;
            this.NotifType = notifType;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Builds the JSON by hand, percent-encoding each string with Uri.EscapeDataString so that
        /// quotes or backslashes in names cannot break the literal; null becomes empty. For
        /// example, GroupName A "B" is written as A%20%22B%22, and NotifType is written as its
        /// integer value.
        /// </summary>
        public string GetJSON()
        {
            int notifType = (int)NotifType;
            string escapedDesc = Uri.EscapeDataString(this.GroupDescription ?? "");
            return ("{" +
                "\"InstitutionPk\":" + this.InstitutionPk + "," +
                "\"GroupPk\":" + GroupPk + "," +
                "\"OldGroupName\":\"" + Uri.EscapeDataString(old_GroupName?? "") + "\"," +
                "\"GroupName\":\"" + Uri.EscapeDataString(GroupName?? "") + "\"," +
                "\"NotifType\":" + notifType +  "," +
                "\"Description\":\"" + escapedDesc + "\"" +
            "}");
        }

        /// <summary>
        /// Reads the members by name through dynamic binding and undoes the percent-encoding that
        /// GetJSON applied. A missing member or failed cast throws, is swallowed, and yields false;
        /// fields assigned before the failing member keep their new values.
        /// </summary>
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool res = false;
            try
            {
                dynamic json = json_o;
                this.InstitutionPk = (decimal)json.InstitutionPk;
                this.GroupPk = (decimal)json.GroupPk;
                this.old_GroupName = Uri.UnescapeDataString((string)json.OldGroupName ?? "");
                this.GroupName = Uri.UnescapeDataString((string)json.GroupName ?? "");
                this.NotifType = (UpdateNotifType)json.NotifType;
                this.GroupDescription = Uri.UnescapeDataString((string)json.Description ?? "");
                res = true;
            }
            catch (Exception )
            {
            }
            return res;
        }

        /// <summary>
        /// Writes the payload under generic tag names: X_TAG1 holds the old name, X_TAG2 the new
        /// name, X_TAG3 the institution key and X_TAG4 the notification kind as an integer.
        /// InitfromXmlInternal reads the same tags, so the two must change together. Any exception
        /// yields null instead of bytes.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] res = null;
            XmlDocument document = null;
            XmlNode level1 = null;
            try
            {
                CreateInitialXml(ref document, ref level1);

                AddXmlElementLevel2(ref document, ref level1, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref document, ref level1, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref document, ref level1, X_TAG1, old_GroupName);
                AddXmlElementLevel2(ref document, ref level1, X_TAG2, GroupName);
                AddXmlElementLevel2(ref document, ref level1, X_PK, GroupPk.ToString());
                AddXmlElementLevel2(ref document, ref level1, X_TAG3, InstitutionPk.ToString());
                AddXmlElementLevel2(ref document, ref level1, X_TAG4, ((int)NotifType).ToString());
                AddXmlElementLevel2(ref document, ref level1, X_DESC, GroupDescription);

                res = XmlDocument2ByteArray(document);
            }
            catch
            {
                res = null;
            }

            return res;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Fields are read only when the command id matches this message type; otherwise,
                // or if any read throws, the message is reset through the three-argument Init with
                // a Fail status.
                if (CommandId == CapSureRemoteCmd.GroupUpdateNotifCmd)
                {
                    int ivalue = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)ivalue;
                    old_GroupName = GetXmlValueString(abstracts, X_TAG1);
                    GroupName = GetXmlValueString(abstracts, X_TAG2);
                    GroupPk = GetXmlValueDecimal(abstracts, X_PK);
                    InstitutionPk = GetXmlValueDecimal(abstracts, X_TAG3);
                    GroupDescription = GetXmlValueString(abstracts, X_DESC);
                    NotifType = (UpdateNotifType)GetXmlValueInt(abstracts, X_TAG4);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown,
                    ApplicationEndpoint.Unknown,
                    CapSureRemoteCmdResult.Fail);
            }

        }
    }
}
