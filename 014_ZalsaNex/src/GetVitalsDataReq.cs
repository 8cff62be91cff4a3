/*
 * Requests vitals data for one or more kinds, listed as VitalsDataType values. The same list
 * travels as JSON through GetJSON and InitFromJSON, or as XML through GetXml and
 * InitfromXmlInternal. On the XML path, AddVDTypes writes one TYPE element per entry directly
 * under the root, and GetVDTypes reads them back. Every form stores a type as its integer value,
 * and each reader replaces the list rather than adding to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ZalsaNex
{
    [Serializable]
    public class GetVitalsDataReq : BaseMessage<GetVitalsDataReq>
    {
        /// <summary>
        /// An order is kept and duplicates are allowed; entries are written out exactly as listed.
        /// </summary>
        public List<VitalsDataType> vdTypes;

        public GetVitalsDataReq()
        {
            CommandId = CapSureRemoteCmd.GetVitalsDataReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            vdTypes = new List<VitalsDataType>();
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, List<VitalsDataType> types)
        {
            // The status is always reset to NoStatus here, whatever the message held before.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;

            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;

            // The given list is stored by reference, not copied.
            vdTypes = types;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            int[] arr = new int[vdTypes.Count];
            for (int i = 0; i < vdTypes.Count; i++)
            {
                arr[i] = (int)vdTypes[i];
            }

            // Types whose integer values are 1 and 3 give {"Types":[1,3]}; an empty list gives
            // {"Types":[]}.
            var joinedarr = string.Join(",", arr);

            return "{\"Types\":[" + joinedarr + "]}";
        }
        public override bool InitFromJSON(dynamic json_o)
        {
            // The cast to object is needed because a base call cannot take a dynamic argument; the
            // base result is not checked.
            base.InitFromJSON((object)json_o);

            bool bRet = false;
            try
            {
                // If Types is missing or not an integer array, the exception happens before
                // vdTypes is replaced, so the old list stays and the method returns false.
                int[] tt = json_o.Types.ToObject<int[]>();
                vdTypes = new List<VitalsDataType>();
                for (int i = 0; i < tt.Length; i++)
                {
                    try
                    {
                        // Casting an integer to an enum does not check that the value is defined,
                        // so unknown numbers are added unchanged.
                        vdTypes.Add((VitalsDataType)tt[i]);
                    }
                    catch { }
                }

                bRet = true;
            }
            catch (Exception ex)
            {

            }
            return bRet;
        }

        private void AddVDTypes(ref XmlDocument doc, ref XmlNode commandNode)
        {
            // With no types, no TYPE element is written at all; there is no wrapping list element,
            // so TYPE elements sit beside the command id and status.
            if (vdTypes != null && vdTypes.Count > 0)
            {
                for (int i = 0; i < vdTypes.Count; i++)
                {
                    XmlNode typeEl = doc.CreateElement(X_TYPE);
                    int tmpType = (int)vdTypes[i];
                    typeEl.AppendChild(doc.CreateTextNode(tmpType.ToString()));
                    commandNode.AppendChild(typeEl);
                }
            }
        }

        private void GetVDTypes(XElement abstracts)
        {

            vdTypes = null;
            vdTypes = new List<VitalsDataType>();

            var enumerableListTypes = from el in abstracts.Elements(X_TYPE)
                                      select el;
            foreach (XElement element in enumerableListTypes)
            {
                try
                {
                    int tmpType = 0;

                    // Text that is not an integer is skipped: TYPE values 2, x and 5 give a list
                    // of 2 and 5.
                    if (int.TryParse(element.Value, out tmpType))
                    {
                        vdTypes.Add( (VitalsDataType)tmpType );
                    }
                }
                catch { }
            }
        }

        public override byte[] GetXml()
        {
            byte[] xmlPacket = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;

            try
            {
                CreateInitialXml(ref doc, ref rootNode);

                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());

                AddVDTypes(ref doc, ref rootNode);

                xmlPacket = XmlDocument2ByteArray(doc);
            }
            catch
            {
                xmlPacket = null;
            }

            return xmlPacket;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.GetVitalsDataReqCmd)
                {
                    int tmpInt = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)tmpInt;

                    // A packet with no TYPE elements leaves vdTypes as a new empty list, not the
                    // previous one.
                    GetVDTypes(abstracts);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any exception while reading the status ends here, and the message is reset to
                // Unknown endpoints with the Fail result.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }

}
