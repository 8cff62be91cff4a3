using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Xunit;
using ZalsaNex;
using ZalsaNex.Utilities;
using Manager = CameraControlManager.CameraControlManager;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CameraControl.Tests
{
    // 003 keeps config.dat under "C:\ProgramData\" (a folder of that name in the working folder under Mono);
    // requests reach it through EC_MessageHandler, as the hub link delivers them.
    public class CameraControlManagerTests : IClassFixture<EndLogger>
    {
        [Fact]
        public void SetModeReqSwitchesToPolycomSavesConfigAndLogsInOverTelnet() => InTempFolder(() =>
        {
            using (var cam = new TelnetCamera())
            {
                var mgr = new Manager();
                Handle(mgr, SetMode(CameraControlMode.Polycom, CameraControlProtocol.Telnet, cam.Port));
                Assert.Equal("admin", cam.Take());
                Assert.Equal("secret", cam.Take());
                var cd = new CameraControlManager.ConfigManager("CameraControlManager").ReadConfigFile();
                Assert.Equal((CameraControlMode.Polycom, "127.0.0.1", cam.Port, "admin"), (cd.Mode, cd.IP, cd.Port, cd.Username));
            }
        });

        [Fact]
        public void PelcoReqMovesCiscoCodecOverTelnet() => InTempFolder(() =>
        {
            using (var cam = new TelnetCamera())
            {
                var mgr = new Manager();
                Handle(mgr, SetMode(CameraControlMode.Cisco, CameraControlProtocol.Telnet, cam.Port));
                cam.Take(); cam.Take();
                Thread.Sleep(300);
                Handle(mgr, Pelco(PelcoCommandEnm.MoveLeft, ""));
                Handle(mgr, Pelco(PelcoCommandEnm.ToggleScreenShare, ""));
                Assert.Equal("xCommand Camera Ramp CameraId:1 Pan:Left", cam.Take());
                Assert.Equal("xCommand Key Click Key:Presentation", cam.Take());
            }
        });

        [Fact]
        public void PelcoModeRoutesReqToPelcoServiceAndSavesComPort() => InTempFolder(() =>
        {
            var service = new TcpListener(IPAddress.Loopback, 0);
            service.Start();
            using (var key = Registry.LocalMachine.CreateSubKey(@"Software\LANLEDEX GROUP,LLC\Pelco"))
                key.SetValue("ServerPort", ((IPEndPoint)service.LocalEndpoint).Port, RegistryValueKind.DWord);
            try
            {
                var mgr = new Manager();
                using (var s = Accept(service))
                {
                    Assert.Equal(CapSureRemoteCmd.SetApplicationEndpointeReqCmd, ReadMsg(s, out _).CommandId);
                    Assert.Equal(PelcoCommandEnm.Connect, ReadPelco(s).PelcoCommand);
                    Handle(mgr, Pelco(PelcoCommandEnm.SetPelcoCOMPort_0xD, "COM7"));
                    Assert.Equal("COM7", ReadPelco(s).COMPort);
                }
                Assert.Equal("COM7", new CameraControlManager.ConfigManager("CameraControlManager").ReadConfigFile().COMPort);
            }
            finally
            {
                service.Stop();
                Registry.LocalMachine.DeleteSubKey(@"Software\LANLEDEX GROUP,LLC\Pelco", false);
            }
        });

        [Fact]
        public void GetModeReqRepliesThroughHubWithModeAndComPorts() => InTempFolder(() =>
        {
            var hub = new TcpListener(IPAddress.Loopback, 9104);
            hub.Start();
            using (var key = Registry.LocalMachine.CreateSubKey(@"Hardware\DEVICEMAP\SERIALCOMM"))
                key.SetValue("CamTestSerial", "COM9");
            try
            {
                var mgr = new Manager();
                object ec = typeof(Manager).GetField("_EC_Connection", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mgr);
                Assert.True((bool)ec.GetType().GetMethod("ConnectToEncounterConnection").Invoke(ec, null));
                using (var s = Accept(hub))
                {
                    ReadMsg(s, out _);
                    var req = new GetCameraControlModeReq();
                    req.Init(ApplicationEndpoint.PelcoGUI, ApplicationEndpoint.CAMERACONTROLMANAGER);
                    Handle(mgr, req.GetXml());
                    var mhd = ReadMsg(s, out byte[] msg);
                    var resp = new GetCameraControlModeResp();
                    resp.InitfromXml(msg, mhd);
                    Assert.Equal(CameraControlMode.Pelco, resp._mode);
                    Assert.Contains("COM9", resp._comPortCol);
                }
            }
            finally
            {
                hub.Stop();
                using (var key = Registry.LocalMachine.OpenSubKey(@"Hardware\DEVICEMAP\SERIALCOMM", true))
                    key.DeleteValue("CamTestSerial", false);
            }
        });

        static byte[] SetMode(CameraControlMode mode, CameraControlProtocol protocol, int port)
        {
            var req = new SetCameraControlModeReq();
            req.Init(ApplicationEndpoint.PelcoGUI, ApplicationEndpoint.CAMERACONTROLMANAGER, mode, protocol, "", "127.0.0.1", port, "admin", "secret", "");
            return req.GetXml();
        }

        static byte[] Pelco(PelcoCommandEnm cmd, string comPort)
        {
            var req = new PelcoReq();
            req.Init(ApplicationEndpoint.PelcoGUI, ApplicationEndpoint.PelcoControl, cmd, PelcoSpeedEnm.Slow, comPort);
            return req.GetXml();
        }

        static void Handle(Manager mgr, byte[] msg)
        {
            object[] args = { msg, MessageHeaderData.Factory.Create(msg) };
            typeof(Manager).GetMethod("EC_MessageHandler", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mgr, args);
        }

        static NetworkStream Accept(TcpListener l)
        {
            Assert.True(l.Server.Poll(5000000, SelectMode.SelectRead), "no connection");
            var s = l.AcceptTcpClient().GetStream();
            s.ReadTimeout = 5000;
            return s;
        }

        static MessageHeaderData ReadMsg(NetworkStream s, out byte[] msg)
        {
            byte[] head = ReadN(s, 6);
            msg = new byte[BytewiseHelper.GetIntFromByteArr(head, 2)];
            Buffer.BlockCopy(head, 0, msg, 0, 6);
            Buffer.BlockCopy(ReadN(s, msg.Length - 6), 0, msg, 6, msg.Length - 6);
            return MessageHeaderData.Factory.Create(msg);
        }

        static PelcoReq ReadPelco(NetworkStream s)
        {
            var mhd = ReadMsg(s, out byte[] msg);
            var req = new PelcoReq();
            req.InitfromXml(msg, mhd);
            return req;
        }

        static byte[] ReadN(Stream s, int n)
        {
            byte[] b = new byte[n];
            for (int got = 0, r; got < n; got += r)
                if ((r = s.Read(b, got, n - got)) <= 0) throw new IOException("closed");
            return b;
        }

        // Not put back afterwards: the logger's thread writes later, relative to the working folder.
        internal static void InTempFolder(Action action)
        {
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            action();
        }
    }

    // The runner puts the working folder back to the project folder after the last test while the camera
    // threads still log: the logger's writer thread is ended first, so it makes no folder there.
    public sealed class EndLogger : IDisposable
    {
        public void Dispose()
        {
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(RenviVex.Logger).GetField("_writeThreadExit", flags).SetValue(RenviVex.Logger.Instance, true);
            ((Thread)typeof(RenviVex.Logger).GetField("_writeThread", flags).GetValue(RenviVex.Logger.Instance)).Join(2000);
        }
    }

    // A Telnet camera on 127.0.0.1: asks for login and password, then records each "\r\0"-ended line it is sent.
    class TelnetCamera : IDisposable
    {
        readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        readonly BlockingCollection<string> _lines = new BlockingCollection<string>();
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public TelnetCamera()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            try
            {
                using (var c = _listener.AcceptTcpClient())
                {
                    var s = c.GetStream();
                    Say(s, "login: ");
                    _lines.Add(ReadLine(s));
                    Say(s, "Password: ");
                    _lines.Add(ReadLine(s));
                    while (true) _lines.Add(ReadLine(s));
                }
            }
            catch (Exception) { }
        }

        static void Say(NetworkStream s, string text) => s.Write(Encoding.ASCII.GetBytes(text), 0, text.Length);

        static string ReadLine(NetworkStream s)
        {
            var sb = new StringBuilder();
            for (int b; !sb.ToString().EndsWith("\r\0", StringComparison.Ordinal); sb.Append((char)b))
                if ((b = s.ReadByte()) < 0) throw new IOException("closed");
            return sb.ToString(0, sb.Length - 2);
        }

        public string Take()
        {
            Assert.True(_lines.TryTake(out string line, 8000), "camera got nothing");
            return line;
        }

        public void Dispose() => _listener.Stop();
    }
}
