using System;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using System.Diagnostics;
using System.Net.Sockets;
using System.Net;
using System.Threading;

using GM_WAMessage;
using RenviVex;
using CapSure2.Core;

namespace GM_WAVitalsService
{
  /// <summary>
  /// Windows service that reads its listening address from the registry and accepts TCP clients on
  /// a background thread.
  /// </summary>
  public class VitalsService : ServiceBase
  {
    // Declare our port and IP address
    const string SubKey_32Bit = "Wow6432Node";

    const string SubKey1 = "LANLEDEX GROUP,LLC";

    const string SubKey2 = "WelchAllynVitalSigns";

    const string ServerIPValue = "ServerIP";

    const string PortValue = "ServerPort";

    const string DEFAULT_IP = "127.0.0.1";

    const int DEFAULT_PORT = 8888;

    private int _port = 0;
    private IPAddress _ipAddress;

    // Handle for the socket server thread
    Thread _serverThread;
    // Listener owned by the socket server thread, stopped by OnStop
    private volatile TcpListener _tcpListener;
    // Determines whether to write to Event Log
    private bool _writeToEventLog;

    private System.ComponentModel.IContainer components = null;
    private EventLog eventLog;

    // returns the local host IP address in the form of an IP address object
    IPAddress GetLocalHost(string ipAddress)
    {
      // Get all adapters on the local machine
      IPAddress[] localIPs;
      // Only addresses that "localhost" resolves to are matched; any other registry value is still
      // used, as parsed, by IPAddress.Parse.
      localIPs = Dns.GetHostAddresses("localhost");
      // Parse throws on an empty or malformed string, which includes the empty default used when
      // the registry keys cannot be opened.
      IPAddress hostAddress = IPAddress.Parse(ipAddress);
      foreach (IPAddress address in localIPs)
      {
        if (address.ToString() == ipAddress)
        {
          hostAddress = address;
          break;
        }
      }
      return hostAddress;

    }

    /// <summary>
    /// Creates the vendor and product keys under HKLM\Software if absent and writes default
    /// ServerIP and ServerPort values; existing values are left alone.
    /// </summary>
    private bool VerifyRegistryValuesExist()
    {
      bool success = false;

      QuickRegistry QReg = new QuickRegistry();
      bool value_check_result = false;

      if (QReg.OpenKey("HKEY_LOCAL_MACHINE", "Software", true))
      {
        if (QReg.DoesKeyExist(SubKey1))
        {
          value_check_result = QReg.OpenKeyFromCurrentKey(SubKey1, true);
        }
        else
        {
          // If the first key cannot be opened or created, the second is not attempted and false is
          // returned.
          value_check_result = QReg.CreateKey(SubKey1, true, true);
        }

        // now the next key
        if (value_check_result)
        {
          if (QReg.DoesKeyExist(SubKey2))
          {
            value_check_result = QReg.OpenKeyFromCurrentKey(SubKey2, true);
          }
          else
          {
            value_check_result = QReg.CreateKey(SubKey2, true, true);
          }
        }

      }

      // now the keys and values are there (or not)...
      if (value_check_result)
      {
        // check the IP value first
        bool ip_check = false;
        bool port_check = false;

        object value = QReg.GetValue(ServerIPValue);
        if (value == null)
        {
          ip_check = QReg.SetValue(ServerIPValue, DEFAULT_IP);
        }
        else
        {
          ip_check = true;
        }

        value = QReg.GetValue(PortValue);
        if (value == null)
        {
          port_check = QReg.SetValue(PortValue, DEFAULT_PORT);
        }
        else
        {
          port_check = true;
        }

        // Success needs both values present or written; the constructor ignores the result.
        if (ip_check)
        {
          if (port_check)
          {
            success = true;
          }
        }

      }

      return success;

    }

    /// <summary>
    /// Tries the native Software path first, then the Wow6432Node path, as a 32-bit process on
    /// 64-bit Windows sees a redirected view.
    /// </summary>
    private void PopulateValsFromRegistry()
    {

      QuickRegistry QReg = new QuickRegistry();
      bool key_check_result = false;

      // 32 bit
      if (QReg.OpenKey("HKEY_LOCAL_MACHINE", "Software", false))
      {
        if (QReg.OpenKeyFromCurrentKey(SubKey1, false))
        {
          if (QReg.OpenKeyFromCurrentKey(SubKey2, false))
          {
            key_check_result = true;
          }
        }
      }

      // 64 bit
      if (!key_check_result)
      {
        // Reopens from the Software root because the failed first attempt may have left the
        // current key part-way down.
        if (QReg.OpenKey("HKEY_LOCAL_MACHINE", "Software", false))
        {
          if (QReg.OpenKeyFromCurrentKey(SubKey_32Bit, false))
          {
            if (QReg.OpenKeyFromCurrentKey(SubKey1, false))
            {
              if (QReg.OpenKeyFromCurrentKey(SubKey2, false))
              {
                key_check_result = true;
              }
            }
          }
        }

      }

      // now key_check_result tells the truth
      string ip_val = "";
      int port_val = 0;
      if (key_check_result)
      {
        ip_val = (string)QReg.GetValue(ServerIPValue);
        // The cast requires a DWORD value; a port stored as a string throws here.
        port_val = (int)QReg.GetValue(PortValue);
      }

      // If neither key path opened, ip_val stays empty and the parse fails, stopping the server
      // thread.
      _ipAddress = GetLocalHost(ip_val);
      _port = port_val;

    }

