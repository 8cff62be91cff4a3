using System.Windows.Forms;
using MercuryDebugWindow;
using Xunit;

namespace Tools.Tests
{
    // WinForms under Mono: run with xvfb-run for a display.
    public class DebugWindowTests
    {
        [Fact]
        public void DebugWindowShowsStatisticsOnlyWhileVisible()
        {
            using (var w = new DebugWindow())
            {
                w.Show();
                w.SetResampleBufferCounts(1200, 1150, 10, 4);
                w.SetAudioInQueueCount(7);
                Control counts = w.Controls.Find("tbCount", true)[0];
                Assert.Contains("AudioInQueue: 7", counts.Text);
                Assert.Contains("Resampler Buf Difs: 50 6", counts.Text);
                for (int i = 0; i <= 30; i++) w.ErrorString("err" + i);
                var errors = (ListBox)w.Controls.Find("lbErrorStrings", true)[0];
                Assert.Equal(30, errors.Items.Count);
                Assert.Equal("err30", errors.Items[0]);
                w.Hide();
                w.SetAudioOutQueueCount(9);
                Assert.DoesNotContain("AudioOutQueue: 9", counts.Text);
            }
        }
    }
}
