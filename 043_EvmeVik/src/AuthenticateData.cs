/*
 * Bundles the inputs and results of one authentication exchange with a wait handle and a timeout
 * flag, so callers can reset the same instance with ClearValues and reuse it.
 */
using EvmeVik.LicensingService;
using System.Threading;

namespace EvmeVik
{
    public class AuthenticateData
    {
        public System.Threading.AutoResetEvent _event;
        public bool _timeoutOccured;
        public string _licenseKey;
        public string _machineId;
        public string _url;
        public string _licFilePath;
        public LicenseData4 _licData;

        public AuthenticateData()
        {
            _event = new AutoResetEvent(false);
            ClearValues();
        }

        public void ClearValues()
        {
            // Unsignals the event, so a later wait blocks until a new Set.
            _event.Reset();
            _timeoutOccured = false;
            _licenseKey = "";
            _machineId = "";
            _url = "";
            _licFilePath = "";
            _licData = null;
        }

    }
}
