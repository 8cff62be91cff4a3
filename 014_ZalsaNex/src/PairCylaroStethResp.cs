/*
 * Carries the reply to a stethoscope pairing request: whether pairing succeeded, a text message
 * and the stethoscope ID. A sender fills it with Init and turns it into output through
 * GetTransportByteStream, GetXml or the string from GetJSON. A receiver fills it back through
 * InitFromJSON or InitfromXmlInternal. All these paths read or write the same three fields, so a
 * field added to one path must be added to the others to survive a round trip.
 */
namespace ZalsaNex
{
    using System;
    using System.Xml;
    using System.Xml.Linq;
    using ZalsaNex;

    [Serializable]
	public class PairCylaroStethResp : BaseMessage<PairCylaroStethResp>
	{
        public bool _pairResult;
        public string _message;
        public string _CylaroStethID;

        /// <summary>
        /// The defaults are unknown endpoints, a failed pairing and empty strings, so an object
        /// that is never filled still writes text rather than null for its message and ID.
        /// </summary>
        public PairCylaroStethResp()
        {
            this.CommandId = CapSureRemoteCmd.PairCylaroStethRespCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this._pairResult = false;
            this._message = "";
            this._CylaroStethID = "";
        }

        /// <summary>
        /// The StethName argument is stored as the stethoscope ID, which is written under
        /// CylaroStethID in JSON and XML.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, bool PairResult, string Message, string StethName)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            // The status comes from the caller here, whereas the other messages in this set fix it
            // to NoStatus.
            this.StatusResultId = statusResultId;
            this._pairResult = PairResult;
            this._message = Message;
            this._CylaroStethID = StethName;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            string str;

            // PairResult is written as a quoted string from bool.ToString, so true becomes "True"
            // rather than a JSON literal; for example true, "OK" and "S1" give
            // {"PairResult":"True","Message":"OK","CylaroStethID":"S1"}.
            str = "{\"PairResult\":\"" + this._pairResult.ToString() + "\",\"Message\":\"" + this._message + "\",\"CylaroStethID\":\"" + this._CylaroStethID + "\"}";
            return str;
        }

        public override bool InitFromJSON(dynamic json_o)                                                        
        {
            base.InitFromJSON((object)json_o);
            // Success reports only whether the three fields below were read, and the base call's
            // result is not part of it. Any exception leaves it false, and fields assigned before
            // the throw keep their new values.
            bool success = false;

            try
            {
                this._pairResult = json_o.PairResult;
                this._message = (string)json_o.Message;
                this._CylaroStethID = (string)json_o.CylaroStethID;
                success = true;
            }
            catch (System.Exception)
            {
            }

            return success;
        }

        public override byte[] GetXml()
        {
            byte[] bytes = null;
            XmlDocument xmlDoc = null;
            XmlNode domElement = null;

            try
            {
                // Any exception while building the document makes the method return null instead
                // of throwing, so callers must check for null.
                CreateInitialXml(ref xmlDoc, ref domElement);

                AddXmlElementLevel2(ref xmlDoc, ref domElement, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref domElement, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref domElement, X_PAIRRESULT, _pairResult);
                AddXmlElementLevel2(ref xmlDoc, ref domElement, X_MESSAGE, _message);
                AddXmlElementLevel2(ref xmlDoc, ref domElement, X_CYLAROSTETHID, _CylaroStethID);                

                bytes = XmlDocument2ByteArray(xmlDoc);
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
                // CommandId is set from the caller's value first so that the check below tests the
                // command that was passed in.
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.PairCylaroStethRespCmd)
                {
                    int statusResult = GetXmlValueInt(abstracts, X_STATUS);
                    // Any integer casts to the enum without error, even one that matches no named
                    // member.
                    StatusResultId = (CapSureRemoteCmdResult)statusResult;
                    _pairResult = GetXmlValueBool(abstracts, X_PAIRRESULT);
                    _message = GetXmlValueString(abstracts, X_MESSAGE);
                    _CylaroStethID = GetXmlValueString(abstracts, X_CYLAROSTETHID);
                }
                else
                {
                    // A command other than this reply's resets the object with unknown endpoints
                    // and a Fail status instead of reading the pairing fields.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any exception from reading the elements lands here with the same Fail reset, so
                // the caller sees failure through StatusResultId rather than as an exception.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
