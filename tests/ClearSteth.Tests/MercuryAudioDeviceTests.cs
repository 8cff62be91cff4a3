using Xunit;
using Audio = MercuryAudio.MercuryAudio;

namespace ClearSteth.Tests
{
    public class MercuryAudioDeviceTests
    {
        // The device lists the apps fill their combos from: the native library's one capture device
        // (the USB scope stand-in) and no output device.
        [Fact]
        public void DeviceListsComeFromTheNativeLibrary()
        {
            Assert.Equal("PCP-1", Audio.GetAudioInDevs());
            Assert.Equal("", Audio.GetAudioOutDevs());
        }
    }
}
