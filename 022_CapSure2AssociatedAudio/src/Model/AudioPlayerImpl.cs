/*
 * Plays a wave file through MCI string commands under one fixed alias and reports the end of
 * playback. A window handle set through HWnd is recorded in a static map and hooked, so MCI notify
 * messages posted to that window reach the static WndProc. WndProc looks up the player for that
 * window and raises its OnNotify, and the player's own handler then clears IsPlaying. LoadFile
 * comes before Play, and HWnd must be set before Play or Resume, since both pass hwnd.Handle as
 * the notify target.
 */
using System;
using System.Collections.Generic;
using System.Windows.Interop;
using System.Windows;
using CapSure2.AssociatedAudio.Interfaces;
using System.ComponentModel;

namespace CapSure2.AssociatedAudio.Model
{
    public class AudioPlayerImpl : MCIWrapper, IAudioPlayer
    {
        const int MM_MCINOTIFY = 0x03b9;
        const int MCI_NOTIFY_SUCCESS = 0x0001;
        const int MCI_NOTIFY_SUPERSEDED = 0x0002;
        const int MCI_NOTIFY_ABORTED = 0x0004;
        const int MCI_NOTIFY_FAILURE = 0x0008;
       
        /// <summary>
        /// Static, so every instance sends its commands to the same MCI alias.
        /// </summary>
        private static readonly string alias = "playRec";
        private bool isOpen = false;

        public long Length { get; protected set; }
        private bool isPlay = false;
        public bool IsPlaying
        {
            get
            {
                return isPlay;
            }
            private set
            {
                if (value != isPlay)
                {
                    isPlay = value;
                    // Raised only when the value actually changes, so repeated Pause or Stop calls
                    // don't notify again.
                    PropertyChanged(this, new PropertyChangedEventArgs("IsPlaying"));
                }
            }
        }
        private HwndSource hwnd;

        /// <summary>
        /// Keyed by window handle; setting HWnd on a second player with the same window replaces
        /// the earlier entry.
        /// </summary>
        private static Dictionary<IntPtr, AudioPlayerImpl> windowPlayersMap = new Dictionary<IntPtr, AudioPlayerImpl>();

        public AudioPlayerImpl()
        {
            OnNotify += new NotifyHandler(AudioPlayerImpl_OnNotify);
        }

        void AudioPlayerImpl_OnNotify(IAudioPlayer handle, NotifyMessage message)
        {
            IsPlaying = false;
        }


        public void LoadFile(string filePath)
        {
            // Closing first releases the alias so the new file can be opened under it.
            if (isOpen)
            {
                Close();
            }
            SendMCICommand("open \"" + filePath + "\" alias " + alias);
            long len;
            string strResult;
            SendMCICommand("status " + alias + " length ", out strResult);
            // If the status reply doesn't parse, TryParse leaves len at 0, so Length becomes 0.
            long.TryParse(strResult, out len);
            Length = len;

            isOpen = true;
        }

        public void Play()
        {
            if (!IsPlaying)
            {
                // The notify flag asks MCI to post MM_MCINOTIFY to this window when playback ends
                // or is interrupted.
                SendMCICommand("play " + alias + " notify", hwnd.Handle);

            }
            // Set even when no command was sent, so IsPlaying stays true until Pause, Stop, Close
            // or a notify clears it.
            IsPlaying = true;
            
        }

        public void Resume()
        {
            if (!IsPlaying)
            {
                // Play without "from" goes on from the paused position and asks again for the
                // notify at the end of playback, which the pause ended; a notify on resume would
                // come as soon as the resume itself is done.
                SendMCICommand("play " + alias + " notify", hwnd.Handle);
            }
            IsPlaying = true;
        }

        public void Pause()
        {
            if (IsPlaying)
            {
                SendMCICommand("pause " + alias);
            }
            IsPlaying = false;
        }

        public void Stop()
        {
            if (IsPlaying)
            {
                SendMCICommand("stop " + alias);
            }
            IsPlaying = false;
        }

        public void Close()
        {
            if (IsPlaying)
            {
                Stop();
            }
            if (isOpen)
            {
                SendMCICommand("close " + alias);
            }
            isOpen = false;
        }



        public HwndSource HWnd 
        {
            set 
            { 
                hwnd = value;
                windowPlayersMap[hwnd.Handle] = this;

                hwnd.AddHook(WndProc);
                
            }
        }

        static IntPtr WndProc(IntPtr hwnd, int msg,
            IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == MM_MCINOTIFY)
            {
                // wParam carries the MCI notify code; each of the four known codes is mapped to a
                // NotifyMessage and marked handled, and any other code is left for the window.
                switch (wParam.ToInt32())
                {
                    case MCI_NOTIFY_SUCCESS:
                        
                        windowPlayersMap[hwnd].OnNotify(windowPlayersMap[hwnd], NotifyMessage.Succes);

                        handled = true;
                        break;
                    case MCI_NOTIFY_SUPERSEDED:
                        windowPlayersMap[hwnd].OnNotify(windowPlayersMap[hwnd], NotifyMessage.Supersed);
                        handled = true;
                        break;
                    case MCI_NOTIFY_ABORTED:
                        windowPlayersMap[hwnd].OnNotify(windowPlayersMap[hwnd], NotifyMessage.Aborted);
                        handled = true;
                        break;
                    case MCI_NOTIFY_FAILURE:
                        windowPlayersMap[hwnd].OnNotify(windowPlayersMap[hwnd], NotifyMessage.Failure);
                        handled = true;
                        break;
                    default:
                        handled = false;
                        break;
                }
            }
         
            return IntPtr.Zero;
        }

        public event NotifyHandler OnNotify;


        public event PropertyChangedEventHandler PropertyChanged;
    }
}
