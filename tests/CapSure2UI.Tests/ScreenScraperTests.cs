using CapSure2.Core.Log;
using CapSure2.VideoSources;
using Microsoft.Win32;
using Xunit;

namespace CapSure2UI.Tests
{
    public class ScreenScraperTests
    {
        private const string CameraKey = @"Software\Datastead\VirtualCamera\0";

        [Fact]
        public void OutputSizeGoesToTheVirtualCameraKeyOnlyWhenTheDriverCreatedIt()
        {
            using (RegistryKey installed = Registry.CurrentUser.OpenSubKey(@"Software\Datastead"))
                if (installed != null) return; // an installed driver's key and values stay untouched
            var scraper = new ScreenScraper("CapSure2", new NullLogger());
            try
            {
                scraper.SetOutputSize(1920, 1080);
                Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Datastead"));

                Registry.CurrentUser.CreateSubKey(CameraKey).Close();
                scraper.SetOutputSize(1280, 720);
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(CameraKey))
                {
                    Assert.Equal(1280, key.GetValue("int_custom_width"));
                    Assert.Equal(720, key.GetValue("int_custom_height"));
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Datastead", false);
            }
        }

        private class NullLogger : ILogger
        {
            public void Debug(string message) { }
            public void Info(string message) { }
            public void Error(string message) { }
            public void Error(string message, System.Exception exception) { }
            public void Fatal(string message, System.Exception exception) { }
        }
    }
}
