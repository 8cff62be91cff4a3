/*
 * Wraps an IVideoSource and forwards every interface member straight to it, without adding any
 * behaviour or state of its own. Alongside the wrapped source it carries two UI companions, a
 * PropertyPageHolder and an optional picture-in-picture content object, so they travel with the
 * source as one unit. All forwarding members read the inner-source field at call time, so
 * replacing it through InnerSource redirects every later call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using CapSure2.Core.VideoService.Interfaces;
using DirectShowLib;

namespace CapSure2.VideoSources
{
	public class VideoSourceDecorator : IVideoSource
	{
		/// <summary>
		/// Never checked for null, so if it is null every forwarding member throws
		/// NullReferenceException.
		/// </summary>
		private IVideoSource m_innerSource;
		private PropertyPageHolder m_propertyPageHolder;
		/// <summary>
		/// Null when the two-argument constructor is used, so callers must check before using the
		/// toolbar or its buttons.
		/// </summary>
		private PictureInPictureContentForVideoSources m_pipContent;

		// ------------------------------------------------------------------

		public IVideoSource InnerSource
		{
			get
			{
				return m_innerSource;
			}
			set
			{
				m_innerSource = value;
			}
		}

		public PropertyPageHolder PropertyPageHolder
		{
			get
			{
				return m_propertyPageHolder;
			}
			set
			{
				m_propertyPageHolder = value;
			}
		}

		public PictureInPictureContentForVideoSources PipContent
		{
			get
			{
				return m_pipContent;
			}
			set
			{
				m_pipContent = value;
			}
		}

		public string Name
		{
			get
			{
				// Name, the flags, the filters and the sizes all come live from the inner source
				// on each read; nothing is cached here.
				return m_innerSource.Name;
			}
		}

		public UIElement VideoControl
		{
			get
			{
				return m_innerSource.VideoControl;
			}
		}

		public UIElement PropertyPage
		{
			get
			{
				// Returns the inner source's own page, not the PropertyPageHolder held by this
				// decorator; the two are separate objects.
				return m_innerSource.PropertyPage;
			}
		}

		public bool IsConnected
		{
			get
			{
				return m_innerSource.IsConnected;
			}
		}

		public bool IsHD
		{
			get
			{
				return m_innerSource.IsHD;
			}
		}

		public bool HasStillPin
		{
			get
			{
				return m_innerSource.HasStillPin;
			}
		}

		public IBaseFilter TeeSource
		{
			get
			{
				return m_innerSource.TeeSource;
			}
		}

		public IFilterGraph FilterGraph
		{
			get
			{
				return m_innerSource.FilterGraph;
			}
		}

		public Size Dimensions
		{
			get
			{
				return m_innerSource.Dimensions;
			}
		}

		public Size StillDimensions
		{
			get
			{
				return m_innerSource.StillDimensions;
			}
		}

		/// <summary>
		/// Stores the arguments without validating them; a null inner source only fails later, at
		/// the first forwarded call.
		/// </summary>
		public VideoSourceDecorator(IVideoSource innerSource, PropertyPageHolder propertyPageHolder, PictureInPictureContentForVideoSources pipContent)
		{
			m_innerSource = innerSource;
			m_propertyPageHolder = propertyPageHolder;
			m_pipContent = pipContent;
		}

		public VideoSourceDecorator(IVideoSource innerSource, PropertyPageHolder propertyPageHolder)
		{
			m_innerSource = innerSource;
			m_propertyPageHolder = propertyPageHolder;

			// Set explicitly so PipContent reads null until a caller assigns one.
			m_pipContent = null;
		}

		public void Play()
		{
			// Play, Pause and Stop pass straight through, so the decorator keeps no playback
			// state; GetMediaControlState asks the inner source each time.
			m_innerSource.Play();
		}

		public void Pause()
		{
			m_innerSource.Pause();
		}

		public void Stop()
		{
			m_innerSource.Stop();
		}

		public FilterState GetMediaControlState()
		{
			return m_innerSource.GetMediaControlState();
		}

		public void Connect()
		{
			m_innerSource.Connect();
		}

		public void Connect2(Size sourceDim, Size stillDim)
		{
			// Both sizes reach the inner source unchanged; any adjustment of dimensions happens
			// there.
			m_innerSource.Connect2(sourceDim, stillDim);
		}

		public void Disconnect()
		{
			m_innerSource.Disconnect();
		}

		public void UpdateStillResolution()
		{
			m_innerSource.UpdateStillResolution();
		}

		public void DisplayText(string text, IntPtr bitmap)
		{
			// The bitmap handle is passed through as-is; this class neither copies nor releases
			// it.
			m_innerSource.DisplayText(text, bitmap);
		}

		public void DisplayScreenOverlay(IntPtr bitmap)
		{
			m_innerSource.DisplayScreenOverlay(bitmap);
		}

		public void DisplayScreenOverlaySP(IntPtr bitmap)
		{
			m_innerSource.DisplayScreenOverlaySP(bitmap);
		}

		public void FlipVertical()
		{
			m_innerSource.FlipVertical();
		}

		public void FlipHorizontal()
		{
			m_innerSource.FlipHorizontal();
		}

		public void Grayscale()
		{
			m_innerSource.Grayscale();
		}

		public void Negative()
		{
			m_innerSource.Negative();
		}

		public void CreateStillPinImage()
		{
			m_innerSource.CreateStillPinImage();
		}

		public BitmapSource GetStillImage()
		{
			// Returns whatever the inner source returns, including null, without wrapping or
			// converting it.
			return m_innerSource.GetStillImage();
		}
	}
}
