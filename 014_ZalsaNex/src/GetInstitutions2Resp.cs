/*
 * Builds and reads the response to the institutions request: a result status plus a list of
 * institution name and key pairs. It uses the same three encodings as the request: base binary
 * stream, hand-built JSON, and XML. In JSON, names are percent-escaped with Uri.EscapeDataString
 * on write and unescaped on read. In XML, names are plain text nodes, one X_INST element per
 * institution. Decoding in either form replaces the list with a new one rather than appending to
 * the old one. XML decoding goes through GetInstitutions, which skips entries it cannot read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetInstitutions2Resp : BaseMessage<GetInstitutions2Resp>
    {
        /// <summary>
        /// Public list of institutions. Init stores the caller's list reference, and each decode
        /// replaces it with a new list. Encoders treat null the same as empty.
        /// </summary>
        public List<InstitutionStatus> _institutionStatusCol = null;

        public GetInstitutions2Resp()
        {
            CommandId = CapSureRemoteCmd.GetInstitutions2RespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _institutionStatusCol = new List<InstitutionStatus>();
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, List<InstitutionStatus> institutionStatusCol)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            // The list reference itself is kept, so later changes the caller makes to that list
            // show up in this message.
            _institutionStatusCol = institutionStatusCol;
        }

        /// <summary>
        /// Encode a structure 
        /// </summary>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            int resultid = (int)StatusResultId;
            // Status is written as its integer value. For example, status r with one entry named
            // "A B" and key 5 yields {"Result":r,"Institutions":[{"InstName":"A%20B","Pk":5}]}.
            string encoded = "{\"Result\":" + resultid + ",\"Institutions\":[";

            // A null or empty list still produces a valid "Institutions":[] array.
            if (_institutionStatusCol != null && _institutionStatusCol.Count > 0)
            {
                for (int i = 0; i < _institutionStatusCol.Count; i++)
                {
                    InstitutionStatus instStatus = _institutionStatusCol[i];
                    // Escaping keeps quotes and backslashes in names from breaking the JSON
                    // string; for example, " becomes %22. InitFromJSON reverses this.
                    string instEntry = "{\"InstName\":\"" + Uri.EscapeDataString(instStatus.InstName) + "\",\"Pk\":" + instStatus.Pk + "}";
                    encoded += instEntry;
                    // A comma separates entries, with none after the last one.
                    if (i != (_institutionStatusCol.Count - 1))
                    {
                        encoded += ",";
                    }
                }
            }
            encoded += "]}";
            return encoded;
        }

        /// <summary>
        /// Decode the message from a parsed JSON object
        /// </summary>
        public override bool InitFromJSON(Object json_o)
        {
            base.InitFromJSON(json_o);
            bool success = false;
            try
            {
                dynamic json = json_o;
                this.StatusResultId = (CapSureRemoteCmdResult)json.Result;
                // The list is replaced before any entry is read, so a failure partway through
                // leaves a partial list and success false.
                this._institutionStatusCol = new List<InstitutionStatus>();
                // A null Institutions value leaves the message with an empty list and still counts
                // as success.
                if (json.Institutions != null)
                {
                    foreach (dynamic jInst in json.Institutions)
                    {
                        // Each array element is mapped by property name onto InstName and Pk.
                        InstitutionStatus instStatus = jInst.ToObject<InstitutionStatus>();
                        // Undoes the Uri.EscapeDataString applied in GetJSON.
                        instStatus.InstName = Uri.UnescapeDataString(instStatus.InstName);
                        this._institutionStatusCol.Add(instStatus);
                    }
                }
                success = true;
            }
            catch (Exception ex)
            {
            }

            return success;
        }

        private void AddInstitutions(ref XmlDocument doc, ref XmlNode commandNode)
        {
            if (_institutionStatusCol != null && _institutionStatusCol.Count > 0)
            {
                foreach (InstitutionStatus stat in _institutionStatusCol)
                {
                    // Each institution becomes an X_INST child of the command node, holding X_NAME
                    // and X_PK children.
                    XmlNode instNode = doc.CreateElement(X_INST);
                    commandNode.AppendChild(instNode);

                    XmlNode nameNode = doc.CreateElement(X_NAME);
                    nameNode.AppendChild(doc.CreateTextNode(stat.InstName));
                    instNode.AppendChild(nameNode);

                    XmlNode pkNode = doc.CreateElement(X_PK);
                    pkNode.AppendChild(doc.CreateTextNode(stat.Pk.ToString()));
                    instNode.AppendChild(pkNode);
                }
            }
        }

        private void GetInstitutions(ref XElement abstracts)
        {
            _institutionStatusCol = null;
            // Starts from a fresh list so that an XML decode never appends to earlier contents.
            _institutionStatusCol = new List<InstitutionStatus>();

            // Only direct children named X_INST are read; elements nested deeper are ignored.
            IEnumerable<XElement> instAbstrcts = from e in abstracts.Elements(X_INST) select e;

            foreach (XElement e in instAbstrcts)
            {
                // Each entry has its own try. A missing X_NAME or X_PK child, or a key whose
                // conversion throws, drops only that entry while the rest still load.
                try
                {
                    InstitutionStatus stat = new InstitutionStatus();
                    XElement nameXml = e.Element(X_NAME);
                    // XML names are stored as plain text, so no percent-unescaping is applied
                    // here, unlike the JSON path.
                    stat.InstName = nameXml.Value;
                    XElement pkXml = e.Element(X_PK);
                    stat.Pk = String2Decimal(pkXml.Value);
                    _institutionStatusCol.Add(stat);
                }
                catch { }
            }
        }

        public override byte[] GetXml()
        {
            Byte[] bytes = null;
            XmlDocument doc = null;
            XmlNode commandNode = null;
            try
            {
                CreateInitialXml(ref doc, ref commandNode);

                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                // Institution elements are appended after the command id and status elements.
                AddInstitutions(ref doc, ref commandNode);

                bytes = XmlDocument2ByteArray(doc);
            }
            catch
            {
                bytes = null;
            }
            return bytes;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.GetInstitutions2RespCmd)
                {
                    // If reading the status throws, institutions are never read and the catch
                    // applies Fail.
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;
                    GetInstitutions(ref abstracts);
                }
                else
                {
                    base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
