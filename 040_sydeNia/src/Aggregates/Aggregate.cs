/*
 * Hosts a local TCP server, plus an optional WebSocket server, and hands their messages and
 * connect and disconnect events to abstract handlers that each subclass implements. It also keeps
 * the configured list of local applications: it fills in each one's folder and executable from the
 * registry, then starts, stops or checks them through the operating system's process list.
 * Initialize must run before Start, because Start uses the server objects that Initialize creates.
 * The nested Factory picks the concrete subclass from an AggregateType.
 */
using RenviVex;
using TeldaVik.TCP.Servers;
using sydeNia.Utilities;
using System;
using System.Collections.Generic;
using ZalsaNex;
using sydeNia.Configuration;
using System.Linq;
using System.Diagnostics;
using System.Text;
using System.IO;
using CapSure2.Core;

namespace sydeNia.Aggregates
{
    abstract class Aggregate
    {
        /// <summary>
        /// Logging callback stored by Initialize; Log reads it and does nothing while it is null.
        /// </summary>
        protected Action<LogMsgSource, string> _logMethod;
        protected ConfigData_Main _configDataMain;
        protected TCPServer_Vanilla _localServer;

        /// <summary>
        /// Stays null unless Initialize finds a WebSocket address and a positive port in the
        /// configuration, so every use must check for null.
        /// </summary>
        protected TCPServer_WebSocket _localServer_WS;

        protected const ApplicationEndpoint THISENDPOINT = ApplicationEndpoint.AGGREGATE;
        protected const ApplicationEndpoint THISENDPOINT_LOCAL = ApplicationEndpoint.AGGREGATE_LOCAL;
        /// <summary>
        /// Comes from the configuration's Endpoints list; each entry's Path and ExeName are filled
        /// in from the registry by DetectInstalledApplications.
        /// </summary>
        protected List<Configuration.InstalledApplication> _installedApplications;

        /// <summary>
        /// Assembly-qualified name of SetApplicationEndpointReq with the type name swapped for
        /// "{0}", so string.Format can build the name of a sibling type in the same assembly.
        /// </summary>
        protected string CRM_AssemblyQualifiedName;

        protected const string MSG_PING = "{\"type\":\"Ping\"}";
        protected const string MSG_PONG = "{\"type\":\"Pong\"}";
        /// <summary>
        /// Static and so shared by every instance; it stays null until the first Initialize call
        /// encodes MSG_PONG as UTF-8.
        /// </summary>
        protected static byte[] PONG;

        protected abstract void _localServer_ClientConnected(object sender, ILocalClient lClient);
        protected abstract void _localServer_ClientDisconnected(object sender, ILocalClient lClient);
        protected abstract void HandleLocalMessage(byte[] msg, ILocalClient lClient);

        protected abstract void _websocketserver_ClientConnected(object sender, ILocalClient lClient);
        protected abstract void _websocketserver_ClientDisconnected(object sender, ILocalClient lClient);
        protected abstract void HandleWSMessage(byte[] msg, ILocalClient lClient);
        protected abstract void HandleWSMessage_Binary(byte[] msg, ILocalClient lClient);

        /// <summary>
        /// Throws if Initialize has not run, since _localServer is still null then; the WebSocket
        /// server starts only if it was configured.
        /// </summary>
        public virtual void Start()
        {
            _localServer.Start();
            if (_localServer_WS != null)
            {
                _localServer_WS.Start();
            }
        }

