/*
 * Carries one answer from GetDaysSinceLastAccess: elapsed whole days, the last access time, and
 * whether that time was flagged invalid.
 */
using System;

namespace EvmeVik
{
    public class LastLicServiceAccessResult
    {
        public int _daysSinceLastAccess;
        public DateTime _lastAccess;
        public bool _invalidDT;

        public LastLicServiceAccessResult(int daysSinceLastAccess, DateTime lastAccess, bool invalidDT)
        {
            _daysSinceLastAccess = daysSinceLastAccess;
            _lastAccess = lastAccess;
            _invalidDT = invalidDT;
        }

    }
}
