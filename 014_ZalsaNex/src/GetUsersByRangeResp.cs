/*
 * Carries a response listing the users in a range: an institution key, a total count, a
 * subscription id, the call's result and one status entry per user. The same fields round-trip
 * through three forms: a binary transport stream from the base class, a hand-built JSON string
 * read back by InitFromJSON, and an XML document read back by InitfromXmlInternal. The JSON form
 * carries each user's status, avatar fields and device list. The XML form writes only name, user
 * key, profile key and address, so those other fields come back empty after an XML round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
  [Serializable]
  public  class GetUsersByRangeResp : BaseMessage<GetUsersByRangeResp>
  {
    public decimal           institutionPk;
    public int               SubscriptionID;


    public List<UserStatus> userCol;
    public Int32            fullcount;

    public GetUsersByRangeResp()
    {
      CommandId = CapSureRemoteCmd.GetUsersByRangeRespCmd;
      SourceEndpoint = ApplicationEndpoint.Unknown;
      DestinationEndpoint = ApplicationEndpoint.Unknown;
      institutionPk = -1;
      userCol   = new List<UserStatus>();
      fullcount = 0;
      SubscriptionID = -1;
    }

    /// <summary>
    /// Keeps the caller's list reference rather than a copy, so later changes the caller makes to
    /// that list show up in this message.
    /// </summary>
    public void Init(ApplicationEndpoint sourceEndpoint,ApplicationEndpoint destinationEndpoint ,
      CapSureRemoteCmdResult statusResultId,
      decimal instPk,
      List<UserStatus> users,
      Int32            fullc,
      Int32            subID
     )
    {
      this.SourceEndpoint = sourceEndpoint;
      this.DestinationEndpoint = destinationEndpoint;
      this.StatusResultId = statusResultId;

      this.institutionPk = instPk;
      this.userCol = users;
      this.fullcount = fullc;
      this.SubscriptionID = subID;
    }
    public override byte[] GetTransportByteStream()
    {
      return base.GetByteStream(this);
    }
    /// <summary>
    /// Builds the JSON by string concatenation, writing enums as their integer values. For a result
    /// value of 0, institution 5 and one user "a b" with no devices, the output starts
    /// {"Result":0,"InstPk":5,"FullCount":1,"SubscriptionID":-1,"Users":[{"UserName":"a%20b", and
    /// that user ends with "Devices":[]}.
    /// </summary>
    public string GetJSON()
    {
      var res = (int)this.StatusResultId;

      String retStr = "{\"Result\":" + res + ",\"InstPk\":" + institutionPk + ",\"FullCount\":" + fullcount + ",\"SubscriptionID\":" + SubscriptionID + "," ;
      retStr += "\"Users\":[";

      // A null or empty list still yields "Users":[], which InitFromJSON reads back as an empty
      // list.
      if (userCol != null && userCol.Count > 0)
      {
        for (int i = 0; i < userCol.Count; i++)
        {
          var item = userCol[i];

          var status = (int)item.status;
          // Name, address and avatar link are percent-escaped with Uri.EscapeDataString so that
          // quotes and backslashes cannot break the JSON string; InitFromJSON reverses this. A
          // null address or link becomes an empty string.
          var itemStr = "{\"UserName\":\"" + Uri.EscapeDataString(item.UserName) + "\",\"UserPk\":" + item.UserPk
                        + ",\"pacsUserProfilePk\":" + item.pacsUserProfilePk + ",\"status\":" + status 
                        + ",\"address\":\"" + Uri.EscapeDataString(item.address ?? "")  + "\",\"avatarVersion\":" + item.avatarVersion + ",\"avatarFileLink\":\"" + Uri.EscapeDataString(item.avatarFileLink ?? "")
                        + "\",\"Devices\":[";
          if (item.Devices != null && item.Devices.Count > 0)
          {
            for (int ii = 0; ii < item.Devices.Count; ii++)
            {
              var d = item.Devices[ii];

              // DeviceState is written unquoted as its lowercased text, so a boolean state becomes
              // a JSON true or false literal.
              string dev = "{\"DeviceName\":\"" + d.DeviceName + "\",\"DeviceState\":" + d.DeviceState.ToString().ToLower() + "}";
              itemStr += dev;
              // Commas go only between elements, so the last device and the last user are not
              // followed by one.
              if (ii != item.Devices.Count - 1)
              {
                itemStr += ",";
              }
            }
          }
          itemStr += "]}";
          retStr += itemStr;
          if (i != this.userCol.Count - 1)
          {
            retStr += ",";
          }
        }
      }
      retStr += "]}";
      
      return retStr;
    }

    /// <summary>
    /// Returns true only when every field and every user was read. Any exception returns false and
    /// leaves in place the fields already assigned.
    /// </summary>
    public override bool InitFromJSON(dynamic json_o)
    {
      base.InitFromJSON((object)json_o);

      bool res = false;
      try
      {
        this.StatusResultId = (CapSureRemoteCmdResult)json_o.Result;
        this.institutionPk = (decimal)json_o.InstPk;
        this.fullcount = (int)json_o.FullCount;
        this.SubscriptionID = (int)json_o.SubscriptionID;
        this.userCol = new List<UserStatus>();
        if (json_o.Users != null)
        {
          foreach (var item in json_o.Users)
          {
            // Each user object is converted with ToObject, and then its three escaped strings are
            // unescaped; a missing address or avatar link becomes an empty string.
            var uStat = (UserStatus)(item.ToObject<UserStatus>());
            uStat.UserName = Uri.UnescapeDataString(uStat.UserName);
            uStat.address = Uri.UnescapeDataString(uStat.address ?? "") ;
            uStat.avatarFileLink = Uri.UnescapeDataString(uStat.avatarFileLink ?? "") ;
            this.userCol.Add(uStat);
          }
        }
        res = true;
      }
      catch (Exception)
      {
      }
      return res;
    }
    /// <summary>
    /// Appends one user element per entry directly under the command node, each holding text
    /// children; a null or empty list adds nothing.
    /// </summary>
    private void AddUsers(ref XmlDocument doc, ref XmlNode commandNode)
    {
      if (userCol != null && userCol.Count > 0)
      {
        foreach (UserStatus detPk in userCol)
        {
          XmlNode x = doc.CreateElement(X_USER);
          commandNode.AppendChild(x);

          XmlNode itm = doc.CreateElement(X_USERNAME);
          itm.AppendChild(doc.CreateTextNode(detPk.UserName));
          x.AppendChild(itm);

          itm = doc.CreateElement(X_USERPK);
          itm.AppendChild(doc.CreateTextNode(detPk.UserPk.ToString()));
          x.AppendChild(itm);

          itm = doc.CreateElement(X_PACSUSERPROFILEPK);
          itm.AppendChild(doc.CreateTextNode(detPk.pacsUserProfilePk.ToString()));
          x.AppendChild(itm);

          itm = doc.CreateElement(X_IPADDRESS);
          itm.AppendChild(doc.CreateTextNode(detPk.address));
          x.AppendChild(itm);

        }
      }
    }
    /// <summary>
    /// Replaces the list before reading, so a response with no user elements yields an empty list.
    /// Each element is read in its own try block, so a malformed one is dropped while the rest are
    /// kept.
    /// </summary>
    private void GetUsers(ref XElement abstracts)
    {
      this.userCol = null;
      this.userCol = new List<UserStatus>();
      foreach (XElement elm in from el in abstracts.Elements(X_USER) select el)
      {
        try
        {
          UserStatus detpk = new UserStatus();

          string str;
          str = GetXmlValueString(elm, X_USERNAME);
          detpk.UserName = str;

          detpk.UserPk            = GetXmlValueDecimal(elm, X_USERPK);
          detpk.pacsUserProfilePk = GetXmlValueDecimal(elm, X_PACSUSERPROFILEPK);

          str = GetXmlValueString(elm, X_IPADDRESS);
          detpk.address = str;

          this.userCol.Add(detpk);
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// Element tags and meaning must match InitfromXmlInternal: TAG1 carries fullcount and TAG2 the
    /// subscription id. Any failure while building returns null instead of throwing.
    /// </summary>
    public override byte[] GetXml()
    {
      byte[] b = null;

      XmlDocument doc = null;
      XmlNode commandNode = null;
      try
      {
        CreateInitialXml(ref doc, ref commandNode);

        this.AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
        this.AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
        this.AddXmlElementLevel2(ref doc, ref commandNode, X_PK, this.institutionPk);
        this.AddXmlElementLevel2(ref doc, ref commandNode, X_TAG1, this.fullcount);
        this.AddXmlElementLevel2(ref doc, ref commandNode, X_TAG2, this.SubscriptionID);

        this.AddUsers(ref doc, ref commandNode);
        
        b = XmlDocument2ByteArray(doc);
      }
      catch
      {
        b = null;
      }
      return b;
    }

    protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
    {
      try
      {
        this.CommandId = cmd;
        // A different command id, or any exception while reading, resets the message through the
        // three-argument Init with a Fail result.
        if (CommandId == CapSureRemoteCmd.GetUsersByRangeRespCmd)
        {
          var ires = GetXmlValueInt(abstracts, X_STATUS);
          this.StatusResultId = (CapSureRemoteCmdResult)ires;

          this.institutionPk = GetXmlValueDecimal(abstracts, X_PK);

          this.fullcount = GetXmlValueInt(abstracts, X_TAG1);
          this.SubscriptionID = GetXmlValueInt(abstracts, X_TAG2);
          this.GetUsers(ref abstracts);
        }
        else
        {
          this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
        }
      }
      catch
      {
        this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
      }
    }

  }
}
