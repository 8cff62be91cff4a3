/*
 * Carries a list of PacsUserProfile_Struct entries (each a pk and a desc) together with a result
 * status. A sender fills it through Init. It then serializes it to bytes with
 * GetTransportByteStream, to XML with GetXml, or to a JSON string with GetJSON. GetXml nests one
 * list element of profile elements under the command node. A receiver rebuilds it from XML, where
 * InitfromXmlInternal reads the status and hands the single list element to GetProfiles, or from a
 * parsed JSON object through InitFromJSON. The JSON path and GetProfiles both replace
 * _pacsUserProfileCol rather than append to it.
 */
using System;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;

namespace ZalsaNex
{
    [Serializable]
    public class GetPacsUserProfileResp : BaseMessage<GetPacsUserProfileResp>
    {
        /// <summary>
        /// Profiles in send order; GetJSON and AddProfiles treat null the same as empty and write
        /// an empty list.
        /// </summary>
        public List<PacsUserProfile_Struct> _pacsUserProfileCol;

        public GetPacsUserProfileResp()
        {
            // Starting with an empty list means a fresh instance serializes as a response with no
            // profiles.
            CommandId = CapSureRemoteCmd.GetPacsUserProfileRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _pacsUserProfileCol = new List<PacsUserProfile_Struct>();
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult status, List<PacsUserProfile_Struct> pacsUserProfileCol)
        {
            this.StatusResultId = status;
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            // The caller's list is stored by reference, so later changes the caller makes to it
            // show up in whatever this message serializes afterwards.
            this._pacsUserProfileCol = pacsUserProfileCol;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            int _result = (int)this.StatusResultId;
            // Example: status 0 with profiles (1, "a") and (2, "b") gives
            // {"Result":0,"Profiles":[{"pk":1,"desc":"a"},{"pk":2,"desc":"b"}]}; a null or empty
            // list gives {"Result":0,"Profiles":[]}.
            string _json = "{\"Result\":" + _result.ToString() + ",\"Profiles\":[";
            if ((this._pacsUserProfileCol != null) && (this._pacsUserProfileCol.Count > 0))
            {
                for (int i = 0; i < this._pacsUserProfileCol.Count; i++)
                {
                    var profile = this._pacsUserProfileCol[i];
                    // desc is escaped so quotes, backslashes and control characters keep the JSON
                    // parseable.
                    String profile_json = "{\"pk\":" + profile.pk.ToString() + ",\"desc\":\"" + HttpUtility.JavaScriptStringEncode(profile.desc) + "\"}";
                    // A comma follows every entry except the last, so the array never ends with a
                    // trailing comma.
                    if (i != (this._pacsUserProfileCol.Count - 1))
                        profile_json += ",";
                    _json += profile_json;
                }
            }

            _json += "]}";
            return _json;
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);

            bool ret = false;

            try
            {
                // Result is assigned before the list is reset. If a later step throws, the method
                // returns false with the status already updated and the list possibly left empty.
                this.StatusResultId = json_o.Result;

                this._pacsUserProfileCol = new List<PacsUserProfile_Struct>();

                if (json_o.Profiles != null)
                {
                    // Each Profiles entry is mapped onto a PacsUserProfile_Struct by member name;
                    // without Profiles the list stays empty.
                    this._pacsUserProfileCol = json_o.Profiles.ToObject<List<PacsUserProfile_Struct>>();
                }

                ret = true;
            }
            catch (Exception)
            {
            }
            return ret;
        }

        private void AddProfiles(ref XmlDocument doc, ref XmlNode commandNode)
        {
            // The list element is written even with no profiles, so a reader finds exactly one
            // list element, which is the only case InitfromXmlInternal decodes.
            XmlNode listNode = doc.CreateElement(X_LIST);
            commandNode.AppendChild(listNode);

            if ((this._pacsUserProfileCol != null) && (this._pacsUserProfileCol.Count > 0))
            {
                for (int i = 0; i < this._pacsUserProfileCol.Count; i++)
                {
                    XmlNode profileNode = doc.CreateElement(X_PROFILE);

                    XmlNode pkNode = doc.CreateElement(X_PK);
                    pkNode.AppendChild(doc.CreateTextNode(_pacsUserProfileCol[i].pk.ToString()));
                    profileNode.AppendChild(pkNode);

                    XmlNode descNode = doc.CreateElement(X_DESC);
                    // desc goes in as a text node, so XmlDocument escapes any markup characters in
                    // it on output.
                    descNode.AppendChild(doc.CreateTextNode(_pacsUserProfileCol[i].desc));
                    profileNode.AppendChild(descNode);

                    listNode.AppendChild(profileNode);
                }
            }
        }

        private void GetProfiles(ref XElement listNode)
        {
            // Earlier profiles are discarded; each profile element becomes one entry in document
            // order, with pk converted by String2Decimal and desc kept as text.
            _pacsUserProfileCol = null;
            _pacsUserProfileCol = new List<PacsUserProfile_Struct>();
            var elements = from el in listNode.Elements(X_PROFILE) select el;
            foreach (XElement el in elements)
            {
                var profile = new PacsUserProfile_Struct();

                // get pk
                String pk_str = this.GetXmlValueString(el, X_PK);
                profile.pk = String2Decimal(pk_str);

                // get desc
                String desc = this.GetXmlValueString(el, X_DESC);
                profile.desc = desc;

                // add profile
                _pacsUserProfileCol.Add(profile);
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

                this.AddProfiles(ref doc, ref commandNode);

                ret = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any failure while building yields null instead of an exception, so callers must
                // check for null.
                ret = null;
            }

            return ret;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.GetPacsUserProfileRespCmd)
                {
                    int status = this.GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)status;

                    // With zero or several list elements the profiles are skipped and the
                    // collection keeps its previous contents.
                    XElement[] lists = (from el in abstracts.Elements(X_LIST) select el).ToArray();
                    if (lists.Length == 1)
                    {
                        this.GetProfiles(ref lists[0]);
                    }
                }
                else
                {
                    // A command id other than this response's is reset to unknown endpoints and
                    // Fail through the three-argument Init overload, as is any exception while
                    // reading.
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
