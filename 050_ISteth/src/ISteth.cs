using System;
using System.Threading;

namespace ISteth
{
    public abstract class ISteth
    {
        // Audio Configuration
        protected int _languageId;
        /// <summary>
        /// Stays 0 until SampleRate is set. No default is applied here.
        /// </summary>
        protected int _sampleRate;
        protected int _bufferSizeInSamples;
        protected bool _useHalfBuffer;
        
        protected ManualResetEvent m_eventNewBuffer;                    // used to signal new audio buffer is ready
        /// <summary>
        /// Each of these callbacks stays null unless a constructor or setter supplies it, so check
        /// before invoking.
        /// </summary>
        protected Action<string, string> _showAlertWindowMethod = null;
        protected ErrorNotifRemoteDelegate _ErrorNotifRemoteDel = null;
        protected ShowAlertYesNoWindowDelegate _ShowAlertYesNoWindowDel = null;
        protected SendClearStethErrorClearDelegate _SendClearStethErrorClearDel = null;
        protected Action _FireAudioDevEvent = null;

        private IOType _IOType;

        protected System.Version _CSVersion = new System.Version("0.0.0.0");

        /// <summary>
        /// Leaves every delegate null, the buffer size at 0 and the I/O type at its default value.
        /// </summary>
        protected ISteth() { }

        public ISteth(Action<string, string> showAlertWindowMethod, ErrorNotifRemoteDelegate ErrorNotifRemoteDel, ShowAlertYesNoWindowDelegate ShowAlertYesNoWindowDel, SendClearStethErrorClearDelegate SendClearStethErrorClearDel, IOType InputOrOutput)
        {
            _showAlertWindowMethod = showAlertWindowMethod;
            _ErrorNotifRemoteDel = ErrorNotifRemoteDel;
            _ShowAlertYesNoWindowDel = ShowAlertYesNoWindowDel;
            _SendClearStethErrorClearDel = SendClearStethErrorClearDel;
            _IOType = InputOrOutput;
            // Default of 1024 16-bit samples, which is 2048 bytes per callback buffer. The
            // protected constructor skips this and leaves the size at 0.
            _bufferSizeInSamples = 1024;
        }

        ~ISteth()
        {
        }

        public enum StethType { RNK, Cylaro3200 }

        /// <summary>
        /// Creates the driver of the given scope type: RNK is the USB scope (PCPUSB), Cylaro3200 the Bluetooth scope.
        /// </summary>
        public static ISteth CreateSteth(StethType Type, Action<string, string> showAlertWindowMethod, ErrorNotifRemoteDelegate ErrorNotifRemoteDel,
            ShowAlertYesNoWindowDelegate ShowAlertYesNoWindowDel, SendClearStethErrorClearDelegate SendClearStethErrorClearDel, IOType InputOrOutput = IOType.Input)
        {
            if (Type == StethType.Cylaro3200)
                return new Cylaro3200(showAlertWindowMethod, ErrorNotifRemoteDel, ShowAlertYesNoWindowDel, SendClearStethErrorClearDel, InputOrOutput);
            return new PCPUSB(showAlertWindowMethod, ErrorNotifRemoteDel, ShowAlertYesNoWindowDel, SendClearStethErrorClearDel, InputOrOutput);
        }

        #region Virtual Functions
        public abstract string GetDeviceNames();
        public abstract bool Start(string strAudioDevice, ReceiveAudioDelegate_ByteArray Callback, IOType Type, bool LastAudioTransmissionTypeSelected, int Index = 0);
        public abstract void Stop();
        public abstract bool EQDialogAvailable();
        public abstract bool IsStethRunning();
        public abstract EQState GetEQState();
        public abstract void Write(byte[] AudioData);
        public abstract void SetVolume(int Volume);
        public abstract string ToString();
        public abstract bool MatchDeviceName(string DeviceName);
        public abstract StethOutputType GetStethOutputType(IOType Type);
        #endregion

        #region Properties
        /// <summary>
        /// Audio sample rate
        /// </summary>
        public int SampleRate
        {
            get
            {
                return _sampleRate;
            }
            set
            {
                _sampleRate = value;
            }
        }
        /// <summary>
        /// Recording size in number of samples (16bit) for callback to handle
        /// </summary>
        public int BufferSizeInSamples
        {
            get
            {
                return _bufferSizeInSamples;
            }
            set
            {
                _bufferSizeInSamples = value;
            }
        }
        /// <summary>
        /// Is using half size buffer.
        /// </summary>
        public bool UseHalfBuffer
        {
            get
            {
                return _useHalfBuffer;
            }
            set
            {
                _useHalfBuffer = value;
            }
        }

        /// <summary>
        /// Write-only. The value is kept in _languageId for derived classes to read.
        /// </summary>
        public int LanguageId
        {
            set { _languageId = value; }
        }

        public System.Version CSVersion { set { _CSVersion = value; } }

        #endregion
        /// <summary>
        /// Sets the event that kicks off the filter thread or this class.
        /// </summary>
        /// <param name="NewBufferEvent">The NewBufferEvent</param>
        public virtual void SetEventObject(ManualResetEvent NewBufferEvent)
        {
            // Only the reference is stored. The caller owns the event and its signal and reset
            // state.
            m_eventNewBuffer = NewBufferEvent;
        }

        /// <summary>
        /// Called to set a method that is fired when the audio device list is found.  
        /// This allows the method to be fired once when the audio device list is ready.
        /// </summary>
        /// <param name="FireAudioDevEvent"></param>
        public virtual void SetFireAudioDevEvent(Action FireAudioDevEvent)
        {
            // Only stored here. Firing it once the device list is ready is left to derived
            // classes.
            _FireAudioDevEvent = FireAudioDevEvent;
        }
    }
}
