using Xunit;
using ZalsaNex;
using static CameraControl.Tests.CameraControlManagerTests;

namespace CameraControl.Tests
{
    // 002's non-WPF side (its hub link holds the WPF window, so it can't load under Mono).
    public class CameraControlPadTests
    {
        [Fact]
        public void PadSettingsAreSavedAndReadBack() => InTempFolder(() =>
        {
            var mgr = new ConfigManager("CameraControl");
            Assert.False(mgr.DoesConfigFileExist());
            mgr.WriteConfigFile(new ConfigData { Cisco_Protocol = CameraControlProtocol.Telnet, Cisco_IP = "127.0.0.1", Cisco_Port = 23, Polycom_Password = "pw" });
            var cd = mgr.ReadConfigFile();
            Assert.Equal((CameraControlProtocol.Telnet, "127.0.0.1", 23, "pw", -1), (cd.Cisco_Protocol, cd.Cisco_IP, cd.Cisco_Port, cd.Polycom_Password, cd.Polycom_Port));
        });
    }
}
