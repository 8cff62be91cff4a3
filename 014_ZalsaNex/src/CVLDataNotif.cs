using System;
using System.Collections.Generic;
using System.Xml;

namespace ZalsaNex
{
    /// <summary>
    /// Shared state for CapSureVL: state, main camera, picture-in-picture and available cameras
    /// (';'-separated in the XML) and the patient name.
    /// </summary>
    [Serializable]
    public class CVLDataNotif : BaseMessage<CVLDataNotif>
    {
        public C2StatesEnum _state = C2StatesEnum.INITIALIZING;
        public string _mainCam = "";
        public List<string> _pipCams = new List<string>();
        public List<string> _availCams = new List<string>();
        public string _patientName = "";

        public CVLDataNotif()
        {
            CommandId = CapSureRemoteCmd.CVLDataNotifCmd;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, C2StatesEnum state,
            string mainCam, List<string> pipCams, List<string> availCams, string patientName)
        {
            Init(sourceEndpoint, destinationEndpoint, CapSureRemoteCmdResult.NoStatus);
            _state = state;
            _mainCam = mainCam;
            _pipCams = pipCams;
            _availCams = availCams;
            _patientName = patientName;
        }

        public override byte[] GetTransportByteStream() { return GetByteStream(this); }

        public override byte[] GetXml()
        {
            try
            {
                XmlDocument doc = null;
                XmlNode root = null;
                CreateInitialXml(ref doc, ref root);
                AddXmlElementLevel2(ref doc, ref root, X_STATE, (int)_state);
                AddXmlElementLevel2(ref doc, ref root, X_CAMERANAME, _mainCam);
                AddXmlElementLevel2(ref doc, ref root, X_PARAM + "PIP", string.Join(";", _pipCams));
                AddXmlElementLevel2(ref doc, ref root, X_PARAM + "AVAIL", string.Join(";", _availCams));
                AddXmlElementLevel2(ref doc, ref root, X_PATIENTNAME, _patientName);
                return XmlDocument2ByteArray(doc);
            }
            catch
            {
                return null;
            }
        }
    }
}
