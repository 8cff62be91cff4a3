/*
 * Request message carrying a token and a transaction ID. The constructor sets its command ID and
 * blank defaults, Init fills in the endpoints and the token, and GetTransportByteStream hands the
 * instance to the base class for conversion to bytes.
 */
namespace ZalsaNex
{
    [System.Serializable]
    public class WebServiceVerifyReq : BaseMessage<WebServiceVerifyReq>
    {
        #region Public fields
        public string TransactionID;
        public string Token;
        #endregion       

        #region Constructors
        public WebServiceVerifyReq()
        {
            CommandId = CapSureRemoteCmd.WebServiceVerifyReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            TransactionID = "";
            Token = "";
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Keeps the public TransactionID field equal to the ID stored by the base class.
        /// </summary>
        public override void SetTransactionID(string ID)
        {
            base.SetTransactionID(ID);
            TransactionID = ID;
        }

        /// <summary>
        /// Does not touch TransactionID; set it through SetTransactionID.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string token)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            Token = token;
            StatusResultId = CapSureRemoteCmdResult.NoStatus; 
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        #endregion
    }
}
