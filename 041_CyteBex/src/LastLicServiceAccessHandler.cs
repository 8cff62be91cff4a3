/*
 * Records when the license service was last reached, as an encrypted "ticks,flag" value under
 * HKEY_CURRENT_USER, and reports the whole days since then. GetDaysSinceLastAccess seeds the value
 * with the current time if it is missing. It reads and parses the value into two shared fields,
 * then checks whether the clock now stands behind the stored time. It never writes the result
 * back, so a detected rollback is stored only when the caller passes it to
 * UpdateLastAccessDTAndInvalidateVal.
 */
using System;

using CapSure2.Core;

namespace CyteBex
{
    public class LastLicServiceAccessHandler
    {
        private DateTime    _lastLicServiceAccessDT;
        private bool        _invalidateDT;

        /// <summary>
        /// The date is compared by equality, and 100 is the day count reported whenever the stored
        /// time is not usable.
        /// </summary>
        private DateTime INVALID_DT                 = new System.DateTime(1970, 1, 1);
        private int INVALID_DAYS_SINCE_LAST_ACCESS  = 100;

        #region Public Functions

        public LastLicServiceAccessHandler()
        {
            _lastLicServiceAccessDT = INVALID_DT;
            _invalidateDT           = false;
        }

        /// <summary>
        /// True only when every key level down to Preferences opens read-only and the value reads
        /// back as a non-null string; false makes GetDaysSinceLastAccess seed a new value.
        /// </summary>
        private bool DoRegistryValsExist(string valueName)
        {
            QuickRegistry reg   = new QuickRegistry();
            bool bValsExist     = false;

            bool bRegistryPathExists = false;

            if(reg.OpenKey("HKEY_CURRENT_USER", @"Software", false))
            {
                if(reg.OpenKeyFromCurrentKey(@"Microsoft", false))
                {
                    if(reg.OpenKeyFromCurrentKey(@"Policies_Procedures", false))
                    {
                        if(reg.OpenKeyFromCurrentKey(@"1.0", false))
                        {
                            if(reg.OpenKeyFromCurrentKey(@"Preferences", false))
                            {
                                bRegistryPathExists = true;
                            }
                        }
                    }
                }
            }
            

            // Read the proper value and make sure it exists.
            string readVal = "";

            if(bRegistryPathExists)
            {
                try
                {
                    readVal         = (string)reg.GetValue(valueName);
                    if(readVal == null)
                    {
                        bValsExist  = false;
                    }
                    else
                    {
                        bValsExist  = true;
                    }
                }
                catch
                {
                    bValsExist      = false;
                }
            }

            return bValsExist;
        }

