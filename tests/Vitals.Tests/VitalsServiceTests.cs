using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using GM_WAMessage;
using GM_WAVitalsService;
using Microsoft.Win32;
using WAConnSDK;
using Xunit;

namespace Vitals.Tests
{
    /// <summary>Runs the vitals service in console mode (RunAsApp) on 127.0.0.1 and a free port.</summary>
    public class ServiceFixture : IDisposable
    {
        const string Key = @"Software\LANLEDEX GROUP,LLC\WelchAllynVitalSigns";
        readonly object _oldIp, _oldPort;
        public readonly int Port;

        public ServiceFixture()
        {
            // The service logs under "C:\ProgramData\" (a folder of that name in the working folder under
            // Mono) from its own threads until the process ends: give it a temp working folder.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            Port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Key))
            {
                _oldIp = k.GetValue("ServerIP");
                _oldPort = k.GetValue("ServerPort");
            }
            SetAddress("127.0.0.1", Port);
            new Thread(new VitalsService().RunAsApp) { IsBackground = true }.Start();
            WaitForListener(Port);
        }

        public static void WaitForListener(int port)
        {
            DateTime end = DateTime.Now.AddSeconds(15);
            while (true)
            {
                try { using (var c = new TcpClient("127.0.0.1", port)) { } return; }
                catch (SocketException) { if (DateTime.Now > end) throw; Thread.Sleep(200); }
            }
        }

        public void Dispose()
        {
            Thread.Sleep(2000); // the logger writes about once a second: let it finish in the temp folder
            SetAddress(_oldIp, _oldPort);
            // The working folder stays the removed one, so a late log line goes nowhere.
            Directory.Delete(Environment.CurrentDirectory, true);
        }

