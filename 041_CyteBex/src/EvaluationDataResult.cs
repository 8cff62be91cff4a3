/*
 * Pairs the whole evaluation days remaining with the last access time; EvaluationHandler passes -1
 * and 1970-01-01 when no evaluation is usable.
 */
using System;

namespace CyteBex
{
    public class EvaluationDataResult
    {
        public int      _evalDaysRemaining;
        public DateTime _lastAccess;

        #region Public Functions
        public EvaluationDataResult(int evalDaysRemaining, DateTime lastAccess)
        {
            _evalDaysRemaining  = evalDaysRemaining;
            _lastAccess         = lastAccess;
        }
        #endregion Public Functions
  
    } // End class EvaluationDataResult
} // End namespace CyteBex
