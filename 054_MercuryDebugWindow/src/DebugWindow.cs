/*
 * Shows live audio queue counts and resampler buffer counters in the top text box, and recent
 * error strings in the list box below it. Each queue setter stores its count and calls SetText
 * only while the form is visible. SetText rebuilds the whole text from every stored field and
 * hands it to the UI thread. SetResampleBufferCounts only stores its values, so they appear at the
 * next queue-count update. Ctrl+D shows or hides the window.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MercuryDebugWindow
{
    public partial class DebugWindow : Form
    {
        /// <summary>
        /// These counts are assigned only inside the Visible checks, so values sent while the
        /// window is hidden are dropped and the text shows the last value received while visible.
        /// </summary>
        private int AudioInQueueCount = 0;
        private int AudioOutQueueCount = 0;
        private int AudioSendQueueCount = 0;
        private int OutgoingAudioQueueCount = 0;
        private int IncomingAudioQueueCount = 0;
        /// <summary>
        /// Written by SetResampleBufferCounts whether or not the window is visible.
        /// </summary>
        private long _InBuf0 = 0;
        private long _InBuf1 = 0;
        private long _OutBuf0 = 0;
        private long _OutBuf1 = 0;

        private ErrorLevels CurrentErrorLevel = ErrorLevels.ErrorLevel_OK;

        /// <summary>
        /// NoClientConnection and NoHeartBeat have no explicit value, so they take 9 and 10 after
        /// BUFFER_GRT_THN_128_USEC = 8.
        /// </summary>
        public enum ErrorType
        {
            BufferNoError = 0,
            BufferIntervalError = 1,
            BufferLossError = 2,
            BufferSequenceError = 3,
            BufferNoBuffersError = 4,
            BufferIncomplete = 5,
            BufferSendError = 6,
            BufferReceiveError = 7,
            BUFFER_GRT_THN_128_USEC = 8,
            NoClientConnection,
            NoHeartBeat
        }

        public struct ErrorListEntry
        {
            public long ErrorTime;
            public ErrorType Error;
        }
        public List<ErrorListEntry> ErrorList = new List<ErrorListEntry>();

        public enum ErrorLevels
        {
            ErrorLevel_OK,
            ErrorLevel_Trouble,
            ErrorLevel_BigTrouble
        }

        public ErrorLevels CurErrLevel
        {
            get { return CurrentErrorLevel; }
            set { CurrentErrorLevel = value; }
        }
        /// <summary>
        /// With the control box, minimize and maximize buttons removed, the title bar gives no way
        /// to close or shrink the window; Ctrl+D toggles it instead.
        /// </summary>
        public DebugWindow()
        {
            ControlBox = false;
            MinimizeBox = false;
            MaximizeBox = false;
            InitializeComponent();
        }

        /// <summary>
        /// Each call redraws every field. For example, with _InBuf0 = 1000 and _InBuf1 = 940, the
        /// difs line starts with 60.
        /// </summary>
        private void SetText()
        {
            String CountString = "";
            CountString += "IncomingAudioQueue: ";
            CountString += IncomingAudioQueueCount;
            CountString += Environment.NewLine;
            CountString += "AudioInQueue: ";
            CountString += AudioInQueueCount;
            CountString += Environment.NewLine;
            CountString += "AudioOutQueue: ";
            CountString += AudioOutQueueCount;
            CountString += Environment.NewLine;
            CountString += "AudioSendQueue: ";
            CountString += AudioSendQueueCount;
            CountString += Environment.NewLine;
            CountString += "OutgoingAudioQueue: ";
            CountString += OutgoingAudioQueueCount;
            CountString += Environment.NewLine;
            CountString += "Resampler Bufs: ";
            CountString += _InBuf0 + " " + _InBuf1 + " " + _OutBuf0 + " " + _OutBuf1; 
            CountString += Environment.NewLine;
            long InBufDif = _InBuf0 - _InBuf1;
            long OutBufDif = _OutBuf0 - _OutBuf1;
            CountString += "Resampler Buf Difs: ";
            CountString += InBufDif + " " + OutBufDif;
            CountString += Environment.NewLine;

            // Invoke runs the update on the thread that owns the text box and blocks the caller
            // until it finishes.
            Invoke(new Action(() =>
                {
                    tbCount.Text = CountString;
                    Invalidate();
                }));
        }

        public delegate void SetQueueCountDelegate(int Count);
        private SetQueueCountDelegate SetAudioInQueueCountFunc = null;
        /// <summary>
        /// Using += combines delegates, so each registration adds another target rather than
        /// replacing the previous one.
        /// </summary>
        public void SetAudioInQueueCountDelegate(SetQueueCountDelegate del)
        {
            SetAudioInQueueCountFunc += del;
        }

        object SetAudioInQueueCountLockObj = new object();
        /// <summary>
        /// The lock serializes concurrent calls of this setter only; the other setters call SetText
        /// without it.
        /// </summary>
        public void SetAudioInQueueCount(int Count)
        {
            if (Visible)
            {
                AudioInQueueCount = Count;
                lock (SetAudioInQueueCountLockObj)
                {
                    SetText();
                }
            }
        }

        public void SetAudioOutQueueCount(int Count)
        {
            if (Visible)
            {
                AudioOutQueueCount = Count;
                SetText();
            }
        }

        public void SetAudioSendQueueCount(int Count)
        {
            if (Visible)
            {
                AudioSendQueueCount = Count;
                SetText();
            }
        }

        public void SetOutgoingAudioQueueCount(int Count)
        {
            if (Visible)
            {
                OutgoingAudioQueueCount = Count;
                SetText();
            }
        }

        public void SetIncomingAudioQueueCount(int Count)
        {
            if (Visible)
            {
                IncomingAudioQueueCount = Count;
                SetText();
            }
        }

        /// <summary>
        /// Newest messages go to index 0. At 30 items the oldest, at index 29, is removed first, so
        /// the list never grows past 30. Any exception is discarded, and that message is lost.
        /// </summary>
        public void ErrorString(String Error)
        {
            try
            {
                if (lbErrorStrings.Items.Count == 30) lbErrorStrings.Items.RemoveAt(29);
                lbErrorStrings.Items.Insert(0, Error);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Nothing is redrawn here; the new values appear at the next queue-count update.
        /// </summary>
        public void SetResampleBufferCounts(long InBuf0, long InBuf1, long OutBuf0, long OutBuf1)
        {
            _InBuf0 = InBuf0;
            _InBuf1 = InBuf1;
            _OutBuf0 = OutBuf0;
            _OutBuf1 = OutBuf1;
        }

        private void DebugWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.D) 
            {
                if (Visible) Visible = false;
                else Visible = true;
            }
        }

        /// <summary>
        /// The form's KeyPreview is not set, so keys go to the focused text box rather than the
        /// form. This handler repeats the toggle so that Ctrl+D works while the text box has focus.
        /// </summary>
        private void tbCount_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.D)
            {
                if (Visible) Visible = false;
                else Visible = true;
            }
        }
    }
}
