/*
 * Carries a command that asks the receiver to change a window, chosen from AlterWindowCmdEnum. It
 * is built with the constructor and Init and serialized through GetTransportByteStream or GetXml.
 * It is rebuilt from XML by InitfromXmlInternal and has no JSON methods. The command travels as
 * its enum integer.
 */
namespace ZalsaNex
{
    using System;
    using System.Xml;    
    using System.Xml.Linq;    

    [Serializable]
    public class AlterWindowReq : BaseMessage<AlterWindowReq>
    {
        public AlterWindowCmdEnum _alterCmd;

        public AlterWindowReq()
        {
            CommandId = DraneRenRemoteCmd.AlterWindowReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // Defaults to Contract, so a request sent before Init still carries a defined command.
            _alterCmd = AlterWindowCmdEnum.Contract;
        }

        public void Init(ApplicationEndpoint sourceEndpoint,
                         ApplicationEndpoint destinationEndpoint,
                         AlterWindowCmdEnum alterCmd)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _alterCmd = alterCmd;
            // A request carries no result yet, so the status is set to NoStatus.
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;           
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// A member whose integer is 1 is written as "1"; on receipt, the integer read back is cast
        /// directly to the enum.
        /// </summary>
        private string AlterWindowCmd2Str(AlterWindowCmdEnum alterCmd)
        {
            return ((int)alterCmd).ToString();
        }

        public override byte[] GetXml()
        {            
            byte[] retBuff = null;
            XmlDocument xmlDoc = null;
            XmlNode _nodeLevel1 = null;

            try
            {                
                CreateInitialXml(ref xmlDoc, ref _nodeLevel1);

                AddXmlElementLevel2(ref xmlDoc, ref _nodeLevel1, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref _nodeLevel1, X_STATUS, StatusResultId2Str());

                AddXmlElementLevel2(ref xmlDoc, ref _nodeLevel1, X_ALTERCMD, AlterWindowCmd2Str(_alterCmd));

                retBuff = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                retBuff = null;
            }

            return retBuff;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // The fallback calls base.Init explicitly with Unknown endpoints and Fail status,
                // and that call gives no value for _alterCmd.
                if (CommandId == DraneRenRemoteCmd.AlterWindowReqCmd)
                {                 
                    int statusResultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)statusResultId;

                    _alterCmd = (AlterWindowCmdEnum)GetXmlValueInt(abstracts, X_ALTERCMD);
                }
                else
                    base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
            catch
            {
                base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
