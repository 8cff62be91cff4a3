using System;
using CapSure2.AssociatedAudio.Interfaces;
using System.Windows;

namespace CapSure2.AssociatedAudio.Model
{
    /// <summary>
    /// MCI waveaudio recorder; the device stays open after a take until CloseRecord or the next start.
    /// </summary>
    public class AudioRecorderImp : MCIWrapper, IAudioRecorder
    {
        private static readonly string alias = "recSound";
        private bool isOpen = false;

        public void StartRecording()
        {
            CloseRecord();
            if (!isOpen)
            {
                // "new" opens an empty waveaudio buffer that exists only in memory until
                // SaveRecord.
                SendMCICommand("open new Type waveaudio Alias " + alias);
                isOpen = true;
            }
            // Record runs on each start, on a freshly opened empty buffer.
            SendMCICommand("record " + alias);
        }

        public void ResumeRecording()
        {
            SendMCICommand("resume " + alias);
        }

        public void PauseRecording()
        {
            SendMCICommand("pause " + alias);
        }

        public void StopRecording()
        {
            SendMCICommand("stop " + alias);
        }

        /// <summary>
        /// Does nothing if no recording was started.
        /// </summary>
        public void SaveRecord(string path)
        {
            if (isOpen)
            {
                SendMCICommand("save  " + alias + " \"" + path + "\"");
            }
        }

        public void CloseRecord()
        {
            if (isOpen)
            {
                SendMCICommand("close " + alias);
                isOpen = false;
            }
        }
    }

}
