/*
 * Request message that names one inst record to delete by a single decimal key, InstPk. It
 * converts itself to and from JSON and XML through the BaseMessage helpers. Callers set it up with
 * Init or InitFromJSON, and a receiver fills it through InitfromXmlInternal.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
	[Serializable]
	public class DeleteInstReq : BaseMessage<DeleteInstReq>
	{
        #region Variables

        public decimal InstPk;

        #endregion

        #region Init
        public DeleteInstReq()
        {
            CommandId = CapSureRemoteCmd.DeleteInstReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // -1 stands for an unset key until Init or a parse replaces it.
            InstPk = -1;
        }

        public void Init(ApplicationEndpoint sourceEndpoint,
                            ApplicationEndpoint destinationEndpoint,
                            decimal instPk
                            )
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // Init has no status parameter, so every outgoing request starts with NoStatus.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            InstPk = instPk;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // InstPk is written as a bare number, for example {"InstPk":7}.
            string json = "{\"InstPk\":" + InstPk +"}";
            return json;
        }

        /// <summary>
        /// Returns false if InstPk is missing or cannot be cast to decimal, and the base call's
        /// result is not part of the return value.
        /// </summary>
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);

            bool succeeded = false;
            try
            {
                dynamic oqson = json_o;
                InstPk = (decimal)oqson.InstPk;
                succeeded = true;
            }
            catch (Exception)
            {
            }
            return succeeded;

        }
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
                // InstPk is written under the generic X_PK name here, not X_INSTPK as in
                // DeleteGroupReq. InitfromXmlInternal reads X_PK to match.
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_PK, InstPk);
                buffer = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                buffer = null;
            }

            return buffer;
        }

        /// <summary>
        /// The command id is stored first. A different command, or any exception while reading,
        /// resets the message to Unknown endpoints with Fail status.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.DeleteInstReqCmd)
                {
                    Int32 statusResult = base.GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusResult;
                    InstPk = base.GetXmlValueDecimal(abstracts, X_PK);
                }
                else
                {
                    base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }

            }
            catch
            {
                base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
		#endregion
	}
}