        /// <summary>Sets (or, for null, removes) the service's address values.</summary>
        public static void SetAddress(object ip, object port)
        {
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Key))
            {
                if (ip == null) k.DeleteValue("ServerIP", false); else k.SetValue("ServerIP", ip);
                if (port == null) k.DeleteValue("ServerPort", false); else k.SetValue("ServerPort", port, RegistryValueKind.DWord);
            }
        }
    }

    /// <summary>A 037 client as 013 talks to the service: version byte 1 + transport stream.</summary>
    class Client : IDisposable
    {
        readonly TcpClient _tcp;
        readonly NetworkStream _s;
        public readonly MgmtConnectResp Welcome;

        public Client(int port)
        {
            _tcp = new TcpClient("127.0.0.1", port);
            _s = _tcp.GetStream();
            _s.ReadTimeout = 5000;
            Welcome = new MgmtConnectResp().GetObjectInstance(Read());
        }

        public byte[] Read()
        {
            byte[] b = new byte[70000];
            int n = _s.Read(b, 0, b.Length);
            Array.Resize(ref b, n);
            return b;
        }

        public byte[] Send(byte version, byte[] request)
        {
            byte[] b = new byte[request.Length + 1];
            b[0] = version;
            Buffer.BlockCopy(request, 0, b, 1, request.Length);
            _s.Write(b, 0, b.Length);
            return Read();
        }

        public byte[] Send<T>(BaseMessage<T> req) { return Send(1, req.GetTransportByteStream()); }

        public void Dispose() { _tcp.Close(); }
    }

    public class VitalsServiceTests : IClassFixture<ServiceFixture>
    {
        readonly int _port;
        public VitalsServiceTests(ServiceFixture f) { _port = f.Port; }

        Client ConnectedClient(int port = 0)
        {
            var c = new Client(port == 0 ? _port : port);
            var resp = new ConnectToSDKResp().GetObjectInstance(c.Send(new ConnectToSDKReq()));
            Assert.Equal(GM_WAStatusResult.Success, resp.GetStatusResult());
            Assert.True(resp.IsConnected);
            return c;
        }

        [Fact]
        public void ClientIsWelcomedAndConnectsToSdk()
        {
            using (Client c = ConnectedClient())
            {
                Assert.Equal(GM_WAStatusResult.Success, c.Welcome.GetStatusResult());
                Assert.True(c.Welcome.IsConnected);
                Assert.True(new IsConnectedToSDKResp().GetObjectInstance(c.Send(new IsConnectedToSDKReq())).IsConnected);
            }
        }

        [Fact]
        public void RequestsGetTheMonitorReadingsInUnitsOf037()
        {
            VitalsMonitor m = VitalsMonitor.Instance;
            m.NIBP.Systolic = 12050; m.NIBP.Diastolic = 8000;
            m.Temp.TEMPERATURE = 310.15f;
            m.SpO2.Sat = 97;
            m.Height.HEIGHT = 1778;
            m.Weight.WEIGHT = 70000;
            m.Patient.Identifier = "P42"; m.Clinician.Identifier = "C7";
            m.ModelName = "VSM"; m.Firmware.Version = "2.1"; m.Location.id = "Bay 3";
            using (Client c = ConnectedClient())
            {
                var bp = new BloodPressureDataResp().GetObjectInstance(c.Send(new BloodPressureDataReq()));
                Assert.Equal(GM_WAStatusResult.Success, bp.GetStatusResult());
                Assert.Equal(121, bp.GetSystolicInmmHg());
                Assert.Equal(80, bp.GetDiastolicInmmHg());
                Assert.Equal(37.0f, new TemperatureDataResp().GetObjectInstance(c.Send(new TemperatureDataReq())).GetTemperatureCelsius(), 2);
                Assert.Equal(97, new SpO2DataResp().GetObjectInstance(c.Send(new SpO2DataReq())).Sat);
                Assert.Equal(70, new HeightDataResp().GetObjectInstance(c.Send(new HeightDataReq())).GetHeightInInches());
                Assert.Equal(154, new WeightDataResp().GetObjectInstance(c.Send(new WeightDataReq())).GetWeightInLbs());
                Assert.Equal("P42", new PatientDataResp().GetObjectInstance(c.Send(new PatientDataReq())).Identifier);
                Assert.Equal("C7", new ClinicianDataResp().GetObjectInstance(c.Send(new ClinicianDataReq())).Identifier);
                Assert.Equal("VSM", new DeviceDataResp().GetObjectInstance(c.Send(new DeviceDataReq())).ModelName);
                Assert.Equal("2.1", new FirmwareDataResp().GetObjectInstance(c.Send(new FirmwareDataReq())).Version);
                Assert.Equal("Bay 3", new LocationDataResp().GetObjectInstance(c.Send(new LocationDataReq())).Location);
            }
        }

        [Fact]
        public void AsciiRequestGetsXmlReply()
        {
            VitalsMonitor.Instance.NIBP.Systolic = 12000;
            using (Client c = ConnectedClient())
            {
                string cmd = "<Command>" + (int)GM_WA_Command.BloodPressureDataReqCmd + "</Command>";
                string xml = Encoding.ASCII.GetString(c.Send(0, Encoding.ASCII.GetBytes(cmd)));
                Assert.StartsWith("<Command>0</Command><Result>1</Result>", xml);
                Assert.Contains("<Systolic>12000</Systolic>", xml);
            }
        }

        [Fact]
        public void RequestWithoutDeviceGetsSdkStatusAndDisconnectClosesSession()
        {
            using (Client c = ConnectedClient())
            {
                VitalsMonitor.Instance.Connected = false;
                var bp = new BloodPressureDataResp().GetObjectInstance(c.Send(new BloodPressureDataReq()));
                Assert.Equal(GM_WAStatusResult.SDKNotInitialized, bp.GetStatusResult());
                Assert.False(new IsConnectedToSDKResp().GetObjectInstance(c.Send(new IsConnectedToSDKReq())).IsConnected);
                Assert.Empty(c.Send(new DisconnectFromSDKReq()));
            }
        }

        /// <summary>
        /// The service started as the README starts it, from a folder whose GM_WAVitalsService.exe.config
        /// gives the monitor's readings (appSettings "VitalsMonitor.*" of the SDK stand-in).
        /// </summary>
        [Fact]
        public void ServiceProcessAnswersWithTheReadingsOfItsConfig()
        {
            string dir = TestSupport.TempDir();
            foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            File.Copy(typeof(VitalsService).Assembly.Location, Path.Combine(dir, "GM_WAVitalsService.exe"));
            File.WriteAllText(Path.Combine(dir, "GM_WAVitalsService.exe.config"), "<configuration><appSettings>" +
                "<add key=\"WAConnectivityType\" value=\"WAConnSDK.WAConnectivity, WAConnSDK\" />" +
                "<add key=\"VitalsMonitor.NIBP.Systolic\" value=\"13500\" /><add key=\"VitalsMonitor.SpO2.Sat\" value=\"91\" />" +
                "</appSettings></configuration>");
            int port = TestSupport.FreePort();
            ServiceFixture.SetAddress("127.0.0.1", port);
            Process p = Process.Start(new ProcessStartInfo("mono", "GM_WAVitalsService.exe /console") { WorkingDirectory = dir, UseShellExecute = false });
            try
            {
                ServiceFixture.WaitForListener(port);
                using (Client c = ConnectedClient(port))
                {
                    Assert.Equal(135, new BloodPressureDataResp().GetObjectInstance(c.Send(new BloodPressureDataReq())).GetSystolicInmmHg());
                    Assert.Equal(91, new SpO2DataResp().GetObjectInstance(c.Send(new SpO2DataReq())).Sat);
                }
            }
            finally
            {
                p.Kill();
                p.WaitForExit();
                ServiceFixture.SetAddress("127.0.0.1", _port); // the fixture's address again
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void StoppedServiceNoLongerListens()
        {
            int port = TestSupport.FreePort();
            ServiceFixture.SetAddress("127.0.0.1", port);
            var service = new VitalsService();
            try
            {
                new Thread(service.RunAsApp) { IsBackground = true }.Start();
                ServiceFixture.WaitForListener(port);
                service.Stop();
                Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", port).Close());
            }
            finally { ServiceFixture.SetAddress("127.0.0.1", _port); }
        }

        [Fact]
        public void BinderRefusesTypesOutsideTheProtocol()
        {
            var ms = new MemoryStream();
            new BinaryFormatter().Serialize(ms, new Uri("http://127.0.0.1/"));
            var t = new TransportMessage();
            t.Init(GM_WA_Command.DeviceDataReqCmd, ms.ToArray());
            var outer = new MemoryStream();
            new BinaryFormatter().Serialize(outer, t);
            Assert.Throws<SerializationException>(() => new DeviceDataReq().GetObjectInstance(outer.ToArray()));
        }
    }
}
