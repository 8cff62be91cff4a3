namespace CapSure2.AssociatedAudio.Interfaces
{
    // Interfaz para el dispositivo de grabación wav
    public interface IAudioRecorder
    {
        void PauseRecording();
        void ResumeRecording();
        /// <summary>
        /// Writes the current take to the given path and may be called more than once.
        /// </summary>
        void SaveRecord(string path);
        /// <summary>
        /// Starting begins a new take, while ResumeRecording continues a paused one.
        /// </summary>
        void StartRecording();
        void StopRecording();
        void CloseRecord();
    }
}
