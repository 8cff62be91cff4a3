namespace ZalsaNex
{
    public partial class VitalsRxGetDataForUserResp : BaseMessage<VitalsRxGetDataForUserResp>
    {
    }
}