        /// <summary>
        /// The local sockets and methods are an important interface for other applications.
        /// The SocketServer for local clients accept connection from Basestations, ComplexRecognitions, Receipts, etc, essientially all other applications on the local machine.
        /// These applications can all use the same protocol/interface. 
        /// 
        /// </summary>
        public virtual void Initialize(Action<LogMsgSource, string> logMethod, ConfigData_Main configDataMain)
        {
            _logMethod = logMethod;
            _configDataMain = configDataMain;

            // Turns the request type's full assembly-qualified name into a format template by
            // putting "{0}" where its short name was.
            string tempstr = typeof(SetApplicationEndpointReq).AssemblyQualifiedName;
            CRM_AssemblyQualifiedName = tempstr.Replace("SetApplicationEndpointReq", "{0}");

            PONG = Encoding.UTF8.GetBytes(MSG_PONG);

            // The TCP server is given HandleLocalMessage when it is built, and the connect and
            // disconnect handlers are attached afterwards.
            _localServer = new TCPServer_Vanilla(_configDataMain.ListeningIP, _configDataMain.ListeningPort, _configDataMain.MaxClients, _configDataMain.ClientBufferSize, HandleLocalMessage, logMethod);
            _localServer.ClientConnected += _localServer_ClientConnected;
            _localServer.ClientDisconnected += _localServer_ClientDisconnected;

            // An empty WSIP or a WSPort of zero or less leaves the WebSocket server off entirely.
            if(!string.IsNullOrEmpty(_configDataMain.WSIP) && _configDataMain.WSPort > 0)
            {
                // Uses the same client limit and buffer size as the TCP server, and takes separate
                // handlers for text and binary frames.
                _localServer_WS = new TCPServer_WebSocket(_configDataMain.WSIP, _configDataMain.WSPort, _configDataMain.MaxClients, _configDataMain.ClientBufferSize, HandleWSMessage, HandleWSMessage_Binary, logMethod);

                if(_configDataMain.UseWSS)
                {
                    _localServer_WS.EnableSSL = _configDataMain.UseWSS;
                    // With UseWSS set, the certificate is loaded from the file "localhost.pfx".
                    _localServer_WS.CertificateFile = new PFXFile("localhost.pfx", "");
                }

                _localServer_WS.ClientConnected += _websocketserver_ClientConnected;
                _localServer_WS.ClientDisconnected += _websocketserver_ClientDisconnected;
            }

            _installedApplications = _configDataMain.Endpoints;
            // Runs last so the registry lookup works on the list just taken from the
            // configuration.
            DetectInstalledApplications();
        }
        

        #region Utilities
        protected void Log(LogMsgSource type, string message)
        {
            if (_logMethod != null)
                _logMethod(type, message);
        }
        #endregion
        #region Application Utilities
        /// <summary>
        /// Checks the enum name without regard to case, so AGGREGATE_LOCAL gives true and AGGREGATE
        /// gives false.
        /// </summary>
        protected bool IsEndpointLocal(ApplicationEndpoint endpoint)
        {
            if (endpoint.ToString().ToLower().EndsWith("_local"))
                return true;
            return false;
        }

        /// <summary>
        /// Finds the first configured application whose endpoint matches the requested one, then
        /// starts it with args as the command line.
        /// </summary>
        protected bool StartEndpoint(ApplicationEndpoint endpoint, string args = "")
        {
            InstalledApplication app = _installedApplications.FirstOrDefault(o =>
            {
                // Matching is case-insensitive and ignores a "_local" suffix on either side. For
                // example, a request for AGGREGATE_LOCAL fails the exact test against "Aggregate",
                // then passes once its own suffix is stripped.
                bool endbool = o.Endpoint.ToLower().Equals(endpoint.ToString().ToLower());

                if (!endbool)
                {
                    string endStr = endpoint.ToString().ToLower();
                    if (endStr.EndsWith("_local"))
                    {
                        // Drops the last six characters, which is the length of "_local".
                        endStr = endStr.Remove(endStr.Length - 6);
                        endbool = o.Endpoint.ToLower().Equals(endStr);
                    }
                    else
                    {
                        endStr += "_local";
                        endbool = o.Endpoint.ToLower().Equals(endStr);
                    }
                }

                // If adjusting the requested name did not match, the configured name gets the same
                // treatment; this covers a configured "X_local" against a requested X.
                if (!endbool)
                {
                    string oStr = o.Endpoint.ToLower();
                    if (oStr.EndsWith("_local"))
                    {
                        oStr = oStr.Remove(oStr.Length - 6);
                        endbool = oStr.Equals(endpoint.ToString().ToLower());
                    }
                    else
                    {
                        oStr += "_local";
                        endbool = oStr.Equals(endpoint.ToString().ToLower());
                    }
                }

                return endbool;
            });
            if (app != null)
            {
                // An application that is already running counts as started, so no second copy is
                // launched.
                if (IsApplicationRunning(app))
                    return true;
                return StartApplication(app, args);
            }
            // Also returns false when no configured application matches the endpoint.
            return false;
        }

