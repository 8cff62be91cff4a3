using System;

namespace CapSure2.AssociatedAudio.Interfaces
{
    // Interfaz para que un objeto calcule cuanto tiempo lleva ejecutando una acción
    public interface ITimeElapser
    {
       // Tiempo transcurrido desde el arranque
        TimeSpan ElapsedTime
        {
            // Read by bindings to show elapsed time and slider position.
            get;            
        }

    }
}
