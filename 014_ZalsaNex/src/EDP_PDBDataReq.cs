/*
 * Carries string readings and an AC-power flag between two application endpoints and converts the
 * message to and from XML. A sender constructs it, fills it with Init, then calls GetXml or
 * GetTransportByteStream. A receiver gets it filled through InitfromXmlInternal, which receives
 * the already-parsed element and command id. GetXml and InitfromXmlInternal pair up through the
 * same X_ element constants, so a field added to one must be added to the other under the same
 * constant.
 */
using System;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class EDP_PDBDataReq : BaseMessage<EDP_PDBDataReq>
    {
        /// <summary>
        /// Every payload string starts as an empty string rather than null, and the command id is
        /// fixed to the request command; the endpoints stay Unknown until Init sets them.
        /// </summary>
        public EDP_PDBDataReq() : base()
        {
            CommandId = CapSureRemoteCmd.EDP_PDBDataReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            casID = "";
            serialNumber = "";
            batteryCharge = "";
            batteryHealth = "";
            temperature = "";
            isACpower = false;
            misc = "";
        }
        public string casID;
        public string serialNumber;
        public string batteryCharge;
        public string batteryHealth;
        public string temperature;
        public bool isACpower;
        public string misc;
        /// <summary>
        /// Copies each argument into its field unchecked, so a null argument is stored as null, and
        /// resets the status to NoStatus, which is the value GetXml then writes.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, String _casid, String _serialNumber, String _batteryCharge, String _batteryHealth, String _temperature, Boolean _isACpower, String _misc)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            casID = _casid;
            serialNumber = _serialNumber;
            batteryCharge = _batteryCharge;
            batteryHealth = _batteryHealth;
            temperature = _temperature;
            isACpower = _isACpower;
            misc = _misc;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        public override byte[] GetXml()
        {
            byte[] XmlByteArray = null;
            System.Xml.XmlDocument doc = null;
            System.Xml.XmlNode root = null;

            // Any exception while building or converting the document is caught and makes GetXml
            // return null, so callers must test for null.
            try
            {
                CreateInitialXml(ref doc, ref root);

                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_CASID, casID);
                AddXmlElementLevel2(ref doc, ref root, X_SERIAL, serialNumber);
                AddXmlElementLevel2(ref doc, ref root, X_BATTERYCHARGE, batteryCharge);
                AddXmlElementLevel2(ref doc, ref root, X_BATTERYHEALTH, batteryHealth);
                AddXmlElementLevel2(ref doc, ref root, X_TEMPERATURE, temperature);
                AddXmlElementLevel2(ref doc, ref root, X_ISACPOWER, isACpower);
                // misc is stored under the X_TAG1 element name, which InitfromXmlInternal reads
                // back with the same constant.
                AddXmlElementLevel2(ref doc, ref root, X_TAG1, misc);

                XmlByteArray = XmlDocument2ByteArray(doc);
            }
            catch
            {
                XmlByteArray = null;
            }
            return XmlByteArray;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.EDP_PDBDataReqCmd)
                {
                    Int32 status = base.GetXmlValueInt(abstracts, X_STATUS);
                    // The integer is cast to the enum with no range check, so a number with no
                    // matching member is kept as it is.
                    StatusResultId = (CapSureRemoteCmdResult)status;
                    casID = GetXmlValueString(abstracts, X_CASID);
                    serialNumber = GetXmlValueString(abstracts, X_SERIAL);
                    batteryCharge = GetXmlValueString(abstracts, X_BATTERYCHARGE);
                    batteryHealth = GetXmlValueString(abstracts, X_BATTERYHEALTH);
                    temperature = GetXmlValueString(abstracts, X_TEMPERATURE);
                    isACpower = GetXmlValueBool(abstracts, X_ISACPOWER);
                    misc = GetXmlValueString(abstracts, X_TAG1);
                }
                else
                {
                    // On a command mismatch, and likewise in the catch, the three-argument Init
                    // from the base type sets status Fail and Unknown endpoints; the payload
                    // fields keep their earlier values, including any read before an exception.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                    CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
