/*
 * Carries a request for the users of an institution and group, identified by a session token.
 * GetXml writes the command id, status, token and the two names as XML elements, and
 * InitfromXmlInternal reads them back under the same tags. The base class supplies the binary
 * transport stream.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
  [Serializable]
  public class GetUsersReq : BaseMessage<GetUsersReq>
  {
    public Guid _SessionToken;
    public string InstitutionN;
    public string GroupN;
    
    public GetUsersReq()
    {
      this.CommandId = CapSureRemoteCmd.GetUsersReqCmd;
      this.SourceEndpoint = ApplicationEndpoint.Unknown;
      this.DestinationEndpoint = ApplicationEndpoint.Unknown;
      this._SessionToken = System.Guid.Empty;
      this.InstitutionN = "";
      this.GroupN = "";
    }
    /// <summary>
    /// A request initialised here always starts with NoStatus as its result, whatever value it held
    /// before.
    /// </summary>
    public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
    Guid sessionToken,
    String instN,
    String groupN
    )
    {
      this.SourceEndpoint = sourceEndpoint;
      this.DestinationEndpoint = destinationEndpoint;
      this._SessionToken = sessionToken;
      this.InstitutionN = instN;
      this.GroupN = groupN;
      this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
    }

    public override byte[] GetTransportByteStream()
    {
      return base.GetByteStream(this);
    }
    /// <summary>
    /// Any failure while building the document returns null rather than throwing.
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

        // The token goes out as Guid.ToString text, the hyphenated 32-digit form, and is read back
        // through GetXmlValueGuid.
        this.AddXmlElementLevel2(ref doc, ref commandNode, X_TOKEN, this._SessionToken.ToString());
        this.AddXmlElementLevel2(ref doc, ref commandNode, X_INSTITUTION_NAME, this.InstitutionN);
        this.AddXmlElementLevel2(ref doc, ref commandNode, X_GROUPNAME, this.GroupN);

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
        // A command id other than GetUsersReqCmd, or any exception while reading, resets the
        // message through the three-argument Init with a Fail result. Fields read before an
        // exception keep their values.
        if (this.CommandId == CapSureRemoteCmd.GetUsersReqCmd)
        {
          var ires = GetXmlValueInt(abstracts, X_STATUS);
          this.StatusResultId = (CapSureRemoteCmdResult)ires;

          this._SessionToken = GetXmlValueGuid(abstracts, X_TOKEN);
          this.InstitutionN = GetXmlValueString(abstracts, X_INSTITUTION_NAME);
          this.GroupN = GetXmlValueString(abstracts, X_GROUPNAME);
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
