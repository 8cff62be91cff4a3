using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using ZalsaNex;

namespace ObleBex
{
    /// <summary>
    /// Asks the licence agent (043, endpoint GMPEncounterConnection, through the EC hub) which
    /// applications are licensed, as the endpoint the connection registered in Connect2EndPoint
    /// (ClearSteth, GM_WAVitalsManager, PCConnect...). The agent answers with the licensed app ids and
    /// a signature of the ids followed by the request's nonce (043 AppConnection.ProcessQueryForLicensedAppsReq).
    /// The program counts as licensed only when such an answer is Success, its signature verifies with
    /// the agent's public key and it lists APP_ID. Both constants are placeholders, as the agent's own
    /// key is (043 AppConnection.PRIVATE_KEY): until the real values are set no answer verifies and
    /// what needs a licence stays blocked.
    /// </summary>
    public class LicensingHelper
    {
        private const string AGENT_PUBLIC_KEY = "REPLACE_WITH_LICENSE_AGENT_PUBLIC_KEY_XML";
        private const string APP_ID = "REPLACE_WITH_APP_ID";

        private static readonly LicensingHelper _instance = new LicensingHelper();
        private volatile bool _licensed;
        private volatile bool _answered;
        private string _nonce = "";
        private Action _onLicensed;
        private Action _onUnLicensed;
        private readonly object _lock = new object();

        public static LicensingHelper Instance
        {
            get { return _instance; }
        }

        public bool IsLicensed()
        {
            return _licensed;
        }

        /// <summary>
        /// Sends the query every 3 seconds in the background until the agent has answered; the link
        /// to the hub may not be up yet when this is called.
        /// </summary>
        public void CheckLicense(BaseClientConnection connection)
        {
            _answered = false;
            string nonce = _nonce = Guid.NewGuid().ToString();
            new Thread(() =>
            {
                while (!_answered)
                {
                    if (connection.IsConnected2EndPoint())
                    {
                        QueryForLicensedAppsReq req = new QueryForLicensedAppsReq();
                        req.Init(connection._appEndpoint, ApplicationEndpoint.GMPEncounterConnection, nonce);
                        connection.SendToRemote(req.GetXml());
                    }
                    Thread.Sleep(3000);
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>Runs the action now if licensed, else once an answer says so.</summary>
        public void PerformAction_if_or_when_Licensed(Action action)
        {
            lock (_lock)
            {
                if (_answered && _licensed) action();
                else _onLicensed = action;
            }
        }

        /// <summary>Runs the action now if an answer said unlicensed, else once one does.</summary>
        public void PerformAction_if_or_when_UnLicensed(Action action)
        {
            lock (_lock)
            {
                if (_answered && !_licensed) action();
                else _onUnLicensed = action;
            }
        }

        public void ProcessQueryForLicensedAppsResp(QueryForLicensedAppsResp resp)
        {
            bool licensed = false;
            if (resp.GetStatusResult() == CapSureRemoteCmdResult.Success && resp.AppIds != null && resp.AppIds.Contains(APP_ID))
            {
                try
                {
                    using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                    {
                        rsa.FromXmlString(AGENT_PUBLIC_KEY);
                        byte[] data = Encoding.UTF8.GetBytes(string.Concat(resp.AppIds) + _nonce);
                        licensed = rsa.VerifyData(data, new SHA1CryptoServiceProvider(), Convert.FromBase64String(resp.signature));
                    }
                }
                catch (Exception)
                {
                    licensed = false;
                }
            }
            Action action;
            lock (_lock)
            {
                _licensed = licensed;
                _answered = true;
                action = licensed ? _onLicensed : _onUnLicensed;
            }
            if (action != null)
                action();
        }
    }
}
