/*
 * Holds the reply to the GetAllClearStethDevicesRespCmd command: seven text values, a configured
 * flag and a configuration mode, all carried as public fields. The constructor stamps the command
 * id and blank values, and Init fills every field at once before sending. GetJSON and GetXml write
 * the fields out. InitFromJSON and InitfromXmlInternal read them back in. GetTransportByteStream
 * passes the object to the base class's GetByteStream to produce the bytes sent.
 */
using System;
using System.Xml;
using System.Xml.Linq; // Needed for XElement

namespace ZalsaNex
{
    public class GetAllClearStethDevicesResp : BaseMessage<GetAllClearStethDevicesResp>
    {
        #region local Variables Declaration
        /// <summary>
        /// These fields are public and read directly by both serializers, so any new field must be
        /// added to GetJSON, InitFromJSON, GetXml and InitfromXmlInternal to survive a round trip.
        /// </summary>
        public string _inputRNKCsv;
        public string _cylaroPairedCsv;
        public string _currentCylaroSteth;
        public string _inputOtherCsv;
        public string _outputCsv;
        public string _audioInDev;
        public string _audioOutDev;
        public bool _isConfigured;
        public CSConfigModeType _csConfigMode;

        #endregion local Variables Declaration

        #region Constructor
        /// <summary>
        /// Strings start as empty rather than null, so a reply serialized without Init still writes
        /// empty values. _csConfigMode is not set here and keeps the enum's default value.
        /// </summary>
        public GetAllClearStethDevicesResp()
            : base()
        {
            CommandId = CapSureRemoteCmd.GetAllClearStethDevicesRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _inputRNKCsv = "";
            _cylaroPairedCsv = "";
            _currentCylaroSteth = "";
            _inputOtherCsv = "";
            _outputCsv = "";
            _audioInDev = "";
            _audioOutDev = "";
            _isConfigured = false;
        }