    public VitalsService()
    {
      InitializeComponent();

      // Create the source, if it does not already exist.
      try
      {
        // SourceExists and CreateEventSource need administrative rights; any failure only turns
        // event log writing off.
        if (!EventLog.SourceExists("WAVitalsSource"))
          EventLog.CreateEventSource("WAVitalsSource", "VitalsConnectivity");

        // assign to our object
        eventLog.Source = "WAVitalsSource";
        eventLog.Log = "VitalsConnectivity";

        _writeToEventLog = true;
      }
      catch
      {
        // sorry folks, no client WIN-LOG message but we don't want the service to crash, so ignore it.
        _writeToEventLog = false;
      }

      // Verify that the registry keys and values exist.
      // If they are not found, create the keys under the local machine "Software" key,
      // a string value named "ServerIP" set to 127.0.0.1 (localhost)
      // and a DWORD value named "ServerPort" set to 8888.
      VerifyRegistryValuesExist();
    }




    // socket server handler thread
    private void SocketServerThreadHandler()
    {
      // Runs on the server thread, so registry or bind failures surface here and not in OnStart.
      Logger.Instance.SetProjectName("VitalsService");
      Logger.Instance.log(LogMsgSource.Service, "SocketServerThreadHandler() - VitalsService starting.");

      // Get the local server port and IP Address from the registry
      PopulateValsFromRegistry();

      // Set up the TCP/IP connection and get it listening for connections
      TcpListener tcpListener = new TcpListener(_ipAddress, _port);
      _tcpListener = tcpListener;
      TcpClient tcpClient = null;
      int count = 0;

      tcpListener.Start();

      count = 0;
      // Accepts clients until OnStop stops the listener; the count only grows, and each client
      // gets the next number as its label.
      for (; ; )
      {
        count += 1;

        // wait until we get a message...  This pauses the server.
        try
        {
          tcpClient = tcpListener.AcceptTcpClient();
        }
        catch (Exception)
        {
          // The listener was stopped by OnStop, so leave the accept loop.
          if (_tcpListener != tcpListener)
            break;
          throw;
        }
        string result = "Client No:" + Convert.ToString(count) + " connected";

        // advise we are connected now
        if (_writeToEventLog)
        {
          eventLog.WriteEntry(result);
        }
        Logger.Instance.log(LogMsgSource.Service, result);

        // since we have a connection, read it and process it
        handleClinetConnection wh = new handleClinetConnection();
        // Each connection is handed off so the loop can return to accepting.
        wh.startClient(tcpClient, Convert.ToString(count));
      }
    }

    // service start up handler
    protected override void OnStart(string[] args)
    {
      if (_writeToEventLog)
      {
        eventLog.WriteEntry("VitalsService Starting.");
      }
      Logger.Instance.log(LogMsgSource.Service, "VitalsService Starting.");

      // Start the socket server
      _serverThread = new Thread(new ThreadStart(this.SocketServerThreadHandler));
      _serverThread.IsBackground = true;
      _serverThread.Start();
    }

    // 'run' method for the debugger
    // this let's you shutdown the service with debug properly
    public void RunAsApp()
    {
      // Passes null arguments, which OnStart does not read.
      OnStart(null);

      // Keeps the process alive when run outside the service host, since the server thread alone
      // is started by OnStart.
      while (1==1)
      {
        Thread.Sleep(5000);
      }
    }


    // service shutdown handlers
    protected override void OnStop()
    {
      if (_writeToEventLog)
      {
        eventLog.WriteEntry("VitalsService Stopping.");
      }
      Logger.Instance.log(LogMsgSource.Service, "VitalsService Stopping.");

      TcpListener listener = _tcpListener;
      _tcpListener = null;
      if (listener != null)
      {
        listener.Stop();
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.eventLog = new System.Diagnostics.EventLog();
      ((System.ComponentModel.ISupportInitialize)(this.eventLog)).BeginInit();
      this.ServiceName = "CaltaVex_WelchAllyn_VitalsService";
      ((System.ComponentModel.ISupportInitialize)(this.eventLog)).EndInit();
    }
  }
}
