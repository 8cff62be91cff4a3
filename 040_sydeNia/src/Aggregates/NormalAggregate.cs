using System;
using System.Collections.Generic;
using System.Linq;

using sydeNia.Managers;
using TeldaVik.TCP.Servers;
using sydeNia.Network.Tokens;
using RenviVex;
using ZalsaNex;
using System.Dynamic;
using System.Text;
using sydeNia.Network;

namespace sydeNia.Aggregates
{
    // This is a concrete implementation of an Aggregator
    // Route messages to and from
    //  - Local clients (sockets)
    //
    // Construct methods of handling any message not destined for self
    class NormalAggregate : Aggregate
    {
        // clients
        LocalClientManager<Guid> _localClientManager = null;

        // Contructor
        public NormalAggregate() : base()
        {
        }



        public override void Initialize(Action<LogMsgSource, String> logMethod, sydeNia.Configuration.ConfigData_Main configDataMain)
        {
            // The base setup runs first; the client manager is created afterwards with the same
            // log method.
            base.Initialize(logMethod, configDataMain);

            // create client managers
            _localClientManager = new LocalClientManager<Guid>(-1, -1, logMethod);
        }



        // Local server connection event handlers
        protected override void _localServer_ClientConnected(object sender, ILocalClient lClient)
        {
            // Since socket number will be used for identification
            // It is imperative that we do "Disconnect-on-Reconnect"
            lock (lClient)
            {
                // Each connection gets a fresh token whose ID keys the client in the manager, so a
                // reconnecting socket is tracked as a new client.
                ClientToken ctoken = new ClientToken();
                lClient.Token = ctoken;
                _localClientManager.AddClient(ctoken.ID, lClient);
            }
        }

        protected override void _localServer_ClientDisconnected(object sender, ILocalClient lClient)
        {
            // Since socket will be used for identification
            // It is imperative that we do "Disconnect-on-Reconnect"
            lock (lClient)
            {
                // Only clients still in the manager are removed and disposed, so a repeated
                // disconnect event does nothing.
                if (_localClientManager.Contains((lClient.Token as ClientToken).ID))
                {
                    _localClientManager.RemoveClient((lClient.Token as ClientToken).ID);
                    lClient.Dispose();
                }
            }
        }

        // New byte array handlers
        protected override void HandleWSMessage_Binary(byte[] msg, ILocalClient lClient)
        {
            // Binary websocket messages carry framed messages and are routed as local ones.
            HandleLocalMessage(msg, lClient);
        }

        protected override void HandleLocalMessage(byte[] msg, ILocalClient lClient)
        {
            //
            // Mock of Message processing
            // This function shows that processing can be done or the message can be passed through
            // Messages locally are simple; it improves performance to pass through
            // Messages to mor.  Only pass to servers and then only if needed and converted to tle or openvg
            // any other message will be pass-through (core will forward other inproc aggregators
            //


            // Check if Message is for you
            MessageHeaderData HeaderData = MessageHeaderData.Factory.Create(msg);
            // A message whose header cannot be built is dropped without logging.
            if (HeaderData != null)
            {

                //Local to this process should handle any self to self messages quickly

                //Attempt to decode the Message object
                bool msgForSelf = false;

                // The first message from a client fixes its check pattern; later messages do not
                // change it once it is non-zero.
                if (lClient.MessageCheckPattern == 0) 
                {
                    lClient.MessageCheckPattern = HeaderData.MessageCheckPattern;
                }

                // check to see if DestinationEndpoint is ALL (5) or SELF (4)
          
                try
                {
                    Log(LogMsgSource.NormalAggregate, String.Format("NormalAggregate.HandleLocalMessage() - Received message:{0}, Source:{1}, Dest:{2}", HeaderData.CommandId.ToString(), HeaderData.SourceEndpoint.ToString(), HeaderData.DestinationEndpoint.ToString()));

                    // Non-XML messages are never marked for self, so they are only forwarded.
                    if (HeaderData.IsXml)
                    { 
                        //Check only if it is an application register message and save info in local client object
                        if (HeaderData.CommandId == CapSureRemoteCmd.SetApplicationEndpointeReqCmd)
                        {
                            // Registration requests are consumed here and never forwarded,
                            // whatever their destination.
                            msgForSelf = true;
                            // We also want to persist the SetEndpoint
                            SetApplicationEndpointReq setEp = new SetApplicationEndpointReq();
                            // The same endpoint registered twice is stored once; a client may hold
                            // several distinct endpoints.
                            setEp.InitfromXml(msg, HeaderData);
                            //check for existing message
                            if (!(lClient.Token as ClientToken).AppEndpoint.Contains(setEp._appEndpoint))
                            {
                                    (lClient.Token as ClientToken).AppEndpoint.Add(setEp._appEndpoint);
                                // Logs the collection object itself, not its individual endpoints.
                                Log(LogMsgSource.NormalAggregate, "NormalAggregate.HandleLocalMessage() - Set local client endpoint: " + (lClient.Token as ClientToken).AppEndpoint.ToString());
                            }
                        }
                        else if (HeaderData.CommandId == CapSureRemoteCmd.StartStopEndpointReqCmd && (HeaderData.DestinationEndpoint == THISENDPOINT || HeaderData.DestinationEndpoint == THISENDPOINT_LOCAL))
                        {
                            // A start/stop request to the hub itself: the program configured for the endpoint is
                            // started or stopped and the sender gets the outcome.
                            msgForSelf = true;
                            StartStopEndpointReq req = new StartStopEndpointReq();
                            req.InitfromXml(msg, HeaderData);
                            bool wasRunning = IsEndpointRunning(req._appEndpoint);
                            bool start = req._action == EndpointStartStopAction.Start;
                            bool done = start ? StartEndpoint(req._appEndpoint, req._args) : req._action == EndpointStartStopAction.Stop && StopEndpoint(req._appEndpoint);
                            EndpointStartStopStatus status = !done ? EndpointStartStopStatus.Error
                                : start ? (wasRunning ? EndpointStartStopStatus.AlreadyRunning : EndpointStartStopStatus.Started)
                                : (wasRunning ? EndpointStartStopStatus.Stopped : EndpointStartStopStatus.NotRunning);
                            StartStopEndpointResp resp = new StartStopEndpointResp();
                            resp.Init(HeaderData.DestinationEndpoint, HeaderData.SourceEndpoint, done ? CapSureRemoteCmdResult.Success : CapSureRemoteCmdResult.Fail, req._appEndpoint, req._action, status);
                            lClient.SendMessage(resp.GetXml());
                        }
                        else if ( HeaderData.DestinationEndpoint == ApplicationEndpoint.ALL ||  HeaderData.DestinationEndpoint == ApplicationEndpoint.SELF)
                        {
                            msgForSelf = true;
                            Log(LogMsgSource.NormalAggregate, "NormalAggregate.HandleLocalMessage() - Unhandled message: " + HeaderData.CommandId.ToString());
                        }
                    }
                }
                catch (Exception oEx)
                {
                    Log(LogMsgSource.NormalAggregate, "NormalAggregate.HandleLocalMessage() threw exception: " + oEx.Message + ";" + oEx.StackTrace);
                }
                // If it is also for another application, pass it through.
                if ((!msgForSelf && HeaderData.DestinationEndpoint != ApplicationEndpoint.ALL && HeaderData.DestinationEndpoint != ApplicationEndpoint.SELF)
                        && (IsEndpointLocal(HeaderData.DestinationEndpoint) || IsEndpointRegistered(HeaderData.DestinationEndpoint)))
                {
                    SendMessageToAppEndpoint(HeaderData.DestinationEndpoint, msg);
                }
            }
        }


