using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Xunit;
using ZalsaNex;
using ZalsaNex.Utilities;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CameraControl.Tests
{
    // The hub (040) and 003 run as the README starts them, in one temp working folder (003 keeps config.dat under
    // "C:\ProgramData\" there). The pad's requests are the ones 002 builds (ClientConnection, MainWindow), sent by a
    // link registered as PelcoGUI: 002's own ClientConnection takes its WPF window and can't be made under Mono.
    public class CameraControlManagerTests
    {
        [Fact]
        public void PadRequestsReachManagerThroughHubAndItsAnswerComesBack()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(@"Hardware\DEVICEMAP\SERIALCOMM"))
                key.SetValue("CamTestSerial", "COM9");
            try
            {
                using (var cam = new TelnetCamera())
                using (var hub = new RealHub())
                using (var pad = StartManager(hub))
                {
                    var resp = AskMode(pad);
                    Assert.Equal(CameraControlMode.Pelco, resp._mode);
                    Assert.Contains("COM9", resp._comPortCol);

                    pad.SendToRemote(SetMode(CameraControlMode.Cisco, CameraControlProtocol.Telnet, cam.Port));
                    Assert.Equal("admin", cam.Take());
                    Assert.Equal("secret", cam.Take());
                    Thread.Sleep(300);
                    pad.SendToRemote(Pelco(PelcoCommandEnm.MoveRight, "", ApplicationEndpoint.PelcoControl));   // nobody registers it
                    pad.SendToRemote(Pelco(PelcoCommandEnm.MoveLeft, ""));
                    pad.SendToRemote(Pelco(PelcoCommandEnm.ToggleScreenShare, ""));
                    Assert.Equal("xCommand Camera Ramp CameraId:1 Pan:Left", cam.Take());
                    Assert.Equal("xCommand Key Click Key:Presentation", cam.Take());
                    Assert.Equal(CameraControlMode.Cisco, AskMode(pad)._mode);
                }
            }
            finally
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"Hardware\DEVICEMAP\SERIALCOMM", true))
                    key.DeleteValue("CamTestSerial", false);
            }
        }

        [Fact]
        public void SetModeReqSwitchesToPolycomSavesConfigAndLogsInOverTelnet()
        {
            using (var cam = new TelnetCamera())
            using (var hub = new RealHub())
            using (var pad = StartManager(hub))
            {
                AskMode(pad);
                pad.SendToRemote(SetMode(CameraControlMode.Polycom, CameraControlProtocol.Telnet, cam.Port));
                Assert.Equal("admin", cam.Take());
                Assert.Equal("secret", cam.Take());
                var cd = new CameraControlManager.ConfigManager("CameraControlManager").ReadConfigFile();
                Assert.Equal((CameraControlMode.Polycom, "127.0.0.1", cam.Port, "admin"), (cd.Mode, cd.IP, cd.Port, cd.Username));
            }
        }

        [Fact]
        public void SetModeReqToLogitechIsSavedThoughItHasNoController()
        {
            using (var cam = new TelnetCamera())
            using (var hub = new RealHub())
            using (var pad = StartManager(hub))
            {
                AskMode(pad);
                pad.SendToRemote(SetMode(CameraControlMode.Polycom, CameraControlProtocol.Telnet, cam.Port));
                Assert.Equal("admin", cam.Take());
                // as 002's ClientConnection.SendSetCameraControlModeReq_Logitech
                var req = new SetCameraControlModeReq();
                req.Init(ApplicationEndpoint.PelcoGUI, ApplicationEndpoint.EncounterConnection, CameraControlMode.Logitech, CameraControlProtocol.Unknown, "Webcam", "", -1, "", "", "");
                pad.SendToRemote(req.GetXml());
                Assert.True(RealHub.Eventually(() =>
                {
                    var cd = new CameraControlManager.ConfigManager("CameraControlManager").ReadConfigFile();
                    return cd.Mode == CameraControlMode.Logitech && cd.CameraName == "Webcam";
                }));
            }
        }

        [Fact]
        public void PelcoModeRoutesReqToPelcoServiceAndSavesComPort()
        {
            var service = new TcpListener(IPAddress.Loopback, 0);
            service.Start();
            using (var key = Registry.LocalMachine.CreateSubKey(@"Software\LANLEDEX GROUP,LLC\Pelco"))
                key.SetValue("ServerPort", ((IPEndPoint)service.LocalEndpoint).Port, RegistryValueKind.DWord);
            try
            {
                using (var hub = new RealHub())
                using (var pad = StartManager(hub))
                using (var s = Accept(service))
                {
                    Assert.Equal(CapSureRemoteCmd.SetApplicationEndpointeReqCmd, ReadMsg(s, out _).CommandId);
                    Assert.Equal(PelcoCommandEnm.Connect, ReadPelco(s).PelcoCommand);
                    AskMode(pad);
                    pad.SendToRemote(Pelco(PelcoCommandEnm.SetPelcoCOMPort_0xD, "COM7"));
                    Assert.Equal("COM7", ReadPelco(s).COMPort);
                    Assert.True(RealHub.Eventually(() => new CameraControlManager.ConfigManager("CameraControlManager").ReadConfigFile().COMPort == "COM7"));
                }
            }
            finally
            {
                service.Stop();
                Registry.LocalMachine.DeleteSubKey(@"Software\LANLEDEX GROUP,LLC\Pelco", false);
            }
        }

        [Fact]
        public void TelnetConnectsAfterAnEarlierConnectFailed()
        {
            var telnet = new CameraControlManager.TelnetProtocol();
            Assert.ThrowsAny<SocketException>(() => telnet.Connect("127.0.0.1", TestSupport.FreePort(), "admin", "secret"));
            using (var cam = new TelnetCamera())
            {
                telnet.Connect("127.0.0.1", cam.Port, "admin", "secret");
                Assert.Equal("admin", cam.Take());
            }
        }

        /// <summary>Starts 003 and returns the pad's link to the hub.</summary>
        static HubClient StartManager(RealHub hub)
        {
            hub.Start("CameraControlManager.exe");
            return new HubClient(ApplicationEndpoint.PelcoGUI);
        }

        /// <summary>002's mode request (ClientConnection.SendGetCameraControlModeReq), asked until 003 has joined the hub.</summary>
        static GetCameraControlModeResp AskMode(HubClient pad)
        {
            GetCameraControlModeResp resp = null;
            Assert.True(RealHub.Eventually(() =>
            {
                var req = new GetCameraControlModeReq();
                req.Init(ApplicationEndpoint.PelcoGUI, ApplicationEndpoint.EncounterConnection);
                pad.SendToRemote(req.GetXml());
                return (resp = pad.Next<GetCameraControlModeResp>(500)) != null;
            }, 30));
            return resp;
        }

        // as 002's ClientConnection.SendSetCameraControlModeReq
        static byte[] SetMode(CameraControlMode mode, CameraControlProtocol protocol, int port)
        {
            var req = new SetCameraControlModeReq();
            req.Init(ApplicationEndpoint.PelcoGUI, ApplicationEndpoint.EncounterConnection, mode, protocol, "", "127.0.0.1", port, "admin", "secret", "");
            return req.GetXml();
        }

        // as 002's MainWindow.SendPelcoRequest
        static byte[] Pelco(PelcoCommandEnm cmd, string comPort, ApplicationEndpoint to = ApplicationEndpoint.EncounterConnection)
        {
            var req = new PelcoReq();
            req.Init(ApplicationEndpoint.PelcoGUI, to, cmd, PelcoSpeedEnm.Slow, comPort);
            return req.GetXml();
        }

        static NetworkStream Accept(TcpListener l)
        {
            Assert.True(l.Server.Poll(10000000, SelectMode.SelectRead), "no connection");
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
    }

    static class WorkInTemp
    {
        // TelnetProtocol's reader thread logs to "C:\ProgramData\...", a name in the working folder under Mono.
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() => TestSupport.WorkInTemp("cameracontrol_run");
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
