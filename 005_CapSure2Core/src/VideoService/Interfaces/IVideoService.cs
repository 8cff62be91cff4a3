namespace CapSure2.Core.VideoService.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// The main role of the IVideoService is to manage every video source.
    /// </summary>
    public interface IVideoService
    {
        /// <summary>
        /// register a video source.
        /// </summary>
        void RegisterSource(IVideoSource source);

        /// <summary>
        /// remove a video source from the registered video sources.
        /// </summary>
        void UnregisterSource(IVideoSource source);

        /// <summary>
        /// Gets and sets the current main video source. Call ChangeMainVideoSource to set the main source and notify this change to registered sources (Notification manager).
        /// </summary>
        IVideoSource MainSource { get; set; }

        /// <summary>
        /// show the window containing menu for changing video sources or setting the main video source
        /// </summary>
        void ShowVideoSourceWindow(double top, double left, double width);

        /// <summary>
        /// hide the video sources window
        /// </summary>
        void HideVideoSourceWindow();

        /// <summary>
        /// Set the given video source as the main source and notify the change to the registered sources to manage the workspaces.
        /// </summary>
        /// <param name="source">the source name to be searched among registered sources</param>
        void SetMainVideoSource(string source);

        /// <summary>
        /// Add the specifed source as a primary source to the list AvailableSources and set it as the main source. (in case of intra-op video source overlay)
        /// </summary>
        /// <param name="source">the source name to be searched among registered sources</param>
        void AddVideoSource(string source);

        /// <summary>
        /// Clear the list of preentered sources if they are no longer required.
        /// </summary>
        void ClearVideoSources();

        /// <summary>
        /// Reset the video sources (when intraops template changed)
        /// </summary>
        void ResetVideoSources();

        /// <summary>
        /// Update the video sources menu menu in the main toolbar
        /// </summary>
        void UpdateVideoSource();

        /// <summary>
        /// Returns all the video sources in Available Sources
        /// </summary>
        /// <returns></returns>
        List<string> VideoSourcesAvailable();

        /// <summary>
        /// Returns the Main Source string
        /// </summary>
        /// <returns></returns>
        string MainVideoSource();

        /// <summary>
        /// Returns the current PIP sources
        /// </summary>
        /// <returns></returns>
        List<string> PIPSources();

        /// <summary>
        /// Returns Available sources that are not in use
        /// </summary>
        /// <returns></returns>
        List<string> UnusedVideoSources();

        /// <summary>
        /// Change the name of the der primary source
        /// </summary>
        /// <param name="name"> name of the primary source </param>
        void ChangeMainVideoSource(string name);

        /// <summary>
        /// Set the size of the Output of the CameraMedia Scrapiercontrol
        /// </summary>
        /// <param name="width"> Size of the CameraMedia scraper width </param>
        /// <param name="height"> Size of the CameraMedia scraper height</param>
        void SetScraperOutputSize(int width, int height);

        /// <summary>
        /// Reset the size of the Scraper Output based on the desired output layout.
        /// </summary>
         void ResetScraperSize();

        /// <summary>
        /// If the scraper is defined via Camera media.
        /// </summary>
         bool ScraperDefined();
    }
}
