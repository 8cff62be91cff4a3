/*
 * Carries a notification that holds a license GUID string under E3LicenseNotifCmd. Init sets the
 * endpoints, the string and a NoStatus result. GetJSON writes the string under the e4GUID key, and
 * InitFromJSON reads it back from that key. GetXml stores it under X_GUID together with the
 * command id and status. InitfromXmlInternal reads them back, and resets to Unknown endpoints and
 * Fail on a different command or any exception.
 */
using System;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class E3LicenseNotif : BaseMessage<E3LicenseNotif>
    {
        /// <summary>
        /// Starts as String.Empty and holds whatever text Init or a reader supplies; nothing here
        /// parses it into separate GUIDs.
        /// </summary>
        public string licenseGuids;

        public E3LicenseNotif()
        {
            CommandId = CapSureRemoteCmd.E3LicenseNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            licenseGuids = String.Empty;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,string _licenseGuids)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            licenseGuids = _licenseGuids;
            // A notification carries no outcome, so the status is always set to NoStatus here.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        // serialise the object into a byte array for transport
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        // serialise to JSON
        public string GetJSON()
        {
            // Only the license string goes into the JSON; the status is not written.
            return "{\"e4GUID\":\"" + licenseGuids + "\"," +
              "}";
      
    }

        // deserialise from JSON
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);

            bool retVal = false;
            try
            {
                dynamic json = json_o;

                // Only licenseGuids is taken from the JSON, so StatusResultId keeps whatever the
                // base call or earlier state left in it.
                licenseGuids = (string)json.e4GUID;

                retVal = true;
            }
            catch (Exception)
            {
            }

            return retVal;
      }
         public override byte[] GetXml()
        {
            byte[] xmlbuff = null;
            System.Xml.XmlDocument doc = null;
            System.Xml.XmlNode root = null;
            try
            {
                CreateInitialXml(ref doc, ref root);

                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());
                // Unlike the JSON form, the XML carries the status as well as the license string.
                AddXmlElementLevel2(ref doc, ref root, X_GUID, licenseGuids);

                xmlbuff = XmlDocument2ByteArray(doc);
            }
            catch
            {
                xmlbuff = null;
            }

            return xmlbuff;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if(CommandId== CapSureRemoteCmd.E3LicenseNotifCmd)
                {
                    int stateInt = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)stateInt;
                    // A missing X_GUID element ends up in the catch below, as does any other
                    // exception from the helper.
                    licenseGuids = GetXmlValueString(abstracts, X_GUID);
                }
                else
                {
                    // unknown
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // unknown
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }




    }
}
