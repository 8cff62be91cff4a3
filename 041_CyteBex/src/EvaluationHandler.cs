/*
 * Keeps a ten-day evaluation period in an encrypted registry value under HKEY_CURRENT_USER and
 * reports how many days remain. EvalDaysRemaining drives the path. It seeds the value if none
 * exists. ReadValsFromRegistry then decrypts and parses it into the four shared fields,
 * CheckEvalDates looks for a clock set back behind the stored last access, and the data is written
 * back with the current time as last access. 1970-01-01 marks a missing or unparsable date, and a
 * stored true invalidate flag makes later calls report -1.
 */
using System;

using CapSure2.Core;

namespace CyteBex
{
    public class EvaluationHandler
    {
        /// <summary>
        /// Activation and expiration get the time 23:59:59 of their stored day, so a period counts
        /// through its whole last day.
        /// </summary>
        private DateTime    _initialActivationDT;
        private DateTime    _lastAccessDT;
        private DateTime    _expirationDT;
        /// <summary>
        /// Written back to the registry with the dates; once true, CheckEvalDates skips its check
        /// and EvalDaysRemaining reports -1.
        /// </summary>
        private bool        _invalidateEvaluation;
        
        /// <summary>
        /// Compared by equality; a new value also stores its ticks as last access, which keeps the
        /// first clock check from firing.
        /// </summary>
        private DateTime INVALID_DT                 = new System.DateTime(1970, 1, 1);

        #region Public Functions

        public EvaluationHandler()
        {
            _initialActivationDT    = INVALID_DT;
            _lastAccessDT           = INVALID_DT;
            _expirationDT           = INVALID_DT;
            _invalidateEvaluation   = false;
        }

        /// <summary>
        /// True only when every key level down to Preferences opens read-only and the value reads
        /// back as a non-null string. A non-string value makes the cast throw, which also gives
        /// false.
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
        /// Opens each key level for writing, or calls CreateKey with the full path where a level
        /// will not open. The data is encrypted with the hashed key and stored only once
        /// Preferences is reached. Failures are swallowed, so they show up only when a later read
        /// finds no usable value.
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
        /// Null reaches the parser when the key path, the value or decryption fails. The order
        /// matters: parsing fills the fields, the clock check may then pull the expiration back and
        /// set the flag, and only after that is the data rewritten, so that change is stored.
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

            ParseEvalData(decryptedData);
            CheckEvalDates();
            UpdateLastAccessDTAndInvalidateVal(valueName);
        }

        /// <summary>
        /// Example: stored last access 10:00 on day 5, expiration 23:59:59 on day 15, clock now
        /// 08:00 on day 5. 08:00 is before the 08:58 allowance, so the clock counts as set back.
        /// Day 15 is after 09:59 on day 4, so the expiration becomes 09:59 on day 4 and the flag is
        /// set.
        /// </summary>
        private void CheckEvalDates()
        {
            if(_initialActivationDT != INVALID_DT && _expirationDT != INVALID_DT && !_invalidateEvaluation)
            {
                DateTime currentTime = DateTime.Now;
                DateTime lastAccessWithAllowances = _lastAccessDT.Add(new TimeSpan(-1 /*Hours*/, -2 /*Minutes*/, 0 /*Seconds*/));

                if(currentTime < lastAccessWithAllowances)
                {
                    DateTime expirationWithAllowances = _lastAccessDT.Add(new TimeSpan(-24 /*Hours*/, -1 /*Minutes*/, 0 /*Seconds*/));

                    if(_expirationDT > expirationWithAllowances)
                    {
                        // Clock was set back.  Punish the user by invalidating the 
                        // evaluation, and forcing the date back one day.
                        _expirationDT               = expirationWithAllowances;
                        _invalidateEvaluation       = true;
                    }
                }
            }
        }

        /// <summary>
        /// Writes nothing while either date is the sentinel. Otherwise it stores the 8-field form
        /// with the current time, which also converts 7- or 9-field data to that form.
        /// </summary>
        private void UpdateLastAccessDTAndInvalidateVal(string valueName)
        {
            if(_initialActivationDT != INVALID_DT && _expirationDT != INVALID_DT)
            {
                WriteRegistryValues(valueName, GenerateEvalDataStr(_initialActivationDT, DateTime.Now, _expirationDT, _invalidateEvaluation));
            }
        }

