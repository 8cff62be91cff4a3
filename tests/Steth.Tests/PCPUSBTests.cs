using System.Threading;
using ISteth;
using Xunit;

namespace Steth.Tests
{
    public class PCPUSBTests
    {
        [Fact]
        public void UsbScopeCaptureHandsFullBuffersToTheCallback()
        {
            var steth = new PCPUSB((a, b) => { }, null, null, null, IOType.Input);
            int len = 0;
            var got = new ManualResetEvent(false);
            try
            {
                Assert.True(steth.Start("PCP-1", (buf, n) => { len = n; got.Set(); }, IOType.Input, false));
                Assert.True(got.WaitOne(5000));
                Assert.Equal(2048, len);
                Assert.True(steth.IsStethRunning() && steth.MatchDeviceName("PCP-1 USB Stethoscope"));
            }
            finally { steth.Stop(); }
            Assert.Equal(-1, steth.WaveInHandle);
            Assert.False(steth.Start("Line In", null, IOType.Input, false));
        }
    }
}
