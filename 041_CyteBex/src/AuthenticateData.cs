/*
 * Carries the inputs for one license authentication request (key, machine id, product id and
 * version, URL, license file path) with its LicenseData3 result, an AutoResetEvent and a timeout
 * flag. ClearValues resets every field so one instance can be reused.
 */
using System.Threading;

using CyteBex.LicensingService;

namespace CyteBex
{
	public class AuthenticateData
	{
		public AutoResetEvent _event;
		public bool			_timeoutOccured;
		public string		_licenseKey;
		public string		_machineId;
		public int			_productId;
        public string       _prodVer;
		public string		_url;
		public string		_licFilePath;
        public LicenseData3 _licData;

		#region Constructors
		public AuthenticateData()
		{
            // Created unsignaled before ClearValues runs, because ClearValues calls Reset on it.
            _event = new AutoResetEvent(false);
			ClearValues();
		}
		#endregion Constructors

        #region Public Functions

        public void ClearValues()
        {
            _event.Reset();

            _timeoutOccured = false;
            _licenseKey = "";
            _machineId = "";
            _productId = 0;
            _prodVer = "";
            _url = "";
            _licFilePath = "";
            _licData = null;
        }
        #endregion Public Functions
    } // End class AuthenticateData
} // End namespace CyteBex