        /// <summary>
        /// Uses the same suffix-tolerant matching as StartEndpoint, then kills the matching
        /// application's processes.
        /// </summary>
        protected bool StopEndpoint(ApplicationEndpoint endpoint)
        {
            InstalledApplication app = _installedApplications.FirstOrDefault(o =>
            {
                bool endbool = o.Endpoint.ToLower().Equals(endpoint.ToString().ToLower());

                if (!endbool)
                {
                    string endStr = endpoint.ToString().ToLower();
                    if (endStr.EndsWith("_local"))
                    {
                        endStr = endStr.Remove(endStr.Length - 6);
                        endbool = o.Endpoint.ToLower().Equals(endStr);
                    }
                    else
                    {
                        endStr += "_local";
                        endbool = o.Endpoint.ToLower().Equals(endStr);
                    }
                }

                if (!endbool)
                {
                    string oStr = o.Endpoint.ToLower();
                    if (oStr.EndsWith("_local"))
                    {
                        oStr = oStr.Remove(oStr.Length - 6);
                        endbool = oStr.Equals(endpoint.ToString().ToLower());
                    }
                    else
                    {
                        oStr += "_local";
                        endbool = oStr.Equals(endpoint.ToString().ToLower());
                    }
                }

                return endbool;
            });
            if (app != null)
                return StopApplication(app);
            return false;
        }

        /// <summary>
        /// Returns false both when no configured application matches and when one matches but no
        /// process with its executable name exists.
        /// </summary>
        protected bool IsEndpointRunning(ApplicationEndpoint endpoint)
        {
            InstalledApplication app = _installedApplications.FirstOrDefault(o =>
            {
                bool endbool = o.Endpoint.ToLower().Equals(endpoint.ToString().ToLower());

                if (!endbool)
                {
                    string endStr = endpoint.ToString().ToLower();
                    if (endStr.EndsWith("_local"))
                    {
                        endStr = endStr.Remove(endStr.Length - 6);
                        endbool = o.Endpoint.ToLower().Equals(endStr);
                    }
                    else
                    {
                        endStr += "_local";
                        endbool = o.Endpoint.ToLower().Equals(endStr);
                    }
                }

                if (!endbool)
                {
                    string oStr = o.Endpoint.ToLower();
                    if (oStr.EndsWith("_local"))
                    {
                        oStr = oStr.Remove(oStr.Length - 6);
                        endbool = oStr.Equals(endpoint.ToString().ToLower());
                    }
                    else
                    {
                        oStr += "_local";
                        endbool = oStr.Equals(endpoint.ToString().ToLower());
                    }
                }

                return endbool;
            });
            if (app != null)
                return IsApplicationRunning(app);
            return false;
        }

        /// <summary>
        /// Does nothing when the configuration supplied no endpoint list.
        /// </summary>
        private void DetectInstalledApplications()
        {
            if (_installedApplications != null)
                for (int i = 0; i < _installedApplications.Count; i++)
                {
                    InstalledApplication app = _installedApplications[i];
                    GetAppInfoFromRegistry(ref app);
                }
        }

        /// <summary>
        /// Clears Path and ExeName first, so an application that is not found ends up with empty
        /// strings, and a later StartApplication for it fails.
        /// </summary>
        private void GetAppInfoFromRegistry(ref InstalledApplication app)
        {
            app.Path = "";
            app.ExeName = "";

            QuickRegistry reg = new QuickRegistry();
            // The first attempt opens Software, then the vendor key, then the application's RegKey
            // under the configured base key. If any step fails, the second attempt tries the same
            // path under Wow6432Node, where 32-bit registry views are kept.
            bool foundyet = false;
            // This checks for x64 reg values.
            if (reg.OpenKey(_configDataMain.BaseRegistryKey, "Software", false) &&
                reg.OpenKeyFromCurrentKey("LANLEDEX GROUP,LLC", false) &&
                reg.OpenKeyFromCurrentKey(app.RegKey, false))
            {
                foundyet = true;
            }
            if(!foundyet)
            {
                // This checks for x32 reg values.
                if (reg.OpenKey(_configDataMain.BaseRegistryKey, "Software", false) &&
                    reg.OpenKeyFromCurrentKey("Wow6432Node", false) &&
                    reg.OpenKeyFromCurrentKey("LANLEDEX GROUP,LLC", false) &&
                    reg.OpenKeyFromCurrentKey(app.RegKey, false))
                {
                    foundyet = true;
                }
            }
            
            bool infofound = false;
            if(foundyet)
            {
                try
                {
                    // Casts to string, so a value of another type throws and leaves infofound
                    // false. Path may already be set by then if only the ExeName read fails.
                    app.Path = (string)reg.GetValue("Path");
                    app.ExeName = (string)reg.GetValue("ExeName");
                    infofound = true;
                }
                catch(Exception ex)
                {

                }
            }

            // Logs at debug level whether both values were read, for every application, found or
            // not.
            Log(LogMsgSource.Debug, "Aggregate.GetAppInfoFromRegistry() - " + app.Endpoint + ". Info found: " + infofound.ToString() + ". Reg:" + _configDataMain.BaseRegistryKey);
        }

