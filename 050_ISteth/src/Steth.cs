/*
 * Declares the callback delegates and enums shared by the stethoscope device classes. Native
 * capture calls back through ReceiveAudioDelegate_IntPtr, which the device classes turn into
 * ReceiveAudioDelegate_ByteArray calls for their consumers.
 */
using System;

namespace ISteth
{
    /// <summary>
    /// Signature of the native capture callback: a buffer pointer and its length in bytes.
    /// </summary>
    public delegate void ReceiveAudioDelegate_IntPtr(IntPtr Buffer, Int32 Length);
    public delegate void ReceiveAudioDelegate_ByteArray(byte[] Array, int Len);
    public delegate void ErrorNotifRemoteDelegate(string strMsg1, string strTranslationId1, string strMsg2, string strTranslationId2);
    public delegate bool ShowAlertYesNoWindowDelegate(bool show, bool showAlert, string line1 = "", string line2 = "");
    public delegate void SendClearStethErrorClearDelegate();

    public enum StethOutputType
    {
        RNKSteth,
        CylaroSteth,
        NotConfigured
    }

    public enum IOType
    {
        Input,
        Output
    }

    public enum EQState
    {
        NotEnabled,
        On,
        Off
    }

    public enum ErrorSource
    {
        Unknown,
        Sender,
        Receiver
    }
}
