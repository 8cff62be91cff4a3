using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using ZalsaNex;

namespace GM_WAVitalsManager
{
    /// <summary>
    /// Asks the licence agent (043, endpoint GMPEncounterConnection, through the EC hub) which
    /// applications are licensed. The agent answers with the licensed app ids and a signature of
    /// the ids followed by the request's nonce (043 AppConnection.ProcessQueryForLicensedAppsReq).
    /// This program counts as licensed only when such an answer is Success, its signature verifies
    /// with the agent's public key and it lists APP_ID. Both constants are placeholders, as the
    /// agent's own key is (043 AppConnection.PRIVATE_KEY): until the real values are set no answer
    /// verifies, and vitals subscriptions and queries stay unanswered.
    /// </summary>
    internal class LicensingHelper
    {
        private const string AGENT_PUBLIC_KEY = "REPLACE_WITH_LICENSE_AGENT_PUBLIC_KEY_XML";
        private const string APP_ID = "REPLACE_WITH_GM_WAVITALSMANAGER_APP_ID";

        private static readonly LicensingHelper _instance = new LicensingHelper();
        private volatile bool _licensed;
        private volatile bool _answered;
        private string _nonce = "";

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
        public void CheckLicense(EC_Connection connection)
        {
            _answered = false;
            _nonce = Guid.NewGuid().ToString();
            QueryForLicensedAppsReq req = new QueryForLicensedAppsReq();
            req.Init(ApplicationEndpoint.GM_WAVitalsManager, ApplicationEndpoint.GMPEncounterConnection, _nonce);
            byte[] reqBytes = req.GetXml();
            new Thread(() =>
            {
                while (!_answered)
                {
                    connection.SendToRemote(reqBytes);
                    Thread.Sleep(3000);
                }
            }) { IsBackground = true }.Start();
        }

        public void ProcessQueryForLicensedAppsResp(QueryForLicensedAppsResp resp)
        {
            _answered = true;
            bool licensed = false;
            if (resp.GetStatusResult() == CapSureRemoteCmdResult.Success && resp.AppIds.Contains(APP_ID))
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
            _licensed = licensed;
        }
    }
}
