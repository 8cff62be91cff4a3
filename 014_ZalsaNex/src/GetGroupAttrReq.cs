/*
 * Builds a request message that carries two decimal keys, instPk and groupPk, and converts it to
 * JSON text or XML bytes and back again. The constructor sets the command id and sets both keys to
 * -1. Init sets the endpoints and keys and resets the status to NoStatus. Reading from XML takes
 * values only when the command id matches; otherwise, or on any exception, the message is reset
 * through the three-argument Init with a Fail result.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetGroupAttrReq : BaseMessage<GetGroupAttrReq>
    {
        /// <summary>
        /// Holds -1 until Init or parsing sets a real value.
        /// </summary>
        public decimal instPk;
        public decimal groupPk;

        public GetGroupAttrReq()
        {
            CommandId = CapSureRemoteCmd.GetGroupAttrReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            instPk = -1;
            groupPk = -1;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            decimal instpk, decimal grouppk)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            instPk = instpk;
            groupPk = grouppk;
        }

        //Abstract Overrides

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // Builds the JSON by joining strings, so instPk 5 and groupPk 12 give
            // {"InstPk":5,"GroupPk":12}.
            string msgStr = "{\"InstPk\":" + instPk +
                    ",\"GroupPk\":" + groupPk +
                    "}";
            return msgStr;
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base result is ignored, so the return value depends only on the two reads below.
            base.InitFromJSON(json_o);
            bool retStatus = false;

            try
            {
                // If either property is missing or cannot be converted, the exception is swallowed
                // and false is returned; instPk may already be updated when the groupPk read
                // fails.
                instPk = (decimal)((dynamic)json_o).InstPk;
                groupPk = (decimal)((dynamic)json_o).GroupPk;
                retStatus = true;
            }
            catch (Exception ex)
            {
            }
            return retStatus;
        }

        public override byte[] GetXml()
        {
            byte[] retData = null;
            XmlDocument xDoc = null;
            XmlNode xmlRoot = null;

            try
            {
                // Any failure while building the document returns null rather than partial bytes;
                // the group key is written under X_PK.
                CreateInitialXml(ref xDoc, ref xmlRoot);

                // Command id child
                AddXmlElementLevel2(ref xDoc, ref xmlRoot, X_COMMAND_ID, CommandId2Str());

                // Status child
                AddXmlElementLevel2(ref xDoc, ref xmlRoot, X_STATUS, StatusResultId2Str());

                // Inst Pk
                AddXmlElementLevel2(ref xDoc, ref xmlRoot, X_INSTPK, instPk);

                // Group Pk
                AddXmlElementLevel2(ref xDoc, ref xmlRoot, X_PK, groupPk);

                retData = XmlDocument2ByteArray(xDoc);
            }
            catch
            {
                retData = null;
            }
            return retData;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Any other command id is treated as a failure.
                if (CommandId == CapSureRemoteCmd.GetGroupAttrReqCmd)
                {
                    // Status
                    int tempStatusInt = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)tempStatusInt;

                    // Inst Pk
                    instPk = GetXmlValueDecimal(abstracts, X_INSTPK);

                    // Group Pk
                    groupPk = GetXmlValueDecimal(abstracts, X_PK);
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
