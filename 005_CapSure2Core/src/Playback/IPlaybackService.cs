using System;

/// <summary>
/// Declared outside any namespace, so callers use it without a using directive.
/// </summary>
public enum ePlaybackState
{
	Playing,
	Paused,
	Stopped
}

namespace CapSure2.Core.Playback
{
    /// <summary>
    /// Service for setting state of video playback.
    /// </summary>
	public interface IPlayBack
	{
		/// <summary>
		/// OnStateChanged is a plain EventHandler, so handlers read State to learn the new value.
		/// </summary>
		ePlaybackState State { get; }
		event EventHandler OnStateChanged;
		void Play();
		void Pause();
		void Stop();
	}
}
