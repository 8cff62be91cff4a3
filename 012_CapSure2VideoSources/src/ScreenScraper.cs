/*
 * Captures a named desktop window through a VidGrab VideoGrabber configured once in the
 * constructor, and forwards the library's log events to the injected ILogger. Start and Stop drive
 * the grabber's preview and record the state in a shared flag, which Reset reads so that it
 * restarts only a running capture. SetOutputSize does not touch the grabber: it writes the
 * requested width and height as two integer values under a nested HKEY_CURRENT_USER key.
 */
using System;
using CapSure2.Core;
using CapSure2.Core.Log;
using CapSure2.VideoSources.Properties;

namespace CapSure2.VideoSources
{
	internal class ScreenScraper
	{
		#region class instance declarations

		private VidGrab.VideoGrabber vg;
		private ILogger Logger;
		/// <summary>
		/// Volatile, so a Reset on another thread sees the latest value written by Start or Stop.
		/// </summary>
		private volatile bool streaming;
		#endregion

		public ScreenScraper(string windowname, ILogger log)
		{
			Logger = log;

			vg = new VidGrab.VideoGrabber();
			vg.LicenseString = "YOUR_VIDEOGRABBER_LICENSE_KEY";
			vg.Version = "v9.2.1.6 (build 141026) - Copyright ©2014 Datastead";
			vg.Name = "VideoGrabber1";
			vg.BackgroundColor = 0;
			vg.Aero = VidGrab.TAero.aDontCare;
			vg.ApplicationPriority = VidGrab.TApplicationPriority.pNormal;
			vg.FrameCaptureWithoutOverlay = true;
			vg.FrameCaptureZoomSize = 100;
			vg.FrameGrabber = VidGrab.TFrameGrabber.fgAuto;
			vg.FrameGrabberRGBFormat = VidGrab.TFrameGrabberRGBFormat.pfRGB32;
			vg.FrameNumberStartsFromZero = false;
			vg.FrameRate = 0;
			vg.FrameRateDivider = 0;
			vg.ScreenRecordingLayeredWindows = false;
			vg.ScreenRecordingMonitor = 0;
			vg.ScreenRecordingNonVisibleWindows = false;
			vg.ScreenRecordingThroughClipboard = false;
			vg.ScreenRecordingWithCursor = true;
			vg.VirtualAudioStreamControl = -1;
			vg.VirtualVideoStreamControl = 0;
			// The grabber stays hidden, so capture runs without showing its own video window.
			vg.Visible = false;

			// Vid Grab handlers
			vg.OnLog += new VidGrab.OnLogEventHandler(VideoGrabber1_OnLog);

			// Set Capture Source
			vg.VideoSource = VidGrab.TVideoSource.vsWindow;

			// Configure Capture Target
			var windowName = windowname != null ? windowname : VideoSourceStrings.VideoSourceManager_WindowInputName;
			vg.SetWindowRecordingByName(windowName, true);
		}

		private void VideoGrabber1_OnLog(object sender, VidGrab.TOnLogEventArgs e)
		{
			Logger.Info("[ScreenScraper][" + e.severity + "][" + e.logType + "] " + e.infoMsg);
		}

		/// <summary>
		/// Does nothing unless Start ran more recently than Stop; otherwise it stops and restarts
		/// the preview in that order.
		/// </summary>
		public void Reset()
		{
			if (streaming)
			{
				vg.StopPreview();
				vg.StartPreview();
			}
		}

		public void Start()
		{
			vg.StartPreview();
			// The flag is set only after StartPreview returns, so if that call throws, streaming
			// stays false and Reset keeps ignoring it.
			streaming = true;
		}

		public void Stop()
		{
			vg.StopPreview();
			streaming = false;
		}

		public void SetOutputSize(int w, int h)
		{
			Logger.Debug("[ScreenScraper] SetOutputSize: Setting size in registry");
			// Only the registry is written here; the grabber object is left untouched.
			SetVirtualCameraRegistryValues(w, h);
		}

		private void SetVirtualCameraRegistryValues(int customWidth, int customHeight)
		{
			QuickRegistry reg = new QuickRegistry();
			bool bConnected = false;
			// Each nested open must succeed before the next is tried, four levels in all, so any
			// failure leaves bConnected false and nothing is written.
			if (reg.OpenKey("HKEY_CURRENT_USER", "Software", true))
				if (reg.OpenKeyFromCurrentKey("Datastead", true))
					if (reg.OpenKeyFromCurrentKey("VirtualCamera", true))
						if (reg.OpenKeyFromCurrentKey("0", true))
							bConnected = true;

			Logger.Info("[ScreenScraper] SetVirtualCameraRegistryValues() - connected:" + bConnected);
			if (bConnected)
			{
				// Both values are written even if the first write fails, and the logged result is
				// true only when both succeed; for example, SetOutputSize(1280, 720) stores
				// int_custom_width=1280 and int_custom_height=720.
				bool ok1 = reg.SetValue("int_custom_width", customWidth);
				bool ok2 = reg.SetValue("int_custom_height", customHeight);
				Logger.Info("[ScreenScraper] SetVirtualCameraRegistryValues() - " + (ok1 && ok2));
			}
		}
	}
}
