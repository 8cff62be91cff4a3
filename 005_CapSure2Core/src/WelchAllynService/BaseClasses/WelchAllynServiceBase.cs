using CapSure2.Core.RenbeTorService.BaseClasses;

namespace CapSure2.Core.WelchAllynService.BaseClasses
{
    /// <summary>
    /// Base of the Welch Allyn vital-signs service: the abstract RenbeTorServiceBase, which
    /// implements IWelchAllynService.
    /// </summary>
    public abstract class WelchAllynServiceBase : RenbeTorServiceBase
    {
    }
}
