/*
 * Decides, each time it is given a license result, whether a warning should be shown and with what
 * text. It remembers the last warning kind, when it was raised and, for expiry, the days left, so
 * the same warning is not repeated too often. ShowWarningNotification returns a
 * ShowWarningNotifStatus that asks for no warning unless a case below fills it in. A repeat of the
 * same kind is held back until 23 whole hours have passed, and only the 60, 45 and 30 day expiry
 * warnings are marked to close on their own.
 */
using System;

using EvmeVik;

namespace VeldeVan
{
    class LicenseWarningStatus
    {
        const string EXPIRE_DAYS = "The CaltaVex license will expire in {0} days";
        const string EXPIRE_ONE_DAY = "The CaltaVex license will expire in {0} day";
        const string EXPIRES_TODAY = "The CaltaVex license will expire today";
        const string EXPIRED = "The CaltaVex license has expired";
        const string MACHINE_ID_MISMATCH = "License error! Machine Id mismatch.";
        const string LICENSE_NOT_ACTIVE = "License error! License not active.";
        const string NO_PING = "License error! Unable to connect to license server.";

        enum LastLicenseWarning : int { NoWarning = 0, MachineIdMismatch, LicenseExpring, LicenseExpired, LicenseNotActive, TimeoutOnPing}
        /// <summary>
        /// Kind of the last warning raised. Each hold-back test compares against it, so a warning
        /// of a different kind is never held back.
        /// </summary>
        LastLicenseWarning _lastLicenseWarning;

        private DateTime _dtLastWarning;
        private int _lastDaysUntilExpiration;

        public LicenseWarningStatus()
        {
            _lastLicenseWarning = LastLicenseWarning.NoWarning;
            // A start time far in the past makes the hour count large, so the first warning of any
            // kind passes the 23-hour test.
            _dtLastWarning = new DateTime(1970, 1, 1);
            _lastDaysUntilExpiration = 0;
        }

        private int HoursSinceLastWarning()
        {
            var now = DateTime.Now;
            TimeSpan ts = now - _dtLastWarning;
            double totalhours = ts.TotalHours;
            // Counts whole hours only: 22 hours 59 minutes counts as 22. A warning raised at 10:00
            // is therefore held back until 09:00 the next day, when the count reaches 23.
            int nhours = Convert.ToInt32(Math.Truncate(totalhours));

            return nhours;
        }

        private void SetupWarningProperties(LastLicenseWarning reason, int daysUntilExpiration = 0)
        {
            // Called only when a warning is being issued, so the hold-back timer restarts from
            // each warning shown.
            _lastLicenseWarning = reason;
            _dtLastWarning = DateTime.Now;
            _lastDaysUntilExpiration = daysUntilExpiration;
        }