        // Webskcet connection event handlers
        protected override void _websocketserver_ClientConnected(object sender, ILocalClient wsClient)
        {
            // Websocket clients are tracked as local ones, behind the JSON bridge that converts
            // what is routed to them; both share one token.
            ILocalClient crmClient = new LocalClient_WS_SSL_CRM(wsClient, CRM_AssemblyQualifiedName, _logMethod);
            _localServer_ClientConnected(sender, crmClient);
            wsClient.Token = crmClient.Token;
        }


        protected override void _websocketserver_ClientDisconnected(object sender, ILocalClient wsClient)
        {
            _localServer_ClientDisconnected(sender, wsClient);
        }


        /// <summary>
        /// Websocket text messages: a ping is answered with the hub's pong; others are ignored.
        /// </summary>
        protected override void HandleWSMessage(byte[] msg, ILocalClient wsClient)
        {
            if (Encoding.UTF8.GetString(msg).Replace(" ", "") == MSG_PING)
                wsClient.SendMessage(PONG);
        }



        // Helper methods

        /// <summary>
        /// True when a client of this hub registered the endpoint as X or X_local, the two names
        /// SendMessageToAppEndpoint delivers to.
        /// </summary>
        private bool IsEndpointRegistered(ApplicationEndpoint appEndpoint)
        {
            string name = appEndpoint.ToString().ToLower();
            return _localClientManager.Any(o => (o.Token as ClientToken).AppEndpoint.Any(ep =>
                ep.ToString().ToLower() == name || ep.ToString().ToLower() == name + "_local" || ep.ToString().ToLower() + "_local" == name));
        }

        private void SendMessageToAppEndpoint(ApplicationEndpoint appEndpoint, byte[] msg, bool logThis = true)
        {
            // remove/"_local" - set both for consideration
            ApplicationEndpoint localEp = appEndpoint;
            ApplicationEndpoint remoteEp = appEndpoint;
            string appEpStr = appEndpoint.ToString().ToLower();
            // Derives the counterpart endpoint name; for X_local the other variant is X, otherwise
            // X_local. If no such enum member exists, both variables keep the original endpoint.
            if (appEpStr.EndsWith("_local"))
            {
                try
                { //remove _local from string and parse
                    // Strips the six characters of "_local" before parsing the base name back to
                    // the enum.
                    appEpStr = appEpStr.Remove(appEpStr.Length - 6);
                    // The parse ignores case because the string was lowercased above.
                    remoteEp = (ApplicationEndpoint)Enum.Parse(typeof(ApplicationEndpoint), appEpStr, true);
                }
                catch
                {
                    Log(LogMsgSource.Warning, "NormalAggregate.SendMessageToAppEndpoint() - failed to parse enum w/out _local:" + appEndpoint.ToString());
                }
            }
            else
            {
                try
                { //add _local to string and parse
                    appEpStr = appEpStr + "_local";
                    localEp = (ApplicationEndpoint)Enum.Parse(typeof(ApplicationEndpoint), appEpStr, true);
                }
                catch
                {
                    Log(LogMsgSource.Warning, "NormalAggregate.SendMessageToAppEndpoint() - failed to parse enum w/ _local:" + appEndpoint.ToString());
                }
            }
            // A client receives the message if it registered either variant, so a sender targeting
            // X reaches clients registered as X or X_local, and one targeting X_local reaches the
            // same set.
            _localClientManager.SendMessageTo(o =>
                    (((o.Token as ClientToken).AppEndpoint.Contains(localEp)) || ((o.Token as ClientToken).AppEndpoint.Contains(remoteEp))), msg, logThis);
        }
  
        
    }
}
