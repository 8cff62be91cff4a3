/*
 * Abstract base for IRenbeTorService: subclasses supply vital-signs text, its report form, and a
 * way to clear the values.
 */
using CapSure2.Core.RenbeTorService.Interfaces;

namespace CapSure2.Core.RenbeTorService.BaseClasses
{
    public abstract class RenbeTorServiceBase : IRenbeTorService
    {
        public abstract string VitalSignsData { get; }

        public abstract string VitalSignsDataForReport { get; }

        public abstract void ClearVitalsValues();
    }
}