        /// <summary>
        /// Resets the fields first, so any field count other than 7, 8 or 9 leaves the sentinels.
        /// Dates are month, day, year. Nine fields hold three dates, with last access at midnight.
        /// Seven hold activation, last access ticks and expiration, and eight add the flag.
        /// Example: "3,5,Y,T,3,15,Y,False" gives activation on day 5 and expiration on day 15 of
        /// month 3.
        /// </summary>
        private void ParseEvalData(string dVal)
        {
            _initialActivationDT    = INVALID_DT;
            _lastAccessDT           = INVALID_DT;
            _expirationDT           = INVALID_DT;
            _invalidateEvaluation   = false;

            if(dVal != null && dVal != "")
            {
                try
                {
                    string[] tokens = dVal.Split(',');

                    if(tokens.Length == 9)
                    {
                        _initialActivationDT    = new DateTime(Convert.ToInt32(tokens[2]), Convert.ToInt32(tokens[0]), Convert.ToInt32(tokens[1]), 23, 59, 59);
                        _lastAccessDT           = new DateTime(Convert.ToInt32(tokens[5]), Convert.ToInt32(tokens[3]), Convert.ToInt32(tokens[4]), 0, 0, 0);
                        _expirationDT           = new DateTime(Convert.ToInt32(tokens[8]), Convert.ToInt32(tokens[6]), Convert.ToInt32(tokens[7]), 23, 59, 59);
                    }
                    else if(tokens.Length == 7)
                    {
                        _initialActivationDT    = new DateTime(Convert.ToInt32(tokens[2]), Convert.ToInt32(tokens[0]), Convert.ToInt32(tokens[1]), 23, 59, 59);
                        _lastAccessDT           = new DateTime(Convert.ToInt64(tokens[3]));
                        _expirationDT           = new DateTime(Convert.ToInt32(tokens[6]), Convert.ToInt32(tokens[4]), Convert.ToInt32(tokens[5]), 23, 59, 59);
                    }
                    else if(tokens.Length == 8)
                    {
                        _initialActivationDT    = new DateTime(Convert.ToInt32(tokens[2]), Convert.ToInt32(tokens[0]), Convert.ToInt32(tokens[1]), 23, 59, 59);
                        _lastAccessDT           = new DateTime(Convert.ToInt64(tokens[3]));
                        _expirationDT           = new DateTime(Convert.ToInt32(tokens[6]), Convert.ToInt32(tokens[4]), Convert.ToInt32(tokens[5]), 23, 59, 59);
                        _invalidateEvaluation   = Convert.ToBoolean(tokens[7]);
                    }
                }
                catch
                {
                    // A bad number, an impossible date or a flag other than True or False restores
                    // every sentinel, so a partly parsed value is never used.
                    _initialActivationDT    = INVALID_DT;
                    _lastAccessDT           = INVALID_DT;
                    _expirationDT           = INVALID_DT;
                    _invalidateEvaluation   = false;
                }
            }

            return;
        }

        /// <summary>
        /// Returns whole days left, truncated, or -1 with the sentinel when the period is
        /// invalidated, past expiration, unreadable, or any step throws. Example: expiration
        /// 23:59:59 on day 15 and now 10:00 on day 5 differ by 10 days 13:59:59, giving 10. The
        /// last access returned is the one read before this call rewrote it.
        /// </summary>
        public EvaluationDataResult EvalDaysRemaining(string dVal)
        {
            int evalDaysRemaining   = -1;
            DateTime lastAccess     = INVALID_DT;

            try
            {
                // An existing value is never re-seeded, even if it fails to parse.
                if(!DoRegistryValsExist(dVal))
                {
                    WriteRegistryValues(dVal, GenerateNewEvalDataStr());
                }

                ReadValsFromRegistry(dVal);

                if(_expirationDT != INVALID_DT && !_invalidateEvaluation)
                {
                    DateTime dtCurrent = DateTime.Now;

                    if(dtCurrent <= _expirationDT)
                    {
                        evalDaysRemaining   = _expirationDT.Subtract(dtCurrent).Days;
                        lastAccess          = _lastAccessDT;
                    }
                }
            }
            catch
            {
                evalDaysRemaining   = -1;
                lastAccess          = INVALID_DT;
            }

            EvaluationDataResult result = new EvaluationDataResult(evalDaysRemaining, lastAccess);

            return result;
        }

        /// <summary>
        /// Produces the 8-field form ParseEvalData reads back; only the date parts of activation
        /// and expiration are kept.
        /// </summary>
        private string GenerateEvalDataStr(DateTime dtActivation, DateTime dtLastAccess, DateTime dtActivationPlus10Days, bool bInvalidateEvaluation)
        {
            string dataStr = String.Format("{0},{1},{2},{3},{4},{5},{6},{7}", dtActivation.Month, dtActivation.Day, dtActivation.Year,
                                                                              dtLastAccess.Ticks,
                                                                              dtActivationPlus10Days.Month, dtActivationPlus10Days.Day, dtActivationPlus10Days.Year,
                                                                              bInvalidateEvaluation.ToString());
            return dataStr;
        }

        /// <summary>
        /// Seeds a period ending ten days from now, with the sentinel as last access.
        /// </summary>
        private string GenerateNewEvalDataStr()
        {
            DateTime currentDT                  = DateTime.Now;
            DateTime dtLastAccess               = INVALID_DT;
            DateTime dtActivationPlus10Days     = currentDT.AddDays(10);
            string newEvalDataStr = GenerateEvalDataStr(currentDT, dtLastAccess, dtActivationPlus10Days, false);
            
            return newEvalDataStr;
        }
        #endregion Public Functions
    } // End class EvaluationHandler
} // End namespace CyteBex
