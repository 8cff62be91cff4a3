namespace CapSure2.AssociatedAudio.Interfaces
{
    // Enumerado que indica el motivo por el que una reproducción se ha terminado.
    public enum NotifyMessage
    {
        /// <summary>
        /// None means no reason was given; the other values name why playback ended.
        /// </summary>
        None        = 0,
        Succes      = 1,
        Supersed    = 2,
        Aborted     = 3,
        Failure     = 4
    }
}