        /// <summary>
        /// Replaces every field, including the three header values; nothing is merged with earlier
        /// contents.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId,
            string inputRNKCsv, string cylaroPairedCsv, string currentCylaroSteth, string inputOtherCsv, string outputCsv, 
            string audioInDev, string audioOutDev, bool isConfigured, CSConfigModeType csConfigMode)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _inputRNKCsv = inputRNKCsv;
            _cylaroPairedCsv = cylaroPairedCsv;
            _currentCylaroSteth = currentCylaroSteth;
            _inputOtherCsv = inputOtherCsv;
            _outputCsv = outputCsv;
            _audioInDev = audioInDev;
            _audioOutDev = audioOutDev;
            _isConfigured = isConfigured;
            _csConfigMode = csConfigMode;
        }
        #endregion Constructor

        #region virtual interfaces
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The status enum is written as its numeric value, the form InitFromJSON casts back
            // from.
            var statusResult = (int)StatusResultId;

            // Built by plain concatenation, so each string field is copied as-is between quotes.
            // IsConfigured and CSConfigMode are also quoted, for example true becomes "true" and a
            // mode with value 2 becomes "2".
            return "{"
                + "\"Result\":" + statusResult
                + ",\"InputRNKCsv\":\"" + _inputRNKCsv + "\""
                + ",\"CylaroPairedCsv\":\"" + _cylaroPairedCsv + "\""
                + ",\"CurrentCylaroSteth\":\"" + _currentCylaroSteth + "\""
                + ",\"InputOtherCsv\":\"" + _inputOtherCsv + "\""
                + ",\"OutputCsv\":\"" + _outputCsv + "\""
                + ",\"AudioInDev\":\"" + _audioInDev + "\""
                + ",\"AudioOutDev\":\"" + _audioOutDev + "\""
                + ",\"IsConfigured\":\"" + _isConfigured.ToString().ToLower() + "\""
                + ",\"CSConfigMode\":\"" + ((int)_csConfigMode).ToString().ToLower() + "\""
                + "}";
        }

        public override bool InitFromJSON(Object json_o)
        {
            // The base class reads its own values first, and this method then overwrites
            // StatusResultId from Result.
            base.InitFromJSON(json_o);

            bool isOk = false;
            // Any missing member or failed cast on the dynamic object lands in the catch and
            // returns false. Fields assigned before the failing line keep their new values.
            try
            {
                StatusResultId = (CapSureRemoteCmdResult)((dynamic)json_o).Result;

                _inputRNKCsv = (string)((dynamic)json_o).InputRNKCsv;
                _cylaroPairedCsv = (string)((dynamic)json_o).CylaroPairedCsv;
                _currentCylaroSteth = (string)((dynamic)json_o).CurrentCylaroSteth;
                _inputOtherCsv = (string)((dynamic)json_o).InputOtherCsv;
                _outputCsv = (string)((dynamic)json_o).OutputCsv;
                _audioInDev = (string)((dynamic)json_o).AudioInDev;
                _audioOutDev = (string)((dynamic)json_o).AudioOutDev;
                _isConfigured = (bool)((dynamic)json_o).IsConfigured;
                // A missing or null CSConfigMode maps to Unknown instead of failing the whole
                // parse.
                if (((dynamic)json_o).CSConfigMode == null)
                {
                    _csConfigMode = CSConfigModeType.Unknown;
                }
                else
                {
                    _csConfigMode = (CSConfigModeType)((dynamic)json_o).CSConfigMode;
                }
                isOk = true;
            }
            catch (Exception)
            {

            }
            return isOk;
        }

        /// <summary>
        /// In C#, casting an int to an enum does not check that the value is defined. Any number,
        /// including one with no named member, comes back as that enum value.
        /// </summary>
        private CSConfigModeType Int2CSConfigModeType(int mode)
        {
            CSConfigModeType cSConfigMode = CSConfigModeType.Unknown;
            try
            {
                cSConfigMode = (CSConfigModeType)mode;
            }
            catch
            {
                cSConfigMode = CSConfigModeType.Unknown;
            }
            return cSConfigMode;
        }

        /// <summary>
        /// Returns null if any step throws, so callers must check for null before using the bytes.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] XmlByteArray = null;

            XmlDocument OutDocument = null;
            XmlNode OutAbstracts = null;
            try
            {

                // Creates the document and the parent node that each AddXmlElementLevel2 call
                // below appends to. It must run before them.
                CreateInitialXml(ref OutDocument, ref OutAbstracts);

                AddXmlElementLevel2(ref OutDocument, ref OutAbstracts, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref OutDocument, ref OutAbstracts, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref OutDocument, ref OutAbstracts, X_INPUTRNKCSV, _inputRNKCsv);
                AddXmlElementLevel2(ref OutDocument, ref OutAbstracts, X_CYLAROPAIREDCSV, _cylaroPairedCsv);
                AddXmlElementLevel2(ref OutDocument, ref OutAbstracts, X_CURRENTCYLAROSTETH, _currentCylaroSteth);
                AddXmlElementLevel2(ref OutDocument, ref OutAbstracts, X_INPUTOTHERCSV, _inputOtherCsv);
                AddXmlElementLevel2(ref OutDocument, ref OutAbstracts, X_OUTPUTCSV, _outputCsv);
                AddXmlElementLevel2(ref OutDocument, ref OutAbstracts, X_AUDIOINDEVICE, _audioInDev);
                AddXmlElementLevel2(ref OutDocument, ref OutAbstracts, X_AUDIOOUTDEVICE, _audioOutDev);
                AddXmlElementLevel2(ref OutDocument, ref OutAbstracts, X_ISCONFIGURED, _isConfigured);
                // The mode is written as its integer value, which InitfromXmlInternal reads back
                // through Int2CSConfigModeType.
                AddXmlElementLevel2(ref OutDocument, ref OutAbstracts, X_CSCONFIGMODE, (int)_csConfigMode);

                XmlByteArray = XmlDocument2ByteArray(OutDocument);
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
                // The command id comes from the caller's already-parsed header, not from
                // abstracts. It decides whether the fields below are read.
                this.CommandId = cmd;

                // Only this command's payload is parsed. Any other id sets the Fail status through
                // the three-argument Init instead of reading the elements.
                if (this.CommandId == CapSureRemoteCmd.GetAllClearStethDevicesRespCmd)
                {
                    int iStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)iStatus;
                    _inputRNKCsv = GetXmlValueString(abstracts, X_INPUTRNKCSV);
                    _cylaroPairedCsv = GetXmlValueString(abstracts, X_CYLAROPAIREDCSV);
                    _currentCylaroSteth = GetXmlValueString(abstracts, X_CURRENTCYLAROSTETH);
                    _inputOtherCsv = GetXmlValueString(abstracts, X_INPUTOTHERCSV);
                    _outputCsv = GetXmlValueString(abstracts, X_OUTPUTCSV);
                    _audioInDev = GetXmlValueString(abstracts, X_AUDIOINDEVICE);
                    _audioOutDev = GetXmlValueString(abstracts, X_AUDIOOUTDEVICE);
                    _isConfigured = GetXmlValueBool(abstracts, X_ISCONFIGURED);
                    _csConfigMode = Int2CSConfigModeType(GetXmlValueInt(abstracts, X_CSCONFIGMODE));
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

        #endregion virtual interfaces
    }
}
