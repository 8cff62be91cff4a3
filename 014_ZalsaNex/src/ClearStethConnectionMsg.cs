/*
 * Carries a ClearSteth connection action between a local user and a target user in a conference,
 * and converts it to and from three forms. The forms are a byte stream built by the base
 * GetByteStream, a short JSON text with only the action and type numbers, and an XML document with
 * status, both user ids, the conference id, action and type. The constructor sets the command id
 * and placeholder defaults. Init fills in the real values before sending. Incoming XML is parsed
 * only when its command id matches this message.
 */
using Microsoft.CSharp.RuntimeBinder;

using System;
using System.Xml.Linq;
using System.Xml;



using Microsoft.CSharp;
using Microsoft.CSharp.RuntimeBinder;

namespace ZalsaNex
{
    [Serializable]
    public class ClearStethConnectionMsg : BaseMessage<ClearStethConnectionMsg>
    {
        public decimal _localUserId;
        public decimal _sendToUserId;
        public int _conferenceId;
        public ClearStethConnActionEnum _action;
        public ClearStethConnTypeEnum _type;

        public ClearStethConnectionMsg()
        {
            CommandId = CapSureRemoteCmd.ClearStethConnectionMsgCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _localUserId = 0;
            _sendToUserId = 0;
            _conferenceId = 0;
            _action = ClearStethConnActionEnum.Unknown;
            _type = ClearStethConnTypeEnum.ClearSteth;
        }

        /// <summary>
        /// type defaults to ClearSteth, the same value the constructor sets, so callers may omit
        /// it. Setting StatusResultId to NoStatus clears any status left from an earlier use of the
        /// same object.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, decimal localUserId, decimal sendToUserId, int conferenceId, ClearStethConnActionEnum action, ClearStethConnTypeEnum type = ClearStethConnTypeEnum.ClearSteth)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _localUserId = localUserId;
            _sendToUserId = sendToUserId;
            _conferenceId = conferenceId;
            _action = action;
            _type = type;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        /// <summary>
        /// Network functions
        /// </summary>

        public override byte[] GetTransportByteStream()
        {
            return (GetByteStream(this));
        }
        public string GetJSON()
        {
            // Enums are written as their integer values, and the two user ids and the conference
            // id are left out of this JSON; for example, an action of value 2 and a type of value
            // 0 give {"action":2,"type":0}.
            int an = (int)this._action;
            int iN = (int)this._type;
            return ("{\"action\":" + an + ",\"type\":" + iN + "}");


        }

        public override bool InitFromJSON(Object json_o)
        {
            // The base reads its own fields first, but the result returned here depends only on
            // the two casts below.
            base.InitFromJSON(json_o);

            bool result = false;

            try
            {
                // Members bind at run time, so a value that cannot be read or converted to the
                // enum throws into the catch and the method returns false. If only the type cast
                // fails, _action keeps its new value.
                dynamic json = json_o;

                _action = (ClearStethConnActionEnum)json.action;

                _type = (ClearStethConnTypeEnum)json.type;
                result = true;
            }
            catch (Exception)
            {

            }

            return result;
        }


        /// <summary>
        /// Gives the enum's numeric value as text rather than its name, so InitfromXmlInternal can
        /// read it back with GetXmlValueInt; for example, a value of 3 becomes "3".
        /// </summary>
        private String ClearStethConnAction2Str(ClearStethConnActionEnum action)
        {
            return (((int)(action)).ToString());

        }


        public override byte[] GetXml()
        {

            byte[] output = null;
            XmlDocument xmlDoc = null;
            XmlNode xmlSignInRequest = null;
            // Any exception while building or converting the document makes the method return null
            // instead of throwing, so callers must check for null.
            try
            {
                CreateInitialXml(ref xmlDoc, ref xmlSignInRequest);

                AddXmlElementLevel2(ref xmlDoc, ref xmlSignInRequest, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlSignInRequest, X_STATUS, StatusResultId2Str());

                AddXmlElementLevel2(ref xmlDoc, ref xmlSignInRequest, X_LOCALUSERID, _localUserId);
                AddXmlElementLevel2(ref xmlDoc, ref xmlSignInRequest, X_SENDTOUSERID, _sendToUserId);
                AddXmlElementLevel2(ref xmlDoc, ref xmlSignInRequest, X_CONFERENCEID, _conferenceId);
                AddXmlElementLevel2(ref xmlDoc, ref xmlSignInRequest, X_ACTION, ClearStethConnAction2Str(_action));
                AddXmlElementLevel2(ref xmlDoc, ref xmlSignInRequest, X_TYPE, (int)_type);
                output = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                output = null;
            }

            return (output);

        }



        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {


                // Only the matching command is parsed. Any other command, or an exception partway
                // through, calls the three-argument Init with Fail, and fields already read keep
                // their new values.
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.ClearStethConnectionMsgCmd)
                {

                    int inStatusId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)inStatusId;

                    _localUserId = GetXmlValueDecimal(abstracts, X_LOCALUSERID);
                    _sendToUserId = GetXmlValueDecimal(abstracts, X_SENDTOUSERID);
                    _conferenceId = GetXmlValueInt(abstracts, X_CONFERENCEID);
                    // The casts do not check the range, so an integer outside the enum's defined
                    // values is stored as it is.
                    _action = (ClearStethConnActionEnum)GetXmlValueInt(abstracts, X_ACTION);
                    _type = (ClearStethConnTypeEnum)GetXmlValueInt(abstracts, X_TYPE);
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
