/*
 * Abstract base for the video service. It implements IVideoService by declaring every member
 * abstract and holds no state, so a derived class must supply source registration, the main
 * source, the source window, source lists and scraper sizing.
 */
using System.Collections.Generic;
using System.Windows;
using DirectShowLib;
using CapSure2.Core.VideoService.Interfaces;

namespace CapSure2.Core.VideoService.BaseClasses
{
	public abstract class VideoServiceBase : IVideoService
	{
		#region IVideoService Members
		public abstract void RegisterSource(IVideoSource source);
        public abstract void UnregisterSource(IVideoSource source);
		public abstract IVideoSource MainSource { get; set; }

        public abstract void ShowVideoSourceWindow(double top, double left, double width);
        public abstract void HideVideoSourceWindow();
        public abstract void SetMainVideoSource(string source);
        public abstract void AddVideoSource(string source);
        public abstract void ClearVideoSources();
		public abstract void ResetVideoSources();
		public abstract void UpdateVideoSource();
        public abstract List<string> VideoSourcesAvailable();
        public abstract string MainVideoSource();
        public abstract List<string> PIPSources();
        public abstract List<string> UnusedVideoSources();
        public abstract void ChangeMainVideoSource(string name);
        /// <summary>
        /// Width and height pass straight to the implementation, since the base checks no ranges;
        /// ResetScraperSize is the counterpart call.
        /// </summary>
        public abstract void SetScraperOutputSize(int width, int height);
        public abstract void ResetScraperSize();
        public abstract bool ScraperDefined();
		#endregion
	}
}
