// Stand-in for the Datastead VideoGrabber .NET SDK (namespace VidGrab; commercial, not served by any
// registry here). Holds only the members 012 ScreenScraper uses. It records no window: StartPreview
// and StopPreview only switch a flag and report through OnLog.
using System;

namespace VidGrab
{
    public enum TAero { aDontCare }

    public enum TApplicationPriority { pNormal }

    public enum TFrameGrabber { fgAuto }

    public enum TFrameGrabberRGBFormat { pfRGB32 }

    public enum TVideoSource { vsWindow }

    public class TOnLogEventArgs : EventArgs
    {
        public int severity;
        public int logType;
        public string infoMsg;
    }

    public delegate void OnLogEventHandler(object sender, TOnLogEventArgs e);

    public class VideoGrabber
    {
        private string _windowName;

        public event OnLogEventHandler OnLog;

        public string LicenseString { get; set; }
        public string Version { get; set; }
        public string Name { get; set; }
        public int BackgroundColor { get; set; }
        public TAero Aero { get; set; }
        public TApplicationPriority ApplicationPriority { get; set; }
        public bool FrameCaptureWithoutOverlay { get; set; }
        public int FrameCaptureZoomSize { get; set; }
        public TFrameGrabber FrameGrabber { get; set; }
        public TFrameGrabberRGBFormat FrameGrabberRGBFormat { get; set; }
        public bool FrameNumberStartsFromZero { get; set; }
        public double FrameRate { get; set; }
        public int FrameRateDivider { get; set; }
        public bool ScreenRecordingLayeredWindows { get; set; }
        public int ScreenRecordingMonitor { get; set; }
        public bool ScreenRecordingNonVisibleWindows { get; set; }
        public bool ScreenRecordingThroughClipboard { get; set; }
        public bool ScreenRecordingWithCursor { get; set; }
        public int VirtualAudioStreamControl { get; set; }
        public int VirtualVideoStreamControl { get; set; }
        public bool Visible { get; set; }
        public TVideoSource VideoSource { get; set; }

        public bool SetWindowRecordingByName(string windowName, bool exactMatch)
        {
            _windowName = windowName;
            return true;
        }

        public bool StartPreview()
        {
            Log("stand-in: no preview of window \"" + _windowName + "\"");
            return false;
        }

        public void StopPreview()
        {
            Log("stand-in: preview stopped");
        }

        private void Log(string msg)
        {
            OnLogEventHandler handler = OnLog;
            if (handler != null)
            {
                handler(this, new TOnLogEventArgs { infoMsg = msg });
            }
        }
    }
}
