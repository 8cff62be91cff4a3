/*
 * Holds the details of one license check and turns them into display text. The string properties
 * trim what is stored and read back "Unknown" when it is null or blank. The expiration date shown
 * depends on the license type, and _licenseStatusStr maps the status and days left to a short
 * message. The copy constructor reads the source through these getters, so the copy holds the
 * normalised values and its own list of application names.
 */
using System;
using System.Collections.Generic;

namespace EvmeVik
{
    public class LicenseProperties
    {
        /// <summary>
        /// Days left at or below which a successful license is described as a warning in
        /// _licenseStatusStr.
        /// </summary>
        public const int DAYS_LEFT_NOTIFICATION = 5;

        public const int WARN_DAYS_SINCE_LAST_SERVER_ACCESS = 20;
        public const int ALLOWED_DAYS_SINCE_LAST_SERVER_ACCESS = 30;

        /// <summary>
        /// Starts as a failed, unknown license. The date set here reads back as "Unknown" because
        /// the type is Unknown.
        /// </summary>
        public LicenseProperties()
        {
            _licenseKey = "Unknown";
            _licenseType = LicenseType.Unknown;
            _productName = "Unknown";
            _licenseStatus = LicenseStatus.Fail;
            _refreshInNDays = 0;

            _institutionName = "Unknown";
            _expirationDate = DateTime.Now.ToShortDateString();

            _daysUntilExpiration = 0;
            _appCol = new List<string>();
        }

        public LicenseProperties(LicenseProperties obj)
        {
            this._licenseKey = obj._licenseKey;
            this._licenseType = obj._licenseType;
            this._productName = obj._productName;
            this._licenseStatus = obj._licenseStatus;
            this._refreshInNDays = obj._refreshInNDays;

            this._institutionName = obj._institutionName;
            this._expirationDate = obj._expirationDate;

            this._daysUntilExpiration = obj._daysUntilExpiration;

            // A new list is built so that changing the copy's names does not change the source's.
            this._appCol = new List<string>();
            if (obj._appCol != null && obj._appCol.Count > 0)
            {
                foreach (string el in obj._appCol)
                {
                    _appCol.Add(el);
                }
            }
        }

        private string _privLicenseKey;
        public string _licenseKey
        {
            get
            {
                // A key of only spaces trims to empty and so also reads as "Unknown".
                string lic = _privLicenseKey != null ? _privLicenseKey.Trim() : "Unknown";
                lic = (lic != "") ? lic : "Unknown";
                return lic;
            }
            set { _privLicenseKey = value; }
        }

        public LicenseType _licenseType;

        private string _privProductName;
        public string _productName
        {
            get
            {
                string pn = _privProductName != null ? _privProductName.Trim() : "Unknown";
                pn = (pn != "") ? pn : "Unknown";
                return pn;
            }
            set { _privProductName = value; }
        }

        public string _licenseStatusStr
        {
            get
            {
                string lstr = "";
                switch (_licenseStatus)
                {
                    case LicenseStatus.Fail: lstr = "No license"; break;
                    case LicenseStatus.Success:
                        {
                            // check how many days left until expiration
                            if (_daysUntilExpiration <= DAYS_LEFT_NOTIFICATION)
                            {
                                // Examples: 3 days left gives "Warning - license expires in 3
                                // days", 1 gives "in 1 day" and 0 gives "today". A negative count
                                // replaces the whole text with the expired message.
                                lstr = "Warning - license expires ";
                                if (_daysUntilExpiration >= 2)
                                    lstr += "in " + _daysUntilExpiration.ToString() + " days";
                                else if (_daysUntilExpiration == 1)
                                    lstr += "in " + _daysUntilExpiration.ToString() + " day";
                                else if (_daysUntilExpiration == 0)
                                    lstr += "today";
                                else // license has expired
                                    lstr = "Warning - license is expired";
                            }
                            else
                                lstr = "Active";

                            break;
                        }
                    case LicenseStatus.Fail_InvalidKey: lstr = "Invalid license key"; break;
                    case LicenseStatus.Fail_ProductIdMismatch: lstr = "Product Id mismatch"; break;
                    case LicenseStatus.Fail_MachineIdMismatch: lstr = "Machine Id mismatch"; break;
                    case LicenseStatus.Fail_LicenseExpired: lstr = "License expired"; break;
                    case LicenseStatus.Fail_LicenseNotActive: lstr = "License set inactive"; break;
                    case LicenseStatus.Failed_UnableToConnectToLicServer: lstr = "License locked, re-validate license"; break;
                    // Any status not listed here reads as "No license".
                    default: lstr = "No license"; break;
                }

                return lstr;
            }
        }

        public LicenseStatus _licenseStatus;
        public int _refreshInNDays;

        private string _privInstitutionName;
        public string _institutionName
        {
            get
            {
                string org = _privInstitutionName != null ? _privInstitutionName.Trim() : "Unknown";
                org = (org != "") ? org : "Unknown";

                return org;
            }
            set { _privInstitutionName = value; }
        }

        private string _privExpirationDate;
        /// <summary>
        /// The stored date is shown only for types other than NoExpiration and Unknown; those two
        /// return fixed text whatever date was set.
        /// </summary>
        public string _expirationDate
        {
            get
            {
                string expdate = "";
                if (_licenseType == LicenseType.NoExpiration)
                    expdate = "Never expires";
                else if (_licenseType == LicenseType.Unknown)
                    expdate = "Unknown";
                else
                    expdate = _privExpirationDate;

                return expdate;
            }
            set
            {
                // Null is stored as an empty string, so the getter does not return null for a
                // dated license.
                _privExpirationDate = value != null ? value.Trim() : "";
            }
        }

        public int _daysUntilExpiration;

        private List<string> _privAppCol;
        /// <summary>
        /// With no backing list, the getter hands out a new empty list on each call, not stored in
        /// the field, so callers do not see null.
        /// </summary>
        public List<string> _appCol
        {
            get 
            {
                if (_privAppCol == null)
                    return new List<string>();

                return _privAppCol;
            }
            set { _privAppCol = value; }
        }
    }
}
