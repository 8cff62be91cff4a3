using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using CSConfiguration;
using ISteth;
using NAudio.Wave;
using RenviVex;
using ZalsaNex;

namespace MercuryAudio
{
    /// <summary>
    /// The audio engine of the ClearSteth apps: scope capture through ISteth, the outgoing buffers
    /// (encrypted, numbered, cut into chunks with a 12-byte header for the audio socket), and the
    /// playback of local or received audio on an output device or on the scope.
    /// </summary>
    public class MercuryAudio
    {
        [DllImport("GMAudioLib.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void GetAudioInDevices(ref IntPtr Devices);

        [DllImport("GMAudioLib.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void GetAudioOutDevices(ref IntPtr Devices);

        public delegate void SendDisplayBufferDelegate(byte[] Buffer, int Length);
        public delegate void AudioNotifRemoteDelegate(ApplicationEndpoint Source, ApplicationEndpoint Destination,
            string Line1, string TranslationId1, string Line2, string TranslationId2, ZalsaNex.ErrorSource ErrSource);
        public enum AudioDeviceStatus { }

        public static int SYSTEM_BUFFER_SIZE_IN_SAMPLES = 1024;
        public static int OUTPUT_BUFFER_SIZE_IN_SAMPLES = 1024;
        /// <summary>Audio bytes in one chunk on the socket, after the chunk header.</summary>
        public static int MaxBufferSize = 1024;
        public const int CHUNK_HEADER_SIZE = 12;
        public static AudioConnectionUtils _socketUtils;
        public static ManualResetEvent AudioBufAvailableEvent = new ManualResetEvent(false);

        public ISteth.ISteth Steth { get; set; }
        public ClearCastConnection ClearCastConn;
        /// <summary>
        /// The waveform (WPF). Kept in an object field so the class itself loads where WPF is absent.
        /// </summary>
        public NoiseShape noiseShape { get { return (NoiseShape)_noiseShape; } set { _noiseShape = value; } }
        private object _noiseShape;
        public Aes Crypt = Aes.Create();

        public bool _audioInEnabled;
        public bool _audioOutEnabled;
        public bool Mute96K;
        public bool InternalMute;
        public bool ReceivedAudio;
        public bool LastAudioTransmissionTypeSelected;
        public int LanguageId;
        public string FarSideOutputType = "";
        public int SYSTEM_SAMPLE_RATE = 8000;
        public int AudioBufferSequenceNumber;

        public ConcurrentQueue<byte[]> AudioInQueue = new ConcurrentQueue<byte[]>();
        public ConcurrentQueue<byte[]> AudioOutQueue = new ConcurrentQueue<byte[]>();
        public ConcurrentQueue<byte[]> OutgoingAudioQueue = new ConcurrentQueue<byte[]>();
        public ConcurrentQueue<byte[]> AudioSendQueue = new ConcurrentQueue<byte[]>();
        public ConcurrentQueue<BinaryMsg> IncomingAudioQueue = new ConcurrentQueue<BinaryMsg>();
        public ManualResetEvent AudioDevEvent = new ManualResetEvent(false);
        public object PlayBufferLockObj = new object();
        public byte[] CleanArray;
        public byte[] EmptyBuffer;

        private Action<string> _debug;
        private Action<string, string> _alertWindow;
        private Action _closeAlertWindows;
        private Action<UInt16> _setLockLevel;
        private Action<byte[]> _sendAudio;
        private AudioNotifRemoteDelegate _audioNotifRemote;
        private ShowAlertYesNoWindowDelegate _showAlertYesNo;
        private ErrorNotifRemoteDelegate _errorNotifRemote;
        private SendClearStethErrorClearDelegate _sendClearStethErrorClear;
        private SendDisplayBufferDelegate _sendDisplayBuffer;

        private ReceiveAudioDelegate_ByteArray _audioInCallback;
        private AutoResetEvent _audioInEvent = new AutoResetEvent(false);
        private Thread _audioInQueueThread;
        private volatile bool _audioInQueueThreadExit;
        private int _sendBufferNumber;

        private WaveOutEvent _waveOut;
        private BufferedWaveProvider _waveProvider;
        private Thread _outputThread;
        private volatile bool _outputRunning;
        private bool _outputToSteth;
        private long _writeSamples, _writeBuffers, _readSamples, _readBuffers;

        public MercuryAudio()
        {
            CleanArray = new byte[SYSTEM_BUFFER_SIZE_IN_SAMPLES * 2];
            EmptyBuffer = new byte[SYSTEM_BUFFER_SIZE_IN_SAMPLES * 2];
            _audioInCallback = AudioInCallback;
            _audioInQueueThread = new Thread(AudioInQueueThread) { IsBackground = true, Name = "Audio In Queue" };
            _audioInQueueThread.Start();
        }

        #region Delegate setters
        public void SetDebugDelegate(Action<string> Del) { _debug = Del; }
        public void SetAlertWindowDelegate(Action<string, string> Del) { _alertWindow = Del; }
        public void SetCloseAlertWindowsDelegate(Action Del) { _closeAlertWindows = Del; }
        public void SetSetLockLevelDelegate(Action<UInt16> Del) { _setLockLevel = Del; }
        public void SetSendAudioDelegate(Action<byte[]> Del) { _sendAudio = Del; }
        public void SetAudioNotifRemoteDelegate(AudioNotifRemoteDelegate Del) { _audioNotifRemote = Del; }
        public void SetShowAlertYesNoWindowDelegate(ShowAlertYesNoWindowDelegate Del) { _showAlertYesNo = Del; }
        public void SetErrorNotifRemoteDelegate(ErrorNotifRemoteDelegate Del) { _errorNotifRemote = Del; }
        public void SetSendClearStethErrorClearDelegate(SendClearStethErrorClearDelegate Del) { _sendClearStethErrorClear = Del; }
        public void SetSendDisplayBufferDelegate(SendDisplayBufferDelegate Del) { _sendDisplayBuffer = Del; }
        #endregion

        #region Devices
        public static string GetAudioInDevs()
        {
            IntPtr devices = IntPtr.Zero;
            GetAudioInDevices(ref devices);
            return Marshal.PtrToStringBSTR(devices);
        }

        public static string GetAudioOutDevs()
        {
            IntPtr devices = IntPtr.Zero;
            GetAudioOutDevices(ref devices);
            return Marshal.PtrToStringBSTR(devices);
        }

        /// <summary>Index of the named device in the comma-separated output list.</summary>
        public bool GetSelectedAudioOutIndex(string DeviceName, ref int Index)
        {
            try
            {
                Index = Array.IndexOf(GetAudioOutDevs().Split(','), DeviceName);
            }
            catch (Exception e)
            {
                Debug("GetSelectedAudioOutIndex() - " + e.Message);
                Index = -1;
            }
            return Index >= 0;
        }
        #endregion

        #region Stethoscope
        public ISteth.ISteth CreateRNKSteth() { return CreateSteth(ISteth.ISteth.StethType.RNK); }

        public ISteth.ISteth CreateCylaroSteth() { return CreateSteth(ISteth.ISteth.StethType.Cylaro3200); }

        private ISteth.ISteth CreateSteth(ISteth.ISteth.StethType Type)
        {
            ISteth.ISteth steth = ISteth.ISteth.CreateSteth(Type, _alertWindow, _errorNotifRemote, _showAlertYesNo, _sendClearStethErrorClear);
            steth.LanguageId = LanguageId;
            return steth;
        }

        public bool TestRNKSteth(string DeviceName) { return PCPUSB.Test(DeviceName); }

        public bool TestCylaroSteth(string Pin) { return Cylaro3200.Test(Pin); }

        /// <summary>
        /// Starts capture: the Cylaro scope named by its PIN, else the USB scope named Device.
        /// </summary>
        public bool StartAudioIn(string Device, string Pin)
        {
            bool cylaro = !string.IsNullOrEmpty(Pin);
            if (Steth == null)
                Steth = cylaro ? CreateCylaroSteth() : CreateRNKSteth();
            if (!Steth.IsStethRunning())
                _audioInEnabled = Steth.Start(cylaro ? Pin : Device, _audioInCallback, IOType.Input, LastAudioTransmissionTypeSelected);
            else
                _audioInEnabled = true;
            if (_audioInEnabled)
            {
                SYSTEM_SAMPLE_RATE = Steth.SampleRate;
                if (_closeAlertWindows != null)
                    _closeAlertWindows();
            }
            Debug("StartAudioIn(" + Device + ") - " + _audioInEnabled);
            return _audioInEnabled;
        }

        public void StopAudioIn()
        {
            if (Steth != null)
                Steth.Stop();
            _audioInEnabled = false;
        }

        public void SetMicrophoneVolume(ushort Level)
        {
            if (Steth != null)
                Steth.SetVolume(Level);
            if (_setLockLevel != null)
                _setLockLevel(Level);
        }

        /// <summary>
        /// A captured buffer: kept as CleanArray for the recorders, shown, played locally while an
        /// output device is open, and queued for sending while a send delegate is set.
        /// </summary>
        private void AudioInCallback(byte[] Array, int Len)
        {
            if (Mute96K)
                return;
            byte[] buffer = new byte[Len];
            Buffer.BlockCopy(Array, 0, buffer, 0, Len);
            lock (PlayBufferLockObj)
                CleanArray = buffer;
            AudioBufAvailableEvent.Set();
            if (_sendDisplayBuffer != null)
                _sendDisplayBuffer(buffer, Len);
            if (_outputRunning && !_outputToSteth)
                QueueForOutput(buffer);
            if (_sendAudio != null)
            {
                AudioInQueue.Enqueue(buffer);
                _audioInEvent.Set();
            }
        }
        #endregion

        #region Sending
        public void SetUpEncryption()
        {
            Crypt.Mode = CipherMode.CBC;
            Crypt.Padding = PaddingMode.PKCS7;
            Crypt.GenerateKey();
            Crypt.GenerateIV();
        }

        public byte[] DecryptBytes(byte[] Data)
        {
            using (ICryptoTransform t = Crypt.CreateDecryptor(Crypt.Key, Crypt.IV))
                return t.TransformFinalBlock(Data, 0, Data.Length);
        }

        private byte[] EncryptBytes(byte[] Data)
        {
            using (ICryptoTransform t = Crypt.CreateEncryptor(Crypt.Key, Crypt.IV))
                return t.TransformFinalBlock(Data, 0, Data.Length);
        }

        /// <summary>Hands the oldest outgoing audio message to the send delegate.</summary>
        public void SendAudio()
        {
            byte[] msg;
            if (OutgoingAudioQueue.TryDequeue(out msg) && _sendAudio != null)
                _sendAudio(msg);
        }

        /// <summary>
        /// Captured buffers become numbered, encrypted audio messages (OutgoingAudioQueue); the
        /// messages in AudioSendQueue go out on the audio socket.
        /// </summary>
        private void AudioInQueueThread()
        {
            while (!_audioInQueueThreadExit)
            {
                _audioInEvent.WaitOne(20);
                byte[] buffer;
                while (AudioInQueue.TryDequeue(out buffer))
                {
                    BinaryMsg msg = new BinaryMsg();
                    if (msg.InitOutgoingMsg(CapSureRemoteCmd.MercuryAudioMsg, EncryptBytes(buffer), AudioBufferSequenceNumber++, 0))
                        OutgoingAudioQueue.Enqueue(msg._bMsg);
                }
                while (AudioSendQueue.TryDequeue(out buffer))
                    SendChunks(buffer);
            }
        }

        /// <summary>
        /// One message in chunks of MaxBufferSize bytes, each behind a header: 0x7F 0xAC, chunk
        /// index, chunks in the message, message length (UInt16 each), message number (Int32).
        /// </summary>
        private void SendChunks(byte[] Msg)
        {
            AudioConnectionUtils socket = _socketUtils;
            if (socket == null)
                return;
            int chunks = (Msg.Length + MaxBufferSize - 1) / MaxBufferSize;
            try
            {
                for (int i = 0; i < chunks; i++)
                {
                    int len = Math.Min(MaxBufferSize, Msg.Length - i * MaxBufferSize);
                    byte[] chunk = new byte[CHUNK_HEADER_SIZE + len];
                    chunk[0] = 0x7F;
                    chunk[1] = 0xAC;
                    BitConverter.GetBytes((ushort)i).CopyTo(chunk, 2);
                    BitConverter.GetBytes((ushort)chunks).CopyTo(chunk, 4);
                    BitConverter.GetBytes((ushort)Msg.Length).CopyTo(chunk, 6);
                    BitConverter.GetBytes(_sendBufferNumber).CopyTo(chunk, 8);
                    Buffer.BlockCopy(Msg, i * MaxBufferSize, chunk, CHUNK_HEADER_SIZE, len);
                    socket.SendTo(chunk, chunk.Length, System.Net.Sockets.SocketFlags.None);
                }
            }
            catch (Exception e)
            {
                Debug("SendChunks() - " + e.Message);
            }
            _sendBufferNumber++;
        }

        public void TerminateAudioInQueueThread()
        {
            _audioInQueueThreadExit = true;
            _audioInEvent.Set();
            _audioInQueueThread.Join(1000);
        }
        #endregion

        #region Output
        /// <summary>Plays local capture on output device DeviceIndex.</summary>
        public bool StartAudioOut(CSConfig.SourceStethoscopeType StethType, int DeviceIndex)
        {
            Debug("StartAudioOut(" + StethType + ", " + DeviceIndex + ")");
            return OpenOutput(DeviceIndex, SYSTEM_SAMPLE_RATE);
        }

        /// <summary>
        /// Plays received audio: on the Cylaro scope named by Steth (CylaroSteth), else on the
        /// output device named OutputDevice.
        /// </summary>
        public bool StartRemoteAudioOut(int SampleRate, CSConfig.AudioOutputType OutputType, string StethDevice, string OutputDevice)
        {
            ReceivedAudio = false;
            SYSTEM_SAMPLE_RATE = SampleRate;
            if (OutputType == CSConfig.AudioOutputType.CylaroSteth)
            {
                if (Steth == null)
                    Steth = CreateCylaroSteth();
                _outputToSteth = Steth.Start(StethDevice, null, IOType.Output, LastAudioTransmissionTypeSelected);
                _audioOutEnabled = _outputToSteth;
                return _outputToSteth;
            }
            int index = -1;
            if (!GetSelectedAudioOutIndex(OutputDevice, ref index))
            {
                if (_audioNotifRemote != null)
                    _audioNotifRemote(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.EncounterConnect,
                        "Audio output device not found: " + OutputDevice, "NoTrans", "", "NoTrans", ZalsaNex.ErrorSource.Receiver);
                return false;
            }
            return OpenOutput(index, SampleRate);
        }

        public void StopAudioOut()
        {
            _outputRunning = false;
            _outputToSteth = false;
            AudioDevEvent.Set();
            if (_outputThread != null)
                _outputThread.Join(1000);
            _outputThread = null;
            if (_waveOut != null)
            {
                _waveOut.Stop();
                _waveOut.Dispose();
                _waveOut = null;
            }
            _audioOutEnabled = false;
        }

        private bool OpenOutput(int DeviceIndex, int SampleRate)
        {
            StopAudioOut();
            try
            {
                _waveProvider = new BufferedWaveProvider(new WaveFormat(SampleRate, 16, 1)) { DiscardOnBufferOverflow = true };
                _waveOut = new WaveOutEvent { DeviceNumber = DeviceIndex };
                _waveOut.Init(_waveProvider);
                _waveOut.Play();
            }
            catch (Exception e)
            {
                Debug("OpenOutput() - " + e.Message);
                if (_alertWindow != null)
                    _alertWindow("Could not open the audio output device.", e.Message);
                _waveOut = null;
                return false;
            }
            _outputRunning = true;
            _outputThread = new Thread(OutputThread) { IsBackground = true, Name = "Audio Out" };
            _outputThread.Start();
            _audioOutEnabled = true;
            return true;
        }

        /// <summary>Received (decrypted) audio: to the scope or the output device.</summary>
        public void DecodedAudioCallback(byte[] Array, int Len = -1)
        {
            ReceivedAudio = true;
            if (InternalMute || Array == null)
                return;
            byte[] buffer = Array;
            if (Len >= 0 && Len != Array.Length)
            {
                buffer = new byte[Len];
                Buffer.BlockCopy(Array, 0, buffer, 0, Len);
            }
            if (_outputToSteth && Steth != null)
                Steth.Write(buffer);
            else if (_outputRunning)
                QueueForOutput(buffer);
        }

        private void QueueForOutput(byte[] Buffer)
        {
            AudioOutQueue.Enqueue(Buffer);
            Interlocked.Add(ref _writeSamples, Buffer.Length / 2);
            Interlocked.Increment(ref _writeBuffers);
            AudioDevEvent.Set();
        }

        private void OutputThread()
        {
            while (_outputRunning)
            {
                AudioDevEvent.WaitOne(100);
                AudioDevEvent.Reset();
                byte[] buffer;
                while (_outputRunning && AudioOutQueue.TryDequeue(out buffer))
                {
                    _waveProvider.AddSamples(buffer, 0, buffer.Length);
                    Interlocked.Add(ref _readSamples, buffer.Length / 2);
                    Interlocked.Increment(ref _readBuffers);
                }
            }
        }

        public void GetResamplerBufferCounts(ref long WriteSamples, ref long WriteBuffers, ref long ReadSamples, ref long ReadBuffers)
        {
            WriteSamples = Interlocked.Read(ref _writeSamples);
            WriteBuffers = Interlocked.Read(ref _writeBuffers);
            ReadSamples = Interlocked.Read(ref _readSamples);
            ReadBuffers = Interlocked.Read(ref _readBuffers);
        }
        #endregion

        private void Debug(string Msg)
        {
            if (_debug != null)
                _debug(Msg);
            else
                Logger.Instance.log(LogMsgSource.AudioModule, Msg);
        }
    }
}
