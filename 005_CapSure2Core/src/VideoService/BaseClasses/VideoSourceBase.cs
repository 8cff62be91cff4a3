/*
 * Abstract base for a video source implementing IVideoSource. Every source operation is left
 * abstract, from playback and image effects to still capture, connection and DirectShow graph
 * access; Dispose is the only member given a body.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using DirectShowLib;
using CapSure2.Core.VideoService.Interfaces;


namespace CapSure2.Core.VideoService.BaseClasses
{
	public abstract class VideoSourceBase : IVideoSource
	{
		#region IVideoSource Members

		public abstract string Name { get; }

        public abstract void DisplayText(string text, IntPtr bitmap);
        public abstract void DisplayScreenOverlay(IntPtr bitmap);
        public abstract void DisplayScreenOverlaySP(IntPtr bitmap);
		public abstract void FlipVertical();
        public abstract void FlipHorizontal();
		public abstract void Grayscale();
		public abstract void Negative();
		public abstract void CreateStillPinImage();
		public abstract BitmapSource GetStillImage();
		public abstract void Play();
		public abstract void Pause();
        public abstract void Stop();
        public abstract FilterState GetMediaControlState();
		public abstract UIElement VideoControl { get; }
		public abstract UIElement PropertyPage { get; }
		public abstract void Connect();
		public abstract void Connect2(Size sourceDimensions, Size stillDimensions);
		public abstract void Disconnect();
		public abstract bool IsConnected { get; }
		public abstract bool IsHD { get; }
		public abstract bool HasStillPin { get; }
		public abstract Size Dimensions { get; }
		public abstract Size StillDimensions { get; }
		public abstract void UpdateStillResolution();
		public abstract IBaseFilter TeeSource { get; }
		public abstract IFilterGraph FilterGraph { get; }

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Virtual so derived sources can release their own resources; an override should still
		/// call this base so GC.SuppressFinalize runs. Suppressing finalisation matters only if a
		/// derived class declares a finalizer, since none is declared here.
		/// </summary>
		public virtual void Dispose()
		{
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
