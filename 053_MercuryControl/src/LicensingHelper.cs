using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using ZalsaNex;

namespace MercuryControl
{
    /// <summary>
    /// Asks the licence agent (043, endpoint GMPEncounterConnection, through the EC hub) which
    /// applications are licensed. The agent answers with the licensed app ids and a signature of
    /// the ids followed by the request's nonce. ClearSteth counts as licensed (sending, ClearCast
    /// feed, recording) only when such an answer is Success, its signature verifies with the
    /// agent's public key and it lists APP_ID. Both constants are placeholders, as the agent's own
    /// key is: until the real values are set no answer verifies and the app stays receive-only.
    /// </summary>
    internal class LicensingHelper
    {
        private const string AGENT_PUBLIC_KEY = "REPLACE_WITH_LICENSE_AGENT_PUBLIC_KEY_XML";
        private const string APP_ID = "REPLACE_WITH_CLEARSTETH_APP_ID";

        private static readonly LicensingHelper _instance = new LicensingHelper();
        private volatile bool _licensed;
        private volatile bool _answered;
        private string _nonce = "";
        private List<Action> _whenLicensed = new List<Action>();

        public static LicensingHelper Instance
        {
            get { return _instance; }
        }

        public bool IsLicensed()
        {
            return _licensed;
        }

        /// <summary>
        /// Sends the query once a second in the background until the agent has answered; the link
        /// to the hub may not be up yet when this is called.
        /// </summary>
        public void CheckLicense(ObleBex.BaseClientConnection connection)
        {
            _answered = false;
            _nonce = Guid.NewGuid().ToString();
            QueryForLicensedAppsReq req = new QueryForLicensedAppsReq();
            req.Init(ApplicationEndpoint.PCConnect, ApplicationEndpoint.GMPEncounterConnection, _nonce);
            byte[] reqBytes = req.GetXml();
            new Thread(() =>
            {
                while (!_answered)
                {
                    connection.SendToRemote(reqBytes);
                    Thread.Sleep(1000);
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Runs the action now if licensed, else once a verified answer arrives.
        /// </summary>
        public void PerformAction_if_or_when_Licensed(Action action)
        {
            lock (_whenLicensed)
            {
                if (!_licensed)
                {
                    _whenLicensed.Add(action);
                    return;
                }
            }
            action();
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
            List<Action> actions;
            lock (_whenLicensed)
            {
                _licensed = licensed;
                if (!licensed)
                    return;
                actions = new List<Action>(_whenLicensed);
                _whenLicensed.Clear();
            }
            foreach (Action a in actions)
                a();
        }
    }
}
