/*
 * Tracks when the licensing service was last reached and detects a clock set back before that
 * time, keeping both in memory and, when the config file can be read, in ConfigManager's file.
 * GetDaysSinceLastAccess runs the clock check and reports the elapsed days, or sentinel values
 * when the time is flagged invalid or an error occurs.
 */
using System;

namespace EvmeVik
{
    internal class LastLicServiceAccessHandler
    {
        private static LastLicServiceAccessHandler _instance;

        DateTime INVALID_DT = new DateTime(1970, 1, 1);
        /// <summary>
        /// Reported in place of a real count when the time is flagged invalid or the calculation
        /// throws.
        /// </summary>
        int INVALID_DAYS_SINCE_LAST_ACCESS = 100;

        private DateTime _lastLicServiceAccessDT;
        private bool _invalidateDT;

        private LastLicServiceAccessHandler()
        {
            _lastLicServiceAccessDT = INVALID_DT;
            _invalidateDT = false;
        }

        public static LastLicServiceAccessHandler Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LastLicServiceAccessHandler();
                }

                return _instance;
            }//get
        }

        public void SetInternalValues(ConfigData cd)
        {
            if (cd != null)
            {
                // Only moves the stored time forward: file ticks of 0, as left by a missing tag,
                // stay below the 1970 default and are ignored.
                if(cd._ticksLastServerAccess > _lastLicServiceAccessDT.Ticks)
                {
                    _lastLicServiceAccessDT = new DateTime(cd._ticksLastServerAccess);
                }
                _invalidateDT = cd._invalidDT;
            }
        }

        public void UpdateLastAccessDTAndInvalidateDT()
        {
            DateTime dtNow = DateTime.Now;
            _lastLicServiceAccessDT = dtNow;
            _invalidateDT = false;
            ConfigData cd = null;
            // The file is updated only if it can be read; otherwise the new time lives in memory
            // only.
            if (ConfigManager.Instance.ReadConfigFile(out cd))
            {
                cd._ticksLastServerAccess = dtNow.Ticks;
                cd._invalidDT = _invalidateDT;
                ConfigManager.Instance.WriteConfigFile(cd);
            }
        }

        private void CheckLastLicServiceAccessDT()
        {
            if(_lastLicServiceAccessDT != INVALID_DT)
            {
                DateTime dtNow = DateTime.Now;
                // Example: a last access at 10:00 gives 08:58, so a clock showing 08:50 sets the
                // flag while 09:00 does not.
                DateTime prevDT = _lastLicServiceAccessDT.Add(new TimeSpan(-1, -2, 0));//subtract 1 hour & 2 minutes

                if(dtNow < prevDT)
                {
                    // The flag stays set until UpdateLastAccessDTAndInvalidateDT or
                    // SetInternalValues clears it.
                    _invalidateDT = true;
                    ConfigData cd = null;
                    if (ConfigManager.Instance.ReadConfigFile(out cd))
                    {
                        cd._invalidDT = _invalidateDT;
                        ConfigManager.Instance.WriteConfigFile(cd);
                    }
                }
            }
        }

        public LastLicServiceAccessResult GetDaysSinceLastAccess()
        {
            int daysSinceLastAccess = INVALID_DAYS_SINCE_LAST_ACCESS;
            DateTime lastAccess = INVALID_DT;
            bool invalidDT = true;
            try
            {
                CheckLastLicServiceAccessDT();
                if (!_invalidateDT)
                {
                    // TimeSpan.Days truncates, so 2 days 23 hours counts as 2; with no access ever
                    // recorded, the span runs from 1970.
                    daysSinceLastAccess = (DateTime.Now.Subtract(_lastLicServiceAccessDT).Days);
                }
                lastAccess = _lastLicServiceAccessDT;
                invalidDT = _invalidateDT;

            }
            catch
            {
                daysSinceLastAccess = INVALID_DAYS_SINCE_LAST_ACCESS;
                lastAccess = INVALID_DT;
                invalidDT = true;

            }

            return new LastLicServiceAccessResult(daysSinceLastAccess, lastAccess, invalidDT);
        }


    }
}
