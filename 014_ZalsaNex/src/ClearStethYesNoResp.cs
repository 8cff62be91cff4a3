/*
 * Carries a yes/no result between application endpoints and converts it to and from XML and JSON.
 * A sender calls Init, which also sets the status, then GetXml or GetTransportByteStream. A
 * receiver rebuilds the object through InitfromXmlInternal or InitFromJSON. Both decoders catch
 * errors instead of throwing, so callers have to check the return value or the status.
 */
using System;

namespace ZalsaNex
{
    [Serializable]
    public class ClearStethYesNoResp : BaseMessage<ClearStethYesNoResp>
    {
        public bool _result;

		public ClearStethYesNoResp()
		{
			CommandId = DraneRenRemoteCmd.ClearStethYesNoRespCmd; 
			SourceEndpoint = ApplicationEndpoint.Unknown;
			DestinationEndpoint = ApplicationEndpoint.Unknown;
		}

		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, bool Result)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _result = Result;
            // Init always marks the response as Success, whatever the boolean is, so a false
            // result still reports a successful exchange.
            StatusResultId = DraneRenRemoteCmdResult.Success;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        private string ClearStethErrorEnum2Str(ClearStethErrorEnum reason)
        {
            string value = "";

            // Both helpers write the enum's numeric value, not its name, so a member with value 3
            // becomes "3".
            int intReason = (int)reason;
            value = intReason.ToString();

            return value;
        }

        private string ClearStethErrorSource2Str(ErrorSource Source)
        {
            string value = "";
            int intSource = (int)Source;
            value = intSource.ToString();
            return value;
        }

        public string GetJSON()
        {
            // bool.ToString yields "True" or "False", so the JSON carries the result as a quoted
            // string, e.g. {"Result":"True"}.
            return "{\"Result\":\"" + _result.ToString() + "\"}";
        }

		public override bool InitFromJSON(dynamic json_o)
		{
            // The base call's return value is ignored. Only reading Result decides the outcome,
            // and a failure there leaves _result unchanged and returns false.
            base.InitFromJSON((object)json_o);

            bool returnValue = false;

            try
            {
                _result = json_o.Result;
                returnValue = true;
            }
			catch (Exception)
			{
			}

			return returnValue;
        }

        public override byte[] GetXml()
        {
            #region catch all

			byte[] b = null;

            try
            {
                System.Xml.XmlDocument _xmlDocument = null;
                System.Xml.XmlNode _xmlNodeLevel1 = null;

                CreateInitialXml(ref _xmlDocument, ref _xmlNodeLevel1);

				AddXmlElementLevel2(ref _xmlDocument, ref _xmlNodeLevel1, X_COMMAND_ID, CommandId2Str());
				AddXmlElementLevel2(ref _xmlDocument, ref _xmlNodeLevel1, X_STATUS, StatusResultId2Str());

                AddXmlElementLevel2(ref _xmlDocument, ref _xmlNodeLevel1, X_RESULT, _result );

                b = XmlDocument2ByteArray(_xmlDocument);
            }
			catch
			{
                // Any failure while building the document yields null rather than an exception.
                b = null;
			}

			return b;
            #endregion
        }

		protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, DraneRenRemoteCmd cmd)
		{
			try
			{
				CommandId = cmd;

				if (CommandId == DraneRenRemoteCmd.ClearStethYesNoRespCmd)
				{
					int statusInt = GetXmlValueInt(abstracts, X_STATUS);
					// An integer that matches no defined result member is still cast without
					// error.
					StatusResultId = (DraneRenRemoteCmdResult)statusInt;

					_result = GetXmlValueBool(abstracts, X_RESULT);
				}
				else
				{
					// A command id other than this message's own is treated like a parse failure
					// and reset with Unknown endpoints and the Fail result.
					Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
			}
			catch
			{
				Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
			}
		}
    }
}
