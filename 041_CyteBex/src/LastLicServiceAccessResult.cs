/*
 * Bundles a day count, a timestamp and a flag into one object whose public fields any caller can
 * read or overwrite.
 */
using System;

namespace CyteBex
{
    public class LastLicServiceAccessResult
    {
        /// <summary>
        /// Stores each argument unchanged without validation, so negative or out-of-range values
        /// are kept as given.
        /// </summary>
        public LastLicServiceAccessResult(int daysSinceLastAccess, DateTime lastAccess, bool invalidDT)
        {
            _daysSinceLastAccess = daysSinceLastAccess;
            _lastAccess = lastAccess;
            _invalidDT = invalidDT;
        }
        public int _daysSinceLastAccess;
        public DateTime _lastAccess;
        public bool _invalidDT;
    }
}
