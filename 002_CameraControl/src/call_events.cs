/*
 * Tracks one call's status, user name and connection id, resetting all three to not-in-call, empty
 * and zero on construction and on clearing.
 */
using System.Windows;
using System.Timers;
using Microsoft.Win32;

namespace CameraControl
{
    public enum CallStatus
    {
        NotInCall,
        CallPending,
        InCall,
    }

    class InCallStatus
    {
        public CallStatus _status;
        public string _userName;
        public int _callConnectionId;

        private void ClearValues()
        {
            _status = CallStatus.NotInCall;
            _userName = "";
            _callConnectionId = 0;
        }

        public InCallStatus()
        {
            ClearValues();
        }

        /// <summary>
        /// Stores the arguments unchecked, so any status, including NotInCall, is kept alongside
        /// the given name and id.
        /// </summary>
        public void EstablishCall(CallStatus status, string userName, int callConnectionId)
        {
            _status = status;
            _userName = userName;
            _callConnectionId = callConnectionId;
        }

        public void ClearCall()
        {
            ClearValues();
        }
    }
}