        /// <summary>
        /// ShowWarningNotification() is designed to show warnings consecutively in the same warning window.
        /// The warning window will only close whenever the user closes it or a warning state is cleared.
        /// 
        /// For example, if a machine id mismatch is followed up by a license expire warning, the message for the machine id is 
        /// overwritten by the new warning and the warning window opens again.
        /// </summary>
        public ShowWarningNotifStatus ShowWarningNotification(LicenseProperties lp)
        {
            ShowWarningNotifStatus wn = new ShowWarningNotifStatus();

            // A null license, or a status without a case below, leaves the default result with no
            // warning.
            if (lp != null)
            {
                int nHoursSinceLastWarning = HoursSinceLastWarning();

                switch (lp._licenseStatus)
                {
                    case LicenseStatus.Fail_MachineIdMismatch:
                        {                        
                            // show this warning message for 23 hours. hour 24 repeat.
                            if (_lastLicenseWarning == LastLicenseWarning.MachineIdMismatch &&
                                nHoursSinceLastWarning < 23)
                                return wn;

                            // warning threshold or new warning,
                            SetupWarningProperties(LastLicenseWarning.MachineIdMismatch);

                            wn.SetValues(true,
                                            MACHINE_ID_MISMATCH,
                                            false);

                            break;
                        }
                    // For one product name, compared after lowering its case, no expiry warning is
                    // raised. The hold-back test below amounts to: same kind, under 23 hours and
                    // the same days left. So a change from 10 to 9 days is shown at once, even
                    // within the hold-back time.
                    case LicenseStatus.Success:
                        {
                            // encounter client doesn't need expiration date
                            if (lp._productName.ToLower() == "encounter4")
                                return wn;

                            // the same expiration warning repeats only after 23 hours
                            if (_lastLicenseWarning == LastLicenseWarning.LicenseExpring && nHoursSinceLastWarning < 23
                                && !(_lastLicenseWarning == LastLicenseWarning.LicenseExpring
                                        && lp._daysUntilExpiration != _lastDaysUntilExpiration))
                                return wn;

                            // warning threshold or new warning,

                            string warning = "";

                            // Milestone example: 45 days left gives the 45-day text with
                            // auto-close set. Any other count above 15 passes neither test, so the
                            // result stays empty and the remembered warning is not updated.
                            if (lp._daysUntilExpiration == 60 || lp._daysUntilExpiration == 45 || lp._daysUntilExpiration == 30)
                            {
                                SetupWarningProperties(LastLicenseWarning.LicenseExpring, lp._daysUntilExpiration);
                                warning = string.Format(EXPIRE_DAYS, lp._daysUntilExpiration);

                                wn.SetValues(true,
                                             warning,
                                             true);
                            }
                            // From 15 days down, the text depends on the count: 2 or more uses the
                            // plural form, 1 the singular, 0 says today and a negative count says
                            // the license has expired. These warnings stay open until closed.
                            if (lp._daysUntilExpiration <= 15)
                            {
                                SetupWarningProperties(LastLicenseWarning.LicenseExpring, lp._daysUntilExpiration);

                                if (lp._daysUntilExpiration > 1)
                                    warning = string.Format(EXPIRE_DAYS, lp._daysUntilExpiration);
                                else if (lp._daysUntilExpiration == 1)
                                    warning = string.Format(EXPIRE_ONE_DAY, lp._daysUntilExpiration);
                                else if (lp._daysUntilExpiration == 0)
                                    warning = EXPIRES_TODAY;
                                else
                                    warning = EXPIRED;

                                wn.SetValues(true,
                                             warning,
                                             false);
                            }

                            break;
                        }
                    case LicenseStatus.Fail_LicenseExpired:
                        {                       
                            // This warning goes off daily, only replaced in hour 24
                            if (_lastLicenseWarning == LastLicenseWarning.LicenseExpired &&
                                nHoursSinceLastWarning < 23)
                                return wn;

                            // warning threshold or new warning,
                            SetupWarningProperties(LastLicenseWarning.LicenseExpired);

                            wn.SetValues(true,
                                            EXPIRED,
                                            false);
                            break;
                        }
                    case LicenseStatus.Fail_LicenseNotActive:
                        {
                            // This warning goes off daily, only replaced in hour 24
                            if (_lastLicenseWarning == LastLicenseWarning.LicenseNotActive &&
                                nHoursSinceLastWarning < 23)
                                return wn;

                            // warning threshold or new warning,
                            SetupWarningProperties(LastLicenseWarning.LicenseNotActive);

                            wn.SetValues(true,
                                            LICENSE_NOT_ACTIVE,
                                            false);
                            break;
                        }
                    case LicenseStatus.TimeoutOnMandatoryServerPing:
                        {
                            // Written as the inverse of the other cases' early return, with the
                            // same effect: the warning is shown when the last one was of another
                            // kind or 23 hours have passed.
                            if (_lastLicenseWarning != LastLicenseWarning.TimeoutOnPing || nHoursSinceLastWarning >= 23)
                            {
                                SetupWarningProperties(LastLicenseWarning.TimeoutOnPing);

                                wn.SetValues(true,
                                                NO_PING,
                                                false);
                            }
                            break;
                        }
                    default:
                        break;
                }
            }

            return wn;
        }
    }
}