        /// <summary>
        /// Returns true once the process is launched, without waiting for it to start up.
        /// </summary>
        private bool StartApplication(InstalledApplication app, string args = "")
        {
            try
            {
                string tempExeName = app.ExeName;
                // Adds the extension when it is missing. For example, ExeName "Receipts" becomes
                // "Receipts.exe" and is joined to Path. An empty ExeName is left as it is, so the
                // joined path names only the folder and fails the file check.
                if (tempExeName.Length > 0 && tempExeName.EndsWith(".exe") == false)
                    tempExeName += ".exe";
                string fullPath = Path.Combine(app.Path, tempExeName);
                if (File.Exists(fullPath))
                {
                    ProcessStartInfo info = new ProcessStartInfo
                    {
                        FileName = fullPath,
                        WorkingDirectory = app.Path,
                        Arguments = args
                    };
                    // The working directory is the application's own folder, so the started
                    // program resolves relative paths from there.
                    Process.Start(info);
                    return true;
                }
                else
                    Log(LogMsgSource.Error, "Aggregate.StartApplication() - File does not exist: " + fullPath);
            }
            catch (Exception ex)
            {
                Log(LogMsgSource.Error, "Aggregate.StartApplication() threw exception: " + ex.Message);
            }
            return false;
        }
        /// <summary>
        /// Kills every process whose name matches the executable, and returns true even when none
        /// was running.
        /// </summary>
        private bool StopApplication(InstalledApplication app)
        {
            try
            {
                string tempExeName = app.ExeName;
                // GetProcessesByName expects a name without an extension, so a trailing ".exe" is
                // removed; for example, "Receipts.exe" becomes "Receipts".
                if (tempExeName.Length > 0 && tempExeName.EndsWith(".exe"))
                    tempExeName = tempExeName.Substring(0, tempExeName.Length - 4);
                Process[] processes = Process.GetProcessesByName(tempExeName);
                if (processes != null)
                    if (processes.Length > 0)
                        foreach (Process p in processes)
                        {
                            p.Kill();
                            // Waits at most one second for each killed process before moving on to
                            // the next.
                            p.WaitForExit(1000);
                        }
                return true;
            }
            catch (Exception ex)
            {
                Log(LogMsgSource.Error, "Aggregate.StopApplication() threw exception: " + ex.Message);
            }
            return false;
        }
        /// <summary>
        /// Looks up processes by executable name with the ".exe" suffix removed; any exception is
        /// logged and counted as not running.
        /// </summary>
        private bool IsApplicationRunning(InstalledApplication app)
        {
            try
            {
                string tempExeName = app.ExeName;
                if (tempExeName.Length > 0 && tempExeName.EndsWith(".exe"))
                    tempExeName = tempExeName.Substring(0, tempExeName.Length - 4);
                Process[] processes = Process.GetProcessesByName(tempExeName);
                if (processes != null)
                    return processes.Length > 0;
            }
            catch (Exception ex)
            {
                Log(LogMsgSource.Error, "Aggregate.IsApplicationRunning() threw exception: " + ex.Message);
            }
            return false;
        }
        #endregion

        public static class Factory
        {
            /// <summary>
            /// AggregateType.Cloud, CVL and CapSure3 each map to their own subclass, and any other
            /// value falls through to NormalAggregate. The new instance is returned uninitialized,
            /// so the caller must still call Initialize and then Start.
            /// </summary>
            public static Aggregate Create(AggregateType type)
            {
                Aggregate nAgg = null;
                switch (type)
                {
                    case AggregateType.Cloud: nAgg = new CloudAggregate(); break;
                    case AggregateType.CVL: nAgg = new CVLAggregate(); break;
                    case AggregateType.CapSure3: nAgg = new CapSure3Aggregate(); break;
                    default: nAgg = new NormalAggregate(); break;
                }
                return nAgg;
            }
        }
    }
}
