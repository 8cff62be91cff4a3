/*
 * Carries one vitals reading (blood pressure, temperature, pulse and SpO2) as a message, each with
 * an enabled flag and a manual-entry flag, and converts it to and from the wire formats of the
 * BaseMessage base. A sender builds it with the constructor, fills it with Init, and then calls
 * GetXml, GetTransportByteStream or GetJson. A receiver goes through the base's XML entry point,
 * which hands the parsed element to InitfromXmlInternal. Temperature is stored at full precision
 * and every reader sees it rounded to one decimal place.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class CVLVitalsNotif : BaseMessage<CVLVitalsNotif>
    {
        #region Variables

        /// <summary>
        /// Backing store for _temperature; it keeps whatever precision was assigned, and rounding
        /// happens only when the value is read.
        /// </summary>
        decimal _internalTemperature;
        public bool _bpEnabled;
        public bool _bpManualEntry;
        public Int32 _systolic;
        public Int32 _diastolic;
        public bool _tempEnabled;
        public bool _tempManualEntry;
        /// <summary>
        /// Every reader, including GetXml and GetJson, gets the value rounded to one decimal.
        /// Math.Round(decimal, int) rounds halves to even, so 98.65 reads as 98.6, 98.75 reads as
        /// 98.8 and 37.04 reads as 37.0.
        /// </summary>
        public decimal _temperature
        {
            get { return Math.Round(_internalTemperature, 1); }
            set { _internalTemperature = value; }
        }
        public bool _isCelsius;
        public bool _pulseEnabled;
        public bool _pulseManualEntry;
        public Int32 _pulse;
        public bool _spo2Enabled;
        public bool _spo2ManualEntry;
        public Int32 _spo2;
        #endregion

        #region
        /// <summary>
        /// Sets the command id that InitfromXmlInternal later checks for, and starts with every
        /// measurement disabled, not manual, zero and _isCelsius false.
        /// </summary>
        public CVLVitalsNotif()
        {
            CommandId = CapSureRemoteCmd.CVLVitalsNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _bpEnabled = false;
            _bpManualEntry = false;
            _systolic = 0;
            _diastolic = 0;
            _tempEnabled = false;
            _tempManualEntry = false;
            _temperature = 0.0m;
            _isCelsius = false;
            _pulseEnabled = false;
            _pulseManualEntry = false;
            _pulse = 0;
            _spo2Enabled = false;
            _spo2ManualEntry = false;
            _spo2 = 0;
        }

        /// <summary>
        /// Copies every argument as given, with no range checks. A receiver gets negative or
        /// out-of-range readings unchanged.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint,
            ApplicationEndpoint destinationEndpoint,
            bool bpEnabled,
            bool bpManualEntry,
            Int32 systolic,
            Int32 diastolic,
            bool tempEnabled,
            bool tempManualEntry,
            decimal temperature,
            bool isCelsius,
            bool pulseEnabled,
            bool pulseManualEntry,
            Int32 pulse,
            bool spo2Enabled,
            bool spo2ManualEntry,
            Int32 spo2
                          )
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;

            _bpEnabled = bpEnabled;
            _bpManualEntry = bpManualEntry;
            _systolic = systolic;
            _diastolic = diastolic;
            _tempEnabled = tempEnabled;
            _tempManualEntry = tempManualEntry;
            _temperature = temperature;
            _isCelsius = isCelsius;
            _pulseEnabled = pulseEnabled;
            _pulseManualEntry = pulseManualEntry;
            _pulse = pulse;
            _spo2Enabled = spo2Enabled;
            _spo2ManualEntry = spo2ManualEntry;
            _spo2 = spo2;

            // Init has no status parameter, so a freshly initialised notification always goes out
            // with NoStatus.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        /// <summary>
        /// Delegates to the base's byte-stream helper and passes this instance.
        /// </summary>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Builds an XML document with the command id, the status and then the fourteen vitals
        /// values, in the same order InitfromXmlInternal reads them by name. Returns null on any
        /// failure instead of throwing, so callers must check for null.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] buffer = null;
            XmlDocument xmlDoc = null;
            XmlNode rootNode = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref rootNode);

                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_COMMAND_ID, base.CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_STATUS, base.StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_BPENABLED, _bpEnabled);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_BPMANENTRY, _bpManualEntry);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_SYSTOLIC, _systolic);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_DIASTOLIC, _diastolic);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_TEMPENABLED, _tempEnabled);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_TEMPMANENTRY, _tempManualEntry);
                // Writes the rounded value, so 36.66 set through Init goes out as 36.7.
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_TEMPERATURE, _temperature);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_ISCELSIUS, _isCelsius);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_PULSEENABLED, _pulseEnabled);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_PULSEMANENTRY, _pulseManualEntry);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_PULSE, _pulse);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_SPO2ENABLED, _spo2Enabled);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_SPO2MANENTRY, _spo2ManualEntry);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_SPO2, _spo2);

                buffer = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                buffer = null;
            }

            return buffer;
        }

        /// <summary>
        /// Unlike GetXml, this leaves out the command id and status. Every value is a quoted JSON
        /// string: bools come out as "True" or "False", and temperature as its rounded decimal
        /// text, for example "Temperature":"98.6". No escaping is needed because only numbers and
        /// bools are inserted.
        /// </summary>
        public string GetJson()
        {
            string json = "{\"BPEnabled\":\"" + _bpEnabled.ToString() + "\"," +
                            "\"BPManEntry\":\"" + _bpManualEntry.ToString() + "\"," +
                            "\"Systolic\":\"" + _systolic.ToString() + "\"," +
                            "\"Diastolic\":\"" + _diastolic.ToString() + "\"," +
                            "\"TempEnabled\":\"" + _tempEnabled.ToString() + "\"," +
                            "\"TempManEntry\":\"" + _tempManualEntry.ToString() + "\"," +
                            "\"Temperature\":\"" + _temperature.ToString() + "\"," +
                            "\"IsCelsius\":\"" + _isCelsius.ToString() + "\"," +
                            "\"PulseEnabled\":\"" + _pulseEnabled.ToString() + "\"," +
                            "\"PulseManEntry\":\"" + _pulseManualEntry.ToString() + "\"," +
                            "\"Pulse\":\"" + _pulse.ToString() + "\"," +
                            "\"Spo2Enabled\":\"" + _spo2Enabled.ToString() + "\"," +
                            "\"Spo2ManEntry\":\"" + _spo2ManualEntry.ToString() + "\"," +
                            "\"Spo2\":\"" + _spo2.ToString() + "\"" +
                  "}";
            return json;
        }

        /// <summary>
        /// The command id is stored before it is checked, so a message of another type keeps that
        /// foreign id and is then reset to Unknown endpoints with Fail status. Fields are read by
        /// element name, so element order in the XML does not matter.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.CVLVitalsNotifCmd)
                {
                    Int32 statusResult = base.GetXmlValueInt(abstracts, X_STATUS);
                    // The integer is cast to the enum without a range check, so an unknown code
                    // comes through as an undefined enum value.
                    StatusResultId = (CapSureRemoteCmdResult)statusResult;
                    _bpEnabled = GetXmlValueBool(abstracts, X_BPENABLED);
                    _bpManualEntry = GetXmlValueBool(abstracts, X_BPMANENTRY);
                    _systolic = base.GetXmlValueInt(abstracts, X_SYSTOLIC);
                    _diastolic =  base.GetXmlValueInt(abstracts, X_DIASTOLIC);
                    _tempEnabled =  base.GetXmlValueBool(abstracts, X_TEMPENABLED);
                    _tempManualEntry = base.GetXmlValueBool(abstracts, X_TEMPMANENTRY);
                    // The full-precision decimal is stored, and rounding applies only when
                    // _temperature is read back.
                    _temperature = base.GetXmlValueDecimal(abstracts, X_TEMPERATURE);
                    _isCelsius = base.GetXmlValueBool(abstracts, X_ISCELSIUS);
                    _pulseEnabled = base.GetXmlValueBool(abstracts, X_PULSEENABLED);
                    _pulseManualEntry = base.GetXmlValueBool(abstracts, X_PULSEMANENTRY);
                    _pulse = base.GetXmlValueInt(abstracts, X_PULSE);
                    _spo2Enabled = base.GetXmlValueBool(abstracts, X_SPO2ENABLED);
                    _spo2ManualEntry = base.GetXmlValueBool(abstracts, X_SPO2MANENTRY);
                    _spo2 = base.GetXmlValueInt(abstracts, X_SPO2);
                }
                else
                {
                    // Vitals fields are left as they were, so only the status marks this instance
                    // as unusable.
                    base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }

            }
            catch
            {
                // If a read throws partway, fields assigned before the failure keep their new
                // values. Only the endpoints and status are reset.
                base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
        #endregion
    }
}
