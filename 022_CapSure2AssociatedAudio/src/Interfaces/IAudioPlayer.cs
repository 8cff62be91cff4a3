using System;
using System.Windows.Interop;

namespace CapSure2.AssociatedAudio.Interfaces
{
    // Delegado para notificar la terminación de una reproducción
    public delegate void NotifyHandler(IAudioPlayer handle, NotifyMessage message);    
    
    // Interface del reproductor
    public interface IAudioPlayer : System.ComponentModel.INotifyPropertyChanged
    {
        // Carga un determinado fichero para reproducirlo, cerrando el actual
        void LoadFile(string filePath);

        // Cierra el fichero cargado
        void Close();

        // Propiedad para establecer la ventana asociada para mostrar información durante la reproducción
        HwndSource HWnd
        {
            // Window used by the player to show information during playback.
            set;
        }

        // Evento que se produce cuando una reproducción termina
        event NotifyHandler OnNotify;

        // acciones
        void Pause();
        void Play();
        void Resume();
        void Stop();
        /// <summary>
        /// Length of the loaded file; the recorder window treats it as milliseconds.
        /// </summary>
        Int64 Length
        {
            get;
        }
        /// <summary>
        /// Exposed so the Play toggle can follow the playing state through a binding.
        /// </summary>
        bool IsPlaying
        {
            get;            
        }
    }
}
