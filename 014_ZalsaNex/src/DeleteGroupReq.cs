/*
 * Request message that names a group to delete by two decimal keys, InstPk and GroupPk. It
 * converts itself to and from JSON and XML through the BaseMessage helpers. Callers set it up with
 * Init or InitFromJSON, and a receiver fills it through InitfromXmlInternal.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
	[Serializable]
	public class DeleteGroupReq : BaseMessage<DeleteGroupReq>
	{
        #region Variables

        public decimal InstPk;
        public decimal GroupPk;

        #endregion

        #region Init
        public DeleteGroupReq()
        {
            CommandId = CapSureRemoteCmd.DeleteGroupReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // -1 marks a key that has not been set. Neither key is checked before it is sent.
            InstPk = -1;
            GroupPk = -1;
        }

        public void Init(ApplicationEndpoint sourceEndpoint,
                            ApplicationEndpoint destinationEndpoint,
                            decimal instpk,
                            decimal grouppk
                            )
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            InstPk = instpk;
            GroupPk = grouppk;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Writes both keys as bare JSON numbers. For example, InstPk 3 and GroupPk 12 give
        /// {"InstPk":3,"GroupPk":12}.
        /// </summary>
        public string GetJSON()
        {
            string json = "{\"InstPk\":" + InstPk +
                           ",\"GroupPk\":" + GroupPk + "}";
            return json;
        }

        /// <summary>
        /// Returns true only if both keys were read and converted. The base call's own result is
        /// ignored.
        /// </summary>
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);

            bool succeeded = false;
            try
            {
                // Members are bound at run time. A missing member or a value that cannot be cast
                // to decimal throws and is caught below. If GroupPk fails, the already assigned
                // InstPk remains set.
                dynamic oqson = json_o;
                InstPk = (decimal)oqson.InstPk;
                GroupPk = (decimal)oqson.GroupPk;
                succeeded = true;
            }
            catch (Exception)
            {
            }
            return succeeded;

        }
        /// <summary>
        /// Returns null instead of throwing if building the document fails.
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
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_INSTPK, InstPk);
                // GroupPk goes under the generic X_PK name and InstPk under X_INSTPK.
                // InitfromXmlInternal reads them back with the same pairing.
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_PK, GroupPk);
                buffer = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                buffer = null;
            }

            return buffer;
        }

        /// <summary>
        /// Any other command id, or any read failure, resets the message to Unknown endpoints with
        /// Fail status. Keys already read are kept.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.DeleteGroupReqCmd)
                {
                    Int32 statusResult = base.GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusResult;
                    InstPk = base.GetXmlValueDecimal(abstracts, X_INSTPK);
                    GroupPk = base.GetXmlValueDecimal(abstracts, X_PK);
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