        /// <summary>
        /// Opens each key level for writing or calls CreateKey with the full path, and stores the
        /// data encrypted with the hashed key only once Preferences is reached; every failure is
        /// swallowed.
        /// </summary>
        private void WriteRegistryValues(string valueName, string theData)
        {
            QuickRegistry reg       = new QuickRegistry();
            bool          bSuccess  = false;

            if(reg.OpenKey("HKEY_CURRENT_USER", @"Software", true))
            {
                bool bMicrosoftOpen = false;

                if(reg.OpenKeyFromCurrentKey(@"Microsoft", true))
                {
                    bMicrosoftOpen = true;
                }
                else
                {
                    bMicrosoftOpen = reg.CreateKey("HKEY_CURRENT_USER", @"Software\Microsoft");
                }
                
                if(bMicrosoftOpen)
                {
                    bool bPolicies_ProceduresOpen = false;
                    if(reg.OpenKeyFromCurrentKey(@"Policies_Procedures", true))
                    {
                        bPolicies_ProceduresOpen = true;
                    }
                    else
                    {
                        bPolicies_ProceduresOpen = reg.CreateKey("HKEY_CURRENT_USER", @"Software\Microsoft\Policies_Procedures");
                    }
                    
                    if(bPolicies_ProceduresOpen)
                    {
                        bool bValeOpen = false;

                        if(reg.OpenKeyFromCurrentKey(@"1.0", true))
                        {
                            bValeOpen = true;
                        }
                        else
                        {
                            bValeOpen = reg.CreateKey("HKEY_CURRENT_USER", @"Software\Microsoft\Policies_Procedures\1.0");
                        }

                        if(bValeOpen)
                        {
                            if(reg.OpenKeyFromCurrentKey(@"Preferences", true))
                            {
                                bSuccess = true;
                            }
                            else
                            {
                                bSuccess = reg.CreateKey("HKEY_CURRENT_USER", @"Software\Microsoft\Policies_Procedures\1.0\Preferences");
                            }
                        }
                    }
                }
            }

            if(bSuccess)
            {
                try
                {
                    string encryptedData = CryptoEngine.Encrypt(theData, true);
                    reg.SetValue(valueName, encryptedData);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Null reaches the parser when the key path, the value or decryption fails, which leaves
        /// the sentinel time and a false flag.
        /// </summary>
        private void ReadValsFromRegistry(string valueName)
        {
            QuickRegistry reg       = new QuickRegistry();
            bool          bSuccess  = false;

            if(reg.OpenKey("HKEY_CURRENT_USER", @"Software", false))
            {
                if(reg.OpenKeyFromCurrentKey(@"Microsoft", false))
                {
                    if(reg.OpenKeyFromCurrentKey(@"Policies_Procedures", false))
                    {
                        if(reg.OpenKeyFromCurrentKey(@"1.0", false))
                        {
                            if(reg.OpenKeyFromCurrentKey(@"Preferences", false))
                            {
                                bSuccess = true;
                            }
                        }
                    }
                }
            }
            

            string decryptedData = null;

            if(bSuccess)
            {
                try
                {
                    string encryptedData    = (string)reg.GetValue(valueName);
                    decryptedData           = CryptoEngine.Decrypt(encryptedData, true);
                }
                catch
                {
                    decryptedData           = null;
                }
            }

            ParseLastLicServiceAccessData(decryptedData);
        }

        /// <summary>
        /// Only ever sets the flag, never clears it. Example: stored 10:00 and now 08:00, which is
        /// before the 08:58 allowance, so the flag is set; now 09:30 passes.
        /// </summary>
        public void CheckLastLicServiceAccessDT()
        {
            if(_lastLicServiceAccessDT != INVALID_DT)
            {
                DateTime currentTime = DateTime.Now;
                DateTime lastAccessWithAllowances = _lastLicServiceAccessDT.Add(new TimeSpan(-1 /*Hours*/, -2 /*Minutes*/, 0 /*Seconds*/));

                if(currentTime < lastAccessWithAllowances)
                {
                    _invalidateDT = true;
                }
            }
        }

        /// <summary>
        /// Replaces the stored value with the current time; passing true keeps later
        /// GetDaysSinceLastAccess calls at 100 until a write with false.
        /// </summary>
        public void UpdateLastAccessDTAndInvalidateVal(string valueName, bool bInvalidateDT = false)
        {
            WriteRegistryValues(valueName, GenerateLastAccessDataStr(DateTime.Now, bInvalidateDT));
        }

        /// <summary>
        /// Accepts exactly two fields, ticks then True or False; anything else or a failed
        /// conversion leaves the sentinel and false.
        /// </summary>
        private void ParseLastLicServiceAccessData(string dVal)
        {
            _lastLicServiceAccessDT = INVALID_DT;
            _invalidateDT = false;

            if(dVal != null && dVal != "")
            {
                try
                {
                    string[] tokens = dVal.Split(',');

                    if(tokens.Length == 2)
                    {
                        _lastLicServiceAccessDT = new DateTime(Convert.ToInt64(tokens[0]));
                        _invalidateDT           = Convert.ToBoolean(tokens[1]);
                    }
                }
                catch
                {
                    _lastLicServiceAccessDT = INVALID_DT;
                    _invalidateDT           = false;
                }
            }

            return;
        }

        /// <summary>
        /// Any throw gives 100, the sentinel and true. Example: stored 10:00 and now 09:30 the same
        /// day is a span of minus 30 minutes whose Days is 0; stored five and a half days ago gives
        /// 5. An unparsable value leaves the sentinel with a false flag, so the count becomes the
        /// days since 1970-01-01.
        /// </summary>
        public LastLicServiceAccessResult GetDaysSinceLastAccess(string dVal)
        {
            int daysSinceLastAccess     = INVALID_DAYS_SINCE_LAST_ACCESS;
            DateTime lastAccess         = INVALID_DT;
            bool invalidateDT           = true;

            try
            {
                if(!DoRegistryValsExist(dVal))
                {
                    // A new value holds the current time, so the first call reports 0 days.
                    WriteRegistryValues(dVal, GenerateNewLastAccessDataStr());
                }

                ReadValsFromRegistry(dVal);
                // Must follow the read, because parsing resets the flag and the check can only set
                // it.
                CheckLastLicServiceAccessDT();

                if(!_invalidateDT)
                {
                    daysSinceLastAccess = DateTime.Now.Subtract(_lastLicServiceAccessDT).Days;
                }

                // Returned even when the flag is set, so the caller sees the stored time it was
                // judged against.
                lastAccess      = _lastLicServiceAccessDT;
                invalidateDT    = _invalidateDT;
            }
            catch
            {
                daysSinceLastAccess = INVALID_DAYS_SINCE_LAST_ACCESS;
                lastAccess          = INVALID_DT;
                invalidateDT        = true;
            }

            LastLicServiceAccessResult result = new LastLicServiceAccessResult(daysSinceLastAccess, lastAccess, invalidateDT);

            return result;
        }

        private string GenerateLastAccessDataStr(DateTime dtLastAccess, bool bInvalidateDT)
        {
            // bool.ToString gives True or False, which Convert.ToBoolean in the parser accepts.
            string dataStr = String.Format("{0},{1}", dtLastAccess.Ticks, bInvalidateDT.ToString());
            return dataStr;
        }

        private string GenerateNewLastAccessDataStr()
        {
            DateTime currentDT                  = DateTime.Now;
            string newLastAccessDataStr = GenerateLastAccessDataStr(currentDT, false);
            
            return newLastAccessDataStr;
        }

        #endregion Public Functions
    } // End class LastLicServiceAccessHandler
} // End namespace CyteBex
