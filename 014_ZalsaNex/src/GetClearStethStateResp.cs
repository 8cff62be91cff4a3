/*
 * Describes a reported ClearSteth state beside the status result: two connection flags, an EQ2
 * type, whether the level is locked and at what level, and a role. Init fills every field at once.
 * GetXml and GetJSON write the fields out, and InitfromXmlInternal or InitFromJSON read them back
 * under the same names. The lock level is an unsigned 16-bit value in memory but passes through
 * int on the XML path.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetClearStethStateResp : BaseMessage<GetClearStethStateResp>
    {
        bool _eCConnected;
        bool _audioConnected;
        private int _eq2Type;
        private bool _isLevelLocked;
        /// <summary>
        /// Starts at Int16.MaxValue, 32767, rather than zero, so the zero replacement in the
        /// LockLevel getter does not fire on a fresh object.
        /// </summary>
        private ushort _lockLevel = (ushort)Int16.MaxValue;
        private int _role;
        public bool ECConnected { get { return _eCConnected; } set { _eCConnected = value; } }
        public bool AudioConnected { get { return _audioConnected; } set { _audioConnected = value; } }
        public int Eq2Type { get { return _eq2Type; } set { _eq2Type = value; } }
        public bool IsLevelLocked { get { return _isLevelLocked; } set { _isLevelLocked = value; } }
        public ushort LockLevel
        {
            get
            {
                // A stored zero is swapped for a fixed value and written back, so reading the
                // property changes the field. GetJSON and GetXml read the field directly and still
                // send zero if the getter hasn't run.
                if (_lockLevel == 0)
                {
                    _lockLevel = Convert.ToUInt16(0x47A4);
                }

                return _lockLevel;
            }

            set { _lockLevel = value; }
        }

        public int Role { get { return _role; } set { _role = value; } }

        /// <summary>
        /// Sets only the command id and endpoints; the status and state fields keep their field
        /// defaults until Init or a parser runs.
        /// </summary>
        public GetClearStethStateResp()
        {
            CommandId = CapSureRemoteCmd.GetClearStethStateRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }


        /// <summary>
        /// Unlike the device list messages, this Init takes the status from the caller instead of
        /// forcing NoStatus.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, int EQ2Type, bool isLevelLocked, ushort lockLevel, bool ECConnected, bool AudioConnected, int Role)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _eq2Type = EQ2Type;
            _isLevelLocked = isLevelLocked;
            _lockLevel = lockLevel;
            _eCConnected = ECConnected;
            _audioConnected = AudioConnected;
            _role = Role;
            StatusResultId = statusResultId;
        }
        public override byte[] GetTransportByteStream()
        {
            return (GetByteStream(this));
        }
        public string GetJSON()
        {
            int id = (int)StatusResultId;

            // Booleans are written with bool.ToString inside quotes, giving "True" or "False", and
            // Role is quoted too. The result, eq2Type and lockLevel are written as bare numbers.
            return "{\"Result\":" + id + ",\"eq2Type\":" + _eq2Type +
                ",\"isLevelLocked\":\"" + _isLevelLocked.ToString() + "\",\"lockLevel\":" + _lockLevel + ",\"ECConnected\":\"" + _eCConnected.ToString() + "\",\"AudioConnected\":\"" + _audioConnected.ToString() + "\",\"Role\":\"" + _role +
                "\"}";
        }

        /// <summary>
        /// Fields are assigned one at a time. If a later member is missing or won't convert, the
        /// exception is caught, earlier fields keep their new values and false is returned.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool ret = false;
            try
            {
                StatusResultId = (CapSureRemoteCmdResult)json_o.Result;
                _eq2Type = json_o.eq2Type;
                _isLevelLocked = json_o.isLevelLocked;
                _lockLevel = json_o.lockLevel;
                _eCConnected = json_o.ECConnected;
                _audioConnected = json_o.AudioConnected;
                _role = json_o.Role;
                ret = true;
            }
            catch (Exception)
            {
            }
            return ret;
        }

        public override byte[] GetXml()
        {
            byte[] retVal = null;
            XmlDocument root = null;
            XmlNode commandNode = null;
            try
            {
                CreateInitialXml(ref root, ref commandNode);                                                // Create the Initial structure for the XML

                AddXmlElementLevel2(ref root, ref commandNode, X_COMMAND_ID, CommandId2Str());           // populate the command element
                AddXmlElementLevel2(ref root, ref commandNode, X_STATUS, StatusResultId2Str());          // populate the Status element

                AddXmlElementLevel2(ref root, ref commandNode, X_EQ2TYPE, _eq2Type);
                AddXmlElementLevel2(ref root, ref commandNode, X_ISLEVELLOCKED, _isLevelLocked);
                // The ushort is widened to int for the writer, so every value from 0 to 65535
                // passes unchanged.
                AddXmlElementLevel2(ref root, ref commandNode, X_LOCKLEVEL, (int)_lockLevel);
                AddXmlElementLevel2(ref root, ref commandNode, X_ECCONNECTED, _eCConnected);
                AddXmlElementLevel2(ref root, ref commandNode, X_AUDIOCONNECTED, _audioConnected);
                AddXmlElementLevel2(ref root, ref commandNode, X_ROLE, _role);
                retVal = XmlDocument2ByteArray(root);
            }
            catch
            {
                retVal = null;
            }
            return retVal;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;               // should already be set to get to this code. 

                if (CommandId == CapSureRemoteCmd.GetClearStethStateRespCmd)
                {
                    // No field read has its own fallback, so any read that throws sends control to
                    // the outer catch and its Fail reset.
                    int tempValue = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)tempValue;
                    _eq2Type = GetXmlValueInt(abstracts, X_EQ2TYPE);
                    _isLevelLocked = GetXmlValueBool(abstracts, X_ISLEVELLOCKED);
                    // The int is narrowed back to ushort. In an unchecked context, a value outside
                    // 0 to 65535 keeps only its low 16 bits, so 70000 becomes 4464.
                    _lockLevel = (ushort)GetXmlValueInt(abstracts, X_LOCKLEVEL);
                    _eCConnected = GetXmlValueBool(abstracts, X_ECCONNECTED);
                    _audioConnected = GetXmlValueBool(abstracts, X_AUDIOCONNECTED);
                    _role = GetXmlValueInt(abstracts, X_ROLE);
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
