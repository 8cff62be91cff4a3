using CapSure2.Core.WelchAllynCardioService.Interfaces;

namespace CapSure2.Core.RenbeTorCardioService.Interfaces
{
    /// <summary>
    /// The cardiology-server service contract under this name: the members of IWelchAllynCardioService.
    /// </summary>
    public interface IRenbeTorCardioService : IWelchAllynCardioService
    {
    }
}
