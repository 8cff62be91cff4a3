using CapSure2.Core.WelchAllynService.Interfaces;

namespace CapSure2.Core.RenbeTorService.Interfaces
{
    /// <summary>
    /// The vital-signs service contract under this name: the members of IWelchAllynService.
    /// </summary>
    public interface IRenbeTorService : IWelchAllynService
    {
    }
}
