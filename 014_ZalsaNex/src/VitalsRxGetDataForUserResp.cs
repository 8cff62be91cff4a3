/*
 * Serializable response message that carries one user's vitals and sleep records. The constructor
 * tags it with its command id, leaves both endpoints unknown and starts with empty lists; Init
 * then sets endpoints and status and swaps in the caller's record lists.
 */
using System;
using System.Collections.Generic;


namespace ZalsaNex
{
    [Serializable]
    public partial class VitalsRxGetDataForUserResp:BaseMessage<VitalsRxGetDataForUserResp>
    {
        public List<VitalsRx_UserVitalsRec> VitalsCollection;
        public List<VitalsRx_UserSleepRec> SleepCollection;        

        public VitalsRxGetDataForUserResp():base()
        {
            CommandId = CapSureRemoteCmd.VitalsRxGetDataForUserRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // Both lists start empty, so readers find empty collections rather than null until
            // Init runs.
            VitalsCollection = new List<VitalsRx_UserVitalsRec>();
            SleepCollection = new List<VitalsRx_UserSleepRec>();
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
                         CapSureRemoteCmdResult statusResultId,
                         List<VitalsRx_UserVitalsRec> vitalsCol, List<VitalsRx_UserSleepRec> sleepCol)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            // Init keeps the caller's list references, not copies, and a null argument overwrites
            // the empty default with null.
            VitalsCollection = vitalsCol;
            SleepCollection = sleepCol;            
        }
    }
}
