namespace CapSure2.VideoSources.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to VideoSourceStrings.resx (as the resx designer generates it).
    /// </summary>
    internal class VideoSourceStrings
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("CapSure2.VideoSources.Properties.VideoSourceStrings", typeof(VideoSourceStrings).Assembly);
                }

                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string VideoSourceManager_WindowInputName
        {
            get { return ResourceManager.GetString("VideoSourceManager_WindowInputName", Culture); }
        }
    }
}
