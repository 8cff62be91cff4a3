/*
 * Carries a result status and a list of institution name/key pairs, and converts it to and from
 * hand-built JSON and XML. To send, a caller fills it through Init and then calls GetJSON or
 * GetXml. On receipt, InitFromJSON or InitfromXmlInternal rebuild the list from scratch. The JSON
 * form percent-encodes each name and the JSON reader decodes it, while the XML form stores names
 * as plain text. Readers swallow errors: the JSON reader returns false, and the XML reader falls
 * back to a Fail status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetInstitutionsResp : BaseMessage<GetInstitutionsResp>
    {
        /// <summary>
        /// Institution entries in send order. Init can set this to null, and both writers below
        /// then emit no entries.
        /// </summary>
        public List<InstitutionStatus> _institutionStatusCol;

        public GetInstitutionsResp()
        {
            CommandId = CapSureRemoteCmd.GetInstitutionsRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _institutionStatusCol = new List<InstitutionStatus>();
        }

        /// <summary>
        /// The caller's list is stored by reference, so later changes to that list appear in the
        /// next serialization.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, List<InstitutionStatus> institutionStatusCol)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _institutionStatusCol = institutionStatusCol;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            int iStatusResultId = (int)StatusResultId;

            // Result is written as the numeric value of the status enum, not its name.
            string jsonStr =
                @"{""Result"":" + iStatusResultId
              + @",""Institutions"":[";

            if (_institutionStatusCol != null && _institutionStatusCol.Count > 0)
            {
                for (int i = 0; i < _institutionStatusCol.Count; i++)
                {
                    InstitutionStatus instStat = _institutionStatusCol[i];
                    // Percent-encoding keeps quotes, backslashes and non-ASCII characters out of
                    // the JSON text. For one entry named "A B" with Pk 5 and result 0, the output
                    // is {"Result":0,"Institutions":[{"InstName":"A%20B","Pk":5}]}.
                    string str = @"{""InstName"":""" + Uri.EscapeDataString(instStat.InstName) + @""","
                               + @""""+"Pk"+@""":" + instStat.Pk + "}";
                    jsonStr = jsonStr + str;

                    // A comma goes only between entries, so an empty or null list yields an empty
                    // array.
                    if (i != (_institutionStatusCol.Count - 1))
                    {
                        jsonStr += ",";
                    }
                }
            }

            jsonStr += "]}";

            return jsonStr;
        }

        /// <summary>
        /// Expects a dynamic object with Result and an Institutions array. Returns true only if
        /// every entry converted; values read before a failure stay assigned.
        /// </summary>
        public override bool InitFromJSON(Object json_o)
        {
            base.InitFromJSON(json_o);
            bool ret = false;

            try
            {
                dynamic json = json_o;

                StatusResultId = (CapSureRemoteCmdResult)json.Result;

                // The list is replaced, not appended to. A missing Institutions member leaves it
                // empty.
                _institutionStatusCol = new List<InstitutionStatus>();

                if (json.Institutions != null)
                {
                    foreach (var instStatusProperties in json.Institutions)
                    {
                        InstitutionStatus instStat = (InstitutionStatus)instStatusProperties.ToObject<InstitutionStatus>();
                        // Reverses the percent-encoding that GetJSON applies to names.
                        instStat.InstName = Uri.UnescapeDataString(instStat.InstName);
                        _institutionStatusCol.Add(instStat);
                    }
                }

                ret = true;
            }
            catch (Exception)
            {
            }

            return ret;
        }

        /// <summary>
        /// Appends one X_INST element per entry, each holding X_INSTNAME and X_PK children,
        /// directly under the command node.
        /// </summary>
        private void AddInstitutions(ref XmlDocument doc, ref XmlNode commandNode)
        {
            if (_institutionStatusCol != null && _institutionStatusCol.Count > 0)
            {
                foreach (InstitutionStatus instStat in _institutionStatusCol)
                {
                    XmlNode instNode = doc.CreateElement(X_INST);
                    commandNode.AppendChild(instNode);

                    XmlNode instNodeName = doc.CreateElement(X_INSTNAME);
                    instNodeName.AppendChild(doc.CreateTextNode(instStat.InstName));
                    instNode.AppendChild(instNodeName);

                    XmlNode instPkNode = doc.CreateElement(X_PK);
                    instPkNode.AppendChild(doc.CreateTextNode(instStat.Pk.ToString()));
                    instNode.AppendChild(instPkNode);
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from direct X_INST children. An entry lacking either child throws
        /// inside the loop and is dropped, while the other entries are kept.
        /// </summary>
        private void GetInstitutions(ref XElement abstracts)
        {
            _institutionStatusCol = null;
            _institutionStatusCol = new List<InstitutionStatus>();

            var instNodes = from e in abstracts.Elements(X_INST) select e;
            foreach (XElement instNode in instNodes)
            {
                try
                {
                    InstitutionStatus instStatus = new InstitutionStatus();

                    XElement nameNode = instNode.Element(X_INSTNAME);
                    instStatus.InstName = nameNode.Value;

                    XElement pkNode = instNode.Element(X_PK);
                    instStatus.Pk = String2Decimal(pkNode.Value);

                    _institutionStatusCol.Add(instStatus);
                }
                catch
                {
                }
            }
        }

        ////////////////
        //// XML
        ////////////////
        public override byte[] GetXml()
        {
            byte[] arr = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;

            try
            {
                // Elements are written in the order command id, status, then the institution
                // entries. Any exception returns null instead of a partial document.
                CreateInitialXml(ref doc, ref rootNode);

                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());
                AddInstitutions(ref doc, ref rootNode);

                arr = XmlDocument2ByteArray(doc);
            }
            catch
            {
                arr = null;
            }

            return arr;
        }

        /// <summary>
        /// cmd is stored before the check, so the id is kept even when it does not match. A
        /// mismatch or any parse error passes Fail and Unknown endpoints to the three-argument
        /// Init.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.GetInstitutionsRespCmd)
                {
                    // The status text is read as an integer and cast to the result enum as is.
                    int iStatusResult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)iStatusResult;

                    GetInstitutions(ref abstracts);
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
