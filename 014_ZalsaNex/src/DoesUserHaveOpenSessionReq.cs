/*
 * Carries an institution name and a user name for the DoesUserHaveOpenSessionReqCmd command, and
 * moves them only through XML. GetXml writes the command id, the status and both names.
 * InitfromXmlInternal reads the status and both names back from the same element names. An
 * instance starts with empty strings and is filled by Init or by parsing. On a mismatched command
 * or a read failure, the result falls back to Fail.
 */
using System;
using System.Xml.Linq;
using System.Xml;


namespace ZalsaNex
{
    [Serializable]
    public class DoesUserHaveOpenSessionReq : BaseMessage<DoesUserHaveOpenSessionReq>
    {
        public string InstitutionName;
        public string UserName;

        //simple constructor. call specific initform or initfromxml methods later on
        public DoesUserHaveOpenSessionReq() : base()
        {
            CommandId = CapSureRemoteCmd.DoesUserHaveOpenSessionReqCmd;

            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            // Both names start empty, so GetXml on an unfilled instance writes empty elements.
            InstitutionName = "";
            UserName = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string institutionName, string userName)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            InstitutionName = institutionName;
            UserName = userName;
            // Init for a request always sets NoStatus, so the X_STATUS element carries that value.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        //returns the entire packet serialized (since no prefixer is there as of now). 
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] rawRelease = null;
            XmlDocument XmlBinary = null;
            XmlNode dataxmlbody = null;

            try
            {
                CreateInitialXml(ref XmlBinary, ref dataxmlbody);
                AddXmlElementLevel2(ref XmlBinary, ref dataxmlbody, X_COMMAND_ID, (CommandId2Str()));
                AddXmlElementLevel2(ref XmlBinary, ref dataxmlbody, X_STATUS, (StatusResultId2Str()));
                // The institution name is written under X_INSTITUTIONNAME and the user name under
                // X_USERNAME, the names the parse reads.
                AddXmlElementLevel2(ref XmlBinary, ref dataxmlbody, X_INSTITUTIONNAME, InstitutionName);
                AddXmlElementLevel2(ref XmlBinary, ref dataxmlbody, X_USERNAME, UserName);

                //Create release data
                rawRelease = XmlDocument2ByteArray(XmlBinary);

            }
            catch
            {
                rawRelease = null;
            }

            return rawRelease;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.DoesUserHaveOpenSessionReqCmd)
                {
                    int iresult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)iresult;
                    InstitutionName = GetXmlValueString(abstracts, X_INSTITUTIONNAME);
                    // Read last, so if it throws, the status and the institution name have already
                    // been replaced before the catch runs.
                    UserName = GetXmlValueString(abstracts, X_USERNAME);

                }
                else
                {
                    // Three arguments don't match the local four-argument Init, so this binds to
                    // an inherited overload. The names keep their current values and CommandId
                    // stays at the mismatched command.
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
